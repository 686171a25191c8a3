using UnityEngine;
using UnityEngine.UI;
using Twitchy.Localization;

/// <summary>
/// Text input popup.
/// </summary>
public class TextInputPopup : ConfirmPopup
{
	[SerializeField]
	private InputField textInputField;
	
	public string InputText 
	{
		get 
		{
			return textInputField.text;
		}
		set 
		{
			textInputField.text = value;
		}
	}

	/// <summary>
	/// Raises the refresh display event.
	/// Running when ObjHandler finish the reading process.
	/// </summary>
	protected override void refreshDisplay()
	{
		// Runs after ObjHandler has read the data, so the yes and no labels receive the loaded
		// values before the base display refresh.
		textDict[valueAry[2]] = yes;
		textDict[valueAry[3]] = no;
		
		base.refreshDisplay();
	}
}
