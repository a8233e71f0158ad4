using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sounds from Resources (paths without extension): one background music that
/// survives scene loads, looping or one-off "music" sounds kept one source per path so they can be
/// stopped by path, and sound effects from a pool of sources. A clip that cannot be loaded is
/// logged and skipped. volume scales every source.
/// </summary>
public class AudioManager : MonoBehaviour
{
    private static AudioManager m_instance;

    private float m_volume = 1f;

    private AudioSource bgSource;
    private Dictionary<string, AudioSource> musicSources = new Dictionary<string, AudioSource>();
    private List<AudioSource> effectSources = new List<AudioSource>();
    // The volume each source was asked to play at, before the global volume is applied.
    private Dictionary<AudioSource, float> sourceVolumes = new Dictionary<AudioSource, float>();

    public static AudioManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                GameObject go = new GameObject("AudioManager");
                DontDestroyOnLoad(go);
                m_instance = go.AddComponent<AudioManager>();
            }
            return m_instance;
        }
    }

    public float volume
    {
        get
        {
            return m_volume;
        }
        set
        {
            m_volume = Mathf.Clamp01(value);
            foreach (KeyValuePair<AudioSource, float> pair in sourceVolumes)
            {
                pair.Key.volume = pair.Value * m_volume;
            }
        }
    }

    public void PlaySoundEffect(string path, float volume = 1f, float delay = 0f)
    {
        AudioClip clip = LoadClip(path);
        if (clip == null)
        {
            return;
        }
        Play(GetFreeEffectSource(), clip, volume, false, delay);
    }

    /// <summary>
    /// Switches the background music; the same music already playing just goes on.
    /// </summary>
    public void PlayBgMusic(string path, bool isLoop = true)
    {
        AudioClip clip = LoadClip(path);
        if (clip == null)
        {
            return;
        }

        if (bgSource == null)
        {
            bgSource = gameObject.AddComponent<AudioSource>();
        }
        if (bgSource.clip == clip && bgSource.isPlaying)
        {
            return;
        }
        Play(bgSource, clip, 1f, isLoop, 0f);
    }

    /// <summary>
    /// Plays a sound that StopMusicByPath can stop. With restart false a sound of this path that
    /// is still playing goes on instead of starting over.
    /// </summary>
    public void PlayMusic(string path, float volume = 1f, bool isLoop = false, bool restart = true)
    {
        AudioClip clip = LoadClip(path);
        if (clip == null)
        {
            return;
        }

        AudioSource source;
        if (!musicSources.TryGetValue(path, out source))
        {
            source = gameObject.AddComponent<AudioSource>();
            musicSources[path] = source;
        }
        else if (!restart && source.isPlaying)
        {
            return;
        }
        Play(source, clip, volume, isLoop, 0f);
    }

    public void StopMusicByPath(string path)
    {
        AudioSource source;
        if (musicSources.TryGetValue(path, out source))
        {
            source.Stop();
        }
    }

    /// <summary>
    /// Stops every sound of this path, whether it was played as an effect or as music.
    /// </summary>
    public void StopSoundEffect(string path)
    {
        StopMusicByPath(path);

        AudioClip clip = Resources.Load<AudioClip>(path);
        if (clip == null)
        {
            return;
        }
        foreach (AudioSource source in effectSources)
        {
            if (source.clip == clip)
            {
                source.Stop();
            }
        }
    }

    /// <summary>
    /// Stops the effects and music sounds; the background music only with stopBgMusic.
    /// </summary>
    public void StopAll(bool stopBgMusic = false)
    {
        foreach (AudioSource source in effectSources)
        {
            source.Stop();
        }
        foreach (AudioSource source in musicSources.Values)
        {
            source.Stop();
        }
        if (stopBgMusic && bgSource != null)
        {
            bgSource.Stop();
        }
    }

    private AudioClip LoadClip(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }

        AudioClip clip = Resources.Load<AudioClip>(path);
        if (clip == null)
        {
            Debug.Log("AudioManager: missing clip " + path);
        }
        return clip;
    }

    private AudioSource GetFreeEffectSource()
    {
        foreach (AudioSource source in effectSources)
        {
            if (!source.isPlaying)
            {
                return source;
            }
        }

        AudioSource newSource = gameObject.AddComponent<AudioSource>();
        effectSources.Add(newSource);
        return newSource;
    }

    private void Play(AudioSource source, AudioClip clip, float volume, bool isLoop, float delay)
    {
        sourceVolumes[source] = volume;
        source.clip = clip;
        source.volume = volume * m_volume;
        source.loop = isLoop;
        if (delay > 0f)
        {
            source.PlayDelayed(delay);
        }
        else
        {
            source.Play();
        }
    }
}
