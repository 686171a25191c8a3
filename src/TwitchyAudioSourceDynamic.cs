/*
 * Plays a clip for each state: a state request starts Run, which plays the clip at the requested
 * index, and a direct state change plays the clip at the current index; a null entry leaves the
 * source untouched.
 */
using UnityEngine;
using System.Collections;
using Twitchy.Utility;
using System.Collections.Generic;


public class TwitchyAudioSourceDynamic : Twitchy.TwitchyAnimation
{
    [SerializeField]
    protected AudioSource audioSource;

    [SerializeField]
    protected List<AudioClip> stateAudioClip = new List<AudioClip>();

    public List<AudioClip> StateAudioClip
    {
        get { return stateAudioClip; }
    }

    protected override void ReportRunAnimation(Delegate.VoidDelegate _callback, bool _isUseSmoothFPS)
    {
        base.ReportRunAnimation(_callback, _isUseSmoothFPS);

        // Run starts at once whatever the smoothing flag, and its body doesn't report to the
        // after-animation changers.
        StartCoroutine(Run(_callback));
    }

    protected override IEnumerator Run(Delegate.VoidDelegate _callback)
    {
        // Every state index used needs an entry in stateAudioClip, since an index past its end
        // throws.
        if (StateAudioClip[RequestedStateIndex] != null)
        {
            audioSource.clip = StateAudioClip[RequestedStateIndex];
            audioSource.Play();
        }

        yield return null;
    }

    protected override void ReportState()
    {
        if (StateAudioClip[CurrentStateIndex] != null)
        {
            audioSource.clip = StateAudioClip[CurrentStateIndex];
            audioSource.Play();
        }
    }
}
