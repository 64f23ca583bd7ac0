/*
 * Drives one run through several scenes and checks that each plays its background clip, that
 * button clicks play on the effect sources, and that muting with the sound toggle is stored and
 * then restored on the next launch from the same data folder.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AudioTests
{
    static AudioManager Audio => AudioManager.Instance;
    static bool Music(string clip) => Audio.bgmSource.isPlaying && Audio.bgmSource.clip.name == clip;
    static bool Clicked(AudioSource s) => s.isPlaying && s.clip.name == "button";

    [Fact]
    public void EachSceneHasItsMusicClicksTakeFreeSourcesInTurnAndTheSoundToggleKeepsTheVolumeAcrossRuns()
    {
        var data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Guest.Login(Guest.Passed(10), "Map2", data);
        Play.Until(() => Music("selectStageNoWater") && !Audio.sfxSourceList.Any(s => s.isPlaying), 3);

        // A button, another, then the sound toggle: each sound on the next free source.
        Play.Click("Credits");
        Play.Click("CloseCredits");
        Play.Click("SoundToggle");
        // After three clicks, the last three of the five effect sources play the click and the
        // first two do not.
        Assert.Equal(new[] { false, false, true, true, true }, Audio.sfxSourceList.Select(Clicked));
        // With a PlayerPrefs default of 1, a missing key fails the check, so reading 0 proves the
        // mute was saved.
        Assert.Equal((0f, 0f), (AudioListener.volume, PlayerPrefs.GetFloat(AudioManager.SoundKey, 1)));

        foreach (var (scene, clip) in new[] { ("Map1", "selectStageWater"), ("Story1", "story"), ("Level1-2", "gameplay1"),
            ("Gallery2", "selectStageNoWater"), ("Level2-1", "gameplay2"), ("Gallery1", "selectStageWater"), ("Level3-1", "gameplay3") })
        {
            Play.Do("scene " + scene);
            Play.Scene(scene);
            Play.Until(() => Music(clip), 8);
        }
        // A skill button's EventTrigger click.
        Play.Until(() => !Audio.sfxSourceList.Any(Clicked), 3);
        Play.Click("ObstacleButton");
        Assert.Contains(Audio.sfxSourceList, Clicked);

        // The next run starts muted; unmuting is kept.
        Play.NewGame(data);
        Play.Scene("Title");
        Play.Until(() => Music("title"), 3);
        Assert.False(AudioListener.volume != 0 || Host.Find("SoundToggle").GetComponent<Toggle>().isOn);
        Play.Click("SoundToggle");
        Assert.Equal((1f, 1f), (AudioListener.volume, PlayerPrefs.GetFloat(AudioManager.SoundKey, 0)));
    }
}
