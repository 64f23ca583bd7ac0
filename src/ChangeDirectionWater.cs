/*
 * Applies a fixed push to a water rigidbody along the given transform's local right axis.
 * ChangeDirectionWaterView uses it to relaunch captured droplets.
 */
using UnityEngine;

public class ChangeDirectionWater : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem particle;

    [Header("Settings")]
    [SerializeField]
    private float thrust = 100f;

    [SerializeField]
    private int minMagnitude = 8;
    [SerializeField]
    private int maxMagnitude = 20;

    [SerializeField]
    private int magnitudeForParticle = 20;

    [SerializeField]
    private float secParticle = .5f;

    private float delayParticle;

    public void ChangeDirection(Rigidbody2D water, Transform posAddForce, float oldVelocity)
    {
        // The force is thrust times a unit vector, so it does not depend on the droplet's earlier
        // speed. The default of 100 always gives the same push.
        water.AddForce(posAddForce.right * thrust);
    }

    private void Update()
    {
    }
}
