/*
 * Deactivates any object tagged "Water" that enters its trigger.
 */
using UnityEngine;

public class Hole : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.gameObject.tag == "Water")
        {
            collision.gameObject.SetActive(false);
        }
    }
}
