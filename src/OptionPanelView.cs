/*
 * Options screen view that turns slider moves and button clicks into callbacks assigned by whoever
 * owns the view. It also exposes setters for player name and ID, version text, and the state of
 * the social-login, secret-code and language buttons. Set wires each slider to
 * handleOnValueChanged with its index, then seeds the first two sliders from AudioManager's stored
 * volumes; index 0 means background music and 1 sound effects. Buttons are addressed by fixed
 * slots in internalButtonAry (0 language, 1 Google+, 2 Facebook, 3 delete account, 4 secret code),
 * and texts by slots in valueAry. Page entry is logged each time the view is enabled.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Twitchy.Localization;

public class OptionPanelView : UIPanelView
{
    [SerializeField]
    ScrollRect scrollRect;
    [SerializeField]
    UITableCell packageCellPrefab;
    [SerializeField]
    List<UITableCell> packageCellList = new List<UITableCell>();
    
    [SerializeField]
    private Slider[] sliderAry;

    /// <summary>
    /// Callbacks left null are skipped by the handlers, so the view works with none of them
    /// assigned.
    /// </summary>
    public System.Action onChangeLanguage;
    public System.Action OnClickGooglePlusBtn;
    public System.Action OnClickFacebookConnectBtn;
    public System.Action OnClickDeleteAccountBtn;
    public System.Action OnClickShowSecretCodeBtn;
    public System.Action<float> onBGMVolumeChange;
    public System.Action<float> onSFXVolumeChange;

    protected override void OnEnable()
    {
        base.OnEnable();
        FlurryTopManager.LogEnterPage("Option", "Main");
    }

    /// <summary>
    /// Routes a slider change by slider index. Indices other than 0 and 1 are ignored, so any extra
    /// slider in sliderAry fires no callback.
    /// </summary>
    protected void handleOnValueChanged(int _i, float _value)
    {
        switch (_i)
        {
            case 0:
                if (onBGMVolumeChange != null)
                {
                    onBGMVolumeChange(_value);
                }
                break;
            case 1:
                if (onSFXVolumeChange != null)
                {
                    onSFXVolumeChange(_value);
                }
                break;
        }
    }

    protected override void Set()
    {
        base.Set();
        for(int i = 0; i < sliderAry.Length; i++)
        {
            // Copy of the loop index, so each lambda captures its own slider number rather than
            // the shared loop variable, which ends at sliderAry.Length.
            int temp = i;
            sliderAry[i].onValueChanged.AddListener((float _changedValue) =>
                {
                    handleOnValueChanged(temp, _changedValue);
                });
        }
        // Needs at least two sliders. Setting value after the listeners are attached fires
        // onValueChanged when the value differs, so an assigned volume callback also receives the
        // stored volume.
        sliderAry[0].value = AudioManager.GetBGMVolume();
        sliderAry[1].value = AudioManager.GetSFXVolume();
    }
    protected override void SetInternalBtns()
    {
        // These handlers are assigned with =, replacing any click handler already on the buttons,
        // before the base sets up its own.
        internalButtonAry[0].onClick = (GameObject _go) =>
        {
            if (onChangeLanguage != null)
            {
                onChangeLanguage();
            }
        };
        
        internalButtonAry[1].onClick = (GameObject _go) =>
        {
            if (OnClickGooglePlusBtn != null)
            {
                OnClickGooglePlusBtn();
            }
        };

        internalButtonAry[2].onClick = (GameObject _go) =>
        {
            if (OnClickFacebookConnectBtn != null)
            {
                OnClickFacebookConnectBtn();
            }
        };
        
        internalButtonAry[3].onClick = (GameObject _go) =>
        {
            if (OnClickDeleteAccountBtn != null)
            {
                OnClickDeleteAccountBtn();
            }
        };

        internalButtonAry[4].onClick = (GameObject _go) =>
        {
            if (OnClickShowSecretCodeBtn != null)
            {
                OnClickShowSecretCodeBtn();
            }
        };

        base.SetInternalBtns();
    }

	public void SetPartsData(string _playerName, string _playerID)
	{
        valueAry[0].text = _playerName;
        valueAry[1].text = _playerID;
	}

    public void SetVersion(string bundleVersion)
    {
        // The bundle version is appended straight after the localized text with no separator, so
        // any spacing must be part of the localized string.
        valueAry[4].text = TwitchyDynamicLocalizer.Get("VERSION") + bundleVersion;
    }

    /// <summary>
    /// Sets interactability, then drives the button's first animation to state 1 when enabled or 0
    /// when disabled. With _isImmediate the state is set at once; otherwise it is requested.
    /// </summary>
    public void EnableOrDisableGooglePlusConnectBtn(bool _isEnable, bool _isImmediate = true)
    {
        ((Selectable)internalButtonAry[1].Btn).interactable = _isEnable;
        if(_isImmediate)
        {
            internalButtonAry[1].TwitchyAnimations[0].CurrentStateIndex = _isEnable ? 1 : 0;
        }
        else
        {
            internalButtonAry[1].TwitchyAnimations[0].RequestedStateIndex = _isEnable ? 1 : 0;
        }
    }

    /// <summary>
    /// Same as the Google+ variant, applied to button slot 2.
    /// </summary>
    public void EnableOrDisableFacebookConnectBtn(bool _isEnable, bool _isImmediate = true)
    {
        ((Selectable)internalButtonAry[2].Btn).interactable = _isEnable;
        if (_isImmediate)
        {
            internalButtonAry[2].TwitchyAnimations[0].CurrentStateIndex = _isEnable ? 1 : 0;
        }
        else
        {
            internalButtonAry[2].TwitchyAnimations[0].RequestedStateIndex = _isEnable ? 1 : 0;
        }
    }

    public void SetFacebookConnectBtnLable(bool fbConnected)
    {
        // Text slot 2 is shown while not connected and slot 3 while connected, so exactly one of
        // them is active.
        valueAry[2].gameObject.SetActive(!fbConnected);
        valueAry[3].gameObject.SetActive(fbConnected);
    }

    public void EnableSecretCodeBtn(bool _isEnable)
    {
        // Hides the secret-code button entirely rather than only making it non-interactive.
        internalButtonAry[4].gameObject.SetActive(_isEnable);
    }

    public void EnableChangeLanguageBtn(bool _isEnable)
    {
        ((Selectable)internalButtonAry[0].Btn).interactable = _isEnable;
    }
}
