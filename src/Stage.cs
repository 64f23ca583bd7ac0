/*
 * Runs one stage of play. Awake loads the stage config and saved profile, registers the tagged
 * gears and bonuses in the scene, and picks the music. Init sets the clouds and score bar, then
 * starts play after the optional tutorial and the ready-go animation. When every gear is collected
 * it computes star and score, may give a ten-second chance for the bonus, saves, and opens the
 * result screen. Skill uses lower the star score, which is also refreshed every second.
 */
using NorriLix;
using System.Collections.Generic;
using UnityEngine;
using System.Threading.Tasks;
using System.Linq;
using System;

public class Stage : BaseMain
{
    /// <summary>
    /// Seconds between the star result animation and opening the result screen.
    /// </summary>
    private const float secDelayOpenResult = 3f;

    [SerializeField] private GearUI gearUI;
    private CurrentStarScoreUI currentStarScoreUI;
    private CountdownPanel countdownPanel;
    [SerializeField] private ScoreTutorialUI scoreTutorialUI;

    [Header("Settings")]
    public int stage;
    [SerializeField] private CloudGenerator.TypeGenerator _typeCloud;

    [Header("Debugs")]
    [SerializeField] private int countGear;
    [SerializeField] private int countBonus;
    [SerializeField] private int countSkillUsed;
    [SerializeField] private int countCollectedGear;
    [SerializeField] private int countCollectedBonus;
    public float gameSec;

    private List<Gear> gears = new List<Gear>();
    private int currentTakeGears;
    private int currentBonus;
    public string nextSceneName;
    public string mapSceneName;
    private bool bonusCollected;
    private bool isStartGame;

    /// <summary>
    /// Cleared through the skip button so the bonus countdown ends early.
    /// </summary>
    private bool takeBonus = true;

    public int CountAllSkill { get; private set; }
    public float StartTime { get; private set; }
    public NorriLix.StageConfig Config { get; private set; }
    public NorriLix.StageData StageData { get; private set; }
    public NorriLix.StageProfileData StageProfile { get; private set; }
    public bool IsNeverPass { get; private set; }

    private void Awake()
    {
        // Both panels are found by scene object name, so objects with those names must exist when
        // Awake runs.
        currentStarScoreUI = GameObject.Find("CurrentStarScore").GetComponent<CurrentStarScoreUI>();
        countdownPanel = GameObject.Find("CountDownPanel").GetComponent<CountdownPanel>();

        // Order matters: SetupGears and GetCountAllSkill read StageData, and SetBonuses and
        // IsNeverPass read StageProfile, all set by SetupConfigAndProfile.
        SetupConfigAndProfile();
        currentTakeGears = 0;
        SetupGears();
        SetBonuses();
        CountAllSkill = GetCountAllSkill();
        AudioManager.Instance.ChangeBGM(GetBGMByStage(stage));

        IsNeverPass = StageProfile == null || StageProfile.star <= 0;
    }

    /// <summary>
    /// Stages up to 10 get the first track, 11 to 20 the second, and the rest the third; stage 15
    /// gets GAMEPLAY_2.
    /// </summary>
    private static BGMType GetBGMByStage(int stage)
    {
        if (stage <= 10) return BGMType.GAMEPLAY_1;
        else if (stage <= 20) return BGMType.GAMEPLAY_2;
        else return BGMType.GAMEPLAY_3;
    }

    public override void Init()
    {
        base.Init();
        GameManager.Instance.cloudGenerator.SetCloud(_typeCloud, StageData.amountWater);
        currentStarScoreUI.SetupScore(StageData.star.twoStarScore, StageData.star.threeStarScore);

        // The score tutorial shows only on stage 1 while the profile flag is unset, and it starts
        // the game through its callback.
        if (!UserData.Instance.playerProfile.guideCalculateScore && stage == 1)
            scoreTutorialUI.ShowTutorial(StartGame);
        else
            StartGame();
    }

    private async void StartGame()
    {
        // The refresh and the timer begin only after ready-go has finished, so gameSec leaves out
        // the intro.
        await countdownPanel.PlayAnimationReadyGoAsync();
        InvokeRepeating("UpdateStarScoreUI", 0, 1);
        GameManager.Instance.SetGameStatus(GameManager.Status.BEFORE_RAIN);
        GameManager.Instance.skillPanel.ShowPanel(true);
        StartTime = Time.time;
        isStartGame = true;
    }

    private int GetCountAllSkill()
        => GetCountSkill(StageData.skill.obstacle)
        + GetCountSkill(StageData.skill.changeDirection)
        + GetCountSkill(StageData.skill.heater)
        + GetCountSkill(StageData.skill.cooler);

    /// <summary>
    /// A negative skill count from config counts as zero.
    /// </summary>
    private int GetCountSkill(int count)
        => Mathf.Clamp(count, 0, int.MaxValue);

    /// <summary>
    /// สำหรับเรียกใช้เวลา Jump เพื่อเปิด UI หมดเวลา
    /// </summary>
    public async void SetTimeUp()
    {
        await countdownPanel.PlayAnimationTimeUpAsync();
    }

    private void SetupConfigAndProfile()
    {
        Config = Local.GetConfig<StageConfig>();
        PullStageProfile();
        // Single throws unless exactly one config entry has this stage number.
        StageData = Config.stages.Where(s => s.stage == stage).Single();
        SetNextStage();
        SetSelectStageScene();
    }

    public void PullStageProfile()
    {
        // SingleOrDefault leaves the profile null when no saved entry exists.
        StageProfile = UserData.Instance.stageProfile.stages.Where(s => s.stage == stage).SingleOrDefault();
    }

    private void SetSelectStageScene()
    {
        if (stage <= 10)
            mapSceneName = "Map1";
        else if (stage <= 20)
            mapSceneName = "Map2";
        else
            mapSceneName = "Map3";
    }

    private void SetNextStage()
    {
        var sortStages = Config.stages.OrderBy(s => s.stage).ToList();
        var currentIndex = sortStages.IndexOf(StageData);
        // The next scene is the one after this stage in stage order, or N/A for the last; with
        // stages 1, 2, 3 and the current stage 3, it is N/A.
        nextSceneName = currentIndex + 1 < sortStages.Count ? sortStages[currentIndex + 1].sceneName : "N/A";
    }

    public void SkipExtraTimeForTakeBonus()
    {
        takeBonus = false;
    }

    private void SetBonuses()
    {
        var bonuses = GameObject.FindGameObjectsWithTag("Bonus").Where(b => b.GetComponent<BonusItemView>() != null).ToList();
        // With a saved bonus, every bonus item is hidden and countBonus holds their count; without
        // one, items stay active and countBonus is 0.
        bonusCollected = StageProfile != null ? StageProfile.bonus : false;
        bonuses.ForEach(b => b.SetActive(!bonusCollected)); // if bonusCollected inactive bonus item
        countBonus = bonusCollected ? bonuses.Count : 0;
    }

    private void SetupGears()
    {
        // Only tagged objects that have a Gear component count, and each reports its completion
        // through CallGetGear.
        GameObject.FindGameObjectsWithTag("Gear").ToList().ForEach(obj =>
        {
            var gear = obj.GetComponent<Gear>();
            if (gear != null)
            {
                gear.callBackProgressSuccess += CallGetGear;
                gears.Add(gear);
            }
        });
        countGear = gears.Count;
        gearUI.SetupGears(countGear, StageData.stageName);
    }

    public void TakeBonusItem()
    {
        currentBonus++;
        countCollectedBonus = currentBonus;
    }

    public void CallGetGear(Transform transform)
    {
        currentTakeGears++;
        countCollectedGear = currentTakeGears;
        CheckStageWin();
        gearUI.UpdateCollectGear(transform.position);
    }

    /// <summary>
    /// Acts only once the collected gears reach the total. When the social network check finds no
    /// internet, it opens the no-internet popup, which calls this method again. Restart and
    /// settings are disabled before the awaited bonus chance and save.
    /// </summary>
    private async void CheckStageWin()
    {
        if (currentTakeGears >= gears.Count)
        {
            if (NorriLix.Social.Info.network == "Facebook" && !FirebaseCloudExtension.IsConnectingInternet)
            {
                NoInternetPopupUI.Instance.Open(CheckStageWin);
                return;
            }

            GameManager.Instance.restartButton.EnableButton(false);
            GameManager.Instance.settingButton.SetEnableSettingButton(false);

            // The star depends only on skills used; the score also uses the total skill count and
            // the bonuses collected so far.
            int star = GameManager.Instance.score.CalculateStar(countSkillUsed);
            int score = GameManager.Instance.score.CalculateScore(countSkillUsed, CountAllSkill, countCollectedBonus);
            await ExtraTimeAndSaveData(star, score);

            AudioManager.Instance.PlaySFX(SFXType.WIN);
            GameManager.Instance.resultUI.Open(StageData, star, score, countCollectedBonus);

            Debug.Log(string.Format(" Star : {0}", star));
            Debug.Log(string.Format(" Score : {0}", score));
        }
    }

    /// <summary>
    /// The bonus chance runs only when it was not skipped, not collected in a saved run and not yet
    /// collected now; otherwise play goes straight to game over, save and the star text.
    /// </summary>
    private async Task ExtraTimeAndSaveData(int star, int score)
    {
        if (takeBonus && !bonusCollected && countCollectedBonus == 0)
        {
            // EXTRA_TIME stops the gameSec clock in Update, just as GAME_OVER does.
            GameManager.Instance.status = GameManager.Status.EXTRA_TIME;
            // After a one-second lead, each pass waits a second and shows the remaining count, so
            // 10 runs down to 0 unless the bonus is taken or skipped first.
            float secChanceForBonus = 10;

            countdownPanel.OpenCountdown(secChanceForBonus);
            await Task.Delay(1000);
            AudioManager.Instance.PlaySFX(SFXType.CLOCK);

            while (takeBonus && secChanceForBonus > 0 && countCollectedBonus == 0)
            {
                await Task.Delay(1000);
                secChanceForBonus--;
                countdownPanel.UpdateSecText((int)secChanceForBonus);
                AudioManager.Instance.PlaySFX(SFXType.CLOCK);
            }

            // Collecting or skipping hides the clock; running out shows the timeout text instead.
            if (countCollectedBonus != 0 || !takeBonus)
                countdownPanel.CancelCoundown();
            else
                countdownPanel.TimeoutCoundown();

            await CalculateScoreAnimation(star, score);

            GameManager.Instance.status = GameManager.Status.GAME_OVER;
            if (countCollectedBonus == 0)
                countdownPanel.CloseCoundown();

            countdownPanel.SetAnimationText(star);

            await Task.Delay((int)(secDelayOpenResult * 1000));
        }
        else
        {
            GameManager.Instance.status = GameManager.Status.GAME_OVER;
            await CalculateScoreAnimation(star, score);
            countdownPanel.SetAnimationText(star);

            await Task.Delay((int)(secDelayOpenResult * 1000));
        }
    }

    private async Task CalculateScoreAnimation(int star, int score)
    {
        // Saves before the skill count animation; finishing stage 10 or 20 flags the new-world
        // animation for world 2 or 3.
        await UserData.Instance.SaveScoreAsync(stage, star, score, countCollectedBonus > 0);
        await GameManager.Instance.skillPanel.CountSkillTextUpAsync();

        if (stage == 10) UserData.Instance.SetWaitingForPlayAnimationNewWorld(2);
        else if (stage == 20) UserData.Instance.SetWaitingForPlayAnimationNewWorld(3);
    }

    public void LogUseSkill()
    {
        countSkillUsed++;
        // Each skill use recomputes the star score and animates the ghost bar for the drop.
        currentStarScoreUI.UpdateStarScore(GameManager.Instance.score.CalculateStarScore(countSkillUsed), true);
    }

    private void Update()
    {
        if (isStartGame)
            if (GameManager.Instance.status != GameManager.Status.GAME_OVER && GameManager.Instance.status != GameManager.Status.EXTRA_TIME)
                gameSec = Time.time - StartTime;
    }

    public void AutoWin()
    {
        // Sets the collected count to the total so the normal win path runs.
        currentTakeGears = gears.Count;
        CheckStageWin();
    }

    /// <summary>
    /// InvokeRepeating calls this by its name, so renaming it stops the per-second refresh.
    /// </summary>
    private void UpdateStarScoreUI()
    {
        currentStarScoreUI.UpdateStarScore(GameManager.Instance.score.CalculateStarScore(countSkillUsed));
    }
}
