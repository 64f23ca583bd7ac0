/*
 * Shows the star-score bar: a current slider on a 0 to 1 scale, markers for the two-star and
 * three-star thresholds, and a ghost slider that trails a drop. UpdateStarScore takes a 0 to 100
 * value, moves the bar and lowers the star count. It asks the game manager to end the game when
 * the value reaches zero outside game over.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class CurrentStarScoreUI : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] private float secDelayGhost = 0.25f;
    [SerializeField] private float secGhostToCurrent = 0.25f;

    [SerializeField] private List<Animator> oneStarAnims;
    [SerializeField] private List<Animator> twoStarAnims;
    [SerializeField] private List<Animator> threeStarAnims;

    [SerializeField] private Slider currentScoreSlider;
    [SerializeField] private Slider ghostScoreSlider;
    [SerializeField] private Slider twoStarSlider;
    [SerializeField] private Slider threeStarSlider;

    private int currentStar;

    public void SetupScore(int twoStar, int threeStar)
    {
        // Call this before any update: it resets to three stars and a full bar, and the thresholds
        // arrive as percents, so 40 becomes 0.4.
        currentStar = 3;
        currentScoreSlider.value = 1;
        ghostScoreSlider.value = 0;
        twoStarSlider.value = twoStar / 100f;
        threeStarSlider.value = threeStar / 100f;
    }


    public void UpdateStarScore(float value, bool needAnimateDecrease = false)
    {
        float newValue = value / 100f;

        if (needAnimateDecrease)
            UpdateScoreSliderGhost(currentScoreSlider.value);

        currentScoreSlider.value = newValue;
        UpdateCurrentStar(newValue);

        if (GameManager.Instance.status != GameManager.Status.GAME_OVER)
        {
            if (newValue <= 0f)
            {
                GameManager.Instance.TimeUp();
            }
        }
    }

    /// <summary>
    /// The else-if chain drops at most one tier per call; for example, with thresholds 0.7 and 0.4,
    /// a fall to 0.3 gives two stars now and one star on the next call.
    /// </summary>
    private void UpdateCurrentStar(float value)
    {
        if (value <= threeStarSlider.value && currentStar == 3)
        {
            threeStarAnims.ForEach(a => a.SetTrigger("star"));
            currentStar = 2;
        }
        else if (value <= twoStarSlider.value && currentStar == 2)
        {
            twoStarAnims.ForEach(a => a.SetTrigger("star"));
            currentStar = 1;
        }
        else if (value <= 0 && currentStar == 1)
        {
            oneStarAnims[0].SetTrigger("star");
            currentStar = 0;
        }
    }

    /// <summary>
    /// Shows the old value, waits secDelayGhost, then lerps toward the live current value over
    /// about secGhostToCurrent seconds in 20 ms ticks, and finally hides the ghost at 0.
    /// </summary>
    private async void UpdateScoreSliderGhost(float oldValue)
    {
        ghostScoreSlider.value = oldValue;
        await Task.Delay((int)(secDelayGhost * 1000));
        float step = 0;

        while (step < 1)
        {
            step += Time.deltaTime / secGhostToCurrent;
            ghostScoreSlider.value = Mathf.Lerp(oldValue, currentScoreSlider.value, step);
            await Task.Delay(20);
        }

        ghostScoreSlider.value = 0;
    }
}
