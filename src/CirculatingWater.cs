/*
 * Switches any object on the MetaBalls layer that enters this trigger into floating mode, through
 * its Water component.
 */
using UnityEngine;

public class CirculatingWater : MonoBehaviour
{ 
    private void OnCollisionEnter2D(Collision2D collision)
    {
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("MetaBalls"))
        {
            collision.GetComponent<Water>().SetFloatWater();
        }
    }
}
