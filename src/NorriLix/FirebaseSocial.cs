/*
 * Implements the social interface for email/password accounts on Firebase; only Login does work,
 * signing in through Cloud and then submitting the user and an initial score.
 */
using System.Threading.Tasks;
using Firebase.Auth;
using UnityEngine;

namespace NorriLix
{
    public class FirebaseSocial : ISocial
    {
        public void GetProfilePicture(string userId, Texture2D picture)
        {
            throw new System.NotImplementedException();
        }

        public Task<bool> Invite()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Returns true without doing anything when already logged in. Otherwise network is set to
        /// "Firebase" first, the value FirebaseCloud's sign-in treats as already signed in, reusing
        /// Social.Info.userId. An empty uid returns false, and exceptions from Cloud.SignIn reach
        /// the caller.
        /// </summary>
        public async Task<bool> Login(string username, string password)
        {   
            if(!Social.Info.loggedIn)
            {
                Social.Info.network = "Firebase";
                
                var userId = await Cloud.SignIn(username, password);
                Social.Info.userId = userId;

                if(!string.IsNullOrEmpty(Social.Info.userId))
                {
                    Social.Info.email = username;
                    Social.Info.loggedIn = true;          
                    await Social.SubmitUser();
                    await Social.SubmitScore(0);
                }
                else
                {
                    return false;
                }
            }
            
            return true;
        }

        public Task<bool> Logout()
        {
            throw new System.NotImplementedException();
        }

        public Task<bool> PostAchievement(string id)
        {
            throw new System.NotImplementedException();
        }

        public Task<bool> PostRecommend()
        {
            throw new System.NotImplementedException();
        }

        public Task<bool> PostScore(int score)
        {
            throw new System.NotImplementedException();
        }
    }
}
