/*
 * Drives the end-of-stage result panel. Open fills the friends leaderboard, hides the stage's
 * water and gas, shows the panel and sets the star count and stage name. It then starts SetScore,
 * which counts the score up, waits for the star animation, shows the bonus animation and hides the
 * skip filter button. SkipAnimation cuts that sequence short through the shared step and skipAnim
 * fields. The other handlers restart, share the score on Facebook, or choose where Next leads:
 * gallery tutorial, a story scene, the level's gallery or stage select.
 */
using NorriLix;
using System;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Social = NorriLix.Social;

public class ResultUI : MonoBehaviour
{
    RectTransform rectTransform;

    public bool opened { get; private set; }

    [SerializeField]
    private Animator starAnim;

    [SerializeField]
    private Animator bonusAnim;

    [SerializeField]
    private Text scoreText;

    [SerializeField]
    private Text stageText;

    [SerializeField]
    private Button shareBtn;

    [SerializeField]
    private Button skipFilterBtn;

    [SerializeField]
    private float secScoreRun = 1.5f;

    private bool destroyed;

    private int score;

    private float step;

    private int stage;

    private bool restarting;

    private bool skipAnim;

    [Header("Friends")]
    [SerializeField]
    private GameObject friendGroup;

    [SerializeField] UserProfileUI playerProfile;

    [SerializeField]
    private System.Collections.Generic.List<UserProfileUI> friends;

    private void Awake()
    {
        destroyed = false;
        rectTransform = GetComponent<RectTransform>();
        rectTransform.gameObject.SetActive(false);
        shareBtn.gameObject.SetActive(Social.Info.network == "Facebook");
    }
    public void Open(StageData stage, int stars, int score, int bonus)
    {
        SetupFriendsScore(stage, score);
        GameManager.Instance.cloudGenerator.HideWaterAndGasParent();
        this.stage = stage.stage;
        opened = true;

        // Resets the panel to its anchor before showing it.
        rectTransform.anchoredPosition = Vector2.zero;
        rectTransform.gameObject.SetActive(true);

        SetStar(stars);

        SetStage(stage.stageName);

        SetScore(score, bonus > 0, stars);
    }

    public void SetStar(int number)
    {
        starAnim.SetInteger("star", number);
    }

    public void SetStage(string stageName)
    {
        stageText.text = stageName;
    }

    private void OnDestroy()
    {
        destroyed = true;
    }

    /// <summary>
    /// Counts the score up from 0 over secScoreRun seconds; destroyed stops the async loop touching
    /// UI after this object goes away.
    /// </summary>
    public async void SetScore(int score, bool bonus, int star)
    {
        // Stored first, so Share during the count posts this run's score.
        this.score = score;
        step = 0;
        while (!destroyed && step <= 1)
        {
            step += Time.deltaTime / secScoreRun;
            // For example, a score of 10000 at step 0.5 shows SCORE 5,000.
            scoreText.text = $"SCORE {Mathf.Lerp(0, score, step).ToString("#,##0")}";
            await Task.Delay(10);
        }

        if (!destroyed)
        {
            scoreText.text = $"SCORE {score.ToString("#,##0")}";
        }

        if (!skipAnim && !destroyed)
        {
            // Waits for the state named after the star count, such as Get3StarAnim, to play
            // through once.
            await WaitAnimationEnded(starAnim, $"Get{star}StarAnim");
        }

        if (destroyed)
        {
            return;
        }
        bonusAnim.gameObject.SetActive(bonus);
        // After a skip, the bonus animator goes straight to idle instead of playing.
        bonusAnim.SetTrigger(skipAnim ? "idle" : "play");
        skipFilterBtn.gameObject.SetActive(false);
    }

    public void SkipAnimation()
    {
        skipAnim = true;
        starAnim.SetTrigger("end");
        // Setting step to 1 makes SetScore's count loop end on its next pass.
        step = 1;
    }

    public async void ClickNextStage()
    {
        var name = SceneManager.GetActiveScene().name;
        // Scene names must look like Level<n>-..., so that Level2-5 gives level 2. Any other shape
        // makes Parse or Substring throw.
        int level = int.Parse(name.Split('-')[0].Substring("Level".Length));
        // Takes the last configured stage whose scene shares this level prefix. Last throws if no
        // stage matches.
        var lastLevel = GameManager.Instance.stage.Config.stages.Where(s => s.sceneName.Split('-')[0] == $"Level{level}").ToList().Last();
        // Null when the player has no saved record for that last stage.
        var lastStageProfile = Local.GetProfile<StageProfile>().stages.Where(s => s.stage == lastLevel.stage).SingleOrDefault();
        // Branches are tried in order, and the first match wins. The gallery tutorial comes first
        // when the stage opts into showing the gallery and this world's guide flag is unset.
        if (GameManager.Instance.stage.StageData.showGalleryAfterPlay && CheckNeedShowTutorial(GameManager.Instance.stage.stage))
        {
            GalleryManager.needShowTutorial = true;
            GameManager.Instance.BackToSelectStage();
        }
        else if (!string.IsNullOrEmpty(GameManager.Instance.stage.StageData.afterStorySceneName) && !UserData.Instance.playerProfile.storyScenes.Contains(GameManager.Instance.stage.StageData.afterStorySceneName))
        {
            // Reached only when an after-story scene is set and is not yet listed in the player's
            // storyScenes.
            StoryManager.targetData = GameManager.Instance.stage.StageData;
            SceneManager.LoadScene(GameManager.Instance.stage.StageData.afterStorySceneName);
        }
        else if (lastLevel.sceneName == SceneManager.GetActiveScene().name && lastStageProfile != null && lastStageProfile.star > 0 && GameManager.Instance.stage.IsNeverPass)
        {
            // Reached when this scene is the level's last stage, that stage already has a star,
            // and IsNeverPass is true. The fade finishes before the gallery loads.
            await SceneTransition.Instance.TransitionAsync(SceneTransition.Mode.FADE_IN);
            GalleryManager.animationLevel = level;
            SceneManager.LoadScene($"Gallery{level}");
        }
        else
        {
            GameManager.Instance.BackToSelectStage();
        }
    }

    private bool CheckNeedShowTutorial(int stage)
    {
        // Stages 1–10 map to world 1, 11–20 to world 2, and anything higher to world 3.
        if (stage <= 10)
        {
            return !UserData.Instance.playerProfile.guideGalleryWorld1;
        }
        else if (stage <= 20)
        {
            return !UserData.Instance.playerProfile.guideGalleryWorld2;
        }
        else
        {
            return !UserData.Instance.playerProfile.guideGalleryWorld3;
        }
    }

    public void Restart()
    {
        // The flag is never cleared here, so repeated clicks trigger only one restart.
        if (restarting)
        {
            return;
        }
        restarting = true;
        GameManager.Instance.RestartGame();
    }

    public void Share()
    {
        if (Social.Info.network == "Facebook")
        {
            // The stage number is zero-padded, so stage 7 posts as STAGE 07.
            SocialFacebookExtension.PostScore("STAGE " + String.Format("{0:00}", stage), score);
        }
        else
        {
            Debug.LogError("Only use when login with facebook");
        }
    }
    private void SetupFriendsScore(StageData data, int score)
    {
        friendGroup.SetActive(Social.Info.network == "Facebook");
        // Finds the player's existing leaderboard entry, if there is one. SingleOrDefault throws
        // if the id appears more than once.
        var currentUser = UserData.Instance.TopFriends.Where(friend => friend.socialId == Social.Info.userId).SingleOrDefault();
        // The base score comes from the friends-list entry, then the saved stage profile, then 0.
        var player = new UserInfo
        {
            socialId = Social.Info.userId,
            firstName = Social.Info.network != "Facebook" ? "Guest" : Social.Info.firstName,
            lastName = Social.Info.lastName,
            picture = Social.Info.picture,
            score = currentUser != null ? currentUser.score : GameManager.Instance.stage.StageProfile != null ? GameManager.Instance.stage.StageProfile.score : 0
        };

        // Keeps the better of the stored best and this run. For example, a best of 900 and a run
        // of 1200 gives 1200.
        player.score = player.score > score ? player.score : score;

        if (Social.Info.network == "Facebook")
        {
            // The old entry is replaced by the new player object, so the player is listed once
            // with the updated score.
            var users = UserData.Instance.TopFriends.Where(u => u != currentUser).Append(player).ToList();
            users = users.OrderByDescending(u => u.score).ToList();
            // The player's entry is this run's, so IndexOf finds the new object.
            playerProfile.SetupData(users.IndexOf(player) + 1, player);

            // Rows beyond the number of users are hidden, and users beyond the number of rows are
            // not shown.
            for (int i = 0; i < friends.Count; i++)
            {
                if (i < users.Count)
                {
                    friends[i].gameObject.SetActive(true);
                    friends[i].SetupData(i + 1, users[i]);
                }
                else
                {
                    friends[i].gameObject.SetActive(false);
                }

            }
        }
        else
        {
            // Off Facebook, the player is shown alone at rank 1.
            playerProfile.SetupData(1, player);
            friendGroup.SetActive(false);
        }
    }

    async Task WaitAnimationEnded(Animator anim, string stateName)
    {
        // First polls every 20 ms until layer 0 is in the named state. It then waits until that
        // state's normalizedTime passes 1, which is one full play.
        while (!anim.GetCurrentAnimatorStateInfo(0).IsName(stateName))
        {
            await Task.Delay(20);
        }
        while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1)
        {
            await Task.Delay(20);
        }
    }
}
