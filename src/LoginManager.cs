/*
 * Drives the title-screen login, either through Facebook with a cloud profile or as a guest with a
 * local profile, then routes the player to the first story or to the map that matches their
 * progress. When an earlier Facebook session exists and the device is online, Start hides the
 * buttons and logs in automatically. With a session but no connection, it logs out of Facebook
 * instead. Both login paths initialize Social before Local, show loadingRectTrf while working, and
 * end in GoToMenuScene.
 */
using System;
using System.Threading.Tasks;
using NorriLix;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Social = NorriLix.Social;

public class LoginManager : MonoBehaviour
{
    [SerializeField] private RectTransform loadingRectTrf;

    [Space(20)]
    [SerializeField] private Button facebook;
    [SerializeField] private Button guest;
    [SerializeField] private GameObject settingGroup;

    private void Start()
    {
        AudioManager.Instance.ChangeBGM(BGMType.TITLE);
        // The buttons and settings are hidden so the player cannot start a second login while the
        // automatic one runs.
        if (FirebaseCloudExtension.IsConnectingInternet && Facebook.Unity.FB.IsLoggedIn)
        {
            facebook.gameObject.SetActive(false);
            guest.gameObject.SetActive(false);
            settingGroup.SetActive(false);
            LoginByFacebook();
        }
        else
        {
            if (Facebook.Unity.FB.IsLoggedIn)
            {
                Facebook.Unity.FB.LogOut();
            }
        }
    }

    public async void LoginByFacebook()
    {
        if (!FirebaseCloudExtension.IsConnectingInternet)
        {
            // Retry from the popup calls LoginByFacebook again.
            NoInternetPopupUI.Instance.Open(LoginByFacebook);
            return;
        }
        loadingRectTrf.anchoredPosition = Vector2.zero;
        Social.Init(new FacebookSocial());
        Local.Init();
        Cloud.Init(new FirebaseCloud());
        await Task.Delay(2000);

        var loggedIn = await Social.Login(username: null);

        if (loggedIn)
        {
            // The token is submitted and the cloud profile loaded only after a successful login;
            // on any failure the loading panel is moved away so the buttons can be used again.
            await FirebaseCloudExtension.SubmitToken();
            var loadProfileSucceeded = await Cloud.LoadProfile();
            if (loadProfileSucceeded)
            {
                GoToMenuScene();
            }
            else
            {
                Debug.Log("Load profile false");
                loadingRectTrf.anchoredPosition = Vector2.up * 10000;
            }
        }
        else
        {
            Debug.Log("Login false");
            loadingRectTrf.anchoredPosition = Vector2.up * 10000;
        }
    }

    public async void LoginByGuest()
    {
        loadingRectTrf.anchoredPosition = Vector2.zero;
        // The guest path has no connectivity check and no Cloud initialization; its profile comes
        // from Local.
        Social.Init(new PrivateSocial());
        Local.Init();
        await Task.Delay(2000);
        var loggedIn = await Social.Login(username: null);
        if (loggedIn)
        {
            Local.LoadProfile();
            await Task.Delay(500);
            GoToMenuScene();
        }
    }

    public void GoToMenuScene()
    {
        var now = DateTime.Now;
        // Targets 09:00 on the next day. At 14:30 that gives 18.5 hours, or 66600 seconds; at
        // 07:00 it is still the next day's 09:00, 26 hours away.
        var next9 = new DateTime(now.Year, now.Month, now.Day, 9, 0, 0, now.Kind).AddDays(1);
        var diff = next9 - now;
        Push.ScheduleLocalNotification("daily", Application.productName, "อย่าลืมเข้ามารับรางวัลรายวันกันนะจ๊ะ", (int)diff.TotalSeconds);

        UserData.Instance.GetData();
        // A player who has not yet seen Story1 is sent there before any map.
        if (!UserData.Instance.playerProfile.storyScenes.Contains("Story1"))
        {
            SceneManager.LoadScene("Story1");
        }
        else
        {
            SceneManager.LoadScene(GetSceneFromNextStage(UserData.Instance.nextStage));
        }
    }
    /// <summary>
    /// Stages up to 10 map to Map1, 11–20 to Map2 and anything higher to Map3; zero or negative
    /// values also give Map1.
    /// </summary>
    private string GetSceneFromNextStage(int nextStage)
    {
        if (nextStage <= 10)
        {
            return "Map1";
        }
        else if (nextStage <= 20)
        {
            return "Map2";
        }
        else
        {
            return "Map3";
        }
    }
}
