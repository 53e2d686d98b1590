using UnityEngine;

/// <summary>
/// Plays music and effects on one AudioSource kept across scenes; clips load from Resources.
/// </summary>
public static class AudioManager
{
    private static AudioSource source;
    private static string musicPath;
    private static float volume = 1;

    private static AudioSource Source
    {
        get
        {
            if (source == null)
            {
                var go = new GameObject("AudioManager");
                Object.DontDestroyOnLoad(go);
                source = go.AddComponent<AudioSource>();
                source.volume = volume;
                source.loop = true;
                musicPath = null;
            }
            return source;
        }
    }

    /// <summary>
    /// 0 to 1, applied to the source at once.
    /// </summary>
    public static float Volume
    {
        get { return volume; }
        set
        {
            volume = value;
            if (source != null)
            {
                source.volume = value;
            }
        }
    }

    /// <summary>
    /// Saved sound setting: 1 on, 0 off (PlayerPrefs "Sound", on by default).
    /// </summary>
    public static int PrefsVolume
    {
        get { return PlayerPrefs.GetInt("Sound", 1); }
        set { PlayerPrefs.SetInt("Sound", value); }
    }

    public static void PlayEffect(string path)
    {
        var clip = Resources.Load<AudioClip>(path);
        if (clip != null)
        {
            Source.PlayOneShot(clip);
        }
    }

    /// <summary>
    /// Loops the clip; the music already playing is left as it is.
    /// </summary>
    public static void PlayMusic(string path)
    {
        if (path == musicPath && source != null)
        {
            return;
        }
        var clip = Resources.Load<AudioClip>(path);
        if (clip == null)
        {
            return;
        }
        Source.clip = clip;
        Source.Play();
        musicPath = path;
    }
}
