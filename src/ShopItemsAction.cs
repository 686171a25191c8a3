/*
 * Drives the shop items page for the category held in shopCategoryIndex. On entry it hooks the
 * panel's back, click and purchase callbacks, then fills the panel from player, store and virtual
 * store data for that category. Clicks only log analytics. Purchases put up a loader page, call
 * the store API that matches the category and, on success, show a success popup. Package icons are
 * unloaded when the state exits.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using MiniJSON;

using Twitchy;
using Twitchy.Localization;

using HutongGames.PlayMaker;

[ActionCategory("GameUI")]
public class ShopItemsAction : ShopGroupAction
{
	/// <summary>
	/// Fetched on each entry; its callbacks are plain assignments, so re-entry replaces them rather
	/// than stacking them.
	/// </summary>
	ShopItemsPanelView shopItemsPanelView;

	protected override void firstPageEntering()
	{
		shopItemsPanelView = (ShopItemsPanelView)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.ShopItems);
		shopItemsPanelView.OnClickBackButton = pageBacked;
		shopItemsPanelView.OnClickPackage = ClickPackage;
		shopItemsPanelView.OnClickPurchasePackage = PurchasePackage;
		// Runs after the callbacks are wired and reads shopCategoryIndex, which ShopAction sets
		// before switching to this action.
		SetupPanelData();
		base.firstPageEntering();
	}

	public override void OnExit ()
	{
		ResourcesManager.UnloadPackageIcon();
		base.OnExit ();
	}

	/// <summary>
	/// Picks the data source by category index 0 to 3; index 3 and any other value leave the panel
	/// untouched. It is also re-run after successful inventory and stamina purchases so the panel
	/// is redrawn with updated data.
	/// </summary>
	void SetupPanelData()
	{
		if(shopCategoryIndex.Value == 0)
        {
			//Inventory
			Dictionary<string, object> packageData 	= GameDataManager.PlayerDataManager.InventoryData;
			Dictionary<string, object> priceData 	= GameDataManager.StoreDataManager.GetInventoryData();
			shopItemsPanelView.SetupInventoryPackage(packageData, priceData);
			FlurryTopManager.LogClickInventoryCategory();
		}
		else if(shopCategoryIndex.Value == 1)
		{
			//Stamina
			Dictionary<string, object> packageData 	= GameDataManager.PlayerDataManager.StaminaData;
			Dictionary<string, object> priceData	= GameDataManager.StoreDataManager.GetRefillStaminaData();
			shopItemsPanelView.SetupStaminaPackage(packageData, priceData);
			FlurryTopManager.LogClickStaminaCategory(GameDataManager.PlayerDataManager.GetStamina(StaminaType.Stamina),
			                                         GameDataManager.PlayerDataManager.GetStamina(StaminaType.EventKey));
		}
		else if(shopCategoryIndex.Value == 2)
		{
			//Currency
			removePage(MainUIController.PageEnum.Loader);
			Dictionary<string, object> packageData 	= GameDataManager.StoreDataManager.GetCoinsData();
			Dictionary<string, object> productData	= VirtualStoreManager.GetStoreProductData();
			Dictionary<string, object> metaData 	= VirtualStoreManager.GetStoreMetaData();
			shopItemsPanelView.SetupCurrencyPackage(packageData, productData, metaData); 
			FlurryTopManager.LogClickCurrencyCategory(GameDataManager.PlayerDataManager.GetCurrency(StoreDataManager.Currency.gems),
			                                          GameDataManager.PlayerDataManager.GetCurrency(StoreDataManager.Currency.coins));		
		}
		else if(shopCategoryIndex.Value == 3)
		{
			//Gift
	
		}
	}


	/// <summary>
	/// Only logs the click for analytics; purchases arrive through PurchasePackage. Refill clicks
	/// log the timer value and maximum only for the IDs "Stamina" and "EventKey", and other IDs log
	/// nothing. A package type outside the three listed throws ArgumentOutOfRangeException.
	/// </summary>
	private void ClickPackage(StoreDataManager.PackageType type,
	                          string packageID,
	                          StoreDataManager.Currency currency)
	{
		switch(type)
		{
			case StoreDataManager.PackageType.inventory:
				FlurryTopManager.LogClickInventoryExpan(packageID);
				break;
			case StoreDataManager.PackageType.refill:
				if(packageID == "Stamina")
				{
				FlurryTopManager.LogClickStaminaRestore(packageID, StaminaTimer.Value, StaminaTimer.MaxValue);
				}
				else if(packageID == "EventKey")
				{
				FlurryTopManager.LogClickStaminaRestore(packageID, EventKeyTimer.Value, EventKeyTimer.MaxValue);
				}
				break;
			case StoreDataManager.PackageType.currency:
				// Cash packages log the gem balance only; every other currency logs both gems and
				// coins.
				if(currency == StoreDataManager.Currency.cash)
				{
					FlurryTopManager.LogClickIAPPackage(packageID,
					                                    GameDataManager.PlayerDataManager.GetCurrency(StoreDataManager.Currency.gems));
				}
				else
				{
					FlurryTopManager.LogClickCoinsPackage(packageID,
					                                      GameDataManager.PlayerDataManager.GetCurrency(StoreDataManager.Currency.gems),
					                                      GameDataManager.PlayerDataManager.GetCurrency(StoreDataManager.Currency.coins));
				}
				break;	
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	/// <summary>
	/// The loader page is added first, and each branch removes it. The inventory and stamina
	/// callbacks remove it after the success work, the currency callbacks remove it before, and
	/// category 3 removes it at once. A failed call still removes the loader but shows no message.
	/// </summary>
	private void PurchasePackage(string packageID, int cost, StoreDataManager.Currency currency)
	{
		addPage(MainUIController.PageEnum.Loader);
		if(shopCategoryIndex.Value == 0)
        {
			TwitchyDebug.Log("PurchasePackage:" + packageID);
			StoreAPIHandler.UpgradePartLimit(packageID, cost, currency, (bool success)=>{
				if (success)
				{
					// Reloads the category data so the panel reflects the purchase before the
					// popup appears.
					SetupPanelData();
					PopupController.AddMessagePopup(" ", TwitchyDynamicLocalizer.Get("PURCHASE_SUCCESSFUL"));
					FlurryTopManager.LogInventoryExpanSuccess(packageID);
				}
				removePage(MainUIController.PageEnum.Loader);
			});	
		}
		else if(shopCategoryIndex.Value == 1)
		{
			StoreAPIHandler.RefillStamina(packageID, (bool success)=>{
				if (success)
				{
					SetupPanelData();
					PopupController.AddMessagePopup(" ", TwitchyDynamicLocalizer.Get("PURCHASE_SUCCESSFUL"));
					if(packageID == "Stamina")
					{
					FlurryTopManager.LogStaminaRestoreSuccess(packageID, StaminaTimer.Value, StaminaTimer.MaxValue);
					}
					else if(packageID == "EventKey")
					{
					FlurryTopManager.LogStaminaRestoreSuccess(packageID, EventKeyTimer.Value, EventKeyTimer.MaxValue);
					}
				}
				removePage(MainUIController.PageEnum.Loader);
			});	
		}
		else if(shopCategoryIndex.Value == 2)
        {
			//Currency
			TwitchyDebug.Log("PurchasePackage:" + packageID);
			// Cash goes through PurchaseProduct and other currencies through PurchaseCoinPackage;
			// neither success path reloads the panel data.
			if(currency == StoreDataManager.Currency.cash)
			{
				StoreAPIHandler.PurchaseProduct(packageID, (bool success, Dictionary<string, object> data) =>{
					removePage(MainUIController.PageEnum.Loader);
					if (success)
					{
						PopupPanel popup = PopupController.AddMessagePopup(" ", TwitchyDynamicLocalizer.Get("PURCHASE_SUCCESSFUL"));
						FlurryTopManager.LogIAPSuccess(packageID,
						                               GameDataManager.PlayerDataManager.GetCurrency(StoreDataManager.Currency.gems));
						AppsFlyerManager.PurchaseEventTracking(packageID, "gem");
					}
				});
			}
			else
			{
				StoreAPIHandler.PurchaseCoinPackage(packageID, (bool success, Dictionary<string, object> data) =>{
					removePage(MainUIController.PageEnum.Loader);
					if (success)
					{
						PopupPanel popup = PopupController.AddMessagePopup(" ", TwitchyDynamicLocalizer.Get("PURCHASE_SUCCESSFUL"));
						FlurryTopManager.LogCoinsSuccess(packageID,
						                                 GameDataManager.PlayerDataManager.GetCurrency(StoreDataManager.Currency.gems),
						                                 GameDataManager.PlayerDataManager.GetCurrency(StoreDataManager.Currency.coins));
					}
				});
			}
		}
		else if (shopCategoryIndex.Value == 3)
        {
			removePage(MainUIController.PageEnum.Loader);
		}
	}
}
