/*
 * Sends the game's gameplay, shop and UI milestones to Flurry Analytics on Android through
 * FlurryAndroid, and echoes each call to TwitchyDebug. The Unity lifecycle drives the session.
 * Awake registers the singleton and loads the key from AdsSettings. Start opens a session and
 * sends the version event, and pause, resume and quit close or reopen the session. The public
 * static Log methods build string-to-string parameter dictionaries and pass them through a few
 * private wrappers that pick timed or plain events. Page tracking and the race timer pair start
 * calls with end calls: a page's timed event closes when a different page is entered, and the race
 * timer closes on finish or quit.
 */
using System;
using System.Collections.Generic;
using Twitchy;
using UnityEngine;

/// <summary>
/// The object kept here carries state for the static methods. StartFlurrySession reads
/// instance.androidFlurryID, and LogEnterPage reads and writes instance.currentPage and
/// instance.currentSubPage, so both depend on the object registered in Awake.
/// </summary>
public class FlurryTopManager : TwitchySingleton<FlurryTopManager> {

    /// <summary>
    /// This is the key passed to StartFlurrySession. Awake replaces the field initializer with
    /// AdsSettings.AndroidFlurryID, so only that setting reaches Flurry.
    /// </summary>
    protected string androidFlurryID = "YOUR_FLURRY_API_KEY";

    /// <summary>
    /// Holds the page and subpage last reported by LogEnterPage. Empty means no page yet, which is
    /// what stops the first page change from ending a timed event that was never started.
    /// </summary>
    private string currentPage = string.Empty;
    private string currentSubPage = string.Empty;

    // Use this for initialization
    protected void Awake () {
        // The singleton is registered here, before Start, so the session call in Start can read
        // instance.androidFlurryID.
        EstablishTwitchySingleton(this);
        // The key is read in Awake so it is in place before Start opens the first session.
        androidFlurryID = AdsSettings.AndroidFlurryID;
	}
	
	// Use this for initialization
	void Start () {
        // The session opens first, so the version event that follows is logged after the session
        // starts.
        StartFlurrySession();
        LogGameVersionCode();

        // Keeping the object across scene loads preserves currentPage and currentSubPage and keeps
        // the pause and quit handlers live. Page tracking therefore carries on between scenes.
        DontDestroyOnLoad(this.gameObject);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Going to the background ends the session, and coming back starts a new one with the same
        // key. Page and race timers are not touched here, so currentPage still names the page from
        // before the pause.
        if (pauseStatus)
        {
            EndFlurrySession();
        }
        else
        {
            StartFlurrySession();
        }
    }

    void OnApplicationQuit()
    {
        EndFlurrySession();
    }

    void adAvailableForSpaceEvent(string adSpace)
    {
    }
    void adNotAvailableForSpaceEvent(string adSpace)
    {
    }
    void onAdClosedEvent(string adSpace)
    {
    }
    void onApplicationExitEvent(string adSpace)
    {
    }
    void onRenderFailedEvent(string adSpace)
    {
    }
    void spaceDidFailToReceiveAdEvent(string adSpace)
    {
    }
    void spaceDidReceiveAdEvent(string adSpace)
    {
    }
    void onAdClickedEvent(string adSpace)
    {
    }
    void onAdOpenedEvent(string adSpace)
    {
    }
    void onVideoCompletedEvent(string adSpace)
    {
    }

    //===============================================
    // Flurry Core Method
    //===============================================
    static void StartFlurrySession()
    {
        TwitchyDebug.Log("StartFlurrySession", Color.green);
        // The two true flags are passed as given. Because the key comes from the singleton
        // instance, this call needs Awake to have run.
        FlurryAndroid.onStartSession(instance.androidFlurryID, true, true);
    }
    static void EndFlurrySession()
    {
        TwitchyDebug.Log("EndFlurrySession", Color.green);
        FlurryAndroid.onEndSession();
    }
    static void LogTimedEvent(string eventName)
    {
        TwitchyDebug.Log("LogTimedEvent:" + eventName, Color.green);
        // Passing true marks the event as timed. It stays open until endTimedEvent is called with
        // the same name.
        FlurryAndroid.logEvent(eventName, true);
    }
    static void EndTimedEvent(string eventName)
    {
        TwitchyDebug.Log("EndTimedEvent:" + eventName, Color.green);
        FlurryAndroid.endTimedEvent(eventName);
    }
    static void LogTimedEventWithParams(string eventName, Dictionary<string, string> eventParams)
    {
        // The parameters are turned into JSON only for the debug line. Flurry receives the
        // dictionary itself.
        TwitchyDebug.Log("LogTimedEventWithParams:" + eventName + " eventParams:" + MiniJsonTools.ToJson(eventParams), Color.green);
        FlurryAndroid.logEvent(eventName, eventParams, true);
    }
    static void EndTimedEventWithParams(string eventName, Dictionary<string, string> eventParams)
    {
        TwitchyDebug.Log("EndTimedEventWithParams:" + eventName + " eventParams:" + MiniJsonTools.ToJson(eventParams), Color.green);
        // Parameters given here are attached when the timed event closes. EndTimedRace uses this
        // to add the race outcome to the race timer.
        FlurryAndroid.endTimedEvent(eventName, eventParams);
    }
    static void LogEvent(string eventName)
    {
        TwitchyDebug.Log("LogEvent:" + eventName, Color.green);
        FlurryAndroid.logEvent(eventName);
    }
    static void LogEventWithParams(string eventName, Dictionary<string, string> eventParams)
    {
        TwitchyDebug.Log("LogEventWithParams:" + eventName + " eventParams:" + MiniJsonTools.ToJson(eventParams), Color.green);
        // Passing false sends a plain, untimed event. Most public Log methods in this class end up
        // here.
        FlurryAndroid.logEvent(eventName, eventParams, false);
    }
    
    public void LogError()
    {
        TwitchyDebug.Log("LogError", Color.green);
    }


    //===============================================
    // Page
    //===============================================
    public static void LogEnterPage(string page, string subPage = "")
    {
        // Only changes are logged, so repeating the current page and subpage sends nothing.
        // Example from the empty start: ("Shop","Gems") logs Enter Page, starts Timed Page:Shop,
        // then logs Enter Shop with subPage Gems. ("Shop","Coins") then logs Enter Shop with
        // Coins. ("Race") then ends Timed Page:Shop, starts Timed Page:Race and logs no subpage
        // event.
        if (instance.currentPage != page)
        {
            // This is skipped on the first call, when no page has been entered, so no timed event
            // is ended before it was started.
            if (!string.IsNullOrEmpty(instance.currentPage))
            {
                logExitPage(instance.currentPage);
            }
            instance.currentPage = page;
            instance.currentSubPage = subPage;
            logEnterPage(instance.currentPage);
            // A new page with an empty subPage records only the page events.
            if (!string.IsNullOrEmpty(instance.currentSubPage))
            {
                logEnterSubPage(instance.currentPage, instance.currentSubPage);
            }
        }
        else if (instance.currentSubPage != subPage)
        {
            // The outgoing subpage is handed to logExitSubPage only when one was set.
            if (!string.IsNullOrEmpty(instance.currentSubPage))
            {
                logExitSubPage(instance.currentPage, instance.currentSubPage);
            }
            instance.currentSubPage = subPage;
            // Unlike the page branch, the new subpage is entered even when it is empty. So
            // ("Shop","Coins") followed by ("Shop") logs Enter Shop with an empty subPage value.
            logEnterSubPage(instance.currentPage, instance.currentSubPage);
        }
    }

    static void logEnterPage(string page)
    {
        // The plain event counts visits to the page. The timed event, named after the page,
        // measures time spent on it, and logExitPage closes it when another page is entered.
        LogEventWithParams("Enter Page", new Dictionary<string, string> { { "page", page } });
        LogTimedEvent("Timed Page:" + page);
    }

    static void logExitPage(string page)
    {
        // The timed event is ended by name, so this string must match the one built in
        // logEnterPage exactly.
        EndTimedEvent("Timed Page:" + page);
    }

    static void logEnterSubPage(string page, string subPage)
    {
        // The event name carries the page, for example Enter Shop, so subpage visits are grouped
        // per page with the subpage as the parameter.
        LogEventWithParams("Enter " + page, new Dictionary<string, string> { { "subPage", subPage } });
    }

    static void logExitSubPage(string page, string subPage)
    {
    }

    //===============================================
    // Race
    //===============================================
    static void LogStartTimedRace()
    {
        // All races share one fixed name, so only the matching end call separates one race's timer
        // from the next.
        LogTimedEvent("Timed Race");
    }

    static void EndTimedRace(int playerLevel, RaceMode mode, string stageId, bool finished)
    {
        // The race details and whether the race was finished are sent when the timed event ends.
        // Enum.GetName gives the member name, such as STORY, and null for a value the enum does
        // not define.
        EndTimedEventWithParams("Timed Race", new Dictionary<string, string> {
            { "Level", playerLevel.ToString() },
            { "Mode", Enum.GetName(typeof(RaceMode), mode) },
            { "Stage", stageId },
            { "finished", finished.ToString() }
        });
    }

    public static void LogEnterRace(int playerLevel, RaceMode mode, string stageId)
    {
        LogEventWithParams("Enter Race", new Dictionary<string, string> {
            { "Level", playerLevel.ToString() },
            { "Mode", Enum.GetName(typeof(RaceMode), mode) },
            { "Stage", stageId }
        });
        // The timer starts on entering a race, not in LogStartRace, so its length includes the
        // time between entry and the start.
        LogStartTimedRace();
    }

    public static void LogStartRace(int playerLevel, RaceMode mode, string stageId, string startTiming)
    {
        LogEventWithParams("Start Race", new Dictionary<string, string> {
            { "Level", playerLevel.ToString() },
            { "Mode", Enum.GetName(typeof(RaceMode), mode) },
            { "Stage", stageId },
            { "Time", startTiming }
        });
    }

    public static void LogFinishRace(int playerLevel, RaceMode mode, string stageId, bool isWin)
    {
        LogEventWithParams("Finish Race", new Dictionary<string, string> {
            { "Level", playerLevel.ToString() },
            { "Mode", Enum.GetName(typeof(RaceMode), mode) },
            { "Stage", stageId },
            { "Win", isWin.ToString() }
        });
        // finished is passed as true whatever isWin is; the Win parameter on Finish Race carries
        // the result. LogQuitRace closes the same timer with false.
        EndTimedRace(playerLevel, mode, stageId, true);
    }

    public static void LogQuitRace(int playerLevel, RaceMode mode, string stageId, int playerPos, int oppPos)
    {
        LogEventWithParams("Quit Race", new Dictionary<string, string> {
            { "Level", playerLevel.ToString() },
            { "Mode", Enum.GetName(typeof(RaceMode), mode) },
            { "Stage", stageId },
            { "Player Pos", playerPos.ToString() },
            { "Opponent Pos", oppPos.ToString() }
        });
        EndTimedRace(playerLevel, mode, stageId, false);
    }

    public static void LogPauseRace(int playerLevel, RaceMode mode, string stageId)
    {
        LogEventWithParams("Pause Race", new Dictionary<string, string> {
            { "Level", playerLevel.ToString() },
            { "Mode", Enum.GetName(typeof(RaceMode), mode) },
            { "Stage", stageId }
        });
    }

    public static void LogResumeRace(int playerLevel, RaceMode mode, string stageId)
    {
        LogEventWithParams("Resume Race", new Dictionary<string, string> {
            { "Level", playerLevel.ToString() },
            { "Mode", Enum.GetName(typeof(RaceMode), mode) },
            { "Stage", stageId }
        });
    }

    public static void LogRaceResult(RaceMode mode, string stageId, string error)
    {
        LogEventWithParams("Race Result", new Dictionary<string, string> {
            { "Mode", Enum.GetName(typeof(RaceMode), mode) },
            { "Stage", stageId },
            { "Error", error }
        });
    }

    public static void LogRewardDropped(string stageId, string rewardType, string rewardId)
    {
        LogEventWithParams("Reward Dropped", new Dictionary<string, string> {
            { "Stage", stageId },
            { "Reward Type", rewardType },
            { "Reward ID", rewardId }
        });
    }

    public static void LogWin(RaceMode mode, string stageId, int star, int score, int time)
    {
        // Milliseconds are cut down to whole seconds and capped in the label. For example, 95500
        // gives 95, 180999 gives 180 and 200000 gives 180+.
        int seconds = time / 1000;
        Dictionary<string, string> eventParams = new Dictionary<string, string> {
            { "Stage", stageId },
            { "Star Earned", star.ToString() },
            { "Score", score.ToString() },
            { "Time", seconds <= 180 ? seconds.ToString() : "180+" }
        };
        // The event name depends on the mode. Any mode other than STORY, ACTIVITY or PVC logs
        // nothing.
        if (mode == RaceMode.STORY)
        {
            LogEventWithParams("Win Story", eventParams);
        }
        else if (mode == RaceMode.ACTIVITY)
        {
            LogEventWithParams("Win Event", eventParams);
        }
        else if (mode == RaceMode.PVC)
        {
            LogEventWithParams("Win PVC", eventParams);
        }
    }

    public static void LogLose(RaceMode mode, string stageId, string failType, string failVal)
    {
        Dictionary<string, string> eventParams = new Dictionary<string, string> {
            { "Stage", stageId },
            { "Lose Type", failType },
            { "Lose Value", failVal }
        };
        // The mode split is the same as in LogWin, so other modes log nothing here either.
        if (mode == RaceMode.STORY)
        {
            LogEventWithParams("Lose Story", eventParams);
        }
        else if (mode == RaceMode.ACTIVITY)
        {
            LogEventWithParams("Lose Event", eventParams);
        }
        else if (mode == RaceMode.PVC)
        {
            LogEventWithParams("Lose PVC", eventParams);
        }
    }

    public static void LogPowerupTypeUsed(string type)
    {
        LogEventWithParams("Use Powerup Type", new Dictionary<string, string> { { "Type", type } });
    }

    public static void LogPowerupComboUsed(int combe)
    {
        // X2 writes the combo in uppercase hexadecimal with at least two digits. For example, 5
        // gives 05, 26 gives 1A and 300 gives 12C.
        LogEventWithParams("Use Powerup Combo", new Dictionary<string, string> { { "Combo", combe.ToString("X2") } });
    }

    //===============================================
    // Parts
    //===============================================
    public static void LogClickUpgrade(PartsType type, string id, int level)
    {
        LogEventWithParams("Click Upgrade", new Dictionary<string, string> {
            { "Type", Enum.GetName(typeof(PartsType), type) },
            { "Id", id },
            { "Level", level.ToString() }
        });
    }

    public static void LogSuccessUpgrade(PartsType type, string id, int level, int LevelAfter)
    {
        // Level and Level After are sent together, so the size of each successful upgrade can be
        // read from one event.
        LogEventWithParams("Success Upgrade", new Dictionary<string, string> {
            { "Type", Enum.GetName(typeof(PartsType), type) },
            { "Id", id },
            { "Level", level.ToString() },
            { "Level After", LevelAfter.ToString() }
        });
    }

    public static void LogFailUpgrade(PartsType type, string id, int level, string reason)
    {
        LogEventWithParams("Fail Upgrade", new Dictionary<string, string> {
            { "Type", Enum.GetName(typeof(PartsType), type) },
            { "Id", id },
            { "Level", level.ToString() },
            { "Reason", reason }
        });
    }

    public static void LogClickDecomposed(string page)
    {
        LogEventWithParams("Click Decomposed", new Dictionary<string, string> { { "Page", page } });
    }

    public static void LogSuccessDecomposed(string page)
    {
        LogEventWithParams("Success Decomposed", new Dictionary<string, string> { { "Page", page } });
    }

    public static void LogClickSellParts(string page)
    {
        LogEventWithParams("Click Sell Parts", new Dictionary<string, string> { { "Page", page } });
    }

    public static void LogSuccessSellParts(string page)
    {
        LogEventWithParams("Success Sell Parts", new Dictionary<string, string> { { "Page", page } });
    }

    public static void LogClickMod(PartsType type, string id, ModSlotType modtype, string subType, float val)
    {
        // val.ToString() uses the current culture, so the decimal separator in Value can differ
        // between devices.
        LogEventWithParams("Click Mod", new Dictionary<string, string> {
            { "Type", Enum.GetName(typeof(PartsType), type) },
            { "Id", id },
            { "Mod Type", Enum.GetName(typeof(ModSlotType), modtype) },
            { "Sub Type", subType },
            { "Value", val.ToString() }
        });
    }

    public static void LogSuccessMod(PartsType type, string id, ModSlotType modtype, string subType, float val, int count)
    {
        // The parameters match Click Mod with Count added, so a click and its success can be
        // compared field by field.
        LogEventWithParams("Success Mod", new Dictionary<string, string> {
            { "Type", Enum.GetName(typeof(PartsType), type) },
            { "Id", id },
            { "Mod Type", Enum.GetName(typeof(ModSlotType), modtype) },
            { "Sub Type", subType },
            { "Value", val.ToString() },
            { "Count", count.ToString() }
        });
    }

    public static void LogFailMod(PartsType type, string id, string reason)
    {
        LogEventWithParams("Fail Mod", new Dictionary<string, string> {
            { "Type", Enum.GetName(typeof(PartsType), type) },
            { "Id", id },
            { "Reason", reason }
        });
    }

    //===============================================
    // Inventory
    //===============================================
    public static void LogClickInventoryButton(string page)
    {
        LogEventWithParams("Invent. Btn", new Dictionary<string, string> { { "Page", page } });
    }

    public static void LogSuccessSellMaterials(string id, int qty)
    {
        LogEventWithParams("Success Sell Materials", new Dictionary<string, string> {
            { "Id", id },
            { "Qty", qty.ToString() }
        });
    }

    public static void LogClickSellMaterials(string id, int qty)
    {
        LogEventWithParams("Click Sell Materials", new Dictionary<string, string> {
            { "Id", id },
            { "Qty", qty.ToString() }
        });
    }

    public static void LogClickEditCarBtn(string page, bool mainCar)
    {
        LogEventWithParams("Edit Car Btn", new Dictionary<string, string> {
            { "Page", page },
            { "Main Car", mainCar.ToString() }
        });
    }

    public static void LogClickCreateCar(int numOfCar, int max)
    {
        LogEventWithParams("Create Car", new Dictionary<string, string> {
            { "Num Of Car", numOfCar.ToString() },
            { "Max", max.ToString() }
        });
    }

    //===============================================
    // Shop
    //===============================================
    public static void LogClickCurrencyCategory(int gems, int coins)
    {
        LogEventWithParams("Click Currency Category", new Dictionary<string, string> {
            { "Gems", gems.ToString() },
            { "Coins", coins.ToString() }
        });
    }

    public static void LogClickIAPPackage(string packageId, int gems)
    {
        LogEventWithParams("Click IAP Package", new Dictionary<string, string> {
            { "Package Id", packageId },
            { "Gems", gems.ToString() }
        });
    }

    public static void LogIAPSuccess(string packageId, int gems)
    {
        // The fields are the same as in LogClickIAPPackage, so clicks and completed purchases can
        // be matched per Package Id.
        LogEventWithParams("IAP Success", new Dictionary<string, string> {
            { "Package Id", packageId },
            { "Gems", gems.ToString() }
        });
    }

    public static void LogClickCoinsPackage(string packageId, int gems, int coins)
    {
        LogEventWithParams("Click Coins Package", new Dictionary<string, string> {
            { "Package Id", packageId },
            { "Gems", gems.ToString() },
            { "Coins", coins.ToString() }
        });
    }

    public static void LogCoinsSuccess(string packageId, int gems, int coins)
    {
        LogEventWithParams("Coins Success", new Dictionary<string, string> {
            { "Package Id", packageId },
            { "Gems", gems.ToString() },
            { "Coins", coins.ToString() }
        });
    }

    public static void LogClickInventoryCategory()
    {
        // This is the only caller of the parameterless LogEvent wrapper.
        LogEvent("Click Inventory Category");
    }

    public static void LogClickInventoryExpan(string type)
    {
        LogEventWithParams("Invent. Expan. Click", new Dictionary<string, string> { { "Type", type } });
    }

    public static void LogInventoryExpanSuccess(string type)
    {
        LogEventWithParams("Invent. Expan. Success", new Dictionary<string, string> { { "Type", type } });
    }

    public static void LogClickStaminaCategory(int lastStamina, int lastEventKay)
    {
        LogEventWithParams("Click Stamina Category", new Dictionary<string, string> {
            { "Stamina", lastStamina.ToString() },
            { "EventKay", lastEventKay.ToString() }
        });
    }

    public static void LogClickStaminaRestore(string type, int current, int lastMax)
    {
        // current and max use lowercase keys, unlike the capitalized keys elsewhere. Queries must
        // use them exactly as written.
        LogEventWithParams("Click Stamina Restore", new Dictionary<string, string> {
            { "Type", type },
            { "current", current.ToString() },
            { "max", lastMax.ToString() }
        });
    }

    public static void LogStaminaRestoreSuccess(string type, int current, int lastMax)
    {
        LogEventWithParams("Stamina Restore Success", new Dictionary<string, string> {
            { "Type", type },
            { "current", current.ToString() },
            { "max", lastMax.ToString() }
        });
    }

    public static void LogClickDraw(string id, int gems)
    {
        LogEventWithParams("Click Draw", new Dictionary<string, string> {
            { "Id", id },
            { "Gems", gems.ToString() }
        });
    }

    public static void LogSuccessDraw(string id, int gems)
    {
        LogEventWithParams("Success Draw", new Dictionary<string, string> {
            { "Id", id },
            { "Gems", gems.ToString() }
        });
    }

    //===============================================
    // Version
    //===============================================
    public static void LogGameVersionCode()
    {
        // This is called from Start just after the session opens, so the version is sent once when
        // the object starts and not again on resume.
        LogEventWithParams("Game Version", new Dictionary<string, string> { { "Version", GlobalSettings.bundleVersion } });
    }
}
