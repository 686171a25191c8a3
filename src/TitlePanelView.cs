/*
 * Title screen panel. It writes the player ID and version into valueAry slots 0 and 1, opens and
 * closes an option overlay through the first interface's image and animation, and pulses the start
 * image once the enter animation has finished. Buttons are reached by fixed index: button 1 is
 * shown or hidden by EnableOption, button 2 follows the overlay, and buttons 3 to 5 are made
 * interactable or not by the Enable methods.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Twitchy.Localization;


/// <summary>
/// Title panel view.
/// </summary>
public class TitlePanelView : UIPanelView
{
    [SerializeField]
    public Image img_start;
    [SerializeField]
    public Button btn_start;

    [SerializeField]
    protected AudioClip touchToStartSFX;

    #region LeanTween

    private void UpdateImageAlpha(float value)
    {
        // Only alpha changes: 0 gives opaque white, 0.5 gives white at half alpha, and 1 makes it
        // fully transparent.
        img_start.color = Color.white - (Color.black * value);
    }

    #endregion

    public void SetPlayerId(string playerId)
    {
        // A null or empty ID clears the label instead of showing the localized prefix followed by
        // nothing.
        if (Util.IsNullOrEmpty(playerId))
        {
            valueAry[0].text = string.Empty;
        }
        else
        {
            valueAry[0].text = TwitchyDynamicLocalizer.Get("PLAYER_ID") + " : " + playerId;
        }
    }

    public void SetVersion(string bundleVersion)
    {
        valueAry[1].text = TwitchyDynamicLocalizer.Get("VERSION") + bundleVersion;
    }

    public void ShowOption()
    {
        Interfaces[0].Imgs[0].enabled = true;
        // State 1 is requested, and button 2 only appears once the animation reaches it.
        Interfaces[0].Anims[0].AcceptSetRequestedStateIndex(1, () => buttonList[2].gameObject.SetActive(true));
    }

    public void HideOption()
    {
        // The image and button 2 are hidden only after the animation returns to state 0.
        Interfaces[0].Anims[0].AcceptSetRequestedStateIndex(0,
            () =>
            {
                Interfaces[0].Imgs[0].enabled = false;
                buttonList[2].gameObject.SetActive(false);
            }
        );
    }

    #region PanelViewControlAPI

    public override void PlayViewEnterAnimation(Action callback)
    {
        // The overlay is set back to hidden state 0 on every entry, so an overlay left open does
        // not reappear.
        Interfaces[0].Imgs[0].enabled = false;
        Interfaces[0].Anims[0].CurrentStateIndex = 0;

        Action handleCallback = delegate ()
        {
            // The pulse starts only after the base enter animation completes. Alpha runs from
            // opaque to transparent over one second and back.
            LeanTween.value(img_start.gameObject, UpdateImageAlpha, 0, 1, 1f).setLoopPingPong();

            if (callback != null)
                callback();
        };

        base.PlayViewEnterAnimation(handleCallback);
    }

    public override void PlayViewLeaveAnimation(Action callback)
    {
        // The start image's tweens are paused, not cancelled. The next entry starts a new tween on
        // the same object.
        LeanTween.pause(img_start.gameObject);
        base.PlayViewLeaveAnimation(callback);
    }

    #endregion

    public void EnableFBLogin(bool _isEnable)
    {
        ButtonList[5].interactable = _isEnable;
    }

    public void EnableCleanDLC(bool _isEnable)
    {
        ButtonList[3].interactable = _isEnable;
    }

    public void EnablePlayerPass(bool _isEnable)
    {
        ButtonList[4].interactable = _isEnable;
    }

    public void EnableOption(bool _isEnable)
    {
        ButtonList[1].gameObject.SetActive(_isEnable);
    }
}
