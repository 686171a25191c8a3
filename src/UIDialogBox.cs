using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// A dialog asking for a line of text: ShowInputMsg shows it with a title and the text to start from, and the
/// confirm button hands over to the given callback, which reads InputText.
/// </summary>
public class UIDialogBox : MonoBehaviour
{
	public Text txt_title;

	[SerializeField]
	protected InputField inputField;

	[SerializeField]
	protected Button btn_confirm;

	protected Action onConfirm;

	public string InputText
	{
		get { return inputField.text; }
		set { inputField.text = value; }
	}

	void Awake()
	{
		btn_confirm.onClick.AddListener(() =>
		{
			if(onConfirm != null)
			{
				onConfirm();
			}
		});
	}

	/// <summary>
	/// _characterLimit caps the length of the text; 0 leaves it free.
	/// </summary>
	public void ShowInputMsg(string _title, string _current, int _characterLimit, Action _onConfirm)
	{
		gameObject.SetActive(true);

		txt_title.text = _title;
		inputField.characterLimit = _characterLimit;
		inputField.interactable = true;
		InputText = _current;
		onConfirm = _onConfirm;
	}

	/// <summary>
	/// Only shows the text: it can no longer be edited, and confirming still answers.
	/// </summary>
	public void LockInput()
	{
		inputField.interactable = false;
	}
}
