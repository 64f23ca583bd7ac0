/*
 * Boot step that caps the frame rate at 60, registers the Firebase push and analytics backends,
 * clears scheduled local notifications, starts FirebaseCloudExtension and then loads the Title
 * scene.
 */
using NorriLix;
using UnityEngine;
using UnityEngine.SceneManagement;

public class InitManager : MonoBehaviour
{
    private void Start()
    {
        Application.targetFrameRate = 60;
        Push.Init(new FirebasePush());
        Analytic.Init(new FirebaseAnalytic());
        Push.CancelAllLocalNotifications();
        FirebaseCloudExtension.Init();
        SceneManager.LoadScene("Title");
    }
}
