/*
 * Controls the map screen for one world of stages. Awake loads the stage config and profile and
 * hands this controller to every stage button. Start refreshes each button from saved progress and
 * places a locator marker on the next stage. When progress has advanced, Update slides the marker
 * there from the previous stage and may auto-open that stage's popup. It also plays the
 * world-opening cloud animation, centers the scroll view and shows the world-locked, ending and UI
 * tutorial panels. Each panel is shown by moving it to the origin and hidden by moving it 10000
 * units up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using NorriLix;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Social = NorriLix.Social;

/// <summary>
/// เป็น class controller จัดการการโชว์ระดับทั้งหมด และแสดง popup ระบุด่านที่เลือก
/// </summary>
public class SelectStage : MonoBehaviour
{
    /// <summary>
    /// GetIndexItem and the completion check treat world n as stages 10*(n-1)+1 to 10*n. For
    /// example, world 2 covers stages 11 to 20.
    /// </summary>
    public int world;
    [SerializeField] private StageSelectPopup stageSelectPopup;
    [SerializeField] private List<SelectButtonInfo> selectButtonInfos;
    [SerializeField] private RectTransform locator;
    [SerializeField] private RawImage profileLocator;

    StageConfig stageConfig;
    StageProfile stageProfile;

    bool isStartAnimation = false;
    /// <summary>
    /// This is the button position the locator slides toward in Update. It is assigned only when
    /// the slide animation is needed.
    /// </summary>
    RectTransform targetLocator;
    [SerializeField] private ScrollRect scrollRect;
    RectTransform scrollRectTrf;
    /// <summary>
    /// This is in world units per second. Update multiplies it by Time.deltaTime to get the
    /// distance moved in one frame.
    /// </summary>
    private float locatorSpeed = 200f;
    [SerializeField] private Text starAmountText;
    [SerializeField] private Slider starSlider;

    [SerializeField] private Animator openWorldAnim;
    [SerializeField] private RectTransform cloudGroupRTrf;
    [SerializeField] private RectTransform blockTouchPanel;

    [Header("Popup World Locked")]
    [SerializeField] private bool needCheckWorldUnlock;
    [SerializeField] private int requiesStarUnlock;
    [SerializeField] private RectTransform rTrfPopupWorldLocked;
    [SerializeField] private Text requiesStarUnlockText;

    [Header("Gallery Tutorial")]
    [SerializeField] private RectTransform galleryTutorial;

    [Header("Popup Ending")]
    [SerializeField] private RectTransform popupEnding;

    [Header("UI Tutorial")]
    [SerializeField] private RectTransform tutorialUIRTrf;

    private void Awake()
    {
        stageConfig = Local.GetConfig<StageConfig>();
        stageProfile = Local.GetProfile<StageProfile>();

        selectButtonInfos.ForEach((b) =>
        {
            b.Setup(this);
        });

        // The profile picture is requested only for the Facebook network. The call is not awaited,
        // so Awake finishes at once and the texture is filled in later.
        if (Social.Info.network == "Facebook")
        {
            WaitingToLoadPicture();
        }
    }

    private void Start()
    {
        // This must run before UpdateSelectButtons, because unlock state, locator placement and
        // world completion all read nextStage.
        UserData.Instance.UpdateNextStage();
        UpdateSelectButtons();

        CheckAnimationOpenWorld(world);
        CheckWolrdUnlock();

        if (world == 1)
        {
            CheckTutorialUI();
        }
    }

    [Header("Objects Unlock")]
    [SerializeField] private List<GameObject> unlockObjs = new List<GameObject>();
    [SerializeField] private List<GameObject> lockObjs = new List<GameObject>();
    private void CheckTutorialUI()
    {
        // The tutorial panel starts hidden off-screen. It is moved to the origin only while the
        // guideUI flag has not been stamped.
        if (!UserData.Instance.playerProfile.guideUI)
        {
            tutorialUIRTrf.anchoredPosition = Vector2.zero;
        }
    }

    public void SkipTutorialUI()
    {
        // This hides the panel the same way the other panels are hidden and stamps the flag, so
        // CheckTutorialUI leaves it hidden on later visits.
        tutorialUIRTrf.anchoredPosition = Vector2.up * 10000f;
        UserData.Instance.StampTutorialUI();
    }

    private async void WaitingToLoadPicture()
    {
        // This polls every 500 ms until the picture texture reports a nonzero width.
        while (Social.Info.picture.width == 0)
        {
            await Task.Delay(500);
        }
        if (profileLocator != null)
        {
            profileLocator.texture = Social.Info.picture;
        }
    }

    private async void CheckAnimationOpenWorld(int world)
    {
        // A flag value of 1 plays the opening animation once. A value of 0 disables the animator
        // and just shows the cloud group. Any other value, or world 1, does neither.
        if ((world == 2 && UserData.Instance.playerProfile.openWorld2Anim == 1) || (world == 3 && UserData.Instance.playerProfile.openWorld3Anim == 1))
        {
            // The view is scrolled to the left edge and locked horizontally so the animation plays
            // in full view. It is unlocked only after the animation finishes.
            scrollRect.horizontalNormalizedPosition = 0;
            scrollRect.horizontal = false;

            // An aspect of 16:9 (1.78) picks the 16:9 trigger and state name. An aspect of 4:3
            // (1.33) picks the 4:3 pair.
            bool is16_9 = Camera.main.aspect >= 1.5f;

            openWorldAnim.SetTrigger(is16_9 ? "opencloud16" : "opencloud4");
            // The flag is recorded before the wait, so it is saved even if the scene is left while
            // the animation is still running.
            UserData.Instance.SetPlayAnimationOpenWorld(world);

            await WaitAnimationEnded(openWorldAnim, is16_9 ? "OpenCloudMap2" : "OpenCloudMap4-3");

            scrollRect.horizontal = true;
        }
        else if ((world == 2 && UserData.Instance.playerProfile.openWorld2Anim == 0) || (world == 3 && UserData.Instance.playerProfile.openWorld3Anim == 0))
        {
            openWorldAnim.enabled = false;
            cloudGroupRTrf.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// รอจน animation เปิดด่านเล่นจบ
    /// </summary>
    /// <param name="anim">animator ของ animtion เล่นด่านเปิดด้านใหม่</param>
    /// <param name="stateName">state ของ animtion ใน animator ตัวนั้น</param>
    private async Task WaitAnimationEnded(Animator anim, string stateName)
    {
        // The wait has two phases. It first waits until layer 0 has entered the named state, so
        // the previous state's normalizedTime is not mistaken for it. It then waits until
        // normalizedTime passes 1, which is one full play of the state.
        while (!anim.GetCurrentAnimatorStateInfo(0).IsName(stateName))
        {
            await Task.Delay(20);
        }

        while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1f)
        {
            await Task.Delay(20);
        }
    }

    /// <summary>
    /// ตรวจปลด ล็อคฉากได้หรือยัง และแสดง popup ล็อคถ้าก่อนลองเล่น
    /// </summary>
    private void CheckWolrdUnlock()
    {
        if (!needCheckWorldUnlock) { return; }

        // Stars are summed over every stage in the profile, not only this world's stages. For
        // example, with requiesStarUnlock 20 and 18 stars, the locked popup is placed at the
        // origin.
        bool worldUnlocked = UserData.Instance.stageProfile.stages.Sum(s => s.star) >= requiesStarUnlock;

        requiesStarUnlockText.text = string.Format("x{0}", requiesStarUnlock);
        rTrfPopupWorldLocked.anchoredPosition = worldUnlocked ? Vector2.up * 10000f : Vector2.zero;
    }

    private void UpdateSelectButtons()
    {
        bool setedLocator;
        List<StageProfileData> stages;
        bool needAnimateLocator;

        // This fills the three locals, updates the star display and centers the scroll view before
        // any button is refreshed.
        SetupValuesForUpdateSelectButtons(out setedLocator, out stages, out needAnimateLocator);

        /// update ด่านทั้งหมด 10 ด่านแต่ละโลกตาม profile
        selectButtonInfos.ForEach((b) =>
        {
            // The result is null for a stage that has no profile record yet. SingleOrDefault
            // throws if the same stage appears twice.
            var item = stages.Where(s => s.stage == b.stage).SingleOrDefault();
            var unlocked = b.stage <= UserData.Instance.nextStage;

            b.UpdateStage(item, unlocked);

            // In the animated case, the locator jumps to the button before nextStage and
            // targetLocator becomes nextStage's button. For example, with nextStage 14 the locator
            // starts on stage 13 and Update slides it to stage 14.
            if (needAnimateLocator)
            {
                if (b.stage == UserData.Instance.nextStage - 1)
                {
                    locator.position = b.locatorPos.position;
                }
                else if (b.stage == UserData.Instance.nextStage)
                {
                    targetLocator = b.locatorPos;
                    setedLocator = true;
                }
            }
            else if (b.stage == UserData.Instance.nextStage)
            {
                setedLocator = true;
                locator.position = b.locatorPos.position;
            }
        });

        // A nextStage above 30 means every stage has been cleared. On world 3 the ending is shown
        // only once, because the gameOver flag is saved first. The locator is parked on stage 30's
        // button, or off-screen if this world has no such button.
        if (UserData.Instance.nextStage > 30)
        {
            if (!UserData.Instance.playerProfile.gameOver && world == 3)
            {
                UserData.Instance.SetGameOver();
                SetActivePanelEnding(true);
            }

            var stage = selectButtonInfos.Where(b => b.stage == 30).SingleOrDefault();
            locator.position = stage != null ? stage.locatorPos.position : Vector3.up * 10000f;
        }

        // This runs after SetupValuesForUpdateSelectButtons has already read currentStageLocator
        // to decide whether to animate.
        UserData.Instance.UpdateCurrentStageLocator();

        // For example, world 2 counts as complete once nextStage is 21 or more. Completion swaps
        // the unlock and lock objects and the map music.
        SetObjectsWhenWorldCompleted(UserData.Instance.nextStage > world * 10);

        // The touch blocker goes up only when the animation has a target. Update or
        // AutoOpenPopupSelectStage lowers it again.
        if (needAnimateLocator && setedLocator)
        {
            isStartAnimation = true;
            ActiveBlockTouchPanel(true);
        }

        needAnimateLocator = false;
    }

    public void ClosePanelEnding()
    {
        SetActivePanelEnding(false);
    }

    private void SetActivePanelEnding(bool isActive)
    {
        popupEnding.anchoredPosition = isActive ? Vector2.zero : Vector2.up * 10000f;
    }

    private void ActiveBlockTouchPanel(bool isActive)
    {
        blockTouchPanel.anchoredPosition = isActive ? Vector3.zero : Vector3.up * 10000f;
    }

    private void SetObjectsWhenWorldCompleted(bool complete)
    {
        unlockObjs.ForEach((o) =>
        {
            o.SetActive(complete);
        });
        lockObjs.ForEach((o) =>
        {
            o.SetActive(!complete);
        });

        AudioManager.Instance.ChangeBGM(complete ? BGMType.SELECTSTAGE_WATER : BGMType.SELECTSTAGE_NOWATER);
    }

    private void SetupValuesForUpdateSelectButtons(out bool setedLocator, out List<StageProfileData> stages, out bool needAnimateLocator)
    {
        setedLocator = false;

        stages = UserData.Instance.stageProfile.stages;
        var sumStar = stages.Sum(s => s.star);
        UpdateStar(sumStar);

        var nextStageData = stageConfig.stages.Where(r => r.stage == UserData.Instance.nextStage).SingleOrDefault();

        // The slide animates only when four things hold. The next stage differs from the stage the
        // locator was last on. That stage is nonzero. The next stage exists in the config. The
        // next stage's scene name does not end in "1", so a scene such as "Level2-1" just snaps.
        needAnimateLocator = UserData.Instance.nextStage != UserData.Instance.currentStageLocator
                            && UserData.Instance.currentStageLocator != 0
                            && nextStageData != null
                            && nextStageData.sceneName.Substring(nextStageData.sceneName.Length - 1) != "1";

        // Centering uses nextStage and lastStageSelect, so it does not depend on the buttons being
        // refreshed first.
        CenterToItem();
    }

    private void UpdateStar(int sumStar)
    {
        starAmountText.text = sumStar.ToString();
        // The slider fills against a fixed total of 90 stars. For example, 45 stars gives 0.5.
        starSlider.value = (float)sumStar / 90;
    }

    private int GetIndexItem(int stage)
    {
        // This maps a stage number to a button index. For example, stage 14 in world 2 gives
        // 14-10-1 = 3. The clamp sends out-of-world stages to the ends, so nextStage 31 in world 3
        // gives index 9.
        return Mathf.Clamp(stage - 10 * (world - 1) - 1, 0, 9);
    }

    public void Select(int stage)
    {
        var data = stageConfig.stages.Where(s => s.stage == stage).SingleOrDefault();
        // An unknown stage logs an error and falls back to the first config entry, so the popup
        // still opens.
        if (data == null) {
            Debug.LogError(string.Format("No {0} stage.", stage));
            data = stageConfig.stages[0];
        }

        // The profile is null for a stage never played. That null is passed on to the popup as it
        // is.
        var profile = stageProfile.stages.Where(s => s.stage == data.stage).SingleOrDefault();

        stageSelectPopup.Open(data, profile);
    }

    void Update()
    {
        if (isStartAnimation)
        {
            // The locator moves at most locatorSpeed*deltaTime per frame. Once it is within 0.2
            // units, it snaps exactly onto the target.
            locator.position = Vector3.MoveTowards(locator.position, targetLocator.position, Time.deltaTime * locatorSpeed);
            if (Vector3.Distance(locator.position, targetLocator.position) < 0.2f)
            {
                int index = GetIndexItem(UserData.Instance.nextStage);
                locator.position = targetLocator.position;
                isStartAnimation = false;

                // The first two buttons of a world, indexes 0 and 1, only release the touch
                // blocker. Later stages open their popup automatically, and the blocker stays up
                // until that happens.
                if (index != 0 && index != 1)
                {
                    AutoOpenPopupSelectStage(index);
                }
                else
                {
                    ActiveBlockTouchPanel(false);
                }


            }
        }
    }

    private async void AutoOpenPopupSelectStage(int idxItem)
    {
        // After a 1.5 s pause, the stage button is clicked as if by the player. Touches stay
        // blocked until the click has gone through.
        await Task.Delay(1500);

        selectButtonInfos[idxItem].ClickStage();

        ActiveBlockTouchPanel(false);
    }

    public void InviteFacebook()
    {
        if (Social.Info.network == "Facebook")
        {
            if (!FirebaseCloudExtension.IsConnectingInternet)
            {
                // Without internet, the no-internet popup opens with this method as its callback,
                // so the invite can be retried from there.
                NoInternetPopupUI.Instance.Open(InviteFacebook);
                return;
            }
            Social.Invite();
        }
        else
        {
            Debug.LogError("Only use when login with facebook");
        }
    }

    private void CenterToItem()
    {
        int index = 0;
        // The view centers on the next stage when it is also the last selected stage. Otherwise it
        // centers on the last selected stage.
        if (UserData.Instance.nextStage == UserData.Instance.lastStageSelect)
        {
            index = GetIndexItem(UserData.Instance.nextStage);
        }
        else
        {
            index = GetIndexItem(UserData.Instance.lastStageSelect);
        }

        CenterToItem(selectButtonInfos[index].GetComponent<RectTransform>());
    }

    public void CenterToItem(RectTransform target)
    {
        if (scrollRectTrf == null)
        {
            scrollRectTrf = scrollRect.GetComponent<RectTransform>();
        }

        // The offset between the viewport center and the item, in world space, is applied to the
        // content. Only x changes, because z is zeroed and the content keeps its own y.
        Vector3 scrollCenter = scrollRectTrf.position + (Vector3)scrollRectTrf.rect.center;
        Vector3 itemCenter = target.position;
        Vector3 offset = scrollCenter - itemCenter;
        offset.z = 0f;

        RectTransform content = scrollRect.content;
        Vector3 contentPosition = content.position + offset;
        contentPosition.y = content.position.y;

        content.position = contentPosition;
    }

}
