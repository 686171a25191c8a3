/*
 * Shows the details of the candidate car in the car room and lets the player select it or open
 * painting. First entry caches the panel and the player's car list. MoveToCarSelectPage then fills
 * the panel, wires the drag, tap and button handlers, and positions the camera and model.
 * Selecting checks that the car is raceable and routes by the state the car-select group was
 * entered from. Dragging spins the car and its shadow together, and leaving sets idle animations
 * according to the event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using HutongGames.PlayMaker;
using FBWrapper.JSON;
using IGG;

/// <summary>
/// Change car detail action.
/// </summary>
[ActionCategory("GameUI")]
public class RaceCarDetailAction : RaceCarSelectGroupAction {
	#region FSMVariables
	/// <summary>
	/// The selected car.
	/// </summary>
	[UIHint(UIHint.Variable)]
	public FsmInt selectedCar;
	/// <summary>
	/// The edit car identifier.
	/// </summary>
	[UIHint(UIHint.Variable)]
	public FsmString editCarID;
	/// <summary>
	/// The select events.
	/// </summary>
	[UIHint(UIHint.FsmEvent)]
	public FsmEvent[] selectEvents;
	/// <summary>
	/// The mod event.
	/// </summary>
	[UIHint(UIHint.FsmEvent)]
	public FsmEvent modEvent;
	#endregion
	#region variable
	/// <summary>
	/// The player's car list, keyed by car id, is loaded on first entry and indexed with
	/// toBeSelectedCarID.
	/// </summary>
	protected Dictionary<string, Dictionary<string, string>> carsDatas;
	#endregion
	#region constant
	#endregion
	#region view component
	/// <summary>
	/// The car panel.
	/// </summary>
	protected RaceCarDetailPanel carDetailPanel;
	#endregion
	protected bool isCarReady;
	protected Action onCarReady;

	protected virtual void MoveToCarSelectPage () {
		var toBeSelectedCarData = GameDataManager.PlayerDataManager.GetRaceCarData(carsDatas[toBeSelectedCarID]);
		carDetailPanel.SetPartsData(selectedCar.Value, toBeSelectedCarData);
		// Plain assignment replaces any earlier back handler, so it needs no removal.
		carDetailPanel.OnClickBackButton = pageBacked;
		// The handlers are removed before being added, so each page entry keeps a single
		// subscription on the panel.
		carDetailPanel.onCarDrag -= handleOnCarDrag;
		carDetailPanel.onCarDrag += handleOnCarDrag;
		carDetailPanel.onCarEndDrag -= handleOnCarEndDrag;
		carDetailPanel.onCarEndDrag += handleOnCarEndDrag;
		carDetailPanel.onCarTapped -= handleOnCarTapped;
		carDetailPanel.onCarTapped += handleOnCarTapped;
		carDetailPanel.OnClickPanelButton -= handleOnClickCarDetailPanelBtn;
		carDetailPanel.OnClickPanelButton += handleOnClickCarDetailPanelBtn;
		carDetailPanel.PlayViewEnterAnimation();
		carDetailPanel.PlayAnimation((int)RaceCarDetailPanel.AnimStateIndex.Enter, true);
		CarRoomController.Instance.ShowCar();
		CarRoomController.Instance.SelelctAllCarPart();

		// Coming from TypeSelect, the model is not rebuilt: the camera eases to the whole-car view
		// over 0.5 and the shadow animates. From anywhere else the camera snaps with zero
		// duration, the model animation resets to 0, and state 1 is requested only once the car
		// model has been set up.
		if (MainUIController.Instance.UIFsm.Fsm.PreviousActiveState.Name == "TypeSelect") {
			CarRoomController.Instance.LookAtFreely (CustomizingRoom.CameraPointID.WholeCar, 0.5f);
			CarRoomController.Instance.CustomModelCarUIInterface.CarShadow.anims[1].RequestedStateIndex = 1;
		} else {
			CarRoomController.Instance.LookAt((int)CustomizingRoom.CameraPointID.WholeCar, 0f);
			CarRoomController.Instance.CustomModelCarUIInterface.Anims [0].CurrentStateIndex = 0;
			CarManager.SetupPlayerCar (CarRoomController.Instance.CustomModelCar, toBeSelectedCarID, delegate(string carName) {
				CarRoomController.Instance.CustomModelCarUIInterface.Anims [0].RequestedStateIndex = 1;
			}); 
		}

	}
	protected void atSelectCar () {
		// Everything runs after the Loader page is added; selectedCarID changes only when the
		// candidate car is raceable.
		addPage(MainUIController.PageEnum.Loader, () => {
			var carPartIdDict = GameDataManager.PlayerDataManager.GetCarPartIdDict(toBeSelectedCarID);
			var onEnterGroupState = groupEntryDict["RaceCarSelect3DWorld"].Name;
			if (CarRoomController.CheckIsCarRaceable(carPartIdDict)) {
				selectedCarID.Value = toBeSelectedCarID;
				// Routing needs selectEvents to hold at least three entries: StageMenu starts a
				// race with event 0, Pvp uses event 1, and PvpTrackInfo uses event 2. Any other
				// entry state name takes no further step.
				if (onEnterGroupState == "StageMenu") {
					var raceCarData = GameDataManager.PlayerDataManager.GetRaceCarData(selectedCarID.Value);
					var raceCarSpecs = new CarSpecs(raceCarData, GameDataManager.PartsDataManager.RaceStaticFactors);
					// Passes the car's coin, experience and gift factors, with the gift factor
					// under the itemfactor key.
					var callbackParam = new Dictionary<string, object> {
					{"coinfactor", raceCarSpecs.coinFactor},
					{"expfactor", raceCarSpecs.expFactor},
					{"itemfactor", raceCarSpecs.giftFactor}
					};
					atStartRace(selectEvents[0], callbackParam);
				} else if (onEnterGroupState == "Pvp") {
					changeAction(selectEvents[1]);
				} else if (onEnterGroupState == "PvpTrackInfo") {
					changeAction(selectEvents[2]);
				}
			} else {
				// The Loader is swapped for the not-raceable popup, which closes on its back
				// button, a selection, or a dim background tap.
				swapPage(MainUIController.PageEnum.CarNotRaceablePopPanel, MainUIController.PageEnum.Loader, () => {
					Action popPanelBack = () => {
						removePage(MainUIController.PageEnum.CarNotRaceablePopPanel, _changeActionFlag: MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
					};
					var confirmPopPanel = (ConfirmPopPanel)(MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.CarNotRaceablePopPanel));
					var popPanelDimBackground = (PopPanelDimBackgroundPanel)(MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PopPanelDimBackground));
					confirmPopPanel.OnClickBackButton += popPanelBack;
					confirmPopPanel.onSelected += _isSelected => {
						popPanelBack();
					};
					popPanelDimBackground.OnClickDimBackground  += popPanelBack;
				}, _changeActionFlag: MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
			}
		}, _changeActionFlag: MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
	}

	#region MonoBehavior
	/// <summary>
	/// Group-internal events and ordinary exits request the model's Idle animation. The mod event
	/// instead idles the shadow's second animation and leaves the model's animation as it is.
	/// </summary>
	protected override void atBeginLeave(string _executingEvent)
	{
		if (checkExecutedEventIsGroupInternal(_executingEvent)) {
			CarRoomController.Instance.CustomModelCarUIInterface.Anims[0].RequestedStateIndex = (int)CustomizingRoom.VoxelCarUIInterface.AnimStateIndex.Idle;
		} else if (_executingEvent == modEvent.Name) {
			CarRoomController.Instance.CustomModelCarUIInterface.CarShadow.anims[1].RequestedStateIndex = (int)VoxelCarShadowController.AnimStateIndex.Idle;
		} else {
			CarRoomController.Instance.CustomModelCarUIInterface.Anims[0].RequestedStateIndex = (int)CustomizingRoom.VoxelCarUIInterface.AnimStateIndex.Idle;
		}
		base.atBeginLeave(_executingEvent);
	}
	protected override void firstPageEntering() {
		carDetailPanel = (RaceCarDetailPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.RaceCarDetail);
		// Both the panel and the car list must be set before MoveToCarSelectPage, which reads
		// them.
		carsDatas = GameDataManager.PlayerDataManager.GetCarList();
		MoveToCarSelectPage();
		base.firstPageEntering();
	}
	#endregion
	protected void handleOnClickCarDetailPanelBtn (int _idx) {
		switch (_idx) {
			case (int)RaceCarDetailPanel.ButtonID.Select:
				atSelectCar();
				break;
			case (int)RaceCarDetailPanel.ButtonID.Paint:
				// The paint path passes the candidate car, not the selected one, through
				// editCarID.
				editCarID.Value = toBeSelectedCarID;
				changeAction(modEvent);
				break;
			default:
				break;
		}
	}
	public override void OnEnter ()
	{
		base.OnEnter ();
		// Resets the car and shadow yaw on each entry, so rotation from earlier drags does not
		// carry over.
		CarRoomController.Instance.CustomModelCarUIInterface.CarShadow.gameObject.SetActive (true);
		CarRoomController.Instance.CustomModelCar.transform.localEulerAngles = Vector3.zero;
		CarRoomController.Instance.CustomModelCarUIInterface.CarShadow.transform.localEulerAngles = Vector3.zero;
	}
	protected void handleOnCarDrag (Vector2 _drag) {
		Transform carTransform = CarRoomController.Instance.CustomModelCar.transform;
		Transform carShadowTransform = CarRoomController.Instance.CustomModelCarUIInterface.CarShadow.transform;
		// A drag across the full screen width turns the car by 360 degrees, and rightward drags
		// give a negative yaw; on a 1080-wide screen a drag of 270 gives -90. The shadow gets the
		// same angle so it stays aligned.
		float angle = -_drag.x / (float)Screen.width * 360f;
		carTransform.localEulerAngles = new Vector3(carTransform.localEulerAngles.x, carTransform.localEulerAngles.y + angle, carTransform.localEulerAngles.z);
		carShadowTransform.localEulerAngles = new Vector3(carShadowTransform.localEulerAngles.x, carShadowTransform.localEulerAngles.y + angle, carShadowTransform.localEulerAngles.z);
	}
	protected void handleOnCarEndDrag (Vector2 _drag) {
		
	}
	protected void handleOnCarTapped () {
		// Tapping the car does the same as the Select button.
		atSelectCar();
	}
}
