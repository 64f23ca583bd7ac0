/*
 * Shows a hint's message bubble with one dot per hint and previous/next buttons, placed at the top
 * or bottom of the screen. HintsUI first calls UpdateAmountHint to set the dot count and the
 * unlocked limit, then calls ShowHint with a 1-based hint number. The dot highlight and the
 * buttons both depend on that unlocked limit.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SpeakerHintUI : MonoBehaviour
{
    private RectTransform rectTransform;
    [SerializeField] private RectTransform topRect;
    [SerializeField] private RectTransform bottomRect;
    [SerializeField] private Text messageText;
    [SerializeField] private List<DotSpeakerHint> dots;
    [SerializeField] private RectTransform filterBlockRect;
    [SerializeField] private Button previousBtn;
    [SerializeField] private Button nextBtn;

    private int currentIndexHint;
    private int currentStepUnlocked;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        // Starts hidden with dot 0 marked as the current dot.
        Close();
        UpdateDot(0);
    }

    public void UpdateAmountHint(int amountHint, int currentStepUnlocked)
    {
        this.currentStepUnlocked = currentStepUnlocked;
        Enumerable.Range(0, dots.Count).ToList().ForEach(i =>
        {
            // Example with 4 hints and 2 unlocked: dots 0 to 3 are visible, dots 0 and 1 are
            // Active, and the rest are Inactive.
            dots[i].gameObject.SetActive(i < amountHint);
            dots[i].SetDot(i < currentStepUnlocked ? DotSpeakerHint.Status.Active : DotSpeakerHint.Status.Inactive);
        });
    }
    
    public void ShowHint(int hint, string message, bool top)
    {
        // Hint numbers are 1-based, and dots are 0-based.
        UpdateDot(hint - 1);
        UpdateButtons(hint);
        messageText.text = message;
        
        rectTransform.gameObject.SetActive(true);
        // The bubble is activated before it is positioned and before the blocking filter is shown
        // behind it.
        SetPosition(top);
        filterBlockRect.gameObject.SetActive(true);
        filterBlockRect.anchoredPosition = Vector2.zero;
    }

    void SetPosition(bool isTop)
    {
        // The anchors are copied from the template rect first, because SetSizeWithCurrentAnchors
        // sizes the rect relative to whatever anchors are current.
        rectTransform.anchorMax = isTop ? topRect.anchorMax : bottomRect.anchorMax;
        rectTransform.anchorMin = isTop ? topRect.anchorMin : bottomRect.anchorMin;
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, isTop ? topRect.sizeDelta.x : bottomRect.sizeDelta.x);
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, isTop ? topRect.sizeDelta.y : bottomRect.sizeDelta.y);
        rectTransform.anchoredPosition = isTop ? topRect.anchoredPosition : bottomRect.anchoredPosition;
    }

    private void UpdateButtons(int hint)
    {
        // Previous shows from hint 2 up, and next shows only below the last unlocked hint.
        previousBtn.gameObject.SetActive(hint - 1 > 0);
        nextBtn.gameObject.SetActive(hint < currentStepUnlocked);
    }
    
    private void UpdateDot(int index)
    {
        // The previously shown dot stays lit while its hint is unlocked. Index must be within dots.
        dots[currentIndexHint].SetDot(currentIndexHint < currentStepUnlocked ? DotSpeakerHint.Status.Active : DotSpeakerHint.Status.Inactive);
        dots[index].SetDot(DotSpeakerHint.Status.Active);        
        currentIndexHint = index;
    }

    public void Close()
    {
        // Both rects are moved off-screen and deactivated.
        filterBlockRect.anchoredPosition = Vector2.up * 10000;
        rectTransform.anchoredPosition = Vector2.up * 10000;
        filterBlockRect.gameObject.SetActive(false);
        rectTransform.gameObject.SetActive(false);
    }
}
