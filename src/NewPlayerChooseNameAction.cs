/*
 * Runs the name step of the new-player flow. A submitted name goes into the shared newPlayerName,
 * and the flow moves to group action 0. The player can instead sign in with a locally saved
 * credential or through Facebook, and a successful sign-in fires "SIGN_IN". The plain login button
 * is disabled when no local credential is saved.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using Twitchy;
using Twitchy.Localization;

[ActionCategory("GameUI")]
public class NewPlayerChooseNameAction : NewPlayerGroupAction
{
    /// <summary>
    /// Shows the loader page while logging in. On failure the loader is removed so the player stays
    /// on this page; on success the action changes without removing it.
    /// </summary>
    protected void signIn() {
        this.addPage(MainUIController.PageEnum.Loader, null, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);

        PlayerAPIHandler.Login ((isSuccess) => {
            if (isSuccess) {
                changeAction ("SIGN_IN", null, MainUIController.ChangePanelSubmission.ChangeActionFlag.Default);

            } else {
                this.removePage(MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
            }
        });
    }
    protected void toSignUp(string _playerName) {
        NewPlayerGroupAction.newPlayerName = _playerName;
        this.changeGroupAction (0);
    }
    protected void toSignInByFacebook() {
        signInByFacebook ();
    }

    protected override void firstPageEntering() 
    {
        var panel = (FirstNameSelectPanel)(MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.FirstNameSelect));

        panel.ButtonList[0].onClick.AddListener(()=>{
            pageBacked();
        });
        panel.onNameSelected =toSignUp;

        panel.OnClickFBSignInBtn += toSignInByFacebook;

        panel.InternalButtonAry[0].onClick = (_go) => {
            signIn();
        };

        // A null credential means no saved login, so only sign-up or Facebook remain available.
        var localCredential = GameLocalSaveManager.GetPlayerCredential();

        if (localCredential == null) {
            panel.DisableLoginBtn ();
        }

     base.firstPageEntering ();
    }
}
