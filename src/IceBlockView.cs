/*
 * Melts an ice block through three shape stages as water is drawn from it. Each Melting call
 * lowers RemainingWater unless the block is renewable, and the remaining share picks the stage:
 * 70% or less moves to the second model, 30% or less to the third, and 0 deactivates the parent
 * object. On each stage change the block copies that model's polygon points, position and scale
 * onto itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class IceBlockView : MonoBehaviour
{
    [SerializeField]
    GameObject waterPrefab;

    [Header("Settings")]
    [SerializeField]
    private int countWater = 10;

    public int RemainingWater { get; private set; }

    [SerializeField]
    private bool renewable;

    [SerializeField]
    List<PolygonCollider2D> waterModels;

    private PolygonCollider2D waterModelActive;

    private PolygonCollider2D polygonCollider2D;

    private void Awake()
    {
        RemainingWater = countWater;
        // stepIceBlock starts at 1, so this selects waterModels[0]. The list needs at least three
        // entries for every stage to be reached.
        waterModelActive = waterModels[stepIceBlock - 1];
        polygonCollider2D = GetComponent<PolygonCollider2D>();

        UpdatePolygonCollider(waterModels[0]);
    }

    public void Melting()
    {
        // A renewable block never loses water, so it stays at its current stage.
        if (!renewable)
        {
            RemainingWater--;
        }
        UpdateModelIceBlock(RemainingWater);
    }

    private int stepIceBlock = 1;
    private void UpdateModelIceBlock(int remainingWater)
    {
        // For example, countWater 10 with RemainingWater 7 gives 70, which moves stage 1 to stage
        // 2.
        var perCent = (remainingWater / (float)countWater) * 100;

        // At most one stage advances per call. A single drop from 80% straight to 20% reaches
        // stage 2 now and stage 3 only on the next call.
        switch (stepIceBlock)
        {
            case 1:
                if (perCent <= 70)
                {
                    NextStepWaterModel();
                }
                break;
            case 2:
                if (perCent <= 30)
                {
                    NextStepWaterModel();
                }
                break;
            case 3:
                if (perCent <= 0)
                {
                    DestroyThisIceBlock();
                }
                break;
        }
    }

    private void NextStepWaterModel()
    {
        stepIceBlock += 1;
        // The old model is hidden before the index advances, so exactly one model stays visible.
        waterModelActive.gameObject.SetActive(false);
        waterModelActive = waterModels[stepIceBlock - 1];
        waterModelActive.gameObject.SetActive(true);

        UpdatePolygonCollider(waterModelActive);
    }

    private void UpdatePolygonCollider(PolygonCollider2D waterPoly)
    {
        polygonCollider2D.points = waterPoly.points;
        transform.position = waterPoly.transform.position;
        transform.localScale = waterPoly.transform.localScale;
    }

    private void DestroyThisIceBlock()
    {
        // The parent is deactivated, not this object, so the whole ice block assembly disappears.
        transform.parent.gameObject.SetActive(false);
    }
}
