/*
 * Runs Facebook login, sharing and invites, and turns the SDK's callbacks into awaitable tasks.
 * Every operation reports through the one shared success field: CreateAwaitingTask resets it to
 * null and polls until a callback sets true or false. Login goes through GetMyProfile and
 * SetMyProfile, which fill Social.Info, submit the user, rebuild the friend list with cloud ids,
 * load pictures and submit a score before success becomes true. Share posts build their text from
 * configured share objects and fall back to a "default" object field by field.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Facebook.Unity;
using UnityEngine.Networking;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;

namespace NorriLix
{
    public class FacebookSocial : ISocial
    {
        /// <summary>
        /// Null while an operation is pending, then true or false once a callback sets it.
        /// </summary>
        private bool? success = null;
        
        public FacebookSocial()
        {
            // When initialization finishes, the SDK calls InitCallback.
            FB.Init(InitCallback);
        }

        void InitCallback ()
        {	
            if (FB.IsInitialized)
            {
                // Signal an app activation App Event
                FB.ActivateApp();
            }
        }

        public Task<bool> Login(string username, string password)
        {
            // Set first so that SetMyProfile builds friend keys with this prefix, e.g.
            // "Facebook/123".
            Social.Info.network = "Facebook";
            
            // An existing session skips the login dialog and goes straight to the profile request.
            if (FB.IsLoggedIn)
            {
                GetMyProfile();
            }
            else 
            {
                List<string> permissions = new List<string>();
                permissions.Add("public_profile");
                permissions.Add("email");
                permissions.Add("user_friends");
                
                // After a successful login success stays null here; SetMyProfile sets it once the
                // profile work is done.
                FB.LogInWithReadPermissions(permissions, result => 
                {
                    if ( FB.IsLoggedIn )
                    {
                        GetMyProfile();
                        return;
                    }

                    success = false;
                }
                );
            }

            return CreateAwaitingTask();
        }

        public Task<bool> Logout()
        {
            FB.LogOut();
            Social.Info.loggedIn = false;
            // Completes at once with true and leaves success untouched.
            return Task.FromResult(true);
        }

        public Task<bool> PostRecommend()
        {
            // The task is created before Post because CreateAwaitingTask resets success to null;
            // Post can set success to false right away when no share object matches, and that
            // value must survive.
            var task = CreateAwaitingTask();
            Post("recommend", 0, result => { HandleShareResult(result); });
            return task;
        }

        public Task<bool> PostScore(int score)
        {
            var task = CreateAwaitingTask();
            Post("score", score, result => { HandleShareResult(result); });
            return task;
        }

        public Task<bool> PostAchievement(string id)
        {
            var task = CreateAwaitingTask();
            // The achievement id itself selects the share object from the config.
            Post(id, 0, result => { HandleShareResult(result); });
            return task;
        }

        private void Post(string id, int score, FacebookDelegate<IShareResult> callback)
        {
            var customObject = GetShareObject(id);
            var defaultObject = GetShareObject("default");

            // When no share object matches the id, nothing is posted and the post fails.
            // SingleOrDefault throws if two objects share an id.
            if (customObject == null)
            {
                success = false;
                return;
            }

			// Each field falls back to the default object's field when null or empty, e.g. an
			// object with only a description takes its link, name, picture and caption from
			// "default".
			var description = string.IsNullOrEmpty(customObject.description) ? defaultObject.description : customObject.description;
            var link = string.IsNullOrEmpty(customObject.link) ? defaultObject.link : customObject.link;
            var name = string.IsNullOrEmpty(customObject.name) ? defaultObject.name : customObject.name;
            var picture = string.IsNullOrEmpty(customObject.picture) ? defaultObject.picture : customObject.picture;
            var caption = string.IsNullOrEmpty(customObject.caption) ? defaultObject.caption : customObject.caption;

            description = description.Replace("[score]",""+score);

            // System.Uri throws when link or picture is not an absolute URI; otherwise the share
            // callback sets success.
            FB.FeedShare("", new System.Uri(link), name, caption, description, new System.Uri(picture), "", callback);        
        }

        /// <summary>
        /// Checks once a second, so a result is seen up to about a second late; the task completes
        /// only when some callback sets success.
        /// </summary>
        private async Task<bool> CreateAwaitingTask()
        {
            success = null;
            while (success == null)
            {
                await Task.Delay(1000);
            }

            return success.Value;
        }

        private void HandleShareResult (IShareResult result) 
        {
            // Cancellation counts if flagged, if an error is present, or if the raw response text
            // contains "cancelled".
            if (result.Cancelled || !string.IsNullOrEmpty(result.Error) || result.RawResult.Contains("cancelled"))
            {
                success = false;
                return;
            }

            success = true;
        }

        private SocialObject GetShareObject(string id)
        {
            // Returns null when no configured object has this id.
            return Local.GetConfig<SocialConfig>().objects.SingleOrDefault(o => o.id==id);
        }

        private void GetMyProfile()
        {
            // Login state and token are stored before the Graph request, so they stay set even if
            // the profile request fails.
            Social.Info.loggedIn = true;
            Social.Info.userId = AccessToken.CurrentAccessToken.UserId;
            Social.Info.accessToken = AccessToken.CurrentAccessToken.TokenString;

            string fields = ".fields(first_name,last_name)";
            FB.API("/me?fields=first_name,last_name,email,friends"+fields, HttpMethod.GET, SetMyProfile);
        }

        /// <summary>
        /// The Graph callback does not await this method, so it reports its outcome only through
        /// success.
        /// </summary>
        private async void SetMyProfile (IResult result)
        {
            if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
            {
                success = false;
                return;
            }
            
            JObject profileData = JsonConvert.DeserializeObject<JObject>(result.RawResult);

            Social.Info.firstName = (string) profileData["first_name"];
            Social.Info.lastName = (string) profileData["last_name"];
            
            // Email is copied only when the response has it; otherwise the earlier value stays.
            if (profileData["email"]!=null)
            {
                Social.Info.email = (string) profileData["email"];
            }

            await Social.SubmitUser();
            // Cleared after SubmitUser, so the list is rebuilt from scratch on each profile load.
            Social.Info.friends.Clear();

            if (profileData["friends"] != null)
            {
                var friends = (JObject)profileData["friends"];
                foreach (var friend in friends["data"])
                {
                    UserInfo f = new UserInfo();
                    f.socialId = (string)friend["id"];
                    f.firstName = (string)friend["first_name"];
                    f.lastName = (string)friend["last_name"];

                    // Key is network/socialId, e.g. "Facebook/10"; a found non-null value becomes
                    // the friend's cloudId, otherwise cloudId is left unset.
                    string socialRef = Social.Info.network+"/"+f.socialId;
                    AgentResponse res = await Cloud.Agent.GetValueAsync(socialRef);

                    if (res.succeeded)
                    {
                        var value = (Firebase.Database.DataSnapshot) res.payload;
                        if (value != null && value.Value != null)
                        {
                            f.cloudId = value.Value.ToString();
                        }
                    }
                    
                    // The picture loads in the background into the friend's texture; the friend is
                    // added without waiting for it.
                    GetProfilePicture(f.socialId, f.picture);
                    Social.Info.friends.Add(f);
                }
            }

            
            GetProfilePicture(Social.Info.userId, Social.Info.picture);
            // success is set only after these awaits, so Login's task completes last.
            await Social.SubmitScore(0);

            success = true;
        }

        public void GetProfilePicture(string userId, Texture2D picture)
        {
            // redirect=false makes the API return JSON with the picture URL rather than image
            // bytes.
            FB.API(userId+"/picture?height=100&width=100&redirect=false", HttpMethod.GET, async (IGraphResult result) => {
                if (result.Cancelled || !string.IsNullOrEmpty(result.Error)) 
                {
                    Debug.Log(userId);
                    Debug.LogError(result.Error);
                    return;
                }

                var data = (JObject)JsonConvert.DeserializeObject<JObject>(result.RawResult)["data"];

                if (data["url"] != null)
                {
                    using UnityWebRequest pictureLoader = UnityWebRequestTexture.GetTexture((string)data["url"]);
                    pictureLoader.SendWebRequest();

                    // Polls once a second until the download finishes.
                    while (!pictureLoader.isDone)
                    {
                        await Task.Delay(1000);
                    }

                    Texture2D source = ((DownloadHandlerTexture)pictureLoader.downloadHandler).texture;
                    // A failed download leaves the target texture unchanged.
                    if (source == null)
                    {
                        return;
                    }
                    // Writes into the caller's texture in place, so anyone holding it, such as
                    // Social.Info.picture, sees the new image.
                    picture.Resize (source.width, source.height);
                    picture.SetPixels (source.GetPixels ());
                    picture.Apply ();
                }
                else
                {
                    Debug.Log("No Profile Picture: " + userId);
                }
            });
        }

        public Task<bool> Invite()
        {
            FB.AppRequest(Local.GetConfig<SocialConfig>().inviteMessage, null, null, null, null, "", "", 
            result => 
            {
                if (result.Cancelled || !string.IsNullOrEmpty(result.Error)) 
                {
                    success = false;
                    return;
                }

                JObject json = JsonConvert.DeserializeObject<JObject>(result.RawResult);
                                    
                // The invite counts as sent only when the response contains a request id.
                if (json["request"] != null) 
                {
                    Debug.Log(json["request"]);
                    success = true;
                }
                else 
                {
                    success = false;
                }
            });

            return CreateAwaitingTask();
        }
    }
}
