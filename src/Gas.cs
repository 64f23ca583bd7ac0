/*
 * Makes a gas body float by pushing it upward each frame while its vertical speed is below 50.
 * Bodies spawned before rain start kinematic and turn dynamic once status becomes AFTER_RAIN.
 */
using UnityEngine;

public class Gas : MonoBehaviour
{
    private Rigidbody2D rigidbody2D;
    private readonly float floatAbility = 0.005f;
    private void Awake()
    {
        rigidbody2D = GetComponent<Rigidbody2D>();
    }

    private void Start()
    {
        if (GameManager.Instance.status == GameManager.Status.BEFORE_RAIN)
            rigidbody2D.bodyType = RigidbodyType2D.Kinematic;
    }

    void Update()
    {
        if (rigidbody2D.velocity.y < 50)
        {
            rigidbody2D.AddForce(new Vector2(0, floatAbility));
        }
        if (rigidbody2D.bodyType == RigidbodyType2D.Kinematic && GameManager.Instance.status == GameManager.Status.AFTER_RAIN)
        {
            rigidbody2D.bodyType = RigidbodyType2D.Dynamic;
        }
    }
}
