using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using Twitchy;

/// <summary>
/// The signed-in player's data as the server hands it over: basic info and currencies, stamina
/// meters, inventory limits, parts and cars, materials, fragments, stage records, mail and the
/// daily bonus. Player levels come from the gameData "PlayerLevel" table.
/// </summary>
public class PlayerDataManager : MonoBehaviour {
	const string timeFormat = "yyyy-MM-dd HH:mm:ss.fff";

	int[] levelData = new int[0];

	string _friendCode = string.Empty;
	Dictionary<string, object> _info = new Dictionary<string, object>();
	Dictionary<string, object> _stamina = new Dictionary<string, object>();
	Dictionary<StaminaType, TicketTimer> _staminaTimers = new Dictionary<StaminaType, TicketTimer>();
	Dictionary<string, object> _limits = new Dictionary<string, object>();
	Dictionary<string, Dictionary<string, object>> _parts = new Dictionary<string, Dictionary<string, object>>();
	// Part item id → car id. Starts from the cars the server sent; the car editor changes it
	// before a car is saved.
	Dictionary<string, string> _partsInUse = new Dictionary<string, string>();
	Dictionary<string, Dictionary<string, string>> _cars = new Dictionary<string, Dictionary<string, string>>();
	string _mainCarId = string.Empty;
	Dictionary<string, int> _materials = new Dictionary<string, int>();
	Dictionary<string, int> _fragments = new Dictionary<string, int>();
	Dictionary<string, int> _stageRecords = new Dictionary<string, int>();
	List<object> _mailData;
	Dictionary<string, object> _dailyBonusData;

	public void Initialize(string playerDataJson, Action callback) {
		var data = MiniJsonTools.JsonToDictionary(playerDataJson);
		var levels = (data != null && data.ContainsKey("PlayerLevel")) ? (List<object>)data["PlayerLevel"] : new List<object>();
		// Entry i holds the total exp needed for level i+1, as in RaceData's PartsLevel.
		levelData = new int[levels.Count];
		for (int i = 0; i < levels.Count; i++) {
			levelData[i] = Convert.ToInt32(((Dictionary<string, object>)levels[i])["exp"]);
		}
		callback();
	}

	#region Basic data
	/// <summary>
	/// Replaces everything with what sign-up or log-in sent. A missing section leaves that part
	/// empty.
	/// </summary>
	public void SetStartingData(Dictionary<string, object> startingData) {
		_info = new Dictionary<string, object>(GetSection(startingData, "info"));
		_stamina = new Dictionary<string, object>();
		_staminaTimers = new Dictionary<StaminaType, TicketTimer>();
		UpdateStamina(GetSection(startingData, "stamina"));
		_limits = new Dictionary<string, object>(GetSection(startingData, "limits"));
		UpdatePartsList(GetSection(startingData, "parts"));

		_cars = new Dictionary<string, Dictionary<string, string>>();
		foreach (var car in GetSection(startingData, "cars")) {
			var carDict = new Dictionary<string, string>();
			foreach (var slot in (Dictionary<string, object>)car.Value) {
				carDict[slot.Key] = (slot.Value == null) ? null : Convert.ToString(slot.Value);
			}
			carDict["carId"] = car.Key;
			_cars[car.Key] = carDict;
		}
		_mainCarId = (startingData.ContainsKey("mainCar") && startingData["mainCar"] != null) ? Convert.ToString(startingData["mainCar"]) : string.Empty;
		ResetInUseParts();

		_materials = ToIntDict(GetSection(startingData, "materials"));
		_fragments = ToIntDict(GetSection(startingData, "fragments"));
		_stageRecords = ToIntDict(GetSection(startingData, "stages"));
	}

	public void SetFriendCode(string code) {
		_friendCode = code;
		GameLocalSaveManager.SaveFriendCode(code);
	}

	public string FriendCode {
		get { return _friendCode; }
	}

	public string PlayerId {
		get { return _info.ContainsKey("playerId") ? Convert.ToString(_info["playerId"]) : string.Empty; }
	}

	public string PlayerName {
		get { return _info.ContainsKey("name") ? (string)_info["name"] : string.Empty; }
	}

	public string AvatarId {
		get { return _info.ContainsKey("avatarId") ? (string)_info["avatarId"] : string.Empty; }
	}

	public bool TutorialDone {
		get { return _info.ContainsKey("tutorialDone") && Convert.ToBoolean(_info["tutorialDone"]); }
	}

	/// <summary>
	/// name, avatarId, coins, gems, exp, tutorialDone and whatever else the server's info holds.
	/// </summary>
	public Dictionary<string, object> BasicData {
		get { return _info; }
	}

	/// <summary>
	/// Merges the server's info and returns, for each number that changed, the new value minus the
	/// old one. Example: coins 100 → 160 gives {"coins": 60}.
	/// </summary>
	public Dictionary<string, int> UpdateInfo(Dictionary<string, object> info) {
		var changed = new Dictionary<string, int>();
		if (info == null) return changed;
		foreach (var pair in info) {
			if (_info.ContainsKey(pair.Key) && IsNumber(_info[pair.Key]) && IsNumber(pair.Value)) {
				int diff = Convert.ToInt32(pair.Value) - Convert.ToInt32(_info[pair.Key]);
				if (diff != 0) changed[pair.Key] = diff;
			}
			_info[pair.Key] = pair.Value;
		}
		return changed;
	}

	public int GetCurrency(StoreDataManager.Currency currency) {
		string key = currency.GetName();
		return _info.ContainsKey(key) ? Convert.ToInt32(_info[key]) : 0;
	}

	public void AddCurrency(StoreDataManager.Currency currency, int amount) {
		// Real money is never held as a balance.
		if (currency == StoreDataManager.Currency.cash) return;
		_info[currency.GetName()] = GetCurrency(currency) + amount;
	}
	#endregion

	#region Level
	public int TotalExp {
		get { return _info.ContainsKey("exp") ? Convert.ToInt32(_info["exp"]) : 0; }
	}

	public int PlayerLevel {
		get { return GetLevel(TotalExp); }
	}

	/// <summary>
	/// The highest level whose total exp has been reached; level 1 below the first entry.
	/// </summary>
	public int GetLevel(int exp) {
		int level = 1;
		for (int i = 0; i < levelData.Length; i++) {
			if (exp >= levelData[i]) level = i + 1;
		}
		return level;
	}

	/// <summary>
	/// Level, exp gained inside that level, and the span of that level (0 at the top level).
	/// </summary>
	public void ExpToLevelData(int currentExp, out int level, out int exp, out int maxExp) {
		level = GetLevel(currentExp);
		maxExp = GetMaxExp(level);
		if (level > 1) {
			exp = currentExp - levelData[level - 1];
		} else {
			exp = currentExp;
		}
	}

	public int GetMaxExp(int level) {
		if (level >= 1 && level < levelData.Length) {
			return levelData[level] - levelData[level - 1];
		}
		return 0;
	}
	#endregion

	#region Stamina
	/// <summary>
	/// The meters by StaminaType name, with "qty" brought up to what has regenerated by now.
	/// </summary>
	public Dictionary<string, object> StaminaData {
		get {
			var result = new Dictionary<string, object>();
			foreach (var pair in _stamina) {
				var meter = new Dictionary<string, object>((Dictionary<string, object>)pair.Value);
				meter["qty"] = GetStamina(Util.ParseTo<StaminaType>(pair.Key));
				result[pair.Key] = meter;
			}
			return result;
		}
	}

	public int GetStamina(StaminaType type) {
		return _staminaTimers.ContainsKey(type) ? _staminaTimers[type].CurrentValue : 0;
	}

	/// <summary>
	/// Takes the meters given ({qty, max, interval, lastUpdate, serverTime}) and returns each one's
	/// current value and max, e.g. {"Stamina": 12, "StaminaMax": 30}.
	/// </summary>
	public Dictionary<string, int> UpdateStamina(Dictionary<string, object> stamina) {
		var result = new Dictionary<string, int>();
		if (stamina == null) return result;
		foreach (var pair in stamina) {
			if (!Enum.IsDefined(typeof(StaminaType), pair.Key)) continue;
			SetStaminaState(Util.ParseTo<StaminaType>(pair.Key), (Dictionary<string, object>)pair.Value);
			result[pair.Key] = GetStamina(Util.ParseTo<StaminaType>(pair.Key));
			result[pair.Key + "Max"] = _staminaTimers[Util.ParseTo<StaminaType>(pair.Key)].MaxValue;
		}
		StartTimers();
		return result;
	}

	public void UsePvcTicket() {
		AddStamina(StaminaType.PVCTicket, -1);
	}

	void SetStaminaState(StaminaType type, Dictionary<string, object> meter) {
		_stamina[type.GetName()] = meter;
		var timer = new TicketTimer();
		timer.SetState(meter);
		_staminaTimers[type] = timer;
	}

	/// <summary>
	/// Settles what has regenerated, then adds amount. A meter that was full starts regenerating
	/// from now; otherwise the part of a unit already regenerated is kept.
	/// </summary>
	void AddStamina(StaminaType type, int amount) {
		if (!_stamina.ContainsKey(type.GetName())) return;
		var meter = new Dictionary<string, object>((Dictionary<string, object>)_stamina[type.GetName()]);
		DateTime now = DateTime.UtcNow + TicketTimer.TimeOffset;
		double qty = Convert.ToDouble(meter["qty"]);
		double max = Convert.ToDouble(meter["max"]);
		int interval = Convert.ToInt32(meter["interval"]);
		DateTime lastUpdate = DateTime.ParseExact((string)meter["lastUpdate"], "yyyy-MM-dd HH:mm:ss.FFF", CultureInfo.InvariantCulture);
		double regained = qty;
		if (qty < max && interval > 0) {
			regained = Math.Min(max, qty + (now - lastUpdate).TotalSeconds / interval);
		}
		double whole = Math.Floor(regained);
		lastUpdate = (regained >= max || interval <= 0) ? now : now.AddSeconds(-(regained - whole) * interval);
		meter["qty"] = Math.Max(0, whole + amount);
		meter["lastUpdate"] = lastUpdate.ToString(timeFormat, CultureInfo.InvariantCulture);
		// serverTime is what TicketTimer sets its clock from; it is moved along so the clock stays.
		meter["serverTime"] = (now + TimeSpan.FromSeconds(10)).ToString(timeFormat, CultureInfo.InvariantCulture);
		SetStaminaState(type, meter);
		StartTimers();
	}

	/// <summary>
	/// Hands the meters to the scene's stamina, event key and PVC ticket timers once all three
	/// meters and timers exist.
	/// </summary>
	void StartTimers() {
		foreach (StaminaType type in Enum.GetValues(typeof(StaminaType))) {
			if (!_stamina.ContainsKey(type.GetName())) return;
		}
		if (StaminaTimer.Instance == null || PVCTicketTimer.Instance == null || EventKeyTimer.Instance == null) return;
		// Each timer sets the shared clock from its meter's serverTime, so every meter carries the clock as it is
		// now: an older serverTime would set the clock back.
		string serverNow = (DateTime.UtcNow + TicketTimer.TimeOffset + TimeSpan.FromSeconds(10)).ToString(timeFormat, CultureInfo.InvariantCulture);
		foreach (object meter in _stamina.Values) ((Dictionary<string, object>)meter)["serverTime"] = serverNow;
		TicketTimer.SetAllTimerStartingStates(_stamina);
	}
	#endregion

	#region Inventory
	/// <summary>
	/// Inventory size by part type name, plus "cars" and "friend"; values as the server sent them.
	/// </summary>
	public Dictionary<string, object> InventoryData {
		get { return _limits; }
	}

	public void UpdateInventory(Dictionary<string, object> limits) {
		if (limits == null) return;
		foreach (var pair in limits) {
			_limits[pair.Key] = pair.Value;
		}
	}

	/// <summary>
	/// The part types whose inventory is full, so that no further part of them fits.
	/// </summary>
	public List<PartsType> CheckPartInventory() {
		var fullTypes = new List<PartsType>();
		foreach (PartsType type in Enum.GetValues(typeof(PartsType))) {
			string key = type.GetName();
			if (!_limits.ContainsKey(key)) continue;
			if (GetPartsList(type).Count >= Convert.ToInt32(_limits[key])) {
				fullTypes.Add(type);
			}
		}
		return fullTypes;
	}

	public int NumOfCarSlot {
		get { return _limits.ContainsKey("cars") ? Convert.ToInt32(_limits["cars"]) : 0; }
	}
	#endregion

	#region Parts
	/// <summary>
	/// Replaces the part list with the server's {itemId: part}.
	/// </summary>
	public void UpdatePartsList(Dictionary<string, object> parts) {
		_parts = new Dictionary<string, Dictionary<string, object>>();
		foreach (var pair in parts) {
			_parts[pair.Key] = new Dictionary<string, object>((Dictionary<string, object>)pair.Value);
		}
	}

	public Dictionary<string, Dictionary<string, object>> PlayerPartDict {
		get {
			var result = new Dictionary<string, Dictionary<string, object>>();
			foreach (var pair in _parts) {
				result[pair.Key] = GetPlayerPart(pair.Key);
			}
			return result;
		}
	}

	/// <summary>
	/// Every part type, each with the item ids of the player's parts of that type.
	/// </summary>
	public Dictionary<PartsType, List<string>> PlayerPartsTypeList {
		get {
			var result = new Dictionary<PartsType, List<string>>();
			foreach (PartsType type in Enum.GetValues(typeof(PartsType))) {
				result[type] = GetPartsList(type);
			}
			return result;
		}
	}

	public List<string> GetPartsList(PartsType type) {
		var result = new List<string>();
		foreach (var pair in _parts) {
			if (PartTypeOf(pair.Value) == type) result.Add(pair.Key);
		}
		return result;
	}

	/// <summary>
	/// Parts of the type that are on no car, oldest first.
	/// </summary>
	public List<string> GetFreeParts(PartsType type) {
		var result = new List<string>();
		foreach (string id in GetPartsList(type)) {
			if (!IsPartInUse(id)) result.Add(id);
		}
		return result;
	}

	/// <summary>
	/// A copy of the part's data, with "carId" set to the car it is in use on, if any. Null for
	/// an id the player does not own.
	/// </summary>
	public Dictionary<string, object> GetPlayerPart(string partId) {
		if (string.IsNullOrEmpty(partId) || !_parts.ContainsKey(partId)) return null;
		var part = new Dictionary<string, object>(_parts[partId]);
		if (IsPartInUse(partId)) {
			part["carId"] = _partsInUse[partId];
		} else {
			part.Remove("carId");
		}
		return part;
	}

	public PartsData GetPartsData(string partId) {
		var part = GetPlayerPart(partId);
		if (part == null) return null;
		return GameDataManager.PartsDataManager.CreatePartsData(part);
	}

	/// <summary>
	/// Marks the part as used on carId, or as free with a null carId. Null ids are ignored.
	/// </summary>
	public void SetPartInUse(string partId, string carId) {
		if (string.IsNullOrEmpty(partId)) return;
		if (string.IsNullOrEmpty(carId)) {
			_partsInUse.Remove(partId);
		} else {
			_partsInUse[partId] = carId;
		}
	}

	public bool IsPartInUse(string partId) {
		return !string.IsNullOrEmpty(partId) && _partsInUse.ContainsKey(partId);
	}

	public string GetPartCarId(string partId) {
		return IsPartInUse(partId) ? _partsInUse[partId] : null;
	}

	/// <summary>
	/// Drops the editor's unsaved marks: a part is in use again exactly when a saved car holds it.
	/// </summary>
	public void ResetInUseParts() {
		_partsInUse = new Dictionary<string, string>();
		foreach (var car in _cars) {
			foreach (var slot in car.Value) {
				if (IsMountPoint(slot.Key) && !string.IsNullOrEmpty(slot.Value)) {
					_partsInUse[slot.Value] = car.Key;
				}
			}
		}
	}
	#endregion

	#region Cars
	public string MainCarId {
		get { return _mainCarId; }
		set { _mainCarId = value; }
	}

	/// <summary>
	/// carId → {carId, name, mount point → part item id}; copies, so callers may change them.
	/// </summary>
	public Dictionary<string, Dictionary<string, string>> GetCarList() {
		var result = new Dictionary<string, Dictionary<string, string>>();
		foreach (var car in _cars) {
			result[car.Key] = new Dictionary<string, string>(car.Value);
		}
		return result;
	}

	public List<string> CarList {
		get { return new List<string>(_cars.Keys); }
	}

	public int CarListCount() {
		return _cars.Count;
	}

	public int NumOfCar {
		get { return _cars.Count; }
	}

	public Dictionary<string, string> GetCarPartIdDict(string carId) {
		if (string.IsNullOrEmpty(carId) || !_cars.ContainsKey(carId)) return new Dictionary<string, string>();
		return new Dictionary<string, string>(_cars[carId]);
	}

	/// <summary>
	/// Turns {carId, name, mount point → part item id} into {carId, name, mount point → part
	/// data}; a mount point with no part, or a part the player does not own, gets null.
	/// </summary>
	public Dictionary<string, object> ToCarPartDict(Dictionary<string, string> carPartIdDict) {
		var result = new Dictionary<string, object>();
		foreach (var pair in carPartIdDict) {
			if (pair.Key == "carId" || pair.Key == "name") {
				result[pair.Key] = pair.Value;
			} else if (IsMountPoint(pair.Key)) {
				result[pair.Key] = GetPlayerPart(pair.Value);
			}
		}
		return result;
	}

	public Dictionary<string, object> GetCar(string carId) {
		return ToCarPartDict(GetCarPartIdDict(carId));
	}

	public RaceCarData GetRaceCarData(string carId) {
		return GameDataManager.PartsDataManager.GetRaceCarData(GetCar(carId));
	}

	public RaceCarData GetRaceCarData(Dictionary<string, string> carPartIdDict) {
		return GameDataManager.PartsDataManager.GetRaceCarData(ToCarPartDict(carPartIdDict));
	}

	/// <summary>
	/// A new car's part ids, built from the parts on no car; every slot is empty when the free
	/// parts cannot make a whole car.
	/// </summary>
	public Dictionary<string, string> CreateCarFromFreeParts() {
		return CarRoomController.CreateNewCarRandomData();
	}
	#endregion

	#region Materials and fragments
	public Dictionary<string, int> MaterialData {
		get { return new Dictionary<string, int>(_materials); }
	}

	public int GetMaterialQty(string matId) {
		return (matId != null && _materials.ContainsKey(matId)) ? _materials[matId] : 0;
	}

	public Dictionary<string, int> FragmentData {
		get { return new Dictionary<string, int>(_fragments); }
	}
	#endregion

	#region Rewards
	/// <summary>
	/// Adds the items of a reward list [{type, qty, id, data}]: parts (data is the new part),
	/// materials and fragments. Coins, gems, exp and stamina are not added here: every answer
	/// that carries rewards also carries the new totals in "info" or "stamina".
	/// </summary>
	public void AddRewards(List<object> rewards) {
		if (rewards == null) return;
		bool gotPart = false;
		foreach (object item in rewards) {
			var reward = (Dictionary<string, object>)item;
			string type = (string)reward["type"];
			int qty = reward.ContainsKey("qty") ? Convert.ToInt32(reward["qty"]) : 1;
			if (type == "part" || type == "rndpart") {
				if (!reward.ContainsKey("data") || reward["data"] == null) continue;
				var part = new Dictionary<string, object>((Dictionary<string, object>)reward["data"]);
				string itemId = (string)part["itemId"];
				_parts[itemId] = part;
				GameLocalSaveManager.AddNewParts(itemId);
				gotPart = true;
			} else if (type == "mat" || type == "rndmat") {
				AddQty(_materials, (string)reward["id"], qty);
			} else if (type == "frag" || type == "rndfrag") {
				AddQty(_fragments, (string)reward["id"], qty);
			}
		}
		if (gotPart) GameLocalSaveManager.SaveLastNewParts();
	}
	#endregion

	#region Stage records
	public bool HasStageRecord(string stageId) {
		return stageId != null && _stageRecords.ContainsKey(stageId);
	}

	/// <summary>
	/// The best stars won on the stage, 0 when it has no record.
	/// </summary>
	public int GetStageRank(string stageId) {
		return HasStageRecord(stageId) ? _stageRecords[stageId] : 0;
	}

	public void AddStageRecord(string stageId, int stars) {
		if (stars > GetStageRank(stageId)) {
			_stageRecords[stageId] = stars;
		}
	}

	/// <summary>
	/// Takes {eventId: {stageId: stars}} into the stage records.
	/// </summary>
	public void UpdataAllEventProgress(Dictionary<string, object> progress) {
		if (progress == null) return;
		foreach (var ev in progress) {
			var stages = ev.Value as Dictionary<string, object>;
			if (stages == null) continue;
			foreach (var stage in stages) {
				AddStageRecord(stage.Key, Convert.ToInt32(stage.Value));
			}
		}
	}
	#endregion

	#region Mail
	public List<object> MailData {
		get { return _mailData; }
	}

	/// <summary>
	/// Takes the mail answer {"data": [{msgId, msgType, flags, payload}]}.
	/// </summary>
	public void SetMailData(Dictionary<string, object> mailResponse) {
		_mailData = (mailResponse != null && mailResponse.ContainsKey("data")) ? mailResponse["data"] as List<object> : null;
	}

	/// <summary>
	/// Marks the mails read (flag 4) and keeps them in the local read list, which is what the
	/// mailbox counts new mail by.
	/// </summary>
	public void ReadMail(List<string> msgIds) {
		foreach (var mail in FindMails(msgIds)) {
			mail["flags"] = Convert.ToInt32(mail["flags"].ToString()) | 1 << 2;
		}
		foreach (string msgId in msgIds) {
			GameLocalSaveManager.AddReadMail(msgId);
		}
		GameLocalSaveManager.SaveReadMailsList();
	}

	/// <summary>
	/// Drops mails the server has deleted.
	/// </summary>
	public void DeleteMails(List<string> msgIds) {
		foreach (var mail in FindMails(msgIds)) {
			_mailData.Remove(mail);
		}
		foreach (string msgId in msgIds) {
			GameLocalSaveManager.RemoveReadMail(msgId);
		}
		GameLocalSaveManager.SaveReadMailsList();
	}

	/// <summary>
	/// Redeems every listed reward mail not read yet, in one request, and takes what it gives.
	/// </summary>
	public void CheckAndRedeemRewardMail() {
		var msgIds = new List<string>();
		if (_mailData != null) {
			foreach (object item in _mailData) {
				var mail = (Dictionary<string, object>)item;
				int flags = Convert.ToInt32(mail["flags"].ToString());
				string msgId = (string)mail["msgId"];
				// Same listing rule as the mailbox: flags exactly 0 or exactly 4.
				if ((string)mail["msgType"] == "reward" && (flags == 0 || flags == 1 << 2) && !GameLocalSaveManager.IsMailRead(msgId)) {
					msgIds.Add(msgId);
				}
			}
		}
		if (msgIds.Count == 0) return;
		PlayerAPIHandler.RedeemMail(msgIds, (_isSuccess, _redeemData) => {
			if (!_isSuccess || !_redeemData.ContainsKey("data")) return;
			var redeemData = (Dictionary<string, object>)_redeemData["data"];
			UpdateInfo(GetSection(redeemData, "info"));
			if (redeemData.ContainsKey("rewards")) AddRewards((List<object>)redeemData["rewards"]);
			ReadMail(msgIds);
		});
	}

	List<Dictionary<string, object>> FindMails(List<string> msgIds) {
		var result = new List<Dictionary<string, object>>();
		if (_mailData == null) return result;
		foreach (object item in _mailData) {
			var mail = (Dictionary<string, object>)item;
			if (msgIds.Contains((string)mail["msgId"])) result.Add(mail);
		}
		return result;
	}
	#endregion

	#region Daily bonus
	/// <summary>
	/// {data: weeks of day rewards, record: {bonusDays, redeemedDays}, items: rewards got now}.
	/// </summary>
	public Dictionary<string, object> DailyBonusData {
		get { return _dailyBonusData; }
	}

	public bool HasDailyBonus() {
		return _dailyBonusData != null;
	}

	public void UpdateDailyBonusRecord(Dictionary<string, object> bonusData) {
		_dailyBonusData = new Dictionary<string, object>(bonusData);
		if (!_dailyBonusData.ContainsKey("items")) {
			_dailyBonusData["items"] = new List<object>();
		}
	}

	/// <summary>
	/// Takes what claiming today's bonus gave: the panel shows it as got, today counts as
	/// redeemed, and the player gets all of it (the claim's answer has no info or stamina totals).
	/// </summary>
	public void AddDailyBonusItem(List<object> items) {
		if (_dailyBonusData == null) return;
		_dailyBonusData["items"] = items;
		var record = GetSection(_dailyBonusData, "record");
		if (record.ContainsKey("bonusDays")) record["redeemedDays"] = record["bonusDays"];

		foreach (object item in items) {
			var reward = (Dictionary<string, object>)item;
			string type = (string)reward["type"];
			int qty = reward.ContainsKey("qty") ? Convert.ToInt32(reward["qty"]) : 0;
			if (type == "coins" || type == "gems" || type == "giftpoints" || type == "giftPoints") {
				AddCurrency(Util.ParseTo<StoreDataManager.Currency>(type, true), qty);
			} else if (type == "exp") {
				_info["exp"] = TotalExp + qty;
			} else if (type == "Stamina" || type == "stamina") {
				AddStamina(StaminaType.Stamina, qty);
			} else if (type == "eventTicket" || type == "EventKey") {
				AddStamina(StaminaType.EventKey, qty);
			} else if (type == "pvpTicket" || type == "PVCTicket") {
				AddStamina(StaminaType.PVCTicket, qty);
			}
		}
		AddRewards(items);
	}

	/// <summary>
	/// The player has seen the bonus items, so they are not shown again.
	/// </summary>
	public void GotDailyBonusItems(Action callback) {
		if (_dailyBonusData != null) {
			_dailyBonusData["items"] = new List<object>();
		}
		callback();
	}
	#endregion

	static Dictionary<string, object> GetSection(Dictionary<string, object> data, string key) {
		if (data != null && data.ContainsKey(key) && data[key] is Dictionary<string, object>) {
			return (Dictionary<string, object>)data[key];
		}
		return new Dictionary<string, object>();
	}

	static Dictionary<string, int> ToIntDict(Dictionary<string, object> data) {
		var result = new Dictionary<string, int>();
		foreach (var pair in data) {
			result[pair.Key] = Convert.ToInt32(pair.Value);
		}
		return result;
	}

	static void AddQty(Dictionary<string, int> dict, string id, int qty) {
		if (string.IsNullOrEmpty(id)) return;
		dict[id] = (dict.ContainsKey(id) ? dict[id] : 0) + qty;
	}

	static bool IsNumber(object value) {
		return value is long || value is int || value is double || value is float;
	}

	static bool IsMountPoint(string key) {
		return key != "battery" && Enum.IsDefined(typeof(EditablePartTypeEnum), key);
	}

	static PartsType PartTypeOf(Dictionary<string, object> part) {
		if (part.ContainsKey("partType") && part["partType"] != null) {
			return Util.ParseTo<PartsType>(part["partType"].ToString().ToLower());
		}
		return PartsDataManager.GetPartsTypeByPartId((string)part["partId"]);
	}
}
