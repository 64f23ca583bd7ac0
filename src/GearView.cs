/*
 * Shows a gear's fill state and feeds it water. Droplets tagged "Water" call Gear.TakeWater.
 * Gear's progress events then move and scale a mask between its min and max poses, and the
 * particle switches on when progress is exactly 100.
 */
using UnityEngine;

[RequireComponent(typeof(Gear))]
public class GearView : MonoBehaviour
{
    private Gear _main;

    [SerializeField] private Transform _trfSprMask;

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

    [SerializeField]
    private ParticleSystem particleTakeGear;

    private void Awake()
    {
        _main = GetComponent<Gear>();
        _main.OnUpdateProgress += UpdateProgress;
        SetParticle();
    }

    private void SetParticle()
    {
        particleTakeGear.gameObject.SetActive(false);
        // Detached from the gear, so it stays active after Gear deactivates its object at 100.
        particleTakeGear.transform.SetParent(null);
        particleTakeGear.transform.position = transform.position;
    }

    private void UpdateProgress(int value)
    {
        // For example, a value of 25 gives 0.25, a quarter of the way from the min to the max mask
        // pose.
        var progress = value / 100f;
        _trfSprMask.localPosition = Vector3.Lerp(minPosMask, maxPosMask, progress);
        _trfSprMask.localScale = Vector3.Lerp(minScaleMask, maxScaleMask, progress);

        if (progress == 1)
        {
            particleTakeGear.gameObject.SetActive(true);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Water")
        {
            _main.TakeWater();
            // The droplet that completes the gear, and any droplet that hits afterwards, is left
            // active because progress is already at 100.
            if (_main.progressValue < 100)
            {
                collision.gameObject.SetActive(false);
            }
        }
    }
}
