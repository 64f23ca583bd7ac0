/*
 * Exercises the world maps after a seeded login. The tests cover star totals and stage buttons,
 * the locator that marks the next stage and glides to it after a win, and the locked-world and
 * ending screens. They also cover the stage popup with its one-entry ranking, the daily reward,
 * and the story scenes. The helpers read what is drawn: Text returns a Text component's string,
 * Active counts child Images named after a mark, LocatorPos finds a stage button's LocatorPos
 * child, and OnScreen treats a zero anchored position as shown.
 */
using System;
using System.Linq;
using NorriLix;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MapTests
{
    static string Text(string name) => Host.Find(name).GetComponent<Text>().text;
    /// <summary>
    /// GetComponentsInChildren without includeInactive skips inactive objects, so the count is of
    /// the marks actually shown.
    /// </summary>
    static int Active(string parent, string mark) => Host.Find(parent).GetComponentsInChildren<Image>().Count(i => i.name == mark);
    static Vector3 LocatorPos(int stage) => Host.Find($"Stage{stage}").transform.Find("LocatorPos").position;
    /// <summary>
    /// An element counts as up only when it is parked at the origin; any other anchored position
    /// means off screen.
    /// </summary>
    static bool OnScreen(string name) => ((RectTransform)Host.Find(name).transform).anchoredPosition == Vector2.zero;

    [Fact]
    public void MapShowsStarsUnlockedStagesLocatorTutorialAndTheLockedWorld()
    {
        Guest.Login((player, stages) =>
        {
            player.storyScenes.Add("Story1");
            // Stars of 3, 2 and 1 total 6, and only stage 1 carries a bonus.
            stages.stages.Add(new StageProfileData { stage = 1, star = 3, bonus = true, score = 3000 });
            stages.stages.Add(new StageProfileData { stage = 2, star = 2 });
            stages.stages.Add(new StageProfileData { stage = 3, star = 1 });
        });
        Host.Frame();
        Assert.Equal("6", Text("StarAmount"));
        // Six of 90 stars fills the bar to about 0.067, compared to three decimal places.
        Assert.Equal(6f / 90, Host.Find("StarBar").GetComponent<Slider>().value, 3);
        // Passed stages 1 to 3 plus stage 4, the next one, are interactable; stages 5 to 10 are
        // not.
        for (int s = 1; s <= 10; s++) Assert.Equal(s <= 4, Host.Find($"Stage{s}").GetComponent<Button>().interactable);
        Assert.True(Guest.Shows("Stage4") && !Guest.Shows("Stage5"));
        Assert.Equal((3, 1), (Active("Stage1", "star"), Active("Stage1", "bonus")));
        Assert.Equal((1, 0), (Active("Stage3", "star"), Active("Stage3", "bonus")));
        // The locator sits on stage 4, the first stage not yet passed.
        Assert.Equal(LocatorPos(4), Host.Find("Locator").transform.position);

        // The UI tutorial first; the daily reward opens once it is skipped, also after a visit to
        // another map (whose daily reward, still waiting, must not count the day again).
        Assert.True(Guest.Shows("Tap a stage to play"));
        // While the UI tutorial shows, the current map's own button is disabled.
        Assert.False(Host.Find("Map1").GetComponent<Button>().interactable);
        Play.Click("Map2");
        Play.Scene("Map2");
        Host.Frame();
        Assert.True(Guest.Shows("World locked") && Guest.Shows("clouds"));
        // World 2 asks for ten stars, while the guest has six.
        Assert.Equal("x10", Text("RequiredStars"));
        // Time passes with no condition to wait for, so the later check that Claim is absent means
        // something.
        Host.Run(1.5);
        Play.Click("BackToMap");
        Play.Scene("Map1");
        Host.Run(1.5);
        Assert.False(Guest.Shows("Claim"));
        Play.Click("SkipTutorial");
        // Skipping saves guideUI to the local profile, and only after that does the daily reward
        // open.
        Assert.True(Local.GetProfile<PlayerProfile>().guideUI);
        Guest.UntilShown("Claim");
        Play.Click("Claim");
        Guest.UntilShown("CloseDaily");
        // The visit to Map2 did not count a day: the first claim leaves totalDay at 1.
        Assert.Equal(1, Local.GetProfile<DailyRewardProfile>().totalDay);
    }

    [Fact]
    public void LocatorGlidesToTheNewlyUnlockedStageAndOpensItsPopup()
    {
        Guest.Login(Guest.Passed(3));
        Play.Until(() => Host.Find("Locator").transform.position == LocatorPos(4));
        // Stage 4 won, saved as the level saves it, then back to the map.
        Host.Invoke(() =>
        {
            // The stage is saved with 2 stars, 2500 points and no bonus. The task is not awaited,
            // so Map1 loads right after it starts.
            _ = UserData.Instance.SaveScoreAsync(4, 2, 2500, false);
            SceneManager.LoadScene("Map1");
        });
        Host.Frame();
        Host.Frame();
        // Two frames after loading, the locator is still within 10 units of stage 4 and touches
        // are blocked, so the glide starts from the old stage.
        Assert.True(Vector3.Distance(LocatorPos(4), Host.Find("Locator").transform.position) < 10);
        Assert.True(OnScreen("BlockTouch"));
        // The glide ends on stage 5, then its popup opens and BlockTouch is moved off screen.
        Play.Until(() => Host.Find("Locator").transform.position == LocatorPos(5), 5);
        Guest.UntilShown("STAGE 05");
        Assert.False(OnScreen("BlockTouch"));
    }

    [Fact]
    public void OpenWorldCloudsPlayOnceAndTheEndingShowsAfterStage30()
    {
        Guest.Login((player, stages) =>
        {
            Guest.Passed(30)(player, stages);
            // A value of 1 marks the world-3 cloud animation as due. The map stores 2 once it has
            // played, so the animation plays only once.
            player.openWorld3Anim = 1;
        }, "Map3");
        Host.Frame();
        Assert.True(Guest.Shows("The end"));
        Assert.True(Local.GetProfile<PlayerProfile>().gameOver);
        Assert.Equal(LocatorPos(30), Host.Find("Locator").transform.position);
        var scroll = Host.Find("Scroll").GetComponent<ScrollRect>();
        // Horizontal scrolling is off while the clouds animate and comes back afterwards.
        Assert.False(scroll.horizontal);
        Assert.Equal(2, Local.GetProfile<PlayerProfile>().openWorld3Anim);
        Play.Until(() => scroll.horizontal, 5);
        Assert.True(Host.Find("OpenWorld").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("OpenCloudMap2"));
        Play.Click("CloseEnding");
        Assert.False(Guest.Shows("The end"));
    }

    [Fact]
    public void StagePopupShowsTheStageRanksTheGuestAloneAndGoesOn()
    {
        Guest.Login((player, stages) =>
        {
            player.storyScenes.Add("Story1");
            stages.stages.Add(new StageProfileData { stage = 1, star = 2, bonus = true, score = 5000 });
            // Tutorial2 is marked learned, so Play on stage 2 opens Level1-2 directly, not the
            // tutorial scene.
            Local.GetProfile<TutorialProfile>().tutorialLearnedScene.Add("Tutorial2");
        });
        Play.Click("Stage1");
        Guest.UntilShown("STAGE 01");
        Assert.Equal((2, 1), (Active("StagePopup", "star"), Active("StagePopup", "bonus")));
        Assert.True(Guest.Shows("Story"));
        // With no friends, the ranking holds only the guest, ranked first, with the saved 5000
        // shown as 5,000, and no friend group exists.
        Assert.Equal(("1", "Guest", "5,000"), (Text("Rank"), Text("Name"), Text("Score")));
        Assert.Null(Host.Find("FriendGroup"));
        Play.Click("CloseStage");
        Play.Until(() => !Guest.Shows("STAGE 01"), 2);

        Play.Click("Stage2");
        Guest.UntilShown("STAGE 02");
        // Stage 2 has no saved record, so no star or bonus marks show, and there is no Story
        // button.
        Assert.Equal((0, 0), (Active("StagePopup", "star"), Active("StagePopup", "bonus")));
        Assert.False(Guest.Shows("Story"));
        Play.Click("Play");
        Play.Scene("Level1-2");
    }

    [Fact]
    public void DailyRewardClaimAddsACandyPieceStampsTheDayAndSaves()
    {
        Guest.Login((player, stages) =>
        {
            Guest.Passed(1)(player, stages);
            // Six pieces plus the claimed one fill a set of seven, so the counter wraps to 0/7.
            player.candyPiece = 6;
            var daily = Local.GetProfile<DailyRewardProfile>();
            daily.totalDay = 2;
            // The last claim was yesterday on day 2, so a claim is due today and becomes day 3.
            daily.lastDaily = (long)TimeExtension.DateTimeToTimestamp(DateTime.Today.AddDays(-1));
        });
        Guest.UntilShown("Claim");
        Assert.False(Guest.Shows("CloseDaily"));
        Assert.True(Host.Find("Stamp2") && !Host.Find("Stamp3"));
        Play.Click("Claim");
        Guest.UntilShown("CloseDaily");
        Assert.Equal(("4", "0/7"), (Text("CandyAmount"), Text("CandyPieces")));
        Assert.True(Host.Find("Stamp3") && !Guest.Shows("Claim"));
        var saved = new DailyRewardProfile();
        // The profile is rebuilt from its PlayerPrefs string, so the check covers what was written
        // to storage, not the in-memory copy.
        saved.Init(PlayerPrefs.GetString("local_DailyRewardProfile"));
        Assert.Equal((3, (long)TimeExtension.DateTimeToTimestamp(DateTime.Today)), (saved.totalDay, saved.lastDaily));
        Play.Click("CloseDaily");

        // The same day again: the day stays stamped, nothing to claim.
        Play.Click("Map2");
        Play.Scene("Map2");
        Play.Click("DailyReward");
        // Opened again on the same day, the daily panel still shows stamp 3 and offers no Claim.
        Play.Until(() => Host.Find("Stamp3"));
        Assert.False(Guest.Shows("Claim"));
    }
}

public class StoryTests
{
    [Fact]
    public void StoryShowsNextThenPlaySavesItselfAndGoesOnToTheMapThenTheStagesTutorial()
    {
        Guest.Login(scene: "Story1");
        Host.Frame();
        // Next is hidden just after the story loads and appears later. After Next, both buttons
        // stay hidden until Play appears.
        Assert.False(Guest.Shows("Next"));
        Guest.UntilShown("Next");
        Play.Click("Next");
        Assert.False(Guest.Shows("Next") || Guest.Shows("Play"));
        Guest.UntilShown("Play");
        Play.Click("Play");
        Play.Scene("Map1");
        // Play records Story1 in the profile on the way to the map.
        Assert.Contains("Story1", UserData.Instance.playerProfile.storyScenes);

        // Stage 1's story, then its tutorial.
        Play.Click("Stage1");
        Guest.UntilShown("STAGE 01");
        Play.Click("Play");
        // On a fresh profile, playing stage 1 goes through Story1 and then Tutorial1 before the
        // level.
        Play.Scene("Story1");
        Guest.Press(KeyCode.Space);
        Play.Scene("Tutorial1");
    }

    [Fact]
    public void StoryButtonReplaysTheStoryThenGoesBackToTheMap()
    {
        Guest.Login(Guest.Passed(1));
        Play.Click("Stage1");
        Guest.UntilShown("Story");
        // A replay from the popup's Story button returns to Map1, not to the stage.
        Play.Click("Story");
        Play.Scene("Story1");
        Guest.Press(KeyCode.Space);
        Play.Scene("Map1");
    }

    [Fact]
    public void AfterStoryOfAWorldsLastStageGoesToItsGallery()
    {
        Guest.Login(Guest.Passed(20), "Map3");
        Host.Invoke(() =>
        {
            // Story3 is loaded with targetData set to stage 20's config, so leaving it leads to
            // Gallery2 and records Story3.
            StoryManager.targetData = Local.GetConfig<StageConfig>().stages.Single(s => s.stage == 20);
            SceneManager.LoadScene("Story3");
        });
        Play.Scene("Story3");
        Guest.Press(KeyCode.Space);
        Play.Scene("Gallery2");
        Assert.Contains("Story3", UserData.Instance.playerProfile.storyScenes);
    }
}
