// Test helpers: a fresh game on its own data folder, started as the host starts it.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    static bool booted;

    // A new device: empty world, empty PlayerPrefs, the stand-ins emptied, then the first scene.
    public static void NewGame(string dataPath = null)
    {
        Application.persistentDataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Host.Reset();
        Device.LocalNotifications.CancelAll();
        Firebase.Database.FirebaseDatabase.Reset();
        Firebase.Auth.FirebaseAuth.Reset();
        Firebase.Functions.FirebaseFunctions.Reset();
        Firebase.Analytics.FirebaseAnalytics.Reset();
        Facebook.Unity.FB.Reset();
        Debug.echo = false;
        // The game's static fields start over, as in a new process.
        GalleryManager.animationLevel = -1;
        GalleryManager.needShowTutorial = false;
        StoryManager.targetData = null;
        if (!booted)
        {
            // xunit runs the frames on a thread-pool thread that sleeps between them; the game's
            // Task.Delay timers need free pool threads to fire on time on a two-core machine.
            int threads = Math.Max(Environment.ProcessorCount, 8);
            System.Threading.ThreadPool.SetMinThreads(threads, threads);
            Game.Boot();
            booted = true;
        }
        else Host.Start(Scenes.First);
    }

    // A wait ends once its condition holds; its limit (the seconds a quiet machine needs) is
    // stretched for a slow, shared one. Waits that check that nothing happens are Host.Run.
    public static void Until(Func<bool> condition, double seconds = 10) => Assert.True(Host.RunUntil(condition, Math.Max(seconds * 3, 30)), "timed out in " + Host.ActiveScene);
    public static void Scene(string name, double seconds = 10) => Until(() => Host.ActiveScene == name, seconds);
    public static void Click(string name) { Assert.True(Host.Click(name), "no " + name); Host.Frame(); }
    // A guest (with a seeded profile) at a stage's scene, as the stage popup opens it; started
    // unless the score tutorial or an overlay waits.
    public static void GuestAt(string scene, bool started = true, Action<NorriLix.PlayerProfile, NorriLix.StageProfile> seed = null)
    {
        Guest.Login(seed, null);
        Host.Invoke(() => { UserData.Instance.SetupTopFriends(new List<NorriLix.UserInfo>()); SceneManager.LoadScene(scene); });
        Scene(scene);
        if (started) Until(() => Find<Stage>().StartTime > 0, 5);
    }

    // A host command, as a player types it.
    public static void Do(string command) => Assert.Equal("", Commands.Run(command.Split(' ')));

    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
}
