/*
 * Plays a sound effect through AudioManager whenever a UI Button, an EventTrigger PointerClick
 * entry or a Toggle on the same GameObject is used. Awake may add a private AudioSource, then
 * SetListener subscribes according to buttonType, and every route ends in PlayButtonSound. NONE
 * subscribes nothing.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ButtonSoundScript : MonoBehaviour {
    public enum ButtonType {
        NONE,
        BUTTON,
        TRIGGERCLICK, //Button in GameObject with event trigger
        TOGGLE
    }

    public ButtonType buttonType = ButtonType.BUTTON;

    [Space(15)]
    public bool useThisAudioSource;
    public SFXType type;
    private AudioSource audio;
    private Button button;
    private UnityEngine.EventSystems.EventTrigger trigger;

    private void Awake()
    {
        if (useThisAudioSource) {
            // This source is handed to PlaySFX so the sound plays from this object, and
            // playOnAwake is off so it stays silent until a click.
            audio = gameObject.AddComponent<AudioSource>();
            audio.playOnAwake = false;
        }
        // Runs after the AudioSource is created, because the subscribed handlers read audio when
        // useThisAudioSource is set.
        SetListener();
    }

    public void SetListener() {
        switch (buttonType) {
            case ButtonType.BUTTON:
                button = GetComponent<Button>();
                button.onClick.AddListener(PlayButtonSound);
                break;
            case ButtonType.TRIGGERCLICK:
                trigger = GetComponent<UnityEngine.EventSystems.EventTrigger>();
                // Only entries already in the list at this moment are hooked, so PointerClick
                // entries added later get no sound.
                foreach (UnityEngine.EventSystems.EventTrigger.Entry entry in trigger.triggers) {
                    if (entry.eventID == UnityEngine.EventSystems.EventTriggerType.PointerClick) {
                        entry.callback.AddListener(PlayButtonSound);
                    }
                }
                break;
            case ButtonType.TOGGLE:
                // onValueChanged fires on both switching on and switching off, so each change
                // plays the sound.
                GetComponent<Toggle>().onValueChanged.AddListener(PlayButtonSoundToggle);
                break;
        }
    }

    public void PlayButtonSoundToggle(bool _isOn) {
        PlayButtonSound();
    }

    public void PlayButtonSound() {
        // With no AudioManager instance available the click stays silent instead of failing.
        if (!AudioManager.Instance) return;

        if (useThisAudioSource) {
            AudioManager.Instance.PlaySFX(type, audio);
        } else {
            AudioManager.Instance.PlaySFX(type);
        }
    }

    /// <summary>
    /// Overload matching the BaseEventData callback signature that EventTrigger entries require.
    /// </summary>
    public void PlayButtonSound(UnityEngine.EventSystems.BaseEventData data) {
        PlayButtonSound();
    }
}
