// Replacement for the Futile 2D framework's FSoundManager (written from the game's calls).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sounds are clips loaded from Resources/Audio/<name>. Muting is kept in PlayerPrefs; it silences
/// the music and skips sounds.
/// </summary>
public static class FSoundManager {
    private const string MuteKey = "FSoundManager_isMuted";
    private static Dictionary<string, AudioClip> _clips = new Dictionary<string, AudioClip>();
    private static AudioSource _soundSource;
    private static AudioSource _musicSource;
    private static float _musicVolume = 1f;

    // The master volume; the game never changes it.
    public static float volume { get { return 1f; } }

    public static bool isMuted {
        get { return PlayerPrefs.GetInt(MuteKey, 0) == 1; }
        set {
            PlayerPrefs.SetInt(MuteKey, value ? 1 : 0);
            if (_musicSource != null) {
                _musicSource.volume = value ? 0f : _musicVolume;
            }
        }
    }

    public static AudioClip GetAudioClip(string name) {
        AudioClip clip;
        if (_clips.TryGetValue(name, out clip)) {
            return clip;
        }
        clip = Resources.Load("Audio/" + name) as AudioClip;
        if (clip == null) {
            Debug.Log("FSoundManager: no sound at Audio/" + name);
        } else {
            _clips[name] = clip;
        }
        return clip;
    }

    public static void PlaySound(string name) {
        AudioClip clip = GetAudioClip(name);
        if (clip == null || isMuted) {
            return;
        }
        MakeSources();
        _soundSource.clip = clip;
        _soundSource.Play();
    }

    public static void PlayMusic(string name, float volume, bool shouldRestartIfSameSongIsAlreadyPlaying) {
        AudioClip clip = GetAudioClip(name);
        if (clip == null) {
            return;
        }
        MakeSources();
        if (_musicSource.clip == clip && _musicSource.isPlaying && !shouldRestartIfSameSongIsAlreadyPlaying) {
            return;
        }
        _musicVolume = volume;
        _musicSource.clip = clip;
        _musicSource.loop = true;
        _musicSource.volume = isMuted ? 0f : volume;
        _musicSource.Play();
    }

    public static void StopMusic() {
        if (_musicSource != null) {
            _musicSource.Stop();
        }
    }

    // The sources live on an object of the scene, made on first use.
    private static void MakeSources() {
        if (_musicSource == null) {
            GameObject holder = new GameObject("FSoundManager");
            _soundSource = holder.AddComponent<AudioSource>();
            _musicSource = holder.AddComponent<AudioSource>();
        }
    }
}
