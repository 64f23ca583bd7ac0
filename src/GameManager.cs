/*
 * Holds per-scene game state, the current Status and the active skill, through a static Instance
 * that is set by the last Awake to run. Awake looks up UI objects by name. In a tutorial scene
 * only the skill panel and tutorial manager are found, so settingButton, restartButton and hintsUI
 * stay null, and Start skips stage and score setup. Scene changes await a fade transition before
 * the next scene loads.
 */
using NorriLix;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public enum Status
    {
        BEFORE_RAIN,
        AFTER_RAIN,
        EXTRA_TIME,
        GAME_OVER,
    }
    private static GameManager _instance;
    public static GameManager Instance => _instance;

    public CloudGenerator cloudGenerator;
    public Stage stage;
    public Score score;
    public ResultUI resultUI;
    public SkillPanel skillPanel { get; private set; }
    public RestartGameButton restartButton { get; private set; }
    public OtherButtonUIView settingButton { get; private set; }
    public HintsUI hintsUI { get; private set; }
    private SkillSelector currentSkillActive;
    public bool tutorialScene;
    public TutorialManager tutorialManager { get; private set; }
    public Status status;
    private void Awake()
    {
        _instance = this;
        skillPanel = GameObject.Find("SkillsGroup").GetComponent<SkillPanel>();
        if (tutorialScene)
        {
            tutorialManager = GameObject.Find("TutorialManager").GetComponent<TutorialManager>();
            skillPanel.ShowPanel(true);
            return;
        }
        settingButton = GameObject.Find("Settings").GetComponent<OtherButtonUIView>();
        restartButton = GameObject.Find("RestartButtonLeftTop").GetComponent<RestartGameButton>();
        hintsUI = GameObject.Find("HintPanel").GetComponent<HintsUI>();
    }

    /// <summary>
    /// The skill panel is hidden only if time runs out before the rain starts. Status becomes
    /// GAME_OVER before the stage is told, and that status also stops dragging.
    /// </summary>
    public void TimeUp()
    {
        if (status == Status.BEFORE_RAIN)
        {
            skillPanel.ShowPanel(false);
        }
        AudioManager.Instance.PlaySFX(SFXType.TIMEUP);
        AudioManager.Instance.PlaySFX(SFXType.TIMEUPSPEAK);
        SetGameStatus(Status.GAME_OVER);
        stage.SetTimeUp();
    }

    private void Start()
    {
        if (tutorialScene)
        {
            return;
        }
        Initialized();
    }

    private void Initialized()
    {
        stage.Init();
        score.Init();
    }
    public async void RestartGame()
    {
        UserData.Instance.JustRestartStage = true;
        await SceneTransition.Instance.TransitionAsync(SceneTransition.Mode.FADE_IN);
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public async void BackToSelectStage()
    {
        await SceneTransition.Instance.TransitionAsync(SceneTransition.Mode.FADE_IN);

        // Goes to the level's gallery when the result screen is open and stage.IsNeverPass holds,
        // and to the map otherwise. Example: scene Level3-2 gives level 3. The last configured
        // stage whose scene starts with Level3 is found, and if that is the current scene and its
        // profile has at least one star, the gallery is told to animate level 3 before Gallery3
        // loads.
        if (resultUI != null && resultUI.opened && stage.IsNeverPass)
        {
            int level = int.Parse(SceneManager.GetActiveScene().name.Split('-')[0].Substring("Level".Length));
            var lastLevel = Local.GetConfig<StageConfig>().stages.Where(s => s.sceneName.Split('-')[0] == string.Format("Level{0}" , level)).ToList().Last();
            var levelProfile = Local.GetProfile<StageProfile>().stages.Where(s => s.stage == lastLevel.stage).SingleOrDefault();
            if (lastLevel.sceneName == SceneManager.GetActiveScene().name && levelProfile != null && levelProfile.star > 0)
            {
                GalleryManager.animationLevel = level;
            }
            SceneManager.LoadScene(string.Format("Gallery{0}",level));
        }
        else
        {
            SceneManager.LoadScene(stage.mapSceneName);
        }

    }

    public void SetGameStatus(Status status)
    {
        this.status = status;
    }

    /// <summary>
    /// Keeps at most one skill active. Selecting the current one again does nothing; otherwise the
    /// previous one is deactivated first. Passing null only clears it.
    /// </summary>
    public void ActiveSkill(SkillSelector selector)
    {
        if (selector == currentSkillActive)
        {
            return;
        }
        if (currentSkillActive != null)
        {
            currentSkillActive.Inactive();
        }
        if (selector == null)
        {
            currentSkillActive = null;
            return;
        }
        selector.Active();
        currentSkillActive = selector;
    }
}
