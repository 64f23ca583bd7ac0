// Stand-in for the Firebase Cloud Messaging SDK (Firebase.Messaging): a new TokenReceived subscriber
// is handed this device's token at once; a message the sendMessage function sends to this device's
// token is logged as the phone's notification and handed to MessageReceived. Only what the game's
// scripts call, plus a host side.
using System;

namespace Firebase.Messaging
{
    public static class FirebaseMessaging
    {
        static readonly object gate = new object();
        static EventHandler<TokenReceivedEventArgs> tokenReceived;
        static EventHandler<MessageReceivedEventArgs> messageReceived;

        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add
            {
                lock (gate) tokenReceived += value;
                value?.Invoke(null, new TokenReceivedEventArgs(DeviceToken));
            }
            remove
            {
                lock (gate) tokenReceived -= value;
            }
        }

        public static event EventHandler<MessageReceivedEventArgs> MessageReceived
        {
            add { lock (gate) messageReceived += value; }
            remove { lock (gate) messageReceived -= value; }
        }

        // host side: this device's registration token, fixed for the process.
        public static string DeviceToken { get; } = "device-token-" + Guid.NewGuid().ToString("N");

        // A message for this device: the notification, then the MessageReceived subscribers.
        internal static void DeliverMessage(string from, string title, string body)
        {
            UnityEngine.Debug.Log($"Firebase Messaging: notification \"{title}\": {body}");
            EventHandler<MessageReceivedEventArgs> handlers;
            lock (gate) handlers = messageReceived;
            handlers?.Invoke(null, new MessageReceivedEventArgs(new FirebaseMessage(from)));
        }

        // host side: drops every subscriber (tests).
        public static void Reset()
        {
            lock (gate)
            {
                tokenReceived = null;
                messageReceived = null;
            }
        }
    }

    public sealed class TokenReceivedEventArgs : EventArgs
    {
        internal TokenReceivedEventArgs(string token) => Token = token;

        public string Token { get; }
    }

    public sealed class MessageReceivedEventArgs : EventArgs
    {
        internal MessageReceivedEventArgs(FirebaseMessage message) => Message = message;

        public FirebaseMessage Message { get; }
    }

    public sealed class FirebaseMessage
    {
        internal FirebaseMessage(string from) => From = from;

        public string From { get; }
    }
}
