/*
 * Connects the game to Firebase. It stores the push registration token under the signed-in user,
 * keeps each user's best score per stage in the database, builds a friends' leaderboard for a
 * stage, and asks a callable cloud function to send a gift notification. Init must run first,
 * since it subscribes to the token and message events and sets the functions instance that
 * PushSendGiftNotification uses. The token waits in a static field until SubmitToken writes it.
 * Database reads and writes all go through Cloud.Agent, and results come back as AgentResponse
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using UnityEngine;

using Firebase.Auth;
using Firebase.Functions;
using Firebase.Messaging;
using Firebase.Database;


using NorriLix;
using Social = NorriLix.Social;

public class FirebaseCloudExtension
{
    /// <summary>
    /// Stays empty until OnTokenReceived fires, and SubmitToken writes nothing while it is empty.
    /// </summary>
    static string regToken = "";
    static FirebaseFunctions functions;

    
    /// <summary>
    /// True when Unity reports any reachable network. It does not check that Firebase itself
    /// answers.
    /// </summary>
    public static bool IsConnectingInternet{
        get{
            return Application.internetReachability != NetworkReachability.NotReachable;
        }
    }

    public static void Init()
    {
        FirebaseMessaging.TokenReceived += OnTokenReceived;
        FirebaseMessaging.MessageReceived += OnMessageReceived;
        functions = FirebaseFunctions.DefaultInstance;
    }

    public static void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        Debug.Log("Received Registration Token: " + token.Token);
        regToken = token.Token;
    }

    public static void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        Debug.Log("Received a new message from: " + e.Message.From);
    }

    public static async Task SubmitToken()
    {
        // Both the token and a user id are needed, so if either is missing the method returns
        // without writing.
        if(string.IsNullOrEmpty(regToken) || string.IsNullOrEmpty(Cloud.UserId))
        {
            return;
        }

        string path = $"UserInfo/{Cloud.UserId}/regToken";
        await Cloud.Agent.SetValueAsync(path, regToken);
    }

    public static async Task<AgentResponse> SubmitStageRanking(int stage, double score)
    {
        if(string.IsNullOrEmpty(Cloud.UserId))
        {
            return new AgentResponse{succeeded = false};
        }

        // For stage 3 and user u1 this gives Score/Stage-3/u1.
        string path = $"Score/Stage-{stage}/{Cloud.UserId}";

        AgentResponse response =  await Cloud.Agent.GetValueAsync(path);
        if(!response.succeeded)
        {
            return new AgentResponse {succeeded = false};
        }

        DataSnapshot snapshot = (DataSnapshot) response.payload;

        // A missing snapshot or value counts as 0, so the first positive score is always written.
        // After that, only a higher score replaces the stored one: with 120 stored, a new 95
        // leaves 120.
        if(score > double.Parse(snapshot != null ? (snapshot.Value ?? "0").ToString(): "0"))
        {
            await Cloud.Agent.SetValueAsync(path, score);
        }

        // Reports success whether or not the score was higher, with the user id as payload.
        return new AgentResponse {succeeded = true, payload = Cloud.UserId};
    }

    public static async Task<AgentResponse> GetTopFriendsStageRanking(int stage)
    {
        // All friend lookups run in parallel. Friends whose lookup failed or who have no cloud id
        // are dropped, and the rest are sorted highest score first.
        var friends = (await Task.WhenAll(Social.Info.friends.Select(f => GetFriendState(f)))).Where(u => u != null).OrderByDescending(u => u.score).ToList();
        
        async Task<UserInfo> GetFriendState(UserInfo f)
        {
            // Maps the friend's social id, under the node named by the current network, to their
            // cloud user id.
            AgentResponse socialIdResp = await Cloud.Agent.GetValueAsync($"{Social.Info.network}/{f.socialId}");
            if(!socialIdResp.succeeded)
            {
                return null;
            }

            DataSnapshot socialSnapshot = (DataSnapshot) socialIdResp.payload;
            if(socialSnapshot == null || socialSnapshot.Value == null)
            {
                return null;
            }

            AgentResponse scoreResp = await Cloud.Agent.GetValueAsync($"Score/Stage-{stage}/{socialSnapshot.Value.ToString()}");

            // A failed score read keeps the friend in the list with a score of 0.
            int score = 0;
            if(scoreResp.succeeded)
            {
                DataSnapshot scoreSnapshot = (DataSnapshot) scoreResp.payload;
                // Parsed as the double SubmitStageRanking writes; a fractional part is dropped.
                score = (int)double.Parse(scoreSnapshot != null ? (scoreSnapshot.Value ?? "0").ToString(): "0");
            }

            return new UserInfo 
            {
                cloudId = socialSnapshot.Value.ToString(),
                socialId = f.socialId,
                firstName = f.firstName,
                lastName = f.lastName,
                picture = f.picture,
                score = score
            };
        }

        return new AgentResponse{ succeeded = true, payload = friends };
    }

    public static async Task<AgentResponse> PushSendGiftNotification(string friendSocialId)
    {
        var data = new Dictionary<string, object>();

        data["targetId"] = friendSocialId;
        data["title"] = Application.productName;
        data["body"] = "คุณได้รับของขวัญจาก " + Social.Info.firstName;
        data["network"] = Social.Info.network;

        // Relies on Init having set functions beforehand.
        var function = functions.GetHttpsCallable("sendMessage");
        try
        {
            await function.CallAsync(data);

            return  new AgentResponse{ succeeded = true };
        }
        catch (System.Exception e)
        {
            // Any exception from the call is logged and returned as a failed response instead of
            // being rethrown.
            Debug.Log(e.Message);
            return new AgentResponse {succeeded = false};
        }
    }

}
