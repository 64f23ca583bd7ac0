/*
 * Lists pending gift requests for Facebook sessions and lets the player accept them all at once.
 * Start hides the notification markers and calls UpdateGift. UpdateGift fetches gifts, creates one
 * GiftProfileUI row per request under grid, and records each row in gifts. It then enables the
 * markers and the accept-all button only if at least one gift exists. AcceptGifts accepts every
 * request concurrently, destroys all rows and refetches, with loadingPanel shown in the meantime;
 * the rows also use loadingPanel through the public field.
 */
using System.Collections.Generic;
using System.Linq;
using NorriLix;
using UnityEngine;
using UnityEngine.UI;
using Social = NorriLix.Social;

public class GiftsPanel : MonoBehaviour
{
    public RectTransform loadingPanel;
    [Space(20)]
    [SerializeField] private RectTransform panel;
    [SerializeField] private RectTransform grid;
    [SerializeField] private GiftProfileUI prefab;
    [SerializeField] private Button acceptGiftBtn;
    [SerializeField] private List<GameObject> notifications;

    /// <summary>
    /// Holds the created rows so AcceptGifts can destroy them before the list is rebuilt.
    /// </summary>
    private readonly List<GiftProfileUI> gifts = new List<GiftProfileUI>();

    private void Start()
    {
        notifications.ForEach(n => n.SetActive(false));
        // Not awaited, so Start returns before the fetch finishes.
        UpdateGift();
    }

    private async System.Threading.Tasks.Task UpdateGift()
    {
        // Other networks get no gift list, and the markers and button are switched off.
        if (Social.Info.network == "Facebook")
        {
            await Social.GetGift();
            Social.Info.gifts.ForEach(data =>
            {
                var giftProfileUI = Instantiate(prefab, grid, false);
                giftProfileUI.SetupData(data, this);
                gifts.Add(giftProfileUI);
            });

            notifications.ForEach(n => n.SetActive(Social.Info.gifts.Count > 0));
            acceptGiftBtn.interactable = Social.Info.gifts.Count > 0;
        }
        else
        {
            notifications.ForEach(n => n.SetActive(false));
            acceptGiftBtn.interactable = false;
        }
    }

    public void Open()
    {
        panel.anchoredPosition = Vector2.zero;
    }

    public void Close()
    {
        panel.anchoredPosition = Vector2.up * 10000;
    }

    public async void AcceptGifts()
    {
        if (Social.Info.gifts.Count > 0)
        {
            if (!FirebaseCloudExtension.IsConnectingInternet)
            {
                // On Retry the popup calls AcceptGifts again, which repeats the gift-count check.
                NoInternetPopupUI.Instance.Open(AcceptGifts);
                return;
            }


            loadingPanel.anchoredPosition = Vector2.zero;
            // Select starts every accept call before WhenAll waits on them. Each success credits
            // its own payload amount, and a failed request credits nothing.
            await System.Threading.Tasks.Task.WhenAll(Social.Info.gifts.Select(async data =>
            {
                var result = await Social.AcceptGift(data.requestId);
                if (result)
                {
                    var payload = data.payload.Split('=');
                    UserData.Instance.GetCandyPiece(int.Parse(payload[1]));
                }
            }));
            // Every row is destroyed whatever the individual results were; UpdateGift then
            // rebuilds the rows from a fresh fetch.
            gifts.ForEach(gift =>
            {
                Destroy(gift.gameObject);
            });
            gifts.Clear();
            await UpdateGift();
            loadingPanel.anchoredPosition = Vector2.up * 10000;
        }
    }
}
