/*
 * Subscribes to Firebase Messaging events as soon as an instance is constructed, and only logs the
 * registration token and the sender of each incoming message.
 */
using Firebase.Messaging;
using UnityEngine;

namespace NorriLix
{
    public class FirebasePush : IPush
    {
        public FirebasePush(){
            FirebaseMessaging.TokenReceived += OnTokenReceived;
            FirebaseMessaging.MessageReceived += OnMessageReceived;
        }
        public void OnTokenReceived(object sender, TokenReceivedEventArgs token) {
            Debug.Log("Received Registration Token: " + token.Token);
        }

        public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
        {
            Debug.Log("Received a new message from: " + e.Message.From);
        }
    }
}
