/*
 * Plays, stops and pauses preassigned AudioSources chosen by SoundList, whose numeric value
 * indexes Sounds, so that list must follow the enum order.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    #region Enums
    public enum SoundList
    {
        SirenStringer,
        SirenWail,
        SirenYelp,
        NotificationBeep,
        MenuMusic,
    }
    #endregion

    #region Member Variables
    public static SoundManager Instance;

    public List<AudioSource> Sounds = new List<AudioSource>();
    #endregion

    #region Member Functions
    private void Awake()
    {
        Instance = (Instance == null) ? this : Instance;
    }

    public void PlaySound(SoundList Sound, float Volume, float Pitch, bool Loop)
    {
        // Volume, pitch and loop are written onto the shared source before Play, and they stay set
        // for later calls such as UnPauseSound that don't set them.
        AudioSource Source = Sounds[(int)Sound];
        Source.volume = Volume;
        Source.pitch = Pitch;
        Source.loop = Loop;
        Source.Play();
    }

    public void StopSound(SoundList Sound)
    {
        Sounds[(int)Sound].Stop();
    }

    public void PauseSound(SoundList Sound)
    {
        Sounds[(int)Sound].Pause();
    }

    public void UnPauseSound(SoundList Sound)
    {
        Sounds[(int)Sound].UnPause();
    }
    #endregion
}
