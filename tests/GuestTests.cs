/*
 * Gives the other test classes a shared guest login: a fresh game, then the Title scene, then an
 * optional seed applied to the locally saved profiles before the Guest button is pressed. The
 * login ends with a wait for the target scene or for the loaded player profile. GuestTests uses it
 * to check the first-run route through Story1, a return on the same data folder, the settings
 * panel and the offline popup.
 */
using System;
using System.IO;
using System.Linq;
using NorriLix;
using UnityEngine;
using Xunit;

// A guest on a new device, its saved profile seeded first, logged in from Title.
public static class Guest
{
    /// <summary>
    /// The seed runs after Title is reached and before the Guest click, so it edits the profiles
    /// loaded from disk and saves them back. With scene null the wait ends once the player profile
    /// is loaded, not on a scene.
    /// </summary>
    public static void Login(Action<PlayerProfile, StageProfile> seed = null, string scene = "Map1", string dataPath = null)
    {
        Play.NewGame(dataPath);
        Play.Scene("Title");
        if (seed != null)
        {
            Local.Init();
            Local.LoadProfile();
            seed(Local.GetProfile<PlayerProfile>(), Local.GetProfile<StageProfile>());
            Local.SaveProfile();
        }
        Play.Click("Guest");
        if (scene != null) Play.Scene(scene);
        else Play.Until(() => UserData.Instance.playerProfile != null, 8);
    }

    // Stages 1..last passed with the given stars; Story1 seen.
    public static Action<PlayerProfile, StageProfile> Passed(int last, int star = 3, bool guideUI = true) => (player, stages) =>
    {
        player.storyScenes.Add("Story1");
        player.guideUI = guideUI;
        Stages(stages, last, star);
    };

    public static void Stages(StageProfile profile, int last, int star = 3)
    {
        // Stage s gets score 1000 * s, so last = 3 saves scores of 1000, 2000 and 3000. With last
        // = 0 the loop adds nothing.
        for (int s = 1; s <= last; s++) profile.stages.Add(new StageProfileData { stage = s, star = star, score = 1000 * s });
    }

    public static bool Shows(string text) => Host.Texts().Contains(text);
    public static void UntilShown(string text) => Play.Until(() => Shows(text));

    public static void Press(KeyCode key) => Play.Do("key " + key); // the host's key command
}

public class GuestTests
{
    [Fact]
    public void GuestGoesToStory1FirstThenToTheMapOfTheNextStage()
    {
        // A fixed data folder lets the second login below reuse the same saved device state.
        var path = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Guest.Login(scene: "Story1", dataPath: path);
        // The uid written at the first login is later compared with the social user id, showing
        // that the identity survives a new login.
        var id = PlayerPrefs.GetString("private_uid");
        Assert.NotEmpty(id);
        var daily = Device.LocalNotifications.Pending.Single(n => n.Id == "daily");
        // The daily notification must be pending for 09:00 tomorrow, within five seconds.
        Assert.True(Math.Abs((daily.FireTime - DateTime.Today.AddDays(1).AddHours(9)).TotalSeconds) < 5);
        Guest.Press(KeyCode.Space);
        Play.Scene("Map1");

        // The same device later, stages 1-12 passed: the map of stage 13.
        Guest.Login((_, stages) => Guest.Stages(stages, 12), "Map2", path);
        // The second login finds the same id and the Story1 entry saved by the first visit.
        Assert.Equal(id, Social.Info.userId);
        Assert.Contains("Story1", UserData.Instance.playerProfile.storyScenes);
    }

    [Fact]
    public void SettingsToggleSoundShowCreditsAndLogOutToTitle()
    {
        Guest.Login(Guest.Passed(2));
        Play.Click("SoundToggle");
        // The toggle mutes and restores the global listener volume: 0 after one click, 1 after the
        // second.
        Assert.Equal(0f, AudioListener.volume);
        Play.Click("SoundToggle");
        Assert.Equal(1f, AudioListener.volume);
        Play.Click("Credits");
        Assert.True(Guest.Shows("version 1.0.000"));
        Play.Click("CloseCredits");
        Assert.False(Guest.Shows("version 1.0.000"));
        Play.Click("Logout");
        Play.Scene("Title");
        // Logging out empties the local stage and story lists, so the seeded progress is gone at
        // Title.
        Assert.Empty(Local.GetProfile<StageProfile>().stages);
        Assert.Empty(Local.GetProfile<PlayerProfile>().storyScenes);
    }

    [Fact]
    public void OfflineOnTheMapTheNoInternetPopupClosesRetriesAndGoesBackToTitle()
    {
        Guest.Login((player, stages) =>
        {
            Guest.Passed(1)(player, stages);
            // Reachability is cut inside the seed, before the Guest click, so the popup is due as
            // soon as the map opens.
            Application.internetReachability = NetworkReachability.NotReachable;
        });
        Guest.UntilShown("No internet connection");
        // Reachability is restored before Retry, so the retry succeeds and the daily reward can
        // follow.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Play.Click("Retry");
        Guest.UntilShown("Claim");
        Play.Click("Claim");
        Guest.UntilShown("CloseDaily");
        Play.Click("CloseDaily");

        // Offline again: the popup reappears on each map entered. CloseNoInternet stays on the
        // map, while BackToTitle leaves it and clears the saved stages.
        Application.internetReachability = NetworkReachability.NotReachable;
        Play.Click("Map2");
        Play.Scene("Map2");
        Guest.UntilShown("No internet connection");
        Play.Click("CloseNoInternet");
        Assert.False(Guest.Shows("No internet connection"));
        Play.Click("Map1");
        Play.Scene("Map1");
        Guest.UntilShown("No internet connection");
        Play.Click("BackToTitle");
        Play.Scene("Title");
        Assert.Empty(Local.GetProfile<StageProfile>().stages);
    }
}
