/*
 * Deactivates any object tagged Water or Gas that collides with this object, so particles are
 * switched off rather than destroyed.
 */
using UnityEngine;

public class WaterDestroyer : MonoBehaviour
{
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.transform.tag == "Water" || collision.transform.tag == "Gas")
        {
            collision.gameObject.SetActive(false);
        }
    }
}
