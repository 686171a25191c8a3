/*
 * Overrides the button's sound so that only the first configured SFX plays, and none plays when
 * the array is empty.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Twitchy.Animation;
using UnityEngine.UI;
using Twitchy.UI;
using Twitchy;

/// <summary>
/// WD button derived from TwitchyButton
/// </summary>
public class WDButton : TwitchyButton
{
    [SerializeField]
    protected AudioManager.SFXEnum[] sfxEnums = null;

    protected override void PlaySFX()
    {
        if (sfxEnums.Length > 0)
        {
            AudioManager.PlaySFX(sfxEnums[0]);
        }
    }
}
