/*
 * Captures water droplets that touch this object and relaunches them one at a time from
 * _posAddForce. A trigger hit hides the droplet and, after a one-second async wait, queues its
 * rigidbody. Update pops the oldest entry at most once every secPerShootWater seconds, and never
 * while the game status is BEFORE_RAIN. It re-enables the droplet at the launch point and hands it
 * to ChangeDirectionWater for the push.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

[RequireComponent(typeof(ChangeDirectionWater))]
public class ChangeDirectionWaterView : MonoBehaviour
{
    ChangeDirectionWater _main;

    [SerializeField] private Transform _posAddForce;

    private float secPerShootWater = .025f;

    private float secDelayWater;

    private List<WaterForChangeDirection> waterQueues = new List<WaterForChangeDirection>();

    public class WaterForChangeDirection
    {
        public Rigidbody2D rgbd2d;
        public float velocity;
    }

    private void Awake()
    {
        _main = GetComponent<ChangeDirectionWater>();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.transform.tag == "Water")
        {
            ChangeDirection(collision);
        }
    }

    private async void ChangeDirection(Collider2D water)
    {
        var waterRgBd2D = water.GetComponent<Rigidbody2D>();
        var oldVelocity = waterRgBd2D.velocity.magnitude;
        water.gameObject.SetActive(false);

        await Task.Delay(1000);
        // Unity's overloaded == reports a destroyed collider as null, so a droplet destroyed
        // during the wait is not queued.
        if (water == null)
        {
            return;
        }

        waterQueues.Add(new WaterForChangeDirection
        {
            rgbd2d = waterRgBd2D,
            velocity = oldVelocity,
        });
    }

    private void Update()
    {
        if (secDelayWater > 0)
        {
            secDelayWater -= Time.deltaTime;
        }

        // The countdown keeps running during BEFORE_RAIN, so the first shot fires as soon as that
        // status ends.
        if (waterQueues.Count > 0 && GameManager.Instance.status != GameManager.Status.BEFORE_RAIN && secDelayWater <= 0)
        {
            secDelayWater = secPerShootWater;
            var water = waterQueues[0];
            waterQueues.Remove(water);
            ShootWater(water);
        }
    }

    private void ShootWater(WaterForChangeDirection water)
    {
        water.rgbd2d.gameObject.SetActive(true);
        water.rgbd2d.transform.position = _posAddForce.position;
        _main.ChangeDirection(water.rgbd2d, _posAddForce, 0);
    }
}
