using System.Collections.Generic;
using System.Threading.Tasks;

namespace NorriLix
{
    /// <summary>
    /// Front of the cloud back end given to Init (FirebaseCloud or FireRestCloud). Before Init,
    /// UserId is null and the calls fail without reaching anything.
    /// </summary>
    public static class Cloud
    {
        public static ICloud Agent { get; private set; }

        public static string UserId => Agent?.UserId;

        public static void Init(ICloud cloudAgent)
        {
            Agent = cloudAgent;
        }

        public static Task<bool> LoadProfile()
        {
            return Agent != null ? Agent.LoadProfile() : Task.FromResult(false);
        }

        public static Task<bool> SaveProfile()
        {
            return Agent != null ? Agent.SaveProfile() : Task.FromResult(false);
        }

        public static Task<string> SignIn(string email, string password)
        {
            return Agent != null ? Agent.SignIn(email, password) : Task.FromResult<string>(null);
        }

        /// <summary>
        /// data holds network, uid, first_name, last_name and email.
        /// </summary>
        public static Task<AgentResponse> SubmitUser(Dictionary<string, string> data)
        {
            return Agent != null ? Agent.SubmitUser(data) : Failed();
        }

        /// <summary>
        /// data holds network and score.
        /// </summary>
        public static Task<AgentResponse> SubmitScore(Dictionary<string, string> data)
        {
            return Agent != null ? Agent.SubmitScore(data) : Failed();
        }

        public static Task<AgentResponse> SendGift(string receiverId, string network, string payload)
        {
            return Agent != null ? Agent.SendGift(receiverId, network, payload) : Failed();
        }

        public static Task<bool> GetGift()
        {
            return Agent != null ? Agent.GetGift() : Task.FromResult(false);
        }

        /// <summary>
        /// accept true marks the gift accepted, false ignored.
        /// </summary>
        public static Task<bool> UpdateGift(bool accept, string requestId)
        {
            return Agent != null ? Agent.UpdateGift(accept, requestId) : Task.FromResult(false);
        }

        static Task<AgentResponse> Failed()
        {
            return Task.FromResult(new AgentResponse { succeeded = false });
        }
    }
}
