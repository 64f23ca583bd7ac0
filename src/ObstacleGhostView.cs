/*
 * Drives a rigidbody toward a target body each physics step. Its speed is proportional to distance
 * and capped at speed. SetupTarget must be called first, because it fetches the rigidbody that
 * FixedUpdate uses.
 */
using UnityEngine;

public class ObstacleGhostView : MonoBehaviour
{
    [SerializeField] private float speed = 20;
    [SerializeField] private float minDistance = 3.05f;
    private Rigidbody2D rigid;
    private Rigidbody2D target;

    public void SetupTarget(Rigidbody2D target)
    {
        rigid = GetComponent<Rigidbody2D>();
        this.target = target;
        // Snaps onto the target so following starts from zero distance.
        transform.position = target.transform.position;
    }

    void FixedUpdate()
    {
        if (target != null)
        {
            UpdateFollowing();
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
    }

    private void UpdateFollowing()
    {
        var direction = target.transform.position - transform.position; 
        var maxSpeed = GetSpeedDraging(direction.magnitude);
        rigid.velocity = direction.normalized * maxSpeed;
    }

    private float GetSpeedDraging(float magnitude)
    {
        // With speed 20, a distance of 0.5 gives 10, while a distance of 2 gives 40, capped to 20.
        // The slowdown happens only within one unit.
        var draggingSpeed = magnitude * speed;
        if (draggingSpeed < speed) return draggingSpeed;
        return speed;
    }
}
