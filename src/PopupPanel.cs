using UnityEngine;
using UnityEngine.UI;
using MiniJSON;
using System.Collections.Generic;

using Twitchy;
using Twitchy.Localization;
using System;
using Twitchy.ObjHandler;


/// <summary>
/// Popup panel.
/// </summary>
public abstract class PopupPanel : UIPanelView
{
	public enum ResponseEnum
	{
		Default,
		Yes,
		No,
		Ok
	}
	
	public enum PopupTypeEnum
	{
		Confirm,
		Message,
		Items,
		TextInput,
		Login
	}
	
	
	protected string title = string.Empty;
	protected string msg = string.Empty;
	
	[HideInInspector]
	[SerializeField]
	protected ResponseEnum[] internalBtnResponsePairs;
	/// <summary>
	/// Gets or sets the internal button response pairs.
	/// </summary>
	/// <value>The internal button response pairs.</value>
	public ResponseEnum[] InternalBtnResponsePairs {
		get {
			return internalBtnResponsePairs;
		}
		
		set {
			internalBtnResponsePairs = value;
		}
	}

	/// <summary>
	/// When responded.
	/// </summary>
	public System.Action<ResponseEnum> onResponded;
	
	#region ObjHandler.Setter
	
	private Dictionary<string, object> originalData;
	
	protected virtual void refreshDisplay() {}
	
	/// <summary>
	/// Sets the popup data.
	/// </summary>
	/// <param name="_dataStr">_data string.</param>
	public void setPopupData(string _dataStr) {
		// The string must deserialize to a JSON object; any other top-level value fails the cast.
		setPopupData((Dictionary<string, object>)Json.Deserialize(_dataStr));
	}
	
	/// <summary>
	/// Sets the popup data.
	/// </summary>
	/// <param name="_originalData">_original data.</param>
	public void setPopupData(Dictionary<string, object> _originalData) {
		// Kept before reading so the raw dictionary stays available after ObjHandler copies fields
		// onto this object.
		originalData = _originalData;
		
		ObjHandler.ReadObjDictionary(this, _originalData, true);
		
		// Runs last, after ObjHandler has filled the fields that subclasses display.
		refreshDisplay();
	}
	
	#endregion

	/// <summary>
	/// Sets the button value.
	/// </summary>
	protected override void Set() {
		base.Set();
		
		// Set the button value.
		for (int i = 0; i < internalButtonAry.Length; i++) {
			// Copied per iteration so each delegate keeps its own index rather than the final loop
			// value.
			int tempI = i;
			
			internalButtonAry[i].onClick = delegate(GameObject button) {
				// Clicks during the enter or leave animation are dropped so a half-shown popup
				// cannot answer or be deleted twice.
				if (isPlayingEnterPanelAnimation || isPlayingLeavePanelAnimation)
				{
					TwitchyDebug.Log("OnClickInternalButton: isPlayingEnterPanelAnimation || isPlayingLeavePanelAnimation");
					return;
				}
				AudioManager.PlaySFX(AudioManager.SFXEnum.GeneralBtnClick);
				
				// A button whose index has no entry in the response array reports Default; one
				// that maps to Default reports nothing.
				if (tempI < internalBtnResponsePairs.Length) {
					if (internalBtnResponsePairs[tempI] != ResponseEnum.Default) {
						if (onResponded != null) onResponded(internalBtnResponsePairs[tempI]);
					}
				} else {
					if (onResponded != null) onResponded(ResponseEnum.Default);
				}
				
				// The popup is always deleted after a click, whether or not a response was sent.
				PopupController.DeletePopup(this);
			};
		}
	}
	
	/// <summary>
	/// Plaies the view enter animation.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public override void PlayViewEnterAnimation(System.Action callback)
	{
		base.PlayViewEnterAnimation(callback);
	}
	
	/// <summary>
	/// Plaies the view leave animation.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public override void PlayViewLeaveAnimation(System.Action callback)
	{
		base.PlayViewLeaveAnimation(callback);
	}
}
