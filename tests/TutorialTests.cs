/*
 * Walks through the scene tutorial for stage 2 and the in-stage tutorial of stage 5. Do runs a
 * host command and fails unless the command returns an empty string, the same check as Play.Do.
 * Amount reads a skill's counter text.
 */
using System.Linq;
using NorriLix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialTests
{
    static void Do(string line) => Assert.Equal("", Commands.Run(line.Split(' ')));
    static string Amount(string skill) => Host.Find(skill + "Amount").GetComponent<Text>().text;

    [Fact]
    public void TutorialWaitsForItsClickRefusesOtherSkillsPlacesTheTargetThenPassesOnToTheStage()
    {
        Guest.Login(Guest.Passed(1));
        Play.Click("Stage2");
        Guest.UntilShown("STAGE 02");
        Play.Click("Play");
        Play.Scene("Tutorial2");
        // The tutorial pauses time until its first Next click, which sets timeScale back to 1.
        Play.Until(() => Time.timeScale == 0, 3);
        Assert.True(Guest.Shows("Lead the water into the gears."));
        Play.Click("TutorialNext");
        Assert.Equal(1f, Time.timeScale);
        Play.Until(() => Host.Find("SkillSpot"), 2);
        var spot = Host.Find("SkillSpot").transform.position;
        // Only ChangeDirection is accepted at the spot. The obstacle drag leaves its count at 1
        // and creates nothing, while ChangeDirection drops from 2 to 1 and lands exactly on the
        // spot.
        Do("drag ObstacleButton SkillSpot");
        Assert.Equal(("1", "2"), (Amount("Obstacle"), Amount("ChangeDirection")));
        Assert.Null(Host.Find("ObstacleSkill(Clone)"));
        Do("drag ChangeDirectionButton SkillSpot");
        Assert.Equal("1", Amount("ChangeDirection"));
        Assert.Equal(spot, Host.Find("ChangeDirectionSkill(Clone)").transform.position);
        Play.Until(() => Host.Find("CloudArea"), 2);
        Do("tap Cloud");
        Guest.UntilShown("Tutorial passed");
        // Passing saves Tutorial2 as learned, which is why the popup's Play later goes straight to
        // Level1-2.
        Assert.Contains("Tutorial2", Local.GetProfile<TutorialProfile>().tutorialLearnedScene);
        Play.Click("Play");
        Play.Scene("Level1-2");

        // Learned: the stage popup goes straight to the stage.
        Play.Click("BackToMap");
        Play.Scene("Map1");
        Play.Click("Stage2");
        Guest.UntilShown("STAGE 02");
        Play.Click("Play");
        Play.Scene("Level1-2");
    }

    [Fact]
    public void StageTutorialShowsItsMessageAndIsSkippedOnceItsAnimationHasPlayed()
    {
        Play.GuestAt("Level1-5", false);
        var message = Local.GetConfig<TutorialConfig>().stages.Single(s => s.stage == 5).message;
        Host.Frame();
        Assert.True(Guest.Shows(message));
        // A skip before canSkip is set is ignored and the message stays. Once the animation has
        // played, a second skip removes both the message and the animation.
        Play.Click("SkipStageTutorial");
        Assert.True(Guest.Shows(message));
        Play.Until(() => Play.Find<Tutorial>().canSkip, 3);
        Play.Click("SkipStageTutorial");
        Assert.False(Guest.Shows(message) || Host.Find("TutorialAnim"));
    }
}
