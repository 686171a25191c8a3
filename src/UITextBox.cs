using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A box with a title and a text.
/// </summary>
public class UITextBox : MonoBehaviour
{
	public Text txt_title;
	public Text txt_content;

	public void ShowText(string _title, string _content)
	{
		txt_title.text = _title;

		if(txt_content != null)
		{
			txt_content.text = _content;
		}
	}
}
