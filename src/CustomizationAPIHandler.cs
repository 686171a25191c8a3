using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's wrapper for the car and part calls. After the server accepts a change, the player's
/// data is reloaded, so callers read the new parts, cars, currencies and materials from
/// PlayerDataManager; a failed call shows the server's error with a retry, as the other handlers do.
/// </summary>
public static class CustomizationAPIHandler
{
	public static void CreateCar(Dictionary<string, string> carDetail, Action<bool> callback)
	{
		ServerCommManager.CreateCar(carDetail, (success, data) => Handle(success, data, () => CreateCar(carDetail, callback), _ => callback(_ != null)));
	}

	public static void UpdateCar(string carId, Dictionary<string, string> carDetail, Action<bool> callback)
	{
		ServerCommManager.UpdateCar(carId, carDetail, (success, data) => Handle(success, data, () => UpdateCar(carId, carDetail, callback), _ => callback(_ != null)));
	}

	public static void DeleteCar(string carId, Action<bool> callback)
	{
		ServerCommManager.DeleteCar(carId, (success, data) => Handle(success, data, () => DeleteCar(carId, callback), _ => callback(_ != null)));
	}

	public static void SetMainCar(string carId, Action<bool> callback)
	{
		ServerCommManager.SetMainCar(carId, (success, data) => Handle(success, data, () => SetMainCar(carId, callback), _ => callback(_ != null)));
	}

	/// <summary>Rolls a mod into the slot; the server applies it as it rolls it.</summary>
	public static void ModPart(string partId, int slot, Action<bool> callback)
	{
		ServerCommManager.ModPart(partId, slot, (success, data) => Handle(success, data, () => ModPart(partId, slot, callback), _ => callback(_ != null)));
	}

	public static void UpgradePart(string partId, List<string> fodderPartIds, Action<bool> callback)
	{
		ServerCommManager.UpgradePart(partId, fodderPartIds, (success, data) => Handle(success, data, () => UpgradePart(partId, fodderPartIds, callback), _ => callback(_ != null)));
	}

	public static void UpdateBodySticker(string partId, string sticker, Color32 color, Action<bool> callback)
	{
		ServerCommManager.EditPart(partId, Util.ColorToInt(color), sticker, (success, data) => Handle(success, data, () => UpdateBodySticker(partId, sticker, color, callback), _ => callback(_ != null)));
	}

	public static void SellParts(List<string> partIds, Action<bool> callback)
	{
		ServerCommManager.SellPart(partIds, (success, data) => Handle(success, data, () => SellParts(partIds, callback), _ => callback(_ != null)));
	}

	/// <summary>Decomposes the parts; the callback gets the materials gained, by material id.</summary>
	public static void DecomposeParts(List<string> partIds, Action<bool, Dictionary<string, int>> callback)
	{
		ServerCommManager.DecomposePart(partIds, (success, data) => Handle(success, data, () => DecomposeParts(partIds, callback), answer => {
			Dictionary<string, int> gained = new Dictionary<string, int>();
			if (answer != null && answer.ContainsKey("gained"))
				foreach (KeyValuePair<string, object> pair in (Dictionary<string, object>)answer["gained"]) gained[pair.Key] = Convert.ToInt32(pair.Value);
			callback(answer != null, gained);
		}));
	}

	/// <summary>Turns fragments into their part; the callback gets the fragments left.</summary>
	public static void RedeemFragments(string fragmentId, Action<bool, int> callback)
	{
		ServerCommManager.RedeemFragments(fragmentId, (success, data) => Handle(success, data, () => RedeemFragments(fragmentId, callback), answer => {
			callback(answer != null, answer != null && answer.ContainsKey("qty") ? Convert.ToInt32(answer["qty"]) : 0);
		}));
	}

	/// <summary>On success reloads the player's data and hands on the answer's "data"; on failure offers a retry,
	/// and hands on null when the player declines.</summary>
	static void Handle(bool success, Dictionary<string, object> data, Action retry, Action<Dictionary<string, object>> done)
	{
		if (success)
		{
			Dictionary<string, object> answer = data != null && data.ContainsKey("data") ? data["data"] as Dictionary<string, object> : null;
			if (answer == null) answer = new Dictionary<string, object>();
			PlayerAPIHandler.ReloadAllPlayerData(reloaded => done(reloaded ? answer : null));
			return;
		}
		PopupPanel popup = PopupController.AddErrorConfirmPopup(data);
		popup.onResponded = response => {
			if (response == PopupPanel.ResponseEnum.Yes) retry();
			else done(null);
		};
	}
}
