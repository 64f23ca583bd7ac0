/*
 * Blinks targetObj while working is true: each Update counts sec down, and once it reaches zero it
 * flips the object's active state and reloads sec with the new state's duration.
 */
using UnityEngine;

public class ActiveObjectLoop : MonoBehaviour
{
    [Header("Settings")]
    public bool working = true;
    [SerializeField]
    private GameObject targetObj;
    [SerializeField]
    private float secActive;
    [SerializeField]
    private float secInactive;

    private float sec;

    public enum StateMachine
    {
        ACTIVE,
        INACTIVE
    }
    /// <summary>
    /// Starts as ACTIVE with sec at 0, so the first working Update hides targetObj at once.
    /// </summary>
    private StateMachine stateMachine;
        

    private void Update()
    {
        if (working)
        {
            switch (stateMachine)
            {
                case StateMachine.ACTIVE:
                    if (sec <= 0)
                    {
                        sec = secInactive;
                        targetObj.SetActive(false);
                        stateMachine = StateMachine.INACTIVE;
                    }
                    break;
                case StateMachine.INACTIVE:
                    if (sec <= 0)
                    {
                        sec = secActive;
                        targetObj.SetActive(true);
                        stateMachine = StateMachine.ACTIVE;
                    }
                    break;
            }

            // A duration loaded this frame already loses this frame's deltaTime, and any overshoot
            // below zero is dropped.
            if (sec > 0)
            {
                sec -= Time.deltaTime;
            }
        }
    }
}
