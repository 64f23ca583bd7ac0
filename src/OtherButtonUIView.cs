/*
 * Opens and closes a masked button menu when a toggle changes by animating the mask's size between
 * two set sizes. Update runs the tween whenever step is below 1, so resetting step is the only way
 * a tween starts.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class OtherButtonUIView : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] private float secAnimation = 0.5f;
    /// <summary>
    /// Starts above 1 so that no animation runs until the toggle is first used.
    /// </summary>
    private float step = 2;
    
    [SerializeField] private RectTransform rectTransformMask;
    [SerializeField] private Toggle toggle;
    [SerializeField] private Vector2OpenAndClose sizeDeltaPos;

    [Serializable]
    public class Vector2OpenAndClose
    {
        public Vector2 openPos;
        public Vector2 closePos;
    }

    public void OnToggle(bool isOn)
    {
        step = 0;
    }

    public void CloseToggle()
    {
        toggle.isOn = false;
        // Calling OnToggle directly restarts the tween even when the toggle's value did not
        // change.
        OnToggle(false);
    }

    public void SetEnableSettingButton(bool isEnable)
    {
        toggle.interactable = isEnable;
    }
    public void MoveToSelectStage()
    {
        GameManager.Instance.BackToSelectStage();
    }

    private void Update()
    {
        // Example with secAnimation 0.5 and deltaTime 0.1: step grows by 0.2 per frame, so the
        // tween takes five frames, and Lerp clamps any overshoot past 1.
        if (step < 1)
        {
            step += Time.deltaTime / secAnimation;
            // The direction is read from the toggle on every frame, so flipping it mid-tween
            // changes the end point the tween heads for.
            if (toggle.isOn)
                rectTransformMask.sizeDelta = Vector2.Lerp(sizeDeltaPos.closePos, sizeDeltaPos.openPos, step);
            else
                rectTransformMask.sizeDelta = Vector2.Lerp(sizeDeltaPos.openPos, sizeDeltaPos.closePos, step);
        }
    }
}
