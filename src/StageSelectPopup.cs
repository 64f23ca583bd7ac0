/*
 * Stage detail popup opened from the map. It shows the stage name, stars, bonus and an optional
 * replay-story button, plus a friends leaderboard for Facebook sessions, and it starts the stage
 * or replays its story. Open shows the panel and loadingPanel, fills the stage widgets, awaits
 * SetupScore for the ranking, then hides loadingPanel. GoToStage and ClickStory read the data and
 * story target stored by Open, so they depend on an earlier Open. The open flag lets Close ignore
 * repeat calls and lets a reopen during the close animation keep the panel visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NorriLix;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Social = NorriLix.Social;

public class StageSelectPopup : MonoBehaviour
{
    [SerializeField] private RectTransform panel;
    [SerializeField] private Animator anim;
    [SerializeField] private RectTransform loadingPanel;

    [Space(20)]
    [SerializeField] private Text stage;
    [SerializeField] private List<Image> stars;
    [SerializeField] private Image bonus;
    [SerializeField] private GameObject friendGroup;
    [SerializeField] private UserProfileUI playerProfile;
    [SerializeField] private List<UserProfileUI> friends;
    [SerializeField] private ScrollRect friendScroll;
    [SerializeField] private GameObject whiteStarGroup;
    [SerializeField] private Button storyBtn;

    private StageData data;
    private bool open = false;
    private int currentStageStory;
    private string currentStorySceneName = "";

    public async void Open(StageData data, StageProfileData profile)
    {
        // Only Facebook sessions need a connection. Retry reopens the popup with the same
        // arguments, while guest sessions open offline.
        if (Social.Info.network == "Facebook" && !FirebaseCloudExtension.IsConnectingInternet)
        {
            NoInternetPopupUI.Instance.Open(() =>
            {
                Open(data, profile);
            });
            return;
        }
        this.data = data;
        open = true;
        panel.anchoredPosition = Vector2.zero;
        anim.SetTrigger("open");
        loadingPanel.anchoredPosition = Vector2.zero;
        stage.text = data.stageName;
        if (profile != null)
        {
            // profile.star 2 with three star images shows the first two.
            for (var i = 0; i < stars.Count; i++)
            {
                stars[i].gameObject.SetActive(i < profile.star);
            }
            bonus.gameObject.SetActive(profile.bonus);
            // A null profile means the stage has no record, so no stars, bonus or story button are
            // shown.
            storyBtn.gameObject.SetActive(CheckActiveStoryButton(profile, data));
        }
        else
        {
            stars.ForEach(s => s.gameObject.SetActive(false));
            bonus.gameObject.SetActive(false);
            storyBtn.gameObject.SetActive(false);
        }
        // The white star group appears only when a score above zero is recorded.
        whiteStarGroup.SetActive(profile != null && profile.score > 0);
        await SetupScore(data, profile);
        loadingPanel.anchoredPosition = Vector2.up * 10000;
    }

    /// <summary>
    /// Stage 1 uses Story1, and other stages use the stage's afterStorySceneName. The button is
    /// shown only if that story is already in storyScenes. The result is also stored for
    /// ClickStory: the story scene name, or "" when there is none, and the stage number, or -1 when
    /// there is none.
    /// </summary>
    private bool CheckActiveStoryButton(StageProfileData profile, StageData data)
    {
        bool isPlayed;
        if (profile.stage == 1)
        {
            isPlayed = UserData.Instance.playerProfile.storyScenes.Contains("Story1");

            currentStorySceneName = isPlayed ? "Story1" : "";
        }
        else
        {
            isPlayed = !string.IsNullOrEmpty(data.afterStorySceneName) ? UserData.Instance.playerProfile.storyScenes.Contains(data.afterStorySceneName) : false;
            currentStorySceneName = isPlayed ? data.afterStorySceneName : "";
        }
        currentStageStory = isPlayed ? profile.stage : -1;
        return isPlayed;
    }

    public async void ClickStory()
    {
        // GoToStage sets targetData to the stage data before loading a story scene; a replay from
        // here clears it instead.
        StoryManager.targetData = null;
        UserData.Instance.StampLastStageSelect(currentStageStory);
        await SceneTransition.Instance.TransitionAsync(SceneTransition.Mode.FADE_IN);
        SceneManager.LoadScene(currentStorySceneName);
    }

    private async Task<bool> SetupScore(StageData data, StageProfileData profile)
    {
        // The friend group is visible only for Facebook, and it is hidden again below if the
        // ranking fetch fails.
        friendGroup.SetActive(Social.Info.network == "Facebook");
        // The player's own entry: non-Facebook players are named "Guest", and the score is 0
        // without a profile.
        var playerInfo = new UserInfo {
            socialId = Social.Info.userId,
            firstName = Social.Info.network == "Facebook" ? Social.Info.firstName : "Guest",
            lastName = Social.Info.lastName,
            picture = Social.Info.picture,
            score = profile != null ? profile.score : 0
        };
        if (Social.Info.network == "Facebook")
        {
            friends.ForEach(friend =>
            {
                // Rows are reset to placeholders before the await so entries from a previously
                // opened stage are not shown while loading.
                friend.ResetData();
            });
            var result = await FirebaseCloudExtension.GetTopFriendsStageRanking(data.stage);
            if (result.succeeded)
            {
                var profiles = (List<UserInfo>) result.payload;

                // The player is appended before sorting, so the rank is the position in the sorted
                // list plus one. With friends at 900 and 500 and the player at 700, the sorted
                // order is 900, 700, 500 and the player is rank 2.
                profiles.Add(playerInfo);
                // SetupTopFriends receives the list with the player appended but not yet sorted.
                UserData.Instance.SetupTopFriends(profiles);
                profiles = profiles.OrderByDescending(u => u.score).ToList();
                playerProfile.SetupData(profiles.IndexOf(playerInfo) + 1, playerInfo);
                // Rows beyond the number of entries are hidden: with five rows and three entries,
                // only ranks 1–3 are shown.
                for (var i = 0; i < friends.Count; i++)
                {
                    if (i < profiles.Count)
                    {
                        friends[i].gameObject.SetActive(true);
                        friends[i].SetupData(i + 1, profiles[i]);
                    }
                    else
                    {
                        friends[i].gameObject.SetActive(false);
                    }
                }
                friendScroll.horizontalNormalizedPosition = 0;
            }
            else
            {
                // When the fetch fails, the player is ranked alone at 1.
                var profiles = new List<UserInfo>();
                profiles.Add(playerInfo);
                UserData.Instance.SetupTopFriends(profiles);
                playerProfile.SetupData(1, playerInfo);
                friendGroup.SetActive(false);
            }
        }
        else
        {
            UserData.Instance.SetupTopFriends(new List<UserInfo>());
            playerProfile.SetupData(1, playerInfo);
            friendGroup.SetActive(false);
        }
        // Returns true on every path.
        return true;
    }

    public async void Close()
    {
        // Repeat calls during the close animation are ignored.
        if (!open)
        {
            return;
        }
        open = false;
        anim.SetTrigger("close");
        // Waits 500 ms for the close animation. If Open ran in the meantime, open is true again
        // and the panel stays in place.
        await Task.Delay(500);
        if (!open)
        {
            panel.anchoredPosition = Vector2.up * 10000;
        }
    }

    public async void GoToStage()
    {
        // Runs before the connectivity check, so a retry from the popup calls it again.
        UserData.Instance.SetGoToStageFromMap();
        if (Social.Info.network == "Facebook" && !FirebaseCloudExtension.IsConnectingInternet)
        {
            NoInternetPopupUI.Instance.Open(GoToStage);
            return;
        }

        AnalyticManager.LogEvent(AnalyticManager.STARTED, data.stage);
        await SceneTransition.Instance.TransitionAsync(SceneTransition.Mode.FADE_IN);
        UserData.Instance.StampLastStageSelect(data.stage);
        // A stage's story scene takes priority, then a tutorial scene the player has not learned
        // yet, then the stage scene itself.
        if (!string.IsNullOrEmpty(data.storySceneName))
        {
            StoryManager.targetData = data;
            SceneManager.LoadScene(data.storySceneName);
        }
        else if (
            !string.IsNullOrEmpty(data.tutorialSceneName) &&
            !UserData.Instance.tutorialProfile.tutorialLearnedScene.Contains(data.tutorialSceneName)
        )
        {
            SceneManager.LoadScene(data.tutorialSceneName);
        }
        else
        {
            SceneManager.LoadScene(data.sceneName);
        }
    }
}
