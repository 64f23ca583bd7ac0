/*
 * Keeps one persistent audio manager that the rest of the game reaches through Instance. The saved
 * master volume is stored in PlayerPrefs under SoundKey and applied to AudioListener. A single BGM
 * source swaps clips from bgmData by BGMType, and sound effects rotate through a small pool of
 * AudioSources using clips from sfxData. The first instance claims Instance in Awake and survives
 * scene loads, and later copies destroy themselves.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Serialization;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance { get; private set; }

    public static readonly string SoundKey = "SoundVolume";
    [Header("SFX")]
    public List<AudioSource> sfxSourceList = new List<AudioSource>();

    [Header("BGM")]
    public AudioSource bgmSource;
    public BGMType bgmType;

    public BGMData bgmData;
    public SFXData sfxData;
    /// <summary>
    /// Mute means the stored volume is exactly 0, which ChangeVolume(0) also produces; with no
    /// saved key, the default of 1 counts as unmuted.
    /// </summary>
    public bool IsMute
    {
        get
        {
            return PlayerPrefs.GetFloat(SoundKey, 1) == 0;
        }
    }

    public float Volume
    {
        get
        {
            return PlayerPrefs.GetFloat(SoundKey, 1);
        }
    }

    void Awake()
    {
        // Only the surviving instance reapplies the saved volume, writing the same value back to
        // PlayerPrefs.
        if (Instance == null)
        {
            // Set Volume
            ChangeVolume(PlayerPrefs.GetFloat(SoundKey, 1));
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    void Start()
    {
        // The pool is built here only when the inspector list is empty. The five sources are
        // parented to this object so they persist with it, allowing up to five overlapping
        // effects.
        if (sfxSourceList.Count == 0)
        {
            for (int i = 0; i < 5; ++i)
            {
                var source = new GameObject("SFX").AddComponent<AudioSource>();
                source.transform.SetParent(transform);
                sfxSourceList.Add(source);
            }
        }
    }

    public void Mute()
    {
        // Mute and Unmute act on the global listener, silencing or restoring every source, and
        // Unmute always resets to 1 rather than to the previous volume.
        AudioListener.volume = 0;
        PlayerPrefs.SetFloat(SoundKey, 0);
    }

    public void Unmute()
    {
        AudioListener.volume = 1;
        PlayerPrefs.SetFloat(SoundKey, 1);
    }

    public void ChangeVolume(float vol)
    {
        AudioListener.volume = vol;
        PlayerPrefs.SetFloat(SoundKey, vol);
    }

    /// <summary>
    /// Unlike ChangeVolume, this only scales the BGM source and is not saved.
    /// </summary>
    public void ChangeBGMVolume(float vol)
    {
        bgmSource.volume = vol;
    }

    public void StopBGM()
    {
        bgmSource.Pause();
    }

    public void PlayBGM()
    {
        bgmSource.Play();
    }

    public void ChangeBGM(BGMType _type)
    {
        // Requesting the current type never swaps the clip; it only resumes playback when the
        // source is not playing.
        if (bgmType == _type)
        {
            if (!bgmSource.isPlaying)
            {
                bgmSource.Play();
            }
            return;
        }
        // A type with no case here keeps the previous clip, yet bgmType is still updated and
        // playback restarts.
        switch (_type)
        {
            case BGMType.STORY:
                bgmSource.clip = bgmData.story;
                break;
            case BGMType.TITLE:
                bgmSource.clip = bgmData.title;
                break;
            case BGMType.SELECTSTAGE_NOWATER:
                bgmSource.clip = bgmData.selectStageNoWater;
                break;
            case BGMType.SELECTSTAGE_WATER:
                bgmSource.clip = bgmData.selectStageWater;
                break;
            case BGMType.GAMEPLAY_1:
                bgmSource.clip = bgmData.gameplay1;
                break;
            case BGMType.GAMEPLAY_2:
                bgmSource.clip = bgmData.gameplay2;
                break;
            case BGMType.GAMEPLAY_3:
                bgmSource.clip = bgmData.gameplay3;
                break;
        }
        bgmType = _type;
        bgmSource.Play();
    }
    
    /// <summary>
    /// Round robin: the first source is moved to the end and returned, so with sources A B C D E it
    /// returns A and leaves B C D E A. An empty list throws, so Start or the inspector must have
    /// filled it first.
    /// </summary>
    private AudioSource GetSFXSource()
    {
        var source = sfxSourceList[0];
        sfxSourceList.Remove(source);
        sfxSourceList.Add(source);
        return source;
    }

    public void PlaySFX(SFXType type)
    {
        var source = GetSFXSource();
        PlaySFX(type, source);
    }

    /// <summary>
    /// Plays on a caller-supplied source; an SFXType with no case leaves that source's current clip
    /// in place.
    /// </summary>
    public void PlaySFX(SFXType type, AudioSource _source)
    {
        switch (type)
        {
            case SFXType.BUTTON:
                _source.clip = sfxData.button;
                break;
            case SFXType.CLOUD:
                _source.clip = sfxData.cloud;
                break;
            case SFXType.LAUGH:
                _source.clip = sfxData.laugh;
                break;
            case SFXType.GETGEAR:
                _source.clip = sfxData.getGear;
                break;
            case SFXType.GETCANDY:
                _source.clip = sfxData.getCandy;
                break;
            case SFXType.WIN:
                _source.clip = sfxData.win;
                break;
            case SFXType.GEAR:
                _source.clip = sfxData.gear;
                break;
            case SFXType.GOOD:
                _source.clip = sfxData.good;
                break;
            case SFXType.EXCELLENT:
                _source.clip = sfxData.excellent;
                break;
            case SFXType.GREAT:
                _source.clip = sfxData.great;
                break;
            case SFXType.DAILYREWARD:
                _source.clip = sfxData.dailyReward;
                break;
            case SFXType.CLOCK:
                _source.clip = sfxData.clock;
                break;
            case SFXType.TIMEUP:
                _source.clip = sfxData.timeUp;
                break;
            case SFXType.TIMEUPSPEAK:
                _source.clip = sfxData.timeUpSpeak;
                break;
            case SFXType.READYGO:
                _source.clip = sfxData.readyGo;
                break;
        }
        if (_source != null)
        {
            _source.Play();
        }
    }

    /// <summary>
    /// Reuses the oldest pooled source, cutting off whatever it was still playing.
    /// </summary>
    public void PlaySFX(AudioClip _clip)
    {
        var source = GetSFXSource();
        source.clip = _clip;
        source.Play();
    }
}
