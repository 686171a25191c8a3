using UnityEngine;
using Twitchy;
using Twitchy.Iterators;

/// <summary>
/// A concrete subclass gives Unity a non-generic type it can serialize.
/// </summary>
[System.Serializable]
public class BGMDictionary : TwitchyPseudoSerializableDictionary<AudioManager.BGMEnum, AudioClip>
{

}

[System.Serializable]
public class SFXDictionary : TwitchyPseudoSerializableDictionary<AudioManager.SFXEnum, AudioClip>
{

}

[System.Serializable]
public class AudioObject
{
    public AudioSource source;
    public bool inUse;
    public Transform thisT;

    /// <summary>
    /// A new entry starts with inUse false, so it is available.
    /// </summary>
    public AudioObject(AudioSource src, Transform t)
    {
        source = src;
        thisT = t;
    }

}

/// <summary>
/// Plays the game's music and sound effects from the clips set in the inspector, with a pool of
/// sources for effects. The volumes are kept even before the manager exists, so the options can be
/// loaded first.
/// </summary>
public class AudioManager : TwitchySingleton<AudioManager>
{
    public enum BGMEnum { None, Title, Main, Racing, RacingScore }

    public enum SFXEnum
    {
        GeneralBtnClick, ListScroller_Scroll, PART_EQUIP, PART_UNEQUIP, PART_SELECT, PART_LEVELUP, PLAYER_LEVELUP, GASHA_REVEAL,
        RACE_0, RACE_1, RACE_2, RACE_3, RACE_GO, RACE_READY, RACE_HOLD, RACE_GOOD, RACE_PERFECT, RACE_FAIL, RACE_WIN, RACE_STARS,
        RACE_CAM, RACE_Car_On, RACE_Car_Off
    }

    public const float DefaultBGMVolume = 1f;
    public const float DefaultSFXVolume = 1f;

    [SerializeField] BGMDictionary bgmDict = new BGMDictionary();
    [SerializeField] SFXDictionary sfxDict = new SFXDictionary();
    [SerializeField] AudioSource bgmSource;
    [SerializeField] int poolSize = 8;

    static float bgmVolume = DefaultBGMVolume;
    static float sfxVolume = DefaultSFXVolume;
    static BGMEnum currentBGM = BGMEnum.None;
    readonly System.Collections.Generic.List<AudioObject> pool = new System.Collections.Generic.List<AudioObject>();

    public static BGMEnum CurrentBGMEnum { get { return currentBGM; } }

    void Awake()
    {
        EstablishTwitchySingleton(this);
        if (bgmSource == null) bgmSource = gameObject.AddComponent<AudioSource>();
        for (int i = 0; i < poolSize; i++)
        {
            GameObject go = new GameObject("SFX" + i);
            go.transform.parent = transform;
            pool.Add(new AudioObject(go.AddComponent<AudioSource>(), go.transform));
        }
    }

    public static void SetBGMVolume(float volume)
    {
        bgmVolume = Mathf.Clamp01(volume);
        if (instance != null) instance.bgmSource.volume = bgmVolume;
    }

    public static float GetBGMVolume() { return bgmVolume; }

    public static void SetSFXVolume(float volume) { sfxVolume = Mathf.Clamp01(volume); }

    public static float GetSFXVolume() { return sfxVolume; }

    public static void ChangeBGM(BGMEnum bgm, bool loop = true)
    {
        currentBGM = bgm;
        if (instance == null) return;
        AudioSource source = instance.bgmSource;
        source.Stop();
        source.clip = bgm != BGMEnum.None && instance.bgmDict.ContainsKey(bgm) ? instance.bgmDict[bgm] : null;
        source.loop = loop;
        source.volume = bgmVolume;
        if (source.clip != null) source.Play();
    }

    public static void PlaySFX(SFXEnum sfx) { PlaySFX(sfx, Vector3.zero); }

    /// <summary>Plays an effect on the first free pooled source; with none free or no clip it is skipped.</summary>
    public static void PlaySFX(SFXEnum sfx, Vector3 position)
    {
        if (instance == null || !instance.sfxDict.ContainsKey(sfx)) return;
        foreach (AudioObject obj in instance.pool)
        {
            if (obj.source.isPlaying) continue;
            obj.thisT.position = position;
            obj.source.clip = instance.sfxDict[sfx];
            obj.source.volume = sfxVolume;
            obj.source.Play();
            return;
        }
    }
}
