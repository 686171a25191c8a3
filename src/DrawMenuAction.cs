/*
 * Runs the gashapon draw page. On first entry it shows the loader, loads draw events and then
 * gashapon info, removes the loader, and fills the menu. Any failure sends the FSM to "MAIN_PAGE".
 * Picking a package opens a confirm popup built from that package's draw data. Confirming either
 * reports that there isn't enough currency or shows the loader and calls drawPart. On success,
 * drawPart hands the returned data to the popup's draw animation. drawConfirmPopPanel holds the
 * open popup and is cleared when the popup closes.
 */
using UnityEngine;
using System.Collections.Generic;

using Twitchy;
using Twitchy.Events;
using Twitchy.Iterators;
using Twitchy.UI;
using Twitchy.Localization;
using HutongGames.PlayMaker;

[ActionCategory("GameUI")]
public class DrawMenuAction:DrawingGroupAction{
	
	[UIHint(UIHint.FsmEvent)]public FsmEvent inventoryEvent;

	protected Dictionary<string,object> drawPackagesDatas;
	protected DrawPanelView drawMenuPanel;
	protected DrawConfirmPopPanel drawConfirmPopPanel;

	/// <summary>
	/// On success, replaces drawPackagesDatas with the active draw data. On failure the previous
	/// data is kept.
	/// </summary>
	protected void QueryDrawPackages(){
		StoreAPIHandler.GetGashaponInfo((bool success)=>{
			if(success){
				drawPackagesDatas = GameDataManager.StoreDataManager.GetActiveDrawDatas();
			}else{
			}
		});
	}

	/// <summary>
	/// Expects the loader page to have been added already by the caller; both outcomes remove it.
	/// The success log records the gem balance after the draw.
	/// </summary>
	protected void drawPart(string _packageID){
		StoreAPIHandler.DrawGashapon(_packageID,(bool success,Dictionary<string,object> returnData)=>{
			if(success){
				removePage(MainUIController.PageEnum.Loader,()=>{
					drawConfirmPopPanel.SetStartingState(returnData);
					drawConfirmPopPanel.PlayDrawAnim();
				},MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
				FlurryTopManager.LogSuccessDraw(
					_packageID,
					GameDataManager.PlayerDataManager.GetCurrency(StoreDataManager.Currency.gems)
				);
			}else{
				removePage(MainUIController.PageEnum.Loader,null,MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
			}
		});
	}

	protected void moveToDrawMenu(){ 
		drawMenuPanel.OnClickPanelButton = handleOnClickPanelButton;
		drawMenuPanel.OnDrawPackageSelect = handleOnDrawPackageSelect;
		drawMenuPanel.SetPartsData(drawPackagesDatas);
		drawMenuPanel.PlayViewEnterAnimation();
	}

	/// <summary>
	/// Gift points are shown right away, without waiting for the draw data to load.
	/// </summary>
	protected override void firstPageEntering (){
		base.firstPageEntering ();
		
		drawMenuPanel = (DrawPanelView)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.Draw);
		
		addPage(MainUIController.PageEnum.Loader,null,null,MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);

		EventAPIHandler.LoadDrawEvents((bool success)=>{
			if(success){
				StoreAPIHandler.GetGashaponInfo((bool info_success)=>{
					removePage(MainUIController.PageEnum.Loader,null,MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
					
					if(info_success){
						//query data success
						drawPackagesDatas = GameDataManager.StoreDataManager.GetActiveDrawDatas();
						moveToDrawMenu();
					}else{
						//query data fail
						changeAction("MAIN_PAGE");
					}
				});
			}else{
				//query packages fail
				removePage(MainUIController.PageEnum.Loader,null,MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
				changeAction("MAIN_PAGE");
			}
		});
		MenuPairManager.PlayerInfo.ShowGiftPoints(GameDataManager.PlayerDataManager.GetCurrency(StoreDataManager.Currency.giftpoints));
	} 
	
	/// <summary>
	/// Switches the player-info ticket display back to Stamina before the base leave logic runs.
	/// </summary>
	protected override void atBeginLeave (string _executingEvent){
		MenuPairManager.PlayerInfo.ChangeTicketType(TicketTimer.TicketTypeEnum.Stamina);
		base.atBeginLeave (_executingEvent);
	}

	private void handleOnClickPanelButton(int idx){
		if(idx == 0){
			//inventory
			changeAction(inventoryEvent);
			FlurryTopManager.LogClickInventoryButton("Draw");
		}
	}

	protected void handleOnDrawPackageSelect(string _packageID){
		FlurryTopManager.LogClickDraw(
			_packageID,
			GameDataManager.PlayerDataManager.GetCurrency(StoreDataManager.Currency.gems)
		);

		// Clears the popup reference before removing its page. It is used both when a draw
		// finishes and when the player cancels.
		System.Action backPopPanel = ()=>{
			drawConfirmPopPanel = null;
			removePage(MainUIController.PageEnum.DrawConfirmPopPanel,null,MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
		};

		addPage(MainUIController.PageEnum.DrawConfirmPopPanel,()=>{
			drawConfirmPopPanel = (DrawConfirmPopPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.DrawConfirmPopPanel);
			//fill data
			var drawingPackage = GameDataManager.StoreDataManager.GetDrawData(_packageID);
			var packageIconName = (string)drawingPackage["icon"];
			var packageID = (string)drawingPackage["groupId"];
			UIResourceManager.SetImageSprite(packageIconName,drawConfirmPopPanel.Interfaces[0].imgs[0],true);
			var packageGrade = Util.ParseTo<StoreDataManager.PackageGrade>((string)drawingPackage["grade"]);
			drawConfirmPopPanel.Interfaces[0].imgs[1].sprite = UIResourceManager.GetPackageGradeSprite(packageGrade);
			drawConfirmPopPanel.Interfaces[0].Txts[0].text = TwitchyDynamicLocalizer.Get(packageID);

			var currency = Util.ParseTo<StoreDataManager.Currency>((string)drawingPackage["currency"]);
			drawConfirmPopPanel.Interfaces[1].Imgs[0].sprite = UIResourceManager.GetCurrencyIcon(currency);
			// The cost arrives as a boxed object from the draw data, so Convert.ToInt32 accepts
			// any numeric type it was parsed as.
			var cost = System.Convert.ToInt32(drawingPackage["cost"]);
			drawConfirmPopPanel.Interfaces[1].Txts[0].text = cost.ToString();
			drawConfirmPopPanel.OnDrawFinished += backPopPanel;
			drawConfirmPopPanel.OnEnterAnimComplete += ()=>{
				drawConfirmPopPanel.ShowConfirmBtn();
			};
			// These handlers capture this selection's cost, currency and _packageID.
			drawConfirmPopPanel.onSelected += (bool _isConfirmed)=>{
				if(_isConfirmed){
					// Only a cost strictly greater than the balance blocks the draw: with cost 100
					// and a balance of 100, the draw goes ahead. When blocked, the player can
					// choose to jump to the shop.
					if(cost > GameDataManager.PlayerDataManager.GetCurrency(currency)){
						GameDataManager.StoreDataManager.ShowCurrencyNotEnoughPopup(currency,(bool gotoAdd)=>{
							if(gotoAdd){MenuPairManager.GoToShortcut(MenuShortcut.MenuBtnIdx.SHOP);}
						});
					}else{
						addPage(MainUIController.PageEnum.Loader,()=>{
							drawPart(_packageID);
						},null,MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
					}
				}else{
					backPopPanel.Invoke();
				}
			};
		},null,MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
	}

	protected void atPartDrawed(string _partID){
	}
}
