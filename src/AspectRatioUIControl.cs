/*
 * Sets the panel's horizontal anchors once on wake, from the screen's aspect ratio: full width on
 * screens narrower than 16:9, otherwise a centred column with 16:9 proportions.
 */
using UnityEngine;

public class AspectRatioUIControl : MonoBehaviour
{
    [Header("Setting")]
    public float targetaspect169 = 16.0f / 9.0f;
    public float targetaspect43 = 4.0f / 3.0f;

    private float screenWidth = -1;
    private float screenHeight = -1;

    [SerializeField]
    private RectTransform panel;

    private void Awake()
    {
        float windowaspect = (float)Screen.width / Screen.height;
        screenWidth = Screen.width;
        screenHeight = Screen.height;

        float x169 = windowaspect / targetaspect169;
        float x43 = windowaspect / targetaspect43;

        // A 4:3 screen gives x169 = 0.75, so the panel spans the full width.
        if (x169 < 1 || x43 < 1)
        {
            var anchorMin = panel.anchorMin;
            var anchorMax = panel.anchorMax;
            anchorMin.x = 0f;
            anchorMax.x = 1f;
            panel.anchorMin = anchorMin;
            panel.anchorMax = anchorMax;

            return;
        }

        // For 2560x1080, x169 ≈ 1.33 and scale = 0.75, giving anchors 0.125 to 0.875; exactly 16:9
        // gives 0 to 1.
        float scale = 1f / x169;

        var anchorMin169 = panel.anchorMin;
        var anchorMax169 = panel.anchorMax;

        anchorMin169.x = (1f - scale) / 2f;
        anchorMax169.x = 1f - (1f - scale) / 2f;

        panel.anchorMin = anchorMin169;
        panel.anchorMax = anchorMax169;
    }
}
