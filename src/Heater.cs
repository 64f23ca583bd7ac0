/*
 * Trigger callbacks keep a queue of water colliders that may evaporate and a reference to one ice
 * block. Each frame, Update runs two independent countdowns. The first melts the tracked block one
 * step and spawns water. The second removes the oldest queued water, deactivates it and spawns gas
 * at the heater. Each countdown acts at most once per its interval and only while the status
 * allows it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Melts one ice block and evaporates queued water on separate per-second timers, only while the
/// game status is not BEFORE_RAIN.
/// </summary>
public class Heater : MonoBehaviour
{
    [SerializeField] private List<Collider2D> waterEvaporateList = new List<Collider2D>();
    [SerializeField] private IceBlockView iceBlockView;

    [Header("Settings")]
    [SerializeField] private float secPerMeltingIceBlock = 1f;
    [SerializeField] private float secPerEvaporateWater = 1f;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // The Contains check keeps a collider from being queued twice if it re-enters.
        if (IsWaterReadyForEvaporate(collision) && !waterEvaporateList.Contains(collision))
        {
            waterEvaporateList.Add(collision);
        }

        if (IsIceBlock(collision))
        {
            // Only one block is tracked, so a newly entering block replaces the previous one.
            iceBlockView = collision.GetComponent<IceBlockView>();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (IsIceBlock(collision))
        {
            // Any ice block leaving clears the reference, even one that isn't the tracked block.
            iceBlockView = null;
        }

        if (IsWaterReadyForEvaporate(collision) && waterEvaporateList.Contains(collision))
        {
            waterEvaporateList.Remove(collision);
        }
    }

    private static bool IsWaterReadyForEvaporate(Collider2D collision)
    {
        // Both the tag and the Water component's AffectWithItems flag must hold.
        return collision.transform.tag == "Water" && collision.gameObject.GetComponent<Water>().AffectWithItems;
    }

    private bool IsIceBlock(Collider2D collision)
    {
        // Non-trigger colliders on the IceBlock layer are ignored.
        return collision.gameObject.layer == LayerMask.NameToLayer("IceBlock") && collision.isTrigger;
    }

    private void Evaporate(Collider2D collision)
    {
        collision.gameObject.SetActive(false);
        // The gas spawns at the heater's x and y with z forced to 0, not at the water's position.
        var originPos = new Vector3(transform.position.x, transform.position.y, 0);
        GameManager.Instance.cloudGenerator.InstantiateGas(originPos);
    }

    private void Update()
    {
        LoopCheckMeltingIceBlock();
        LoopCheckEvaporationWater();
    }

    private void LoopCheckEvaporationWater()
    {
        // The delay only counts down while positive and still counts during BEFORE_RAIN. When idle
        // it stays at or below 0, so the next queued water evaporates on the first eligible frame.
        if (secDelayEvaporateWater > 0f) secDelayEvaporateWater -= Time.deltaTime;
        if (waterEvaporateList.Count > 0 && GameManager.Instance.status != GameManager.Status.BEFORE_RAIN && secDelayEvaporateWater <= 0f)
        {
            // Resetting to the full interval limits output: with secPerEvaporateWater = 1, at most
            // one water per second.
            secDelayEvaporateWater = secPerEvaporateWater;

            var waterCol = waterEvaporateList[0];
            waterEvaporateList.Remove(waterCol);
            Evaporate(waterCol);
        }
    }

    /// <summary>
    /// Both delays start at 0, so the first action can happen on the first eligible frame.
    /// </summary>
    private float secDelayMeltingIceBlock;
    private float secDelayEvaporateWater;

    private void LoopCheckMeltingIceBlock()
    {
        if (secDelayMeltingIceBlock > 0f) secDelayMeltingIceBlock -= Time.deltaTime;
        if (iceBlockView != null && GameManager.Instance.status != GameManager.Status.BEFORE_RAIN && secDelayMeltingIceBlock <= 0f)
        {
            secDelayMeltingIceBlock = secPerMeltingIceBlock;
            iceBlockView.Melting();
            GameManager.Instance.cloudGenerator.InstantiateWater(transform.position, false);

            // Dropping the reference once the block has no water left stops further melting until
            // another block enters.
            if (iceBlockView.RemainingWater <= 0)
            {
                iceBlockView = null;
            }
        }
    }
}
