/*
 * Keeps one persistent copy of the player's progress across scenes and routes every change through
 * it. GetData loads the stage, player and tutorial profiles and the stage config, and most other
 * methods read these fields, so it must run first. Each mutating method edits a profile in place
 * and then calls SaveProfile, which writes to the cloud when the social network is Facebook and
 * locally otherwise. The next playable stage is derived from the stars earned and each stage's
 * configured star requirement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

public class UserData : MonoBehaviour
{
    public static UserData Instance => instance;
    public int currentStageLocator { get; private set; }
    public int lastStageSelect { get; private set; }
    public List<NorriLix.UserInfo> TopFriends { get; private set; }

    private const int maxStage = 30;
    public readonly int maxPieceCandy = 7;

    public int nextStage { get; private set; }

    private static UserData instance;
    public NorriLix.StageProfile stageProfile;
    public NorriLix.PlayerProfile playerProfile;
    public NorriLix.TutorialProfile tutorialProfile;
    public NorriLix.StageConfig stageConfig;
    public Action onUpdateCandy;

    public bool JustRestartStage { get; set; }

    /// <summary>
    /// The first instance becomes the singleton and survives scene loads, and any later copy
    /// destroys its own GameObject, so Instance keeps pointing at the first one.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else Destroy(gameObject);
    }

    public void GetData()
    {
        stageProfile = NorriLix.Local.GetProfile<NorriLix.StageProfile>();
        playerProfile = NorriLix.Local.GetProfile<NorriLix.PlayerProfile>();
        tutorialProfile = NorriLix.Local.GetProfile<NorriLix.TutorialProfile>();
        stageConfig = NorriLix.Local.GetConfig<NorriLix.StageConfig>();

        // UpdateNextStage reads both stageProfile and stageConfig, so it runs only after all four
        // loads, and stage select then starts at the highest unlocked stage.
        UpdateNextStage();
        StampLastStageSelect(nextStage); // NOTE: for set highest stage
    }

    public void UpdateNextStage()
    {
        // A stage counts as unlocked when it has at least one star and the total stars across all
        // stages meet its requirement, and nextStage is the highest such stage plus one, or 1 when
        // none qualify. Example: 3 stars on stage 1 and 2 on stage 2 sum to 5, so if stage 2
        // requires 6, only stage 1 qualifies and nextStage is 2.
        var sumStar = stageProfile.stages.Sum(s => s.star);
        var unlockedStage = stageProfile.stages.Count > 0 ? stageProfile.stages.Where(s =>
        {
            // Single throws if the config holds no entry, or more than one, for a stage found in
            // the profile.
            var requiresStar = stageConfig.stages.Where(r => r.stage == s.stage).Single().requiresStar;
            var hasStar = requiresStar <= sumStar;
            return s.star > 0 && hasStar;
        }).Select(s => s.stage).DefaultIfEmpty(0).Max() : 0;
        nextStage = unlockedStage + 1;
    }

    public void StampTutorialHintButton(int stage)
    {
        if (!playerProfile.guideHintStages.Contains(stage))
        {
            playerProfile.guideHintStages.Add(stage);
            SaveProfile();
        }
    }

    public void SaveStory(string name)
    {
        if (!playerProfile.storyScenes.Contains(name))
        {
            playerProfile.storyScenes.Add(name);
            SaveProfile();
        }
    }

    // SAVE

    public async Task SaveScoreAsync(int stage, int star, int score, bool bonus)
    {
        // An existing record is updated so it keeps the best star and score, and otherwise a new
        // record is created with zero hints.
        if (stageProfile.stages.Any(s => s.stage == stage)) UpdateStageData(stage, star, score, bonus);
        else CreateStageData(stage, star, score, bonus, 0);
        // A bonus grants one whole candy on every save that passes it, not only on the first.
        if (bonus) GetCandy();
        if (NorriLix.Social.Info.network == "Facebook")
        {
            await FirebaseCloudExtension.SubmitStageRanking(stage, score);
        }
    }

    void GetCandy(int amount = 1)
    {
        playerProfile.candy += amount;
        SaveProfile();
    }

    public void GetCandyPiece(int amount = 1)
    {
        playerProfile.candyPiece += amount;
        // Converts pieces into whole candies: with 7 pieces per candy, 5 pieces plus 10 gives 15,
        // which becomes 2 candies with 1 piece left.
        while (playerProfile.candyPiece >= maxPieceCandy)
        {
            playerProfile.candyPiece -= maxPieceCandy;
            playerProfile.candy++;
        }

        onUpdateCandy?.Invoke();
        SaveProfile();
    }

    /// <summary>
    /// Sets the stage's hint count to 0 without spending any candy.
    /// </summary>
    public void ResetHint(int stage) => UnlockHint(stage, 0, 0);

    /// <summary>
    /// All saves go through here, and the network name picks cloud or local storage.
    /// </summary>
    static void SaveProfile()
    {
        if (NorriLix.Social.Info.network == "Facebook")
        {
            NorriLix.Cloud.SaveProfile();
        }
        else
        {
            NorriLix.Local.SaveProfile();
        }
    }

    public void SaveTutorial(string sceneName)
    {
        if (!tutorialProfile.tutorialLearnedScene.Contains(sceneName))
        {
            tutorialProfile.tutorialLearnedScene.Add(sceneName);
            SaveProfile();
        }
    }

    public void SetWaitingForPlayAnimationNewWorld(int world)
    {
        // Only moves world 2 or 3 from state 0 to state 1, so a world already at 1 or 2 stays
        // unchanged, and other world numbers are ignored.
        if ((world == 2 && playerProfile.openWorld2Anim == 0) || (world == 3 && playerProfile.openWorld3Anim == 0))
        {
            SetOpenWorldAnim(world, 1);
        }
    }

    public void SetPlayAnimationOpenWorld(int world)
    {
        SetOpenWorldAnim(world, 2);
    }

    void SetOpenWorldAnim(int world, int state)
    {
        // Other world numbers change nothing but still trigger a save.
        if (world == 2) playerProfile.openWorld2Anim = state;
        else if (world == 3) playerProfile.openWorld3Anim = state;
        SaveProfile();
    }

    public void StampTutorialHintPopup()
    {
        playerProfile.guideHint = true;
        SaveProfile();
    }

    public void UseCandy(int amount)
    {
        playerProfile.candy -= amount;
        SaveProfile();
    }

    public async Task UnlockHint(int stage, int hint, int amountCandyUse)
    {
        UseCandy(amountCandyUse);
        // Passing int.MinValue as star and score never beats a stored value, so only the hint
        // count changes, while a new record starts at zero stars and score.
        if (stageProfile.stages.Any(s => s.stage == stage)) UpdateStageData(stage, int.MinValue, int.MinValue, false, hint);
        else CreateStageData(stage, 0, 0, false, hint);
        SaveProfile();
    }

    public void UpdateCurrentStageLocator()
    {
        currentStageLocator = nextStage;
    }

    public void StampLastStageSelect(int stage)
    {
        // Example: 35 becomes 30 and -2 becomes 0.
        lastStageSelect = Mathf.Clamp(stage, 0, maxStage);
    }

    // game play stuff
    void CreateStageData(int stage, int star, int score, bool bonus, int hint = 0)
    {
        var stageData = new NorriLix.StageProfileData
        {
            stage = stage,
            star = star,
            score = score,
            bonus = bonus,
            hints = hint
        };

        stageProfile.stages.Add(stageData);
        SaveProfile();
    }

    void UpdateStageData(int stage, int star, int score, bool bonus, int hint = -1)
    {
        // Single throws unless exactly one record matches, and both callers check that the stage
        // exists first.
        var stageData = stageProfile.stages.Where(s => s.stage == stage).Single();
        // Star and score only ever rise, and a bonus once set is never cleared.
        if (stageData.star < star) stageData.star = star;
        if (stageData.score < score) stageData.score = score;
        if (bonus) stageData.bonus = bonus;
        // -1 leaves the hint count as it is, which SaveScoreAsync gets by omitting the argument.
        if (hint != -1) stageData.hints = hint;
        SaveProfile();
    }

    public void SetGoToStageFromMap()
    {
        JustRestartStage = false;
    }

    public void SetupTopFriends(List<NorriLix.UserInfo> topFriends)
    {
        // Copies the list, so later changes to the caller's list do not reach TopFriends.
        TopFriends = new List<NorriLix.UserInfo>(topFriends);
    }

    public void SetGameOver()
    {
        playerProfile.gameOver = true;
        SaveProfile();
    }

    public void StampTutorialSendGift()
    {
        playerProfile.guideSendGift = true;
        SaveProfile();
    }

    public void StampTutorialUI()
    {
        playerProfile.guideUI = true;
        SaveProfile();
    }

    public void StampTutorialGallery(int world)
    {
        // Any world number other than 1 or 2 marks world 3.
        if (world == 1) playerProfile.guideGalleryWorld1 = true;
        else if (world == 2) playerProfile.guideGalleryWorld2 = true;
        else playerProfile.guideGalleryWorld3 = true;
        SaveProfile();
    }

    public void StampTutorialCalculateScore()
    {
        playerProfile.guideCalculateScore = true;
        SaveProfile();
    }
}
