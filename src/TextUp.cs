/*
 * Floating score popup: SetUp writes the score with a plus sign and thousands separators, places
 * it, and starts an animation. Update then raises it at speedFloat units per second while fading
 * from startColor to endColor over secColor seconds, then calls the callback once with itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TextUp : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] private float speedFloat = 1;

    [Header("Colors")]
    [SerializeField] private Color startColor = Color.white;
    [SerializeField] private Color endColor = Color.clear;
    [SerializeField] private float secColor = 1f;

    [SerializeField] private Text text;

    private float step;
    private Action<TextUp> callback;
    private bool needAnim;

    public void SetUp(int score, Vector3 position, Action<TextUp> callback = null)
    {
        text.text = "+" + string.Format("{0:N0}", score);
        transform.position = position;
        this.callback = callback;
        step = 0;
        needAnim = true;
    }

    private void Update()
    {
        if (needAnim)
        {
            step += Time.deltaTime / secColor;
            transform.Translate(Vector3.up * speedFloat * Time.deltaTime);
            text.color = Color.Lerp(startColor, endColor, step);
            // With secColor at 1, step reaches 1 after about one second of frames.
            if (step >= 1)
            {
                needAnim = false;
                callback?.Invoke(this);
            }
        }
    }
}
