/*
 * Moves a gate and resizes its 2D box collider between closed and open poses over sec seconds. A
 * shared step from 0 to 1 drives both through Lerp. Each SetGate call clears working and waits
 * before starting its own loop, giving a running loop time to see the cleared flag and stop. The
 * new loop resumes from the current step, so a reversal mid-motion continues from the gate's
 * present pose.
 */
using System.Threading.Tasks;
using UnityEngine;

public class GateView : MonoBehaviour
{
    [SerializeField] private Transform gate;
    [SerializeField] private float sec;
    [SerializeField] private Vector3 posOpen;
    [SerializeField] private Vector3 posClose;

    [Header("Collider")]
    [SerializeField] BoxCollider2D boxCollider2D;

    [SerializeField] Vector2 offsetCloseCol;
    [SerializeField] Vector2 sizeCloseCol;
    [SerializeField] Vector2 offsetOpenCol;
    [SerializeField] Vector2 sizeOpenCol;

    private bool working;
    private float step = 0;

    void OnDestroy()
    {
        // Clearing the flag makes a pending SetGate loop exit on its next check.
        working = false;
    }

    public async void SetGate(bool isOpen)
    {
        working = false;
        await Task.Delay(20);
        working = true;

        while (working)
        {
            // Clamps any overshoot left by the previous tick, e.g. 1.02 becomes 1 before closing
            // starts.
            step = Mathf.Clamp(step, 0, 1);
            if (isOpen)
            {
                // With sec 2 and a delta of 0.016, each tick adds 0.008.
                step += Time.deltaTime / sec;
            }
            else
            {
                step -= Time.deltaTime / sec;
            }

            gate.localPosition = Vector3.Lerp(posClose, posOpen, step);

            boxCollider2D.offset = Vector2.Lerp(offsetCloseCol, offsetOpenCol, step);
            boxCollider2D.size = Vector2.Lerp(sizeCloseCol, sizeOpenCol, step);
            // The loop ends once step reaches the target end.
            if ((isOpen && step >= 1) || (!isOpen && step <= 0))
            {
                working = false;
            }
            await Task.Delay(10);
        }
    }
}
