/*
 * Shows a version string built from the app version and the cloud build number, and shows or hides
 * the credits panel by moving it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditPanel : MonoBehaviour
{
    [SerializeField] private RectTransform panel;
    [SerializeField] private Text version;
    
    private void Start()
    {
        // Pads the build number to three digits, so "7" becomes "007"; int.Parse throws if the
        // string is not numeric.
        string buildNumber = $"{int.Parse(CloudBuildHelper.GetBuildNumber()):000}";
        version.text = "version " + Application.version + "." +  buildNumber;
    }

    public void Open()
    {
        panel.anchoredPosition = Vector2.zero;
    }

    public void Close()
    {
        // Hiding moves the panel far above the screen instead of deactivating it.
        panel.anchoredPosition = Vector2.up * 10000;
    }
}
