/*
 * Fits Camera.main and every camera in otherCameras to a centered viewport once, in Awake, by
 * comparing the window aspect with the 16:9 and 4:3 targets. It also narrows panel's horizontal
 * anchors to match. Windows narrower than 16:9 get a full-width rect whose height comes from the
 * ratios, and wider ones get full height and a reduced width.
 */
using System.Collections.Generic;
using UnityEngine;

public class AspectRatioControl : MonoBehaviour
{
    [Header("Setting")]
    public float targetaspect169 = 16.0f / 9.0f;
    public float targetaspect43 = 4.0f / 3.0f;
    public bool reset;

    private float screenWidth = -1;
    private float screenHeight = -1;
    [SerializeField]
    private List<Camera> otherCameras = new List<Camera>();
    [SerializeField]
    private RectTransform panel;

    private void Awake()
    {
        var windowaspect = (float)Screen.width / Screen.height;
        Debug.Log(string.Format("windowaspect: {0} cameraaspect:{1}", windowaspect, Camera.main.aspect));


        screenWidth = Screen.width;
        screenHeight = Screen.height;

        float scaleheight169 = windowaspect / targetaspect169;
        float scaleheight43 = windowaspect / targetaspect43;

        Camera camera = Camera.main;

        Debug.Log(string.Format("scaleHeight1:{0} scaleHeight2:{1}", scaleheight169, scaleheight43));
        // With the default targets, scaleheight43 is always the larger ratio, so pattern takes it;
        // for a square window (aspect 1) that is 0.75, giving height 0.75 and y 0.125.
        if (scaleheight169 < 1.0f || scaleheight43 < 1.0f)
        {
            float pattern = scaleheight169 > scaleheight43 ? scaleheight169 : scaleheight43;
            Rect rect = new Rect(camera.rect);

            rect.width = 1;
            rect.height = pattern;
            rect.x = 0;
            rect.y = (1.0f - pattern) / 2.0f;
            camera.rect = rect;
            otherCameras.ForEach(c => c.rect = rect);
            if (panel)
            {

                // Anchors are structs, so they are copied, edited and assigned back; only x
                // changes, which leaves the vertical anchors as authored.
                var anchorMin = panel.anchorMin;
                var anchorMax = panel.anchorMax;
                anchorMin.x = 0;
                anchorMax.x = 1;
                panel.anchorMin = anchorMin;
                panel.anchorMax = anchorMax;
            }
        }
        else
        {
            // Example: a 2.0 window gives scaleheight169 1.125, a width of about 0.889 and side
            // margins of about 0.056, and the panel anchors reuse those margins.
            float scalewidth169 = 1.0f / scaleheight169;
            Rect rect = new Rect(camera.rect);

            rect.width = scalewidth169;
            rect.height = 1;
            rect.x = (1.0f - scalewidth169) / 2.0f;
            rect.y = 0;
            camera.rect = rect;
            otherCameras.ForEach(c => c.rect = rect);
            if (panel)
            {
                var anchorMin = panel.anchorMin;
                var anchorMax = panel.anchorMax;
                anchorMin.x = (1.0f - scalewidth169) / 2.0f;
                anchorMax.x = 1 - (1.0f - scalewidth169) / 2.0f;
                panel.anchorMin = anchorMin;
                panel.anchorMax = anchorMax;
            }
        }
    }

}
