/*
 * Groups sound-effect clips and background-music clips into two [Serializable] classes. This lets
 * them be set in the Unity inspector when used as serialized fields, and read by name wherever a
 * clip is needed.
 */
using System;
using UnityEngine;

[Serializable]
public class SFXData
{
    public AudioClip button;
    public AudioClip laugh;
    public AudioClip getGear;
    public AudioClip getCandy;
    public AudioClip win;
    public AudioClip cloud;
    public AudioClip gear;

    public AudioClip good;
    public AudioClip great;
    public AudioClip excellent;

    public AudioClip dailyReward;
    public AudioClip clock;

    public AudioClip timeUp;
    public AudioClip timeUpSpeak;
    public AudioClip readyGo;
}

[Serializable]
public class BGMData
{
    public AudioClip story;
    public AudioClip title;
    public AudioClip selectStageNoWater;
    public AudioClip selectStageWater;

    /// <summary>
    /// Three gameplay tracks are kept as separate fields. Any choice among them is made by the code
    /// that reads this class.
    /// </summary>
    public AudioClip gameplay1;
    public AudioClip gameplay2;
    public AudioClip gameplay3;
}
