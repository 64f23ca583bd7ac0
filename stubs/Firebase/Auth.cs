// Stand-in for the Firebase Authentication SDK (Firebase.Auth): sign-in with a Facebook access token
// (the same Facebook user always gets the same user id), anonymous sign-in (a new user each time) and
// email sign-in (only accounts the host added). Only what the game's scripts call, plus a host side.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Firebase.Auth
{
    public sealed class FirebaseAuth
    {
        static readonly object gate = new object();
        static readonly Dictionary<string, FirebaseUser> users = new Dictionary<string, FirebaseUser>();
        static readonly Dictionary<string, string> emailPasswords = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static FirebaseAuth DefaultInstance { get; } = new FirebaseAuth();

        public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
        {
            // The token must be one the Facebook stand-in handed out; its Facebook user decides the id.
            string facebookUserId = credential == null ? null : Facebook.Unity.FB.UserIdOfToken(credential.Token);
            if (facebookUserId == null)
            {
                return Task.FromException<FirebaseUser>(new InvalidOperationException("The supplied auth credential is malformed or has expired."));
            }
            return Task.FromResult(UserFor(StableId("fb", "facebook:" + facebookUserId)));
        }

        public Task<FirebaseUser> SignInAnonymouslyAsync() =>
            Task.FromResult(UserFor("an" + Guid.NewGuid().ToString("N").Substring(0, 26)));

        public Task<FirebaseUser> SignInWithEmailAndPasswordAsync(string email, string password)
        {
            lock (gate)
            {
                if (email == null || !emailPasswords.TryGetValue(email, out string known))
                {
                    return Task.FromException<FirebaseUser>(new InvalidOperationException("There is no user record corresponding to this identifier."));
                }
                if (known != password)
                {
                    return Task.FromException<FirebaseUser>(new InvalidOperationException("The password is invalid."));
                }
            }
            return Task.FromResult(UserFor(StableId("em", "email:" + email.ToLowerInvariant())));
        }

        static FirebaseUser UserFor(string userId)
        {
            lock (gate)
            {
                if (!users.TryGetValue(userId, out FirebaseUser user)) users[userId] = user = new FirebaseUser(userId);
                return user;
            }
        }

        // A 28-character id that depends only on the text.
        static string StableId(string prefix, string text)
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(text));
            return prefix + Convert.ToHexString(hash).ToLowerInvariant().Substring(0, 26);
        }

        // host side: an email account that SignInWithEmailAndPasswordAsync accepts; returns its user id.
        public static string AddEmailAccount(string email, string password)
        {
            if (email == null) throw new ArgumentNullException(nameof(email));
            lock (gate) emailPasswords[email] = password;
            return StableId("em", "email:" + email.ToLowerInvariant());
        }

        // host side: forgets the email accounts and the users' stored profiles (tests).
        public static void Reset()
        {
            lock (gate)
            {
                users.Clear();
                emailPasswords.Clear();
            }
        }
    }

    public sealed class Credential
    {
        internal Credential(string token) => Token = token;

        internal string Token { get; }
    }

    public static class FacebookAuthProvider
    {
        public static Credential GetCredential(string accessToken) => new Credential(accessToken);
    }

    public sealed class FirebaseUser
    {
        internal FirebaseUser(string userId) => UserId = userId;

        public string UserId { get; }

        // host side: the name last stored by UpdateUserProfileAsync.
        public string DisplayName { get; private set; }

        public Task UpdateUserProfileAsync(UserProfile profile)
        {
            if (profile?.DisplayName != null) DisplayName = profile.DisplayName;
            return Task.CompletedTask;
        }
    }

    public sealed class UserProfile
    {
        public string DisplayName { get; set; }
    }
}
