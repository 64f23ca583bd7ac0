/*
 * Condenses gas back into water. Each collider tagged "Gas" that enters is queued. Outside
 * BEFORE_RAIN, Update takes the oldest one every secPerCondensation seconds, hides it and asks the
 * cloud generator to spawn water at the cooler's position.
 */
using System.Collections.Generic;
using UnityEngine;

public class Cooler : MonoBehaviour
{
    [SerializeField]
    private List<Collider2D> gasCondensationList = new List<Collider2D>();

    [Header("Settings")]
    [SerializeField]
    private float secPerCondensation = 1f;

    private float secDelayCondensation;

    private void OnTriggerEnter2D(Collider2D collision)
    {

        // The Contains check stops a gas that re-enters before being processed from being queued
        // twice.
        if (IsGasReadyForCondensation(collision)
            && !gasCondensationList.Contains(collision)
           )
        {
            gasCondensationList.Add(collision);
        }
    }

    private static bool IsGasReadyForCondensation(Collider2D collision)
    {
        return collision.transform.tag == "Gas";
    }

    private void Update()
    {
        if(secDelayCondensation > 0)
        {
            secDelayCondensation -= Time.deltaTime;
        }

        if (gasCondensationList.Count > 0 && GameManager.Instance.status != GameManager.Status.BEFORE_RAIN && secDelayCondensation <= 0)
        {
            secDelayCondensation = secPerCondensation;
            var gasCondensation = gasCondensationList[0];
            gasCondensationList.Remove(gasCondensation);
            Consensation(gasCondensation);
        }
    }

    private void Consensation(Collider2D collision)
    {
        collision.gameObject.SetActive(false);
        // Z is forced to 0, so spawned water lies in the 2D plane whatever the cooler's depth.
        var pos = new Vector3(transform.position.x, transform.position.y, 0);
        GameManager.Instance.cloudGenerator.InstantiateWater(pos, true);
        
    }
}
