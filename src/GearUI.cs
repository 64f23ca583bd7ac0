/*
 * Builds the HUD row of gear icons for a stage and animates collected gears flying to them.
 * SetupGears creates one animator per gear under rootGear. Each UpdateCollectGear call claims the
 * next icon in order and converts the world start point to screen space. It then moves a pooled
 * ghost sprite there over secMoveToTarget seconds before triggering that icon's getgear animation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GearUI : MonoBehaviour
{
    [SerializeField] private Animator gearAnimPF;
    [SerializeField] private Transform rootGear;
    private List<Animator> gears = new List<Animator>();
    private int currentCollectGearActive = 0;

    [SerializeField]
    private float secMoveToTarget = 1;
    [SerializeField] private GameObject ghostGearPF;
    private List<GameObject> ghostGearList = new List<GameObject>();

    [SerializeField]
    private Text stageText;
    public void SetupGears(int count, string stageName)
    {
        stageText.text = stageName;
        // Icons are appended to gears, so calling this again adds more icons after the existing
        // ones.
        Enumerable.Range(0, count).ToList().ForEach(i =>
        {
            Animator gearAnim = Instantiate(gearAnimPF);
            gearAnim.transform.SetParent(rootGear, false);

            gears.Add(gearAnim);
        });
    }
    public void UpdateCollectGear(Vector3 posStart)
    {
        // The counter means the n-th call fills the n-th icon. Calls must not outnumber the count
        // given to SetupGears, or the index goes out of range.
        Animator gearAnim = gears[currentCollectGearActive];
        PlayAnimationGearMove(
            Camera.main.WorldToScreenPoint(posStart),
            gearAnim.transform.position,
            () =>
            {
                gearAnim.SetTrigger("getgear");
            });
        currentCollectGearActive++;
    }
    private async void PlayAnimationGearMove(Vector3 posStart, Vector3 posTarget, UnityAction callback)
    {
        var step = 0f;
        var ghost = RentGhost();
        while (step < 1)
        {
            // Each pass adds deltaTime/secMoveToTarget, for example 0.016 at 60 fps with a
            // 1-second move. Vector3.Lerp clamps, so any overshoot past 1 lands exactly on the
            // target.
            step += Time.deltaTime / secMoveToTarget;
            ghost.transform.position = Vector3.Lerp(posStart, posTarget, step);
            await Task.Delay(5);
        }
        ReturnGhost(ghost);
        callback();
    }

    private void ReturnGhost(GameObject ghost)
    {
        ghost.SetActive(false);
        // Returned ghosts go to the end of the pool and are rented from the front.
        ghostGearList.Add(ghost);
    }

    private GameObject RentGhost()
    {
        GameObject ghost;
        // A pooled ghost is reused when one is free. Otherwise a new one is created under this
        // transform.
        if (ghostGearList.Count > 0)
        {
            ghost = ghostGearList[0];
            ghost.SetActive(true);
            ghostGearList.RemoveAt(0);
        }
        else
        {
            ghost = Instantiate(ghostGearPF);
            ghost.SetActive(true);
            ghost.transform.SetParent(transform, false);
        }
        return ghost;
    }
}
