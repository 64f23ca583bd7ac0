/*
 * Runs the story scene. Next fires the animator's "next" trigger, and the public show/hide methods
 * control the two buttons. GoToGamePlay fades out, saves this story as seen and picks the next
 * scene from the static targetData. The goingToGameplay flag makes the button and the space key
 * run the transition at most once.
 */
using UnityEngine;
using NorriLix;
using UnityEngine.SceneManagement;
using System.Linq;
using UnityEngine.UI;

/// <summary>
/// class จัดการ scene Story
/// </summary>
public class StoryManager : MonoBehaviour
{
    [SerializeField] private Animator anim;
    [SerializeField] private Button nextButton;
    [SerializeField] private Button gamePlayButton;
    /// <summary>
    /// This is static, so it must be set before the scene loads. When it is null, the scene falls
    /// back to sceneExitName.
    /// </summary>
    public static StageData targetData { get; set; }
    [SerializeField] private string sceneExitName;

    private bool goingToGameplay = false;

    void Start()
    {
        AudioManager.Instance.ChangeBGM(BGMType.STORY);

        HideButton();
    }

    public void HideButton()
    {
        nextButton.gameObject.SetActive(false);
        gamePlayButton.gameObject.SetActive(false);
    }

    public void ShowNextButton()
    {
        nextButton.gameObject.SetActive(true);
    }

    public void ShowGamePlayButton()
    {
        gamePlayButton.gameObject.SetActive(true);
    }

    public void Next()
    {
        anim.SetTrigger("next");
        nextButton.gameObject.SetActive(false);
    }

    public async void GoToGamePlay()
    {
        if (goingToGameplay) return;
        // The flag is set before the first await, so a second call during the fade returns at
        // once.
        goingToGameplay = true;

        await SceneTransition.Instance.TransitionAsync(SceneTransition.Mode.FADE_IN);

        UserData.Instance.SaveStory(SceneManager.GetActiveScene().name);

        if (targetData == null)
        {
            SceneManager.LoadScene(sceneExitName);
            return;
        }

        // This branch runs when the story was the stage's after-story. The level is parsed from a
        // scene name such as "Level3-5", giving 3. If the target is the last config stage of
        // Level3 and has stars, Gallery3 opens. Otherwise the map is chosen by stage number: 1 to
        // 10 gives Map1, 11 to 20 gives Map2, and anything higher gives Map3.
        if (targetData.afterStorySceneName == SceneManager.GetActiveScene().name)
        {
            int level = int.Parse(targetData.sceneName.Split('-')[0].Substring("Level".Length));
            StageData lastLevel = Local.GetConfig<StageConfig>().stages.Where(s => s.sceneName.Split('-')[0] == string.Format("Level{0}", level)).ToList().Last();

            StageProfileData lastStageProfile = Local.GetProfile<StageProfile>().stages.Where(s => s.stage == lastLevel.stage).SingleOrDefault();

            if (lastLevel.stage == targetData.stage && lastStageProfile != null && lastStageProfile.star > 0)
            {
                GalleryManager.animationLevel = level;
                SceneManager.LoadScene(string.Format("Gallery{0}", level));
            }
            else if (targetData.stage <= 10)
            {
                SceneManager.LoadScene("Map1");
            }
            else if (targetData.stage <= 20)
            {
                SceneManager.LoadScene("Map2");
            }
            else
            {
                SceneManager.LoadScene("Map3");
            }
        }
        else if (!string.IsNullOrEmpty(targetData.tutorialSceneName) && !UserData.Instance.tutorialProfile.tutorialLearnedScene.Contains(targetData.tutorialSceneName))
        {
            SceneManager.LoadScene(targetData.tutorialSceneName);
        }
        else
        {
            SceneManager.LoadScene(targetData.sceneName);
        }
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Space) && !goingToGameplay)
        {
            GoToGamePlay();
        }
    }
}
