// Stand-in for the Firebase Cloud Functions SDK (Firebase.Functions): a callable records each call for
// the host and completes. Only what the game's scripts call, plus a host side.
using System.Collections.Generic;
using System.Threading.Tasks;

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
            return Task.CompletedTask;
        }
    }

    // host side: one recorded call.
    public sealed record CallableCall(string Name, object Data);
}
