/*
 * Holds PvP configuration and per-event state for a racing game. Initialize reads ticket settings,
 * badge thresholds, stages and rank rewards from one data dictionary. Later calls fill in the
 * active event, the ticket record with its opponents, the player's ranking and a cached
 * leaderboard. The ticket path checks a locally saved record against the active event id,
 * otherwise asks the server, then UpdataTicketRecords builds opponent and car lookups and pads
 * them with stage NPCs up to two opponents. Badge methods map points, then rank percent, then
 * exact rank onto the Badge enum, so Initialize must run before badge or stage lookups.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PvpDataManager : MonoBehaviour {

    /// <summary>
    /// Set once by a successful Initialize; later Initialize calls skip all loading and only run
    /// the callback.
    /// </summary>
    private bool _initialized = false;
    private System.Collections.Generic.Dictionary<string, object> _pvpStage;
    private System.Collections.Generic.Dictionary<string, object> _pvpRewards;
    /// <summary>
    /// Keyed by event id. UpdatePvpActivation replaces the whole dictionary, so it holds at most
    /// one entry and GetPvpEventId can simply take the first key.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, object>> pvpEventData;
    /// <summary>
    /// Opponent display data per real player id: the opponent's rank fields plus name and avatarId.
    /// It is rebuilt on every UpdataTicketRecords call, and NPC opponents are never added to it.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, object>> pvpOpponentData;
    /// <summary>
    /// Car data per opponent id, for real players and NPCs alike; cleared together with
    /// pvpOpponentData.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, RaceCarData> pvpRaceCarData;
    /// <summary>
    /// Trimmed copy of the current ticket record: startTime, racesLeft, eventId, playerId and a
    /// list of id/isNpc opponent entries. Null means there is no record.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, object> lastTicketRecord;
    private System.Collections.Generic.Dictionary<string, object> playerRaceRecord;
    private System.Collections.Generic.List<object> topPlayersList;
    /// <summary>
    /// UTC time of the last successful leaderboard fetch, compared with leaderboardExpiredLimit in
    /// GetLeaderboard.
    /// </summary>
    private System.DateTime lastUpdateLeaderboardTime;

    /// <summary>
    /// Seconds a ticket stays valid after its startTime. LoadSetting overwrites this default, so
    /// 3600 only applies before Initialize.
    /// </summary>
    private int ticketTime = 3600;
    /// <summary>
    /// Overwritten from "ticket_round" by LoadSetting and exposed through TicketRound.
    /// </summary>
    private int ticketRound = 10;
    private int leaderboardExpiredLimit = 3;  // in sec

    /// <summary>
    /// Badge thresholds split by each entry's "type" field; every value is the raw dictionary with
    /// "min", "max", "type" and "name". Add throws if two entries of the same type parse to the
    /// same Badge.
    /// </summary>
    private Dictionary<Badge, Dictionary<string, object>> badgePointData;
    private Dictionary<Badge, Dictionary<string, object>> badgePercentData;
    private Dictionary<Badge, Dictionary<string, object>> badgeRankData;

    /// <summary>
    /// GetMaxPoint casts an int to this enum, so the numeric values matter as well as the names.
    /// </summary>
    public enum Badge {
        Nothing = 0,
        Bronze,
        Silver,
        Gold,
        Diamond,
        Master,
        Champion,
        Third,
        Second,
        First
    }

    #region PROPERTY

    public bool IsInitialized {
        get { return _initialized; }
    }

    public int TicketTime
    {
        get { return ticketTime; }
    }

    public int TicketRound
    {
        get { return ticketRound; }
    }

    public Dictionary<string, object> PvpStage
    {
        get
        {
            return _pvpStage;
        }
    }

    public Dictionary<string, object> PvpRewards
    {
        get
        {
            return _pvpRewards;
        }
    }

    #endregion PROPERTY

    #region INITIALIZATION
    // Initialization

    public void Initialize(Dictionary<string, object> data, Action callback)
    {
        // If "setting", "rankReq", "stages" or "rankRewards" is missing, the cast or lookup throws
        // before _initialized is set, and the callback is not run.
        if (!_initialized)
        {
            TwitchyDebug.UpdateDictionary("pvpData", data);
            var settingData = (Dictionary<string, object>)data["setting"];
            LoadSetting(settingData);
            var rankReqData = (Dictionary<string, object>)data["rankReq"];
            LoadBadgePath(rankReqData);
            _pvpStage = (Dictionary<string, object>)data["stages"];
            _pvpRewards = (Dictionary<string, object>)data["rankRewards"];
            _initialized = true;
            callback();
        }
        else
        {
            callback();
        }
    }
    #endregion INITIALIZATION

    #region Setting
    /// <summary>
    /// Only the "DEFAULT" entry is read. Convert.ToInt32 accepts boxed integers, longs or doubles
    /// from parsed JSON, and a missing key throws.
    /// </summary>
    private void LoadSetting(Dictionary<string, object> dict) {
        //keys: "DEFAULT"
        Dictionary<string, object> data = (Dictionary<string, object>)dict["DEFAULT"];
        ticketTime = System.Convert.ToInt32(data["ticket_time"]);
        ticketRound = System.Convert.ToInt32(data["ticket_round"]);
    }
    #endregion Setting

    #region stages

    /// <summary>
    /// Get PVP Stage data
    /// </summary>
    /// <param name="id">Id.</param>
    public Dictionary<string, object> GetPvpStage(string id)
    {
        TwitchyDebug.Log("GetPvpStage:" + id);
        if (_pvpStage != null)
        {
            // An unknown id throws KeyNotFoundException; null is returned only while stages are
            // not loaded.
            return (Dictionary<string, object>)_pvpStage[id];
        }
        else
        {
            return null;
        }

    }
    #endregion stages

    #region PVP Acts
    public bool HasPvpEvent {
        get {
            return (pvpEventData != null && pvpEventData.Count > 0);
        }
    }

    /// <summary>
    /// Get PVP activation id.
    /// </summary>
    /// <returns>PVP event id.</returns>
    public string GetPvpEventId() {
        if(HasPvpEvent) {
            // With the single entry UpdatePvpActivation stores, the first key is the active event
            // id.
            List<string> list = new List<string>(pvpEventData.Keys);
            return list[0];
        }
        return null;
    }

    /// <summary>
    /// Get current PVP stage id based on eventId
    /// </summary>
    /// <returns>The current pvp stage identifier.</returns>
    public string GetCurrentPvpStageId()
    {
        // Follows the event dictionary, then "eventData", then "stageId", returning null as soon
        // as a step is missing.
        Dictionary<string, object> actData = GetCurrentPvpEventData();
        if(actData == null || !actData.ContainsKey("eventData"))
        {
            return null;
        }

        var eventData = (Dictionary<string, object>)actData["eventData"];
        if (eventData == null || !eventData.ContainsKey("stageId"))
        {
            return null;
        }

        string stageId = (string)eventData["stageId"];
        return stageId;
    }

    /// <summary>
    /// Get current PVP stage data based on eventId
    /// </summary>
    /// <returns>The current pvp stage data.</returns>
    public Dictionary<string, object> GetCurrentPvpStageData()
    {
        string currentActStageId = GetCurrentPvpStageId();
        if (string.IsNullOrEmpty(currentActStageId)) {
            return null;
        }
        return GetPvpStage(currentActStageId);
    }

    /// <summary>
    /// Get data of current PVP activation.
    /// </summary>
    /// <returns>The current PVP event data.</returns>
    public Dictionary<string, object> GetCurrentPvpEventData()
    {
        // Null when no event is set; otherwise the whole dictionary passed to UpdatePvpActivation.
        if (!HasPvpEvent)
            return null;
        string id = GetPvpEventId();
        return pvpEventData[id];
    }

    public Dictionary<string, System.Collections.Generic.Dictionary<string, object>> GetPvpEventData() {
        return pvpEventData;
    }

    /// <summary>
    /// Discards any earlier event. The dictionary must hold a string "eventId", or the lookup or
    /// cast throws.
    /// </summary>
    public void UpdatePvpActivation(Dictionary<string, object> dict) {
        pvpEventData = new Dictionary<string, System.Collections.Generic.Dictionary<string, object>>();
        string keyId = (string)dict["eventId"];
        pvpEventData[keyId] = dict;
    }
    #endregion PVP Acts

    #region PVP Ticket Record Data
    public Dictionary<string, System.Collections.Generic.Dictionary<string, object>> PvpOpponentData
    {
        get
        {
            return pvpOpponentData;
        }
    }

    #region Ticket Record

    public bool HasTicketRecord
    {
        get { return (lastTicketRecord != null); }
    }

    public Dictionary<string, object> LastTicketRecord
    {
        get { return lastTicketRecord; }
    }

    /// <summary>
    /// Removes the ticket record.
    /// </summary>
    public void RemoveTicketRecord()
    {
        lastTicketRecord = null;
        GameLocalSaveManager.RemoveTicketRecord();
    }

    /// <summary>
    /// Prefers the locally saved record when it matches the current event and player and has more
    /// than one second left; otherwise it discards it and asks the server. On the local path the
    /// callback gets the raw saved dictionary, and on the server path the trimmed lastTicketRecord.
    /// </summary>
    public void GetPvpTicketRecord(Action<bool, Dictionary<string, object>> callback)
    {
        string currentActivationId = GetPvpEventId();

        //check local data
        Dictionary<string, object> data = GameLocalSaveManager.GetTicketRecord();

        if (data != null && data.Count > 0)
        {
            string eventId = (string)data["eventId"];
            string playerId = (string)data["playerId"];

            if(eventId == currentActivationId && playerId == GameDataManager.PlayerDataManager.PlayerId)
            {
                //confirm it isn't expired

                DateTime startTime = System.Convert.ToDateTime((string)data["startTime"]);
                DateTime ticketExpireTime = startTime.AddSeconds(TicketTime);
                // Remaining time uses UtcNow shifted by TicketTimer.TimeOffset. Example: startTime
                // 10:00:00 and TicketTime 3600 expire at 11:00:00; at an adjusted 10:59:59.5 only
                // 0.5 s remain, which is not above 1, so the record is dropped.
                TimeSpan second = ticketExpireTime - (DateTime.UtcNow + TicketTimer.TimeOffset);
                if (second.TotalSeconds > 1)
                {
                    // Rebuilds the in-memory opponent lookups from the saved record without saving
                    // it again.
                    UpdataTicketRecords(data,false);
                    callback(true, data);
                    return;
                }
            }

            // Reached when the saved record belongs to another event or player, or has run out;
            // both memory and local save are cleared before the server fetch.
            RemoveTicketRecord();
        }

        //refresh record
        RaceAPIHandler.GetTicketRecord(currentActivationId, (_isSuccess, _data) => {
            // Runs when the API answers. lastTicketRecord can still be null here if the server
            // data has no "opponents" key.
            if (_isSuccess)
            {
                UpdataTicketRecords(_data);
                callback(_isSuccess, lastTicketRecord);
            }
            else
            {
                callback(_isSuccess, null);
            }
            return;
        });
    }

    #region Ticket Record Data Process

    /// <summary>
    /// Updates the ticket records.
    /// </summary>
    /// <param name="record">Record.</param>
    public void UpdataTicketRecords(Dictionary<string, object> record, bool saveRecord = true)
    {
        // Everything is cleared first, so a null or opponent-less record leaves HasTicketRecord
        // false and both lookups empty.
        pvpRaceCarData = new Dictionary<string, RaceCarData>();
        pvpOpponentData = new Dictionary<string, System.Collections.Generic.Dictionary<string, object>>();
        lastTicketRecord = null;

        if (record == null)
            return;
        if (!record.ContainsKey("opponents"))
        {
            return;
        }

        lastTicketRecord = new Dictionary<string, object>();
        
        //update base record
        lastTicketRecord["startTime"] = record["startTime"];
        lastTicketRecord["racesLeft"] = record["racesLeft"];
        lastTicketRecord["eventId"] = record["eventId"];
        lastTicketRecord["playerId"] = record["playerId"];

        //get default npc list

        Dictionary<string, object> stageData = GetCurrentPvpStageData();
        // Needs current stage data with an "enemy_id" list; throws if no stage is active. The list
        // is copied so picked NPCs can be removed without changing the stage data.
        var npcIdList = new List<object>((List<object>)stageData["enemy_id"]);
        
        List<object> opponentList = (List<object>)record["opponents"];
        List<object> lastList = new List<object>();
        
        #region for each loop to record opponent record 
        // If a playerId appears twice, only its first entry is kept.
        for (int i = 0; i < opponentList.Count; i++)
        {
            Dictionary<string, object> oppData = (Dictionary<string, object>) opponentList[i];

            //for last record data.
            Dictionary<string, object> lastOppData = new Dictionary<string, object>();

            //for store local record data.
            Dictionary<string, object> opData = new Dictionary<string, object>();

            
            //info
            Dictionary<string, object> info = (Dictionary<string, object>)oppData["info"];
            lastOppData["id"] = info["playerId"];
            lastOppData["isNpc"] = false;

            //rank data
            opData = new Dictionary<string, object>((Dictionary<string, object>)oppData["rank"]);
            opData["name"] = info["name"];
            opData["avatarId"] = info["avatarId"];
                                   
            //add opponents
            if (!pvpRaceCarData.ContainsKey((string)info["playerId"])) {
                pvpRaceCarData[(string)info["playerId"]] = GameDataManager.PartsDataManager.GetRaceCarData((Dictionary<string, object>)oppData["car"]);
                pvpOpponentData[(string)info["playerId"]] = opData;

                lastList.Add(lastOppData);
            }
        }
        #endregion

        #region if still missing opponent add it by npcIdList
        // Pads the opponents to two. Example: one real opponent gives one NPC; three real
        // opponents give -1, so the loop does not run. npcIdList must hold enough ids, since
        // Random.Range with int bounds never returns its upper bound and fails on an empty list.
        int noOfMissingOpp = 2 - pvpRaceCarData.Count;
        for (int i = 0; i < noOfMissingOpp; i++)
        {
            Dictionary<string, object> lastOppData = new Dictionary<string, object>();

            int randomIndex = UnityEngine.Random.Range(0, npcIdList.Count);
            string npcID = (string)npcIdList[randomIndex];

            lastOppData["id"] = npcID;
            lastOppData["isNpc"] = true;
            lastList.Add(lastOppData);

            //remove index from npcIdList to prevent duplciate id
            npcIdList.RemoveAt(randomIndex);
            // NPCs get car data only, so GetRaceCarData works for an NPC id while GetOpponent
            // throws for it.
            pvpRaceCarData.Add(npcID, GameDataManager.StageDataManager.GetEnemyRaceCarData(npcID));
        }
        #endregion

        //add to last ticket record
        lastTicketRecord["opponents"] = lastList;

        // The full incoming record is saved, not the trimmed copy; GetPvpTicketRecord reads it
        // back and runs it through this method again.
        if(saveRecord)
            GameLocalSaveManager.SaveTicketRecord(record);

    }

    public Dictionary<string, object> GetOpponent(string selectedOpponentID) {
        // Throws for ids not in the lookup, including NPC ids.
        return pvpOpponentData[selectedOpponentID];
    }

    /// <summary>
    /// Null for an unknown id; throws if no ticket record has been processed yet, because the
    /// lookup is still null.
    /// </summary>
    public RaceCarData GetRaceCarData(string opId)
    {
        if (pvpRaceCarData.ContainsKey(opId))
        {
            return pvpRaceCarData[opId];
        }
        return null;
    }
    #endregion Ticket Record Data Process

    #endregion Ticket Record

    #endregion PVP Ticket Record Data

    #region PVP Rank Record Data

    public bool HasPlayerRaceRecord
    {
        get { return (playerRaceRecord != null); }
    }

    public Dictionary<string, object> PlayerRaceRecord
    {
        get { return playerRaceRecord; }
    }

    public void UpdataPlayerRanking(Dictionary<string, object> data)
    {
        // Stores the given dictionary itself, with no checks.
        playerRaceRecord = data;
    }

    /// <summary>
    /// An empty list yields a placeholder with rank and total -1 and zero points, wins and losses;
    /// otherwise only the first entry is used. A null list throws.
    /// </summary>
    public void UpdataPlayerRecord(List<object> records)
    {
        if(records.Count == 0)
        {
            playerRaceRecord = new Dictionary<string, object>();
            playerRaceRecord["rank"] = -1;
            playerRaceRecord["total"] = -1;
            playerRaceRecord["eventId"] = GetPvpEventId();
            playerRaceRecord["playerId"] = GameDataManager.PlayerDataManager.PlayerId;
            playerRaceRecord["rankingPts"] = 0;
            playerRaceRecord["wins"] = 0;
            playerRaceRecord["losses"] = 0;
        }
        else
        {
            playerRaceRecord = (Dictionary<string, object>)records[0];
        }
        
    }

    #endregion

    #region PVP Leaderboard

    public List<object> TopPlayersList
    {
        get { return topPlayersList; }
    }

    /// <summary>
    /// Refetches when no list is cached or the last success is more than leaderboardExpiredLimit
    /// seconds old. A failed fetch leaves the cached list and timestamp as they were.
    /// </summary>
    public void GetLeaderboard(Action<bool, List<object>> callback)
    {
        string currentActivationId = GetPvpEventId();

        bool needUpdate = false;

        if(topPlayersList == null) {
            needUpdate = true;
        }
        else {
            // Example: fetched at 12:00:00, a call at 12:00:02 sees 2 s and reuses the cache; a
            // call at 12:00:04 sees 4 s, which is above 3, and fetches again.
            TimeSpan timeInterval = DateTime.UtcNow - lastUpdateLeaderboardTime;
            if (timeInterval.TotalSeconds > leaderboardExpiredLimit) {    // last update 3+ sec ago
                needUpdate = true;
            }
        }

        if (needUpdate)
        {
            RaceAPIHandler.GetLeaderboard(currentActivationId, (_isSuccess, list) => {
                if (_isSuccess)
                {
                    TwitchyDebug.Log("GetLeaderboard = " + MiniJsonTools.ToJson(list), UnityEngine.Color.blue, false);
                    topPlayersList = list;
                    lastUpdateLeaderboardTime = DateTime.UtcNow;
                    callback(_isSuccess, topPlayersList);
                }
                else
                {
                    callback(_isSuccess, null);
                }
                return;
            });
        }
        else
        {
            callback(true, topPlayersList);
        }
    }
    #endregion PVP Leaderboard

    #region PVP Badge Stuffs
    #region Badge Parser
    /// <summary>
    /// Rebuilds all three tables. Each key goes through Util.ParseTo&lt;Badge&gt;, and entries
    /// whose type is not points, percent or rank are ignored.
    /// </summary>
    private void LoadBadgePath(Dictionary<string, object> dict) {
        //keys: "BRONZE", "SILVER", "GOLD", "DIAMOND", "MASTER", "CHAMPION", "CHAMPION_TIER_1", "CHAMPION_TIER_2", "CHAMPION_TIER_3"
        //elements: "max", "min", "type", "name"

        TwitchyDebug.UpdateDictionary("LoadBadgePath", dict);

        badgePointData = new Dictionary<Badge, Dictionary<string, object>>();
        badgePercentData = new Dictionary<Badge, Dictionary<string, object>>();
        badgeRankData = new Dictionary<Badge, Dictionary<string, object>>();

        foreach (KeyValuePair<string, object> _pair in dict) {
            Dictionary<string, object> subData = (Dictionary<string, object>)_pair.Value;
            Badge key = Util.ParseTo<Badge>(_pair.Key);
            string type = (string)subData["type"];

            if (type == "points") {
                badgePointData.Add(key, subData);
            }
            else if (type == "percent") {
                badgePercentData.Add(key, subData);
            }
            else if(type == "rank") {
                badgeRankData.Add(key, subData);
            }
        }
    }
    #endregion Badge Parser

    #region Badge Data processor

    /// <summary>
    /// determine current player in what badge rank, need rank & total player due to curent badge type is percent and rank.  
    /// </summary>
    /// <param name="currentPoint">points</param>
    /// <param name="rank">rank in ranking list which ranking by currentPoint.</param>
    /// <param name="totalPlayer">number of player in the PVP Event</param>
    /// <returns>badge type enum.</returns>
    public Badge GetBadgeIdx(int currentPoint, int rank, int totalPlayer) {
        // Point ranges are tried first. Diamond is the fallback when points fit no range, and only
        // then do rank and totalPlayer decide the badge.
        Badge myBadge = GetBadgeIdx(currentPoint);
        if (myBadge == Badge.Diamond) {
            myBadge = GetBadgeIdx(rank, totalPlayer);
        }
        return myBadge;
    }

    /// <summary>
    /// Zero points always gives Nothing. Ranges include min and exclude max: with min 100 and max
    /// 200, 199 matches and 200 does not. Points outside every range, negatives included, give
    /// Diamond.
    /// </summary>
    private Badge GetBadgeIdx(int currentPoint) {
        if (currentPoint == 0) {
            return Badge.Nothing;
        }
        foreach (var _pair in badgePointData) {
            Dictionary<string, object> data = _pair.Value;
            int _min = Convert.ToInt32(data["min"]);
            int _max = Convert.ToInt32(data["max"]);
            if (currentPoint >= _min && currentPoint < _max) {
                return _pair.Key;
            }
        }
        return Badge.Diamond;
    }

    private Badge GetBadgeIdx(int rank, int totalPlayer) {
        // For example, rank 5 of 100 gives 5, on the scale of the percent badges' min and max. A
        // totalPlayer of 0 produces infinity or NaN, not an exception.
        float currentPercent = (float)rank / (float)totalPlayer * 100f;
        // Stays Diamond when no percent entry matches.
        Badge myBadge = Badge.Diamond;

        foreach (var _pair in badgePercentData) {
            Dictionary<string, object> data = _pair.Value;

            int _min = Convert.ToInt32(data["min"]);
            int _max = Convert.ToInt32(data["max"]);

            TwitchyDebug.Log("GetBadgeIdx pair.Key" 
                             + Util.GetName(_pair.Key)
                             + "rank:" + rank
                             + " totalPlayer:" + totalPlayer
                             + " min:" + _min + " max:" + _max + " currentpercent:"
                             + currentPercent);

            if (currentPercent < _min && currentPercent >= _max) {
                myBadge = _pair.Key;
                break;
            }
        }

        // Only a Champion result is refined further, to the rank badge whose stored max equals
        // rank + 1.
        if(myBadge == Badge.Champion) {
            foreach (var _pair in badgeRankData) {
                Dictionary<string, object> data = _pair.Value;
                int index = Convert.ToInt32(data["max"]);
                if(rank == index - 1) {    //index always add 1 in json(due to server NEGATIVE value is not acceptable)
                    myBadge = _pair.Key;
                    break;
                }
            }
        }
        return myBadge;
    }

    /// <summary>
    /// The max of a points badge, never below 1; 99999 for a badge with no point range.
    /// </summary>
    private int GetMaxPoint(int badge) {
        if (badgePointData.ContainsKey((Badge)badge)) {
            Dictionary<string, object> data = badgePointData[(Badge)badge];
            return Mathf.Max(1, Convert.ToInt32(data["max"]));
        }
        return 99999;
    }

    /// <summary>
    /// For a points badge, shows progress within its range: min 100, max 300 and 150 points give
    /// "50/200". A percent badge shows rank/total as a percentage, a rank badge shows its localized
    /// name, and anything else shows an empty string.
    /// </summary>
    public string GetPointString(int rankingPts, int rank, int total) {
        Badge curBadge = GetBadgeIdx(rankingPts, rank, total);
        if (badgePointData.ContainsKey(curBadge)) {
            Dictionary<string, object> data = badgePointData[curBadge];
            return string.Empty + (rankingPts - Convert.ToInt32(data["min"])) + "/" + (Convert.ToInt32(data["max"]) - Convert.ToInt32(data["min"]));
        }
        else if (badgePercentData.ContainsKey(curBadge)) {
            return string.Empty + ((float)rank / (float)total) * 100f + "%";
        }
        else if (badgeRankData.ContainsKey(curBadge)) {
            return Twitchy.Localization.TwitchyDynamicLocalizer.Get(Util.GetName(curBadge));
        }
        else
            return string.Empty;
    }

    /// <summary>
    /// Tables are checked in the order points, percent, rank; a badge in none of them gives type
    /// "NONE" with min and max 0.
    /// </summary>
    public void GetBadgeRequirement(Badge badge, out string type, out int min, out int max) {
        if (badgePointData.ContainsKey(badge) ) {
            Dictionary<string, object> data = badgePointData[badge];
            min = Convert.ToInt32(data["min"]);
            max = Convert.ToInt32(data["max"]);
            type = "points";
        }
        else if(badgePercentData.ContainsKey(badge)) {
            Dictionary<string, object> data = badgePercentData[badge];
            min = Convert.ToInt32(data["min"]);
            max = Convert.ToInt32(data["max"]);
            type = "percent";
        }
        else if(badgeRankData.ContainsKey(badge)) {
            Dictionary<string, object> data = badgeRankData[badge];
            min = Convert.ToInt32(data["min"]);
            max = Convert.ToInt32(data["max"]);
            type = "rank";
        }
        else {
            min = 0;
            max = 0;
            type = "NONE";
        }
    }

    /// <summary>
    /// Returns a 0 to 1 fraction. A points badge gives (points − min) / (max − min), so 150 in
    /// 100–300 gives 0.25, and a zero-width range returns 0 instead of dividing by zero. Rank
    /// badges and unlisted badges give 1, and percent badges give rank/total.
    /// </summary>
    public float GetPointPercent(int rankingPts, int rank, int total) {
        Badge curBadge = GetBadgeIdx(rankingPts, rank, total);
        if (badgePointData.ContainsKey(curBadge)) {
            Dictionary<string, object> data = badgePointData[curBadge];

            if((Convert.ToInt32(data["max"]) - Convert.ToInt32(data["min"])) == 0f) {
                return 0f;
            }

            return ((float)(rankingPts - Convert.ToInt32(data["min"])) / (float)(Convert.ToInt32(data["max"])-Convert.ToInt32(data["min"])));
        }
        else if (badgeRankData.ContainsKey(curBadge)) {
            return 1f;
        }
        else if (badgePercentData.ContainsKey(curBadge)) {
            return (float)rank/(float)total;
        }
        else
            return 1f;
    }
    #endregion Badge Data processor

    #endregion PVP Badge Stuffs
}
