/*
 * Builds one friend row per social friend and lets the player send a one-piece candy gift to each
 * friend. FriendsPanel creates the rows in Start and passes itself in, so each row can show the
 * panel's shared loading overlay while a gift request is pending. The panel also shows a send-gift
 * tutorial overlay until the profile marks it as seen.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using NorriLix;
using Social = NorriLix.Social;

public class FriendProfileUI : MonoBehaviour
{
    [SerializeField] private Texture2D defaultImg;
    [Space(20)] [SerializeField] private Text name;
    [SerializeField] private RawImage img;
    [SerializeField] private Button sendGift;

    private FriendsPanel main;
    private UserInfo info;

    public void SetupData(UserInfo info, FriendsPanel main)
    {
        this.main = main;
        this.info = info;
        name.text = info.firstName + " " + info.lastName;
        sendGift.interactable = true;
        // Pictures are only loaded for Facebook; every other network keeps the default image.
        if (Social.Info.network != "Facebook")
        {
            img.texture = defaultImg;
            return;
        }

        img.texture = defaultImg;
        WaitingToLoadPicture();
    }

    /// <summary>
    /// Polls every 500 ms until the friend's picture texture has a nonzero width, then swaps it in
    /// for the default.
    /// </summary>
    private async void WaitingToLoadPicture()
    {
        while (info != null && info.picture.width == 0)
            await Task.Delay(500);

        if (info != null) img.texture = info.picture;
    }

    public async void SendGift()
    {
        if(!FirebaseCloudExtension.IsConnectingInternet)
        {
            // Offline, opens the no-internet popup with this method as the retry action and sends
            // nothing.
            NoInternetPopupUI.Instance.Open(SendGift);
            return;
        }

        main.loadingPanel.anchoredPosition = Vector2.zero;
        var response = await Social.SendGift(info.socialId, "pieceCandy=1");
        // The button is disabled after any response, whether or not the gift went through.
        sendGift.interactable = false;
        if (response.succeeded)
        {
            await FirebaseCloudExtension.PushSendGiftNotification(info.socialId);
            PopupUI.Instance.Open("ส่งของขวัญสำเร็จ", 3f);
        }
        else if (int.TryParse(response.payload.ToString(), out int timeToWait))
        {
            PopupUI.Instance.OpenGiftDelay(timeToWait);
        }

        // The loading overlay is hidden on every path that reached the request.
        main.loadingPanel.anchoredPosition = Vector2.up * 10000;
        
    }
}

public class FriendsPanel : MonoBehaviour
{
    public RectTransform loadingPanel;

    [Space(20)] [SerializeField] private RectTransform panel;
    [SerializeField] private RectTransform grid;
    [SerializeField] private FriendProfileUI friendPrefab;
    [SerializeField] private Button btnOpenPanel;
    [SerializeField] private RectTransform tutorialSendGiftRTrf;

    private void Start()
    {
        // The open button only works on Facebook, which is also the only network that loads
        // pictures.
        btnOpenPanel.interactable = Social.Info.network == "Facebook";
        Social.Info.friends.ForEach(data =>
        {
            var f = Instantiate(friendPrefab, grid, false);
            f.SetupData(data, this);
        });
    }
    
    public void Open()
    {
        panel.anchoredPosition = Vector2.zero;
        if(!UserData.Instance.playerProfile.guideSendGift)
            ActiveTutorialSendGift(true);
    }
    
    public void Close()
    {
        panel.anchoredPosition = Vector2.up * 10000;
    }

    public void SkipTutorial()
    {
        // The tutorial is stamped in the user data before it is hidden, so Open will not show it
        // again.
        UserData.Instance.StampTutorialSendGift();
        ActiveTutorialSendGift(false);
    }

    private void ActiveTutorialSendGift(bool isActive)
    {
        tutorialSendGiftRTrf.anchoredPosition = isActive ? Vector2.zero : Vector2.up * 10000;
    }
}
