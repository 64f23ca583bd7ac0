/*
 * Shows a skill's remaining amount and a background sprite chosen from it. UpdateAmount maps a
 * positive amount to READY, zero to NOTREADY and a negative amount to LOCKED with blank text.
 * posTextUp is captured once at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillInfoUI : MonoBehaviour
{
    [SerializeField] private Image bgImg;
    [SerializeField] private Text amountText;

    [Header("Sprites")]
    [SerializeField] private Sprite readyBgSpr;
    [SerializeField] private Sprite notReadyBgSpr;
    [SerializeField] private Sprite lockedBgSpr;

    public Vector3 posTextUp { get; private set; }

    void Start()
    {
        SetPosTextUp();
    }

    private void SetPosTextUp()
    {
        var posPlus = Vector3.right * 140;
        // Computed once from the text's world position, so later moves of the text aren't
        // reflected.
        posTextUp = amountText.transform.position + posPlus;
    }

    public void SetStatus(Status status)
    {
        UpdateBackgroundImage(status);
    }

    private void UpdateBackgroundImage(Status status)
    {
        switch (status)
        {
            // None of the three defined values reaches this branch; it leaves the sprite
            // unchanged.
            default:
                return;
            case Status.READY:
                bgImg.sprite = readyBgSpr;
                return;
            case Status.NOTREADY:
                bgImg.sprite = notReadyBgSpr;
                return;
            case Status.LOCKED:
                bgImg.sprite = lockedBgSpr;
                return;
        }
    }

    public enum Status { READY, NOTREADY, LOCKED }

    public void UpdateAmount(int amount)
    {
        // For example, -1 shows no number and the LOCKED background, 0 shows "0" with NOTREADY,
        // and 3 shows "3" with READY.
        amountText.text = (amount >= 0) ? amount.ToString() : "";
        SetStatus(GetStatusByAmount(amount));
    }

    private Status GetStatusByAmount(int amount)
    {
        if (amount > 0) return Status.READY;
        else if (amount == 0) return Status.NOTREADY;
        return Status.LOCKED;
    }
}
