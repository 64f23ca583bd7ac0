/*
 * Opens all gates only while every switch is ON and closes them when any switch is OFF.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SwitchAndGateView : MonoBehaviour
{
    [SerializeField] private List<SwitchView> switches;
    [SerializeField] private List<GateView> gates;

    private Status status;

    public enum Status
    {
        OFF,
        ON
    }

    void Awake()
    {
        Setup();
    }

    void Setup()
    {
        switches.ForEach(sw => sw.OnStatusChanged += SwichStatusChanged);
    }

    void SwichStatusChanged(SwitchView.Status s)
    {
        // Ignores s and re-reads every switch; an empty list yields ON.
        Status stat = switches.Any(sw => sw.status == SwitchView.Status.OFF) ? Status.OFF : Status.ON;

        // Gates are commanded only when the combined state flips; it starts OFF.
        if (status != stat)
        {
            status = stat;
            gates.ForEach(g => g.SetGate(status == Status.ON));
        }
    }
}
