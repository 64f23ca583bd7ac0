/*
 * Fades a full-screen image between two colors with an async loop, and keeps the last instance to
 * wake as a static access point. A scene can run one transition itself at start, or other code can
 * await TransitionAsync.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class SceneTransition : MonoBehaviour
{
    public static SceneTransition Instance
    {
        get { return instance; }
    }

    private static SceneTransition instance;
    public enum Mode {
        FADE_IN,
        FADE_OUT
    }

    [SerializeField] private Image blackImg;
    [Header("Settings")]
    [SerializeField] private Mode mode = Mode.FADE_IN;
    [SerializeField] private bool startOnAwake = false;

    /// <summary>
    /// This is the delay in milliseconds between fade passes.
    /// </summary>
    [Tooltip("If the value is less affecting performance harder")]
    [SerializeField] [Range(5, 20)] private int smooth = 10;
    [SerializeField] private float speed = 1.50f;
    [SerializeField] private Color colorFadeIn = Color.black;
    [SerializeField] private Color colorFadeOut = Color.clear;

    public Action callback = null;

    public void Awake() {
        // Each Awake replaces the static reference, so the last instance to wake is the one
        // returned.
        instance = this;
    }

    private async void Start() {
        if (startOnAwake) {
            await TransitionAsync(mode);
        }
    }

    public async Task TransitionAsync(Mode mode) {
        float step = 0;
        // The image is moved on-screen before the fade so that it covers the view for the whole
        // transition.
        blackImg.rectTransform.anchoredPosition = Vector2.zero;
        while (step < 1) {
            // Step grows by deltaTime times speed on each pass; with deltaTime 0.016 and speed 1.5
            // that is 0.024 per pass, or about 42 passes.
            step += Time.deltaTime * speed;
            switch (mode ) {
                // Fading in goes from colorFadeOut to colorFadeIn, which with the default colors
                // is from clear to black.
                case Mode.FADE_IN:
                    blackImg.color = Color.Lerp(colorFadeOut, colorFadeIn, step);
                    break;
                case Mode.FADE_OUT:
                    blackImg.color = Color.Lerp(colorFadeIn, colorFadeOut, step);
                    break;
            }

            await Task.Delay(smooth);
        }
        // Only a fade-out moves the image off-screen afterward; after a fade-in it stays in place
        // and covers the view.
        if (mode == Mode.FADE_OUT)
        {
            blackImg.rectTransform.anchoredPosition = Vector2.up * 10000;
        }
    }
}
