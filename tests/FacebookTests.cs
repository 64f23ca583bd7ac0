/*
 * Runs Facebook players against one shared database by switching the signed-in account on a single
 * device, and checks login, gifts, stage rankings, sharing, invites, cloud saves and relaunches.
 * The Fb helpers wrap the common steps: a fresh start or a relaunch from an earlier data folder,
 * signing in from Title, logging out, and reading or writing database paths, log lines and ranking
 * slots. Each test starts with Fb.NewGame and mostly signs players in and out in turn, so that one
 * player's actions show up for another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using Firebase.Database;
using Firebase.Functions;
using Firebase.Messaging;
using NorriLix;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Facebook players on one database: the host's accounts 1001 Ann, 1002 Ben, 1003 Cat, all friends.
public static class Fb
{
    // A new device, or with the data folder of an earlier run a relaunch of the app.
    public static void NewGame(string dataPath = null)
    {
        Play.NewGame(dataPath);
        Game.RegisterFacebookAccounts();
        Play.Scene("Title");
    }

    // From Title with the account (null: already signed in); a new player goes through Story1 (Space) to the map.
    public static void SignIn(string id, string scene = "Map1")
    {
        if (id != null) { Play.Do("facebook " + id); Play.Click("Facebook"); }
        // A new player lands in Story1, a returning one in Map1.
        Play.Until(() => Host.ActiveScene is "Story1" or "Map1");
        // Space is pressed only when the scene reached is not the one asked for: SignIn("1001")
        // for a new player lands in Story1 and presses Space to reach Map1, while SignIn("1001",
        // "Story1") stays there.
        if (Host.ActiveScene != scene) Guest.Press(KeyCode.Space);
        Play.Scene(scene);
    }

    public static void LogOut()
    {
        Play.Click("Logout");
        Play.Scene("Title");
    }

    public static string DataPath => Application.persistentDataPath;
    /// <summary>
    /// Matches a whole logged line, not part of one, reading the list under a lock on it.
    /// </summary>
    public static bool Logged(string line) { lock (Debug.logs) return Debug.logs.Contains(line); }
    /// <summary>
    /// Blocks until the read completes and returns the raw stored value.
    /// </summary>
    public static object Db(string path) => FirebaseDatabase.DefaultInstance.RootReference.Child(path).GetValueAsync().Result.Value;
    public static void SetDb(string path, object value) => FirebaseDatabase.DefaultInstance.RootReference.Child(path).SetValueAsync(value).Wait();
    /// <summary>
    /// Gives null when no object has the slot name.
    /// </summary>
    public static string Slot(string slot, string field = "Name") => Host.Find(slot)?.transform.Find(field).GetComponent<Text>().text;
    /// <summary>
    /// Sorts both friend slot names, so their order on screen does not matter; a and b must be
    /// passed already sorted, e.g. Ranks("Ann", "Ben") matches Friend1 Ben and Friend2 Ann.
    /// </summary>
    public static bool Ranks(string a, string b) => new[] { Slot("Friend1"), Slot("Friend2") }.OrderBy(n => n).SequenceEqual(new[] { a, b });
}

public class FacebookTests
{
    [Fact]
    public void LoginNeedsAnAccountAndInternetAndRunsAtTitleStartWhenSignedIn()
    {
        Fb.NewGame();
        Play.Click("Facebook"); // no account on the device: the login is cancelled
        // The login shows Loading... and then returns to Title without a signed-in player.
        Guest.UntilShown("Loading...");
        Play.Until(() => !Guest.Shows("Loading..."));
        Assert.Equal("Title", Host.ActiveScene);
        Assert.False(FB.IsLoggedIn);

        Play.Do("facebook 1002");
        // Offline, the login stops at the no-connection message; going online and pressing Retry
        // completes it into Story1 as a new player.
        Play.Do("offline");
        Play.Click("Facebook");
        Guest.UntilShown("No internet connection");
        Play.Do("online");
        Play.Click("Retry");
        Play.Scene("Story1");
        Guest.Press(KeyCode.Space);
        Play.Scene("Map1");
        Fb.LogOut();
        Assert.False(FB.IsLoggedIn);

        Fb.SignIn("1001", "Story1");
        var uid = Cloud.UserId;
        Assert.Equal(("Ann", "Lee", "ann@example.com"), (Social.Info.firstName, Social.Info.lastName, Social.Info.email));
        Assert.Equal(uid, Fb.Db("Facebook/1001"));
        Assert.Equal("Ann", Fb.Db($"UserInfo/{uid}/first_name"));
        Assert.Equal(FirebaseMessaging.DeviceToken, Fb.Db($"UserInfo/{uid}/regToken"));
        // Only Ben, who signed in earlier in this test, is listed as a friend; Cat has not signed
        // in on this database.
        var ben = Assert.Single(Social.Info.friends);
        Assert.Equal(("1002", Fb.Db("Facebook/1002")), (ben.socialId, (object)ben.cloudId));
        Play.Until(() => ben.picture.width == 100 && Social.Info.picture.width == 100);
        // A new account starts with 3 candy and no stage records.
        Assert.Equal((3, 0), (Local.GetProfile<PlayerProfile>().candy, Local.GetProfile<StageProfile>().stages.Count));
    }

    [Fact]
    public void FriendsGetGiftsOncePerDelayAndTheReceiverAcceptsOrIgnoresThem()
    {
        Fb.NewGame();
        Fb.SignIn("1001");
        Fb.LogOut();
        Fb.SignIn("1002");
        Play.Click("Friends");
        Play.Click("SkipSendGiftTutorial");
        Assert.True(Guest.Shows("Ann Lee"));
        Play.Click("SendGift");
        Guest.UntilShown("ส่งของขวัญสำเร็จ");
        var push = Assert.Single(FirebaseFunctions.Calls);
        // The push goes through the sendMessage function with Ann's id as the target.
        Assert.Equal(("sendMessage", "1001"), (push.Name, ((Dictionary<string, object>)push.Data)["targetId"]));
        Assert.True(Fb.Logged("Received a new message from: sendMessage")); // Ann's token is this device's

        // A second gift within SocialConfig's giftDelay (an hour): the wait popup, nothing sent.
        Play.Click("Map2");
        Play.Scene("Map2");
        Play.Click("Friends");
        Play.Click("SendGift");
        const string wait = "คุณได้ส่งของไปแล้ว ลองใหม่อีกครั้งหลังจากผ่านไป ";
        Play.Until(() => Guest.Shows(wait + "1 ชั่วโมง") || Guest.Shows(wait + "59 นาที"));
        // Calls still holds only the first gift, so the second press sent nothing.
        Assert.Single(FirebaseFunctions.Calls);
        Fb.LogOut();

        Fb.SignIn("1003");
        Play.Click("Friends");
        Play.Click("SendGift"); // Cat's first friend: Ann
        // Cat's gift is the second function call.
        Play.Until(() => FirebaseFunctions.Calls.Count == 2);
        Fb.LogOut();

        Fb.SignIn("1001");
        Guest.UntilShown("new gifts");
        Play.Click("Gifts");
        Assert.True(Guest.Shows("Ben Ray") && Guest.Shows("Cat Kim"));
        Play.Click("AcceptGift");
        Play.Until(() => !Guest.Shows("Ben Ray"));
        // Accepting Ben's gift gives one candy piece; ignoring Cat's below leaves it at 1.
        Assert.Equal(1, UserData.Instance.playerProfile.candyPiece);
        Play.Click("IgnoreGift");
        Play.Until(() => !Guest.Shows("Cat Kim"));
        Assert.Equal(1, UserData.Instance.playerProfile.candyPiece);
        // The stored statuses are sorted, so the check holds whatever order the gifts come back
        // in.
        var statuses = ((Dictionary<string, object>)Fb.Db("Gift/" + Cloud.UserId)).Values
            .Select(g => ((Dictionary<string, object>)g)["accept_status"]).OrderBy(s => s);
        Assert.Equal(new object[] { "I", "Y" }, statuses);
    }

    [Fact]
    public void AWonStageIsRankedAmongFriendsSharedAndFriendsInvited()
    {
        Fb.NewGame();
        Fb.SignIn("1002");
        Fb.LogOut();
        Fb.SignIn("1001");
        Play.Click("Stage1");
        Play.Until(() => Fb.Ranks("Ann", "Ben"));
        Play.Click("CloseStage");
        // Loads the level directly through Host.Invoke.
        Host.Invoke(() => SceneManager.LoadScene("Level1-1"));
        Play.Scene("Level1-1");
        Play.Until(() => Host.Find("ScoreTutorialNext"), 3);
        for (int i = 0; i < 3; i++) Play.Click("ScoreTutorialNext");
        Play.Until(() => Play.Find<Stage>().StartTime > 0, 5);
        Play.Click("AutoWin");
        // Either a bonus phase with its SkipBonus button or the result screen comes first.
        Play.Until(() => Host.Find("SkipBonus") || GameManager.Instance.resultUI.opened);
        Host.Click("SkipBonus");
        Play.Until(() => GameManager.Instance.resultUI.opened, 15);
        Play.Click("Share"); // while the score still counts up
        Play.Until(() => !Host.Find("Skip") && FB.Shares.Count == 1, 15);
        var score = Local.GetProfile<StageProfile>().stages.Single(s => s.stage == 1).score;
        // Convert.ToInt32 accepts whichever numeric type the database returns for the stored
        // score.
        Assert.Equal(score, Convert.ToInt32(Fb.Db($"Score/Stage-1/{Cloud.UserId}")));
        Assert.Equal(("1", "Ann", "Ben"), (Host.Find("ResultPlayerRank").GetComponent<Text>().text,
            Host.Find("ResultFriend1Name").GetComponent<Text>().text, Host.Find("ResultFriend2Name").GetComponent<Text>().text));
        Assert.True(Fb.Logged($"Facebook: 1001 shared \"Water Puzzle\": I scored {score} points on STAGE 01!"));

        Play.Click("BackToMap"); // stage 1 newly passed: its gallery first
        Play.Scene("Gallery1");
        Play.Click("BackToMap");
        Play.Scene("Map1");
        Play.Click("Invite");
        Play.Until(() => FB.AppRequests.Count == 1);
        Assert.True(Fb.Logged("Facebook: app request from 1001 to 1002, 1003: Come and play with me!"));
        Fb.LogOut();

        Fb.NewGame(Fb.DataPath); // a relaunch: the database is kept
        // Ann's uid is looked up through Facebook/1001; storing score + 0.5 checks that a
        // fractional best score is still read and shown as a whole number.
        Fb.SetDb($"Score/Stage-1/{Fb.Db("Facebook/1001")}", score + 0.5); // a best score stored with a fraction
        Fb.SignIn("1002");
        Play.Click("Stage1");
        Play.Until(() => Fb.Slot("Friend1") == "Ann");
        // With a score of 12345, Friend1's score reads 12,345 under a comma-grouping culture; Ben,
        // below Ann, is rank 2.
        Assert.Equal(($"{score:##,#}", "2"), (Fb.Slot("Friend1", "Score"), Fb.Slot("PlayerRank", "Rank")));
    }

    [Fact]
    public void StageEventsOfFacebookPlayersAreLoggedAndThePushTokenSubmitted()
    {
        Fb.NewGame();
        Fb.SignIn("1001");
        Assert.Equal(FirebaseMessaging.DeviceToken, Fb.Db($"UserInfo/{Cloud.UserId}/regToken"));
        Play.Click("Stage1");
        Guest.UntilShown("STAGE 01");
        // Playing stage 1 as a new account opens Story1, and the start is logged as an analytics
        // event.
        Play.Click("Play");
        Play.Scene("Story1");
        Assert.True(Fb.Logged("Firebase Analytics: stage1 action=started"));
    }

    [Fact]
    public void ProfileIsSavedToTheCloudPictureOnTheLocatorAndLogoutSignsOut()
    {
        Fb.NewGame();
        Fb.SignIn("1001");
        var picture = Host.Find("LocatorPicture").GetComponent<RawImage>();
        // The locator's picture is the same texture object as the player's loaded 100-pixel
        // profile picture.
        Play.Until(() => picture.texture == Social.Info.picture && Social.Info.picture.width == 100);
        Guest.UntilShown("Tap a stage to play");
        Play.Click("SkipTutorial");
        Guest.UntilShown("Claim");
        Play.Click("Claim");
        // 1L.Equals passes only when the database holds the total as a long, not an int or a
        // double.
        Play.Until(() => 1L.Equals(Fb.Db($"Save/{Cloud.UserId}/DailyRewardProfile/totalDay")));
        Fb.LogOut();
        Assert.False(FB.IsLoggedIn);
        // Logging out empties the local list of seen story scenes, yet the next sign-in skips
        // Story1 and restores the claimed reward and the candy piece.
        Assert.Empty(Local.GetProfile<PlayerProfile>().storyScenes);

        Fb.SignIn("1001"); // Story1 seen: straight to the map
        var player = UserData.Instance.playerProfile;
        Assert.Equal((true, 1, 1), (player.guideUI, player.candyPiece, Local.GetProfile<DailyRewardProfile>().totalDay));
    }

    [Fact]
    public void ARelaunchSignsTheFacebookPlayerInUntilLogout()
    {
        Fb.NewGame();
        Fb.SignIn("1001");
        var user = $"UserInfo/{Cloud.UserId}/";
        // Both timestamps are kept to compare after the relaunch.
        var (created, updated) = (Fb.Db(user + "createdAt"), Fb.Db(user + "updatedAt"));
        Guest.UntilShown("Tap a stage to play");
        Play.Click("SkipTutorial");
        Guest.UntilShown("Claim");
        Play.Click("Claim");
        Play.Until(() => UserData.Instance.playerProfile.candyPiece == 1);

        Fb.NewGame(Fb.DataPath);
        // The relaunch signs Ann in without any input on Title; ?. covers the moment before the
        // profile is loaded.
        Play.Until(() => Host.ActiveScene == "Map1" && UserData.Instance.playerProfile?.candyPiece == 1);
        Assert.Equal("1001", Social.Info.userId);
        Assert.Equal(created, Fb.Db(user + "createdAt")); // the profile submitted again keeps its first date
        Assert.NotEqual(updated, Fb.Db(user + "updatedAt"));
        Fb.LogOut();

        Fb.NewGame(Fb.DataPath);
        // Three seconds without input show that, after logout, the relaunch stays on Title.
        Host.Run(3);
        Assert.True(Host.ActiveScene == "Title" && Guest.Shows("Facebook") && !FB.IsLoggedIn);
    }

    // Done when: two players on one database, switching the device's account, send and receive
    // a gift and see each other in a stage's ranking.
    [Fact]
    public void TwoPlayersSwitchAccountsSendAndReceiveAGiftAndRankEachOther()
    {
        Fb.NewGame();
        Fb.SignIn("1001");
        Fb.LogOut();
        Fb.SignIn("1002");
        Play.Click("Friends");
        Play.Click("SendGift");
        Guest.UntilShown("ส่งของขวัญสำเร็จ");
        Play.Click("Stage1");
        Play.Until(() => Fb.Ranks("Ann", "Ben"));
        Fb.LogOut();

        Fb.NewGame(Fb.DataPath); // a relaunch: the database is kept
        // Writes a gift from a sender outside Ann's friends directly under her uid.
        Fb.SetDb($"Gift/{Fb.Db("Facebook/1001")}/stranger", new Dictionary<string, object> { ["sender"] = "stranger", ["first_name"] = "Dan",
            ["last_name"] = "Fox", ["payload"] = "pieceCandy=1", ["accept_status"] = "N", ["createdAt"] = 1L }); // not among Ann's friends
        Fb.SignIn("1001");
        Play.Click("Gifts");
        Guest.UntilShown("Ben Ray");
        Assert.True(Guest.Shows("Dan Fox"));
        Play.Click("AcceptAll");
        // Two candy pieces: one from Ben's gift and one from the stranger's pieceCandy=1 payload.
        Play.Until(() => !Guest.Shows("Ben Ray") && !Guest.Shows("Dan Fox") && UserData.Instance.playerProfile.candyPiece == 2);
        Play.Click("Stage1");
        Play.Until(() => Fb.Ranks("Ann", "Ben"));
    }
}
