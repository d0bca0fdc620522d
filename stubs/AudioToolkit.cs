// Stand-in for ClockStone Audio Toolkit (AudioController): an audio device that keeps what plays and what is muted, and logs it.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sounds play by name; one music track at a time (playing, paused or stopped). Muted sound still
/// "plays" but is logged as muted. The state lives on a hidden object, so a new scene starts silent.
/// </summary>
public class AudioController : MonoBehaviour
{
    static AudioController device;
    readonly HashSet<string> sounds = new HashSet<string>();
    string music;
    bool musicPaused, soundMuted;

    static AudioController Device
    {
        get
        {
            if (device == null)
            {
                var go = new GameObject("[AudioController]");
                go.hideFlags = HideFlags.HideAndDontSave;
                DontDestroyOnLoad(go);
                device = go.AddComponent<AudioController>();
            }
            return device;
        }
    }

    public static void Play(string audioID)
    {
        Device.sounds.Add(audioID);
        Debug.Log("Audio: play " + audioID + (Device.soundMuted ? " (muted)" : ""));
    }

    public static void Stop(string audioID)
    {
        if (Device.sounds.Remove(audioID)) Debug.Log("Audio: stop " + audioID);
    }

    /// <summary>A sound played and not stopped, or the current music while not paused.</summary>
    public static bool IsPlaying(string audioID)
        => Device.sounds.Contains(audioID) || (Device.music == audioID && !Device.musicPaused);

    public static void PlayMusic(string audioID, float volume, float delay, float startTime)
    {
        Device.music = audioID;
        Device.musicPaused = false;
        Debug.Log("Audio: music " + audioID + " (volume " + volume + ")");
    }

    public static void StopMusic()
    {
        if (Device.music != null) Debug.Log("Audio: music stopped");
        Device.music = null;
        Device.musicPaused = false;
    }

    public static void PauseMusic(float fadeOut)
    {
        if (Device.music == null || Device.musicPaused) return;
        Device.musicPaused = true;
        Debug.Log("Audio: music paused");
    }

    public static void UnpauseMusic(float fadeIn)
    {
        if (Device.music == null || !Device.musicPaused) return;
        Device.musicPaused = false;
        Debug.Log("Audio: music resumed " + Device.music);
    }

    public static void MuteSound(bool mute)
    {
        Device.soundMuted = mute;
        Debug.Log("Audio: sound " + (mute ? "muted" : "on"));
    }
}
