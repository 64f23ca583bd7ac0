/*
 * Plays a stage's first-time tutorial animation, found by the name given in config, and shows its
 * message. The tutorial can only be skipped after that animation finishes one full play.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using NorriLix;
using UnityEngine;
using UnityEngine.UI;

public class Tutorial : MonoBehaviour
{
    private Animator anim;
    [SerializeField] private GameObject mainObj;
    [SerializeField] private Text messageText;
    [Header("Debugs")]
    public bool canSkip;

    private void Start() {
        SetupTutorial();
    }

    private void SetupTutorial() {
        var tutorialData = Local.GetConfig<TutorialConfig>().stages.Where(s => s.stage == GameManager.Instance.stage.stage).SingleOrDefault();
        // Stages without a tutorial entry do nothing, and canSkip stays as it was set.
        if (tutorialData == null)
            return;
        messageText.text = tutorialData.message;
        // The named object must exist in the scene; otherwise GetComponent is called on null.
        anim = GameObject.Find(tutorialData.nameAnim).GetComponent<Animator>();
        EnableSkipFunc();
    }

    private async void EnableSkipFunc() {
        await WaitAnimationEnded(anim, "Tutorial-FirstTime");
        canSkip = true;
    }

    public void SkipTutorial() {
        // Before the animation ends, skipping is ignored.
        if (!canSkip)
            return;
        anim.gameObject.SetActive(false);
        mainObj.SetActive(false);
    }

    /// <summary>
    /// Polls layer 0 every 20 ms: first until the given state is entered, then until its
    /// normalizedTime passes 1.0, meaning one full play.
    /// </summary>
    async Task WaitAnimationEnded(Animator anim, string stateName) {
        while (!anim.GetCurrentAnimatorStateInfo(0).IsName(stateName) )
            await Task.Delay(20);

        while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1.0f)
            await Task.Delay(20);
    }
}
