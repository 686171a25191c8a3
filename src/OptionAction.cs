/*
 * Drives the options page. On entry it binds panel events, unlocks buttons by feature flags, and
 * shows the player name, id and version. Language, volume, Facebook link, secret code and account
 * deletion are handled from the panel. Volumes apply immediately and are written into the option
 * data and saved when the page is left. Network actions show the loader page and remove it whether
 * they succeed or fail. Account deletion needs a confirmation and the stored secret, and it ends
 * by quitting the application.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using Twitchy;
using Twitchy.Localization;

[ActionCategory("GameUI")]
public class OptionAction : TwitchyAction {
    [UIHint(UIHint.Variable)]
    public FsmString playerName;

    /// <summary>
    /// Option dictionary read on entry; atBeginLeave writes the current volumes into it before
    /// saving.
    /// </summary>
    private Dictionary<string, object> optionData;

    private OptionPanelView optionPanel;

    /// <summary>
    /// On success the avatar icon is replaced by the Facebook profile picture, fetched
    /// asynchronously. The button label switches to the connected state.
    /// </summary>
    protected void connectFacebook() {
        addPage (MainUIController.PageEnum.Loader, null, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);

        PlayerAPIHandler.ConnectFacebook (false, (_isSuccess, _returnData) => {
            if (_isSuccess) {
                FacebookManager.GetPlayerProfilePicture ((sp) => {
                    MenuPairManager.PlayerInfo.UpdateAvatarIcon (sp);
                });
                optionPanel.SetFacebookConnectBtnLable (true);
            }

            removePage (MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);

        });

    }
    /// <summary>
    /// On success the avatar icon goes back to the game avatar for the player's AvatarId, and a
    /// disconnected message is shown.
    /// </summary>
    void  disconnectFacebook() {
        addPage (MainUIController.PageEnum.Loader, null, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);

        PlayerAPIHandler.DisconnectFacebook ((_isSuccess, _returnData) => {
            if (_isSuccess) {
                ResourcesManager.GetIcon (GameDataManager.PlayerDataManager.AvatarId, (_avatarIcon) => {
                    MenuPairManager.PlayerInfo.UpdateAvatarIcon (_avatarIcon);
                });
                optionPanel.SetFacebookConnectBtnLable (false);
                PopupController.AddMessagePopup(" ",TwitchyDynamicLocalizer.Get ("FB_DISCONNECTED_MSG"));
            }
            removePage (MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);

        });
    }
    /// <summary>
    /// Clears the ticket record and local player data, then quits the application on any response
    /// to the message popup.
    /// </summary>
    protected void deleteAccont() {
        GameDataManager.PvpDataManager.RemoveTicketRecord ();
        GameLocalSaveManager.RemovePlayerLocalData ();

        var popup = PopupController.AddMessagePopup (string.Empty, TwitchyDynamicLocalizer.Get ("AC_DELETED_MSG"));
        popup.onResponded = (_msgresponse) => {
            Application.Quit ();
        };
    }

    /// <summary>
    /// Reads "secret" from the saved credential and formats it into the localized SECRETCODE_FORMAT
    /// text.
    /// </summary>
    void ShowSecretCode() {
        var tempData = GameLocalSaveManager.GetPlayerCredential ();


        PopupController.AddMessagePopup (TwitchyDynamicLocalizer.Get ("SECRETCODE"), String.Format (TwitchyDynamicLocalizer.Get ("SECRETCODE_FORMAT"), (string)tempData ["secret"]));
    }

    /// <summary>
    /// Yes compares the typed text with the stored secret. A match deletes the account; a mismatch
    /// shows an error and then reopens this same input popup, repeating until it matches or is
    /// cancelled.
    /// </summary>
    void ConfirmDeleteAccont() {
        var popup = (TextInputPopup)(PopupController.AddTextInputPopup (" ", TwitchyDynamicLocalizer.Get ("DELETE_AC_PASS_INPUT"), TwitchyDynamicLocalizer.Get ("CONFIRM_DELETE"), TwitchyDynamicLocalizer.Get ("CANCEL")));
        popup.onResponded = (_response) => {
            if (_response == PopupPanel.ResponseEnum.Yes) {
                var tempData = GameLocalSaveManager.GetPlayerCredential ();
                if (popup.InputText == (string)tempData ["secret"]) {
                    deleteAccont ();    
                } else {
                    var delSucess = PopupController.AddMessagePopup (string.Empty, TwitchyDynamicLocalizer.Get ("SECRETCODE_INCORRECT"));
                    delSucess.onResponded = (_msgresponse) => {
                        ConfirmDeleteAccont ();   
                    };
                }
            }
        };
    }

    protected override void firstPageEntering() 
    {
        base.firstPageEntering();
        // Handlers are removed before being added on each entry, so a reused panel view holds
        // each handler once.
        optionData = GameLocalSaveManager.GetOptionData();

        optionPanel = (OptionPanelView)(MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.Option));

        optionPanel.onChangeLanguage -= handleOnChangeLanguage;
        optionPanel.OnClickFacebookConnectBtn -= handleOnClickFacebookConnectBtn;
        optionPanel.OnClickDeleteAccountBtn -= handleOnClickDeleteAccountBtn;
        optionPanel.OnClickShowSecretCodeBtn -= handleOnClickShowSecretCodeBtn;
        optionPanel.onBGMVolumeChange -= handleOnBGMVolumeChange;
        optionPanel.onSFXVolumeChange -= handleOnSFXVolumeChange;
        optionPanel.onChangeLanguage += handleOnChangeLanguage;
        optionPanel.OnClickFacebookConnectBtn += handleOnClickFacebookConnectBtn;
        optionPanel.OnClickDeleteAccountBtn += handleOnClickDeleteAccountBtn;
        optionPanel.OnClickShowSecretCodeBtn += handleOnClickShowSecretCodeBtn;
        optionPanel.onBGMVolumeChange += handleOnBGMVolumeChange;
        optionPanel.onSFXVolumeChange += handleOnSFXVolumeChange;

        // set ui
        optionPanel.EnableChangeLanguageBtn(GameDataManager.SystemSettingManager.CheckFunctionUnlock("CHANGE_LANG"));
        optionPanel.EnableSecretCodeBtn(GameDataManager.SystemSettingManager.CheckFunctionUnlock("PLAYER_PASS"));
        optionPanel.EnableOrDisableFacebookConnectBtn(GameDataManager.SystemSettingManager.CheckFunctionUnlock("FACEBOOK"),true);
        optionPanel.SetFacebookConnectBtnLable(GameLocalSaveManager.HasFacebookAccess());

        // The shown id is the friend code when FRIENDCODE_LOGIN is unlocked and the player id
        // otherwise.
        if (GameDataManager.SystemSettingManager.CheckFunctionUnlock("FRIENDCODE_LOGIN")) {
            optionPanel.SetPartsData(playerName.Value, GameDataManager.PlayerDataManager.FriendCode);
        } else {
            optionPanel.SetPartsData(playerName.Value, GameDataManager.PlayerDataManager.PlayerId);
        }
        // Outside production the version gets a " testing" suffix.
        if(ServerCommManager.IsProduction()){
            optionPanel.SetVersion(GlobalSettings.bundleVersion);
        } else{
            optionPanel.SetVersion(GlobalSettings.bundleVersion + " testing");
        }
    }
    /// <summary>
    /// Reads the current volumes from AudioManager, since the volume handlers only apply them and
    /// never store them.
    /// </summary>
    protected override void atBeginLeave(string _executingEvent) {
        optionData[Util.GetName(GameLocalSaveManager.OptionKey.BGMVolume)] = AudioManager.GetBGMVolume();
        optionData[Util.GetName(GameLocalSaveManager.OptionKey.SFXVolume)] = AudioManager.GetSFXVolume();

        GameLocalSaveManager.SaveOptionData();

        base.atBeginLeave(_executingEvent);
    }

    /// <summary>
    /// Finds the current language's index, keeping the last match and falling back to 0 when none
    /// matches. It then steps that index by 1 through IndexLoop to choose the next language.
    /// </summary>
    protected void handleOnChangeLanguage() {
        var languages = DynamicLocalizer.KnownLanguages;
        var languageIndex = 0;
        for (int i = 0; i < languages.Length; ++i) {
            if (DynamicLocalizer.Language == languages [i]) {
                languageIndex = i;
            }   
        }
        languageIndex = Twitchy.Math.MathGeneral.IndexLoop (languages.Length, languageIndex, 1);
        DynamicLocalizer.Language = languages[languageIndex];
    }
    /// <summary>
    /// When linked, disconnecting needs a Yes on a confirm popup; when not linked, connecting
    /// starts at once.
    /// </summary>
    protected void handleOnClickFacebookConnectBtn() {
        if (GameLocalSaveManager.HasFacebookAccess ()) {
            var popup = PopupController.AddConfirmPopup (" ", TwitchyDynamicLocalizer.Get ("DISCONNECT_FB_CONFIRM_MSG"), TwitchyDynamicLocalizer.Get ("CONFIRM"), TwitchyDynamicLocalizer.Get ("CANCEL"));

            popup.onResponded = (_response) => {
                if (_response == PopupPanel.ResponseEnum.Yes) {
                    disconnectFacebook ();    
                }
            };
        } else {
            connectFacebook ();
        }
    }
    /// <summary>
    /// Facebook-linked accounts only get a message. Otherwise a Yes on the confirm popup leads to
    /// the secret-code check in ConfirmDeleteAccont.
    /// </summary>
    protected void handleOnClickDeleteAccountBtn() {
        if (GameLocalSaveManager.HasFacebookAccess ()) {
            PopupController.AddMessagePopup (" ", TwitchyDynamicLocalizer.Get ("DELETE_AC_CONFIRM_MSG_FB"));
        } else {
            var popup = PopupController.AddConfirmPopup (" ", TwitchyDynamicLocalizer.Get ("DELETE_AC_CONFIRM_MSG"), TwitchyDynamicLocalizer.Get ("CONFIRM"), TwitchyDynamicLocalizer.Get ("CANCEL"));

            popup.onResponded = (_response) => {
                if (_response == PopupPanel.ResponseEnum.Yes) {
                    ConfirmDeleteAccont ();    
                }
            };
        }
    }
    /// <summary>
    /// The secret code is withheld for Facebook-linked accounts; otherwise it is shown after a
    /// warning is confirmed.
    /// </summary>
    protected void handleOnClickShowSecretCodeBtn() {
        if (GameLocalSaveManager.HasFacebookAccess ()) {
            PopupController.AddMessagePopup (" ", TwitchyDynamicLocalizer.Get ("SECRETCODE_DISABLE"));
        } else {
            var popup = PopupController.AddConfirmPopup (" ", TwitchyDynamicLocalizer.Get ("SECRETCODE_WARNING"), TwitchyDynamicLocalizer.Get ("CONFIRM"), TwitchyDynamicLocalizer.Get ("CANCEL"));

            popup.onResponded = (_response) => {
                if (_response == PopupPanel.ResponseEnum.Yes) {
                    ShowSecretCode ();    
                }
            };
        }

    }
    /// <summary>
    /// Applied immediately; persisted only when the page is left, in atBeginLeave.
    /// </summary>
    protected void handleOnBGMVolumeChange(float _value) {
        AudioManager.SetBGMVolume (_value);
    }
    protected void handleOnSFXVolumeChange(float _value) {
        AudioManager.SetSFXVolume (_value);
    }
}
