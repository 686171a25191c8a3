/*
 * Drives the PvP track info page and the step that leaves a race group. PvpTrackInfoAction
 * subscribes to its panel on first entry and runs a chained load of the track minimap and the
 * group check. It then fills the panel and sets up the player and opponent cars held in static
 * members of PvpGroupAction, and OnExit removes the same subscriptions. The start button checks
 * that the car is raceable and meets the stage restriction before moving to the first group
 * action. LeaveRaceAction picks a return event from its group's recorded entry state.
 */
using System;
using System.Collections.Generic;
using Meta.Anime;
using UnityEngine;
using HutongGames.PlayMaker;
using FBWrapper.JSON;

[ActionCategory("GameUI")]
public class PvpTrackInfoAction : PvpGroupAction {
	#region constant
	protected Sprite trackMiniMapSpr;
	#endregion
	#region view component
	protected PvpTrackInfoPanel pvpTrackInfoPanel;
	#endregion
	#region FSMVariables
	/// <summary>
	/// The change car event.
	/// </summary>
	[UIHint(UIHint.FsmEvent)]
	public FsmEvent changeCarEvent;
	/// <summary>
	/// The lane index of the player's car.
	/// </summary>
	[UIHint(UIHint.Variable)]
	public FsmInt playerCarIndex;
	#endregion

	/// <summary>
	/// Each index is one loading step whose async callback calls pageLoading again with the next
	/// index, so the steps run strictly in order. Step 0 fetches the minimap for the race data's
	/// track_id, step 1 waits for the group check, and any later index ends the chain by calling
	/// _callback. Starting from 0, the trace is 0, 1, 2, then _callback.
	/// </summary>
	protected override void pageLoading (int _loadItemIdx, Action _callback, Action<float> _completionRatioCallback) {
		switch (_loadItemIdx) {
			case 0 :
				ResourcesManager.GetTrackMiniMapSprite((string)pvpRaceData["track_id"], 
					(_stageTrackMiniMapSpr) => {
						trackMiniMapSpr = _stageTrackMiniMapSpr;
						pageLoading(_loadItemIdx + 1, _callback, _completionRatioCallback);
					}
				);
				break;
			case 1:
				checkgateIsGroupSet(() => {
					pageLoading(_loadItemIdx + 1, _callback, _completionRatioCallback);
				});
				break;
			default :
				if (_callback != null) {
					_callback();
				}
				break;
		}
	}

	protected void atStartPvpRace () {
		// All checks run inside the callback for adding the Loader page, so the loader is on
		// screen while they run; each failure path below removes or swaps it out.
		addPage(MainUIController.PageEnum.Loader, () => {
			var carPartIdDict = GameDataManager.PlayerDataManager.GetCarPartIdDict(selectedCarID.Value);
			if (CarRoomController.CheckIsCarRaceable(carPartIdDict)) {
				var notRaceable = StageDataManager.CheckRaceRestriction(RaceMode.PVC, stageIDSelected.Value, selectedCarID.Value);
				if (Util.IsNullOrEmpty(notRaceable)) {	// 符合比賽規定
					startPVCRace(stageIDSelected.Value,
						(_isRaceStartable, _data) => {
							if (_isRaceStartable) {
								changeGroupAction(0, MainUIController.ChangePanelSubmission.ChangeActionFlag.HideMenuPair);
							} else {
								removePage(MainUIController.PageEnum.Loader, _changeActionFlag: MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
								pvpTrackInfoPanel.InternalButtonAry[2].AtExit();
							}
						}
					);
				} else {	// 不符合比賽規定
					var popup = PopupController.AddMessagePopup(" ", notRaceable);
					popup.onResponded = respond => {
						removePage(MainUIController.PageEnum.Loader, _changeActionFlag: MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
					};
				}
			} else {
				// The Loader is swapped for the not-raceable popup. Its back button, any
				// selection, or a tap on the dim background each close it through popPanelBack.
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
	protected override void firstPageEntering () {
		pvpTrackInfoPanel = (PvpTrackInfoPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PvpTrackInfo);

		pvpTrackInfoPanel.OnClickPanelButton += handleOnClickPvpTrackInfoPanelBtn;
		pvpTrackInfoPanel.OnClickBackButton += pageBacked;
		pvpTrackInfoPanel.OnChangeLane += handleOnClickChangeLane;
		pvpTrackInfoPanel.PlayAnimation((int)PvpTrackInfoPanel.AnimStateIndex.Enter, _isCompleteImmediately: true);
		// The car button subscription and the panel data wait for loading to finish, while the
		// label animation and timer subscription after this call take effect at once.
		pageLoading(() => {
			PvpGroupAction.pvpGroupLabelPanel.OnClickCarBtns += handleOnClickCarBtns;
			ReloadExpiredTimerAndRound();

			pvpTrackInfoPanel.SetPartsData(PvpGroupAction.pvpRaceData, trackMiniMapSpr);

			// When returning from inside the group straight from the Pvp state, the cars are left
			// untouched. Otherwise the player car replays its enter animation, and the opponent is
			// replayed only if the shown index already matches the selected one, else it is
			// reloaded. Entering from outside resets both cars, loads the player's selected car,
			// then names it and brings in the opponent.
			if (checkLastStateActionIsGroup()) {
				if (MainUIController.Instance.UIFsm.Fsm.PreviousActiveState.Name == "Pvp") {
				} else {
					PvpGroupAction.pvpWorld.Cars [0].Anims [0].RequestedStateIndex = enterAnimIdx;
					if (PvpGroupAction.opponentSelectedIdxCarShown == PvpGroupAction.opponenetSelectedIdx) {
						PvpGroupAction.pvpWorld.Cars [1].Anims [0].RequestedStateIndex = enterAnimIdx;
					} else {
						changeOpponentCar(PvpGroupAction.opponenetSelectedIdx);
					}
				}
			} else {
				PvpGroupAction.pvpWorld.Cars [0].Anims [0].CurrentStateIndex = 0;
				PvpGroupAction.pvpWorld.Cars [1].Anims [0].CurrentStateIndex = 0;
				//更換為玩家所選角色
				CarManager.SetupPlayerCar(PvpGroupAction.pvpWorld.Cars [0].car, selectedCarID.Value, (carName) => {
					PvpGroupAction.pvpGroupLabelPanel.LeftName.text = carName;
					PvpGroupAction.pvpWorld.Cars [0].Anims [0].RequestedStateIndex = enterAnimIdx;
					changeOpponentCar(PvpGroupAction.opponenetSelectedIdx);
				}); 


			}
			pvpTrackInfoPanel.PlayViewEnterAnimation ();
			// The lane toggle is on exactly when playerCarIndex is 1, matching
			// handleOnClickChangeLane.
			pvpTrackInfoPanel.SetChangeLane(playerCarIndex.Value == 1);
		}, null);
		PvpGroupAction.pvpGroupLabelPanel.PlayAnimation (enterAnimIdx, false);
		PvpGroupAction.pvpGroupLabelPanel.onExpiredTimer += SetNoTicketRecord;
		base.firstPageEntering ();
	}
	/// <summary>
	/// Removes exactly the handlers added in firstPageEntering; removing a delegate that was never
	/// added does nothing, so this holds even if loading had not finished.
	/// </summary>
	public override void OnExit () {
		PvpGroupAction.pvpGroupLabelPanel.OnClickCarBtns -= handleOnClickCarBtns;
		PvpGroupAction.pvpGroupLabelPanel.onExpiredTimer -= SetNoTicketRecord;
		pvpTrackInfoPanel.OnClickPanelButton -= handleOnClickPvpTrackInfoPanelBtn;
		pvpTrackInfoPanel.OnClickBackButton -= pageBacked;
		pvpTrackInfoPanel.OnChangeLane -= handleOnClickChangeLane;
		base.OnExit ();
	}
	public override void OnEnter () {
		base.OnEnter ();
		LightingController.SetPvcPreview ();
	}
	protected void handleOnClickPvpTrackInfoPanelBtn (int _idx) {
		switch (_idx) {
			case (int)PvpTrackInfoPanel.ButtonID.StartPvc:
				atStartPvpRace();
				break;
			default:
				break;
		}
	}
	protected void handleOnClickCarBtns (int _idx) {
		switch (_idx) {
			case (byte)PvpGroupLabelPanel.LeftCarButtonControls.UpgradeCarButton:
				changeAction(changeCarEvent);
				break;
			case (byte)PvpGroupLabelPanel.RightCarButtonControls.RightUpgradeCarButton:
				// Records which opponent the info view should show before switching to group
				// action 1.
				PvpGroupAction.opponenetInfoSelectedIdx = PvpGroupAction.opponenetSelectedIdx;
				changeGroupAction(1, MainUIController.ChangePanelSubmission.ChangeActionFlag.Default);
				break;
			default:
				break;
		}
	}
	/// <summary>
	/// Calls _callback synchronously with true and an empty dictionary; no request is made and
	/// _pvcID is not read, so atStartPvpRace always takes its success branch.
	/// </summary>
	protected void startPVCRace (string _pvcID, Action<bool, Dictionary<string, object>> _callback) {
		_callback(true, new Dictionary<string, object>());
	}
	#region checkerDelegate
	/// <summary>
	/// Expiry of the group label timer backs out of this page.
	/// </summary>
	protected override void SetNoTicketRecord()
	{
		pageBacked();
	}
	#endregion
	private void handleOnClickChangeLane(bool isOn)
	{
		playerCarIndex.Value = isOn ? 1 : 0;
	}
}

/// <summary>
/// Compares the name of the state recorded as the group entry under raceGroupEntryStateName with
/// pvpEnterGroupState. With the defaults, an entry of PvpConfirm sends returnToPvp, and any other
/// name sends returnToRace.
/// </summary>
[ActionCategory("GameUI")]
public class LeaveRaceAction : RaceGroupAction {
	#region FSMVariables
	[UIHint(UIHint.FsmEvent)]
	public FsmEvent returnToRace;
	[UIHint(UIHint.FsmEvent)]
	public FsmEvent returnToPvp;
	#endregion
	public string raceGroupEntryStateName = "StoryBeforeRace";
	public string raceEnterGroupState = "RaceSelectCar";
	public string pvpEnterGroupState = "PvpConfirm";
	protected override void firstPageEntering () {
		#region GroupEntry

		if (groupEntryDict[raceGroupEntryStateName].Name == pvpEnterGroupState) {
			changeAction(returnToPvp);
		} else {
			changeAction(returnToRace);
		}
		#endregion
		base.firstPageEntering ();
	}
}
