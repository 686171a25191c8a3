/*
 * Runs store and inventory server calls and applies their results to GameDataManager's player and
 * store data before calling back. Both kinds of purchase go through HandlePurchasePackage, which
 * merges the info update and any rewards into one result dictionary. A failed in-app purchase is
 * reported straight back with no popup, while a failed coin purchase offers a retry through an
 * error popup built from the server response. The remaining methods follow a fixed pattern. On
 * success they unpack the response's "data" entry into the data managers; on failure a localized
 * confirm popup either re-runs the same call with the same arguments or reports false, with null
 * data where the callback takes a dictionary.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

/// <summary>
/// - file handler between APIManager 
/// </summary>
public static class StoreAPIHandler
{    
	/// <summary>method should be called after receipt is already validated</summary>
	public static void PurchaseProduct(string packageID, Action<bool,Dictionary<string,object>> callback)
	{
        // The retry action passed on is empty, and with iap set to true HandlePurchasePackage
        // never reaches the retry popup for this path.
        VirtualStoreManager.PurchaseProduct(packageID, (success,data)=>
        {
            HandlePurchasePackage(true, packageID, success, data, callback, ()=>{});
		});
	}
    
    /// <summary>
    /// The retry action re-invokes this method with the same package and callback, so a retried
    /// purchase reports through the original callback only once the chain ends.
    /// </summary>
    public static void PurchaseCoinPackage(string packageID, Action<bool,Dictionary<string,object>> callback)
    {
        ServerCommManager.BuyCoins(packageID, (success,data)=>{
            HandlePurchasePackage(false, packageID, success, data, callback, ()=>
            {
                PurchaseCoinPackage(packageID,callback);
            });
        });
    }
    
    /// <summary>
    /// The result handed to callback on success always has an "update" entry, which is the
    /// dictionary returned by UpdateInfo, or empty when the response has no "info". It has a
    /// "rewards" entry only when the response's reward list is non-empty.
    /// </summary>
    private static void HandlePurchasePackage(bool iap, string packageID, bool success, Dictionary<string,object> data, Action<bool,Dictionary<string,object>> callback, Action retryCallback){
        TwitchyDebug.Log("HandlePurchasePackage:" + MiniJsonTools.ToJson(data));
        if(success)
        {
            var rdata = (Dictionary<string,object>) data["data"];
			
            // update player data
            var infoUpdate = new Dictionary<string, int>();
			// "info" is optional here; without it infoUpdate stays an empty dictionary, so callers
			// can always read "update".
			if(rdata.ContainsKey("info")) {
	            infoUpdate = GameDataManager.PlayerDataManager.UpdateInfo((Dictionary<string,object>)rdata["info"]);
            }

            var returndata = new Dictionary<string, object>();
            returndata.Add("update", infoUpdate);

			// keep purchase rewards for togacha screen
			var rewardList = new List<object>();
			if(rdata.ContainsKey("rewards")){
	            rewardList = (List<object>) rdata["rewards"];
				// An empty reward list is neither added to player data nor put into the result, so
				// callers must check for the "rewards" key.
				if(rewardList.Count>0){
					// All rewards are added to player data before the loop, including the coin,
					// gem and zero-quantity entries the loop skips.
					GameDataManager.PlayerDataManager.AddRewards(rewardList);
					foreach(var rewardItem in rewardList){
			            var reward = (Dictionary<string, object>) rewardItem;
						if((string)reward["type"]=="coins" || (string)reward["type"]=="gems" || Convert.ToInt32(reward["qty"])==0){
							continue;
						}
						
						var rewardItemType = (string) reward["type"];
						var rewardItemQty = Convert.ToInt32(reward["qty"]);
						if(rewardItemType=="part"){
                        	var rewardItemData = (Dictionary<string,object>)reward["data"];
						}
						else if(rewardItemType=="mat"){
							var gachaponReward = (string) reward["id"];
						}
						else if(rewardItemType=="frag"){
							var gachaponReward = (string) reward["id"];
						}
					}
					returndata.Add("rewards", rewardList);
				}
			}

            // success is necessarily true on this branch, so the caller always receives true here.
            callback(success, returndata);
        }
        else
        {
            // For in-app purchases the failure goes back to the caller at once with null data and
            // no popup.
            if (iap)
            {
                callback(false, null);
            }else
            {
                // The error popup is built from the raw response, so its text comes from the
                // server's failure data, not from a localization key.
                var popup = PopupController.AddErrorConfirmPopup(data);
                popup.onResponded = (_response)=>
                {
                    if (_response == PopupPanel.ResponseEnum.Yes)
                    {
                        retryCallback.Invoke();
                    }
                    else
                    {
                        callback(false, null);
                    }
                };
                // The log is written when the popup is created, before the user answers it.
                TwitchyDebug.Log("PurchaseProduct fail:" + packageID + " data:" + MiniJsonTools.ToJson(data));
            }
        }
    }

    /// <summary>
    /// On success both "info" and "stamina" must be present inside "data"; the player's info and
    /// stamina are updated from them, in that order, before the caller is told.
    /// </summary>
    public static void RefillStamina(string staminaType, Action<bool> callback)
    {
        ServerCommManager.RestoreStamina(
                staminaType,
                (_isSuccess, _returndata) => {
					TwitchyDebug.Log("RestoreStamina=\n" + MiniJSON.Json.Serialize(_returndata));
                    if (_isSuccess)
                    {
                        var data = (Dictionary<string, object>)_returndata["data"];
                        GameDataManager.PlayerDataManager.UpdateInfo((Dictionary<string, object>)data["info"]);
                        GameDataManager.PlayerDataManager.UpdateStamina((Dictionary<string, object>)data["stamina"]);
                        callback(_isSuccess);
                    }
                    else
                    {
                        var popup = PopupController.AddConfirmPopup(" ", Twitchy.Localization.TwitchyDynamicLocalizer.Get("UPGRADE_FAIL")
                                                                    , Twitchy.Localization.TwitchyDynamicLocalizer.Get("RETRY")
                                                                    , Twitchy.Localization.TwitchyDynamicLocalizer.Get("CANCEL"));
                        popup.onResponded = (_response) => {
                            if (_response == PopupPanel.ResponseEnum.Yes)
                            {
                                RefillStamina(staminaType, callback);
                            }
                            else
                            {
                                callback(false);
                            }
                        };
                    }
                }
            );
    }

    /// <summary>
    /// cost and currency are not sent to the server; they are used only to adjust the local balance
    /// after the server accepts the upgrade.
    /// </summary>
    public static void UpgradePartLimit(string partType, int cost, StoreDataManager.Currency currency, Action<bool> callback)
    {
        ServerCommManager.UpgradePartInventory(
                partType,
                (_isSuccess, _returndata) => {
					TwitchyDebug.Log("UpgradePartInventory=\n" + MiniJSON.Json.Serialize(_returndata));
                    if (_isSuccess)
                    {
                        // The cost is deducted locally by adding its negative. For example, cost
                        // 50 gives AddCurrency(currency, -50). The inventory is then refreshed
                        // from the response's "data".
                        GameDataManager.PlayerDataManager.AddCurrency(currency, - cost);
                        GameDataManager.PlayerDataManager.UpdateInventory((Dictionary<string,object>)_returndata["data"]);
                        callback(_isSuccess);
                    }
                    else
                    {
                        var popup = PopupController.AddConfirmPopup(" ", Twitchy.Localization.TwitchyDynamicLocalizer.Get("UPGRADE_FAIL")
                                                                    , Twitchy.Localization.TwitchyDynamicLocalizer.Get("RETRY")
                                                                    , Twitchy.Localization.TwitchyDynamicLocalizer.Get("CANCEL"));
                        popup.onResponded = (_response) => {
                            if (_response == PopupPanel.ResponseEnum.Yes)
                            {
                                UpgradePartLimit(partType, cost, currency, callback);
                            }
                            else
                            {
                                callback(false);
                            }
                        };
                    }
                }
            );
    }

    /// <summary>
    /// Unlike HandlePurchasePackage, the draw result always carries both "update" and "rewards",
    /// and "info" and "rewards" are required in the response; a missing key throws.
    /// </summary>
    public static void DrawGashapon(string packageName, Action<bool, Dictionary<string, object>> callback)
    {
        ServerCommManager.DrawGashapon(
                packageName,
                (_isSuccess, _returndata) => {
                    if (_isSuccess)
                    {
                        var data = (Dictionary<string, object>)_returndata["data"];
                        Dictionary<string, int> infoUpdate = GameDataManager.PlayerDataManager.UpdateInfo((Dictionary<string,object>)data["info"]);
                        List<object> rewardList = (List<object>) data["rewards"];
                        GameDataManager.PlayerDataManager.AddRewards(rewardList);

                        var returndata = new Dictionary<string, object>();
                        returndata.Add("update", infoUpdate);
                        returndata.Add("rewards", rewardList);

                        callback(_isSuccess, returndata);
                    }
                    else
                    {
                        var popup = PopupController.AddConfirmPopup(" ", Twitchy.Localization.TwitchyDynamicLocalizer.Get("DRAW_FAIL")
                                                                    , Twitchy.Localization.TwitchyDynamicLocalizer.Get("RETRY")
                                                                    , Twitchy.Localization.TwitchyDynamicLocalizer.Get("CANCEL"));
                        popup.onResponded = (_response) => {
                            if (_response == PopupPanel.ResponseEnum.Yes)
                            {
                                DrawGashapon(packageName, callback);
                            }
                            else
                            {
                                callback(false, null);
                            }
                        };
                    }
                }
            );
    }

    /// <summary>
    /// The raw response goes to TwitchyDebug.UpdateDictionary before the success check, so failed
    /// responses are recorded as well.
    /// </summary>
    public static void GetGashaponInfo(Action<bool> callback)
    {
        ServerCommManager.GetGashaponInfo(
                (_isSuccess, _returndata) => {
                    TwitchyDebug.UpdateDictionary("GetGashaponInfo",_returndata);
                    if (_isSuccess)
                    {
                        var data = (Dictionary<string, object>)_returndata["data"];
                        // The whole "data" dictionary is handed to
                        // StoreDataManager.UpdataDarwList, which holds the draw list that callers
                        // read after the callback.
                        GameDataManager.StoreDataManager.UpdataDarwList(data);
                        callback(_isSuccess);
                    }
                    else
                    {
                        var popup = PopupController.AddConfirmPopup(" ", Twitchy.Localization.TwitchyDynamicLocalizer.Get("UPDATE_DRAW_FAIL")
                                                                    , Twitchy.Localization.TwitchyDynamicLocalizer.Get("RETRY")
                                                                    , Twitchy.Localization.TwitchyDynamicLocalizer.Get("CANCEL"));
                        popup.onResponded = (_response) => {
                            if (_response == PopupPanel.ResponseEnum.Yes)
                            {
                                GetGashaponInfo(callback);
                            }
                            else
                            {
                                callback(false);
                            }
                        };
                    }
                }
            );
    }

}
