using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the background music and the sound effects. The volumes and on/off switches of music,
/// effects and voice are saved settings (XMLManage); a switched-off channel plays at 0 while its
/// saved volume is kept for when it is switched on again.
/// </summary>
public class AudioManager : SingletonAutoMono<AudioManager>
{
    public const string KeyMusicVolume = "MusicVolume";
    public const string KeyEffectVolume = "EffectVolume";
    public const string KeyVoiceVolume = "VoiceVolume";
    public const string KeyMusicSwitch = "MusicSwitch";
    public const string KeyEffectSwitch = "EffectSwitch";
    public const string KeyVoiceSwitch = "VoiceSwitch";
    public const float DefaultMusicVolume = 0.5f;
    public const float DefaultEffectVolume = 1f;
    public const float DefaultVoiceVolume = 1f;

    /// <summary>The one audio manager, made on first use.</summary>
    public static AudioManager Am
    {
        get { return getInstance(); }
    }

    AudioSource music;
    AudioSource effect;
    float voiceVolume;
    readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

    void Awake()
    {
        music = gameObject.AddComponent<AudioSource>();
        music.loop = true;
        music.volume = SavedVolume(KeyMusicSwitch, KeyMusicVolume, DefaultMusicVolume);
        effect = gameObject.AddComponent<AudioSource>();
        effect.volume = SavedVolume(KeyEffectSwitch, KeyEffectVolume, DefaultEffectVolume);
        voiceVolume = SavedVolume(KeyVoiceSwitch, KeyVoiceVolume, DefaultVoiceVolume);
    }

    static float SavedVolume(string switchKey, string volumeKey, float fallback)
    {
        return XMLManage.Instance.getVal(switchKey) == "off" ? 0 : XMLManage.Instance.getFloatValue(volumeKey, fallback);
    }

    /// <summary>The volume is saved only while its channel is switched on.</summary>
    static void SaveVolume(string switchKey, string volumeKey, float value)
    {
        if (XMLManage.Instance.getVal(switchKey) != "off")
        {
            XMLManage.Instance.Change(volumeKey, value);
        }
    }

    AudioClip Clip(string name)
    {
        if (!clips.TryGetValue(name, out AudioClip clip) || clip == null)
        {
            clip = SingletonAutoMono<ABManager>.getInstance().LoadAudioClip(ABManager.Sounds, name);
            clips[name] = clip;
        }
        return clip;
    }

    /// <summary>Starts a music track; the track already playing is left running.</summary>
    public void PlayMusic(string name, bool loop = true)
    {
        if (music.isPlaying && music.clip != null && music.clip.name == name)
        {
            return;
        }
        music.clip = Clip(name);
        music.loop = loop;
        music.Play();
    }

    /// <summary>Plays a sound effect once over whatever else plays.</summary>
    public void PlaySound(string name)
    {
        if (effect.volume > 0)
        {
            effect.PlayOneShot(Clip(name));
        }
    }

    public void ChangeMusicVolume(float value)
    {
        music.volume = value;
        SaveVolume(KeyMusicSwitch, KeyMusicVolume, value);
    }

    public void ChangeEffectVolume(float value)
    {
        effect.volume = value;
        SaveVolume(KeyEffectSwitch, KeyEffectVolume, value);
    }

    public void ChangeVoiceVolume(float value)
    {
        voiceVolume = value;
        SaveVolume(KeyVoiceSwitch, KeyVoiceVolume, value);
    }
}
