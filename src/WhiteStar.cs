using UnityEngine;

public class WhiteStar : StateMachineBehaviour
{

    void Start()
    {

    }

    void Update()
    {

    }

    // The name of the parameter to store the randomly generated state in.
    public string m_parameterName = "random";
    // The State ID for the states to randomly select from.
    public int[] m_stateIDArray =
        new int[] { 0, 1, 2, 3 };

    /// <summary>
    /// Picks a value from 0 to 3 on each entry. The integer Random.Range excludes its upper bound
    /// of 4.
    /// </summary>
    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
        animator.SetInteger("random", Random.Range(0, 4));
    }
}
