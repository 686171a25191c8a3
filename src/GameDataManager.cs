/*
 * Loads the game's data tables from a downloaded asset bundle and hands their JSON text to the
 * sub-managers, which are exposed through static properties on a singleton. Initialize fills any
 * unassigned manager references from child components and waits for LoadGameData to fetch the
 * bundle. It then sets up settings, parts and store in order, and chains player, stage and pvp
 * through callbacks. Each Get...Json helper reads a named text asset from the bundle once the
 * _initialized flag is set. Localization text comes from a second bundle that is fetched on first
 * request, and both bundles are unloaded when the object is destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using Twitchy;
using Unity5AssetHandling;

public class GameDataManager : TwitchySingleton<GameDataManager> {

	[SerializeField]
	SystemSettingManager _settingManager;
	/// <summary>
	/// Each static accessor reads its field through the singleton instance, which Awake registers.
	/// </summary>
	public static SystemSettingManager SystemSettingManager { get { return instance._settingManager; } }

	[SerializeField]
	PlayerDataManager _playerDataManager;
	public static PlayerDataManager PlayerDataManager { get { return instance._playerDataManager; } }

	[SerializeField]
	PartsDataManager _partsDataManager;
	public static PartsDataManager PartsDataManager { get { return instance._partsDataManager; } }

	[SerializeField]
	PvpDataManager _pvpDataManager;
	public static PvpDataManager PvpDataManager { get { return instance._pvpDataManager; } }

	[SerializeField]
	StageDataManager _stageDataManager;
	public static StageDataManager StageDataManager { get { return instance._stageDataManager; } }

	[SerializeField]
	StoreDataManager _storeDataManager;
	public static StoreDataManager StoreDataManager { get { return instance._storeDataManager; } }
    [SerializeField]
    SocialManager _socialManager;
    public static SocialManager SocialManager { get { return instance._socialManager; } }

	public const string systemDataTxtFile = "SystemData";
	public const string avatarDataTxtFile = "AvatarData";
	public const string badgePathDataTxtFile = "BadgePathData";
	public const string beginningDataTxtFile = "BeginningData";
	public const string partsDataTxtFile = "PartsData";
	public const string raceDataTxtFile = "RaceData";
	public const string modDataTxtFile = "ModData";
	public const string playerDataTxtFile = "PlayerData";
	public const string storeDataTxtFile = "StoreData";
	public const string popupDataTxtFile = "PopupData";
	public const string drawListDataTxtFile = "DrawList";

	public const string gameDataAssetName = "gameData.unity3d";
	public const string localizationAssetName = "localization.unity3d";

	AssetBundle gameDataAsset;
	AssetBundle localizationAsset;

	bool _initialized;
	public static bool IsInitialized { get { return instance._initialized; } }

	protected void Awake() {
		EstablishTwitchySingleton(this);
	}
	public static void Initialize(Action<bool> callback) {
		// This runs before the early return, so every call keeps the screen from dimming; -1 is
		// Unity's SleepTimeout.NeverSleep value.
		Screen.sleepTimeout = -1;

		// LoadGameData sets this flag as soon as the bundle arrives. A call made while the
		// sub-managers are still chaining therefore also gets true here.
		if(instance._initialized) {
			callback(true);
			return;
		}
		// Lookups happen only for references left empty in the inspector. _settingManager has no
		// such fallback and must be assigned there.
		if(instance._playerDataManager == null) instance._playerDataManager = instance.gameObject.GetComponentInChildren<PlayerDataManager>();
		if(instance._partsDataManager == null) instance._partsDataManager = instance.gameObject.GetComponentInChildren<PartsDataManager>();
		if(instance._pvpDataManager == null) instance._pvpDataManager = instance.gameObject.GetComponentInChildren<PvpDataManager>();
		if(instance._stageDataManager == null) instance._stageDataManager = instance.gameObject.GetComponentInChildren<StageDataManager>();
		if(instance._storeDataManager == null) instance._storeDataManager = instance.gameObject.GetComponentInChildren<StoreDataManager>();
        if(instance._socialManager == null) instance._socialManager = instance.gameObject.GetComponentInChildren<SocialManager>();
		instance.LoadGameData((success) => {
			if(!success) {
				callback(false);
				return;
			}
			// These three initializations run synchronously. They rely on _initialized having been
			// set by LoadGameData, because until then every Get...Json helper returns an empty
			// string or "{}".
			instance._settingManager.Initialize(instance.GetSystemSettingJson());
			instance._partsDataManager.Initialize(instance.GetPartsDataJson(), instance.GetRaceDataJson(), instance.GetModJson());
			instance._storeDataManager.Initialize(instance.GetDrawListDataJson(), instance.GetStoreDataJson());

			instance._playerDataManager.Initialize(instance.GetPlayerDataJson(), () => {
				// Pvp takes its data from the stage manager, so it must start inside the stage
				// callback. stageSuccess itself is not consulted before moving on.
				instance._stageDataManager.Initialize((stageSuccess) => {
					instance._pvpDataManager.Initialize(instance._stageDataManager.GetPvpData(), () => {
						instance._initialized = true;
						callback(true);
					});
				});
			});
		});
	}
	public static void GetAvatarDataDict(Action<Dictionary<string, object>> callback) {
		// Before initialization the callback receives null rather than a dictionary.
		if(instance != null && instance._initialized) {
			callback((Dictionary<string, object>)Json.Deserialize(instance.LoadGameDataInAsset(avatarDataTxtFile)));
		}
		else callback(null);
	}

	/// <summary>
	/// On success this stores the bundle and sets _initialized, which enables the Get...Json
	/// helpers. On error it leaves both untouched and reports false.
	/// </summary>
	void LoadGameData(Action<bool> callback) {
    	DLCManager.GetDownloadedAssetBundle(gameDataAssetName, (errorMsg, asset) => {
    		if(String.IsNullOrEmpty(errorMsg)) {
            	gameDataAsset = asset;
				instance._initialized = true;
				callback(true);
    		}
    		else callback(false);
        });
	}

	string LoadGameDataInAsset(string fileName) {
		return LoadDataInAsset(fileName, gameDataAsset);
	}
	/// <summary>
	/// Returns string.Empty, never null, when the bundle is missing or the named asset is absent or
	/// not a TextAsset. Each of these cases is logged with the file name.
	/// </summary>
	string LoadDataInAsset(string fileName, AssetBundle asset) {
		TwitchyDebug.Log("LoadDataInAsset:" + fileName);
		if(asset == null) {
			TwitchyDebug.Log("LoadDataInAsset: aset null " + fileName);
			return string.Empty;
		}
		// The as cast yields null both for a missing entry and for a non-text asset.
		TextAsset textAsset = asset.Load(fileName) as TextAsset;
		if(textAsset == null) {
			TwitchyDebug.Log("LoadDataInAsset: text null " + fileName);
			return string.Empty;
		}
		return textAsset.text;
	}

	void OnDestroy() {
		if(gameDataAsset != null) {
			// Passing true also destroys objects already loaded from the bundle, not just the
			// bundle's own data.
			gameDataAsset.Unload(true);
		}
		if(localizationAsset != null) {
			localizationAsset.Unload(true);
		}
	}
	// Datas ---
	string GetSystemSettingJson() {
		// Unlike the other getters, this one falls back to "{}" both before initialization and
		// when the loaded text is empty. The settings manager therefore always receives an object
		// literal.
		if(instance != null && instance._initialized) {
			var dataStr = LoadGameDataInAsset(GameDataManager.systemDataTxtFile);
			if(Util.IsNullOrEmpty(dataStr)) return "{}";
			return dataStr;
		}
		return "{}";
	}
	string GetDrawListDataJson() {
		// This getter and the ones below return string.Empty before initialization and otherwise
		// pass through whatever LoadDataInAsset returns.
		if(instance != null && instance._initialized) {
			return LoadGameDataInAsset(GameDataManager.drawListDataTxtFile);
		}
		return string.Empty;
	}
	string GetPopupDataJson() {
		if(instance != null && instance._initialized) {
			return LoadGameDataInAsset(GameDataManager.popupDataTxtFile);
		}
		return string.Empty;
	}

	string GetPlayerDataJson() {
		if(instance != null && instance._initialized) {
			return LoadGameDataInAsset(GameDataManager.playerDataTxtFile);
		}
		return string.Empty;
	}
	string GetStoreDataJson() {
		if(instance != null && instance._initialized) {
            return LoadGameDataInAsset(GameDataManager.storeDataTxtFile);
		}
		return string.Empty;
	}
	string GetRaceDataJson() {
		if(instance != null && instance._initialized) {
			return LoadGameDataInAsset(GameDataManager.raceDataTxtFile);
		}
		return string.Empty;
	}
	string GetPartsDataJson() {
		if(instance != null && instance._initialized) {
			return LoadGameDataInAsset(GameDataManager.partsDataTxtFile);
		}
		return string.Empty;
	}
	string GetModJson() {
		if(instance != null && instance._initialized) {
			return LoadGameDataInAsset(GameDataManager.modDataTxtFile);
		}
		return string.Empty;
	}
	string GetBadgePathDataJson() {
		if(instance != null && instance._initialized) {
           return LoadGameDataInAsset(GameDataManager.badgePathDataTxtFile);
		}
		return string.Empty;
	}

	/// <summary>
	/// This is an instance method, unlike the static GetBeginningData, which deserializes the same
	/// file.
	/// </summary>
	public string GetBeginningDataJson() {
		if(instance != null && instance._initialized) {
			return LoadGameDataInAsset(GameDataManager.beginningDataTxtFile);
		}
		return string.Empty;
	}
	public static void GetPopupDataDict(Action<Dictionary<string, object>> callback) {
		// Before initialization, this reads a copy with the same name from Resources instead of
		// the downloaded bundle.
		if(instance._initialized) {
			callback((Dictionary<string, object>)Json.Deserialize(instance.LoadGameDataInAsset(GameDataManager.popupDataTxtFile)));
		}
		else {
			var jsonFile = Resources.Load(popupDataTxtFile, typeof(TextAsset)) as TextAsset;
			callback((Dictionary<string, object>)Json.Deserialize(jsonFile.text));
		}
	}
	public static void GetBeginningData(Action<Dictionary<string, object>> callback) {
		if(instance._initialized) {
			callback((Dictionary<string, object>)Json.Deserialize(instance.LoadGameDataInAsset(GameDataManager.beginningDataTxtFile)));
		}
		else {
			// Before initialization the caller receives an empty dictionary, not null.
			callback(new Dictionary<string, object>());
		}
	}
	public static void GetLanguageDataCSV(string txtFile, Action<bool, string> callback) {
		// With no instance, the callback gets (false, string.Empty), whereas a download error
		// below gives (false, null).
		if(instance == null) callback(false, string.Empty);
		else if(instance.localizationAsset == null) {
			DLCManager.GetDownloadedAssetBundle(GameDataManager.localizationAssetName, (errorMsg, asset) => {
				if(string.IsNullOrEmpty(errorMsg)) {
					instance.localizationAsset = asset;
					// Once the bundle is cached, the recursive call takes the final branch and
					// reads the file. Later requests skip the download.
					GetLanguageDataCSV(txtFile, callback);
	    		}
	    		else callback(false, null);
	        });
		}
		else callback(true, instance.LoadDataInAsset(txtFile, instance.localizationAsset));
	}
}
