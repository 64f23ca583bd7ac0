/*
 * Walks the player through a sequence of score tutorial panels one at a time. When the last panel
 * is dismissed, it stamps the tutorial as done and runs the callback that ShowTutorial stored.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ScoreTutorialUI : MonoBehaviour
{
    [SerializeField] private List<RectTransform> tutorialRTrfs;

    private int currentStep;
    private UnityAction callback;
    
    public void ShowTutorial(UnityAction callback)
    {
        // The list must have at least one panel, and this call must come first so that callback is
        // set before the last step.
        tutorialRTrfs[0].gameObject.SetActive(true);
        currentStep = 0;
        this.callback = callback;
    }
    
    public void NextStep()
    {
        tutorialRTrfs[currentStep].gameObject.SetActive(false);
        // Example with 3 panels: calls move from 0 to 1 and from 1 to 2, and the third call hides
        // panel 2 and finishes.
        if (currentStep < tutorialRTrfs.Count - 1)
        {
            tutorialRTrfs[currentStep+1].gameObject.SetActive(true);
            currentStep++;
        }
        else
        {
            UserData.Instance.StampTutorialCalculateScore();
            callback.Invoke();
        }
    }
}
