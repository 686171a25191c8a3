/*
 * Wraps the game server's REST API as static calls: most public methods build an endpoint path and
 * an optional body and pass them to apiRequest. apiRequest prefixes the server URL, adds an
 * Authorization header built from the stored session secret, sends the request and reports to the
 * caller's callback as (success, dictionary). A success carries the payload under "data"; a
 * failure carries an "error"/"desc" pair. The signup and login calls store the session secret the
 * server returns, which every later apiRequest header depends on. An unauthorized reply triggers a
 * re-login from locally saved data and then replays the request. Other failures can be resent
 * after a delay by a coroutine, counted in a retry counter shared by all requests.
 */
using Twitchy;
using RESTClient;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ServerCommManager : TwitchySingleton<ServerCommManager>
{
	/// <summary>
	/// IsProduction compares serverURL with this exact string, so a configured URL that differs
	/// only by case or a missing trailing slash counts as non-production.
	/// </summary>
	static string PRODUCTION_SERVER_URL = "https://prod-api.example/";
	static string DEVELOPMENT_SERVER_URL = "http://dev-api.example/";

	/// <summary>
	/// Only SRVERR_UNAUTHORIZED and SRVERR_UNKNOWN are produced in this class, as their name
	/// strings via Enum.GetName. apiRequest compares a reply's "error" string against the
	/// SRVERR_UNAUTHORIZED name to decide whether to log in again.
	/// </summary>
	public enum SRVERR_ERROR_KEY
	{
		SRVERR_NODB,
		SRVERR_CORRUPT,
		SRVERR_UNAUTHORIZED,
		SRVERR_UNKNOWN,
		SRVERR_NOTFOUND,
		SRVERR_INVALID,
		SRVERR_DUPID,
		SRVERR_INVLIMIT,
		SRVERR_NSF,
		SRVERR_FRIENDLIMIT,
		SRVERR_IDNOTFOUND,
		SRVERR_TRNRACE,
		SRVERR_TRNREG
	};

	public static bool IsProduction() { return instance.serverURL == PRODUCTION_SERVER_URL;}
	/// <summary>
	/// Endpoints are appended directly after the returned value, so it is normalized to end in one
	/// slash: "host/api" becomes "host/api/", while "host/api/" is returned unchanged.
	/// </summary>
	public static string GetServerURL(){
		if( instance.serverURL.EndsWith("/")){
			return instance.serverURL;
		} 
		return instance.serverURL + "/";
	}

	/// <summary>
	/// Set to true in the success path of every signup and login call; nothing in this class sets
	/// it back to false.
	/// </summary>
	[SerializeField][HideInInspector]
	private bool isSessionEstablished;

	/// <summary>
	/// Number of retries already scheduled, shared by all requests rather than kept per request.
	/// retryApiRequest resets it to zero only when it has reached autoRetryTime.
	/// </summary>
	private int retryTime = 0;

	/// <summary>
	/// Sent as "platform" in the client info attached to signup and login bodies.
	/// </summary>
	string platform = "android";
	/// <summary>
	/// Forms both the store endpoint path and the "storeId" field used by the virtual store calls.
	/// </summary>
	string storeId = "google";

	/// <summary>
	/// Maximum retries per failure chain. With 3, a request that keeps failing is sent four times:
	/// retryTime goes 0→1, 1→2 and 2→3 on the first three failures, and the fourth failure finds 3
	/// ≥ 3, resets the counter and reports failure.
	/// </summary>
	[HideInInspector][SerializeField]
	private int autoRetryTime = 3;
	/// <summary>
	/// Delay in seconds before a retry is resent. It goes through WaitForSeconds, so it runs on
	/// scaled time, and a Time.timeScale of 0 holds pending retries.
	/// </summary>
	[SerializeField][HideInInspector]
	private float autoRetryInterval = 1;
    /// <summary>
    /// Base server address from the inspector. The URL helpers read it and GetServerURL adds the
    /// trailing slash.
    /// </summary>
    [SerializeField][HideInInspector]
    private string serverURL = string.Empty;

	/// <summary>
	/// Empty until a signup or login succeeds. Signup stores the reply's "session" value here and
	/// login stores "sessionId"; every apiRequest puts it into the Authorization header.
	/// </summary>
	[SerializeField][HideInInspector]
	private string sessionSecret = string.Empty;

	/// <summary>
	/// Builds the header as "TFTK " + secret + ":" + a random int. Random.Range with ints excludes
	/// the upper bound, so the number lies in [int.MinValue, int.MaxValue − 1] and may be negative,
	/// e.g. "TFTK abc:-4821". Before login the secret is empty, giving "TFTK :-4821".
	/// </summary>
	protected void setHTTPRequestHeader(Request _request){
		_request.SetHeader("Authorization", "TFTK " + sessionSecret + ":" + UnityEngine.Random.Range(int.MinValue,int.MaxValue));
	}
    /// <summary>
    /// The secret is a serialized field, so a value could be stored with the scene. Clearing it
    /// here makes each run start without a session until a signup or login succeeds.
    /// </summary>
    protected void Awake()
    {
        sessionSecret = string.Empty;
        EstablishTwitchySingleton (this);
    }

	/// <summary>
	/// Returns a new dictionary with exactly the keys "platform", "packageId" and "version", which
	/// the signup and login calls copy into their bodies.
	/// </summary>
	private static Dictionary<string,string> getClientInfo(){
		Dictionary<string,string> result = new Dictionary<string, string> ();
		result.Add ("platform", instance.platform);
		result.Add ("packageId", GlobalSettings.bundleIdentifier);
		result.Add ("version", GlobalSettings.bundleVersion);
		return result;
	}

    /// <summary>
    /// Posts a new player to "player" with autoRetry false, so a failed signup is reported at once
    /// and not resent. On success the inner "data" object is passed to the callback, not the
    /// wrapper.
    /// </summary>
    public static void Signup(string name, string avatarId, string startPack, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "player";
		Dictionary<string,string> clientInfo = getClientInfo ();
		Hashtable postObject = new Hashtable();
		postObject.Add("name", name);
		postObject.Add("avatarId",avatarId);
		postObject.Add("startPack",startPack);
		postObject.Add("platform"	, clientInfo["platform"]);
		postObject.Add("packageId"	, clientInfo["packageId"]);
		postObject.Add("version", clientInfo["version"]);
		apiRequest("post",endpoint, postObject,
            (_isSuccess, _returnData) =>
            {
                if(_isSuccess)
                {
                    // apiRequest puts a List under "data" for an array body and a string or scalar
                    // for a non-JSON body, so this cast throws unless the server replies with a
                    // JSON object. The next line also needs a string "session" key.
                    Dictionary<string, object> data = (Dictionary<string, object>)_returnData["data"];
                    ServerCommManager.instance.sessionSecret = (string)data["session"];
                    // The secret must be stored before the callback runs, so requests the caller
                    // issues from inside the callback already carry the new session.
                    ServerCommManager.instance.isSessionEstablished = true;
                    callback(_isSuccess, data);
                }
                else
                {
                    callback(_isSuccess, _returnData);
                }
            }, false
        );
    }

    /// <summary>
    /// Same body and success handling as Signup, plus "betaKey" and "rsvKey". This call passes
    /// autoRetry true, so a failure may be resent up to autoRetryTime times before the callback
    /// sees it.
    /// </summary>
    public static void SignupBeta(string name, string avatarId, string startPack, string betaKey, string rsvKey, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "player";
		Dictionary<string,string> clientInfo = getClientInfo ();
		Hashtable postObject = new Hashtable();
		postObject.Add("name", name);
		postObject.Add("avatarId",avatarId);
		postObject.Add("startPack",startPack);
        postObject.Add("betaKey", betaKey);
        postObject.Add("rsvKey", rsvKey);
		postObject.Add("platform"	, clientInfo["platform"]);
		postObject.Add("packageId"	, clientInfo["packageId"]);
		postObject.Add("version", clientInfo["version"]);
		apiRequest("post",endpoint, postObject,
		           (_isSuccess, _returnData) =>
		           {
			if(_isSuccess)
			{
				Dictionary<string, object> data = (Dictionary<string, object>)_returnData["data"];
				ServerCommManager.instance.sessionSecret = (string)data["session"];
				ServerCommManager.instance.isSessionEstablished = true;
				callback(_isSuccess, data);
			}
			else
			{
				callback(_isSuccess, _returnData);
			}
		}, true
		           );
    }
	
	/// <summary>
	/// Signup linked to a Facebook account: "fbid" and "fbtoken" are added to the usual fields. The
	/// success path matches Signup and there is no auto retry.
	/// </summary>
	public static void SignupByFacebook(string fbid, string fbtoken, string name, string avatarId, string startPack, Action<bool, Dictionary<string, object>> callback)
	{
		string endpoint = "player";
		Dictionary<string,string> clientInfo = getClientInfo ();
		Hashtable postObject = new Hashtable();
		postObject.Add("fbid", fbid);
		postObject.Add("fbtoken", fbtoken);
		postObject.Add("name", name);
		postObject.Add("avatarId",avatarId);
		postObject.Add("startPack", startPack);
		postObject.Add("platform"	, clientInfo["platform"]);
		postObject.Add("packageId"	, clientInfo["packageId"]);
		postObject.Add("version", clientInfo["version"]);
		apiRequest("post",endpoint, postObject,
		           (_isSuccess, _returnData) =>
		           {
			if(_isSuccess)
			{
				Dictionary<string, object> data = (Dictionary<string, object>)_returnData["data"];
				ServerCommManager.instance.sessionSecret = (string)data["session"];
				ServerCommManager.instance.isSessionEstablished = true;
				callback(_isSuccess, data);
			}
			else
			{
				callback(_isSuccess, _returnData);
			}
		}, false
		           );
	}

    /// <summary>
    /// Starts a session for a saved player. playerCredentials must hold string values under
    /// "playerId" and "secret", or the casts and lookups below throw before any request is made.
    /// </summary>
    public static void LoginByCredentials(Dictionary<string, object> playerCredentials, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "sessions";
		Dictionary<string,string> clientInfo = getClientInfo ();

        Hashtable postObject = new Hashtable();
        postObject.Add("playerId", (string)playerCredentials["playerId"]);
        postObject.Add("secret", (string)playerCredentials["secret"]);
		postObject.Add("platform"	, clientInfo["platform"]);
		postObject.Add("packageId"	, clientInfo["packageId"]);
		postObject.Add("version", clientInfo["version"]);

		apiRequest("post",endpoint, postObject,
            (_isSuccess, _returnData) =>
            {
                if(_isSuccess)
                {
                    // Unlike the signup calls, the session secret comes from "sessionId" here, and
                    // auto retry is on.
                    Dictionary<string, object> data = (Dictionary<string, object>)_returnData["data"];
                    // Change session to the session stored in DB
                    ServerCommManager.instance.sessionSecret = (string)data["sessionId"];
                    ServerCommManager.instance.isSessionEstablished = true;
                    callback(_isSuccess, data);
                }
                else
                {
                    callback(_isSuccess, _returnData);
                }
            },

            true
        );
    }

	/// <summary>
	/// Facebook login posts to the same "sessions" endpoint, sending the token under "secret" where
	/// credential login sends the player secret.
	/// </summary>
	public static void LoginByFacebook(string fbid, string fbtoken, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "sessions";
		Dictionary<string,string> clientInfo = getClientInfo ();
        Hashtable postObject = new Hashtable();
        postObject.Add("fbid", fbid);
        postObject.Add("secret", fbtoken);
		postObject.Add("platform"	, clientInfo["platform"]);
		postObject.Add("packageId"	, clientInfo["packageId"]);
		postObject.Add("version", clientInfo["version"]);

		apiRequest("post",endpoint, postObject,
            (_isSuccess, _returnData) =>
            {
                if(_isSuccess)
                {
                    Dictionary<string, object> data = (Dictionary<string, object>)_returnData["data"];
                    // Completely refreshing loging. Not through credential anymore.
                    ServerCommManager.instance.sessionSecret = (string)data["sessionId"];
                    ServerCommManager.instance.isSessionEstablished = true;
                    // The callback receives a new dictionary holding only "playerId", "friendCode"
                    // and "startingData". If any of them is missing from the reply, the lookup
                    // throws KeyNotFoundException.
                    Dictionary<string,object> loginFBData = new Dictionary<string, object>();
                    loginFBData.Add("playerId", data["playerId"]);
                    loginFBData.Add("friendCode", data["friendCode"]);
                    loginFBData.Add("startingData", data["startingData"]);
                    callback(_isSuccess, loginFBData);
                }
                else
                {
                    callback(_isSuccess, _returnData);
                }
            },
            false
        );
    }

    /// <summary>
    /// Uses PUT on "player". force selects action "force" and otherwise "link". The callback is
    /// passed straight to apiRequest, so the caller gets the "data" wrapper unchanged.
    /// </summary>
    public static void ConnectFacebook(string fbid, string fbtoken, bool force, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "player";
        Hashtable postObject = new Hashtable();
        postObject.Add("fbid", fbid);
        postObject.Add("fbtoken", fbtoken);
        if(force)
            postObject.Add("action", "force");
        else
            postObject.Add("action", "link");
        apiRequest("put", endpoint, postObject, callback, false);
    }
    
    /// <summary>
    /// Same PUT endpoint as ConnectFacebook with action "unlink". Here auto retry is on.
    /// </summary>
    public static void DisconnectFacebook(string fbid, string fbtoken, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "player";
        Hashtable postObject = new Hashtable();
        postObject.Add("fbid", fbid);
        postObject.Add("fbtoken", fbtoken);
        postObject.Add("action", "unlink");
        apiRequest("put", endpoint, postObject, callback, true);
    }


    public static void GetMailMessages(Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "mail";
        apiRequest("get", endpoint, null, callback, true);
    }

    /// <summary>
    /// msgIds is left out of the body when it is null or empty, so the server then receives only
    /// the action.
    /// </summary>
    public static void MailAction(string action, List<string> msgIds, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "mail";
        Dictionary<string, object> postObject = new Dictionary<string, object>();
        postObject.Add("action", action);
        if (msgIds != null && msgIds.Count > 0)
        {
            postObject.Add("msgIds", msgIds);
        }
        apiRequest("post", endpoint, postObject, callback, true);
    }


    /// <summary>
    /// This and the other calls below that omit the last argument use apiRequest's default
    /// autoRetry of true.
    /// </summary>
    public static void GetBasicData(Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "player";
        apiRequest("get", endpoint, null, callback);
    }

    public static void RenamePlayer(string newname, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "player/name";
        Hashtable postObject = new Hashtable();
        postObject.Add("name", newname);
        apiRequest("post", endpoint, postObject, callback);
    }
    public static void SetAvatar(string newavatar, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "player/avatar";
        Hashtable postObject = new Hashtable();
        postObject.Add("avatarId", newavatar);
        apiRequest("post", endpoint, postObject, callback);
    }


    public static void GetPartsList(Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "player/parts";
        apiRequest("get", endpoint, null, callback);
    }
    
    public static void GetDailyBonusData(Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "player/bonus";
        apiRequest("get", endpoint, null, callback);
    }

    public static void GetDailyBonusItem(Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "player/bonus";
        apiRequest("post", endpoint, null, callback);
    }
    
    public static void GetStaminaData(Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "player/stamina";
        apiRequest("get", endpoint, null, callback);
    }

    public static void GetAllPlayerData(Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "player/all";
        apiRequest("get", endpoint, null, callback);
    }

    public static void GetMaterialsList(Action<bool, Dictionary<string, object>> callback)
    {
    }

    public static void GetFragmentsList(Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "player/fragments";
        apiRequest("get", endpoint, null, callback);
    }

    /// <summary>
    /// fragmentId becomes a path segment as given, e.g. "f12" gives "player/fragments/f12".
    /// </summary>
    public static void RedeemFragments(string fragmentId, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "player/fragments/" + fragmentId;
        apiRequest("post", endpoint, null, callback);
    }

    /// <summary>
    /// For itemID "p7" and slotNo 2 this posts {"slot": 2} to "player/parts/p7/mod".
    /// </summary>
    public static void ModPart(string itemID, int slotNo,  Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "player/parts/" + itemID + "/mod";
		Hashtable postObject = new Hashtable();
		postObject.Add("slot", slotNo);
        apiRequest("post", endpoint, postObject, callback);
    }

    /// <summary>
    /// The mod is confirmed by id in the path alone; no body is sent.
    /// </summary>
    public static void ConfirmMod(string itemID, string modID, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "player/parts/" + itemID + "/mod/" + modID;
        apiRequest("post", endpoint, null, callback);
    }
    
    /// <summary>
    /// The body is the bare list of consumed item ids, not an object wrapping it.
    /// </summary>
    public static void UpgradePart(string itemID, List<string> usedItemsIDs, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "player/parts/" + itemID + "/upgrade";
        apiRequest("post", endpoint, usedItemsIDs, callback);
    }

    public static void EditPart(string itemID, int color, string stickerID, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "player/parts/" + itemID + "/edit";
        Hashtable postObject = new Hashtable();
        postObject.Add("color", color);
        postObject.Add("sticker", stickerID);
        apiRequest("post", endpoint, postObject, callback);
    }
    
    /// <summary>
    /// The action travels as a query string inside the endpoint. DecomposePart posts to the same
    /// path with action "decomp".
    /// </summary>
    public static void SellPart(List<string> itemsIDs, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "player/parts?action=sell";
        apiRequest("post", endpoint, itemsIDs, callback);
    }

    public static void DecomposePart(List<string> itemsIDs, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "player/parts?action=decomp";
        apiRequest("post", endpoint, itemsIDs, callback);
    }


    public static void GetCarList(Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "player/cars";
        apiRequest("get", endpoint, null, callback);
    }

    /// <summary>
    /// The car fields are sent as a flat string-to-string dictionary. UpdateCar sends the same
    /// shape with PUT to the car's own path.
    /// </summary>
    public static void CreateCar(Dictionary<string, string> carData, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "player/cars";
        apiRequest("post", endpoint, carData, callback);
    }

    public static void UpdateCar(string carID, Dictionary<string, string> carData, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "player/cars/" + carID;
        apiRequest("put", endpoint, carData, callback);
    }

    public static void DeleteCar(string carID, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "player/cars/" + carID;
        apiRequest("delete", endpoint, null, callback);
    }

    public static void SetMainCar(string carID, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "player/maincar";
        Hashtable postObject = new Hashtable();
        postObject.Add("maincar", carID);
        apiRequest("post", endpoint, postObject, callback);
    }

    /// <summary>
    /// filter follows "player/", e.g. "stats" gives "player/stats".
    /// </summary>
    public static void GetProgress(string filter, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "player/" + filter;
        apiRequest("get", endpoint, null, callback);
    }

    /// <summary>
    /// No separator is inserted, so filter must begin with its own "/" or "?", e.g. "/e1" gives
    /// "events/e1" and "" gives "events".
    /// </summary>
    public static void GetEvent(string filter, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "events" + filter;
        apiRequest("get", endpoint, null, callback);
    }

    /// <summary>
    /// new Hashtable(extraData) copies the caller's entries, so the caller's dictionary is not
    /// changed. extraData must not be null, and it must not already contain "stageId", or Add
    /// throws ArgumentException.
    /// </summary>
    public static void StartStoryRace(string stageID, Dictionary<string, object> extraData, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "race/story";
        Hashtable postObject = new Hashtable(extraData);
        postObject.Add("stageId", stageID);
		TwitchyDebug.Log ("StartStoryRace:" + endpoint + " data:" + MiniJSON.Json.Serialize (postObject));
        apiRequest("post", endpoint, postObject, callback);
    }

    /// <summary>
    /// Adds "rank" and a "data" entry holding null to the copied extra data; either key already
    /// present in extraData makes Add throw.
    /// </summary>
    public static void FinishStoryRace(string storyRaceID, int rank, Dictionary<string, object> extraData, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "race/story/" + storyRaceID;
		Hashtable postObject = new Hashtable(extraData);

		object data = null;

        postObject.Add("rank", rank);
        postObject.Add("data", data);
		TwitchyDebug.Log ("FinishStoryRace:" + endpoint + " data:" + MiniJSON.Json.Serialize (postObject));
        apiRequest("post", endpoint, postObject, callback);
    }

    /// <summary>
    /// Posts to "race/events/&lt;eventID&gt;" with "stageId" and "level" added to the copied extra
    /// data.
    /// </summary>
    public static void StartEventRaces(string eventID, string stageId, int level, Dictionary<string, object> extraData, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "race/events/" + eventID;
		Hashtable postObject = new Hashtable(extraData);
        postObject.Add("stageId", stageId);
        postObject.Add("level", level);
		TwitchyDebug.Log ("StartEventRaces:" + endpoint + " data:" + MiniJSON.Json.Serialize (postObject));
        apiRequest("post", endpoint, postObject, callback);
    }

    public static void FinishEventRaces(string eventID, string eventRaceID, int rank, Dictionary<string, object> extraData, Action<bool, Dictionary<string, object>> callback)
    {
        // win is derived from rank alone: rank 1 gives true, while rank 0 or any negative rank
        // gives false.
        bool win = (rank > 0);
        string endpoint = "race/events/" + eventID + "/" + eventRaceID;
		Hashtable postObject = new Hashtable(extraData);
		postObject.Add("win", win);
        postObject.Add("rank", rank);
        TwitchyDebug.Log ("FinishEventRaces:" + endpoint + " data:" + MiniJSON.Json.Serialize (postObject));
        apiRequest("post", endpoint, postObject, callback);
    }


    /// <summary>
    /// GetLeaderboard and GetRankRecords share the "board" path and differ by verb. The POST form
    /// sends the list of player ids as the bare body.
    /// </summary>
    public static void GetLeaderboard(string eventID, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "/race/ranked/" + eventID + "/board";
        apiRequest("get", endpoint, null, callback);
    }
	public static void GetRankRecords(string eventID, List<string> playerIds, Action<bool, Dictionary<string, object>> callback){
		string endpoint = "/race/ranked/" + eventID + "/board";
		apiRequest("post", endpoint, playerIds, callback);
	}
	/// <summary>
	/// The GET form of the "register" path, with auto retry off. RegisterRankedRace posts to the
	/// same path with retries on.
	/// </summary>
	public static void GetTicketRecord(string eventID, Action<bool, Dictionary<string, object>> callback){
		string endpoint = "/race/ranked/" + eventID + "/register";
		apiRequest("get", endpoint, null, callback,false);
	}
    public static void RegisterRankedRace(string eventID, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "/race/ranked/" + eventID + "/register";
        apiRequest("post", endpoint, null, callback);
    }

    /// <summary>
    /// isNpc chooses which key carries the opponent id, "enemyId" or "opponentId"; exactly one of
    /// the two is added.
    /// </summary>
    public static void StartRankedRace(string eventID, string opponentId, bool isNpc, Dictionary<string, object> extraData, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "/race/ranked/" + eventID + "/race";
		Hashtable postObject = new Hashtable(extraData);

        if (isNpc)
        {
            postObject.Add("enemyId", opponentId);
        }
        else
        {
            postObject.Add("opponentId", opponentId);
        }
		TwitchyDebug.Log ("StartRankedRace:" + endpoint + " data:" + MiniJSON.Json.Serialize (postObject));

        apiRequest("post", endpoint, postObject, callback);
    }

    public static void FinishRankedRaces(string eventID, string raceID, int rank, Dictionary<string, object> extraData, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "race/ranked/" + eventID + "/race/" + raceID;
		Hashtable postObject = new Hashtable(extraData);
        postObject.Add("rank", rank);
        postObject.Add("data", string.Empty); // Server expects empty for ranked match
		TwitchyDebug.Log ("FinishRankedRaces:" + endpoint + " data:" + MiniJSON.Json.Serialize (postObject));
        apiRequest("post", endpoint, postObject, callback);
    }

    public static void GetGashaponInfo(Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "draw/gashapons";
        apiRequest("get", endpoint, null, callback);
    }

    public static void DrawGashapon(string packageId, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "draw/gashapons/" + packageId;
        apiRequest("post", endpoint, null, callback);
    }

    /// <summary>
    /// type is the last path segment, e.g. "gems" gives "player/stamina/gems".
    /// </summary>
    public static void RestoreStamina(string type, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "player/stamina/" + type;
        apiRequest("post", endpoint, null, callback);
    }

    public static void UpgradePartInventory(string partType, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "player/limits/parts/" + partType;
        apiRequest("post", endpoint, null, callback);
    }

	public static void BuyCoins(string packageId, Action<bool, Dictionary<string, object>> callback)
    {
		string endpoint = "store/coins/" + packageId;
		apiRequest("post", endpoint, null, callback);
	}
	
	public static void GetVirtualStore(Action<bool, Dictionary<string, object>> callback)
    {
		string endpoint = "store/" + instance.storeId;
		apiRequest("get", endpoint, null, callback);
	}
	
	/// <summary>
	/// Posts the purchase payload and signature as received to the same store path GetVirtualStore
	/// reads. Auto retry is on, so a failed completion can be resent.
	/// </summary>
	public static void CompleteVirtualStoreTransaction(string appStoreResponse, string signature, Action<bool, Dictionary<string, object>> callback)
    {
		string endpoint = "store/" + instance.storeId;

		Dictionary<string, object> postObject = new Dictionary<string, object>();
		postObject.Add ("storeId", instance.storeId);
		postObject.Add ("payload", appStoreResponse);
		postObject.Add ("signature", signature);
		
		apiRequest("post", endpoint, postObject, callback);
	}
	
	/// <summary>
	/// Looks another player up by friend code under "players/", which is separate from the player's
	/// own "player" paths.
	/// </summary>
	public static void GetPlayerInfo(string friendCode, Action<bool, Dictionary<string, object>> callback)
    {
		string endpoint = "players/" + friendCode;
		apiRequest("get", endpoint, null, callback);
	}

    public static void ListRandomPlayer(Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "social/random";
        apiRequest("get", endpoint, null, callback, false);
    }

    public static void ListFriends(Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "social/friends";
        apiRequest("get", endpoint, null, callback);
    }

    /// <summary>
    /// Gifting and removing a friend share the "social/friends/&lt;code&gt;" path, split by POST
    /// and DELETE, and neither retries.
    /// </summary>
    public static void SendGiftPoints(string friendCode, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "social/friends/" + friendCode;
        apiRequest("post", endpoint, null, callback, false);
    }

    public static void DeleteFriend(string friendCode, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "social/friends/" + friendCode;
        apiRequest("delete", endpoint, null, callback, false);
    }
    public static void UpgradeFriendLimit(Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "social/limit";
        apiRequest("post", endpoint, null, callback);
    }
    public static void GetFriendRequests(Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "social/requests";
        apiRequest("get", endpoint, null, callback);
    }
    /// <summary>
    /// The friend code travels in the body. Accepting and rejecting a request use its id in the
    /// path with POST and DELETE.
    /// </summary>
    public static void SendFriendRequest(string friendCode, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "social/requests";
        Dictionary<string, object> postObject = new Dictionary<string, object>();
        postObject.Add("friendCode", friendCode);
        apiRequest("post", endpoint, postObject, callback, false);
    }
    public static void AcceptFriendRequest(string requestId, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "social/requests/" + requestId;
        apiRequest("post", endpoint, null, callback, false);
    }
    public static void RejectFriendRequest(string requestId, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "social/requests/" + requestId;
        apiRequest("delete", endpoint, null, callback, false);
    }

	/// <summary>
	/// Sends the request directly instead of through apiRequest, so it has no Authorization header,
	/// no retry and no re-login. The callback receives raw text rather than a dictionary.
	/// </summary>
	public static void GetDLCUpdateList(Action<bool,string> callback){
		string platform = "android";
		Dictionary<string, object> postObject = new Dictionary<string, object>();
		postObject.Add("platform", platform);
		postObject.Add("packageId"	, GlobalSettings.bundleIdentifier);
		postObject.Add("version", GlobalSettings.bundleVersion);
		Request request = new Request ("POST",GetServerURL()+"dlc",postObject);
		request.Send(
			(Request requestCallback)=>{
				// error is checked first so that response.status is only read after a completed
				// exchange. Transport failures all collapse into the fixed text "Connection
				// Error".
				if(request.error != null) {
					callback( false , "Connection Error");
					return ;
				} 
				// A non-200 status passes the server's body text as the failure message; only a
				// 200 reports success, with the body text as the result.
				if (request.response.status != 200) {
					callback(false, request.response.Text);
					return;
				}
				callback(true,request.response.Text);
			}

		);
	}

	/**
	 * Expects 'status' HTTP status code.
	 * Returns null if status code matches, an error dictionary otherwise.
	 */
	private static Dictionary<string, object> expectStatusCode(int status, Request request)
	{
		// A transport error yields the exception's full type name under "error" and its message
		// under "desc".
		Dictionary<string, object> errorDict = new Dictionary<string, object>();
		
		// Connection error
		if(request.error != null)
		{
			errorDict.Add("error", request.error.GetType().ToString());
			errorDict.Add("desc", request.error.Message);
            return errorDict;
		}
		
		// Error generated by the server and retrieved as JSON
		if(request.response.status != status)
		{
			// When a non-matching reply parses as a JSON object with an "error" key, both fields
			// are copied over; "desc" must also be present or the lookup throws. A plain-text body
			// is matched exactly against the invalid-authentication text, and anything else
			// becomes SRVERR_UNKNOWN with the body as "desc".
			Dictionary<string, object> errorJson = request.response.Object;
		
			if(errorJson != null && errorJson.ContainsKey("error"))
            {
                errorDict.Add("error", errorJson["error"]);
                errorDict.Add("desc", errorJson["desc"]);
			}
            else if(request.response.Text == "The supplied authentication is invalid")
            {
                // Error because invalid sessionID givevn
                errorDict.Add("error", Enum.GetName(typeof(SRVERR_ERROR_KEY), SRVERR_ERROR_KEY.SRVERR_UNAUTHORIZED));
                errorDict.Add("desc", request.response.Text);
            }
		
			// Generic error w/o reason
			else
            {
                errorDict.Add("error", Enum.GetName(typeof(SRVERR_ERROR_KEY), SRVERR_ERROR_KEY.SRVERR_UNKNOWN));
                errorDict.Add("desc", request.response.Text);
			}
            return errorDict;
		}
        return null;
	}


    // Expects 'status' HTTP status code and triggers callback with an error json on mismatch.
    // Returns 'true' if status code matches, 'false' otherwise.
    private static bool expectStatusCode(int status, Request request, Action<bool, object> callback)
    {
        // This overload reports through the callback and returns a bool. It has no
        // invalid-authentication check and uses the literal "unknown" instead of the enum name, so
        // a session rejection would appear here as "unknown".
        Dictionary<string, object> errorDict = new Dictionary<string, object>();
        
        // Connection error
        if(request.error != null)
        {
            errorDict.Add("error", request.error.GetType().ToString());
            errorDict.Add("desc", request.error.Message);

            callback(false, (object)errorDict);
            return false;
        }
        
        // Error generated by the server, and retrieved as JSON
        if(request.response.status != status)
        {
            Dictionary<string, object> errorJson = request.response.Object;
            
            if(errorJson != null && errorJson.ContainsKey("error"))
            {
                errorDict.Add("error", errorJson["error"]);
                errorDict.Add("desc", errorJson["desc"]);
                callback(false, (object)errorDict);
            } else {
                errorDict.Add("error", "unknown");
                errorDict.Add("desc", request.response.Text);
                callback(false, (object)errorDict);
            }
            return false;
        }
        return true;
    }
	

    private static void apiRequest(string action, string requestEndpoint, object postObject = null, Action<bool, Dictionary<string, object>> callback = null, bool autoRetry = true)
    {
        Request request;
		TwitchyDebug.Log ("apiRequest:" + action + " requestEndpoint:" + requestEndpoint);
        // With a null postObject the request is built without a body, as the GET, DELETE and
        // bodiless POST calls need.
        if (postObject != null)
        {
            request = new Request(action, GetServerURL() + requestEndpoint, postObject);
        }
        else
        {
            request = new Request(action, GetServerURL() + requestEndpoint);
        }
        // The header is read from sessionSecret on each call, so a request replayed after a
        // re-login carries the new session.
        instance.setHTTPRequestHeader (request);
        request.Send((Request internalCallback) => {
			// response.Text is read only when there is no error, because a failed exchange may
			// have no response to read.
			TwitchyDebug.Log ("UtcNow:" + DateTime.UtcNow + " action:"+ action + " apiRequest:" + requestEndpoint+ " request.response.Object.Text:" + (request.error == null ? request.response.Text : request.error.Message));

            // Without a callback the reply is only logged; no retry and no re-login happen.
            if(callback == null)
                return ;

            // A non-200 reply is turned into an error dictionary here. An exact 200 falls through
            // to the body checks below.
            var errorDict = expectStatusCode(200, request);
            if(errorDict != null)
            {
				// An unauthorized reply first tries a Facebook re-login, then a saved-credential
				// login. On success the same request is replayed with autoRetry true, whatever the
				// original flag was. A failed re-login, or no saved login data, reports the
				// original error.
				if ((string)errorDict["error"] == Enum.GetName(typeof(SRVERR_ERROR_KEY), SRVERR_ERROR_KEY.SRVERR_UNAUTHORIZED))
                {
                    if(GameLocalSaveManager.HasFacebookAccess())
                    {
                        PlayerAPIHandler.LoginWithFacebook(
                            (bool _isSuccess)=>
                            {
                                if(_isSuccess)
                                {
                                    apiRequest(action, requestEndpoint, postObject, callback, true);
                                }
                                else
                                {
                                    callback(false, errorDict);
                                }
                            }
                        );    
                    }
                    else if(GameLocalSaveManager.HasPlayerCredential())
                    {
                        PlayerAPIHandler.Login(
                            (bool _isSuccess) =>
                            {
                                if(_isSuccess)
                                {
                                    apiRequest(action, requestEndpoint, postObject, callback, true);
                                }
                                else
                                {
                                    callback(false, errorDict);
                                }
                            }
                        );
                    }
                    else
                    {
                        callback(false, errorDict);
                    }
                }
                else if(!autoRetry || !retryApiRequest(action, requestEndpoint, postObject, callback))
                {
                    callback(false, errorDict);
                }
                return;
            }
                        
            // This dictionary becomes either the success wrapper with "data" or the failure pair
            // with "error"/"desc".
            Dictionary<string,object> errorData = new Dictionary<string,object>();
            if (request.response.Object!=null) {
                // A 200 reply whose JSON object has an "error" key is still treated as a failure
                // and goes through the same retry rule. "desc" must exist or the lookup throws.
                if(request.response.Object.ContainsKey("error"))
                {
                    if(!autoRetry || !retryApiRequest(action, requestEndpoint, postObject, callback))
                    {
                        errorData.Add("error", request.response.Object["error"]);
                        errorData.Add("desc", request.response.Object["desc"]);
                        callback (false, errorData);
                    }
                }
                else
                {
                    // The parsed object is copied into a new dictionary before it goes under
                    // "data", so the callback does not hold the response's own instance.
                    errorData["data"] = new Dictionary<string,object> (request.response.Object);
					callback (true, errorData);
                }
            } else if (request.response.Array != null) {
                errorData["data"] = new List<object>(request.response.Array);
				callback (true, errorData);
            } else if (string.IsNullOrEmpty(request.response.Text)) {
				if(!autoRetry || !retryApiRequest(action, requestEndpoint, postObject, callback))
				{
					errorData.Add("error", "JSONError");
					errorData.Add("desc", request.response.Text);
					callback (false, errorData);
				}
			}else {
                // HTTP RESPONSE IS NOT JSON
                var responseObj = MiniJSON.Json.Deserialize(request.response.Text);
                if(responseObj == null)
                {
					errorData["data"] = request.response.Text;
                }
                else
                {
                    errorData["data"] = responseObj;
                }

                // Any occurrence of the substring "error" counts as a failure, e.g. a body of "no
                // errors" fails and is retried while "ok" succeeds.
                if(request.response.Text.Contains("error"))
                {	

                    if(!autoRetry || !retryApiRequest(action, requestEndpoint, postObject, callback))
                    {
                        callback(false, errorData);
                    }
                }
                else
                {
                    callback(true, errorData);
                }
            }
        });
    }

    /// <summary>
    /// Runs on the instance, so pending retries stop if its GameObject is deactivated or destroyed,
    /// and the waiting callback is then not called. The resend uses apiRequest's default autoRetry
    /// of true.
    /// </summary>
    private IEnumerator waitToRetry(string action, string requestEndpoint, object postObject, Action<bool, Dictionary<string,object>> callback)
    {
        yield return new WaitForSeconds(instance.autoRetryInterval);
        apiRequest(action, requestEndpoint, postObject, callback);
    }

    /// <summary>
    /// Returns true when a resend is scheduled, meaning the caller must not report failure now.
    /// Returns false, after resetting the shared counter to zero, when autoRetryTime retries have
    /// already been used.
    /// </summary>
    private static bool retryApiRequest(string action, string requestEndpoint, object postObject, Action<bool, Dictionary<string, object>> callback)
    {
        if (instance.retryTime >= instance.autoRetryTime)
        {
            instance.retryTime = 0;
            return false;
        }
        instance.retryTime++;
        TwitchyDebug.Log("Auto Retry ApiRequest action:" + action + " request:" + requestEndpoint + " retryTime:" + instance.retryTime);
        instance.StartCoroutine(instance.waitToRetry(action, requestEndpoint, postObject, callback));
        return true;
    }

    /// <summary>
    /// Reservation sends the code as "code" with retries off; RedeemKey sends it as "key" along
    /// with a data string, with retries on.
    /// </summary>
    public static void ReserveKey(string code, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "voucher/reserve";
        Hashtable postObject = new Hashtable();
        postObject.Add("code", code);
        apiRequest("post", endpoint, postObject, callback, false);
    }

	public static void RedeemKey(string code, string dataString, Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "voucher/redeem";
        Hashtable postObject = new Hashtable();
        postObject.Add("key", code);
        postObject.Add("data", dataString);
        apiRequest("post", endpoint, postObject, callback);
    }

	/// <summary>
	/// The debug calls post to fixed paths with no body and use the default retry setting, so a
	/// failed call may be resent up to autoRetryTime times.
	/// </summary>
	public static void DebugAddCoins(int coinValue, Action<bool, Dictionary<string, object>> callback)
	{
		string endpoint = "debug/coins/10000";
		apiRequest("post", endpoint, null, callback);
	}

    public static void DebugAddGems(int gemValue, Action<bool, Dictionary<string, object>> callback)
    {
		string endpoint = "debug/gems/10000";
		apiRequest("post", endpoint, null, callback);
	}

    public static void DebugFillStamina( Action<bool, Dictionary<string, object>> callback)
    {
		string endpoint = "debug/stamina";
		apiRequest("post", endpoint, null, callback);
	}

    public static void DebugAddAllParts(Action<bool, Dictionary<string, object>> callback)
    {
        string endpoint = "debug/allparts";
        apiRequest("post", endpoint, null, callback);
    }
}
