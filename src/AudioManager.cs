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
