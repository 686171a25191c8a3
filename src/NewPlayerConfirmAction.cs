/*
 * Confirms the new player's choices before sign-up. It builds a preview car, then pageLoading
 * chains three steps: it fills the car from the chosen pack, loads the chosen avatar into the
 * background, and then finishes. Confirming signs up either normally or through Facebook, with the
 * loader page shown meanwhile. Success fires signUpEvent. Failure removes the loader, resets the
 * avatar animation and fires exitSignUpEvent. The avatar animation is asked to return to state 0
 * on leaving, and the preview car is destroyed on exit.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using System.Collections.Generic;

[ActionCategory("GameUI")]
public class NewPlayerConfirmAction : NewPlayerGroupAction
{
    public FsmEvent signUpEvent;
    public FsmEvent exitSignUpEvent;

    protected ModelCarUIInterface car;

    /// <summary>
    /// Each step starts the next from its own completion callback: 0 sets up the car, then 1 loads
    /// the avatar, then index 2 reaches default, which reports completion. Loading is therefore
    /// strictly sequential.
    /// </summary>
    protected override void pageLoading(int _loadItemIdx,System.Action _callback,System.Action<float> _completionRatioCallback)
    {
        switch (_loadItemIdx) {
        case 0:
            CarManager.SetupRaceCar(car.car,(Dictionary<string, object>) NewPlayerGroupAction.newPlayerPack["car"],
                carName => {
                    pageLoading(1,_callback,_completionRatioCallback);
                }
            );

            break;
        case 1:

            ResourcesManager.GetAvatarSprite(NewPlayerGroupAction.newPlayerChosenAvatarID, 
                (_avatarSprite)=>{
                    GameDataManager.GetAvatarDataDict(
                        (avatarDataDict)=>{
                            // Ends as the position of the chosen avatar id in the dictionary's
                            // enumeration order, or the entry count when the id is absent.
                            int avatarIndex = 0;
                            foreach(KeyValuePair<string,object> avatarData in avatarDataDict)
                            {
                                if(avatarData.Key == NewPlayerGroupAction.newPlayerChosenAvatarID)
                                {
                                    break;
                                }
                                avatarIndex++;
                            }
                            MainUIController.Instance.BackgroundController.SetAvatar(_avatarSprite, true);

                            pageLoading(2,_callback,_completionRatioCallback);
                        }
                    );
                },false
            );
            break;
        default:
            if(_callback != null)_callback();
            break;

        }
    }
    /// <summary>
    /// On success the loader page is left in place while signUpEvent moves on. Both failure paths
    /// undo the loader and avatar state before leaving through exitSignUpEvent.
    /// </summary>
    protected void atSignUp(bool _isByFacebook) {
        this.addPage(MainUIController.PageEnum.Loader, null, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
        if (_isByFacebook) {
                signingUpByFacebook((isSuccess) => {
                    if (isSuccess) {
                        changeAction (signUpEvent, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.Default);
                    }
                    else {
                        this.removePage(MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
                        MainUIController.Instance.BackgroundController.AvatarEnterAnim.CurrentStateIndex = 0;
                        changeAction (exitSignUpEvent, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.Default);
                    }
                });

        } else {
            signingUp ((isSuccess) => {
                if (isSuccess) {
                    changeAction (signUpEvent, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.Default);
                }
                else {
                    this.removePage(MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
                    MainUIController.Instance.BackgroundController.AvatarEnterAnim.CurrentStateIndex = 0;
                    changeAction (exitSignUpEvent, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.Default);
                }
            });
        }
    }
    protected override void firstPageEntering() 
    {
        var confirmPanel = (PlayerConfirmationPanel)(MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PlayerConfirmation));

        ModelCar newCar = CarRoomController.Instance.CreateModelCar();
        newCar.gameObject.SetLayerRecursively(MainUIController.Instance.Main3DCamera.gameObject.layer);
        this.car = CarRoomController.Instance.CreateModelCarUIInterface(newCar);

        // Passes the stored name, an empty second text and the preview car; the avatar animation
        // starts from state 0 so the enter animation can request state 1.
        confirmPanel.SetStartingState(NewPlayerGroupAction.newPlayerName,string.Empty,car, MainUIController.Instance.Main3DCamera);
        MainUIController.Instance.BackgroundController.AvatarEnterAnim.CurrentStateIndex = 0;

        confirmPanel.onConfirm =()=>{
            atSignUp(false);
        };

        confirmPanel.onConfirmByFacebook = () => {
            atSignUp(true);
        };


        confirmPanel.ButtonList[0].onClick.AddListener(()=>{
            pageBacked();
        });
        confirmPanel.OnClickBackButton =pageBacked;
        confirmPanel.PlayAnimation(0, true);

        // The completion runs once the chained loading has finished, so the enter animation and
        // avatar entrance wait for the car and avatar to be ready.
        this.pageLoading(() => {
            confirmPanel.PlayViewEnterAnimation();
            MainUIController.Instance.BackgroundController.AvatarEnterAnim.RequestedStateIndex = 1;
        });
        base.firstPageEntering();
    }
    /// <summary>
    /// Destroys the preview car created in firstPageEntering; a new one is built on each entry.
    /// </summary>
    public override void OnExit() 
    {
        GameObject.Destroy(car.gameObject);
        base.OnExit();
    }
    protected override void atBeginLeave(string _executingEvent) 
    {
        // Asks the avatar entrance animation to go back to state 0 before the base leave handling
        // runs.
        MainUIController.Instance.BackgroundController.AvatarEnterAnim.RequestedStateIndex = 0;
        base.atBeginLeave(_executingEvent);

    }

}
