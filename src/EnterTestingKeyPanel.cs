/*
 * Shows a dialog that asks for a key, either editable or read-only, and passes the confirmed text
 * to onNameSelected after upper-casing it and stripping newlines. An empty entry shows a localized
 * popup instead, and nothing is passed on.
 */
using UnityEngine;
using Twitchy.Localization;

public class EnterTestingKeyPanel : UIPanelView
{
	[SerializeField]
	protected UIDialogBox dialogBox;
	
	public System.Action<string> onNameSelected;

	protected bool CheckPlayerName (string pName)
	{
		return true;
	}

	public void Notice(string msg)
	{
	}

	/// <summary>
	/// When lockInput is true, the dialog uses the BETA_KEY title and the field is locked once
	/// shown, so the current value is displayed but cannot be edited.
	/// </summary>
	public void ShowInputKey(string current, bool lockInput = false)
	{
		string visCode = "BETA_KEY_INPUT";
		if(lockInput)
		{
			visCode = "BETA_KEY";
		}

		dialogBox.ShowInputMsg(TwitchyDynamicLocalizer.Get(visCode),current, 0, ()=>
		                  	{
			if(string.IsNullOrEmpty(dialogBox.InputText))
			{
				PopupController.AddMessagePopup(string.Empty, TwitchyDynamicLocalizer.Get("BETA_KEY_INPUT"));
			}
			else if(CheckPlayerName(dialogBox.InputText) == true)
			{
				// Both the field and the passed value are upper-cased. The passed value also has
				// every "\n" removed, so a multi-line entry arrives as one line.
				dialogBox.InputText = dialogBox.InputText.ToUpper();
				string t = dialogBox.InputText.Replace("\n",string.Empty);
				if(onNameSelected != null)
				{
					onNameSelected(t.ToUpper());
				}
			}
			else
			{
				PopupController.AddMessagePopup(string.Empty, TwitchyDynamicLocalizer.Get("INVALID_CHAR"));
			}
		}
		);

		if(lockInput)
		{
			dialogBox.LockInput();
		}

		// Stops every running LeanTween tween once the dialog is up.
		LeanTween.cancelAll(true);
	}

	protected override void SetInternalBtns()
	{
		base.SetInternalBtns();
	}
}
