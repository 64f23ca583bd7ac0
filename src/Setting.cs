/*
 * Settings menu that mirrors and toggles audio mute through AudioManager, logs out to the title
 * screen, and triggers an automatic stage win.
 */
using Facebook.Unity;
using NorriLix;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Social = NorriLix.Social;

public class Setting : MonoBehaviour
{
    [SerializeField] private Toggle audioToggle;
    private void Start()
    {
        // The toggle starts on only when the listener volume is exactly 1.
        audioToggle.isOn = AudioListener.volume == 1;
    }

    public void ToggleSound(bool isOn)
    {
        if (isOn) AudioManager.Instance.Unmute(); else AudioManager.Instance.Mute();
    }

    public async void Logout()
    {
        // Guest ("Private") sessions skip the social logout; the local profile is reset and
        // UserData destroyed after the Title load is requested.
        if (Social.Info.network != "Private")
        {
            Social.Logout();
        }
        Local.ResetProfileToResource();
        await SceneTransition.Instance.TransitionAsync(SceneTransition.Mode.FADE_IN);
        SceneManager.LoadScene("Title");
        Destroy(UserData.Instance.gameObject);
    }

    public void AutoWin()
    {
        // Does nothing when there is no GameManager instance.
        GameManager.Instance?.stage.AutoWin();
    }
}
