/*
 * Runs the daily-reward panel. Start waits for internet, through a popup whose callback is Setup,
 * then Setup compares the stored last-claim day with the day of a fetched timestamp. When a new
 * day has come, Setup advances the streak and hides the close button, so the player has to claim.
 * UpdateDailyReward then sets each day's slot, and Claim records the day, grants a candy piece,
 * saves the profile and plays the stamp-and-candy animation.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using UnityEngine.UI;
using System.Threading.Tasks;
using NorriLix;
using static NorriLix.Social;

public class DailyRewardManager : MonoBehaviour
{
    [SerializeField]
    private RectTransform block;
    [SerializeField]
    private RectTransform panel;
    [SerializeField]
    private List<Animator> checkmarkAnims;
    [SerializeField]
    private List<ParticleSystem> stampParticles;
    [SerializeField]
    private List<GameObject> collects;
    [SerializeField]
    private Button close;

    [SerializeField]
    private RectTransform candy;
    [SerializeField]
    private RectTransform targetCandy;

    private DailyRewardProfile profile;
    private DateTime currentDate;

    // Use this for initialization
    private void Start()
    {
        if (!FirebaseCloudExtension.IsConnectingInternet)
        {
            NoInternetPopupUI.Instance.Open(Setup);
            return;
        }

        Setup();
    }

    private async void Setup()
    {
        profile = Local.GetProfile<DailyRewardProfile>();
        long timestamp = await TimeExtension.GetTimestamp();

        // Both dates are cut to local midnight, so the difference counts calendar days, not full
        // 24-hour spans.
        DateTime lastDaily = TimeExtension.TimeStampToDateTime(profile.lastDaily).ToLocalTime();
        lastDaily = new DateTime(lastDaily.Year, lastDaily.Month, lastDaily.Day);

        currentDate = TimeExtension.TimeStampToDateTime(timestamp).ToLocalTime();
        currentDate = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day);

        if ((currentDate - lastDaily).TotalDays >= 1)
        {
            // Polls once a second and does not show the panel until the guide flag is set.
            while (!UserData.Instance.playerProfile.guideUI)
            {
                await Task.Delay(1000);
            }

            close.gameObject.SetActive(false);
            panel.anchoredPosition = Vector2.zero;

            // The streak wraps: with 7 checkmarks, a totalDay of 7 becomes 8 and then resets to 1.
            // Setup does not save this change itself.
            profile.totalDay++;

            if (profile.totalDay > checkmarkAnims.Count)
            {
                profile.totalDay = 1;
            }
        }
        else
        {
            close.gameObject.SetActive(true);
        }

        UpdateDailyReward((currentDate - lastDaily).TotalDays >= 1);
    }

    /// <summary>
    /// Slots before today show a checkmark. Today's slot shows its collect button while a claim is
    /// pending and a checkmark after it. Later slots show nothing.
    /// </summary>
    private void UpdateDailyReward(bool needClaim)
    {
        for (int i = 0; i < checkmarkAnims.Count; i++)
        {
            if (i < profile.totalDay - 1)
            {
                checkmarkAnims[i].gameObject.SetActive(true);
                collects[i].SetActive(false);
            }
            else if (i == profile.totalDay - 1)
            {
                if (needClaim)
                {
                    checkmarkAnims[i].gameObject.SetActive(false);
                    collects[i].SetActive(true);
                }
                else
                {
                    checkmarkAnims[i].gameObject.SetActive(true);
                    collects[i].SetActive(false);
                }
            }
            else
            {
                checkmarkAnims[i].gameObject.SetActive(false);
                collects[i].SetActive(false);
            }
        }
    }

    public async void Claim()
    {
        // Moving the block to the origin covers the panel during the claim; it is moved off-screen
        // again at the end.
        block.anchoredPosition = Vector2.zero;

        // The stored value is today's midnight, so the next claim becomes available on the next
        // calendar day.
        profile.lastDaily = (long)TimeExtension.DateTimeToTimestamp(currentDate);

        UserData.Instance.GetCandyPiece(1);

        if (Info.network == "Facebook")
        {
            await Cloud.SaveProfile();
        }
        else
        {
            Local.SaveProfile();
        }

        Animator collectStamp = checkmarkAnims[profile.totalDay - 1];

        collectStamp.gameObject.SetActive(true);
        collectStamp.SetTrigger("stamp");

        collects[profile.totalDay - 1].SetActive(false);

        AudioManager.Instance.PlaySFX(SFXType.DAILYREWARD);

        await Task.Delay(750);

        stampParticles[profile.totalDay - 1].gameObject.SetActive(true);

        float time = 0;
        // The candy starts from the last active checkmark, which is today's stamp, shown just
        // above.
        Vector3 startPos = checkmarkAnims.Where(c => c.gameObject.activeSelf).Last().transform.position;
        float maxTime = 0.25f;

        // Moves the candy to its target over 0.25 seconds, waiting about one frame's duration
        // between steps.
        while ((time / maxTime) < 1f)
        {
            time += Time.deltaTime;
            candy.position = Vector3.Lerp(startPos, targetCandy.position, time / maxTime);
            await Task.Delay((int)(Time.deltaTime * 1000));
        }

        candy.anchoredPosition = Vector3.up * 10000f;
        block.anchoredPosition = Vector2.up * 10000f;
        close.gameObject.SetActive(true);
    }

    public void Open()
    {
        panel.anchoredPosition = Vector2.zero;
        close.gameObject.SetActive(true);
    }

    public void Close()
    {
        panel.anchoredPosition = Vector2.up * 10000;
    }
}
