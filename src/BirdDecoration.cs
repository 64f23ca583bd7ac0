/*
 * Flies a bird from a start point to a target point again and again, with a random pause before
 * each flight. The loop is an async loop driven by Task delays rather than by frames. It starts on
 * enable and stops when disabled, checking the working flag and its loop number on every pass.
 */
using System.Threading.Tasks;
using UnityEngine;

public class BirdDecoration : MonoBehaviour
{
    [SerializeField] private Transform posStart;
    [SerializeField] private Transform posTarget;

    [SerializeField] private Transform birdTrf;

    [Header("Settings")] 
    [SerializeField] private float secFly;
    [SerializeField] private float minDelay;
    [SerializeField] private float maxDelay;

    private bool working;
    private int loop;

    private void OnEnable()
    {
        StartLoop();
    }

    private void OnDisable()
    {
        working = false;
    }

    private async void StartLoop()
    {
        working = true;
        // Each start takes a new loop number, so an older loop that is still awaiting sees the
        // mismatch and exits, and re-enabling never leaves two loops moving the bird.
        var current = ++loop;

        float step = 0;
        birdTrf.position = posTarget.position;
        while (working && current == loop)
        {
            // The pause is in seconds, turned into milliseconds: a range of 1.5 to 3 gives a wait
            // of 1500 to 3000 ms.
            await Task.Delay((int)(Random.Range(minDelay, maxDelay) * 1000));
            
            while (working && current == loop && step < 1)
            {
                // Step goes from 0 to 1 over about secFly seconds of deltaTime; with secFly 2 and
                // deltaTime 0.02 it grows by 0.01 per pass.
                step += Time.deltaTime / secFly;
                birdTrf.position = Vector3.Lerp(posStart.position, posTarget.position, step);
                await Task.Delay(10);
            }

            step = 0;
            // The awaited loop can resume after the bird's transform is destroyed, so the
            // reference is checked before the final snap.
            if(birdTrf != null)
                birdTrf.position = posTarget.position;
        }
    }
}
