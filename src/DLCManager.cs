using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MiniJSON;
using Twitchy;

/// <summary>
/// Singleton that installs the assets bundled in Resources and asks the server which assets
/// changed. It downloads those in order into persistentDataPath and serves the stored meshes,
/// textures, ref texts and bundles by name.
/// </summary>
public class DLCManager : TwitchySingleton<DLCManager>
{    
    public static bool IsAllowSkipDLC { get { return instance.isAllowSkipDLC; } }

    private System.Action<int> _startCallback;
    private System.Action<int, float> _progressCallback;
    private System.Action _completeCallback;
    private System.Action<int, string> _errorCallback;

    private Dictionary<string, string> _downloadedMeshDict;
    public Dictionary<string, string> DownloadedMeshDict { get { return _downloadedMeshDict; } }
    private Dictionary<string, string> _downloadedTextureDict;
    public Dictionary<string, string> DownloadedTextureDict { get { return _downloadedTextureDict; } }
    private Dictionary<string, string> _downloadedRefDict;
    public Dictionary<string, string> DownloadedRefDict { get { return _downloadedRefDict; } }

    private string serverPath;
    private string dataSavePath;
    private bool _downloadComplete = false;    
    public static bool DownloadComplete { get { return instance._downloadComplete; } }

    [SerializeField]
    protected bool isAllowSkipDLC = false;

    protected void Awake()
    {
        EstablishTwitchySingleton(this);
        // Ends in "/" so folder and file names can be appended directly.
        dataSavePath = Application.persistentDataPath + "/";
    }

    #region DEFAULT CALLBACK
    private void HandleStart(int taskCount)
    {
        TwitchyDebug.Log("Start Download total task - " + taskCount);

        if (_startCallback != null)
        {
            _startCallback(taskCount);
        }
    }

    private void HandleProgress(int task, float progress)
    {
        TwitchyDebug.Log("Downloading: task - " + task + " Progress - " + progress * 100 + "%");

        if (_progressCallback != null)
        {
            _progressCallback(task, progress);
        }
    }

    private void HandleComplete()
    {
        TwitchyDebug.Log("Download Completed!");
        // Set before the file index is rebuilt and before listeners run, so complete callbacks
        // already see DownloadComplete true and the three dictionaries filled.
        _downloadComplete = true;

        ProcessDownloadedFile();

        if (_completeCallback != null)
        {
            _completeCallback();
        }
    }

    //for test
    public static void DebugHandleComplete()
    {
        instance.HandleComplete();
    }

    private void HandleError(int task, string error)
    {
        TwitchyDebug.Log("Error when download task " + task + " error:" + error);

        if (_errorCallback != null)
        {
            _errorCallback(task, error);
        }
    }
    #endregion

    #region ADD CALL BACK
    public static void AddStartCallback(System.Action<int> callback)
    {
        instance._startCallback += callback;
    }

    public static void AddProgressCallback(System.Action<int, float> callback)
    {
        instance._progressCallback += callback;
    }

    public static void AddCompleteCallback(System.Action callback)
    {
        instance._completeCallback += callback;
    }

    public static void AddErrorCallback(System.Action<int, string> callback)
    {
        instance._errorCallback += callback;
    }
    #endregion

    #region INSTALL BUILD IN ASSETS
    public void InstallBuildInAssets(System.Action callback)
    {
        TwitchyDebug.Log("InstallBuildInAssets");

        TextAsset versionTextAsset = Resources.Load("BuildInAssetsVersion", typeof(TextAsset)) as TextAsset;
        int outsideVersion = int.Parse(versionTextAsset.text);
        Dictionary<string, object> historyDict = GameLocalSaveManager.GetUpdateHistory();
        int insideVersion = 0;
        if (historyDict != null && historyDict.ContainsKey("InstalledBuildInAssets"))
        {
            insideVersion = System.Convert.ToInt32(historyDict["InstalledBuildInAssets"]);
        }
        TwitchyDebug.Log("InstallBuildInAssets installed:"+insideVersion);

        // insideVersion is 0 when nothing has been recorded, so any bundled version above 0
        // installs. Recorded 2 and bundled 3 unpacks again; recorded 3 and bundled 3 calls back at
        // once.
        if (insideVersion < outsideVersion)
        {
            TwitchyDebug.Log("InstallBuildInAssets StopCoroutine");
            StartCoroutine(StartInstallBuildInAssets(outsideVersion, callback));
        }
        else
        {
            callback();
        }
    }

    IEnumerator StartInstallBuildInAssets(int assetsVersion,System.Action callback)
    {
        // unpack build in assets
        TwitchyDebug.Log("StartInstallBuildInAssets");

        TextAsset textAsset = Resources.Load("BuildInAssets", typeof(TextAsset)) as TextAsset;
        if (textAsset == null)
        {
            TwitchyDebug.Log("InstallBuildInAssets textAsset == null");
            // Without the bundled archive the callback still runs, but no version is recorded, so
            // the install check repeats on every call.
            callback();
        }
        else
        {
            // The archive is written to disk, unpacked into dataSavePath, then deleted. The
            // version is recorded only after that, so an interrupted install is repeated next
            // time.
            using (FileStream fs = new FileStream(this.dataSavePath + "BuildInAssets.zip", FileMode.Create, FileAccess.Write))
            {
                fs.Write(textAsset.bytes, 0, textAsset.bytes.Length);
                fs.Close();
            }

            Util.UnpackFiles(this.dataSavePath + "BuildInAssets.zip", this.dataSavePath);

            yield return new WaitForEndOfFrame();
            File.Delete(this.dataSavePath + "BuildInAssets.zip");
            yield return new WaitForEndOfFrame();

            GameLocalSaveManager.AddUpdateHistory("InstalledBuildInAssets", assetsVersion);

            callback();
        }
    }
    #endregion

    #region CHECK AND DOWNLOAD ASSET SERVICE
    /// <summary>
    /// skip bypasses both the bundled install and the server check and goes straight to
    /// HandleComplete, which indexes whatever is already on disk.
    /// </summary>
    public static void CheckAndDownloadAsset(bool skip=false)
    {
        if (skip)
        {
            instance.HandleComplete();
        }
        else
        {
            instance.InstallBuildInAssets(delegate
            {
                instance.serverPath = ServerCommManager.GetServerURL();

                instance.GetUpdateListFromServer(delegate(bool success, string data)
                {
                    if (!success)
                    {
                        // Check Error
                        try
                        {
                            // A failed request may still carry a JSON body with "error" and
                            // "desc". Only "SRV_MAINT" is reported as task -1 with its
                            // description. Every other case reports task 0 with the raw data,
                            // including a missing "desc" key or non-JSON text, both of which land
                            // in the catch.
                            Dictionary<string, object> dict = (Dictionary<string, object>)Json.Deserialize(data);
                            if (dict != null && dict.ContainsKey("error"))
                            {
                                string errorString = (string)dict["error"];
                                string errorDesc = (string)dict["desc"];
                                if (errorString == "SRV_MAINT")//server maintain , not connect
                                {
                                    instance.HandleError(-1, errorDesc);
                                }
                                else
                                {
                                    instance.HandleError(0, data);
                                }
                            }
                            else
                            {
                                instance.HandleError(0, data);
                            }
                        }
                        catch (System.Exception)
                        {
                            instance.HandleError(0, data);
                        }
                    }
                    else
                    {
                        List<Dictionary<string, object>> downloadListProcessed = instance.ProcessUpdateList(data);

                        if (downloadListProcessed == null)
                        {
                            instance.HandleError(0, data);
                            return;
                        }
                        // An empty list completes without HandleStart, so start listeners are not
                        // called when nothing is new.
                        if (downloadListProcessed.Count > 0)
                        {
                            instance.HandleStart(downloadListProcessed.Count);

                            instance.StartDownloadAsset(downloadListProcessed, 0, new System.Action<int, float>(instance.HandleProgress),
                                new System.Action(instance.HandleComplete), new System.Action<int, string>(instance.HandleError));
                        }
                        else
                        {
                            instance.HandleComplete();
                        }
                    }
                });
            }
            );
        }        
    }

    private void GetUpdateListFromServer(System.Action<bool, string> callback)
    {
        ServerCommManager.GetDLCUpdateList(callback);
    }

    /// <summary>
    /// The update list is a JSON object whose keys are asset ids and whose values each describe one
    /// file. An entry is kept unless the history already holds the same key with an equal or higher
    /// version. Installed 4 against server 5 downloads, 4 against 4 skips, and an id absent from
    /// history always downloads. The history is later written under the entry's own "id" field, so
    /// that field must equal the key for later checks to skip it.
    /// </summary>
    private List<Dictionary<string, object>> ProcessUpdateList(string updateListStr)
    {
        Dictionary<string, object> updateListDict = (Dictionary<string, object>)Json.Deserialize(updateListStr);

        if (updateListDict == null)
        {
            // Null means the text did not deserialize; the caller reports it as a task 0 error.
            return null;
        }

        Dictionary<string, object> assetDict = GameLocalSaveManager.GetUpdateHistory();

        List<Dictionary<string, object>> newList = new List<Dictionary<string, object>>();
                
        foreach (KeyValuePair<string, object> element in updateListDict)
        {
            string id = element.Key;
            Dictionary<string, object> file = (Dictionary<string, object>)element.Value;
            TwitchyDebug.Log("dict:" + id);
            int version = System.Convert.ToInt32(file["version"]);

            if (assetDict!=null && assetDict.ContainsKey(id))
            {
                int installedVersion = System.Convert.ToInt32(assetDict[id]);
                if (installedVersion >= version)
                {
                    TwitchyDebug.Log("ProcessUpdateList skip asset:" + id);
                    continue;
                }
            }

            newList.Add(file);
        }

        return newList;
    }

    /// <summary>
    /// Rebuilds the name-to-path maps from the top level of Meshs/, Textures/ and Ref/. Subfolders
    /// are not scanned, and a missing folder yields an empty map. The lookup coroutines read only
    /// these maps, so this must have run first. Files written after it stay invisible until it runs
    /// again.
    /// </summary>
    private void ProcessDownloadedFile()
    {
        // load mesh list
        _downloadedMeshDict = new Dictionary<string, string>();
        string[] fileArray = Directory.Exists(dataSavePath + "Meshs/") ? Directory.GetFiles(dataSavePath+"Meshs/") : new string[0];
        foreach (string s in fileArray)
        {
            // dataSavePath and the folder names both end in "/", so the last '/' separates the
            // file name: ".../Meshs/car.bytes" gives the key "car.bytes".
            int start = s.LastIndexOf('/');
            string fileName = s.Substring(start + 1);
            _downloadedMeshDict.Add(fileName, s);
        }

        // load Texture List
        _downloadedTextureDict = new Dictionary<string, string>();
        fileArray = Directory.Exists(dataSavePath + "Textures/") ? Directory.GetFiles(dataSavePath + "Textures/") : new string[0];

        foreach (string s in fileArray)
        {
            int start = s.LastIndexOf('/');
            string fileName = s.Substring(start + 1);
            _downloadedTextureDict.Add(fileName, s);
        }

        // load Ref List
        _downloadedRefDict = new Dictionary<string, string>();
        fileArray = Directory.Exists(dataSavePath + "Ref/") ? Directory.GetFiles(dataSavePath + "Ref/") : new string[0];

        foreach (string s in fileArray)
        {
            int start = s.LastIndexOf('/');
            string fileName = s.Substring(start + 1);
            _downloadedRefDict.Add(fileName, s);
        }
    }

    /// <summary>
    /// Resolves "..", "." and mixed separators before comparing, and adds one separator to the base
    /// so a sibling folder sharing the prefix does not pass. With base "/data/", "/data/../etc/x"
    /// resolves to "/etc/x" and "/data2/x" fails the prefix, so both are rejected. The comparison
    /// is ordinal, so it is case-sensitive.
    /// </summary>
    private bool IsInsideDataFolder(string path)
    {
        string basePath = Path.GetFullPath(this.dataSavePath).TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
        string fullPath = Path.GetFullPath(path);
        return fullPath.StartsWith(basePath, System.StringComparison.Ordinal);
    }

    IEnumerator DownloadZipPackage(Dictionary<string, object> assetDict, System.Action<float,bool,string> progressCallback)
    {        
        string urlToAssetBundle = serverPath + (string)assetDict["name"];
        byte[] data = null;
        WWW www = new WWW(urlToAssetBundle);

        while (!www.isDone)
        {
            progressCallback.Invoke(www.progress,false,string.Empty);
            yield return null;
        }

        string fileName = (string)assetDict["name"]+".zip";
        data = www.bytes;
        if (!IsInsideDataFolder(this.dataSavePath + fileName))
        {
            TwitchyDebug.Log("DownloadZipPackage invalid name:" + fileName);
            progressCallback.Invoke(1, true, "Invalid asset name");
            www.Dispose();
            yield break;
        }
        if (data!=null)
        {
            using (FileStream fs = new FileStream(this.dataSavePath + fileName, FileMode.Create, FileAccess.Write))
            {
                fs.Write(data, 0, data.Length);
                fs.Close();
            }
            
            Util.UnpackFiles(this.dataSavePath + fileName, this.dataSavePath);

            yield return new WaitForEndOfFrame();
            File.Delete(this.dataSavePath + fileName);
            yield return new WaitForEndOfFrame();
        }

        GameLocalSaveManager.AddUpdateHistory((string)assetDict["id"], System.Convert.ToInt32(assetDict["version"]));

        progressCallback.Invoke(1,true,www.error);
        www.Dispose();
    }

    /// <summary>
    /// Downloads items strictly one after another: the next one starts only from the previous
    /// item's completion callback. A failed item is reported through errorCallback but does not
    /// stop the chain, and completeCallback fires after the last item whether or not any failed.
    /// dlIdx must be a valid index; the caller passes a non-empty list and starts at 0.
    /// </summary>
    public void StartDownloadAsset(List<Dictionary<string, object>> itemList, int dlIdx, System.Action<int, float> progressCallback, System.Action completeCallback, System.Action<int, string> errorCallback)
    {        
        Dictionary<string, object> item = itemList[dlIdx];
        StartCoroutine(DownloadAsset(item, delegate (float progress, bool completed, string errer)
        {
            if (completed)
            {
                if (!string.IsNullOrEmpty(errer))
                {
                    errorCallback(dlIdx, errer);
                }                
                if (dlIdx + 1 < itemList.Count)
                {
                    StartDownloadAsset(itemList, dlIdx + 1, progressCallback, completeCallback, errorCallback);
                }
                else
                {
                    completeCallback();
                }
            }
            else
            {
                // Task Progress callback
                progressCallback(dlIdx, progress);
            }
        }
        ));
    }

    /// <summary>
    /// With baseUrl "cdn/x", name "car" and type "zip" the URL is "cdn/x/car.zip". Without baseUrl
    /// the name is appended straight to serverPath, so serverPath must already end with a
    /// separator.
    /// </summary>
    IEnumerator DownloadAsset(Dictionary<string, object> assetDict, System.Action<float,bool,string> progressCallback)
    {
        // download asset bundle
        string urlToAssetBundle;
        if (assetDict.ContainsKey("baseUrl"))
        {
            string baseUrl = assetDict["baseUrl"] as string;
            if (!baseUrl.EndsWith("/"))
            {
                baseUrl = baseUrl + "/";
            }
            urlToAssetBundle = baseUrl + (string)assetDict["name"] + "." + (string)assetDict["type"];
        }
        else
        {
            urlToAssetBundle = serverPath + (string)assetDict["name"] + "." + (string)assetDict["type"];
        }

        TwitchyDebug.Log("DownloadAsset :" + urlToAssetBundle);

        WWW www = new WWW(urlToAssetBundle);

        while (!www.isDone)
        {
            progressCallback.Invoke(www.progress,false,string.Empty);
            yield return null;
        }

        // A transport error stops here before anything is written, so no history entry is added
        // and the item is listed again on the next check.
        if (!string.IsNullOrEmpty(www.error))
        {
            TwitchyDebug.Log("DownloadAsset error:" + www.error);
            progressCallback.Invoke(1, true, www.error);
            www.Dispose();
            yield break;
        }

        // save asset bundle to local files
        if ((string)assetDict["type"] == "unity3d")
        {
            string savePath = this.dataSavePath + (string)assetDict["name"] + ".unity3d";
            // The name comes from the server update list, so the resolved path is checked before
            // anything is written. A rejected name is reported as an error and leaves no history
            // entry.
            if (!IsInsideDataFolder(savePath))
            {
                TwitchyDebug.Log("DownloadAsset invalid name:" + (string)assetDict["name"]);
                progressCallback.Invoke(1, true, "Invalid asset name");
                www.Dispose();
                yield break;
            }
            FileStream cache = new FileStream(savePath, FileMode.Create);
            cache.Write(www.bytes, 0, www.bytes.Length);
            cache.Close();

            // History is written only after the file is on disk, so a write that throws leaves the
            // item to be downloaded again.
            GameLocalSaveManager.AddUpdateHistory((string)assetDict["id"], System.Convert.ToInt32(assetDict["version"]));
        }
        //download zip package
		else if((string)assetDict["type"] == "zip")
		{
			string fileName = (string)assetDict["name"]+".zip";

            TwitchyDebug.Log("DownloadAsset fileName:" + fileName);

            if (!IsInsideDataFolder(this.dataSavePath + fileName))
            {
                TwitchyDebug.Log("DownloadAsset invalid name:" + fileName);
                progressCallback.Invoke(1, true, "Invalid asset name");
                www.Dispose();
                yield break;
            }

			// Zip history is recorded only when a body was received and unpacked.
			if (www.bytes!=null)
			{
				using (FileStream fs = new FileStream(this.dataSavePath + fileName, FileMode.Create, FileAccess.Write))
				{
					fs.Write(www.bytes, 0, www.bytes.Length);
					fs.Close();
				}
				
				Util.UnpackFiles(this.dataSavePath + fileName, this.dataSavePath);

				yield return new WaitForEndOfFrame();
				File.Delete(this.dataSavePath + fileName);
				yield return new WaitForEndOfFrame();

                GameLocalSaveManager.AddUpdateHistory((string)assetDict["id"], System.Convert.ToInt32(assetDict["version"]));
            }
		}

		progressCallback.Invoke(1,true,www.error);
        www.Dispose();
    }

    #endregion

    #region DOWNLOADED FILE
    public static void GetTextFromServer(string fileName, System.Action<string> callback)
    {
        instance.StartCoroutine(instance.CoroutineGetTextFromServer(fileName, callback));
    }

    /// <summary>
    /// The callback always receives a string, because failures are passed as message text rather
    /// than null. Callers cannot treat a non-null value as content.
    /// </summary>
    IEnumerator CoroutineGetTextFromServer(string fileName, System.Action<string> callback)
    {
        WWW www = new WWW(serverPath + fileName);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            TwitchyDebug.LogError(www.error);
            callback("Fail To Get Content From Server:" + www.error);
        }
        else if(www.text!=null)
            callback(www.text);
        else
            callback("Fail To Connect Server");
        www.Dispose();
    }

    public static void GetDownloadedAssetBundle(string fileName, System.Action<string,AssetBundle> callback)
    {
        instance.StartCoroutine(instance.CoroutineGetDownloadedAssetBundle(fileName, callback));
    }

    IEnumerator CoroutineGetDownloadedAssetBundle(string fileName, System.Action<string,AssetBundle> callback)
    {
        TwitchyDebug.Log("DownloadedAssetBundle:"+fileName);
        WWW www = new WWW("file://" + this.dataSavePath + fileName);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            PopupController.AddErrorPopup(www.error);
            callback(www.error,null);
        }
        else if (www.assetBundle != null)
            callback(null,www.assetBundle);
        else
            callback("assetBundle null", null);
        www.Dispose();
    }

    public static void GetDownloadedMesh(string meshName, System.Action<Mesh> callback)
    {
        instance.StartCoroutine(instance.CoroutineGetDownloadedMesh(meshName, false, callback));
    }

    /// <summary>
    /// Public callers pass isAsset false, so meshes are read from ".bytes" files. The dictionary
    /// key carries the extension, and a missing key returns null without touching disk.
    /// </summary>
    IEnumerator CoroutineGetDownloadedMesh(string meshName, bool isAsset, System.Action<Mesh> callback)
    {
        TwitchyDebug.Log("GetDownloadedMesh " + meshName);

        string savePath = this.dataSavePath + "Meshs/";
        if (isAsset)//read from asset bundle
        {
            if (!_downloadedMeshDict.ContainsKey(meshName + ".unity3d"))
            {
                callback(null);
                yield break;
            }

            WWW www = new WWW("file://" + savePath + meshName + ".unity3d");
            yield return www;
            if (www.assetBundle != null)
            {
                callback((Mesh)www.assetBundle.mainAsset);
            }
            else
            {
                callback(null);
            }
        }
        else//read from byte array
        {
            if (!_downloadedMeshDict.ContainsKey(meshName + ".bytes"))
            {
                callback(null);
                yield break;
            }
            WWW www = new WWW("file://" + savePath + meshName + ".bytes");
            yield return www;
            callback(MeshSerializer.ReadMesh(www.bytes, true));
            www.Dispose();
        }
    }

    public static void GetDownloadedTexture(string texName, System.Action<Texture2D> callback)
    {
        TwitchyDebug.Log("GetDownloadedTexture " + texName);
        instance.StartCoroutine(instance.CoroutineGetDownloadedTexture(texName, false,callback));
    }

    IEnumerator CoroutineGetDownloadedTexture(string texName, bool isAsset, System.Action<Texture2D> callback)
    {
        string savePath = this.dataSavePath + "Textures/";

        if (isAsset)
        {
            if (!_downloadedTextureDict.ContainsKey(texName + ".unity3d"))
            {
                callback(null);
                yield break;
            }

            WWW www = new WWW("file://" + savePath + texName + ".unity3d");
            yield return www;
            if (www.assetBundle != null)
            {
                callback((Texture2D)www.assetBundle.mainAsset);
            }
            else
            {
                callback(null);
            }
        }
        else
        {
            if (!_downloadedTextureDict.ContainsKey(texName + ".png"))
            {
                callback(null);
                yield break;
            }
            WWW www = new WWW("file://" + savePath + texName + ".png");
            yield return www;
            callback(www.texture);
            www.Dispose();
        }        
    }

    public static void GetDownloadedRef(string id, System.Action<string> callback)
    {
        instance.StartCoroutine(instance.CoroutineGetDownloadedText(id,callback));
    }

    IEnumerator CoroutineGetDownloadedText(string id, System.Action<string> callback)
    {
        TwitchyDebug.Log("CoroutineGetDownloadedText " + id);
        string savePath = this.dataSavePath + "Ref/";

        if (!_downloadedRefDict.ContainsKey(id+".txt"))
        {
            callback(null);
            yield break;
        }        

        WWW www = new WWW("file://" + savePath + id + ".txt");            
        yield return www;
        callback(www.text);
        www.Dispose();        
    }

    public static void GetDownloadedTrack(string trackId, System.Action<AssetBundle> callback)
    {
        instance.StartCoroutine(instance.CoroutineGetDownloadedGameObjectAsset(trackId, "Tracks" ,callback));
    }

    public static void GetDownloadedEnvironment(string environmentId, System.Action<AssetBundle> callback)
    {
        instance.StartCoroutine(instance.CoroutineGetDownloadedGameObjectAsset(environmentId, "Environments" , callback));
    }

    /// <summary>
    /// Tracks and Environments are not indexed by ProcessDownloadedFile. The file is read straight
    /// from its folder, and a missing one gives a null bundle.
    /// </summary>
    IEnumerator CoroutineGetDownloadedGameObjectAsset(string trackId, string folderName,System.Action<AssetBundle> callback)
    {
        string savePath = "file://" + this.dataSavePath + folderName + "/" + trackId + ".unity3d";
        WWW www = new WWW(savePath);
        yield return www;
        if (www.assetBundle != null)
        {
            callback(www.assetBundle);
        }
        else
        {
            callback(null);
        }
        www.Dispose();
    }
    #endregion
}
