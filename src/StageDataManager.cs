/*
 * Loads a downloaded asset bundle of JSON text files and serves parsed stage, event, dialog, track
 * and enemy tables from it as nested dictionaries. LoadStageDataAsset must succeed first: it
 * stores the bundle and fills the caches, and most getters return null while the bundle is absent.
 * Separately, event data registered through UpdateStageActivation decides which stages are active
 * and at which level, and GetUIData combines that with the player's stage records to build per-act
 * menu data. Static helpers check a car against a stage's part restriction and take the act prefix
 * from a stage id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;

using Twitchy.Localization;

using Ionic.Zlib;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Zip.Compression;

/// <summary>
/// 遊戲數據管理
/// </summary>
public class StageDataManager : MonoBehaviour 
{
    public const string gameDataAssetName = "stageData.unity3d";

	// JSON Format
	public const string storyDataTxtFile	= "ActData";
	/// <summary>
	/// Asset names of the JSON tables inside the bundle, each read as a TextAsset through
	/// LoadDataInAsset.
	/// </summary>
	public const string activityDataTxtFile	= "EventData";
	public const string pvpDataTxtFile		= "PvpData";
	public const string dialogDataTxtFile   = "DialogData";
	public const string trackDataTxtFile	= "TrackData";
	public const string enemyDataTxtFile	= "EnemyData";
	
	// Asset Bundle
	private AssetBundle stageDataAsset;
	
	/// <summary>
	/// True once a bundle has been stored and until UnloadStageDataAsset clears it.
	/// </summary>
	public bool IsLoaded { get { return (stageDataAsset != null); } }

	#region Stage Data
	/// <summary>
	/// Story Data
	/// </summary>
	private Dictionary<string, object> _storyDatas;
	/// <summary>
	/// Stage id to the stage entry of a registered event, stamped with eventId and its index as
	/// level; a stage counts as active only while it has an entry here.
	/// </summary>
	private Dictionary<string, Dictionary<string, object>> _stageActivation;
	
	/// <summary>
	/// Activity Data
	/// </summary>
	private Dictionary<string, object> _activityDatas;

	/// <summary>
	/// Dialog Data
	/// </summary>
	private Dictionary<string, object> _dialogDatas;
	
	/// <summary>
	/// Track Data
	/// </summary>
	private Dictionary<string, object> _trackDatas;
	
	/// <summary>
	/// Enemy Data
	/// </summary>
	private Dictionary<string, object> _enemyDatas;
	/// <summary>
	/// Filled together with _enemyDatas from the same EnemyData file, under its enemy and
	/// enemyParts keys.
	/// </summary>
	private Dictionary<string, object> _enemyParts;
	#endregion
	
	#region Event Data
	/// <summary>
	/// Event data
	/// </summary>
	private Dictionary<string, Dictionary<string, object>> _eventData;
	#endregion
	
	/// <summary>
	/// Initialize
	/// </summary>
	public void Initialize(Action<bool> callback)
	{
		LoadStageDataAsset(callback);
	}

	/// <summary>
	/// Loading game data in asset bundle.
	/// </summary>
	public void LoadStageDataAsset(Action<bool> callback)
	{
        // Loading runs through the DLCManager callback, so the caches below are filled only when
        // callback receives true.
        DLCManager.GetDownloadedAssetBundle(gameDataAssetName, (string errorMsg, AssetBundle asset) => {
            if (string.IsNullOrEmpty(errorMsg)) // no error
            {
                // The bundle must be stored before the getters below run, since each returns null
                // while it is absent.
                this.stageDataAsset = asset; // unload when entering races
                // GetStoryData and GetActivityData keep an existing cache and parse only when the
                // field is null; dialog, track and enemy tables are parsed again on every load.
                this._storyDatas = this.GetStoryData();
                this._activityDatas = this.GetActivityData();
                this._dialogDatas = this.GetDialogData();
                this._trackDatas = this.GetTrackData();
                Dictionary<string, object> enemyAndPart = this.GetEnemyData();
                // The EnemyData JSON must hold both enemy and enemyParts, otherwise this throws
                // before callback runs.
                this._enemyDatas = (Dictionary<string, object>)enemyAndPart["enemy"];
                this._enemyParts = (Dictionary<string, object>)enemyAndPart["enemyParts"];

                callback.Invoke(true);
            }
            else // problem loading
            {
                callback.Invoke(false);
            }
        });
	}

	/// <summary>
	/// Unloding All
	/// </summary>
	public void UnloadStageDataAsset()
	{
		if (stageDataAsset != null)
		{
			// Unload(true) also destroys objects already loaded from the bundle.
			stageDataAsset.Unload(true);
		}
		this.stageDataAsset = null;
		// Clearing these makes the next load parse story and activity data afresh instead of
		// keeping the old cache.
		this._storyDatas = null;
		this._activityDatas = null;
	}

	/// <summary>
	/// Each stage dictionary of the event is changed in place: it gets the event id and its
	/// position in the stages list as level, so the third stage gets level 2, which GetUIData uses
	/// to find the stage that must be cleared first. A stage id already present, from any event, is
	/// overwritten.
	/// </summary>
	public void UpdateStageActivation(Dictionary<string, object> eventData) {
		if (this._stageActivation == null) this._stageActivation = new Dictionary<string, Dictionary<string, object>>();
		String eventId= (String)eventData["eventId"];
		var stages = (List<object>)eventData["stages"];
		for (Int32 i = 0; i < stages.Count; i++) {
			var stage = (Dictionary<string, object>)stages[i];
			stage["eventId"] = eventId;
			stage["level"] = i;
			this._stageActivation[stage["stageId"].ToString()] = stage;
		}
		
		if (this._eventData == null) this._eventData = new Dictionary<string, Dictionary<string, object>>();
		// Registering the same eventId again replaces its event data; activation entries of stages
		// dropped from the new version remain.
		this._eventData[eventId] = eventData;
	}
	
	/// <summary>
	/// Removes each event whose type is race together with the activation entries of its stages;
	/// events of other types stay.
	/// </summary>
	public void ClearActivityActivation() {
		if (this._eventData != null) {
			// Keys are collected first because removing from _eventData while enumerating it
			// throws InvalidOperationException.
			var removeList = new List<String>();
			foreach (var keyValue in this._eventData) {
				var eventData = keyValue.Value;
				if (eventData["type"].ToString() == "race") {
					removeList.Add(keyValue.Key);
					var stages = (List<object>)eventData["stages"];
					for (Int32 i = 0; i < stages.Count; i++) {
						var stage = (Dictionary<string, object>)stages[i];
						var stageId = stage["stageId"].ToString();
						// _stageActivation is non-null here, since UpdateStageActivation creates
						// it before _eventData.
						this._stageActivation.Remove(stageId);
					}
				}
			}
			foreach(var key in removeList) {
				if (this._eventData.ContainsKey(key)) this._eventData.Remove(key);
			}
		}
	}

	/// <summary>
	/// Get the name of current event, for library to determine if should unlock
	/// </summary>
	public List<String> GetCurrentEventIds() {
		// Returns a new list copied from the keys; null when no event has been registered.
		if (this._eventData != null)
			return new List<String>(this._eventData.Keys);
		return null;
	}

	/// <summary>
	/// Loads data in asset.
	/// </summary>
	/// <returns>The data in asset.</returns>
	/// <param name="fileName">File name.</param>
	private string LoadDataInAsset(string fileName)
	{
		// The public getters check the bundle themselves before reaching this.
		if (stageDataAsset == null) return string.Empty;
		TextAsset asset = stageDataAsset.Load(fileName) as TextAsset;
		return asset.text;
	}
	
	/// <summary>
	/// 取得可以顯示在選單上的資料
	/// </summary>
	/// <returns>The UI data.</returns>
	/// <param name="datas">Datas.</param>
	private Dictionary<string, object> GetUIData(Dictionary<string, object> datas, bool activity=false)
	{
		// Groups the entries of datas by act_id into one act entry with NAME, STAGES, STAGE_COUNT
		// and ORDER, following the order datas enumerates. A stage is left out when it is
		// inactive, fails its prerequisite, or sits in act a0 and is already recorded.
		Dictionary<string, object> uiData = new Dictionary<string, object>();
		
		bool hasStageRecord = false;
		int count = 0;
		string currentActId = string.Empty;
		foreach(KeyValuePair<string, object> data in datas)
		{
			Dictionary<string, object> value = (Dictionary<string, object>)data.Value;
			
			string actId = (string)value["act_id"];

			// An act's count is written when the next entry belongs to another act; if an act's
			// stages were split into two runs, the later run restarts the count and overwrites
			// STAGE_COUNT.
			if (currentActId != actId)
			{
				// 更新上一個 AC 的資訊 
				if (!string.IsNullOrEmpty(currentActId) && uiData.ContainsKey(currentActId))
				{
					Dictionary<string, object> actData = (Dictionary<string, object>)uiData[currentActId];
					actData["STAGE_COUNT"] = count;
				}
				
				// 換 AC 初使化記數
				currentActId = actId;
				count = 0;
			}
			
			// Counted before the filters below, so STAGE_COUNT covers every entry of the act: five
			// entries with two filtered give STAGE_COUNT 5 and three STAGES.
			count ++;
			
			Dictionary<string, object> actContent = new Dictionary<string, object>();
			
			// Reuses the act entry already built so its STAGES list keeps growing.
			if (uiData.ContainsKey(actId))
			{
				actContent = (Dictionary<string, object>)uiData[actId];
			}
			
			actContent["NAME"]   = TwitchyDynamicLocalizer.Get(actId);
			
			string stageId = (string)value["stage_id"];
			
			List<object> stages = new List<object>();
			if (actContent.ContainsKey("STAGES"))
			{
				stages = (List<object>)actContent["STAGES"];
			}
			
			if (actId == "a0")
			{
				if (GameDataManager.PlayerDataManager.HasStageRecord(stageId))
				{
					continue;
				}
			}
			// Stages without an activation entry are never shown, in story or activity mode.
			if (!this.IsStageActived(stageId)) {
				continue;
			}

			var activation = this.GetStageActivationData(stageId);

			var requirePassed = false;
			if (activity) {
				//if stage locked, don't show
				//if prereq stage left, not locked anyway
				var cond = Convert.ToInt32(activation["level"]);
				// Level 0 is always open; level n is open when stages[n-1], the n-th stage already
				// listed for this act, has a player record. A stage at level 2 with two listed
				// stages checks the second one's STAGE_ID; a level beyond the listed count stays
				// locked.
				if (cond  == 0) {
					requirePassed = true;
				}
				else if (cond <= stages.Count) {
					var stage = (Dictionary<string, object>)stages[cond - 1];
					var prereqId = stage["STAGE_ID"].ToString();
					if (GameDataManager.PlayerDataManager.HasStageRecord(prereqId)) {
						requirePassed = true;
					} else {
						requirePassed = false;
					}
				}
			}
			else if (activation.ContainsKey("prereqId")) {
				// Story stages with a prereqId open only once the player has a record for it;
				// without prereqId they are open.
				var prereqId = (String)activation["prereqId"];
				requirePassed = GameDataManager.PlayerDataManager.HasStageRecord(prereqId);
			}
			else {
				requirePassed = true;
			}
			if (!requirePassed) continue;
			Dictionary<string, object> stageContent = new Dictionary<string, object>();

			stageContent["NAME"]     = TwitchyDynamicLocalizer.Get(stageId);
			stageContent["STAGE_ID"] = stageId;
			stageContent["TRACK_ID"] = (string)value["track_id"];
			stageContent["BG_ID"]    = (string)value["bg_id"];
			
			stageContent["STAM"]	 = value["stam_value"];
			stageContent["RANK"]	 = GameDataManager.PlayerDataManager.GetStageRank(stageId);

			stages.Add(stageContent);
			
			actContent["STAGES"] = stages;
		
			// An act enters uiData only after one of its stages passes, so acts whose stages are
			// all filtered have no entry.
			if (stages.Count > 0)
			{
				uiData[actId] = actContent;
			}
		}
		
		// Closes the count of the last act, which the act-change check never reaches.
		if (!string.IsNullOrEmpty(currentActId) && uiData.ContainsKey(currentActId))
		{
			Dictionary<string, object> actData = (Dictionary<string, object>)uiData[currentActId];
			actData["STAGE_COUNT"] = count;
		}
		
		// ORDER numbers the acts from 0 in uiData's enumeration order.
		int order = 0;
		foreach(KeyValuePair<string, object> data in uiData)
		{
			Dictionary<string, object> actContent = (Dictionary<string, object>)data.Value;
			
			actContent["ORDER"] = order;
			
			order ++;
		}
		
		return uiData;
	}

	/// <summary>
	/// 取得 Story的UI資料
	/// </summary>
	/// <returns>The story UI data.</returns>
	public Dictionary<string, object> GetStoryUIData()
	{
		if (_storyDatas != null)
		{
			// Built fresh on each call from the cached story table.
			return GetUIData(this._storyDatas);
		}
		
		return null;
	}

	/// <summary>
	/// Get the story data.
	/// </summary>
	/// <returns>The story data.</returns>
	public Dictionary<string, object> GetStoryData()
	{
		if (stageDataAsset != null)
		{
			if (this._storyDatas == null)
			{
				this._storyDatas = (Dictionary<string, object>)Json.Deserialize(LoadDataInAsset(storyDataTxtFile));
			}
			return this._storyDatas;
		}
		return null;
	}
	
	public Dictionary<string, Dictionary<string, object>> GetStageActivationData() {
		return this._stageActivation;
	}

	public Dictionary<string, object> GetStageActivationData(string id) {
		if (this._stageActivation != null && this._stageActivation.ContainsKey(id))
			return this._stageActivation[id];
		return null;
	}
	
	public bool IsStageActived(String id) {
		return this._stageActivation != null && this._stageActivation.ContainsKey(id);
	}

	/// <summary>
	/// 實際 Story Stage 的數據
	/// </summary>
	/// <returns>The story stage.</returns>
	/// <param name="id">Identifier.</param>
	public Dictionary<string, object> GetStoryStage(string id)
	{
		if (stageDataAsset != null)
		{
			
			if (this._storyDatas != null && this._storyDatas.ContainsKey(id))
			{
				return (Dictionary<string, object>)(this._storyDatas[id]);
			}
		}
		return null;
	}

	/// <summary>
	/// 取得 Activity的UI資料
	/// </summary>
	/// <returns>The activity UI data.</returns>
	public Dictionary<string, object> GetActivityUIData()
	{
		if (_activityDatas != null)
		{
			return GetUIData(this._activityDatas, true);
		}
		
		return null;
	}

	/// <summary>
	/// Get the activity data.
	/// </summary>
	/// <returns>The activity data.</returns>
	public Dictionary<string, object> GetActivityData()
	{
		if (stageDataAsset != null)
		{
			if (this._activityDatas == null)
			{
				this._activityDatas = (Dictionary<string, object>)Json.Deserialize(LoadDataInAsset(activityDataTxtFile));
			}
			return this._activityDatas;
		}
		return null;
	}

	/// <summary>
	/// 實際 Activity Stage 的數據
	/// </summary>
	/// <returns>The activity stage.</returns>
	/// <param name="id">Identifier.</param>
	public Dictionary<string, object> GetActivityStage(string id)
	{
		if (stageDataAsset != null && this._activityDatas != null)
		{
			// Indexes directly, so unlike GetStoryStage an id missing from the table throws
			// KeyNotFoundException.
			return (Dictionary<string, object>)this._activityDatas[id];
		}
		return null;
	}
	
	public Dictionary<string, object> GetEventData(String id) {
		return this._eventData[id];
	}

	public Dictionary<string, Dictionary<string, object>> GetEventData() {
		return this._eventData;
	}

	/// <summary>
	/// Get the pvp data.
	/// </summary>
	/// <returns>The pvp data.</returns>
	public Dictionary<string, object> GetPvpData()
	{
		if (stageDataAsset != null)
		{
			// PvP, dialog, track and enemy getters parse their file again on each call rather than
			// caching.
			return (Dictionary<string, object>)Json.Deserialize(LoadDataInAsset(pvpDataTxtFile));
		}
		return null;
	}

	/// <summary>
	/// Get the dialog data.
	/// </summary>
	/// <returns>The dialog data.</returns>
	public Dictionary<string, object> GetDialogData()
	{
		if (stageDataAsset != null)
		{
			return (Dictionary<string, object>)Json.Deserialize(LoadDataInAsset(dialogDataTxtFile));
		}
		return null;
	}
	
	public bool HasDialog(string id) {
		if (this._dialogDatas != null && this._dialogDatas.ContainsKey(id))
			return true;
		return false;
	}
	
	/// <summary>
	/// 實際 Dialog 段落的數據
	/// </summary>
	/// <returns>The dialog stage.</returns>
	/// <param name="id">Identifier.</param>
	public List<object> GetDialogActList(string id)
	{
		if (stageDataAsset != null && this._dialogDatas != null)
		{
			// The id must exist in the dialog table; HasDialog checks that first.
			return (List<object>)this._dialogDatas[id];
		}
		return null;
	}

	/// <summary>
	/// Get the track data.
	/// </summary>
	/// <returns>The track data.</returns>
	public Dictionary<string, object> GetTrackData()
	{
		if (stageDataAsset != null)
		{
			return (Dictionary<string, object>)Json.Deserialize(LoadDataInAsset(trackDataTxtFile));
		}
		return null;
	}

	/// <summary>
	/// 依照 ID 返回特定賽道的資料
	/// </summary>
	/// <returns>The track.</returns>
	/// <param name="id">Identifier.</param>
	public Dictionary<string, object> GetTrack(string id)
	{
		if (stageDataAsset != null && this._trackDatas != null)
		{
			return (Dictionary<string, object>)this._trackDatas[id];
		}
		return null;
	}
	
	/// <summary>
	/// 取得敵人的資料表
	/// </summary>
	/// <returns>The enemy data.</returns>
	public Dictionary<string, object> GetEnemyData()
	{
		if (stageDataAsset != null)
		{
			return (Dictionary<string, object>)Json.Deserialize(LoadDataInAsset(enemyDataTxtFile));
		}
		return null;
	}
	
	/// <summary>
	/// 返回指定ID的車種配置
	/// </summary>
	/// <returns>The enemy.</returns>
	/// <param name="id">Identifier.</param>
	public Dictionary<string, object> GetEnemy(string id)
	{
		if (stageDataAsset != null && this._enemyDatas != null)
		{
			return (Dictionary<string, object>)(this._enemyDatas[id]);
		}
		return null;
	}

	/// <summary>
	/// 返回指定ID的零件數據
	/// </summary>
	/// <returns>The part.</returns>
	/// <param name="id">Identifier.</param>
	public Dictionary<string, object> GetEnemyPart(string id)
	{
		// Returns null for an unknown part id, which GetEnemyRaceCarData passes on to
		// CreatePartsData.
		if (stageDataAsset != null && this._enemyParts != null && this._enemyParts.ContainsKey(id))
		{
			return (Dictionary<string, object>)(this._enemyParts[id]);
		}
		return null;
	}
	
	/// <summary>
	/// 取得敵人的景品數據
	/// </summary>
	/// <returns>The enemy race car data.</returns>
	/// <param name="id">Identifier.</param>
	public RaceCarData GetEnemyRaceCarData(string id)
	{
		return GetEnemyRaceCarData(GetEnemy(id));
	}
	
	/// <summary>
	/// 取得敵人的景品數據
	/// </summary>
	/// <returns>The enemy race car data.</returns>
	/// <param name="carDict">Car dict.</param>
	public RaceCarData GetEnemyRaceCarData(Dictionary<string, object> carDict)
	{
		// The enemy entry's keys are part type names with part ids as values; metadata keys, null
		// values, non-string values and empty ids are skipped.
		RaceCarData raceCarData = new RaceCarData();
		
		//parts data
		raceCarData.partsDict = new Dictionary<EditablePartTypeEnum, PartsData>();
		
		foreach(KeyValuePair<string, object> data in carDict)
		{
			//略過一些不是零件的 key
			if (data.Key == "car_name")
			{
				continue;
			}

			//取得敵人ID (可用於獎勵系統)
			if (data.Key == "enemy_id")
			{
				raceCarData.id = (string)data.Value;
				continue;
			}
			
			//略過自定義的車子名稱
			if (data.Key == "name")
			{
				continue;
			}
			
			//略過車名頭像
			if (data.Key == "avatarId")
			{
				continue;
			}
			
			//略過排名分數
			if (data.Key == "rankingPts")
			{
				continue;
			}
			
			//略過勝場
			if (data.Key == "wins")
			{
				continue;
			}
			
			//略過失敗次數
			if (data.Key == "losses")
			{
				continue;
			}
			
			//略過 null value 的 key
			if (data.Value == null)
			{
				continue;
			}
			
			//sometime will use string as parts data. So skipping it now.
			if (!data.Value.IsType<string>())
			{
				continue;
			}
			
			string partId = (string)data.Value;
			
			if (string.IsNullOrEmpty(partId))
			{
				continue;
			}
			
			Dictionary<string, object> partsDict = GetEnemyPart(partId);
			
			// Only keys that convert to a defined EditablePartTypeEnum value add a part.
			EditablePartTypeEnum partType = Util.ParseTo<EditablePartTypeEnum>(data.Key);
			if (System.Enum.IsDefined(typeof(EditablePartTypeEnum), partType))
			{
				PartsData partsData = GameDataManager.PartsDataManager.CreatePartsData(partsDict);
				// A part that CreatePartsData cannot build is skipped, leaving that slot empty.
				if (partsData == null)
				{
					Debug.Log ("wtf?!");
					continue;
				}
				raceCarData.partsDict.Add(partType, GameDataManager.PartsDataManager.CreatePartsData(partsDict));
			}
			else
			{
				continue;
			}
		}
		
		// With no name set, the car takes the localized partsId of its body part.
		if (string.IsNullOrEmpty(raceCarData.Name) && raceCarData.partsDict.ContainsKey(EditablePartTypeEnum.body))
		{
			raceCarData.Name = TwitchyDynamicLocalizer.Get(raceCarData.partsDict[EditablePartTypeEnum.body].partsId);
		}
		
		return raceCarData;
	}
	#region Restriction
	/// <summary>
	/// Returns an empty string when the car may race on the stage, otherwise a localized message.
	/// The check passes while RACE_RESTRICTION is locked or the stage has no restriction type.
	/// restriction_type names the car slot; restriction_id demands that exact part id, and
	/// restriction_star, used only when no id is set, demands that grade.
	/// </summary>
	public static String CheckRaceRestriction(RaceMode mode, String stageId, String carId) {
		if (!GameDataManager.SystemSettingManager.CheckFunctionUnlock("RACE_RESTRICTION")) return String.Empty;
		
		Dictionary<string, object> stage = null;
		if (mode == RaceMode.STORY) {
			stage = GameDataManager.StageDataManager.GetStoryStage(stageId);
		}
		else if (mode == RaceMode.ACTIVITY) {
			stage = GameDataManager.StageDataManager.GetActivityStage(stageId);
		}
		else if (mode == RaceMode.PVC || mode == RaceMode.PVP) {
			stage = GameDataManager.PvpDataManager.GetPvpStage(stageId);
		}
		// An unknown stage, or a mode other than the four handled, gives the not-found message.
		if (stage == null) return TwitchyDynamicLocalizer.Get("STAGE_DATA_NOT_FOUND");
		if (!stage.ContainsKey("restriction_type") || !stage.ContainsKey("restriction_id") || !stage.ContainsKey("restriction_star")) 
			return String.Empty;
		var restrictionZone = (String)stage["restriction_type"];
		if (Util.IsNullOrEmpty(restrictionZone)) return String.Empty;
		
		var car = GameDataManager.PlayerDataManager.GetCar(carId);
		var restrictionId = (String)stage["restriction_id"];
		// The grade is compared as text, so both sides must stringify alike.
		var restrictionStar = stage["restriction_star"].ToString();
		if (Util.IsNullOrEmpty(restrictionId) && Util.IsNullOrEmpty(restrictionStar)) return String.Empty;
		// An empty slot fails: the part message when an id is required, otherwise the grade
		// message.
		if (!car.ContainsKey(restrictionZone) || car[restrictionZone] == null) {
			if (!Util.IsNullOrEmpty(restrictionId)) return String.Format(TwitchyDynamicLocalizer.Get("RACE_RESTRICTION_PART"), TwitchyDynamicLocalizer.Get(restrictionZone), TwitchyDynamicLocalizer.Get(restrictionId));
			return String.Format(TwitchyDynamicLocalizer.Get("RACE_RESTRICTION_STAR"), TwitchyDynamicLocalizer.Get(restrictionZone), TwitchyDynamicLocalizer.Get("GRADE_"+restrictionStar));
		} else {
			var part = (Dictionary<String, object>)car[restrictionZone];
			if (part.ContainsKey("partId") && !Util.IsNullOrEmpty(part["partId"].ToString())) {
				var partId = (String)part["partId"];
				if (!Util.IsNullOrEmpty(restrictionId)) {
					if (restrictionId == partId) return String.Empty;
					return String.Format(TwitchyDynamicLocalizer.Get("RACE_RESTRICTION_PART"), TwitchyDynamicLocalizer.Get(restrictionZone), TwitchyDynamicLocalizer.Get(restrictionId));
				} else if (!Util.IsNullOrEmpty(restrictionStar)) {
					// The grade comes from the part's data table, not from the car entry.
					var partData = GameDataManager.PartsDataManager.GetPartsDict(partId);
					if (partData.ContainsKey("grade")) {
						if (restrictionStar == partData["grade"].ToString()) return String.Empty;
						return String.Format(TwitchyDynamicLocalizer.Get("RACE_RESTRICTION_STAR"), TwitchyDynamicLocalizer.Get(restrictionZone), TwitchyDynamicLocalizer.Get("GRADE_"+restrictionStar));
					}
					return TwitchyDynamicLocalizer.Get("PART_DATA_NOT_FOUND");
				} else {
					return String.Empty;
				}
			} else {
				// A slot entry without a partId fails the same way as an empty slot.
				if (!Util.IsNullOrEmpty(restrictionId)) return String.Format(TwitchyDynamicLocalizer.Get("RACE_RESTRICTION_PART"), TwitchyDynamicLocalizer.Get(restrictionZone), TwitchyDynamicLocalizer.Get(restrictionId));
				if (!Util.IsNullOrEmpty(restrictionStar)) return String.Format(TwitchyDynamicLocalizer.Get("RACE_RESTRICTION_STAR"), TwitchyDynamicLocalizer.Get(restrictionZone), TwitchyDynamicLocalizer.Get("GRADE_"+restrictionStar));
				return TwitchyDynamicLocalizer.Get("PART_DATA_NOT_FOUND");
			}
		}
	}
	#endregion
	/// <summary>
	/// Returns the text before the first lowercase s, or before the first uppercase S when there is
	/// none, so a3s2 gives a3; ids with neither letter, or null or empty ids, give an empty string.
	/// </summary>
	public static String GetActByStageId(string unlock_stage_id) {
		if (Util.IsNullOrEmpty(unlock_stage_id)) return string.Empty;
		var i = unlock_stage_id.IndexOf('s');
		if (i == -1) {
			i = unlock_stage_id.IndexOf('S');
			if (i == -1) return string.Empty;
			return unlock_stage_id.Substring(0,i);
		}
		return unlock_stage_id.Substring(0,i);
		
	}
	#region UNITY CALLBACK FUNCTIONS
	void OnDestroy()
	{
		if (stageDataAsset != null)
		{
			stageDataAsset.Unload(true);
		}
	}
	#endregion
}
