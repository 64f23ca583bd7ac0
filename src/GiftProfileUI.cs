/*
 * Shows one pending gift request as a row with the sender's name, a default picture that is
 * swapped for the friend's picture once its texture has loaded, and accept and ignore actions.
 * GiftsPanel creates each row and calls SetupData. SetupData must run before AcceptGift or
 * IgnoreGift, because both read the stored request and the panel's loading overlay. A successful
 * accept or ignore destroys the row, and the overlay is shown at the origin during the call and
 * moved far off-screen afterwards.
 */
using System.Linq;
using NorriLix;
using UnityEngine;
using UnityEngine.UI;
using Social = NorriLix.Social;

public class GiftProfileUI : MonoBehaviour
{
    [SerializeField] private Texture2D defaultImg;

    [Space(20)]
    [SerializeField] private Text name;
    [SerializeField] private RawImage img;
    [SerializeField] private Button getGift;

    private GiftsPanel main;
    private RequestInfo info;
    private UserInfo userInfo;

    public void SetupData(RequestInfo info, GiftsPanel main)
    {
        this.main = main;
        this.info = info;
        Debug.Log($"SenderId: {info.senderId}");
        Debug.Log($"Friends: {Social.Info.friends.Count}");
        // userInfo stays null when the sender is not in the friend list, so the row keeps the
        // default image.
        userInfo = Social.Info.friends.Where(friend => friend.cloudId == info.senderId).SingleOrDefault();
        name.text = $"{info.firstName} {info.lastName}";
        img.texture = defaultImg;
        WaitingToLoadPicture();
    }

    private async void WaitingToLoadPicture()
    {
        Debug.Log($"WaitingToLoadPicture {userInfo?.firstName}");
        // Polls every 500 ms, treating a zero texture width as not yet loaded; a null userInfo
        // ends the wait at once.
        while (userInfo != null && userInfo.picture.width == 0)
        {
            await System.Threading.Tasks.Task.Delay(500);
        }
        Debug.Log($"After WaitingToLoadPicture {userInfo?.firstName}");
        if (userInfo != null)
        {
            img.texture = userInfo.picture;
        }
    }

    public async void AcceptGift()
    {
        main.loadingPanel.anchoredPosition = Vector2.zero;
        var result = await Social.AcceptGift(info.requestId);
        if (result)
        {
            // The payload is read as "key=value", so "candy=3" splits into two parts and passes 3
            // to GetCandyPiece.
            var payload = info.payload.Split('=');
            UserData.Instance.GetCandyPiece(int.Parse(payload[1]));
            Destroy(gameObject);
        }
        // Runs whether or not the accept succeeded, so a failed call hides the overlay and leaves
        // the row in place.
        main.loadingPanel.anchoredPosition = Vector2.up * 10000;
    }

    public async void IgnoreGift()
    {
        main.loadingPanel.anchoredPosition = Vector2.zero;
        var result = await Social.IgnoreGift(info.requestId);
        if (result)
        {
            Destroy(gameObject);
        }
        main.loadingPanel.anchoredPosition = Vector2.up * 10000;
    }
}
