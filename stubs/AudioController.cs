// Stand-in for the audio toolkit (ClockStone Audio Toolkit): the AudioController singleton with its static API and the
// toolkit's SingletonMonoBehaviour<T> base. Nothing is heard; it keeps which audio ids are playing and until when.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null) instance = FindObjectOfType<T>();
            return instance;
        }
    }

    public static bool DoesInstanceExist() => Instance != null;
}

public class AudioController : SingletonMonoBehaviour<AudioController>
{
    // Host settings: clip length in seconds per audio id (PositiveInfinity = loops until stopped) and category per id.
    // Without an entry, ids played as music or containing "Music"/"Loop" loop, others last DefaultClipLength.
    public static readonly Dictionary<string, float> ClipLengths = new Dictionary<string, float>();
    public static readonly Dictionary<string, string> Categories = new Dictionary<string, string>();
    public static float DefaultClipLength = 1f;
    public static float GlobalVolume { get; private set; } = 1f;
    public static bool SoundMuted { get; private set; }

    static readonly Dictionary<string, float> playing = new Dictionary<string, float>(); // id -> end time
    static string music;
    static float pausedAt = -1f;

    static float Now => pausedAt >= 0f ? pausedAt : Time.unscaledTime;

    static string Category(string id) =>
        Categories.TryGetValue(id, out string c) ? c : id == music || id.Contains("Music") ? "Music" : "SFX";

    static float Length(string id) =>
        ClipLengths.TryGetValue(id, out float len) ? len
        : Category(id) == "Music" || id.Contains("Loop") ? float.PositiveInfinity : DefaultClipLength;

    public static void Play(string audioID)
    {
        float end = Now + Length(audioID);
        if (!playing.TryGetValue(audioID, out float old) || old < end) playing[audioID] = end;
    }

    public static void PlayMusic(string audioID, float volume, float delay, float startTime)
    {
        if (music != null) playing.Remove(music);
        music = audioID;
        Play(audioID);
    }

    public static void StopMusic(float fadeOut)
    {
        if (music != null) playing.Remove(music);
        music = null;
    }

    public static void Stop(string audioID) => playing.Remove(audioID);

    public static void StopAll() => StopAll(0f);

    public static void StopAll(float fadeOut)
    {
        playing.Clear();
        music = null;
    }

    public static void StopCategory(string categoryName, float fadeOut)
    {
        foreach (string id in playing.Keys.Where(id => Category(id) == categoryName).ToList()) playing.Remove(id);
    }

    public static void PauseAll(float fadeOut)
    {
        if (pausedAt < 0f) pausedAt = Time.unscaledTime;
    }

    public static void UnpauseAll(float fadeIn)
    {
        if (pausedAt < 0f) return;
        float paused = Time.unscaledTime - pausedAt;
        pausedAt = -1f;
        foreach (string id in playing.Keys.ToList()) playing[id] += paused;
    }

    public static bool IsPlaying(string audioID)
    {
        if (!playing.TryGetValue(audioID, out float end)) return false;
        if (end > Now) return true;
        playing.Remove(audioID);
        return false;
    }

    public static void SetGlobalVolume(float volume) => GlobalVolume = volume;

    public static void MuteSound(bool mute) => SoundMuted = mute;
}
