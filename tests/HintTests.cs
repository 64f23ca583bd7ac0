/*
 * Checks the hint flow on stage 2: one candy per hint, the not-enough-candy page, paging between
 * unlocked hints, and the hint arrow after restarts. SpeakerY reads the Speaker's anchorMin.y,
 * which the test expects to be 0 for the first hint and 1 for the second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorriLix;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class HintTests
{
    static float SpeakerY => ((RectTransform)Host.Find("Speaker").transform).anchorMin.y;

    [Fact]
    public void UnlockSpendsACandyOrOpensNotEnoughCandyPagesTheHintsAndTheArrowShowsOnceAfterARestart()
    {
        Play.GuestAt("Level1-2", seed: (player, stages) => { Guest.Passed(1)(player, stages); player.candy = 1; });
        // Hint texts are read from the stage's config, so the checks do not depend on their
        // wording.
        var hints = Local.GetConfig<HintConfig>().stages.Single(s => s.stage == 2).hints.Select(h => h.message).ToList();
        Assert.False(Host.Find("HintArrow"));
        Play.Click("Hint");
        Assert.True(Guest.Shows("Unlock a hint for one candy") && Guest.Shows("candy 1"));
        Play.Click("SkipHintTutorial");
        Assert.False(Guest.Shows("Unlock a hint for one candy"));
        Assert.True(UserData.Instance.playerProfile.guideHint);
        Play.Click("UnlockHint");
        Play.Until(() => Guest.Shows(hints[0]), 2);
        // One candy buys one hint: candy goes from 1 to 0 and the stage's saved hint count becomes
        // 1.
        Assert.Equal((0, 1), (UserData.Instance.playerProfile.candy, Local.GetProfile<StageProfile>().stages.Single(s => s.stage == 2).hints));
        Assert.True(Host.Find("Hint1") && SpeakerY == 0);
        Play.Click("CloseHint");
        Assert.False(Guest.Shows(hints[0]) || Host.Find("Hint1"));

        Play.Click("Hint");
        Play.Click("UnlockHint");
        Assert.True(Guest.Shows("Not enough candy"));
        Play.Click("CloseNotEnoughCandy");
        Assert.False(Guest.Shows("Not enough candy"));
        // Candy is set directly on the live profile so that the second unlock can succeed.
        UserData.Instance.playerProfile.candy = 1;
        Play.Click("UnlockHint");
        Play.Until(() => Guest.Shows(hints[1]), 2);
        Assert.True(Host.Find("Hint2") && !Host.Find("Hint1") && SpeakerY == 1);
        Play.Click("PreviousHint");
        Assert.True(Guest.Shows(hints[0]) && Host.Find("Hint1") && !Host.Find("PreviousHint"));
        Play.Click("NextHint");
        Assert.True(Guest.Shows(hints[1]) && !Host.Find("NextHint"));
        Play.Click("CloseHint");

        // After a restart the arrow shows, once per stage.
        foreach (var arrow in new[] { true, false })
        {
            // The first restart shows the arrow and the second does not. Each pass waits until the
            // old Stage is destroyed and a new one is found.
            var stage = Play.Find<Stage>();
            Play.Click("RestartButtonLeftTop");
            Play.Until(() => !stage && Play.Find<Stage>() != null, 5);
            Host.Frame();
            Assert.Equal(arrow, (bool)Host.Find("HintArrow"));
        }
        // Stage 2 recorded in guideHintStages is what keeps the arrow from showing a second time.
        Assert.Contains(2, UserData.Instance.playerProfile.guideHintStages);
    }
}
