// Stand-in for the Firebase Cloud Functions SDK (Firebase.Functions): a callable records each call for
// the host and completes; the game's one function, sendMessage, does its work here. Only what the
// game's scripts call, plus a host side.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Firebase.Database;
using Firebase.Messaging;

namespace Firebase.Functions
{
    public sealed class FirebaseFunctions
    {
        static readonly object gate = new object();
        static readonly List<CallableCall> calls = new List<CallableCall>();

        public static FirebaseFunctions DefaultInstance { get; } = new FirebaseFunctions();

        public HttpsCallableReference GetHttpsCallable(string name) => new HttpsCallableReference(name);

        internal static void Record(CallableCall call)
        {
            lock (gate) calls.Add(call);
        }

        // host side: every call so far, oldest first.
        public static IReadOnlyList<CallableCall> Calls
        {
            get { lock (gate) return calls.ToArray(); }
        }

        // host side
        public static void Reset()
        {
            lock (gate) calls.Clear();
        }
    }

    public sealed class HttpsCallableReference
    {
        readonly string name;

        internal HttpsCallableReference(string name) => this.name = name;

        public Task CallAsync(object data)
        {
            FirebaseFunctions.Record(new CallableCall(name, data));
            try
            {
                if (name == "sendMessage") SendMessage((IDictionary<string, object>)data);
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }

        // The target's social id on its network (what the game writes at "<network>/<socialId>")
        // names its user, whose regToken is the device to notify; this device's token gets the
        // message (title, body) through FirebaseMessaging.
        void SendMessage(IDictionary<string, object> data)
        {
            var root = FirebaseDatabase.DefaultInstance.RootReference;
            var user = root.Child($"{data["network"]}/{data["targetId"]}").GetValueAsync().Result.Value;
            var token = user == null ? null : root.Child($"UserInfo/{user}/regToken").GetValueAsync().Result.Value;
            if (token is string t && t == FirebaseMessaging.DeviceToken) FirebaseMessaging.DeliverMessage(name, $"{data["title"]}", $"{data["body"]}");
        }
    }

    // host side: one recorded call.
    public sealed record CallableCall(string Name, object Data);
}
