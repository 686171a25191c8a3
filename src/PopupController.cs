/*
 * Queues popup panels and shows them one at a time over a shared dim background. The static Add
 * helpers build a data dictionary with keys such as TYPE, TITLE, MSG, YES and NO and pass it to
 * addPopup. addPopup creates the prefab registered for that TYPE, hides it and queues it. The
 * first popup of a session creates the dim panel and shows the head of the queue. Each deletion
 * plays the leave animation, destroys the panel and shows the next one; when the queue is empty,
 * the dim panel fades out and is destroyed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Twitchy;
using Twitchy.Iterators;
using Twitchy.Localization;

/// <summary>
/// Popup controller.
/// </summary>
public class PopupController : TwitchySingleton<PopupController>
{
	/// <summary>
	/// Marked Serializable so the serialized popupTypeDict field can hold the map from popup type
	/// to panel prefab.
	/// </summary>
	[Serializable]
	public class PopupTypeDictionary : TwitchyPseudoSerializableDictionary<PopupPanel.PopupTypeEnum, PopupPanel> {}
	
	/// <summary>
	/// The static AddPopup(PopupIDEnum) overload uses these IDs to look up stored data; NONE is
	/// passed when the caller supplies the data itself.
	/// </summary>
	public enum PopupIDEnum {
		NONE,
		Ask,
		Tip,
		QUIT_GAME,
		DEV_SKIP_UPDATE,
	}
	
	[UnityEngine.SerializeField]
	protected UIPanelView pfb_popupDimBackgroundPanel;
	/// <summary>
	/// Keyed by the upper-cased ID name; each value is a data dictionary in the same shape the Add
	/// helpers build.
	/// </summary>
	protected Dictionary<string,Dictionary<string,object>> popupsDatas;
	[HideInInspector]
	[UnityEngine.SerializeField]
	protected PopupController.PopupTypeDictionary popupTypeDict			=	new PopupController.PopupTypeDictionary();
	/// <summary>
	/// Holds only the popups still waiting. The visible popup is dequeued before it is shown, so a
	/// count of 1 right after Enqueue means no other popup is waiting.
	/// </summary>
	protected Queue<PopupPanel> popupQueue 								= 	new Queue<PopupPanel>();
	protected PopupPanel topPopup;
	/// <summary>
	/// Set from startPopupSession until the fade-out callback clears it, so a non-null value means
	/// a session is still running.
	/// </summary>
	protected UIPanelView popupDimBackgroundPanel;
	
	public PopupController.PopupTypeDictionary PopupTypeDict												{ get{ return popupTypeDict;												} }
	
	public static PopupPanel GetCurrentTopPupup() {
		if (instance.topPopup != null) {
			return instance.topPopup;
		} else { return null; }
	}
	
	/// <summary>
	/// For example, the first popup arrives with no session running: the count is 1 and the dim
	/// panel is null, so a session starts. If a popup is already showing, the new one waits until
	/// deletePopup calls displayNextPopup.
	/// </summary>
	protected void addPopopToDisplayQueue(PopupPanel _popup) {
		popupQueue.Enqueue(_popup);
		if (popupQueue.Count == 1) {
			if(popupDimBackgroundPanel != null) {
				return;
			}
			startPopupSession();
		}
	}
	
	protected void displayPopup(PopupPanel _popup) {
		// The dim panel is moved to the top first and the popup after it, so the popup draws above
		// the dim panel.
		popupDimBackgroundPanel.transform.SetAsLastSibling();
		_popup.transform.SetAsLastSibling();
		_popup.gameObject.SetActive(true);
		_popup.PlayViewEnterAnimation();
		topPopup = _popup;
	}
	
	protected void deletePopup(PopupPanel _popup) {
		if(_popup == null) 
			return;
		// The next popup appears only after this one's leave animation has finished.
		_popup.PlayViewLeaveAnimation(() => {
			MonoBehaviour.Destroy(_popup.gameObject);
			displayNextPopup();
		});
	}
	
	protected void displayNextPopup() {
		if(popupQueue.Count == 0) {
			endPopupSession();
			return;
		}
		
		PopupPanel popup = popupQueue.Dequeue();
		displayPopup(popup);
	}
	
	protected void startPopupSession() {
		// The dim panel is placed under the same FrontViewRoot as the popups, so the sibling
		// ordering in displayPopup applies to both.
		popupDimBackgroundPanel = Instantiate(pfb_popupDimBackgroundPanel) as UIPanelView;
		popupDimBackgroundPanel.CacheTransform.SetParent(MainUIController.Instance.FrontViewRoot);
				popupDimBackgroundPanel.CacheTransform.localScale = Vector3.one;
		popupDimBackgroundPanel.CacheTransform.sizeDelta = Vector3.zero;
		popupDimBackgroundPanel.CacheTransform.localPosition = Vector3.zero;
		popupDimBackgroundPanel.PlayViewEnterAnimation();
		
		// Shows the queued popup that triggered the session.
		displayNextPopup();
	}
	
	protected void endPopupSession() {
		
		// The field is cleared once the leave animation ends, and the callback destroys the
		// captured panel.
		var temp_popupDimBackgroundPanel = popupDimBackgroundPanel;
		popupDimBackgroundPanel.PlayViewLeaveAnimation(() => {
			MonoBehaviour.Destroy(temp_popupDimBackgroundPanel.gameObject);
			popupDimBackgroundPanel = null;
			if(popupQueue.Count >= 1) {
				startPopupSession();
			}
		});
		// Keeping the dim panel set until the fade finishes makes addPopopToDisplayQueue return
		// early and leave the restart to the callback.
		topPopup = null;
	}
	
	/// <summary>
	/// With null data, the data is fetched by ID. A missing key makes the Dictionary indexer throw;
	/// only a stored null value leads to a null return.
	/// </summary>
	protected PopupPanel addPopup(PopupController.PopupIDEnum _popupID, Dictionary<string,object> _popupData) {
		if(_popupData == null) {
			// If GetName returns "Ask", the lookup key is "ASK".
			_popupData = this.popupsDatas[_popupID.GetName().ToUpper()];
			if(_popupData == null) 
				return null;
		}
		// Every data dictionary must carry a string TYPE; the Add helpers use "Message",
		// "Confirm", "TextInput" and "Login".
		var popupType = Util.ParseTo<PopupPanel.PopupTypeEnum>((string)_popupData["TYPE"]);
		if(!PopupTypeDict.ContainsKey(popupType)) {
			return null;
		}
		
		PopupPanel popup 	= Instantiate(PopupTypeDict[popupType]) as PopupPanel;
		popup.CacheTransform.SetParent(MainUIController.Instance.FrontViewRoot);
		popup.CacheTransform.localScale = Vector3.one;
		popup.CacheTransform.sizeDelta = Vector3.zero;
		popup.CacheTransform.localPosition 	=	Vector3.zero;
		popup.setPopupData(_popupData);
		// The popup stays hidden while queued; displayPopup activates it when its turn comes.
		popup.gameObject.SetActive(false);
		addPopopToDisplayQueue (popup);
		return popup;
	}
	
	protected void handleOnStaticAndCoverPagesMovedForward() {
		if(popupDimBackgroundPanel == null || topPopup == null) 
			return;
		
		popupDimBackgroundPanel.transform.SetAsLastSibling();
		// topPopup is null only while the dim panel fades out after a session, which the check
		// above skips; startPopupSession shows a popup straight away.
		topPopup.transform.SetAsLastSibling();
	}
	
	void Awake() {
		this.EstablishTwitchySingleton(this);
		this.Set();
	}


	
	/// <summary>
	/// Subscribes the handler so popups stay above pages that move forward. Awake calls this after
	/// EstablishTwitchySingleton, so the static methods can use instance.
	/// </summary>
	protected override void Set() {
		MainUIController.ChangePanelSubmission.OnStaticAndCoverPagesMovedForward += handleOnStaticAndCoverPagesMovedForward;
		base.Set();
	}
	
	/// <summary>
	/// Invokes the callback at once, without loading anything.
	/// </summary>
	public static void loadPopupsDatas(Action _callback) {
		_callback ();
	}
	
	public static PopupPanel AddPopup(PopupController.PopupIDEnum popupID) {
		return instance.addPopup(popupID, null);
	}
	
	public static PopupPanel AddPopup(Dictionary<string, object> popupData) {
		return instance.addPopup(PopupController.PopupIDEnum.NONE, popupData);
	}
	
	public static PopupPanel AddMessagePopup(string title, string msg) {
		Dictionary<string, object> popupData = new Dictionary<string, object>();
		popupData.Add("TYPE", "Message");
		popupData.Add("TITLE", title);
		popupData.Add("MSG", msg);	
		return AddPopup(popupData);
	}
    public static PopupPanel AddConfirmPopup(string title, string msg, string positiveBtnName, string negativeBtnName)
    {
        Dictionary<string, object> popupData = new Dictionary<string, object>();
        popupData.Add("TYPE", "Confirm");
        popupData.Add("TITLE", title);
        popupData.Add("MSG", msg);
        popupData.Add("YES", positiveBtnName);
        popupData.Add("NO", negativeBtnName);
        return AddPopup(popupData);
    }

    public static PopupPanel AddTextInputPopup(string title, string msg, string positiveBtnName, string negativeBtnName)
    {
        Dictionary<string, object> popupData = new Dictionary<string, object>();
        popupData.Add("TYPE", "TextInput");
        popupData.Add("TITLE", title);
        popupData.Add("MSG", msg);
        popupData.Add("YES", positiveBtnName);
        popupData.Add("NO", negativeBtnName);
        return AddPopup(popupData);
    }

    public static PopupPanel AddLoginPopup(string title, string msg, string positiveBtnName, string negativeBtnName)
    {
        Dictionary<string, object> popupData = new Dictionary<string, object>();
        popupData.Add("TYPE", "Login");
        popupData.Add("TITLE", title);
        popupData.Add("MSG", msg);
        popupData.Add("YES", positiveBtnName);
        popupData.Add("NO", negativeBtnName);
        return AddPopup(popupData);
    }

    public static PopupPanel AddMissingPartsInMainCarPopup(List<string> missingPartList)
    {
        // For the list [A, B, C], this builds "A", the localized comma, "B", the localized comma,
        // then "C", with no separator after the last item. An empty list gives an empty string.
        string cacheStr = string.Empty;
        for (int i = 0; i < missingPartList.Count; i++)
        {
            cacheStr += TwitchyDynamicLocalizer.Get(missingPartList[i]);
            if (i < missingPartList.Count - 1)
                cacheStr += TwitchyDynamicLocalizer.Get("LANGUAGE_COMMA");
        }

        // Add Confirm Popup
        return PopupController.AddConfirmPopup(string.Empty, string.Format(
            TwitchyDynamicLocalizer.Get("MAINCAR_MISSING_PARTS"), cacheStr
            ), TwitchyDynamicLocalizer.Get("REVERT_CAR"), TwitchyDynamicLocalizer.Get("BACK_MODIFY"));
    }

    public static PopupPanel AddUnablePartsInCarPopup(EditablePartTypeEnum target, List<EditablePartTypeEnum> unablePartList)
    {
        string cacheStr = string.Empty;
        for (int i = 0; i < unablePartList.Count; i++)
        {
            // Each part type is localized by the key that GetName returns for it.
            cacheStr += TwitchyDynamicLocalizer.Get(unablePartList[i].GetName());
            if (i < unablePartList.Count - 1)
                cacheStr += TwitchyDynamicLocalizer.Get("LANGUAGE_COMMA");
        }

        // Add Confirm Popup
        return PopupController.AddConfirmPopup(string.Empty, string.Format(
            TwitchyDynamicLocalizer.Get("UNEQUIP_UNABLE_PARTS"), TwitchyDynamicLocalizer.Get(target.GetName()), cacheStr
            ), TwitchyDynamicLocalizer.Get("YES"), TwitchyDynamicLocalizer.Get("NO"));
    }

    public static PopupPanel AddUnequipLinkedPartsPopup(EditablePartTypeEnum target, List<EditablePartTypeEnum> linkedTypes)
    {
        string cacheStr = string.Empty;
        for (int i = 0; i < linkedTypes.Count; i++)
        {
            cacheStr += TwitchyDynamicLocalizer.Get(linkedTypes[i].GetName());
            if (i < linkedTypes.Count - 1)
                cacheStr += TwitchyDynamicLocalizer.Get("LANGUAGE_COMMA");
        }

        // Add Confirm Popup
        return PopupController.AddConfirmPopup(string.Empty, string.Format(
            TwitchyDynamicLocalizer.Get("UNEQUIP_LINKED_PARTS"), TwitchyDynamicLocalizer.Get(target.GetName()), cacheStr
            ), TwitchyDynamicLocalizer.Get("YES"), TwitchyDynamicLocalizer.Get("NO"));
    }
	public static PopupPanel AddInventoryFullPopup(List<PartsType> fullType)
	{
		string str = "";
		// Each part type is prefixed with a newline, so each one appears on its own line after the
		// INVENTORY_FULL text.
		foreach( var i in fullType){
			str+= "\n" + TwitchyDynamicLocalizer.Get(i.GetName());
		}	
		// Add Confirm Popup
		return PopupController.AddConfirmPopup(string.Empty , 
				TwitchyDynamicLocalizer.Get("INVENTORY_FULL") + str
                ,TwitchyDynamicLocalizer.Get("YES"),
                TwitchyDynamicLocalizer.Get("NO"));
	}
	public static PopupPanel AddErrorPopup(string error) {
        return  AddMessagePopup(string.Empty,error);
	}
	
	public static PopupPanel AddErrorConfirmPopup(Dictionary<string,object> _data) {
        // _data must hold a string under "error"; that string is used as a localization key for
        // the message.
        return AddConfirmPopup(TwitchyDynamicLocalizer.Get("error"), TwitchyDynamicLocalizer.Get((string)_data["error"]),
            TwitchyDynamicLocalizer.Get("retry"),
            TwitchyDynamicLocalizer.Get("cancel"));
	}
	
	public static void DeletePopup(PopupPanel _popup) {
		instance.deletePopup(_popup);
	}
	
	/// <summary>
	/// With no popup showing, topPopup is null and deletePopup returns without doing anything.
	/// </summary>
	public static void DeleteTopPopup() {
		instance.deletePopup(instance.topPopup);
	}
	
	/// <summary>
	/// This is false between sessions and while the dim panel is fading out, because
	/// endPopupSession clears topPopup straight away.
	/// </summary>
	public static bool IsShowingPopup {
		get{ return instance.topPopup != null; }
	}
}
