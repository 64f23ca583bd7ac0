// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): init, login with the device's
// Facebook account (accounts the host registers), logout, the two Graph requests the game makes
// ("/me?fields=..." and "<id>/picture?...&redirect=false"), feed share, app request and app events.
// The device's access token and Facebook's side (the tokens issued, the accounts that have used the
// app) are kept in facebook.json in the data folder, so a relaunch is still signed in. A share, an
// app request and an app event are logged as one line each.
// Callbacks run later, as the SDK's do: posted to the caller's SynchronizationContext (the player
// loop) or, without one, on the thread pool. Only what the game's scripts call, plus a host side.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;

namespace Facebook.Unity
{
    public static class FB
    {
        static readonly object gate = new object();
        static readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        static readonly Dictionary<string, string> tokenUsers = new Dictionary<string, string>();
        static readonly HashSet<string> appUsers = new HashSet<string>(); // accounts that have logged in to the app
        static readonly List<FacebookShare> shares = new List<FacebookShare>();
        static readonly List<FacebookAppRequest> appRequests = new List<FacebookAppRequest>();
        static readonly List<FacebookAppEvent> appEvents = new List<FacebookAppEvent>();
        static string deviceAccountId;
        static long lastId;
        static volatile bool initialized;
        static string loadedFrom;

        static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static bool IsInitialized => initialized;

        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        /// <summary>Finishes later: IsInitialized turns true just before onInitComplete runs.</summary>
        public static void Init(Action onInitComplete)
        {
            Later(() =>
            {
                initialized = true;
                onInitComplete?.Invoke();
            });
        }

        public static void ActivateApp()
        {
            // Nothing to report in the stand-in.
        }

        /// <summary>Logs in with the device's account; with none the result is Cancelled and nothing changes.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            List<string> granted = permissions?.ToList() ?? new List<string>();
            Later(() =>
            {
                FacebookResult result;
                lock (gate)
                {
                    Load();
                    if (deviceAccountId == null)
                    {
                        result = new FacebookResult(ToJson(new Dictionary<string, object> { ["cancelled"] = true }), cancelled: true);
                    }
                    else
                    {
                        string token = "EAA" + Guid.NewGuid().ToString("N");
                        tokenUsers[token] = deviceAccountId;
                        appUsers.Add(deviceAccountId);
                        AccessToken.CurrentAccessToken = new AccessToken(deviceAccountId, token);
                        Save();
                        result = FacebookResult.Success(new Dictionary<string, object>
                        {
                            ["access_token"] = token,
                            ["user_id"] = deviceAccountId,
                            ["granted_permissions"] = granted,
                        });
                    }
                }
                callback?.Invoke(result);
            });
        }

        public static void LogOut()
        {
            lock (gate)
            {
                Load();
                AccessToken.CurrentAccessToken = null;
                Save();
            }
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            FacebookResult result = Graph(query);
            Later(() => callback?.Invoke(result));
        }

        public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription,
            Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback)
        {
            FacebookResult result = AsUser(token =>
            {
                shares.Add(new FacebookShare(token.UserId, toId, link, linkName, linkCaption, linkDescription, picture, mediaSource));
                UnityEngine.Debug.Log($"Facebook: {token.UserId} shared \"{linkName}\": {linkDescription}");
                return FacebookResult.Success(new Dictionary<string, object> { ["postId"] = token.UserId + "_" + (++lastId) });
            });
            Later(() => callback?.Invoke(result));
        }

        /// <summary>Sends to the given ids, or with none given to every registered friend of the user.</summary>
        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds,
            int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            FacebookResult result = AsUser(token =>
            {
                List<string> recipients = to?.ToList()
                    ?? (accounts.TryGetValue(token.UserId, out Account me) ? me.FriendIds.Where(accounts.ContainsKey).ToList() : new List<string>());
                string requestId = (++lastId).ToString();
                appRequests.Add(new FacebookAppRequest(token.UserId, requestId, message, recipients, data, title));
                UnityEngine.Debug.Log($"Facebook: app request from {token.UserId} to {string.Join(", ", recipients)}: {message}");
                return FacebookResult.Success(new Dictionary<string, object> { ["request"] = requestId, ["to"] = recipients });
            });
            Later(() => callback?.Invoke(result));
        }

        // What the logged-in user does, or the SDK's failure when nobody is logged in.
        static FacebookResult AsUser(Func<AccessToken, FacebookResult> action)
        {
            lock (gate)
            {
                AccessToken token = AccessToken.CurrentAccessToken;
                return token == null ? FacebookResult.Failure("The user is not logged in.") : action(token);
            }
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            var copy = parameters == null ? null : new Dictionary<string, object>(parameters);
            lock (gate) appEvents.Add(new FacebookAppEvent(logEvent, valueToSum, copy));
            UnityEngine.Debug.Log($"Facebook: app event {logEvent} {ToJson(copy)}");
        }

        // ---- the Graph requests

        static FacebookResult Graph(string query)
        {
            lock (gate)
            {
                AccessToken token = AccessToken.CurrentAccessToken;
                if (token == null) return FacebookResult.Failure("An active access token must be used to query information about the current user.");

                string path = query ?? "";
                var parameters = new Dictionary<string, string>();
                int mark = path.IndexOf('?');
                if (mark >= 0)
                {
                    foreach (string pair in path.Substring(mark + 1).Split('&', StringSplitOptions.RemoveEmptyEntries))
                    {
                        int equals = pair.IndexOf('=');
                        string name = Uri.UnescapeDataString(equals < 0 ? pair : pair.Substring(0, equals));
                        parameters[name] = equals < 0 ? "" : Uri.UnescapeDataString(pair.Substring(equals + 1));
                    }
                    path = path.Substring(0, mark);
                }

                string[] segments = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
                if (segments.Length == 0 || segments.Length > 2) return FacebookResult.Failure("Unsupported get request.");
                string id = segments[0] == "me" ? token.UserId : segments[0];
                if (!accounts.TryGetValue(id, out Account account))
                {
                    return FacebookResult.Failure("Unsupported get request. Object with ID '" + id + "' does not exist.");
                }

                if (segments.Length == 1)
                {
                    return FacebookResult.Success(Fields(account, parameters.TryGetValue("fields", out string fields) ? fields : "id,name", true));
                }
                if (segments[1] == "picture")
                {
                    // Answered as with redirect=false: JSON whose data.url points at the placeholder picture.
                    return FacebookResult.Success(new Dictionary<string, object>
                    {
                        ["data"] = new Dictionary<string, object>
                        {
                            ["height"] = Number(parameters, "height", 50),
                            ["width"] = Number(parameters, "width", 50),
                            ["is_silhouette"] = true,
                            ["url"] = BlankPicture.FileUrl,
                        },
                    });
                }
                return FacebookResult.Failure("Unsupported get request.");
            }
        }

        // The requested fields of an account; "friends" lists its friends who use the app (have logged in), with
        // "friends.fields(a,b)" choosing their fields (id and name when not given).
        static Dictionary<string, object> Fields(Account account, string fields, bool withFriends)
        {
            var result = new Dictionary<string, object>();
            foreach (string field in SplitFields(fields))
            {
                string name = field;
                string friendFields = "id,name";
                int sub = field.IndexOf(".fields(", StringComparison.Ordinal);
                if (sub >= 0 && field.EndsWith(")", StringComparison.Ordinal))
                {
                    name = field.Substring(0, sub);
                    friendFields = field.Substring(sub + 8, field.Length - sub - 9);
                }
                switch (name)
                {
                    case "first_name": result[name] = account.FirstName; break;
                    case "last_name": result[name] = account.LastName; break;
                    case "name": result[name] = (account.FirstName + " " + account.LastName).Trim(); break;
                    case "email": if (account.Email != null) result[name] = account.Email; break;
                    case "friends":
                        if (withFriends)
                        {
                            var data = account.FriendIds.Where(f => accounts.ContainsKey(f) && appUsers.Contains(f)).Select(f => Fields(accounts[f], friendFields, false)).ToList();
                            result[name] = new Dictionary<string, object> { ["data"] = data };
                        }
                        break;
                }
            }
            result["id"] = account.Id; // always answered
            return result;
        }

        static IEnumerable<string> SplitFields(string fields)
        {
            int depth = 0, start = 0;
            for (int i = 0; i <= fields.Length; i++)
            {
                if (i == fields.Length || (fields[i] == ',' && depth == 0))
                {
                    string field = fields.Substring(start, i - start).Trim();
                    if (field.Length > 0) yield return field;
                    start = i + 1;
                }
                else if (fields[i] == '(') depth++;
                else if (fields[i] == ')') depth--;
            }
        }

        static int Number(Dictionary<string, string> parameters, string name, int fallback) =>
            parameters.TryGetValue(name, out string text) && int.TryParse(text, out int value) ? value : fallback;

        internal static string ToJson(object value) => JsonSerializer.Serialize(value, jsonOptions);

        static void Later(Action action)
        {
            void Run()
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                }
            }
            SynchronizationContext context = SynchronizationContext.Current;
            if (context != null) context.Post(_ => Run(), null);
            else ThreadPool.QueueUserWorkItem(_ => Run());
        }

        /// <summary>The Facebook user a token was issued to, or null (used by the Firebase Auth stand-in).</summary>
        internal static string UserIdOfToken(string token)
        {
            if (token == null) return null;
            lock (gate)
            {
                Load();
                return tokenUsers.TryGetValue(token, out string userId) ? userId : null;
            }
        }

        static string StatePath => Path.Combine(UnityEngine.Application.persistentDataPath, "facebook.json");

        // Reads the data folder's state once (again after Reset or when the folder changes).
        internal static void Load()
        {
            lock (gate)
            {
                if (loadedFrom == StatePath) return;
                loadedFrom = StatePath;
                tokenUsers.Clear();
                appUsers.Clear();
                AccessToken.CurrentAccessToken = null;
                if (!File.Exists(StatePath)) return;
                var state = JsonSerializer.Deserialize<State>(File.ReadAllText(StatePath));
                foreach (var pair in state.Tokens) tokenUsers[pair.Key] = pair.Value;
                appUsers.UnionWith(state.AppUsers);
                if (state.Token != null && tokenUsers.TryGetValue(state.Token, out string userId))
                    AccessToken.CurrentAccessToken = new AccessToken(userId, state.Token);
            }
        }

        static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(StatePath));
            var state = new State { Token = AccessToken.CurrentAccessToken?.TokenString, Tokens = new Dictionary<string, string>(tokenUsers), AppUsers = appUsers.ToList() };
            File.WriteAllText(StatePath, JsonSerializer.Serialize(state));
        }

        sealed class State
        {
            public string Token { get; set; }
            public Dictionary<string, string> Tokens { get; set; } = new Dictionary<string, string>();
            public List<string> AppUsers { get; set; } = new List<string>();
        }

        sealed class Account
        {
            internal string Id, FirstName, LastName, Email;
            internal List<string> FriendIds;
        }

        // ---- host side

        /// <summary>Adds (or replaces) an account. Friends appear in "/me" only once registered and logged in to the app.</summary>
        public static void RegisterAccount(string id, string firstName, string lastName, string email, params string[] friendIds)
        {
            if (id == null) throw new ArgumentNullException(nameof(id));
            lock (gate)
            {
                accounts[id] = new Account
                {
                    Id = id,
                    FirstName = firstName,
                    LastName = lastName,
                    Email = email,
                    FriendIds = (friendIds ?? new string[0]).ToList(),
                };
            }
        }

        /// <summary>The registered account the device logs in with, or null for none (login is then cancelled).
        /// Does not change who is logged in now.</summary>
        public static void SetDeviceAccount(string id)
        {
            lock (gate)
            {
                if (id != null && !accounts.ContainsKey(id)) throw new ArgumentException("No registered Facebook account has id " + id + ".", nameof(id));
                deviceAccountId = id;
            }
        }

        /// <summary>Back to the start: not initialized, no accounts, nothing recorded; the data folder's
        /// state is read again on next use.</summary>
        public static void Reset()
        {
            lock (gate)
            {
                initialized = false;
                loadedFrom = null;
                AccessToken.CurrentAccessToken = null;
                accounts.Clear();
                tokenUsers.Clear();
                appUsers.Clear();
                deviceAccountId = null;
                shares.Clear();
                appRequests.Clear();
                appEvents.Clear();
            }
        }

        public static IReadOnlyList<FacebookShare> Shares
        {
            get { lock (gate) return shares.ToArray(); }
        }

        public static IReadOnlyList<FacebookAppRequest> AppRequests
        {
            get { lock (gate) return appRequests.ToArray(); }
        }

        public static IReadOnlyList<FacebookAppEvent> AppEvents
        {
            get { lock (gate) return appEvents.ToArray(); }
        }
    }

    // host side: one feed share.
    public sealed record FacebookShare(string UserId, string ToId, Uri Link, string LinkName, string LinkCaption, string LinkDescription, Uri Picture, string MediaSource);

    // host side: one app request (invite).
    public sealed record FacebookAppRequest(string UserId, string RequestId, string Message, IReadOnlyList<string> To, string Data, string Title);

    // host side: one logged app event.
    public sealed record FacebookAppEvent(string Name, float? ValueToSum, IReadOnlyDictionary<string, object> Parameters);
}
