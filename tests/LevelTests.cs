/*
 * Plays stages to their end. It covers a full win of stage 1 from its score tutorial, a time-up on
 * stage 3 with a faster star drain, and a bonus caught during extra time on stage 2, followed by
 * the result panel's Skip, Restart and Next. Started and Result read the live stage and the result
 * panel. Outcomes are checked both on screen and in the locally saved stage profile.
 */
using System.Collections.Generic;
using System.Linq;
using NorriLix;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LevelTests
{


    /// <summary>
    /// StartTime stays 0 until the stage begins, so a positive value marks a started stage.
    /// </summary>
    static bool Started => Play.Find<Stage>().StartTime > 0;
    static ResultUI Result => GameManager.Instance.resultUI;
    static float StarBar => GameObject.Find("StarBar").GetComponent<Slider>().value;

    [Fact]
    public void WinStageOne()
    {
        // Passing false makes GuestAt return without waiting for a start, so the score tutorial
        // can be stepped through first.
        Play.GuestAt("Level1-1", false);
        Play.Until(() => GameObject.Find("ScoreTutorialNext") != null, 3);
        Assert.False(Started);
        // Three Next clicks get through the score tutorial. Only after them does the stage start
        // and the score guide get saved.
        for (int i = 0; i < 3; i++) Play.Click("ScoreTutorialNext");
        Play.Until(() => Started, 5);
        Assert.True(UserData.Instance.playerProfile.guideCalculateScore);
        Host.Run(1.2);
        // After 1.2 seconds of play the star bar has drained slightly below full, into the 0.9 to
        // 0.99 range.
        Assert.InRange(StarBar, 0.9f, 0.99f);
        Play.Do("tap Cloud");
        Play.Until(() => GameObject.Find("Gear1") == null && GameObject.Find("Gear2") == null, 20);
        // Both gears must be in the GetGear state at the same time, counted across every Animator
        // in the scene.
        Play.Until(() => Object.FindObjectsOfType<Animator>().Count(a => a.GetCurrentAnimatorStateInfo(0).IsName("GetGear")) == 2, 3);
        Play.Until(() => Result.opened, 25);
        Assert.Equal("หมดเวลา", GameObject.Find("ClockText").GetComponent<Text>().text);
        Assert.Equal("0", GameObject.Find("ObstacleAmount").GetComponent<Text>().text);
        var saved = Local.GetProfile<StageProfile>().stages.Single(s => s.stage == 1);
        Assert.Equal(3, saved.star);
        Assert.False(saved.bonus);
        // The score text uses thousands separators, so a saved 12345 must appear as SCORE 12,345.
        Play.Until(() => Host.Texts().Contains($"SCORE {saved.score:#,##0}"), 5);
    }
}

public class LevelEndTests
{

    [Fact]
    public void StarBarRunningOutIsTimeUp()
    {
        // The shared config object is changed in place and restored in finally, so later tests see
        // the original drain rate even if this one fails.
        var star = Local.GetConfig<StageConfig>().stages.Single(s => s.stage == 3).star;
        var rate = star.starScoreReducePerSec;
        // A drain of 40 per second empties the star bar well inside the test's waits, ending the
        // stage as time up.
        star.starScoreReducePerSec = 40;
        try
        {
            Play.GuestAt("Level1-3");
            var panel = GameManager.Instance.skillPanel.GetComponent<Animator>();
            Assert.True(panel.GetBool("Open"));
            Play.Until(() => GameObject.Find("TimeUpText") != null, 6);
            Assert.Equal(GameManager.Status.GAME_OVER, GameManager.Instance.status);
            Assert.False(panel.GetBool("Open"));
            var stage = Play.Find<Stage>();
            Play.Click("Restart");
            Play.Until(() => !stage && Play.Find<Stage>() != null, 5);
            // The restart flag is checked only after the old Stage is gone and a new one exists.
            Assert.True(UserData.Instance.JustRestartStage);
            Play.Until(() => GameObject.Find("TimeUpMap") != null, 8);
            Play.Click("TimeUpMap");
            Play.Scene("Map1", 5);
        }
        finally { star.starScoreReducePerSec = rate; }
    }

    [Fact]
    public void BonusInTheCountdownThenResultSkipRestartAndNext()
    {
        Play.GuestAt("Level1-2");
        var candy = UserData.Instance.playerProfile.candy;
        Play.Do("tap Cloud");
        Play.Until(() => GameManager.Instance.status == GameManager.Status.EXTRA_TIME, 10);
        // Moving the Bonus object to this point during extra time is what collects it, as the
        // saved bonus flag and the extra candy then show.
        GameObject.Find("Bonus").transform.position = new Vector3(-3, -2, 0);
        Play.Until(() => GameManager.Instance.resultUI.opened, 15);
        var saved = Local.GetProfile<StageProfile>().stages.Single(s => s.stage == 2);
        Assert.True(saved.bonus);
        // A caught bonus adds exactly one candy.
        Assert.Equal(candy + 1, UserData.Instance.playerProfile.candy);
        Assert.False(GameObject.Find("Clock"));
        Play.Click("Skip");
        Play.Until(() => GameObject.Find("Skip") == null, 3);
        Assert.True(GameObject.Find("BonusStar"));
        Assert.Contains($"SCORE {saved.score:#,##0}", Host.Texts());
        Assert.Contains("Guest", Host.Texts());

        Play.Click("RestartResult");
        Play.Until(() => !GameManager.Instance.resultUI.opened && Play.Find<Stage>().StartTime > 0, 6);
        Play.Click("SettingsToggle");
        Play.Click("AutoWin");
        Play.Until(() => GameObject.Find("SkipBonus") != null, 3);
        Play.Click("SkipBonus");
        Play.Until(() => GameManager.Instance.resultUI.opened, 8);
        Play.Click("Next");
        Play.Scene("Map1", 5);
    }
}
