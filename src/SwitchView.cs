/*
 * Turns a switch ON while a collider whose tag is in affectTags stays in its trigger. It holds ON
 * for timeOn seconds after the last contact. The animator and OnStatusChanged are updated only
 * when the status changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SwitchView : MonoBehaviour
{
    [SerializeField] List<string> affectTags;
    [SerializeField] Animator anim;
    [SerializeField] float timeOn = 0.5f;

    public Status status = Status.OFF;

    public enum Status
    {
        OFF,
        ON
    }

    private float currentTime;

    public Action<Status> OnStatusChanged;

    void OnTriggerStay2D(Collider2D collision)
    {
        if (affectTags.Contains(collision.tag))
        {
            // Each physics step with contact restarts the hold timer.
            currentTime = timeOn;
        }
    }

    void FixedUpdate()
    {
        // Status is set before the countdown, so with timeOn 0.5 and 0.02 steps it stays ON about
        // 25 steps after contact ends.
        UpdateStatus(currentTime > 0 ? Status.ON : Status.OFF);

        if (currentTime > 0)
        {
            currentTime -= Time.deltaTime;
        }
    }

    void UpdateStatus(Status status)
    {
        if(this.status != status)
        {
            this.status = status;
            anim.SetBool("isOn", this.status == Status.ON);
            OnStatusChanged?.Invoke(this.status);
        }
    }
}
