/*
 * Plays a guest through a stage win and into a gallery, then checks which scene follows and what
 * the gallery shows. Each test starts at a stage through Play.GuestAt and wins it through
 * AutoWinThenNext. In reads an Animator's layer-0 state by name. Pieces counts the visible texts
 * that begin with "piece ", so the picture's progress is read from the screen, not from saved
 * data.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GalleryTests
{
    const string Tutorial = "Every stage won with a star adds a piece of the picture";
    static bool In(string name, string state) => Host.Find(name).GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);
    static int Pieces => Host.Texts().Count(t => t.StartsWith("piece "));

    /// <summary>
    /// Wins the current stage and leaves it. SkipBonus must appear before it can be clicked, and
    /// Next is clicked only once the result panel reports opened. Play.Until stretches each wait to
    /// at least 30 seconds.
    /// </summary>
    static void AutoWinThenNext()
    {
        Play.Click("AutoWin");
        Play.Until(() => Host.Find("SkipBonus"), 3);
        Play.Click("SkipBonus");
        Play.Until(() => GameManager.Instance.resultUI.opened, 15);
        Play.Click("Next");
    }

    [Fact]
    public void FirstWinOfAGalleryStageOpensTheGalleryAndItsTutorialThenTheMap()
    {
        // Story1 and the score guide are seeded, so the level neither detours through the story
        // nor waits on the score tutorial.
        Play.GuestAt("Level1-1", seed: (player, _) => { player.storyScenes.Add("Story1"); player.guideCalculateScore = true; });
        AutoWinThenNext();
        Play.Scene("Gallery1");
        Host.Frame();
        Assert.True(Guest.Shows(Tutorial) && Guest.Shows("piece 1") && Guest.Shows("The fountain is dry"));
        Assert.Equal(1, Pieces);
        Play.Click("CloseGalleryTutorial");
        Assert.False(Guest.Shows(Tutorial) || GalleryManager.needShowTutorial);
        Play.Click("BackToMap");
        Play.Scene("Map1");

        // A second win of stage 1: the map, and the gallery without its tutorial.
        Host.Invoke(() => UnityEngine.SceneManagement.SceneManager.LoadScene("Level1-1"));
        // The reload is queued through Host.Invoke, so the test waits for the new Level1-1 scene
        // and for its stage to start before winning again.
        Play.Scene("Level1-1");
        Play.Until(() => Play.Find<Stage>().StartTime > 0, 5);
        AutoWinThenNext();
        Play.Scene("Map1");
        Play.Click("Gallery");
        Play.Scene("Gallery1");
        Host.Frame();
        Assert.False(Guest.Shows(Tutorial));
    }

    [Fact]
    public void WorldsLastWinGoesThroughItsAfterStoryToTheGalleryUnlockThenTheNextMapAndLaterTheStaticGallery()
    {
        Play.GuestAt("Level1-10", seed: Guest.Passed(9));
        AutoWinThenNext();
        Play.Scene("Story2");
        Guest.Press(KeyCode.Space);
        Play.Scene("Gallery1");
        Host.Frame();
        // Nine seeded stages plus this win make ten won stages, so ten pieces show along with the
        // flowing fountain.
        Assert.True(Pieces == 10 && Guest.Shows("The fountain flows") && !Guest.Shows(Tutorial));
        Assert.Contains("Story2", UserData.Instance.playerProfile.storyScenes);
        Assert.True(In("Door1", "Idle") && In("WaterMask", "Idle"));
        // The doors open first while the water mask stays Idle. The mask opens only afterwards,
        // and the next two checks pin down that order.
        Play.Until(() => In("Door1", "Open") && In("Door2", "Open"), 3);
        Assert.True(In("WaterMask", "Idle"));
        Play.Until(() => In("WaterMask", "Open"), 4);
        Play.Click("BackToMap");
        Play.Scene("Map2");

        // A later visit: the static scene, doors already open, no water mask.
        Play.Click("Map1");
        Play.Scene("Map1");
        Play.Click("Gallery");
        Play.Scene("Gallery1");
        Play.Until(() => In("Door1", "Opened"), 1);
        Assert.True(Pieces == 10 && Guest.Shows("The fountain flows") && !Host.Find("WaterMask"));
    }
}
