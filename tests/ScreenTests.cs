/*
 * Checks how the camera and UI adapt to screen sizes set with the host's screen command, then the
 * gallery camera's drag bounds. Rect casts a named object's transform to RectTransform. Near
 * treats two rects as equal when the summed absolute differences of position and size stay under
 * 1e-4.
 */
using UnityEngine;
using Xunit;

public class ScreenTests
{
    static RectTransform Rect(string name) => (RectTransform)Host.Find(name).transform;
    static bool Near(Rect a, Rect b) => Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y) + Mathf.Abs(a.width - b.width) + Mathf.Abs(a.height - b.height) < 1e-4f;

    [Fact]
    public void LevelsLetterboxMapsPickTheirShapeAndTheGalleryCameraDragsWithinItsBounds()
    {
        Guest.Login(Guest.Passed(1));
        try
        {
            // 16:9, 4:3, wider (pillarbox) and narrower than 4:3 (letterbox): the camera rect and
            // the UI anchors, then the map's 16:9 or 4:3 background.
            foreach (var (w, h, rect, anchor, wide) in new[] { (1920, 1080, new Rect(0, 0, 1, 1), 0f, true), (1024, 768, new Rect(0, 0, 1, 1), 0f, false),
                (2160, 1080, new Rect(1 / 18f, 0, 8 / 9f, 1), 1 / 18f, true), (1280, 1024, new Rect(0, 1 / 32f, 1, 15 / 16f), 0f, false) })
            {
                // At 2160x1080 a 16:9 view takes 1920/2160 = 8/9 of the width, leaving 1/18 on
                // each side. At 1280x1024 a 4:3 view takes 960/1024 = 15/16 of the height, leaving
                // 1/32 above and below.
                Play.Do($"screen {w} {h}");
                Play.Do("scene Level1-2");
                Play.Scene("Level1-2");
                Host.Frame();
                var camera = Camera.main;
                Assert.True(Near(camera.rect, rect), $"{w}x{h}: {camera.rect}");
                Assert.Equal(anchor, Rect("GameArea").anchorMin.x, 4);
                // The Cloud's screen point must land on CloudMarker, so the world and the UI stay
                // aligned in every viewport.
                Assert.True(Vector2.Distance(camera.WorldToScreenPoint(Host.Find("Cloud").transform.position), Rect("CloudMarker").position) < 0.01f);
                Play.Do("scene Map1");
                Play.Scene("Map1");
                Assert.Equal(anchor, Rect("MapArea").anchorMin.x, 4);
                // Maps use the 16:9 background for 16:9 and wider screens, and the 4:3 one
                // otherwise.
                Assert.Equal((wide, !wide), ((bool)Host.Find("Background16_9"), (bool)Host.Find("Background4_3")));
            }

            // One finger dragging right moves the gallery's camera left, up to its bound.
            Play.Do("screen 1920 1080");
            Play.Do("scene Gallery1");
            Play.Scene("Gallery1");
            Host.Frame();
            // A 40-unit drag to the right moves the camera left to between -1 and -4. A second
            // drag stops at the -4 bound.
            Play.Do("drag Picture 40,0");
            var x = Camera.main.transform.position.x;
            Assert.True(x < -1 && x > -4, $"x {x}");
            Play.Do("drag Picture 40,0");
            Assert.Equal(new Vector3(-4, 0, -10), Camera.main.transform.position);
        }
        finally { (Screen.width, Screen.height) = (1920, 1080); }
    }
}
