using UnityEngine;

namespace NorriLix
{
    // Class for handling app platform information
    public class Platform
    {
        // Boolean for knowing if device is using mobile version of the app
        public static bool isMobile()
        {
            // The four checks never overlap. On Linux players and editors all of them return
            // false.
            return (Application.platform == RuntimePlatform.Android) || (Application.platform == RuntimePlatform.IPhonePlayer);
        }

        // Boolean for knowing if device is using web
        public static bool isWeb()
        {
            return Application.platform == RuntimePlatform.WebGLPlayer;
        }

        // Boolean for knowing if device is using desktop
        public static bool isDesktop()
        {
            // Only the Windows and macOS standalone players count as desktop.
            return (Application.platform == RuntimePlatform.WindowsPlayer) || (Application.platform == RuntimePlatform.OSXPlayer);
        }

        // Boolean for knowing if device is using a dev version
        public static bool isEditor()
        {
            return (Application.platform == RuntimePlatform.OSXEditor) || (Application.platform == RuntimePlatform.WindowsEditor);
        }
    }
}
