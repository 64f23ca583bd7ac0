/*
 * Singleton message popup that can close itself on a timer. Both Open overloads and OpenGiftDelay
 * cancel any pending delayed Close, so a message opened later is not hidden by an earlier timer.
 * Close cancels the timer as well.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupUI : MonoBehaviour
{
    private static PopupUI instance;

    public static PopupUI Instance => instance;

    [SerializeField] private Text detail;

    /// <summary>
    /// "[x]" is the placeholder that OpenGiftDelay replaces with the formatted wait time.
    /// </summary>
    private string giftDetail = "คุณได้ส่งของไปแล้ว ลองใหม่อีกครั้งหลังจากผ่านไป [x]";

    private RectTransform rectTrf;

    private void Awake()
    {
        instance = this;
        rectTrf = GetComponent<RectTransform>();
    }

    public void Open(string detail)
    {
        rectTrf.anchoredPosition = Vector2.zero;
        this.detail.text = detail;
        if (IsInvoking("Close"))
        {
            CancelInvoke("Close");
        }
    }

    public void Open(string detail, float closeDelay)
    {
        Open(detail);
        // Open(detail) has already cancelled any older timer, so only this delay remains
        // scheduled.
        Invoke("Close", closeDelay);
    }

    public void OpenGiftDelay(int delay)
    {
        // delay is in seconds, and only the largest unit is shown: 5400 gives 1 hour, 150 gives 2
        // minutes, 45 gives 45 seconds, and 0 gives 0 seconds.
        var time = new TimeSpan(0, 0, delay);
        var timeText = "";
        if (time.TotalHours >= 1)
        {
            timeText = $"{(int)time.TotalHours} ชั่วโมง";
        }
        else if (time.Minutes > 0)
        {
            timeText = $"{time.Minutes} นาที";
        }
        else
        {
            timeText = $"{time.Seconds} วินาที";
        }
        detail.text = giftDetail.Replace("[x]", timeText);
        rectTrf.anchoredPosition = Vector2.zero;
        if (IsInvoking("Close"))
        {
            CancelInvoke("Close");
        }
    }


    public void Close()
    {
        rectTrf.anchoredPosition = Vector2.up * 10000;
        if (IsInvoking("Close"))
        {
            CancelInvoke("Close");
        }
    }
}
