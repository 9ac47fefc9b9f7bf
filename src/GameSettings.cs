/*
 * Serializable set of player options (accelerometer, subtitles, music and effects volume). Its
 * constructor applies the defaults in FactoryReset, and Clone copies every field into a new
 * instance.
 */
using System;

[Serializable]
public class GameSettings : ICloneable
{
    public GameSettings()
    {
        FactoryReset();
    }

    public void FactoryReset()
    {
        // GENERAL
        UseAccelerometer = false;
        AccelerometerSensitivity = 0.5f;
        EnableSubtitles = false;

        MusicVolume = 1f;
        SFXVolume = 1f;
    }

    // GENERAL
    public bool UseAccelerometer;
    public float AccelerometerSensitivity;

    public bool EnableSubtitles;
    public float MusicVolume;
    public float SFXVolume;

    /// <summary>
    /// The new object gets the defaults first, then every field is overwritten with this instance's
    /// value.
    /// </summary>
    public object Clone()
    {
        GameSettings newObject = new GameSettings();

        // GENERAL
        newObject.UseAccelerometer = UseAccelerometer;
        newObject.AccelerometerSensitivity = AccelerometerSensitivity;
        newObject.EnableSubtitles = EnableSubtitles;

        // AUDIO
        newObject.MusicVolume = MusicVolume;    
        newObject.SFXVolume = SFXVolume;

        return newObject;
    }
}
