/*
 * Stores users, scores, saved profiles and gifts in a Firebase Realtime Database through its REST
 * API. Every request is built by GetWebRequest, and each send is polled once a second until it is
 * done. SubmitUser must run first, since it sets userKey (network and uid joined by an
 * underscore), and the score, save and gift paths are built from it. JSON bodies may carry the
 * placeholder string "sv.timestamp", which GetWebRequest swaps for the database's server-timestamp
 * marker. Friend lookups share friendData and friendRetrieved: GetTopFriends resets them and the
 * GetFriendInfo callbacks fill them, while the gift keys read by GetGift are the ones UpdateGift
 * later targets.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace NorriLix
{
    public class FireRestCloud : ICloud
    {
        /// <summary>
        /// Null until SubmitUser sets it; network "Private" and uid "abc" give "Private_abc", which
        /// is also this user's key under /Score/{network}.
        /// </summary>
        private string userKey;
        private JObject me;
        /// <summary>
        /// Counts finished friend lookups, including ones that found no record, so GetTopFriends
        /// can tell when every request has come back.
        /// </summary>
        private int friendRetrieved = 0;

        /// <summary>
        /// Friend score records keyed by the bare friend id, filled by GetFriendInfo callbacks.
        /// </summary>
        private JObject friendData =  new JObject();
        

        /// <summary>
        /// Always null; this backend exposes no database handle.
        /// </summary>
        public object DB
        {
            get
            {
                return null;
            }
        }

        public string UserId
        {
            get { return userKey; }
        }

        public async Task<AgentResponse> SubmitUser(Dictionary<string, string> data)
        {

            me = JObject.FromObject(data);
            userKey = data["network"] + "_" + data["uid"];

            UnityWebRequestAsyncOperation checkUser = (GetWebRequest("/UserInfo/" + userKey, "GET")).SendWebRequest();

            // Polls once a second instead of awaiting the operation, so the method continues only
            // after the request finishes, with up to a second of added delay.
            while (!checkUser.isDone)
            {
                await Task.Delay(1000);
            }

            dynamic result = JsonConvert.DeserializeObject<dynamic>(checkUser.webRequest.downloadHandler.text);

            // The body deserializes to null when it is the JSON null, which marks that no record
            // exists yet at this key, so createdAt is written only on the first submission.
            if (result == null)
            {
                me.Add("createdAt", "sv.timestamp");
            }


            // Adds one flag per runtime platform, such as onAndroid or onIPhonePlayer; because the
            // write is a PATCH, flags from other platforms stay in the record.
            me.Add("on" + Application.platform.ToString(), true);
            me.Add("network_uid", data["network"] + "_" + data["uid"]);
            me.Add("updatedAt", "sv.timestamp");

            // PATCH merges these fields into the stored record instead of replacing it, so fields
            // not sent, such as an earlier createdAt, survive.
            UnityWebRequestAsyncOperation submitUser = (GetWebRequest("/UserInfo/" + userKey, "PATCH", data: me.ToString())).SendWebRequest();

            while (!submitUser.isDone)
            {
                await Task.Delay(1000);
            }

            var submitResult = JsonConvert.DeserializeObject<JObject>(submitUser.webRequest.downloadHandler.text);
            Debug.Log($"submit user response: {submitResult}");

            // Success needs a parsed body with no error field; payload carries userKey either way.
            return new AgentResponse
            {
                succeeded = submitResult != null && submitResult["error"] == null,
                payload = userKey
            };

        }

        public async Task<AgentResponse> SubmitScore(Dictionary<string, string> data)
        {
            // Uses the same key shape that GetFriendInfo reads, /Score/{network}/{network}_{uid},
            // so friends' lookups find this record.
            string scoreKey = "/Score/" + data["network"] + "/" + userKey;

            UnityWebRequestAsyncOperation checkScore = (GetWebRequest(scoreKey, "GET")).SendWebRequest();

            while (!checkScore.isDone)
            {
                await Task.Delay(1000);
            }

            JObject result = JsonConvert.DeserializeObject<JObject>(checkScore.webRequest.downloadHandler.text);

            // Keeps the stored best: stored 120 with submitted 100 returns success without
            // writing, while equal scores (100 and 100) fall through and rewrite. A missing record
            // counts as 0, and data["score"] must parse as an int.
            if ((result?.Value<int>("score") ?? 0) > int.Parse(data["score"]))
            {
                return new AgentResponse
                {
                    succeeded = true,
                    payload = userKey
                };
            }

            JObject me = JObject.FromObject(data);

            // Replaces the string score with a number, so it is stored as a JSON number to match
            // the comparison above and the orderBy in GetTopPlayers.
            me["score"] = int.Parse(data["score"]);
            me["updatedAt"] = "sv.timestamp";

            UnityWebRequestAsyncOperation submitScore = (GetWebRequest(scoreKey, "PATCH", data: me.ToString())).SendWebRequest();

            while (!submitScore.isDone)
            {
                await Task.Delay(1000);
            }

            Debug.Log($"submit score response: {JsonConvert.DeserializeObject<dynamic>(submitScore.webRequest.downloadHandler.text)}");

            return new AgentResponse
            {
                succeeded = true,
                payload = userKey
            };


        }

        public async Task<bool> SaveProfile()
        {
            JObject save = new JObject();

            // One section per profile object, keyed by its runtime type name, which LoadProfile
            // reads back; two objects of one type would share a key, and the later one would
            // overwrite.
            Local.ProfileKatsu.Objects.ForEach(p =>
            {
                save[p.GetType().Name] = JObject.FromObject(p);
            });

            // PATCH updates only the sections sent and leaves other stored sections in place.
            UnityWebRequestAsyncOperation submitSave = (GetWebRequest("/Save/" + userKey, "PATCH", data: save.ToString())).SendWebRequest();

            while (!submitSave.isDone)
            {
                await Task.Delay(1000);
            }

            var result = JsonConvert.DeserializeObject<JObject>(submitSave.webRequest.downloadHandler.text);


            Debug.Log($"save profile response: {result}");

            if (result != null && result["error"] == null)
                return true;

            return false;

        }

        public async Task<bool> LoadProfile()
        {

            UnityWebRequestAsyncOperation loadProfile = (GetWebRequest("/Save/" + userKey, "GET")).SendWebRequest();

            while (!loadProfile.isDone)
            {
                await Task.Delay(1000);
            }

            JObject response = JsonConvert.DeserializeObject<JObject>(loadProfile.webRequest.downloadHandler.text);

            // A null response means nothing is saved yet, and local profiles are then left
            // untouched.
            if (response != null)
            {
                Local.ProfileKatsu.Objects.ForEach(p =>
                {
                    // Objects whose type name has no stored section keep their current state; the
                    // others are re-initialized from the stored JSON text.
                    if (response[p.GetType().Name] != null) p.Init(response[p.GetType().Name].ToString());
                });
            }
            else
            {
                Debug.Log("no profile found in the cloud");
            }


            Debug.Log($"load profile response: {response}");

            return true;
        }


        public async Task<AgentResponse> GetTopPlayers(string network, int limit)
        {
            // The query ends with & because GetWebRequest appends auth= right after it; limit 10
            // gives ?orderBy="score"&limitToLast=10&auth=…. limitToLast picks the highest scores,
            // but the REST result is an unordered object, so the entries are sorted below.
            UnityWebRequestAsyncOperation getTopWorld = (GetWebRequest("/Score/" + network, "GET", query: $"orderBy=\"score\"&limitToLast={limit}&")).SendWebRequest();

            while (!getTopWorld.isDone)
            {
                await Task.Delay(1000);
            }



            // Each item is a property whose name is the record key and whose First is the record;
            // an empty or null body yields an empty list.
            var sort = (JsonConvert.DeserializeObject<JObject>(getTopWorld.webRequest.downloadHandler.text) ?? new JObject()).AsJEnumerable().OrderByDescending(item =>
            {
                return item.First["score"];
            });

            List<UserInfo> topWorldList = GetUserInfoList(sort);

            if (topWorldList.Count > 0)
                Debug.Log("top world: " + topWorldList[0].firstName + " " + topWorldList[0].lastName);

            return new AgentResponse
            {
                succeeded = true,
                payload = topWorldList
            };



        }

        public async Task<AgentResponse> GetTopFriends(string network, int limit)
        {

            // Shared state is cleared on each call so results from an earlier call don't mix in.
            friendData.RemoveAll();
            friendRetrieved = 0;

            foreach (var friend in Social.Info.friends)
            {
                // All lookups start at once, and their callbacks advance friendRetrieved as each
                // one completes.
                GetFriendInfo(network, friend.socialId);
            }

            // With no friends, the counter already equals the count of zero and the wait is
            // skipped.
            while (friendRetrieved != Social.Info.friends.Count)
            {
                await Task.Delay(1000);
            }

            var sort = friendData.AsJEnumerable().OrderByDescending(item =>
            {
                return item.First["score"];
            });

            // The limit is applied here after sorting, because each friend was fetched separately;
            // a limit of 0 keeps everyone.
            List<UserInfo> topFriendList = GetUserInfoList(sort, limit);

            if (topFriendList.Count > 0)
                Debug.Log("top friend: " + topFriendList[0].firstName + " " + topFriendList[0].lastName);

            return new AgentResponse
            {
                succeeded = true,
                payload = topFriendList
            };

        }

        private void GetFriendInfo(string network, string id)
        {
            UnityWebRequestAsyncOperation getFriendInfo = (GetWebRequest("/Score/" + network + "/" + network + "_" + id, "GET")).SendWebRequest();

            // Runs on completion whether or not a record came back, so the counter still advances;
            // friends without a record are simply left out of friendData.
            getFriendInfo.completed += (f) =>
            {
                JObject result = JsonConvert.DeserializeObject<JObject>(getFriendInfo.webRequest.downloadHandler.text);
                if (result != null)
                {
                    friendData.Add(id, result);
                }
                friendRetrieved++;
            };
        }

        /// <summary>
        /// Turns sorted records into UserInfo objects and stops once limit entries are taken (0
        /// means no cap). Each record must hold uid, score, first_name and last_name, and its score
        /// must convert to int.
        /// </summary>
        private List<UserInfo> GetUserInfoList(IOrderedEnumerable<JToken> list, int limit = 0)
        {
            List<UserInfo> userInfoList = new List<UserInfo>();
            foreach (var info in list)
            {
                var data = (JObject)info.First;
                UserInfo user = new UserInfo
                {
                    socialId = data["uid"].ToString(),
                    score = (int)data["score"],
                    firstName = data["first_name"].ToString(),
                    lastName = data["last_name"].ToString(),
                };
                Social.GetProfilePicture(user.socialId, user.picture);
                userInfoList.Add(user);

                if (limit != 0 && userInfoList.Count == limit)
                    break;
            }
            return userInfoList;
        }


        public async Task<AgentResponse> SendGift(string receiverId, string network, string payload)
        {
            // Takes "now" from a remote timestamp endpoint instead of the device clock; the body
            // must hold a numeric timestamp field.
            UnityWebRequestAsyncOperation getTimestamp = (UnityWebRequest.Get("https://functions.example/timestamp")).SendWebRequest();

            while (!getTimestamp.isDone)
            {
                await Task.Delay(1000);
            }
            JObject timestampObject = JsonConvert.DeserializeObject<JObject>(getTimestamp.webRequest.downloadHandler.text);

            int now = (int)timestampObject["timestamp"];

            // Reads the gifts already in the receiver's node whose sender is this user.
            UnityWebRequestAsyncOperation latestGift = (GetWebRequest("/Gift/" + network + "_" + receiverId, "GET", query: "orderBy=\"sender\"&equalTo=\"" + Social.Info.userId + "\"&")).SendWebRequest();

            while (!latestGift.isDone)
            {
                await Task.Delay(1000);
            }
            JObject result = JsonConvert.DeserializeObject<JObject>(latestGift.webRequest.downloadHandler.text);

            // result.Last is null for an empty object, so a receiver with no gifts from this
            // sender skips the wait check.
            if (result != null && result.Last != null)
            {
                var sort = result.AsJEnumerable().OrderBy(item =>
                    {
                        return item.First["nextTimestamp"];
                    }).ToList();
                // After the ascending sort, the last entry has the latest nextTimestamp. With now
                // at 1000 and nextTimestamp at 1300, wait is 300, which is returned as a failure
                // carrying 300 as payload.
                int wait = int.Parse(((JObject)(sort[sort.Count - 1].First))["nextTimestamp"].ToString()) - now;
                if (wait > 0)
                {
                    Debug.Log($"send gift need to wait: {wait}");
                    return new AgentResponse
                    {
                        succeeded = false,
                        payload = wait
                    };
                }
            }

            // nextTimestamp records when this sender may gift this receiver again: now plus
            // SocialConfig.giftDelay, in the timestamp endpoint's units. GetGift filters on
            // accept_status "N".
            JObject me = new JObject
            {
                ["network"] = network,
                ["receiver"] = receiverId,
                ["sender"] = Social.Info.userId,
                ["first_name"] = Social.Info.firstName,
                ["last_name"] = Social.Info.lastName,
                ["payload"] = payload,
                ["nextTimestamp"] = now + Local.GetConfig<SocialConfig>().giftDelay,
                ["accept_status"] = "N"
            };

            // POST adds the gift as a new child with a generated key under the receiver's node,
            // and GetGift later returns that key as requestId.
            UnityWebRequestAsyncOperation sendGift = (GetWebRequest("/Gift/" + network + "_" + receiverId, "POST", data: me.ToString())).SendWebRequest();

            while (!sendGift.isDone)
            {
                await Task.Delay(1000);
            }
            result = JsonConvert.DeserializeObject<JObject>(sendGift.webRequest.downloadHandler.text);

            Debug.Log($"send gift response: {result}");

            // Payload 0 signals that no wait applies.
            return new AgentResponse
            {
                succeeded = true,
                payload = 0
            };
        }

        public async Task<bool> GetGift()
        {
            // Cleared first so the list holds only gifts from this fetch; it stays empty when
            // nothing is returned.
            Social.Info.gifts.Clear();
            UnityWebRequestAsyncOperation getGift = (GetWebRequest("/Gift/" + userKey, "GET", query: "orderBy=\"accept_status\"&equalTo=\"N\"&")).SendWebRequest();

            while (!getGift.isDone)
            {
                await Task.Delay(1000);
            }
            JObject result = JsonConvert.DeserializeObject<JObject>(getGift.webRequest.downloadHandler.text);

            if (result != null)
            {
                var data = result.AsJEnumerable();


                foreach (var d in data)
                {
                    JObject v = (JObject)d.First;
                    // v.Path is the value's path within the parsed response, which for a top-level
                    // entry names the gift's key; UpdateGift takes it as requestId.
                    RequestInfo request = new RequestInfo
                    {
                        requestId = v.Path,
                        senderId = v["sender"].ToString(),
                        payload = v["payload"].ToString(),
                        firstName = v["first_name"].ToString(),
                        lastName = v["last_name"].ToString(),
                    };
                    Social.GetProfilePicture(request.senderId, request.picture);
                    Social.Info.gifts.Add(request);
                }


            }


            Debug.Log($"get gift response: {result}");
            return true;
        }

        public async Task<bool> UpdateGift(bool accept, string requestId)
        {


            JObject updateData = new JObject();
            // Any status other than N drops the gift from later GetGift results; accepting writes
            // Y and declining writes I.
            updateData["accept_status"] = accept ? "Y" : "I";

            // Only accept_status changes, since PATCH merges into the existing gift.
            UnityWebRequestAsyncOperation updateGift = (GetWebRequest("/Gift/" + userKey + "/" + requestId, "PATCH", data: updateData.ToString())).SendWebRequest();

            while (!updateGift.isDone)
            {
                await Task.Delay(1000);
            }
            dynamic putResult = JsonConvert.DeserializeObject<JObject>(updateGift.webRequest.downloadHandler.text);


            Debug.Log($"update gift response: {putResult}");
            return true;

        }


        public Task<string> SignIn(string email, string password)
        {
            throw new System.NotImplementedException();
        }

        public Task<AgentResponse> SetValueAsync(string path, object value)
        {
            throw new System.NotImplementedException();
        }

        public Task<AgentResponse> GetValueAsync(string path)
        {
            throw new System.NotImplementedException();
        }


        /// <summary>
        /// Builds a request without sending it. Database requests go to
        /// {projectId}.firebaseio.com{path}.json, with the query followed directly by the auth
        /// parameter from CloudConfig, so a query must end with &amp;. With function set, the
        /// request targets the project's cloud functions instead and carries no auth parameter.
        /// </summary>
        public static UnityWebRequest GetWebRequest(string path, string method, string query = null, string data = null, bool function = false)
        {

            string url = "";
            string projectId = Local.GetConfig<CloudConfig>().firebase.projectId;

            if (!function)
            {
                string secret = Local.GetConfig<CloudConfig>().firebase.secret;
                url = $"https://{projectId}.firebaseio.com{path}.json?{query}auth={secret}";
            }
            else
            {
                url = $"https://us-central1-{projectId}.cloudfunctions.net{path}{((query != null) ? "?" + query : null)}";
            }


            UnityWebRequest www = null;




            // Only the part before ? is logged, which keeps the query and the auth value out of
            // the log.
            Debug.Log("create request: " + url.Split('?')[0]);

            www = new UnityWebRequest(url)
            {
                method = method
            };

            if (method == "POST" || method == "PUT" || method == "PATCH")
            {
                // data must be non-null for these methods. The JSON string "sv.timestamp" becomes
                // the server-value object, so "updatedAt": "sv.timestamp" turns into "updatedAt":
                // {".sv": "timestamp"} and the database writes its own time there.
                data = data.Replace("\"sv.timestamp\"", "{\".sv\": \"timestamp\"}");

                www.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(data));
                www.SetRequestHeader("Content-Type", "application/json");

                // PATCH is sent as a POST carrying an X-HTTP-Method-Override header, which the
                // REST endpoint treats as a PATCH.
                if (method == "PATCH")
                {
                    www.method = "POST";
                    www.SetRequestHeader("X-HTTP-Method-Override", "PATCH");
                }
            }
            else
            {
                www.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            }

            // A buffered download lets callers read downloadHandler.text once the request
            // completes.
            www.downloadHandler = new DownloadHandlerBuffer();

            return www;
        }
    }
}
