/*
 * Serves as the base for each new-player step action and carries the player's choices between
 * steps. Each step is a separate action instance, so the name, avatar id and chosen pack live in
 * static fields that any step can read and write. groupSet fetches the beginning data and only
 * then finishes the base group setup. The sign-up and sign-in helpers send the stored choices
 * through PlayerAPIHandler. On a successful sign-up they set the avatar animation to current state
 * 1 and requested state 0.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using System.Collections.Generic;
using Twitchy;
using Twitchy.Localization;

[ActionCategory("GameUI")]
public class NewPlayerGroupAction : TwitchyGroupedAction
{
    /// <summary>
    /// FSM outputs that SendNewPlayerData fills from the shared statics.
    /// </summary>
    public FsmString playerName;
    public FsmString avatarID;
    public FsmBool isBeta;

    /// <summary>
    /// Static, so a value set in one step, such as the name step, is visible to the later confirm
    /// step.
    /// </summary>
    protected static string newPlayerName;
    protected static string newPlayerChosenAvatarID;
    protected static Dictionary<string,object> newPlayerPack;

    protected static ModelCarUIInterface[] selectableCars;
    protected static TwitchySwinger[] selectableCarShadows;
    protected System.Action onBeginDataRetrieved;

    /// <summary>
    /// Filled by groupSet from the server; subclasses read entries such as "startPack" from it.
    /// </summary>
    protected static System.Collections.Generic.Dictionary<string,object> beginningData = null;

    protected void SendNewPlayerData()
    {
        playerName.Value = newPlayerName;
        avatarID.Value = newPlayerChosenAvatarID;

    }
    /// <summary>
    /// Shows the loader page during Facebook login; failure removes it, and success fires "SIGN_IN"
    /// with the loader still shown.
    /// </summary>
    protected void signInByFacebook() {
        this.addPage(MainUIController.PageEnum.Loader, null, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);

        PlayerAPIHandler.LoginWithFacebook ((success) => {
            if (success) {
                changeAction ("SIGN_IN", null, MainUIController.ChangePanelSubmission.ChangeActionFlag.Default);
            }
            else {
                this.removePage(MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
            }
        });
    }
    /// <summary>
    /// Needs newPlayerPack set with a string "packId", because the cast and lookup throw otherwise.
    /// With isBeta set, it also sends the two locally stored beta keys. The avatar states are
    /// updated before the callback on success, and the callback gets the result either way.
    /// </summary>
    protected void signingUp(System.Action<bool> _callback) {
        if (isBeta.Value) {
            string betaKey = GameLocalSaveManager.LoadBetaKey ();
            string rsvBetaKey = GameLocalSaveManager.LoadBetaRsvKey ();
            PlayerAPIHandler.SignupBeta (newPlayerName, newPlayerChosenAvatarID, (string)newPlayerPack ["packId"], betaKey, rsvBetaKey, (_isSuccess) => {
                if (_isSuccess) {
                    MainUIController.Instance.BackgroundController.AvatarEnterAnim.CurrentStateIndex = 1;
                    MainUIController.Instance.BackgroundController.AvatarEnterAnim.RequestedStateIndex = 0;
                    if(_callback != null)_callback(_isSuccess);
                } else {
                    if(_callback != null)_callback(_isSuccess);
                }
            });

        } else {
            PlayerAPIHandler.Signup (newPlayerName, newPlayerChosenAvatarID, (string)newPlayerPack ["packId"], (_isSuccess) => {
                if (_isSuccess) {
                    MainUIController.Instance.BackgroundController.AvatarEnterAnim.CurrentStateIndex = 1;
                    MainUIController.Instance.BackgroundController.AvatarEnterAnim.RequestedStateIndex = 0;
                }
                if(_callback != null)_callback(_isSuccess);
            });
        }
    }
    /// <summary>
    /// Unlike signingUp, the callback is invoked with no null check, so callers must pass one.
    /// </summary>
    protected void signingUpByFacebook(System.Action<bool> _callback ) {
        PlayerAPIHandler.SignupByFacebook (newPlayerName, newPlayerChosenAvatarID, (string)newPlayerPack ["packId"], (_isSuccess) => {
            if (_isSuccess) {
                MainUIController.Instance.BackgroundController.AvatarEnterAnim.CurrentStateIndex = 1;
                MainUIController.Instance.BackgroundController.AvatarEnterAnim.RequestedStateIndex = 0;

            }
            _callback(_isSuccess);
        });
    }
    protected override void atBeginLeave(string _executingEvent) {
        if (this.checkExecutedEventIsGroupInternal(_executingEvent)) {
        }

        base.atBeginLeave(_executingEvent);
    }

    /// <summary>
    /// base.groupSet is deferred into the data callback, so group setup completes only after
    /// beginningData holds the fetched data.
    /// </summary>
    protected override void groupSet() {
        GameDataManager.GetBeginningData(
            (_data)=>{
                beginningData = _data;
                base.groupSet();
            }
        );


    }

    /// <summary>
    /// Leaving by an event internal to the group keeps the selectable cars for the next step. Any
    /// other exit destroys them along with their shadows, which are indexed in pairs, so the
    /// shadows array must be at least as long as the cars array.
    /// </summary>
    public override void OnExit() 
    {

        if(this.checkExecutedEventIsGroupInternal())
        {

        }
        else
        {
            if (selectableCars != null)
            {
                for (int i = 0; i < selectableCars.Length; ++i)
                {
                    GameObject.Destroy(selectableCars[i].gameObject);
                    GameObject.Destroy(selectableCarShadows[i].gameObject);
                }
            }

        }
        base.OnExit();
    }

}
