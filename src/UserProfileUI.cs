/*
 * One leaderboard row. SetupData shows the rank, first name, score and a medal background, and for
 * Facebook sessions swaps the default picture for the user's texture once it has loaded. ResetData
 * returns the row to placeholder text while a ranking loads.
 */
using System.Threading.Tasks;
using NorriLix;
using UnityEngine;
using UnityEngine.UI;
using Social = NorriLix.Social;

public class UserProfileUI : MonoBehaviour
{
    [SerializeField] private Texture2D defaultImg;
    [Space(20)]
    [Header("Sprite")]
    [SerializeField] private Sprite gold;
    [SerializeField] private Sprite silver;
    [SerializeField] private Sprite bronze;
    [SerializeField] private Sprite white;

    [Header("UI")]
    [SerializeField] private Text rank;
    [SerializeField] private Image rankBG;
    [SerializeField] private Text name;
    [SerializeField] private Text score;
    [SerializeField] private RawImage profile;

    private UserInfo info;

    public void SetupData(int rank, UserInfo user)
    {
        // A null user leaves the row unchanged.
        if (user != null)
        {
            info = user;
            this.rank.text = $"{rank}";
            name.text = user.firstName;
            // "#,##0" shows 12345 as "12,345" under a culture using comma separators, and 0 as
            // "0".
            score.text = user.score.ToString("#,##0");
            // Both branches start from the default image; only Facebook waits for the real
            // picture.
            if (Social.Info.network != "Facebook")
            {
                profile.texture = defaultImg;
            }
            else
            {
                profile.texture = defaultImg;
                WaitingToLoadPicture();
            }
            // Rank 1 gets gold, 2 silver, 3 bronze, and any other rank white.
            switch (rank)
            {
                case 1:
                    rankBG.sprite = gold;
                    break;
                case 2:
                    rankBG.sprite = silver;
                    break;
                case 3:
                    rankBG.sprite = bronze;
                    break;
                default:
                    rankBG.sprite = white;
                    break;
            }
        }
    }

    private async void WaitingToLoadPicture()
    {
        // Polls every 500 ms, treating a zero width as not loaded. The info field is read on each
        // pass, so after a later SetupData the loop waits on and shows the newest user.
        while (info != null && info.picture.width == 0)
        {
            await Task.Delay(500);
        }
        if (info != null)
        {
            profile.texture = info.picture;
        }
    }

    public void ResetData()
    {
        profile.texture = defaultImg;
        name.text = "Loading...";
        score.text = "0";
    }
}
