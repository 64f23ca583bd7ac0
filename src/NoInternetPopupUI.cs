/*
 * Singleton popup for actions that find no network connection. Open stores a retry callback and
 * moves the popup on-screen. Retry hides it and invokes that callback. BackToTitleScreen ends the
 * session instead.
 */
using System;
using NorriLix;
using UnityEngine;
using UnityEngine.SceneManagement;
using Social = NorriLix.Social;

public class NoInternetPopupUI : MonoBehaviour
{
    private RectTransform rectTrf;
    private Action callback;

    public static NoInternetPopupUI Instance { get; private set; }

    private void Awake()
    {
        // The most recent Awake sets the instance.
        Instance = this;
        rectTrf = GetComponent<RectTransform>();
    }

    public void Open(Action callback)
    {
        this.callback = callback;
        rectTrf.anchoredPosition = Vector2.zero;
    }

    public void Retry()
    {
        rectTrf.anchoredPosition = Vector2.up * 10000;
        // Only one callback is stored, the one from the latest Open.
        callback.Invoke();
    }

    public async void BackToTitleScreen()
    {
        // Guest ("Private") sessions skip the social logout; the local profile is reset before the
        // fade, and the UserData object is destroyed after the Title load is requested.
        if (Social.Info.network != "Private")
        {
            Social.Logout();
        }
        Local.ResetProfileToResource();
        await SceneTransition.Instance.TransitionAsync(SceneTransition.Mode.FADE_IN);
        SceneManager.LoadScene("Title");
        Destroy(UserData.Instance.gameObject);
    }

    public void Close()
    {
        rectTrf.anchoredPosition = Vector2.up * 10000;
    }
}
