/*
 * Holds an Animator off, then turns it on after a random delay so that copies of the object do not
 * animate in step.
 */
using UnityEngine;

public class DelayActiveAnimation : MonoBehaviour
{
    private Animator animator;
    [SerializeField] private float minSec = 0;
    [SerializeField] private float maxSec = 1;

    private void Awake()
    {
        animator = GetComponent<Animator>();
        // Disabled in Awake so that nothing plays before Start schedules the activation.
        animator.enabled = false;
    }

    private void Start()
    {
        float sec = Random.Range(minSec, maxSec);
        // Invoke calls the method by its string name, so renaming ActiveAnimation breaks it
        // without any compiler error.
        Invoke("ActiveAnimation", sec);
    }

    private void ActiveAnimation()
    {
        animator.enabled = true;
    }
}
