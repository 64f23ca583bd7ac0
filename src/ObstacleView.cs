/*
 * Creates a ghost from the prefab when it wakes and binds the ghost to this obstacle's rigidbody
 * so it follows the obstacle. The ghost is exposed through GhostRigidbody.
 */
using UnityEngine;

[RequireComponent(typeof(Obstacle))]
public class ObstacleView : BaseView<Obstacle>
{
    [SerializeField] private Rigidbody2D ghostRigidbodyPrefab;
    [SerializeField] private string specialWaterName = "";

    private float minVelocityMagnitude = 9f;
    private float minRelativeMagnitude = 25f;

    public Rigidbody2D GhostRigidbody { get; private set; }

    private Rigidbody2D rigid;

    protected override void Awake()
    {
        base.Awake();

        rigid = GetComponent<Rigidbody2D>();
        GhostRigidbody = Instantiate(ghostRigidbodyPrefab);
        GhostRigidbody.gameObject.GetComponent<ObstacleGhostView>().SetupTarget(rigid);
    }

    private void Start()
    {
        // Start runs after Awake, so this replaces the snap done in SetupTarget with a position
        // one unit forward on z.
        GhostRigidbody.transform.position = transform.position + Vector3.forward;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.transform.tag == "Water")
        {
        }
    }
}
