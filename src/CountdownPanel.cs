/*
 * Drives the stage's countdown and result visuals: the ready-go intro, the bonus extra-time clock
 * with its seconds text, the star result text with a matching sound, and the time-up group with
 * restart and back-to-map buttons. The async methods poll Animator state until a clip has played
 * through, so callers can await the intro or time-up before going on. The clock close triggers
 * follow the open trigger that Awake picks from the screen aspect.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Threading.Tasks;

public class CountdownPanel : MonoBehaviour
{
    [SerializeField] private Animator animClock;
    [SerializeField] private Text text;
    [SerializeField] private Animator animTextResult;
    [SerializeField] private Text skipText;
    [SerializeField] private Animator animReadyGo;

    [Header("Timeout")]
    [SerializeField] private Animator animTimeUp;
    [SerializeField] private RectTransform timeUpGroupRTrf;

    private string keyOpenAnim;

    private void Awake()
    {
        // Aspects above 1.5 get the 16 clip and others get the 4 clip; for example, 16:9 is about
        // 1.78 and 4:3 is about 1.33.
        keyOpenAnim = Camera.main.aspect > 1.5f ? "startclock16" : "startclock4";
        animReadyGo.gameObject.SetActive(false);
    }

    public void OpenCountdown(float sec)
    {
        animClock.SetTrigger(keyOpenAnim);
        text.text = sec.ToString();
    }

    public void UpdateSecText(float sec)
    {
        text.text = sec.ToString();
    }

    /// <summary>
    /// หมดเวลา - กรณีหมดเวลารับ Bonus
    /// </summary>
    public void TimeoutCoundown()
    {
        skipText.gameObject.SetActive(false);
        animClock.SetTrigger("endclock1");
        text.text = "หมดเวลา";
    }

    /// <summary>
    /// หมดเวลารับตัว Coin หรือ ตัว Coin ถูกรับ
    /// </summary>
    public void CloseCoundown()
    {
        animClock.SetTrigger("endclock2");
    }

    /// <summary>
    /// Off countdown - กรณีที่พบ Coin
    /// </summary>
    public void CancelCoundown()
    {
        animClock.gameObject.SetActive(false);
    }

    /// <summary>
    /// Animation แสดงดาว 
    /// </summary>
    public void SetAnimationText(int star)
    {
        // Any star value other than 1 or 2, including 0 or 3, falls to the excellent trigger and
        // the excellent sound.
        animTextResult.SetTrigger(GetKeyAnim(star));
        PlayStarSFX(star);
    }

    /// <summary>
    /// Clears the stage's takeBonus flag, so the bonus countdown stops at its next one-second check
    /// and the clock is hidden.
    /// </summary>
    public void SkipExtraTime()
        => GameManager.Instance.stage.SkipExtraTimeForTakeBonus();

    private void PlayStarSFX(int star)
    {
        if (star == 1)
            AudioManager.Instance.PlaySFX(SFXType.GOOD);
        else if (star == 2)
            AudioManager.Instance.PlaySFX(SFXType.GREAT);
        else
            AudioManager.Instance.PlaySFX(SFXType.EXCELLENT);
    }

    private string GetKeyAnim(int star)
    {
        if (star == 1)
            return "good";
        else if (star == 2)
            return "great";
        else
            return "excellent";
    }

    public async Task PlayAnimationReadyGoAsync()
    {
        animReadyGo.gameObject.SetActive(true);
        AudioManager.Instance.PlaySFX(SFXType.READYGO);
        await WaitAnimationEnded(animReadyGo, "ReadyGoAnim");
        animReadyGo.gameObject.SetActive(false);
    }

    /// <summary>
    /// Polls every 20 ms, first until layer 0 is in the named state, then until that state's
    /// normalizedTime passes 1, so it returns only after one full play of the state.
    /// </summary>
    private async Task WaitAnimationEnded(Animator anim, string stateName)
    {
        while (!anim.GetCurrentAnimatorStateInfo(0).IsName(stateName)) await Task.Delay(20);
        while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1.0f) await Task.Delay(20);
    }

    public async Task PlayAnimationTimeUpAsync()
    {
        animTimeUp.gameObject.SetActive(true);
        await WaitAnimationEnded(animTimeUp, "TimeUpAnim");
        animTimeUp.gameObject.SetActive(false);
        // The group is put back at the origin before it is shown, so it appears in place wherever
        // it was left.
        timeUpGroupRTrf.anchoredPosition = Vector2.zero;
        timeUpGroupRTrf.gameObject.SetActive(true);
    }

    public void ClickRestart()
    {
        GameManager.Instance.RestartGame();
    }

    public void ClickBackToSelectStage()
    {
        GameManager.Instance.BackToSelectStage();
    }
}
