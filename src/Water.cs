/*
 * Controls one water particle's layer, mass and collision settings. It spawns on a temporary layer
 * and later switches to the metaball layer, and only then does it count as affecting items.
 * SetFloatWater makes it a lighter floating particle until no metaball water overlaps it or a time
 * limit passes, and then restores it. SetRigidHit turns on switching to continuous collision
 * detection while it touches the ground.
 */
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

public class Water : MonoBehaviour
{
    [Header("Float Water Settings")] [SerializeField]
    private float massNormalWater;

    [SerializeField] private float massFloatWater;
    [SerializeField] private bool debug;
    [SerializeField] private float secSetLayerWater = 0.5f;
    /// <summary>
    /// The float state lasts at most this many seconds.
    /// </summary>
    private float limitSecFloat = 5;
    
    private bool rigidCheckHit;
    
    public Rigidbody2D rgbd2D { get; private set; }
    public bool AffectWithItems { get; private set; }

    private CircleCollider2D circleCollider2D;

    private void Awake()
    {
        rgbd2D = GetComponent<Rigidbody2D>();
        circleCollider2D = GetComponent<CircleCollider2D>();
    }

    private void Start()
    {
        // New particles spend secSetLayerWater seconds on a separate layer before joining the
        // metaball layer.
        gameObject.layer = LayerMask.NameToLayer("BeginWater");
        // Invoke goes by the method's string name.
        Invoke("SetLayerWater", secSetLayerWater);
    }

    public void SetAffectWithItems(bool value)
    {
        AffectWithItems = value;
    }

    public void SetLayerWater()
    {
        gameObject.layer = LayerMask.NameToLayer("MetaBalls");
        SetAffectWithItems(true);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Obstacle" && debug)
        {
            Debug.Log($"Velocity:{rgbd2D.velocity} " +
                      $"thisVelocityMag:" + rgbd2D.velocity.magnitude.ToString("F2") + " " +
                      $"relativeVel:{collision.relativeVelocity} " +
                      $"relativeMag:{collision.relativeVelocity.magnitude}");
        }

        // With rigid hits on, contact with Ground turns on continuous detection, and leaving
        // Ground turns it back to discrete.
        if (rigidCheckHit && collision.gameObject.layer == LayerMask.NameToLayer("Ground"))
        {
            rgbd2D.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
        }
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        if (rigidCheckHit && collision.gameObject.layer == LayerMask.NameToLayer("Ground"))
        {
            rgbd2D.collisionDetectionMode = CollisionDetectionMode2D.Discrete;
        }
    }

    public void SetFloatWater()
    {
        gameObject.layer = LayerMask.NameToLayer("FloatWater");
        rgbd2D.mass = massFloatWater;
        // While floating, the collider is taken off the effector and gets it back on reset.
        circleCollider2D.usedByEffector = false;
        StartCheckStopFloatWater();
    }

    async void StartCheckStopFloatWater()
    {
        float timeStartCheck = Time.time;
        bool needCheck = true;
        // Polls every 20 ms. While floating, this particle sits on the FloatWater layer, so its
        // own collider never counts as a MetaBalls hit.
        while (needCheck && limitSecFloat > Time.time - timeStartCheck)
        {
            // A particle deactivated while floating stops checking and is never reset.
            if (!gameObject.activeSelf)
            {
                needCheck = false;
                return;
            }

            Collider2D[] hitObjects =
                Physics2D.OverlapCircleAll(transform.position, circleCollider2D.radius);
            // The check stops as soon as no MetaBalls collider lies within the radius.
            needCheck = hitObjects.ToList()
                .Where(c => c.gameObject.layer == LayerMask.NameToLayer("MetaBalls")).ToList().Count > 0;
            await Task.Delay(20);
        }

        if (!gameObject.activeSelf)
        {
            return;
        }

        // Runs after the overlap clears or after five seconds, whichever comes first.
        ResetFloatWater();
    }

    private void ResetFloatWater()
    {
        gameObject.layer = LayerMask.NameToLayer("MetaBalls");
        rgbd2D.mass = massNormalWater;
        circleCollider2D.usedByEffector = true;
    }

    public void SetRigidHit(bool rigidWater)
    {
        rigidCheckHit = rigidWater;
    }
}
