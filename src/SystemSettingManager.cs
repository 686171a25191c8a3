/*
 * Reads from a settings JSON which features are unlocked and answers lookups by feature name. Two
 * serialized flags can force every answer for testing. Initialize must run before
 * CheckFunctionUnlock unless functionTest is on, because the set it reads is only created there;
 * before that the set is null and Contains throws.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Twitchy;
using MiniJSON;

public class SystemSettingManager : MonoBehaviour 
{
    [SerializeField]private bool functionTest;
    public bool FunctionTest
    {
        get
        {
            return functionTest;
        }
        set
        {
            functionTest = value;
        }
    }

    [SerializeField]private bool testValue;
    public bool TestValue
    {
        get
        {
            return testValue;
        }
        set
        {
            testValue = value;
        }
    }

    private bool _initialized;

    private HashSet<string> _functionUnlock;
    public HashSet<string> FunctionUnlock
    {
        get
        {
            return _functionUnlock;
        }
    }

   
    public bool IsInitialized
    {
        get { return _initialized; }
    }

    public void Initialize(string systemSettingJson)
    {
        _initialized = true;
        LoadSystemSetting(systemSettingJson);
    }

    /// <summary>
    /// Rebuilds the set on every call. Under "FunctionLock", each key whose entry's "unlock" value
    /// converts to true is added. Without that section the set stays empty and every lookup returns
    /// false.
    /// </summary>
    private void LoadSystemSetting(string systemSettingJson)
    {
        _functionUnlock = new HashSet<string>();

        Dictionary<string,object> settingDict = MiniJsonTools.JsonToDictionary(systemSettingJson);
        TwitchyDebug.UpdateDictionary("settingDict", settingDict);

        if(settingDict.ContainsKey("FunctionLock"))
        {
            Dictionary<string, object> functionLockDict = (Dictionary<string, object>)settingDict["FunctionLock"];

            foreach(KeyValuePair<string,object> pair in functionLockDict)
            {
                Dictionary<string, object> smallDict = (Dictionary<string, object>)pair.Value;
                bool locked = Convert.ToBoolean( smallDict["unlock"]);
                if(locked)
                {
                    _functionUnlock.Add(pair.Key);
                }
            }
        }
    }

    /// <summary>
    /// With functionTest on, testValue is returned for any name and the set is never read.
    /// </summary>
    public bool CheckFunctionUnlock(string functionName)
    {
        if(functionTest)
        {
            return testValue;
        }

        return _functionUnlock.Contains(functionName); 
    }

}
