/*
 * Shows the stage menu for the selected race group and gates the start of a stage race. Panel data
 * and the stage-select callback are set once the group is ready. Selecting a stage checks slotted
 * parts, then stamina cost. Only then does it store the chosen stage in the shared variables and
 * fire selectEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using MiniJSON;

using Twitchy;
using Twitchy.Localization;

using HutongGames.PlayMaker;

[ActionCategory("GameUI")]
public class StageMenuAction : RaceMenuGroupAction
{
	[UIHint(UIHint.FsmEvent)]
	public FsmEvent selectEvent;
	[UIHint(UIHint.FsmEvent)]
	public FsmEvent inventoryEvent;

	[UIHint(UIHint.Variable)]
	public FsmBool eventMode;

	protected StageMenuView stageMenu;

	protected override void firstPageEntering()
	{
		stageMenu = (StageMenuView)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.StageMenu);
		stageMenu.OnClickBackButton = pageBacked;

		checkgateIsGroupSet(()=>{
			stageMenu.SetPartsData(raceGroupData, eventMode.Value, actEventIDSelected.Value, stageIDSelected.Value);
			stageMenu.PlayViewEnterAnimation();
			stageMenu.onStageSelect = onSelectStage;
		});

		base.firstPageEntering();
	}

	private void startStageRace(int idx, string stageId)
	{
		stageIdxSelected.Value = idx;
		stageIDSelected.Value = stageId;
		changeAction(selectEvent);
	}


	/// <summary>
	/// A non-empty list from CheckPartInventory shows the inventory-full popup, and its Yes goes to
	/// the shop. Otherwise the stage cost is compared with the stamina of its costType. For
	/// example, with a cost of 5 and 3 stamina, the refill popup appears, and success leads to the
	/// shop rather than starting the race.
	/// </summary>
	private void onSelectStage(int idx, string stageId)
	{
		List<PartsType> slotedParts = GameDataManager.PlayerDataManager.CheckPartInventory();

		if (slotedParts.Count == 0)
		{
			Dictionary<string, object> stageActivationData = GameDataManager.StageDataManager.GetStageActivationData(stageId);
			int pCost = Convert.ToInt32(stageActivationData["cost"]);
			StaminaType pCostType = Util.ParseTo<StaminaType>((string)stageActivationData["costType"]);

			if (pCost > GameDataManager.PlayerDataManager.GetStamina(pCostType))
			{
				GameDataManager.StoreDataManager.ShowRefillStaminaPopup(pCostType, (bool success) =>
					{
						if(success == true)
						{
							MenuPairManager.GoToShortcut(MenuShortcut.MenuBtnIdx.SHOP);
						}
					}
				);
			}
			else
			{
				startStageRace(idx, stageId);
			}
		}
		else 
		{
			PopupPanel popup = PopupController.AddInventoryFullPopup(slotedParts);
			popup.onResponded = (PopupPanel.ResponseEnum _response) => {
				if (_response == PopupPanel.ResponseEnum.Yes)
				{
					MenuPairManager.GoToShortcut(MenuShortcut.MenuBtnIdx.SHOP);
				}
			};
		}
	}
}
