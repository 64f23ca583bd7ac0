/*
 * Implements the cloud backend on Firebase Realtime Database and Firebase Auth: it signs a user
 * in, stores their profile under UserInfo along with a network-to-uid mapping, keeps the best
 * all-time score, saves and loads profile objects as JSON, builds player and friend leaderboards,
 * and sends and lists gifts between users. The signed-in uid is held in userId, and only
 * SubmitUser assigns it, so SubmitUser has to run before the score, profile and gift calls that
 * build their paths from it. Shared user data such as the social id, access token, names and
 * friends list is read from Social.Info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Firebase;
using Firebase.Auth;
using Firebase.Database;
using Firebase.Unity.Editor;
using Firebase.Functions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace NorriLix{
    public class FirebaseCloud : ICloud
    {
        /// <summary>
        /// Root of the database; every read and write below builds its path from here.
        /// </summary>
        DatabaseReference db;
        FirebaseAuth auth;

        /// <summary>
        /// Cloud uid of the signed-in user, empty until SubmitUser succeeds; SubmitScore,
        /// SaveProfile and LoadProfile return failure while it is empty.
        /// </summary>
        string userId = "";

        public string UserId => userId;
        public object DB => db;

        public FirebaseCloud(){
            // The project id from local config is used to build the database URL in the editor
            // setup below.
            string projectId = Local.GetConfig<CloudConfig>().firebase.projectId;

            // Setup Firebase so that it can access database from Unity
            FirebaseEditorExtensions.SetEditorDatabaseUrl(FirebaseApp.DefaultInstance, $"https://{projectId}.firebaseio.com");
            FirebaseEditorExtensions.SetEditorP12FileName(FirebaseApp.DefaultInstance, "example-project-key.p12");
            FirebaseEditorExtensions.SetEditorServiceAccountEmail(FirebaseApp.DefaultInstance, "service-account@example-project.example");
            FirebaseEditorExtensions.SetEditorP12Password(FirebaseApp.DefaultInstance, "YOUR_P12_PASSWORD");
 
            db = FirebaseDatabase.DefaultInstance.RootReference;
            auth = FirebaseAuth.DefaultInstance;     
        }

        /// <summary>
        /// Signs in, merges the submitted fields over any stored UserInfo record and writes it
        /// together with the network mapping. A sign-in failure returns succeeded=false, but
        /// failures of the later database calls propagate as exceptions. On success the payload is
        /// the uid.
        /// </summary>
        public async Task<AgentResponse> SubmitUser(Dictionary<string, string> data) {

            // Sign in Firebase account
            // The userId is in Firebase.Auth.FirebaseUser.UserId
            try{
                userId = await SignIn(data);
            }catch(Exception){
                return new AgentResponse{succeeded = false};
            }
            
            // GetValueAsync() returns Firebase.Database.DataSnapshot and convert into Dictionary
            Dictionary<string, object> userInfo = new Dictionary<string, object>();
            var userInfoExist = await db.Child("UserInfo").Child(userId).GetValueAsync();
            if (userInfoExist != null)
            {
                // Stored fields are copied first, so keys absent from data keep their stored
                // values while keys present in data overwrite them.
                userInfoExist.Children.ToList().ForEach(c => userInfo[c.Key] = c.Value);
            }
            
            // Add the data into Dictionary
            data.AsEnumerable().ToList().ForEach(p => userInfo[p.Key] = p.Value);
            // createdAt is set on the first submit only.
            if (!userInfoExist.Exists)
            {
                // ServerValue.Timestamp is a placeholder that the server replaces with its own
                // time in milliseconds since the epoch.
                userInfo["createdAt"] = ServerValue.Timestamp;
            }
            userInfo["updatedAt"] = ServerValue.Timestamp;
            
            // Both paths go into one UpdateChildrenAsync call, so the mapping and the profile are
            // written together.
            Dictionary<string, object> childUpdates = new Dictionary<string, object>();
            // This mapping (for example Facebook/<social id> holding the uid) is what
            // GetTopFriends and SendGift read to turn a social id into a cloud uid.
            childUpdates[$"{data["network"]}/{Social.Info.userId}"] = userId;
            childUpdates[$"UserInfo/{userId}"] = userInfo;

            await db.UpdateChildrenAsync(childUpdates);
            
            return new AgentResponse{succeeded = true, payload = userId};
        }

        /// <summary>
        /// Picks the sign-in by data["network"]: "Facebook" signs in with the access token from
        /// Social.Info and sets the display name from first_name and last_name, "Firebase" reuses
        /// Social.Info.userId without a new sign-in, and any other value signs in anonymously. A
        /// null sign-in result throws, which SubmitUser turns into a failed response.
        /// </summary>
        async Task<string> SignIn(Dictionary<string, string> userData)
        {
            string userId = null;

            // Facebook login
            if(userData["network"] == "Facebook")
            {
                var credential = FacebookAuthProvider.GetCredential(Social.Info.accessToken);
                var loggedInData = await auth.SignInWithCredentialAsync(credential);

                if(loggedInData == null) throw new Exception();
                userId = loggedInData.UserId;

                var profile = new UserProfile {
                    DisplayName = userData["first_name"] + " " +  userData["last_name"]
                };
                await loggedInData.UpdateUserProfileAsync(profile);
            }

            else if (userData["network"] == "Firebase")
            {
                userId = Social.Info.userId;
            }

            // Anonymous login
            else
            {
                var loggedInData = await auth.SignInAnonymouslyAsync();

                if(loggedInData == null) throw new Exception();
                userId = loggedInData.UserId;            
            }

            return userId;
        }

        /// <summary>
        /// Email/password sign-in that returns the uid but does not store it in userId; a null
        /// result throws.
        /// </summary>
        public async Task<string> SignIn(string email, string password)
        {
            string userId = null;
            var loggedInData = await auth.SignInWithEmailAndPasswordAsync(email, password);

            if(loggedInData == null) throw new Exception();
            userId = loggedInData.UserId;
            
            return userId;
        }

        /// <summary>
        /// Keeps only the best score: it reads Score/AllTime/&lt;uid&gt;, treats a missing value as
        /// 0, and writes data["score"] only when that is strictly larger. A stored 120 with 90
        /// submitted stays 120; 0 submitted with nothing stored writes nothing, since 0 is not
        /// above 0. The response succeeds either way.
        /// </summary>
        public async Task<AgentResponse> SubmitScore(Dictionary<string, string> data)
        {
            if(string.IsNullOrEmpty(userId)) return new AgentResponse{succeeded = false};
            var snapshot = await db.Child("Score/AllTime/" + userId).GetValueAsync();
            var score = snapshot != null && snapshot.Value != null ? double.Parse(snapshot.Value.ToString()) : 0;

            if(double.Parse(data["score"]) > score){
                await db.Child("Score/AllTime/" + userId).SetValueAsync(double.Parse(data["score"]));
            }
                    
            return new AgentResponse{succeeded = true, payload = userId};
        }

        public async Task<bool> SaveProfile(){
            if(string.IsNullOrEmpty(userId)) return false;
            
            var save = new JObject();
            // Each profile object is stored under its runtime type name, so two objects of the
            // same type share one key and the later one in the list wins.
            Local.ProfileKatsu.Objects.ForEach(p => save[p.GetType().Name] = JObject.FromObject(p));
            // Setting raw JSON replaces the whole Save/<uid> node, so types not in the list
            // disappear from the cloud copy.
            await db.Child("Save").Child(userId).SetRawJsonValueAsync(JsonConvert.SerializeObject(save));

            return true;
        }

        /// <summary>
        /// Restores each profile object from the child named after its type, and objects with no
        /// stored child keep their current state. When nothing is stored for the user, the profile
        /// is reset from local resources and the method still returns true; only an empty userId
        /// returns false.
        /// </summary>
        public async Task<bool> LoadProfile(){
            Debug.Log("LoadProfile userId:" + userId);
            if(string.IsNullOrEmpty(userId)) return false;

            DataSnapshot snapshot = await db.Child("Save").Child(userId).GetValueAsync();

            if(snapshot != null && snapshot.Value != null)
            {
                Local.ProfileKatsu.Objects.ForEach(p => {
                    if(snapshot.Child(p.GetType().Name).Exists) p.Init(snapshot.Child(p.GetType().Name).GetRawJsonValue());
                });
            }
            else
            {
                Local.ResetProfileToResource();
                Debug.LogWarning("No profiles found in the cloud");
            }
            return true;
        }

        public async Task<AgentResponse> GetTopPlayers(string network, int limit)
        {
            // OrderByValue with LimitToLast returns the limit highest scores under Score/AllTime,
            // keyed by uid.
            var snapshot = await db.Child("Score/AllTime").OrderByValue().LimitToLast(limit).GetValueAsync();
            // The result arrives as an unordered dictionary, so each entry is joined to its
            // UserInfo record in parallel. Entries without a record come back null and are
            // dropped, and the list is sorted by score descending on the next line.
            var scores = await Task.WhenAll(((snapshot.Value as Dictionary<string, object>) ?? new Dictionary<string, object>()).Select(GetUserInfo));
            var topPlayers = scores.Where(u => u != null).OrderByDescending(u => u.score).ToList();

            return new AgentResponse{succeeded = true, payload = topPlayers};
        }

        /// <summary>
        /// For each friend in Social.Info, the network mapping written by SubmitUser turns the
        /// social id into a cloud uid, and that uid's all-time score is read, with a missing score
        /// counting as 0. Friends without a mapping are dropped.
        /// </summary>
        public async Task<AgentResponse> GetTopFriends(string network, int limit)
        {
            var scores = await Task.WhenAll(Social.Info.friends.Select(async f => 
            {
                var snapshot = await db.Child(network).Child(f.socialId).GetValueAsync();
                if(snapshot.Value != null)
                {
                    var snapshotScore = await db.Child($"Score/AllTime/{snapshot.Value}").GetValueAsync();
                    return new UserInfo{
                        cloudId = snapshot.Value.ToString(),
                        socialId = f.socialId,
                        firstName = f.firstName,
                        lastName = f.lastName,
                        picture = f.picture,
                        score = (int)double.Parse(snapshotScore?.Value?.ToString() ?? "0")
                    };
                } 
                else
                {
                    return null;
                }  

            }));
            // Sorting comes before Take, so a limit of 3 keeps the three best friends rather than
            // the first three found.
            var topFriends = scores.Where(u => u != null).OrderByDescending(u => u.score).Take(limit).ToList();

            return new AgentResponse{succeeded = true, payload = topFriends};
        }

        /// <summary>
        /// Turns one (uid, score) pair from the score query into a UserInfo, taking the names from
        /// UserInfo/&lt;uid&gt;, and returns null when no record exists. The score is parsed as a
        /// double and truncated, so 41.9 becomes 41.
        /// </summary>
        async Task<UserInfo> GetUserInfo(KeyValuePair<string, object> p){
            var snapshot = await db.Child("UserInfo").Child(p.Key).GetValueAsync();
            return snapshot.Value != null ? new UserInfo{ 
                cloudId = p.Key,
                socialId = snapshot.Child("uid")?.Value.ToString(),
                firstName = snapshot.Child("first_name")?.Value?.ToString(), 
                lastName = snapshot.Child("last_name")?.Value?.ToString(),
                score = (int)double.Parse($"{p.Value}")
            } : null;
        }

        /// <summary>
        /// Pushes the gift to Gift/&lt;receiver uid&gt; first and only then enforces giftDelay, by
        /// comparing the server timestamps of this sender's two newest gifts to that receiver. With
        /// no earlier gift it succeeds with payload 0. If the gap is under giftDelay seconds, the
        /// new gift is removed and the payload is the number of seconds left to wait.
        /// </summary>
        public async Task<AgentResponse> SendGift(string receiverId, string network, string payload) 
        {
            var friendId = (await db.Child(network).Child(receiverId).GetValueAsync()).Value.ToString();
            var previousGift = await GetLatestGiftToFriend(friendId);

            var gift = new Dictionary<string, object>{
                ["network"] = network,
                ["receiver"] = friendId,
                ["sender"] = userId,
                ["first_name"] = Social.Info.firstName,
                ["last_name"] = Social.Info.lastName,
                ["payload"] = payload,
                ["createdAt"] = ServerValue.Timestamp,
                ["accept_status"] = "N" // "I": Ignore, "Y": Yes
            };
            // Push creates a new unique child key, so every gift is a separate entry.
            var pushedRef = db.Child("Gift").Child(friendId).Push();
            await pushedRef.UpdateChildrenAsync(gift);

            if(previousGift == null)
            {
                return new AgentResponse{succeeded = true, payload = 0};
            }

            // Read again after the write so that createdAt holds the server-resolved time instead
            // of the placeholder.
            var latestGift = await GetLatestGiftToFriend(friendId);
            // Timestamps are in milliseconds, so the difference is divided by 1000: a previous
            // 1,000,000 and a latest 1,030,000 give 30 seconds, and with giftDelay 60 the gift is
            // removed and 30 is returned.
            var gapBetweenGifts = (int)((latestGift["createdAt"].ToObject<double>() - previousGift["createdAt"].ToObject<double>()) / 1000);
            var giftDelay = Local.GetConfig<SocialConfig>().giftDelay;

            if(gapBetweenGifts < giftDelay)
            {
                await pushedRef.RemoveValueAsync();
                return new AgentResponse{succeeded = false, payload = giftDelay - gapBetweenGifts};
            }

            return new AgentResponse{succeeded = true, payload = 0};
        }

        /// <summary>
        /// Queries this receiver's gifts whose sender is the current uid, parses the raw JSON,
        /// takes the gift object under each push key and returns the one with the largest
        /// createdAt, or null when there are none.
        /// </summary>
        async Task<JToken> GetLatestGiftToFriend(string friendId)
        {
            var snapshot = await db.Child("Gift").Child(friendId).OrderByChild("sender").EqualTo(userId).GetValueAsync();
            return snapshot == null || snapshot.Value == null ? null : ((JObject)JsonConvert.DeserializeObject(snapshot.GetRawJsonValue()))
                .Children().Select(g => g.First).ToList().OrderByDescending(t => t["createdAt"]).FirstOrDefault();
        }

        /// <summary>
        /// Refills Social.Info.gifts with this user's gifts still marked "N". The list is cleared
        /// first, so with no pending gifts it ends up empty and the method still returns true.
        /// </summary>
        public async Task<bool> GetGift() 
        {
            Social.Info.gifts.Clear();
            var snapshot = await db.Child("Gift").Child(userId).OrderByChild("accept_status").EqualTo("N").GetValueAsync();
            if(snapshot == null || snapshot.Value == null) return true;

            ((JObject)JsonConvert.DeserializeObject(snapshot.GetRawJsonValue()))
                .Children().Select(g => g.First).ToList().ForEach(g => {
                    // The Path of a gift object under the root is its push key, which UpdateGift
                    // later uses to address that gift.
                    var request = new RequestInfo{
                        requestId = g.Path,
                        senderId = g["sender"].ToString(),
                        payload = g["payload"].ToString(),
                        firstName = $"{g["first_name"]}",
                        lastName = $"{g["last_name"]}",
                    };
                    // The picture comes from the friend with a matching cloudId and stays null
                    // when there is none; more than one match makes SingleOrDefault throw.
                    request.picture = Social.Info.friends.Where(friend => friend.cloudId == request.senderId).SingleOrDefault()?.picture;
                    Social.Info.gifts.Add(request);
                });
            return true;
        }

        /// <summary>
        /// Sets "Y" for accepted or "I" for ignored; either value stops the gift matching the "N"
        /// filter in GetGift.
        /// </summary>
        public async Task<bool> UpdateGift(bool accept, string requestId)
        {
            await db.Child("Gift").Child($"{userId}/{requestId}/accept_status").SetValueAsync(accept ? "Y" : "I");
            return true;
        }

        /// <summary>
        /// Writes at any path; an exception becomes succeeded=false with its message as the
        /// payload.
        /// </summary>
        public async Task<AgentResponse> SetValueAsync(string path, object value)
        {
            try{
                await db.Child(path).SetValueAsync(value);
                return new AgentResponse{succeeded = true};
            }catch(Exception e){
                return new AgentResponse{succeeded = false, payload = e.Message};
            }
        }
        /// <summary>
        /// Reads at any path and returns the raw DataSnapshot as the payload; errors are handled
        /// the same way as in SetValueAsync.
        /// </summary>
        public async Task<AgentResponse> GetValueAsync(string path)
        {
            try{
                var snapshot = await db.Child(path).GetValueAsync();
                return new AgentResponse{succeeded = true, payload = snapshot};
            }catch(Exception e){
                return new AgentResponse{succeeded = false, payload = e.Message};
            }
        }
    }
}
