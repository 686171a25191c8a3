/*
 * Shows a flat car-selection list. It builds one list slot and one model car per player car, and
 * keeps the list index and selectedCarID in step as the panel reports targeting or selection. The
 * panel's enter animation plays only after every car model has been set up. Panel button 0 shows a
 * loader, button 1 moves to the edit-car event, and OnExit destroys the list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using HutongGames.PlayMaker;
using LogicalClasses;
using System.Linq;
using Twitchy.Localization;
using Twitchy.UI;
using Twitchy.Container;

using Twitchy.Item;



[ActionCategory("GameUI")]
public class RaceCarSelectAction : RaceMenuGroupAction
{
	#region ENData define
	[UIHint(UIHint.FsmEvent)]
  public FsmEvent editRaceCarEvent;

	[UIHint(UIHint.FsmEvent)]
	public FsmEvent select;

	#endregion

	protected Dictionary<string, Dictionary<string, string>> carsDatas;
	/// <summary>
	/// Car IDs in carsDatas enumeration order, so a panel index maps directly to an ID.
	/// </summary>
	protected List<string> carsIDs;

	protected CarSelectList carList;

	/// <summary>
	/// Index of the selected car in carsIDs; it keeps its earlier value if selectedCarID matches no
	/// car.
	/// </summary>
	protected int selectedCarNo;

	protected void atStartRace() {
		addPage(MainUIController.PageEnum.Loader, null, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
	}

	protected override void firstPageEntering() {
		StageSelectCarPanelView stageSelectCarPanel = ((StageSelectCarPanelView)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.StageSelectCar));
		// Removing the handler before adding it keeps one click handler across re-entries; the
		// back button is assigned with = for the same effect.
		stageSelectCarPanel.OnClickPanelButton -= handleOnClickStageSelectCarPanelBtn;
		stageSelectCarPanel.OnClickPanelButton += handleOnClickStageSelectCarPanelBtn;

		stageSelectCarPanel.OnClickBackButton = pageBacked;

		stageSelectCarPanel.PlayAnimation(1);
		stageSelectCarPanel.PlayAnimation(0);
		
		carsDatas = GameDataManager.PlayerDataManager.GetCarList();
		carList = CarRoomController.Instance.CreateCarSelectList(carsDatas.Count);

		carsIDs = new List<string>();
		int index = 0;
		foreach(KeyValuePair<string, Dictionary<string, string>> item in carsDatas) {
			// Each slot gets a fresh model car, which is also placed as the first item of the
			// slot's first animation.
			ModelCar modelCar = CarRoomController.Instance.CreateModelCar();
			carList.Cars[index].SetModelCar(modelCar);
			((Twitchy.Animation.TwitchyTransformDynamic)carList.Cars[index].Anims[0]).Items[0] = modelCar.gameObject;
			carsIDs.Add (item.Key);

			if(selectedCarID.Value == item.Key) {
				selectedCarNo = index;
			}

			index++;
		}

		stageSelectCarPanel.SetPartsData(carList, carsDatas);

		stageSelectCarPanel.AcceptSetCarDataCells();
		stageSelectCarPanel.AcceptSetCarShadows();
		stageSelectCarPanel.AcceptSetNumberDots();
		stageSelectCarPanel.AcceptSetCarNameLabels();


		stageSelectCarPanel.SelectStartCar(selectedCarNo);
		stageSelectCarPanel.ShowCarListVisible(true);

		// Both targeting and selecting a car update the index and selectedCarID.
		stageSelectCarPanel.onTargetCar += (int selected) => {
			selectedCarNo = selected;
			selectedCarID.Value = carsIDs[selectedCarNo];
		};
		stageSelectCarPanel.onSelectCar += (int selected) => {
			selectedCarNo = selected;
			selectedCarID.Value = carsIDs[selectedCarNo];
		};
		stageSelectCarPanel.CurrentSelectedCarIndex = stageSelectCarPanel.carList.SelectedCarIdx;
		
		
		
		stageSelectCarPanel.SetAnimations();
		stageSelectCarPanel.PlayAnimation(1);
		stageSelectCarPanel.PlayAnimation(0);

    int completedCount = 0;
    // Counts finished car setups and plays the enter animation when the count reaches the number
    // of cars, for example after the third callback with three cars. With no cars the loop never
    // runs, so this animation isn't played here.
    Action<string> onComplete = (string carName) => {
			completedCount ++;
			if(completedCount < carsIDs.Count) return;
			stageSelectCarPanel.PlayViewEnterAnimation();
		};
		for(int i = 0; i < carsIDs.Count; i ++) {
			CarManager.SetupPlayerCar(carList.Cars[i].car, carsIDs[i], onComplete);
		}
		
		base.firstPageEntering();
	}

protected void handleOnClickStageSelectCarPanelBtn(int _idx)
	{
		// Button 0 only shows the loader page; button 1 goes to the edit-car event.
		if(_idx == 0)
				atStartRace();
		else if(_idx == 1)
				changeAction(editRaceCarEvent.Name, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.Default);
	}

public override void OnExit() {
		base.OnExit();
		// The car list object is destroyed after the base exit work.
		GameObject.Destroy(carList.gameObject);
	}
}
