/*
 * Fills a bonus item with water droplets. Each collider tagged "Water" that enters adds
 * progressPerTake to a counter that runs up to 100, hides the droplet and moves a mask transform
 * between its min and max pose. At 100 the stage is told a bonus item was taken, a sound plays and
 * the item deactivates. The particle was detached in Awake, so it is not switched off along with
 * the item.
 */
using UnityEngine;

public class BonusItemView : MonoBehaviour
{
    [SerializeField]
    private int progressPerTake = 1;

    private int progressValue;

    [SerializeField] private Transform _trfSprMask;

    [SerializeField]
    private ParticleSystem particleTakeBonus;
    [Header("Settings")]
    [SerializeField]
    Vector3 minPosMask;

    [SerializeField]
    Vector3 minScaleMask;

    [Space(10)]
    [SerializeField]
    Vector3 maxPosMask;
    [SerializeField]
    Vector3 maxScaleMask;

    [Header("Debugs")]
    [SerializeField]
    private int currentProgress;

    private void Awake()
    {
        SetParticle();
    }

    private void SetParticle()
    {
        particleTakeBonus.gameObject.SetActive(false);
        particleTakeBonus.transform.SetParent(null);
        particleTakeBonus.transform.position = transform.position;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Water")
        {
            TakeWater(collision.gameObject);
        }
    }

    private void UpdateProgress(int value)
    {
        // Maps the counter to a 0..1 blend. For example, 50 gives 0.5, which is halfway between
        // the min and max mask pose.
        var progress = value / 100f;
        _trfSprMask.localPosition = Vector3.Lerp(minPosMask, maxPosMask, progress);
        _trfSprMask.localScale = Vector3.Lerp(minScaleMask, maxScaleMask, progress);

        // This is true only when value is exactly 100. A value of 102 gives 1.02, and Lerp clamps
        // the pose to max, but the particle is not switched on.
        if (progress == 1)
        {
            particleTakeBonus.gameObject.SetActive(true);
        }
    }

    private void TakeWater(GameObject waterObj)
    {
        // Once the counter reaches 100, further droplets are left untouched and stay active.
        if (progressValue < 100)
        {
            progressValue += progressPerTake;
            currentProgress = progressValue;
            waterObj.SetActive(false);
            UpdateProgress(progressValue);
            if (progressValue >= 100)
            {
                GameManager.Instance.stage.TakeBonusItem();
                AudioManager.Instance.PlaySFX(SFXType.GETCANDY);
                gameObject.SetActive(false);
            }
        }
    }
}
