/*
 * Runs the 3D car-selection world: it creates a CarSelect3DWorld, feeds the panel's drag, scale,
 * rotate and tap gestures into it, and sends the world's focus, select and add-car events back to
 * the panel and the FSM variables. Focusing a car updates selectedCarID and the pending
 * toBeSelectedCarID and shows its details. Selecting a car, or pressing the panel's edit button,
 * goes to the editor, while the select button checks the car and either starts a race or goes
 * back. Adding or renaming a car goes through the customization API behind a loader page. The
 * inherited startedRace flag makes the world callbacks ignore input once a race start is underway,
 * and the main 3D camera stays off from page entry until OnExit.
 */
using UnityEngine;
using System;
using HutongGames.PlayMaker;
using System.Collections.Generic;
using LogicalClasses;
using Twitchy.Localization;

using TouchScript.Gestures;

[ActionCategory("GameUI")]
public class RaceCarSelect3DWorldAction : RaceCarSelectGroupAction
{
	#region ENData define
	[UIHint(UIHint.Variable)]
	public FsmString raceEntryAction;
	[UIHint(UIHint.Variable)]
	public FsmInt selectedCar;

	[UIHint(UIHint.Variable)]
	public FsmString editCarID;

	[UIHint(UIHint.FsmEvent)]
	public FsmEvent selectEvent;
	[UIHint(UIHint.FsmEvent)]
	public FsmEvent editEvent;

	#endregion

	/// <summary>
	/// Holds the player's cars keyed by car ID, as returned by GetCarList; its enumeration order
	/// gives the index written to selectedCar.
	/// </summary>
	protected Dictionary<string, Dictionary<string, string>> carsDatas;
	protected CarSelect3DWorldPanel carSelect3DWorldPanel;
	protected CarSelect3DWorld world;

	/// <summary>
	/// Called on first entry and again after a car is added. Panel and world delegates are set with
	/// =, so a rebuild replaces them rather than stacking them.
	/// </summary>
	protected void CreateWorld() {
    world = CarRoomController.AcceptCreateCarSelect3DWorld();

    carSelect3DWorldPanel.onDrag = world.HandleOnDrag;
    carSelect3DWorldPanel.onEndDrag = world.HandleOnEndDrag;

    carSelect3DWorldPanel.onScaled = world.HandleScaled;
    carSelect3DWorldPanel.onScaleEnd = world.HandleScaleEnd;

    carSelect3DWorldPanel.onRotated = world.HandleRotated;
    carSelect3DWorldPanel.onRotateEnd = world.HandleRotateEnd;

    carSelect3DWorldPanel.onTapped = world.HandleTapped;

    // Name editing is wired only when the EDIT_CAR_NAME function is unlocked; otherwise the
    // panel's edit control is disabled.
    if(GameDataManager.SystemSettingManager.CheckFunctionUnlock("EDIT_CAR_NAME"))
      carSelect3DWorldPanel.OnCarNameEdited = atCarNameEdited;
    else
      carSelect3DWorldPanel.DisableCarNameEdit();

    carSelect3DWorldPanel.OnClickInternalPanelButton = handleOnClickCarDetailPanelBtn;

		world.onScalingStarted = carSelect3DWorldPanel.HandleOnWorldScalingStarted;
		world.onScalingCompleted = carSelect3DWorldPanel.HandleOnWorldScalingCompleted;

		// Unless a race start is underway, focusing a car makes it both the FSM selection and the
		// pending choice, then shows its details.
		world.onCarFocused = (string _carID) => {
      if(startedRace == true)
          return;
			selectedCarID.Value = _carID;
			toBeSelectedCarID = _carID;

      RaceCarData raceCarData = GameDataManager.PlayerDataManager.GetRaceCarData(_carID);
      carSelect3DWorldPanel.AcceptShowCarDetail(raceCarData, false);
		};
    world.onCarSelected = (string _carID) =>
    {
      // Selecting a car is ignored until the tutorial is done, and again once a race start is
      // underway.
      if(!GameDataManager.PlayerDataManager.TutorialDone)
        return;
      if(startedRace == true)
          return;

			// selectedCar gets the car's position in carsDatas enumeration order; with keys A, B,
			// C and _carID B it becomes 1. If the ID isn't found, the old value stays.
			int i = 0;
			foreach(KeyValuePair<string, Dictionary<string, string>> item in carsDatas) {
				if(item.Key == _carID) {
					selectedCar.Value = i;
					break;
				}
				i++;
			}

      selectedCarID.Value = _carID;
      toBeSelectedCarID  = _carID;

      atEditeCar();
    };
    world.onAddCarSlotFocused = (int _addCarSlotIdx) => {
			if(startedRace == true)
					return;
							
      carSelect3DWorldPanel.AcceptWorldAddCarSlotFocused();
    };

		world.onMoving = carSelect3DWorldPanel.HandleOnWorldMoving;

		world.onAddCar = atAddCar;
		#region test code of adding car
			Dictionary<string, Dictionary<string, string>> d = GameDataManager.PlayerDataManager.GetCarList();
			int target_car_number = d.Count - PlayerData.MyPlayer.Cars.Count;
			for(int i = 0; i < target_car_number; i ++) {
				PlayerData.MyPlayer.Cars.Add(new CarData(UnityEngine.Random.Range(0, 50).ToString(), UnityEngine.Random.Range(0, 50), UnityEngine.Random.Range(0, 50), UnityEngine.Random.Range(0, 50), UnityEngine.Random.Range(0, 50), UnityEngine.Random.Range(0, 50), UnityEngine.Random.Range(0, 50), "Car00" + PlayerData.MyPlayer.Cars.Count));
			}
		#endregion

		// carsDatas is replaced on each CreateWorld call and the world is built from it, with
		// atWorldCreated as the completion callback.
		carsDatas = d;

		world.AcceptStartSquareSpiralBasedWorld(
      carsDatas,
      atWorldCreated
    );

    carSelect3DWorldPanel.PlayViewEnterAnimation();

  }

  protected override void firstPageEntering()
  {
  	carSelect3DWorldPanel = ((CarSelect3DWorldPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.CarSelect3DWorld));
    carSelect3DWorldPanel.SetSelectMode();
    carSelect3DWorldPanel.MenuBackButtonHandled = true;
    // Removing the handler before adding it keeps a single pageBacked subscription when the page
    // is entered again.
    carSelect3DWorldPanel.OnClickBackButton -= pageBacked;
    carSelect3DWorldPanel.OnClickBackButton += pageBacked;
    // The curtain starts with the last main background sprite; atBeginLeave and atAddCar switch it
    // back to the panel's original sprite.
    carSelect3DWorldPanel.SetCurtainSprite(MainUIController.Instance.BackgroundController.LastMainBGSprite);

    // The main 3D camera is turned off while the selection world is shown and is turned back on in
    // OnExit.
    MainUIController.Instance.Main3DCamera.gameObject.SetActive(false);

    checkgateIsGroupSet(() => {
      CreateWorld();
    });

    // raceGroup values 0, 1 and 2 map to the story, activity and PVC modes; any other value leaves
    // raceMode as it was.
    if(raceGroup.Value == 0)
    		raceMode = RaceMode.STORY;
    else if(raceGroup.Value == 1)
    		raceMode = RaceMode.ACTIVITY;
    else if(raceGroup.Value == 2)
    		raceMode = RaceMode.PVC;

    base.firstPageEntering();
  }

	protected void atCarNameEdited(string _newName) {
		// The inner dictionary is the one held in carsDatas, so writing the new name below also
		// changes the cached data that is sent to UpdateCar. This line throws if selectedCarID
		// isn't a key of carsDatas.
		Dictionary<string, string> carPartIdDict = carsDatas[selectedCarID.Value];
		string origin_name = carPartIdDict["name"];
		
		// An unchanged name sends no request and only resets the label from the stored car data.
		if(origin_name == _newName) {
			RaceCarData raceCarData = GameDataManager.PlayerDataManager.GetRaceCarData(selectedCarID.Value);
			carSelect3DWorldPanel.SetCarName(raceCarData.Name);
			return;
		}
		
		carPartIdDict["name"] = _newName;
		// The update starts from the loader page's callback. The name label is refreshed only on
		// success, and the loader is removed either way.
		addPage(MainUIController.PageEnum.Loader, () => {
			CustomizationAPIHandler.UpdateCar(selectedCarID.Value, carPartIdDict, (bool _isSuccess) => {
				if(_isSuccess == true ) {
					RaceCarData raceCarData = GameDataManager.PlayerDataManager.GetRaceCarData(selectedCarID.Value);
					carSelect3DWorldPanel.SetCarName(raceCarData.Name);
				}
				else
				{
				}
				removePage(MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
			});
		}, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
		
	}

  protected void handleOnClickCarDetailPanelBtn(int _idx)
  {
    // Only button 0 (edit) and button 5 (select) are handled; other indices do nothing.
    if(_idx == 0)
    		atEditeCar();
    else if(_idx == 5)
    		atSelectCar();
  }

  private void atEditeCar()
  {
    // The editor gets the pending choice, which is not necessarily the committed selectedCarID;
    // the analytics call records whether that car is the main car.
    editCarID.Value = toBeSelectedCarID;
    changeGroupAction(0, MainUIController.ChangePanelSubmission.ChangeActionFlag.Default);

    FlurryTopManager.LogClickEditCarBtn("Race",(GameDataManager.PlayerDataManager.MainCarId == editCarID.Value));
  }
  
	protected void atWorldCreated() {
    // Runs once the world has been built and focuses the pending car choice.
    world.AcceptFocusCarImmediately(toBeSelectedCarID);
	}

	protected void atAddCar() {
		// Adding a car is ignored once a race start is underway.
		if(startedRace == true) return;

		// The new car's parts come from the player's free parts and are sent to CreateCar under a
		// loader page.
		Dictionary<string, string> carPartIdDict = GameDataManager.PlayerDataManager.CreateCarFromFreeParts();
		
		addPage(MainUIController.PageEnum.Loader, null, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
		CustomizationAPIHandler.CreateCar(carPartIdDict, (bool _isSuccess) => {
			if(_isSuccess == true ) {
				carSelect3DWorldPanel.SetCurtainSprite(carSelect3DWorldPanel.CurtainOriginalSprite);
				// On success the curtain hides a full rebuild: the old world ends, CreateWorld
				// reloads carsDatas, and the car at the last index is focused, for example index 3
				// when four cars are listed. The loader is removed whether or not creation
				// succeeded.
				carSelect3DWorldPanel.ShowOrHideCurtain(true, ()=> {
					world.AcceptEndWorld();
					CreateWorld();
					world.AcceptFocusCarImmediately(carsDatas.Count-1);
					carSelect3DWorldPanel.AtWorldAddCar();
				});
			}
			removePage(MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
		});
	}

	protected void atSelectCar() {
		// The checks run inside the loader page's callback, and each failure popup removes the
		// loader when it is answered.
		addPage(MainUIController.PageEnum.Loader, () => {
			Dictionary<string, string> carPartIdDict = GameDataManager.PlayerDataManager.GetCarPartIdDict(toBeSelectedCarID);
			// A car must first be raceable and then pass the race restriction check for the
			// current mode and stage; a null or empty message means it passes.
			bool carCompleted = CarRoomController.CheckIsCarRaceable(carPartIdDict);
			if(carCompleted == true) {
        string errorMsg = StageDataManager.CheckRaceRestriction(raceMode, stageIDSelected.Value, selectedCarID.Value);
				if(Util.IsNullOrEmpty(errorMsg)) {
					// Commits the pending choice. When the page was entered from the stage menu,
					// it starts the race with the car's coin, exp and gift factors as extra data;
					// otherwise it simply goes back.
					selectedCarID.Value = toBeSelectedCarID;
          if(raceEntryAction.Value == "StageMenu")
          {
            RaceCarData raceCarData = GameDataManager.PlayerDataManager.GetRaceCarData(selectedCarID.Value);
            CarSpecs carSpec = new CarSpecs(raceCarData,GameDataManager.PartsDataManager.RaceStaticFactors);
            Dictionary<string,object> extraData = new Dictionary<string, object>();
            extraData.Add("coinfactor",carSpec.coinFactor);
            extraData.Add("expfactor", carSpec.expFactor);
            extraData.Add("itemfactor", carSpec.giftFactor);
            atStartRace(selectEvent, extraData);
          }
          else
            pageBacked();
				}
				else {
					PopupPanel popup = PopupController.AddMessagePopup(" ", errorMsg);
					popup.onResponded = (PopupPanel.ResponseEnum _respond) => {
						removePage(MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
					};
				}
			}
			else {
				PopupPanel popup = PopupController.AddMessagePopup(" ", TwitchyDynamicLocalizer.Get("CAT_NOT_RACEABLE"));
				popup.onResponded = (PopupPanel.ResponseEnum _respond) => {
					removePage(MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
				};
			}
		}, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
	}

	protected override void atBeginLeave(string _executingEvent) {
		// Restores the curtain's original sprite before leaving.
		carSelect3DWorldPanel.SetCurtainSprite(carSelect3DWorldPanel.CurtainOriginalSprite);

		base.atBeginLeave(_executingEvent);
	}

  public override void OnExit() {

		// Ends the world before re-enabling the main camera that firstPageEntering switched off.
		world.AcceptEndWorld();

    MainUIController.Instance.Main3DCamera.gameObject.SetActive(true);

    base.OnExit();
  }

	public override void OnEnter()
	{
		base.OnEnter();

		// Selection lighting is applied after the base entry work.
		LightingController.SetSelectCar();
	}

}
