/*
 * Loads five JSON text assets from Resources in Awake, parses them with MiniJSON into dictionaries
 * held on the singleton, and serves them through static getters. Act and event data each get an
 * extra entry holding an array of their keys, placed by each entry's ORDER field. The static
 * getters read the singleton instance, so they can only be used after Awake has run.
 */
using UnityEngine;
using System.Collections.Generic;

using MiniJSON;
using Twitchy;
using System;

public class JsonManager : TwitchySingleton<JsonManager>
{
	protected Dictionary<string,Dictionary<string, object>> popups;
	protected Dictionary<string, object> acts;
	protected Dictionary<string, object> events;
    protected Dictionary<string, object> dialogs;
    protected Dictionary<string, object> raceDialogPairings;

	[SerializeField] protected string popupDataTxtFile = "PopupData";
	[SerializeField] protected string actDataTxtFile = "ActData";
	[SerializeField] protected string eventDataTxtFile = "EventData";
    [SerializeField] protected string dialogDataTxtFile = "DialogData";
    [SerializeField] protected string raceDialogPairingDataTxtFile = "RaceDialogPairingData";

    protected void extractOrder(Dictionary<string, object> _itemsDict, 
        out string[] _order, out int _noOrderNum)
    {
        // The array is sized to every entry, including those without ORDER, so unfilled slots stay
        // null. For example, A with ORDER 2, B with ORDER 1 and C with none give ["B","A",null]
        // and a _noOrderNum of 1.
        _order = new string[_itemsDict.Count];
        _noOrderNum = 0;
        foreach(KeyValuePair<string,object> item in _itemsDict)
        {
            // Each value must be a JSON object or this cast throws.
            Dictionary<string, object> itemDict = (Dictionary<string, object>)_itemsDict
                [item.Key];
            if (itemDict.ContainsKey("ORDER"))
            {
                // ORDER is one-based and must lie between 1 and the entry count, or the array
                // index throws. With duplicate ORDER values, the entry iterated later overwrites
                // the earlier one.
                _order[System.Convert.ToInt32(itemDict["ORDER"]) - 1] = item.Key.ToString();
            }
            else
            {
                _noOrderNum++;
            }
        }
    }

	protected void loadPopupData()
	{

		TextAsset textAsset = Resources.Load(popupDataTxtFile, typeof(TextAsset)) as TextAsset;

        popups = new Dictionary<string, Dictionary<string, object>>();
        // The top-level JSON must be an object, and a missing asset makes textAsset null so the
        // read of text throws.
        Dictionary<string, object> rawData = (Dictionary<string, object>)Json.Deserialize(
            textAsset.text
            );

        //loop through and grab stuff
        foreach (KeyValuePair<string, object> item in rawData)
        {
            Dictionary<string, object> subDict = (Dictionary<string, object>)item.Value;
            // Keys are stored as written, but GetPopupData looks them up by the upper-cased enum
            // name, so popup keys must be upper case to be found.
            popups.Add(item.Key, subDict);
        }
    }

	protected void loadActData()
	{
		TextAsset textAsset = Resources.Load(actDataTxtFile, typeof(TextAsset)) as TextAsset;

		Dictionary<string, object> rawData = 
			(Dictionary<string, object>)Json.Deserialize(textAsset.text);
		
		foreach (KeyValuePair<string, object> item in rawData)
		{
			// The cast throws InvalidCastException if any top-level value is not an object, before
			// the order is extracted.
			Dictionary<string, object> subDict = (Dictionary<string, object>)item.Value;
        }
        //add an entry holding the acts order
        string[] order;
        int noOrderNum;
        extractOrder(rawData, out order, out noOrderNum);
        // The order entry is added after extractOrder, because its string array value would fail
        // the dictionary cast inside it. Add throws if the JSON already contains an ACTS_ORDER
        // key.
        rawData.Add("ACTS_ORDER", order);

		acts = rawData;
	}

	protected void loadEventData()
	{
		TextAsset textAsset = Resources.Load(eventDataTxtFile, typeof(TextAsset)) as TextAsset;
		
		Dictionary<string, object> rawData = 
			(Dictionary<string, object>)Json.Deserialize(textAsset.text);
		
		foreach (KeyValuePair<string, object> item in rawData)
		{
			Dictionary<string, object> subDict = (Dictionary<string, object>)item.Value;
		}
		//add an entry holding the events order
		string[] order;
		int noOrderNum;
        extractOrder(rawData, out order, out noOrderNum);
        // The same placement applies to events: a pre-existing EVENTS_ORDER key makes Add throw.
        rawData.Add("EVENTS_ORDER", order);

        events = rawData;
	}

    protected void loadDialogData()
    {
        TextAsset textAsset = Resources.Load(dialogDataTxtFile, typeof(TextAsset)) 
            as TextAsset;

        // Dialogs are kept as parsed, and their values are cast to lists only when looked up.
        dialogs = (Dictionary<string, object>)Json.Deserialize(textAsset.text);
    }

    protected void loadRaceDialogPairingData()
    {
        TextAsset textAsset = Resources.Load(raceDialogPairingDataTxtFile, typeof(TextAsset)) 
            as TextAsset;

        raceDialogPairings = (Dictionary<string, object>)Json.Deserialize(textAsset.text);
    }

	protected void Awake()
	{
		// Registering first lets the loads below run with the singleton already in place.
		EstablishTwitchySingleton(this);
		loadPopupData();
		loadActData();
		loadEventData();
        loadDialogData();
        loadRaceDialogPairingData();


	}

	public static Dictionary<string,object> GetPopupData(PopupController.PopupIDEnum _popup)
	{
        if (TwitchySingleton<JsonManager>.instance.popups.ContainsKey(
			_popup.GetName().ToUpper()))
		{
			// Returns the stored dictionary itself, so a caller's changes are seen by later
			// callers.
			return TwitchySingleton<JsonManager>.instance.popups[_popup.GetName().ToUpper()];
		}
		return null;
	}

	public static Dictionary<string, object> GetActData()
	{
		// Returns the shared dictionary, including the ACTS_ORDER array entry among the act
		// entries.
		return TwitchySingleton<JsonManager>.instance.acts;
	}

	public static Dictionary<string, object> GetEventData()
	{
		return TwitchySingleton<JsonManager>.instance.events;
	}

    //temp command to get level list
    public static List<object> GetListData(string jsonName)
    {
        // Loads and parses on every call without caching, and the JSON's top level must be an
        // array.
        TextAsset textAsset = Resources.Load(jsonName, typeof(TextAsset)) as TextAsset;

        List<object> rawData = (List<object>)Json.Deserialize(textAsset.text);

        return rawData;
    }

    public static List<object> GetRaceDialogData(string _raceID)
    {
        if (TwitchySingleton<JsonManager>.instance.raceDialogPairings.ContainsKey(_raceID))
        {
            // The value for a race key must be a JSON array, or this cast throws.
            List<object> paringsResult = (List<object>)TwitchySingleton<JsonManager>
                .instance.raceDialogPairings[_raceID];
            
            return paringsResult;
        }

        return null;
    }

    public static List<object> GetDialogData(string _dialogID)
    {
        if (TwitchySingleton<JsonManager>.instance.dialogs.ContainsKey(_dialogID))
        {
            // The value for a dialog key must be a JSON array, or this cast throws.
            List<object> dialogResult = (List<object>)TwitchySingleton<JsonManager>.instance.dialogs[_dialogID];
             
            return dialogResult;
        }
        return null;
    }
}
