/*
 * Signs in without an outside social network. The user id is a device identifier stored in
 * PlayerPrefs under "private_uid", so every later login on the device reuses the first stored
 * value. Profile pictures are one placeholder image shared by every user, downloaded and copied
 * into the caller's texture.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;



namespace NorriLix
{
    public class PrivateSocial : ISocial
    {


        /// <summary>
        /// Username and password are ignored, and login always succeeds.
        /// </summary>
        public async Task<bool> Login(string username, string password)
        {
            Social.Info.network = "Private";
            Social.Info.loggedIn = true;

            if (PlayerPrefs.HasKey("private_uid"))
            {
                Social.Info.userId = PlayerPrefs.GetString("private_uid");
            }
            else
            {
                Social.Info.userId = SystemInfo.deviceUniqueIdentifier;
                PlayerPrefs.SetString("private_uid", Social.Info.userId);
            }
            return true;
        }

        /// <summary>
        /// userId is ignored. The copy happens in the completion callback, so the texture keeps its
        /// old pixels until the download finishes; resizing first makes it match the size of the
        /// pixel array passed to SetPixels.
        /// </summary>
        public void GetProfilePicture(string userId, Texture2D picture)
        {
            string url = $"https://app.example/images/no-pic.png";


            UnityWebRequest request = UnityWebRequestTexture.GetTexture(url);

            request.SendWebRequest().completed += (r) =>
            {
                var texture = DownloadHandlerTexture.GetContent(request);
                picture.Resize(texture.width, texture.height);
                picture.SetPixels(texture.GetPixels());
                picture.Apply();
                request.Dispose();
            };

        }

        public Task<bool> Logout()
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

        public Task<bool> PostAchievement(string id)
        {
            throw new System.NotImplementedException();
        }

        public Task<bool> Invite()
        {
            throw new System.NotImplementedException();
        }
    }
}
