using System.Collections.Generic;
#if !PLAYMAKER
using FsmState = HutongGames.PlayMaker.FsmState;
#endif
using HutongGames.PlayMaker;
using Twitchy.Localization;
using Facebook.Unity;

[ActionCategory("GameUI")]
public class TitlePanelAction : TwitchyGroupedAction
{
    public FsmEvent tapStart;
    TitlePanelView titlePanelView;
    public bool isLoginSkippableHere;

    
    protected void signIn()
    {
        addPage(MainUIController.PageEnum.Loader, null, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);

        PlayerAPIHandler.Login(
            (_isSuccess) =>
            {
                if (_isSuccess)
                    changeAction("SIGN_IN");
                else
                {
                    //back to tap to start page
                    removePage(MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
                }
            });
    }

    protected void signInByFacebook()
    {
        addPage(MainUIController.PageEnum.Loader, null, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);

        PlayerAPIHandler.LoginWithFacebook(
            (success) =>
            {
                if (success)
                    changeAction("SIGN_IN");
                else
                {
                    //back to tap to start page
                    removePage(MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
                }
            });
    }

    void ResetDLC()
    {
        PopupPanel popup = PopupController.AddConfirmPopup(" ", TwitchyDynamicLocalizer.Get("RESET_DLC_WARNING"),
            TwitchyDynamicLocalizer.Get("CONFIRM"), TwitchyDynamicLocalizer.Get("CANCEL"));
        popup.onResponded = (PopupPanel.ResponseEnum _response) =>
        {
            if (_response == PopupPanel.ResponseEnum.Yes)
            {
                GameLocalSaveManager.RemoveTicketRecord();
                GameLocalSaveManager.RemoveUpdateHistory();

                // return to tap to start page
                MainUIController.Instance.UIFsm.Fsm.Event("RESTART");
            }
        };
    }

    void ResetAC()
    {
        PopupPanel popup = PopupController.AddConfirmPopup(" ", TwitchyDynamicLocalizer.Get("RESET_AC_WARNING"),
            TwitchyDynamicLocalizer.Get("CONFIRM"), TwitchyDynamicLocalizer.Get("CANCEL"));

        popup.onResponded = (PopupPanel.ResponseEnum _response) =>
        {
            if (_response == PopupPanel.ResponseEnum.Yes)
            {
                ConfirmReset();
            }
        };
    }

    void ConfirmReset()
    {
        LoginPopup popup = (LoginPopup)PopupController.AddLoginPopup(" ", TwitchyDynamicLocalizer.Get("AC_RESET_MSG"),
            TwitchyDynamicLocalizer.Get("LOGIN"), TwitchyDynamicLocalizer.Get("CANCEL"));

        popup.onResponded = (PopupPanel.ResponseEnum _response) =>
        {
            if (_response == PopupPanel.ResponseEnum.Yes)
            {
                LoginAC(popup.PlayerId, popup.SecretCode);
            }
        };
    }

    bool CheckACFormat(string playerId, string secretCode)
    {
        if (Util.IsNullOrEmpty(playerId) || Util.IsNullOrEmpty(secretCode))
        {
            return false;
        }


        if (secretCode.Length != 10)
        {
            return false;
        }

        return true;
    }
    
    void LoginAC(string playerId, string secretCode)
    {
        if (CheckACFormat(playerId, secretCode))
        {
            addPage(MainUIController.PageEnum.Loader, null, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
            // clear local data
            GameLocalSaveManager.RemovePlayerLocalData();

            Dictionary<string, object> qsDict = new Dictionary<string, object>();
            qsDict.Add("playerId", playerId);
            qsDict.Add("secret", secretCode);

            PlayerAPIHandler.Login(qsDict, (success) =>
            {
                removePage(MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
                if (success)
                {
                    PopupPanel rse_popup = PopupController.AddMessagePopup(" ", TwitchyDynamicLocalizer.Get("RESET_AC_SUCCESS"));
                    rse_popup.onResponded = (PopupPanel.ResponseEnum _response) =>
                    {
                            changeAction("SIGN_IN");
                    };
                }
                else
                {
                    PopupPanel rse_popup = PopupController.AddMessagePopup(" ", TwitchyDynamicLocalizer.Get("AC_SECRET_INCORRECT"));
                    rse_popup.onResponded = (PopupPanel.ResponseEnum _response) =>
                    {
                        ConfirmReset();
                    };
                }
            });
        }
        else
        {
            PopupPanel popup = PopupController.AddMessagePopup(" ", TwitchyDynamicLocalizer.Get("AC_SECRET_INCORRECT"));
            popup.onResponded = (PopupPanel.ResponseEnum _response) =>
            {
                ConfirmReset();
            };
        }
    }

    protected override void firstPageEntering()
    {
        titlePanelView = (TitlePanelView)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.Title);
        titlePanelView.OnClickPanelButton = handleOnClickPanelButton;

        titlePanelView.EnableOption(GameDataManager.SystemSettingManager.CheckFunctionUnlock("CLEAN_DLC")
            || GameDataManager.SystemSettingManager.CheckFunctionUnlock("PLAYER_PASS")
            || GameDataManager.SystemSettingManager.CheckFunctionUnlock("FACEBOOK"));
        titlePanelView.EnableFBLogin(GameDataManager.SystemSettingManager.CheckFunctionUnlock("FACEBOOK"));
        titlePanelView.EnableCleanDLC(GameDataManager.SystemSettingManager.CheckFunctionUnlock("CLEAN_DLC"));
        titlePanelView.EnablePlayerPass(GameDataManager.SystemSettingManager.CheckFunctionUnlock("PLAYER_PASS"));

        if (GameLocalSaveManager.HasPlayerCredential())
        {
            Dictionary<string, object> credential = GameLocalSaveManager.GetPlayerCredential();

            if (GameDataManager.SystemSettingManager.CheckFunctionUnlock("FRIENDCODE_LOGIN"))
                titlePanelView.SetPlayerId(GameLocalSaveManager.LoadFriendCode());
            else
                titlePanelView.SetPlayerId((string)(credential["playerId"]));
        }

        if (ServerCommManager.IsProduction())
            titlePanelView.SetVersion(GlobalSettings.bundleVersion);
        else
            titlePanelView.SetVersion(GlobalSettings.bundleVersion + " testing");

        base.firstPageEntering();
    }

    void handleOnClickPanelButton(int idx)
    {
        if (idx == 0)
        {
            if (!GameLocalSaveManager.HasPlayerCredential()
                && !FB.IsLoggedIn)
            {
                changeAction(tapStart);
                return;
            }
            
            signIn();
        }
        else if (idx == 1)
        {
            titlePanelView.ShowOption();
        }
        else if (idx == 2)
        {
            titlePanelView.HideOption();
        }
        else if (idx == 3)
        {
            ResetDLC();
        }
        else if (idx == 4)
        {
            if (!GameLocalSaveManager.HasPlayerCredential() 
                && !FB.IsLoggedIn)
            {
                changeAction("RESTART");
                return;
            }

            ResetAC();
        }
        else if (idx == 5)
        {
            signInByFacebook();
        }
    }
}
