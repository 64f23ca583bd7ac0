/*
 * Counts water absorbed by a gear toward 100 in steps of progressPerTake. Each new value is
 * reported through OnUpdateProgress. On reaching 100 the gear invokes callBackProgressSuccess with
 * its transform, plays the sounds and deactivates itself.
 */
using UnityEngine;
using UnityEngine.Events;

public class Gear : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField]
    private int progressPerTake;

    public int progressValue;

    public UnityAction<int> OnUpdateProgress;

    public class CallBackProgress : UnityEvent<Transform>
    {

    }
    [Space(10)]
    public UnityAction<Transform> callBackProgressSuccess;

    public void TakeWater()
    {
        // Calls made after completion do nothing.
        if (progressValue < 100)
        {
            progressValue += progressPerTake;
            OnUpdateProgress?.Invoke(progressValue);

            AudioManager.Instance.PlaySFX(SFXType.GEAR);
            if (progressValue >= 100)
            {
                callBackProgressSuccess?.Invoke(transform);
                AudioManager.Instance.PlaySFX(SFXType.GETGEAR);
                gameObject.SetActive(false);
            }
        }
    }
}
