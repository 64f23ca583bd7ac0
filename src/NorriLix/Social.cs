using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace NorriLix
{
    /// <summary>
    /// The signed-in player as the social agent fills it in. network is "Private" (guest),
    /// "Facebook" or "Firebase".
    /// </summary>
    public class SocialInfo
    {
        public string network;
        public bool loggedIn;
        public string userId;
        public string accessToken;
        public string firstName;
        public string lastName;
        public string email;
        public Texture2D picture = new Texture2D(0, 0);
        public List<UserInfo> friends = new List<UserInfo>();
        public List<RequestInfo> gifts = new List<RequestInfo>();
    }

    /// <summary>
    /// Front of the social network. Login, logout, invite and pictures go to the agent given to
    /// Init; users, scores and gifts go on to NorriLix.Cloud.
    /// </summary>
    public static class Social
    {
        static ISocial agent;

        public static SocialInfo Info { get; private set; } = new SocialInfo();

        /// <summary>
        /// Sets the agent and starts a new, signed-out Info.
        /// </summary>
        public static void Init(ISocial socialAgent)
        {
            agent = socialAgent;
            Info = new SocialInfo();
        }

        public static Task<bool> Login(string username = null, string password = null)
        {
            return Agent.Login(username, password);
        }

        public static Task<bool> Logout()
        {
            return Agent.Logout();
        }

        public static Task<bool> Invite()
        {
            return Agent.Invite();
        }

        public static void GetProfilePicture(string userId, Texture2D picture)
        {
            Agent.GetProfilePicture(userId, picture);
        }

        /// <summary>
        /// Registers the player in the cloud with the keys the cloud agents read.
        /// </summary>
        public static Task<AgentResponse> SubmitUser()
        {
            return Cloud.SubmitUser(new Dictionary<string, string>
            {
                ["network"] = Info.network ?? "",
                ["uid"] = Info.userId ?? "",
                ["first_name"] = Info.firstName ?? "",
                ["last_name"] = Info.lastName ?? "",
                ["email"] = Info.email ?? "",
            });
        }

        /// <summary>
        /// The cloud keeps the best score. uid and the names go with it, since a score record is
        /// also what FireRestCloud ranks players by.
        /// </summary>
        public static Task<AgentResponse> SubmitScore(int score)
        {
            return Cloud.SubmitScore(new Dictionary<string, string>
            {
                ["network"] = Info.network ?? "",
                ["uid"] = Info.userId ?? "",
                ["first_name"] = Info.firstName ?? "",
                ["last_name"] = Info.lastName ?? "",
                ["score"] = score.ToString(),
            });
        }

        /// <summary>
        /// friendSocialId is the friend's id on the player's network.
        /// </summary>
        public static Task<AgentResponse> SendGift(string friendSocialId, string payload)
        {
            return Cloud.SendGift(friendSocialId, Info.network, payload);
        }

        /// <summary>
        /// Fills Info.gifts with the gifts not yet answered.
        /// </summary>
        public static Task<bool> GetGift()
        {
            return Cloud.GetGift();
        }

        public static Task<bool> AcceptGift(string requestId)
        {
            return Cloud.UpdateGift(true, requestId);
        }

        public static Task<bool> IgnoreGift(string requestId)
        {
            return Cloud.UpdateGift(false, requestId);
        }

        static ISocial Agent
        {
            get
            {
                if (agent == null)
                {
                    throw new InvalidOperationException("Social.Init has not been called.");
                }
                return agent;
            }
        }
    }
}
