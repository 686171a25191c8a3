/*
 * Drives the car detail page of the customizing room as a PlayMaker action in the "GameUI"
 * category. On first page entry it fetches the car detail panel, moves the camera, and sets the
 * revert, set-as-main and delete buttons by comparing the modified car detail with the original.
 * It then plays the car animation and hooks the panel's drag, tap and button events. Dragging
 * rotates the car and its shadow together. Panel buttons lead back, to the inventory, to a delete
 * confirmation popup, to reverting modifications, or to setting the main car.
 */
using UnityEngine;
using System.Collections.Generic;
using Twitchy;
using Twitchy.UI;
using Twitchy.Iterators;
using Twitchy.Events;
using Twitchy.Localization;
using SimpleGear.Graphic;
using HutongGames.PlayMaker;

[ActionCategory("GameUI")]
public class CarSelectAction:CarEditGroupAction{
	
	[UIHint(UIHint.Variable)]public FsmString mainCarID;
	[UIHint(UIHint.Variable)]public FsmInt selectedCar;
	[UIHint(UIHint.FsmEvent)]public FsmEvent selectCarEvent;
	[UIHint(UIHint.FsmEvent)]public FsmEvent deleteCarEvent;
	[UIHint(UIHint.FsmEvent)]public FsmEvent inventoryEvent;

	/// <summary>
	/// Filled from the player's car list in firstPageEntering and null before that. Its count gates
	/// both the delete button and the delete popup.
	/// </summary>
	protected Dictionary<string, Dictionary<string, string>> carsDatas;
	protected CarDetailPanel carDetailPanel;
	
	/// <summary>
	/// Page swapping hands the panel the car's first UI animation, while shadowing or hiding hands
	/// it an empty array.
	/// </summary>
	protected void setCarAnimAsPageSwapping(){
		carDetailPanel.SetAnimations(new TwitchyAnimation[]{
			CarRoomController.Instance.CustomModelCarUIInterface.Anims[0]
		});
	}

	protected void setCarAnimsAsShadowingHiding(){
		carDetailPanel.SetAnimations(new TwitchyAnimation[]{});
	}

	/// <summary>
	/// Coming from another action of the group, only the panel animation is picked, by whether the
	/// previous state was "MaterialDetail". Otherwise the car's enter animation is reset to state 0
	/// and requested to state 1 once the car is ready.
	/// </summary>
	protected void SetCarAnims(){
		var carInterface = CarRoomController.Instance.CustomModelCarUIInterface;
		if(checkLastStateActionIsGroup()){
			if(base.Fsm.PreviousActiveState.Name == "MaterialDetail"){
				setCarAnimAsPageSwapping();
			}else{
				setCarAnimsAsShadowingHiding();
			}
		}else{
			// Captured by the closure so the enter request runs at most once. If isCarReady is
			// already true the lambda runs immediately, and a later onCarReady call then returns
			// early.
			bool isCarEnterAnimDone = false;
			carInterface.Anims[0].CurrentStateIndex = 0;
			System.Action onCarEnterBegin = ()=>{
				if(isCarEnterAnimDone){return;}
				isCarEnterAnimDone = true;
				carInterface.Anims[0].CurrentStateIndex = 0;
				carInterface.Anims[0].RequestedStateIndex = 1;
			};

			onCarReady = onCarEnterBegin;
			if(isCarReady){
				onCarEnterBegin.Invoke();
			}

			carInterface.Anims[0].AcceptReset();
		}
		// Runs on both paths after the animations are set up.
		CarRoomController.Instance.SelelctAllCarPart();
	}

	protected void DeleteCar(){
		
	}

	/// <summary>
	/// Disables the revert button, then moves the animation from state 1 back to 0. Once that is
	/// reached, the car is rebuilt from originalCarDetail, and the setup callback restores the
	/// modified detail and plays state 1 again.
	/// </summary>
	protected void RevertCarModification(){
		var eastEnterAnim = CarRoomController.Instance.CustomModelCarUIInterface.Anims[0];
		carDetailPanel.SetEnableRevertCarModificationBtn(
			false,
			false
		);
		
		eastEnterAnim.CurrentStateIndex = 1;
		eastEnterAnim.AcceptSetRequestedStateIndex(0,()=>{
			CarManager.SetupPlayerCar(
				CarRoomController.Instance.CustomModelCar,
				CarEditGroupAction.originalCarDetail,
				(string carName)=>{
					// A copy is stored so later edits to the modified detail do not change
					// originalCarDetail.
					SetModifiedCarDetail(new Dictionary<string,string>(CarEditGroupAction.originalCarDetail));
					CarEditGroupAction.partsWithOriCarsRefRemoved = new Dictionary<string,string>();
					eastEnterAnim.RequestedStateIndex = 1;
				}
			);
		});
	}
	
	protected void MoveToCarSelectPage(){
		SetCarAnims();
		// Race data is built from the modified detail, not the saved car.
		var raceCarData = GameDataManager.PlayerDataManager.GetRaceCarData(CarEditGroupAction.ModifiedCarDetail);
		carDetailPanel.SetPartsData(selectedCar.Value,raceCarData);
		
		// The drag, tap and button handlers are removed before being added, so each page entry
		// keeps a single subscription on the panel.
		carDetailPanel.OnClickBackButton = pageBacked;
		carDetailPanel.onCarDrag -= handleOnCarDrag;
		carDetailPanel.onCarDrag += handleOnCarDrag;
		carDetailPanel.onCarEndDrag -= handleOnCarEndDrag;
		carDetailPanel.onCarEndDrag += handleOnCarEndDrag;
		carDetailPanel.onCarTapped -= handleOnCarTapped;
		carDetailPanel.onCarTapped += handleOnCarTapped;
		carDetailPanel.OnClickPanelButton -= handleOnClickCarDetailPanelBtn;
		carDetailPanel.OnClickPanelButton += handleOnClickCarDetailPanelBtn;
		carDetailPanel.PlayViewEnterAnimation();
	}

	/// <summary>
	/// For group-internal events, only the first internal event hides the car animations. Leaving
	/// through an outside event while CarSelect is among this action's pages uses the page-swap
	/// animation instead. Both cases run before the base leave logic.
	/// </summary>
	protected override void atBeginLeave (string _executingEvent){
		if(checkExecutedEventIsGroupInternal(_executingEvent)){
			if(_executingEvent == groupInternalEvents[0].Name){
				setCarAnimsAsShadowingHiding();
			}
		}else if(actionPages.Contains(MainUIController.PageEnum.CarSelect)){
			setCarAnimAsPageSwapping();
		}

		base.atBeginLeave (_executingEvent);
	}

	protected override void firstPageEntering (){
		carDetailPanel = (CarDetailPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.CarDetail);
		carDetailPanel.PlayAnimation(0,true);
		
		checkgateIsGroupSet(()=>{
			if(checkLastStateActionIsGroup()){
				CarRoomController.Instance.LookAtFreely(CustomizingRoom.CameraPointID.WholeCar,0.5f);
			}else{
				CarRoomController.Instance.LookAt(6,0);
			}
			// The revert button is enabled only when at least one value differs between the
			// modified and original detail.
			var carDetailDiff = IteratorGeneral.DictFindValueDiff<string,string>(CarEditGroupAction.ModifiedCarDetail,originalCarDetail);
			carDetailPanel.SetEnableRevertCarModificationBtn(
				carDetailDiff.Length>0,
				true
			);
			carDetailPanel.SetEnableSetAsMainCarBtn(
				mainCarID.Value != selectedCarID.Value && CarRoomController.CheckIsCarRaceable(CarEditGroupAction.ModifiedCarDetail),
				true
			);

			carsDatas = GameDataManager.PlayerDataManager.GetCarList();
			
			MoveToCarSelectPage();

			// With a single car the delete button is not enabled here, so the last car cannot be
			// offered for deletion.
			if(carsDatas.Count > 1){
				carDetailPanel.SetEnableDeleteCarBtn(true,false);
			}
		});

		base.firstPageEntering ();
	}

	/// <summary>
	/// Index 0 goes back, 1 opens the inventory, 2 asks to delete, 3 reverts and 4 sets the main
	/// car.
	/// </summary>
	protected void handleOnClickCarDetailPanelBtn(int _idx){
		if(_idx == 0){
			//back
			changeGroupAction(0);
		}else if(_idx == 1){
			setCarAnimAsPageSwapping();
			changeAction(inventoryEvent);
		}else if(_idx == 2){
			// Repeats the one-car rule, and also covers a click made before carsDatas is loaded.
			if(carsDatas == null || carsDatas.Count <= 1){return;}
			addPage(MainUIController.PageEnum.DeleteCarPopPanel,()=>{
				var deleteConfirmPopup = (ConfirmPopPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.DeleteCarPopPanel);
				deleteConfirmPopup.SetMessage(new string[]{selectedCarID.Value});
				deleteConfirmPopup.onSelected = (bool _isConfirmed)=>{
					if(_isConfirmed){
						// On confirm, the popup is swapped for the Loader page and DeleteCar is
						// passed as the callback.
						swapPage(MainUIController.PageEnum.Loader, MainUIController.PageEnum.DeleteCarPopPanel,null,DeleteCar,MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
					}else{
						removePage(MainUIController.PageEnum.DeleteCarPopPanel,null,MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
					}
				};
			},null,MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
		}else if(_idx == 3){
			RevertCarModification();
		}else if(_idx == 4){
			//set as main car
			if(!CarRoomController.CheckIsCarRaceable(CarEditGroupAction.ModifiedCarDetail)){
				return;
			}else{
				// Writes the FSM variable and disables the button so the same car is not set
				// twice.
				mainCarID.Value = selectedCarID.Value;

				carDetailPanel.SetEnableSetAsMainCarBtn(
					false,
					false
				);
			}
		}
	}

	/// <summary>
	/// Shows the shadow and zeroes both rotations, so dragging always starts from the same facing.
	/// </summary>
	public override void OnEnter ()
	{
		base.OnEnter ();
		CarRoomController.Instance.CustomModelCarUIInterface.CarShadow.gameObject.SetActive(true);
		CarRoomController.Instance.CustomModelCar.transform.localEulerAngles = Vector3.zero;
		CarRoomController.Instance.CustomModelCarUIInterface.CarShadow.transform.localEulerAngles = Vector3.zero;
	}

	/// <summary>
	/// Stores the new name under the "name" key of the modified detail.
	/// </summary>
	protected void atCarNameEdited(string _newName){
		UpdateModifiedCarDetail("name",_newName);
	}

	protected void handleOnCarDrag(Vector2 _drag){
		var carTrans = CarRoomController.Instance.CustomModelCar.transform;
		var carShadowTrans = CarRoomController.Instance.CustomModelCarUIInterface.CarShadow.transform; 

		// A drag across the full screen width turns the car by 360 on its y euler angle. For
		// example, on a 1080-wide screen a 270 drag gives -90. The shadow gets the same delta so
		// it stays aligned with the car.
		var radiansDelta = -(_drag.x / Screen.width) * 360;
		carTrans.localEulerAngles = new Vector3(
			carTrans.localEulerAngles.x,
			carTrans.localEulerAngles.y + radiansDelta,
			carTrans.localEulerAngles.z
		);

		carShadowTrans.localEulerAngles = new Vector3(
			carShadowTrans.localEulerAngles.x,
			carShadowTrans.localEulerAngles.y + radiansDelta,
			carShadowTrans.localEulerAngles.z
		);
	}

	protected void handleOnCarEndDrag(Vector2 _drag){
	}

	/// <summary>
	/// A tap on the car does the same as the back button.
	/// </summary>
	protected void handleOnCarTapped(){
		changeGroupAction(0);
	}

	/// <summary>
	/// Fills the delete popup with the selected car's ID. Confirming swaps to the Loader page and
	/// runs DeleteCar, while cancelling closes the popup.
	/// </summary>
	private void showDeleteCarConfirm(){
		var deleteConfirmPopup = (ConfirmPopPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.DeleteCarPopPanel);
		deleteConfirmPopup.SetMessage(new string[]{selectedCarID.Value});
		deleteConfirmPopup.onSelected = (bool _isConfirmed)=>{
			if(_isConfirmed){
				swapPage(MainUIController.PageEnum.Loader, MainUIController.PageEnum.DeleteCarPopPanel,null,DeleteCar,MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
			}else{
				removePage(MainUIController.PageEnum.DeleteCarPopPanel,null,MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
			}
		};
	}
}
