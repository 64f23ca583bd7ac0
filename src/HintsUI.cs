/*
 * Drives the hint system for the current stage. It loads the stage's hints from config and finds
 * each hint's animation object in the scene by name. It reads how many hints the stage profile has
 * unlocked, marks progress icons, and lets the player spend candy to unlock the next hint. It also
 * moves between the unlocked hints through SpeakerHintUI. Hint numbers are 1-based:
 * currentHintUnlock counts the unlocked hints, currentHintNextUnlock is the one after that, and
 * currentHintActive is the hint on show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorriLix;
using UnityEngine;
using UnityEngine.UI;

public class HintsUI : MonoBehaviour
{
    [SerializeField] private Text unlockHintStepText;
    [SerializeField] private GameObject unlockedTextGroup;
    [SerializeField] private GameObject lockTextGroup;
    [SerializeField] private Text amountCandyText;
    [SerializeField] private List<HintProgressUI> hintProgressList;
    [Header("Popup Unlock")]
    [SerializeField] private RectTransform popupUnlock;
    [SerializeField] private RectTransform popupNotEnoughCandy;
    [Header("Messages")]
    [SerializeField] private Button hintBtn;
    [SerializeField] private SpeakerHintUI speakerHintUI;
    [Header("Buttons")]
    [SerializeField] private Button unlockHintBtn;
    [SerializeField] private Button watchHint;
    [Header("Tutorial")]
    [SerializeField] private Animator arrowAnim;
    [SerializeField] private RectTransform tutorialHintPopup;

    private List<GameObject> hints = new List<GameObject>();
    private HintData hintData = null;
    private int currentHintUnlock = -1;
    private int currentHintActive = 1;
    private int currentHintNextUnlock;
    
    private string[] candyMessages;

    private void Start()
    {
        // The label's text is a template split on '$', so it must contain a '$': "You have $
        // candy" gives two parts, and the count goes between them.
        candyMessages = amountCandyText.text.Split('$');
        SetupHints(GameManager.Instance.stage.stage);
        currentHintActive = 1;
        CheckGuideHintButton();
    }

    private void CheckGuideHintButton()
    {
        // The arrow shows only right after a restart and only for stages not yet in
        // guideHintStages, and showing it stamps the stage so it appears once.
        bool isActive = UserData.Instance.JustRestartStage &&
                        !UserData.Instance.playerProfile.guideHintStages.Contains(GameManager.Instance.stage.stage);
        arrowAnim.gameObject.SetActive(isActive);
        if (isActive)
            UserData.Instance.StampTutorialHintButton(GameManager.Instance.stage.stage);
    }

    private void SetupHints(int stage)
    {
        // SingleOrDefault yields null when the stage has no entry and throws if it has more than
        // one.
        hintData = Local.GetConfig<HintConfig>().stages.Where(s => s.stage == stage).SingleOrDefault();
        // With no config for the stage, setup stops here and hintData stays null.
        if (hintData == null)
            return;
        hintData.hints.ForEach(h =>
        {
            var anim = GameObject.Find(h.nameAnim);
            if (anim != null)
            {
                // ShowAnimationHint indexes this list by hint number minus one, so every named
                // animation object must exist in the scene for the numbers to line up.
                hints.Add(anim);
                anim.SetActive(false);
            }
            else
                Debug.LogError($"Hint Animation ({h.nameAnim}) not found on this scene please check!");
        });

        Enumerable.Range(0, hintProgressList.Count).ToList().ForEach(i =>
        {
            // Only as many progress icons as the stage has hints stay visible.
            hintProgressList[i].gameObject.SetActive(i < hintData.hints.Count);
        });
        UpdateStatusProgress();
    }

    private void UpdateStatusProgress()
    {
        // A stage with no profile yet counts as zero hints unlocked.
        currentHintUnlock = GameManager.Instance.stage.StageProfile != null ? GameManager.Instance.stage.StageProfile.hints : 0;
        currentHintNextUnlock = currentHintUnlock + 1;
        
        Enumerable.Range(0, hintProgressList.Count).ToList().ForEach(i =>
        {
            // Example with 4 hints and 2 unlocked: icons 0 and 1 are UNLOCK, icon 2 is LOCK (the
            // next one to buy), and icon 3 is CANNOT.
            if (i <= currentHintUnlock - 1)
                hintProgressList[i].SetStatus(HintProgressUI.Status.UNLOCK);
            else if (i == currentHintNextUnlock - 1)
                hintProgressList[i].SetStatus(HintProgressUI.Status.LOCK);
            else
                hintProgressList[i].SetStatus(HintProgressUI.Status.CANNOT);
        });

        // Once every hint is unlocked, the next number is past the count, say 5 of 4, so the step
        // text clears and the unlocked group shows.
        bool hasHintToUnlock = currentHintNextUnlock <= hintData.hints.Count; 
        unlockHintStepText.text = hasHintToUnlock ? $"ปลดล็อกคำใบ้ขั้นที่ {currentHintNextUnlock}" : "";
        lockTextGroup.SetActive(hasHintToUnlock);
        unlockedTextGroup.SetActive(!hasHintToUnlock);
        
        amountCandyText.text = candyMessages[0] + UserData.Instance.playerProfile.candy + candyMessages[1];
        
        speakerHintUI.UpdateAmountHint(hintData.hints.Count, currentHintUnlock);
        SetButtons();
    }

    private void SetButtons()
    {
        // The unlock button stays only while hints remain locked, and the watch button appears
        // once at least one hint is unlocked.
        unlockHintBtn.gameObject.SetActive(currentHintUnlock < hintData.hints.Count);
        watchHint.gameObject.SetActive(currentHintUnlock > 0);
    }

    public void WatchHints()
    {
        SetActiveRect(popupUnlock);
        // The popup tutorial overlays the unlock popup until the profile's guideHint flag is set.
        if (!UserData.Instance.playerProfile.guideHint)
            SetActiveRect(tutorialHintPopup);
    }
    
    public void SkipTutorialHintPopup()
    {
        SetActiveRect(tutorialHintPopup, false);
        UserData.Instance.StampTutorialHintPopup();
    }

    private void ShowAnimationHint(int hint, bool isActive = true)
    {
        hints[hint - 1].SetActive(isActive);
    }

    public void EnableHintButton(bool isEnable)
    {
        hintBtn.interactable = isEnable;
    }

    public async void ConfirmUnlock()
    {
        // Each unlock costs one candy.
        int amountCandyToUnlock = 1;
        if(UserData.Instance.playerProfile.candy >= amountCandyToUnlock)
        {
            await UserData.Instance.UnlockHint(GameManager.Instance.stage.stage, currentHintNextUnlock, amountCandyToUnlock);
            // The first unlock may create the stage profile, so it is pulled before the refresh
            // reads the new count.
            if(GameManager.Instance.stage.StageProfile == null)
                GameManager.Instance.stage.PullStageProfile();
            UpdateStatusProgress();
            SetActiveRect(popupUnlock, false);
            // After the refresh, currentHintUnlock is the hint just bought, so going from 1 to 2
            // unlocked shows hint 2.
            ShowHint(currentHintUnlock);
        }
        else
        {
            OpenPopupNotEnoughCandy(true);
        }
    }

    public void ShowCurrentHint()
    {
        SetActiveRect(popupUnlock, false);
        // currentHintActive starts at 1 and afterwards keeps the last hint shown.
        ShowHint(currentHintActive);
    }

    /// <summary>
    /// ShowHint turns on the new animation but does not hide the old one, so callers that switch
    /// hints hide the current animation first.
    /// </summary>
    private void ShowHint(int nHint)
    {
        ShowAnimationHint(nHint);
        var hint = hintData.hints[nHint - 1];
        speakerHintUI.ShowHint(nHint, hint.message, hint.messageOnTopScreen);
        currentHintActive = nHint;
    }

    public void NextHint()
    {
        // Moves forward only up to the last unlocked hint.
        if (currentHintActive + 1 <= currentHintUnlock)
        {
            ShowAnimationHint(currentHintActive, false);
            currentHintActive++;
            ShowHint(currentHintActive);
        }
    }

    public void PreviousHint()
    {
        // Moves back no further than hint 1.
        if (currentHintActive - 1 > 0)
        {
            ShowAnimationHint(currentHintActive, false);
            currentHintActive--;
            ShowHint(currentHintActive);
        }
    }

    public void CancelUnlock()
    {
        SetActiveRect(popupUnlock, false);
        ShowAnimationHint(currentHintActive, false);
        speakerHintUI.Close();
    }

    void SetActiveRect(RectTransform rectTransform, bool isActive = true)
    {
        // Panels are both moved off-screen and deactivated, so a hidden panel neither draws nor
        // takes input.
        rectTransform.anchoredPosition = isActive ? Vector2.zero : Vector2.up * 10000;
        rectTransform.gameObject.SetActive(isActive);
    }

    public void OpenPopupNotEnoughCandy(bool isOpen = true)
    {
        SetActiveRect(popupNotEnoughCandy, isOpen);
    }

    public void ClickClosePopupNotEnoughCandy()
    {
        OpenPopupNotEnoughCandy(false);
    }
}
