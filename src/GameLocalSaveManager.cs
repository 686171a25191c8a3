/*
 * Saves the game's local state as JSON dictionaries, one file per kind of data, under Unity's
 * persistent data path: options, ticket records, update history, purchase receipts, and a
 * player-local file that holds credentials, UI data, friend code, tutorial step, part lists and
 * read mails. Every save goes from SaveData to SaveDataJson, which serializes with MiniJSON and
 * encrypts with a key derived in Awake. Every load goes from LoadData to LoadDataJson, which
 * accepts either plain JSON or encrypted text. Each file has a cache field on the singleton
 * instance that is filled the first time it is needed. Awake must run before any call, and
 * Initialize must fill the player-local cache before the part and mail sets are built from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameLocalSaveManager : Twitchy.TwitchySingleton<GameLocalSaveManager> {
    /// <summary>
    /// The names of these members, taken from GetName(), are the keys written into the option file.
    /// </summary>
    public enum OptionKey {
        BGMVolume,
        SFXVolume,
    }

    /// <summary>
    /// The names of these members become keys inside the "PlayerLocalUIData" entry of the
    /// player-local file.
    /// </summary>
    public enum LocalUIDataKey {
        PartsFilter,
    }

    public enum TicketKey {
        StaminaValue,
        EventKeyValue,
        PVCTicketValue,

        StaminaLastReplenishedTime,
        EventKeyLastReplenishedTime,
        PVCTicketLastReplenishedTime,
    }

    /// <summary>
    /// These are the caches for each file. Null means the file is not loaded yet, and the getters
    /// read it on first use.
    /// </summary>
    public Dictionary<string, object> optionData;
    public Dictionary<string, object> pvpTicketRecordData;

    public Dictionary<string, object> updateHistoryData;
    /// <summary>
    /// This cache is replaced as a whole on every SavePlayerLocalData and ReloadPlayerLocalData. A
    /// dictionary reference taken before a save no longer points at the cache afterwards.
    /// </summary>
    public Dictionary<string, object> playerLocalData = null;
    public Dictionary<string, object> iapHistoryData = null;
    
    /// <summary>
    /// These sets are built in memory from lists in playerLocalData. Changes to them reach disk
    /// only through the matching Save method.
    /// </summary>
    private HashSet<string> _lastNewParts;
    private HashSet<string> _lockedParts;
    private HashSet<string> _readMails;

    #region FileName
    /// <summary>
    /// オプション設定を保存しているファイルの名前
    /// </summary>
    private static string OPTION_FILE_NAME = "option.dat";
    private static string UPDATA_FILE_NAME = "updateHistory.dat";
    private static string PLAYER_LOCAL_FILE_NAME = "playerLocal.dat";
    private static string TICKET_RECORD_FILE_NAME = "ticketRecord.dat";
    private static string IAP_HISTORY_FILE_NAME = "iapHistory.dat";
    private static string DEBUG_LOG_FILE_NAME = "debugLog.dat";
    #endregion

    #region Encrypt
    /// <summary>
    /// Both savePath and md5Key are set in Awake, so no load or save may run before it.
    /// </summary>
    private static string savePath = string.Empty;
    private static string encryptKey = "YOUR_ENCRYPT_KEY";
    private static string md5Key = string.Empty;
    #endregion

    /// <summary>
    /// Registers the singleton and sets the save folder and the hashed key that Encrypt and Decrypt
    /// use.
    /// </summary>
    protected void Awake()
    {
        EstablishTwitchySingleton(this);
        savePath = Application.persistentDataPath + "/";
        md5Key = EncryptTools.Md5Sum(encryptKey);
    }

    /**
	* @brief ローカルデータ初期化
	*/
    public static void Initialize()
    {
        // The order matters. The two starting-data steps fill in defaults and save them, then the
        // reload refreshes playerLocalData. The three Load methods below read that field directly
        // without a null check.
        instance.setStartingOptionData();
        instance.setStartingPlayerLocalUIData();
        ReloadPlayerLocalData();

        instance.LoadLastNewParts();
        instance.LoadLockedPartsList();
        instance.LoadReadMailsList();
    }

    /**
	* @brief ローカルデータ読み込み
	*/
    private static Dictionary<string, object> LoadData(string fileName)
    {
        string raw_data = LoadDataJson(fileName);
        // Content that does not parse to a JSON object, such as an array or broken text, gives an
        // empty dictionary instead of null, so callers can use ContainsKey and Add at once.
        var dict = MiniJSON.Json.Deserialize(raw_data) as Dictionary<string, object>;
        if (dict == null)
        {
            return new Dictionary<string, object>();
        }
        return MiniJSON.Json.Deserialize(raw_data) as Dictionary<string, object>;
    }

    /**
	* @brief ローカルデータ保存
	* @param データ
	*/
    private static void SaveData(string fileName, Dictionary<string, object> targetData)
    {
        // The whole dictionary is written every time; a file is never partly updated.
        string jsonString = MiniJSON.Json.Serialize(targetData);
        SaveDataJson(fileName, jsonString);
    }

    #region Save/Load
    /**
	* @brief ローカルデータ読み込み
	*/
    private static string LoadDataJson(string fileName)
    {
        // A missing or empty file, or the literal text null, is treated as an empty object.
        var file_data = FileIO.ReadFileToStrings(savePath + fileName);
        if (string.IsNullOrEmpty(file_data) || file_data == "null")
        {
            return "{}";
        }

        // Text that begins with an opening brace or bracket is taken as plain JSON, so a plain
        // JSON file still loads. Everything else goes to Decrypt.
        if (file_data[0] == '{' || file_data[0] == '[')
        {
            return file_data;
        }
        return EncryptTools.Decrypt(file_data, md5Key);
    }

    /**
	* @brief ローカルデータ保存
	*/
    private static void SaveDataJson(string fileName, string jsonString)
    {
        // Output is always encrypted, so a plain JSON file is replaced with encrypted text the
        // next time it is saved.
        string encrypt = EncryptTools.Encrypt(jsonString, md5Key);
        TwitchyDebug.Log("SaveDataJson file:" + fileName);
        FileIO.WriteStringToFile(savePath + fileName, encrypt, false);
    }
    #endregion

    #region pvp ticket count
    /**
	* @brief チケット使用数読み込み
	*/
    public static Dictionary<string, object> GetTicketRecord()
    {
        // The file is loaded once and then served from the cache. Later changes to the file are
        // not seen until the cache is cleared.
        if (instance.pvpTicketRecordData == null)
        {
            instance.pvpTicketRecordData = LoadData(TICKET_RECORD_FILE_NAME);
        }
        return instance.pvpTicketRecordData;
    }

    /**
	* @brief チケット使用数保存
	* @param チケット使用数
	*/
    public static void SaveTicketRecord(Dictionary<string, object> dict)
    {
        // The dictionary passed in becomes the cache itself, so later edits the caller makes to it
        // also change the cache.
        instance.pvpTicketRecordData = dict;
        SaveData(TICKET_RECORD_FILE_NAME, instance.pvpTicketRecordData);
    }

    /**
	* @brief チケット使用数削除
	*/
    public static void RemoveTicketRecord()
    {
        // Setting the cache to null makes the next GetTicketRecord read the file again, and
        // LoadData turns the stored non-object content into an empty dictionary.
        SaveTicketRecord(null);
    }
    #endregion

    #region OptionData
    /**
	* @brief  オプション設定を読み込む
	*/
    public static Dictionary<string, object> GetOptionData()
    {
        if (instance.optionData == null)
        {
            instance.optionData = LoadData(OPTION_FILE_NAME);
        }
        return instance.optionData;
    }

    /**
	* @brief  オプション設定を保存する
	*/
    public static void SaveOptionData()
    {
        // Writes the cache as it is, so GetOptionData or Initialize must have loaded it first.
        SaveData(OPTION_FILE_NAME, instance.optionData);
    }

    protected void setStartingOptionData()
    {
        // Fills the optionData cache. The checks below add only missing keys, so saved volumes are
        // kept and the file is written only when a default was added.
        GetOptionData();
        bool to_save = false;
        if (!optionData.ContainsKey(GameLocalSaveManager.OptionKey.BGMVolume.GetName()))
        {
            optionData.Add(GameLocalSaveManager.OptionKey.BGMVolume.GetName(), AudioManager.DefaultBGMVolume);
            to_save = true;
        }

        if (!optionData.ContainsKey(GameLocalSaveManager.OptionKey.SFXVolume.GetName()))
        {
            optionData.Add(GameLocalSaveManager.OptionKey.SFXVolume.GetName(), AudioManager.DefaultSFXVolume);
            to_save = true;
        }

        if (to_save)
        {
            SaveOptionData();
        }
        // Convert.ToSingle is used because the stored value need not be a float: a default just
        // added, or a number read back from JSON, is converted before it is applied.
        AudioManager.SetBGMVolume(Convert.ToSingle(optionData[GameLocalSaveManager.OptionKey.BGMVolume.GetName()]));
        AudioManager.SetSFXVolume(Convert.ToSingle(optionData[GameLocalSaveManager.OptionKey.SFXVolume.GetName()]));
    }
    #endregion

    #region Player Credential
    public static void SetPlayerCredential(string playerID, string secret)
    {
        // Reloads first so the new entry is merged into the file's current content rather than
        // into an out-of-date cache.
        ReloadPlayerLocalData();
        Dictionary<string, object> dict = instance.playerLocalData;
        Dictionary<string, object> innerDict = new Dictionary<string, object>();
        innerDict.Add("playerId", playerID);
        innerDict.Add("secret", secret);

        if (dict.ContainsKey("PlayerCredential")) {
            // The credential is stored as a nested object with playerId and secret, replacing any
            // earlier one.
            dict ["PlayerCredential"] = innerDict;
        } else {
            dict.Add("PlayerCredential", innerDict);
        }
        SavePlayerLocalData();
    }

    public static void RemovePlayerCredential()
    {
        ReloadPlayerLocalData();
        Dictionary<string, object> dict = instance.playerLocalData;
        
        if (dict.ContainsKey("PlayerCredential")) {
            dict.Remove("PlayerCredential");
            SavePlayerLocalData();
        }
    }

    public static Dictionary<string, object> GetPlayerCredential()
    {
        // Uses the cache, loading it only if it is empty, and returns null when no credential is
        // stored. After a save, the value is the dictionary parsed back from the file.
        Dictionary<string, object> dict = LoadPlayerLocalData();
        
        if (dict.ContainsKey("PlayerCredential")) {
            return (Dictionary<string, object>) dict ["PlayerCredential"];
        } else {
            return null;
        }
    }

    public static bool HasPlayerCredential()
    {
        // Reads the field without loading it, so it depends on Initialize or another loader having
        // filled playerLocalData first.
        Dictionary<string, object> dict = instance.playerLocalData;
        
        if (dict.ContainsKey("PlayerCredential")) {
            return true;
        } else {
            return false;
        }
    }
    #endregion

    #region Facebook Access
    /// <summary>
    /// Follows the same flow as SetPlayerCredential, storing UserId and UserToken under
    /// FacebookAccess.
    /// </summary>
    public static void SetFacebookAccess(string fbUserID, string fbAccessToken)
    {
        ReloadPlayerLocalData();
        Dictionary<string, object> dict = instance.playerLocalData;
        Dictionary<string, object> innerDict = new Dictionary<string, object>();
        innerDict.Add("UserId", fbUserID);
        innerDict.Add("UserToken", fbAccessToken);

        if (dict.ContainsKey("FacebookAccess")) {
            dict ["FacebookAccess"] = innerDict;
        } else {
            dict.Add("FacebookAccess", innerDict);
        }
        SavePlayerLocalData();
    }

    public static void RemoveFacebookAccess()
    {
        ReloadPlayerLocalData();
        Dictionary<string, object> dict = instance.playerLocalData;
        
        if (dict.ContainsKey("FacebookAccess")) {
            dict.Remove("FacebookAccess");
            SavePlayerLocalData();
        }
    }

    public static Dictionary<string, object> GetFacebookAccess()
    {
        Dictionary<string, object> dict = LoadPlayerLocalData();
        
        if (dict.ContainsKey("FacebookAccess")) {
            return (Dictionary<string, object>) dict ["FacebookAccess"];
        } else {
            return null;
        }
    }

    public static bool HasFacebookAccess()
    {
        // Like HasPlayerCredential, this needs playerLocalData to be loaded already.
        Dictionary<string, object> dict = instance.playerLocalData;
        
        if (dict.ContainsKey("FacebookAccess")) {
            return true;
        } else {
            return false;
        }
    }
    #endregion

    #region PlayerLocalUIData
    protected void setStartingPlayerLocalUIData()
    {
        ReloadPlayerLocalData();
        Dictionary<string, object> dict = instance.playerLocalData;
        string dataKey = "PlayerLocalUIData";
        
        // Existing UI data is left alone; only a missing container is created and saved.
        if (dict.ContainsKey(dataKey)) {
            return;
        }
        
        Dictionary<string, object> innerDict = new Dictionary<string, object>();
        dict.Add(dataKey, innerDict);
        SavePlayerLocalData();
    }

    public static bool SetPlayerLocalUIData(GameLocalSaveManager.LocalUIDataKey dataKey, Dictionary<string, object> data)
    {
        Dictionary<string, object> dict = LoadPlayerLocalData();
        string mainKey = "PlayerLocalUIData";
        
        // Returns false without saving when the container is absent. This happens, for example,
        // after RemovePlayerLocalData and before Initialize runs again.
        if (dict.ContainsKey(mainKey)) {
            Dictionary<string, object> innerDict = (Dictionary<string, object>)dict [mainKey];
            
            if (innerDict.ContainsKey(dataKey.GetName())) {
                innerDict [dataKey.GetName()] = data;
            } else {
                innerDict.Add(dataKey.GetName(), data);
            }
            
            SavePlayerLocalData();
            return true;
        } else {
            return false;
        }
    }
    
    public static Dictionary<string, object> GetPlayerLocalUIData(GameLocalSaveManager.LocalUIDataKey dataKey)
    {
        Dictionary<string, object> dict = LoadPlayerLocalData();
        string mainKey = "PlayerLocalUIData";
        
        if (dict.ContainsKey(mainKey)) {
            Dictionary<string, object> innerDict = (Dictionary<string, object>)dict [mainKey];
            
            if (innerDict.ContainsKey(dataKey.GetName())) {
                // The stored value must be a JSON object. A missing key returns null.
                return (Dictionary<string, object>)innerDict [dataKey.GetName()];
            } else {
                return null;
            }
        } else {
            return null;
        }
    }
    #endregion

    #region Update History
    /**
	* @brief アップデート履歴取得
	*/
    public static Dictionary<string, object> GetUpdateHistory()
    {
        if (instance.updateHistoryData == null)
        {
            instance.updateHistoryData = LoadData(UPDATA_FILE_NAME);
        }
        return instance.updateHistoryData;
    }

    /// <summary>
    /// Stores any value under id and writes the whole history at once. Unlike AddUpdateHistory, it
    /// takes an object value.
    /// </summary>
    public static void AddUpdateHistoryFlag(string id , object ver){
        if (instance.updateHistoryData == null)
        {
            instance.updateHistoryData = LoadData(UPDATA_FILE_NAME);
        }
        if (instance.updateHistoryData.ContainsKey(id))
        {
            instance.updateHistoryData[id] = ver;
        }
        else {
            instance.updateHistoryData.Add(id, ver);
        }
        SaveUpdateHistory();
    }

    public static void AddUpdateHistory(string id , int ver){
        if (instance.updateHistoryData == null)
        {
            instance.updateHistoryData = LoadData(UPDATA_FILE_NAME);
        }
        if (instance.updateHistoryData == null)
        {
            instance.updateHistoryData = new Dictionary<string, object>();
        }
        // An existing id has its version overwritten and a new id is added; the full history is
        // then written right away.
        if (instance.updateHistoryData.ContainsKey(id))
        {
            instance.updateHistoryData[id] = ver;
        }
        else {
            instance.updateHistoryData.Add(id, ver);
        }
        SaveUpdateHistory();
    }

    private static void SaveUpdateHistory()
    {
        SaveData(UPDATA_FILE_NAME, instance.updateHistoryData);
    }

    public static void RemoveUpdateHistory(){
        // Clearing the cache makes the next GetUpdateHistory read the file again, and LoadData
        // turns that content into an empty dictionary.
        instance.updateHistoryData = null;
        SaveData(UPDATA_FILE_NAME, instance.updateHistoryData);
    }
    #endregion

    #region IAP History
    public static Dictionary<string, object> GetIAPHistory() {
        if (instance.iapHistoryData == null) {
            instance.iapHistoryData = LoadData(IAP_HISTORY_FILE_NAME);
        }
        return instance.iapHistoryData;
    }

    public static void AddIAPHistory(string receiptData) {
        Dictionary<string, object> dict = GetIAPHistory();
        
        // The key is the uppercase hex SHA-1 of the receipt's UTF-8 bytes: 20 hash bytes give a
        // 40-character key. The same receipt always maps to the same entry, so adding it twice
        // stores it once.
        System.Security.Cryptography.SHA1Managed HashTool = new System.Security.Cryptography.SHA1Managed();
        Byte[] InStrBytes =HashTool.ComputeHash(System.Text.Encoding.UTF8.GetBytes(receiptData));
        System.Text.StringBuilder xBuilder = new System.Text.StringBuilder(InStrBytes.Length * 2);
        foreach(Byte x in InStrBytes){
            xBuilder.Append(x.ToString("X2"));
        }
        string hash = xBuilder.ToString();

        // Assigning through the indexer adds or overwrites, so no ContainsKey check is needed.
        dict[hash] = receiptData;

        instance.iapHistoryData = dict;
        SaveData(IAP_HISTORY_FILE_NAME, dict);
    }

    public static void DeleteIAPHistoryByKey(string hash) {
        Dictionary<string, object> dict = GetIAPHistory();
        // Removing a key that is not present changes nothing, but the file is still rewritten.
        dict.Remove(hash);
        instance.iapHistoryData = dict;
        SaveData(IAP_HISTORY_FILE_NAME, dict);
    }

    public static void DeleteIAPHistoryByReceipt(string receiptData) {
        // Hashes the receipt the same way as AddIAPHistory, so the key matches the one stored
        // there.
        System.Security.Cryptography.SHA1Managed HashTool = new System.Security.Cryptography.SHA1Managed();
        Byte[] InStrBytes =HashTool.ComputeHash(System.Text.Encoding.UTF8.GetBytes(receiptData));
        System.Text.StringBuilder xBuilder = new System.Text.StringBuilder(InStrBytes.Length * 2);
        foreach(Byte x in InStrBytes){
            xBuilder.Append(x.ToString("X2"));
        }
        string hash = xBuilder.ToString();

        DeleteIAPHistoryByKey(hash);
    }
    #endregion

    /**
	* @brief ローカルユーザーデータ読み込み
	*/
    public static string GetPlayerLocalData(string tag)
    {
        if (instance.playerLocalData == null)
        {
            instance.playerLocalData = LoadData(PLAYER_LOCAL_FILE_NAME);
        }
        if (instance.playerLocalData.ContainsKey(tag))
        {
            // The cast needs a string value, so nested entries such as PlayerCredential or stored
            // lists must be read through LoadPlayerLocalData. A missing tag returns an empty
            // string.
            return (string)instance.playerLocalData[tag];
        }
        else
        {
            return string.Empty;
        }
    }

    /**
	* @brief ローカルユーザーデータチェック
	*/
    public static bool IsPlayerLocalDataExists(string tag)
    {
        if (instance.playerLocalData == null)
        {
            instance.playerLocalData = LoadData(PLAYER_LOCAL_FILE_NAME);
        }
        return instance.playerLocalData.ContainsKey(tag);
    }

    /**
     * @brief ローカルユーザーデータ読み込み
     */
    public static string GetPlayerLocalDataJson()
    {
        // Returns the decrypted text, the plain file text, or {} for an empty file, without
        // touching the cache.
        return LoadDataJson(PLAYER_LOCAL_FILE_NAME);
    }

    /**
	* @brief ローカルユーザーデータ読み込み
	*/
    public static Dictionary<string, object> LoadPlayerLocalData()
    {
        if (instance.playerLocalData == null)
        {
            instance.playerLocalData = LoadData(PLAYER_LOCAL_FILE_NAME);
        }
        return instance.playerLocalData;
    }

    /**
     * @brief ローカルユーザーデータ読み込んで返す
     * @param なし
     * @return ローカルユーザーデータ
     */
    public static Dictionary<string, object> ReloadPlayerLocalData()
    {
        // Always reads the file, throwing away any unsaved changes made to the cache.
        instance.playerLocalData = LoadData(PLAYER_LOCAL_FILE_NAME);
        return instance.playerLocalData;
    }

    /**
	* @brief ローカルユーザーデータ保存
	*/
    public static void SavePlayerLocalData()
    {
        // Writes the cache, then reloads it from disk, so values set in memory come back in their
        // JSON-parsed form. For example, a List<string> stored for LastNewParts comes back as a
        // List<object>.
        SaveData(PLAYER_LOCAL_FILE_NAME, instance.playerLocalData);
        ReloadPlayerLocalData();
    }

    public static void RemovePlayerLocalData()
    {
        // Clears the file to an empty object. The part and mail sets keep their contents, because
        // nothing here rebuilds them.
        instance.playerLocalData = new Dictionary<string, object>();
        SaveData(PLAYER_LOCAL_FILE_NAME, instance.playerLocalData);
    }

    /**
	* @brief ローカルユーザーデータ保存
	*/
    public static void SavePlayerLocalData(string tag, string data)
    {
        // Load Current
        if (instance.playerLocalData == null)
        {
            instance.playerLocalData = LoadData(PLAYER_LOCAL_FILE_NAME);
        }
        // An existing tag is overwritten and a new one is added; the whole file is then written
        // and reloaded.
        if (instance.playerLocalData.ContainsKey(tag))
        {
            instance.playerLocalData[tag] = data;
        }
        else
        {
            instance.playerLocalData.Add(tag, data);
        }
        SavePlayerLocalData();
    }

    /**
     * @brief ローカルユーザーデータ保存
     */
    public static void SavePlayerLocalData(string jsonData)
    {
        // Writes the given text as it is, encrypted, so it must be a JSON object for later loads
        // to return its entries. The reload then refreshes the cache.
        SaveDataJson(PLAYER_LOCAL_FILE_NAME, jsonData);
        ReloadPlayerLocalData();
    }

    /**
	* @brief 友達申請コード保存
	*/
    public static void SaveFriendCode(string code)
    {
        // The code is stored as a plain string entry in the player-local file.
        SavePlayerLocalData("FriendCode", code);
    }

    /**
	* @brief 友達申請コード読み込み
	*/
    public static string LoadFriendCode()
    {
        string code = GetPlayerLocalData("FriendCode");
        if (string.IsNullOrEmpty(code))
        {
            return string.Empty;
        }
        else
        {
            return GetPlayerLocalData("FriendCode");
        }
    }

    /**
	* @brief チュートリアル番号保存
	*/
    public static void SaveTutorialStep(int step)
    {
        // The step is stored as text, so step 3 becomes "3".
        SavePlayerLocalData("TutorialStep", step.ToString());
    }

    /**
	* @brief チュートリアル番号読み込み
	*/
    public static int LoadTutorialStep()
    {
        string code = GetPlayerLocalData("TutorialStep");
        // With no stored step the result is 0; otherwise the text is converted back, so "3" reads
        // as 3.
        if (string.IsNullOrEmpty(code))
        {
            return 0;
        }
        else
        {
            return Convert.ToInt32(GetPlayerLocalData("TutorialStep"));
        }
    }

    #region NEW PARTS

    /**
	* @brief 新規パーツIDリストの保存
	* @param なし
	* @return	なし
	*/
    public static void SaveLastNewParts()
    {
        // Does nothing until the set has been built, then stores a list copy of the set under
        // LastNewParts.
        if (instance._lastNewParts != null)
        {
            // Uses the cache without reloading, so any unsaved edits made elsewhere in
            // playerLocalData are written too.
            Dictionary<string, object> dict = instance.playerLocalData;
            if (dict.ContainsKey("LastNewParts"))
            {
                dict ["LastNewParts"] = LastNewParts;
            }
            else
            {
                dict.Add("LastNewParts", LastNewParts);
            }
            SavePlayerLocalData();
        }
    }

    /**
	* @brief 新規パーツIDリストの削除
	* @param なし
	* @return	なし
	*/
    public static void RemoveLastNewParts()
    {
        // Rewrites the file even when the key was absent. The in-memory set is not changed.
        Dictionary<string, object> dict = instance.playerLocalData;
        if (dict.ContainsKey("LastNewParts"))
        {
            dict.Remove("LastNewParts");
        }
        SavePlayerLocalData();
    }

    /**
	* @brief 新規パーツIDリストの読み込み
	* @param なし
	* @return	なし
	*/
    private void LoadLastNewParts()
    {
        // Starts from an empty set, so a missing key gives no new parts.
        _lastNewParts = new HashSet<string>();

        Dictionary<string, object> dict = instance.playerLocalData;

        if (dict.ContainsKey("LastNewParts"))
        {
            object dataObject = dict["LastNewParts"];
            // The value may be JSON text to parse or a list already parsed with the file. Both
            // paths add each id, and duplicates collapse into one in the set.
            if (dataObject.IsType<string>())
            {
                List<object> retValue = (List<object>)MiniJSON.Json.Deserialize((string)dataObject);
                foreach (string invID in retValue)
                {
                    _lastNewParts.Add(invID);
                }
            }
            else if (dataObject.IsType<System.Collections.IList>())
            {
                List<object> retValue = (List<object>)dataObject;
                foreach (string invID in retValue)
                {
                    _lastNewParts.Add(invID);
                }
            }
        }
    }

    /**
	* @brief 新規パーツIDリストのゲッター
	* @param	なし
	* @return	パーツIDList
	*/
    public static List<string> LastNewParts
    {
        get
        {
            // Returns a new list each time, so callers cannot change the set through it.
            if (instance._lastNewParts == null)
            {
                return new List<string>();
            }
            else
            {
                return instance._lastNewParts.ToList<string>();
            }
        }
    }

    /**
	* @brief パーツが新規パーツかのチェック
	* @param パーツID
	* @return	新規パーツならtrue
	*/
    public static bool IsNewPart(string invId)
    {
        if (instance._lastNewParts == null)
        {
            instance.LoadLastNewParts();
        }
        // Builds the set from playerLocalData on first use.
        return instance._lastNewParts.Contains(invId);
    }

    /**
	* @brief 新規パーツへの追加
	* @param パーツID
	* @return	なし
	*/
    public static void AddNewParts(string invId)
    {
        if (instance._lastNewParts == null)
        {
            instance.LoadLastNewParts();
        }
        // Changes only memory; SaveLastNewParts must run for the addition to last.
        instance._lastNewParts.Add(invId);
    }

    /**
	* @brief 新規パーツからの削除
	* @param パーツID
	* @return	なし
	*/
    public static void RemoveNewParts(string invId)
    {
        if (instance._lastNewParts == null)
        {
            instance.LoadLastNewParts();
        }
        // Also changes only memory until SaveLastNewParts runs.
        instance._lastNewParts.Remove(invId);
    }
    #endregion

    #region LOCKED PARTS
    /**
	* @brief ロックパーツIDリストの保存
	* @param なし
	* @return	なし
	*/
    public static void SaveLockedPartsList()
    {
        // Works the same way as SaveLastNewParts, storing a list copy of the locked set under
        // LockedParts.
        if (instance._lockedParts != null)
        {
            Dictionary<string, object> dict = instance.playerLocalData;
            if (dict.ContainsKey("LockedParts"))
            {
                dict ["LockedParts"] = LockedParts;
            }
            else
            {
                dict.Add("LockedParts", LockedParts);
            }
            SavePlayerLocalData();
        }
    }

    /**
	* @brief ロックパーツIDリストの削除
	* @param なし
	* @return	なし
	*/
    public static void RemoveLockedPartsList()
    {
        Dictionary<string, object> dict = instance.playerLocalData;
        if (dict.ContainsKey("LockedParts"))
        {
            dict.Remove("LockedParts");
        }
        SavePlayerLocalData();
    }

    /**
	* @brief ロックパーツIDリストの読み込み
	* @param なし
	* @return	なし
	*/
    private void LoadLockedPartsList()
    {
        Dictionary<string, object> dict = instance.playerLocalData;
        _lockedParts = new HashSet<string>();

        if (dict.ContainsKey("LockedParts"))
        {
            object dataObject = dict["LockedParts"];
            // Accepts the same two formats as the new-parts list.
            if (dataObject.IsType<string>())
            {
                List<object> retValue = (List<object>)MiniJSON.Json.Deserialize((string)dataObject);
                foreach (string invID in retValue)
                {
                    _lockedParts.Add(invID);
                }
            }
            else if (dataObject.IsType<System.Collections.IList>())
            {
                List<object> retValue = (List<object>)dataObject;
                foreach (string invID in retValue)
                {
                    _lockedParts.Add(invID);
                }
            }
        }
    }

    /**
	* @brief ロックパーツIDリストのゲッター
	* @param	なし
	* @return	パーツIDList
	*/
    public static List<string> LockedParts
    {
        get
        {
            if (instance._lockedParts == null)
            {
                return new List<string>();
            }
            else
            {
                return instance._lockedParts.ToList<string>();
            }
        }
    }

    /**
	* @brief パーツがロックパーツかのチェック
	* @param パーツID
	* @return	ロックパーツならtrue
	*/
    public static bool IsPartLocked(string invId)
    {
        if (instance._lockedParts == null)
        {
            instance.LoadLockedPartsList();
        }
        return instance._lockedParts.Contains(invId);
    }

    /**
	* @brief ロックパーツへの追加
	* @param パーツID
	* @return	なし
	*/
    public static void AddLockedPart(string invId)
    {
        if (instance._lockedParts == null)
        {
            instance.LoadLockedPartsList();
        }
        // Unlike new parts, locking and unlocking a part save to disk at once.
        instance._lockedParts.Add(invId);

        // Writes the list and then reloads playerLocalData.
        SaveLockedPartsList();
    }

    /**
	* @brief ロックパーツからの削除
	* @param パーツID
	* @return	なし
	*/
    public static void RemoveLockedPart(string invId)
    {
        if (instance._lockedParts == null)
        {
            instance.LoadLockedPartsList();
        }
        instance._lockedParts.Remove(invId);

        SaveLockedPartsList();
    }
    #endregion

    #region READ MAILS
    /// <summary>
    /// 既読メールIDリストの保存
    /// </summary>
    public static void SaveReadMailsList()
    {
        // Works the same way for read mail ids, storing a list copy under ReadMails.
        if (instance._readMails != null)
        {
            Dictionary<string, object> dict = instance.playerLocalData;
            if (dict.ContainsKey("ReadMails"))
            {
                dict ["ReadMails"] = ReadMailsList;
            }
            else
            {
                dict.Add("ReadMails", ReadMailsList);
            }
            SavePlayerLocalData();
        }
    }

    public static void RemoveReadMailsList()
    {
        Dictionary<string, object> dict = instance.playerLocalData;
        if (dict.ContainsKey("ReadMails"))
        {
            dict.Remove("ReadMails");
        }
        SavePlayerLocalData();
    }

    /// <summary>
    /// 既読メールIDリストの読み込み
    /// </summary>
    private void LoadReadMailsList()
    {
        Dictionary<string, object> dict = instance.playerLocalData;
        _readMails = new HashSet<string>();
        
        if (dict.ContainsKey("ReadMails"))
        {
            object dataObject = dict ["ReadMails"];

            // Only a list value is read here; a value stored as JSON text leaves the set empty.
            if (dataObject.IsType<IList>())
            {
                List<object> retValue = (List<object>)dataObject;
                foreach (string mailId in retValue)
                {
                    _readMails.Add(mailId);
                }
            }
        }
    }

    public static List<string> ReadMailsList
    {
        get
        {
            if (instance._readMails == null)
            {
                return new List<string>();
            }
            else
            {
                return instance._readMails.ToList<string>();
            }
        }
    }

    public static bool IsMailRead(string mailId)
    {
        if (instance._readMails == null)
        {
            instance.LoadReadMailsList();
        }
        return instance._readMails.Contains(mailId);
    }

    public static void AddReadMail(string mailId)
    {
        if (instance._readMails == null)
        {
            instance.LoadReadMailsList();
        }
        // Changes only memory; SaveReadMailsList writes it to disk.
        instance._readMails.Add(mailId);
    }

    public static void RemoveReadMail(string mailId)
    {
        if (instance._readMails == null)
        {
            instance.LoadReadMailsList();
        }
        instance._readMails.Remove(mailId);
    }
    #endregion

    #region BETA KEYS
    public static void SaveBetaKey(string key, string rsvkey)
    {
        // Each call writes and reloads the file, so this makes two full writes.
        SavePlayerLocalData("BETA_KEYS", key);
        SavePlayerLocalData("BETA_RSVKEYS", rsvkey);
    }
    
    public static string LoadBetaKey()
    {
        string key = GetPlayerLocalData("BETA_KEYS");
        // GetPlayerLocalData already returns empty for a missing key, so the result is either the
        // stored key or empty.
        if (String.IsNullOrEmpty(key))
        {
            return string.Empty;
        }
        return key;
    }
    
    public static string LoadBetaRsvKey()
    {
        string rsvkey = GetPlayerLocalData("BETA_RSVKEYS");
        if (String.IsNullOrEmpty(rsvkey))
        {
            return string.Empty;
        }
        return rsvkey;
    }
    #endregion

    #region DEBUG
        public static void SaveDebugLog(string log)
    {
        // Writes the log text encrypted as it is, without JSON serialization.
        SaveDataJson(DEBUG_LOG_FILE_NAME, log);
    }
    #endregion
}
