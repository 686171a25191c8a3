using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// A cell of a table (rank, shop and option lists): a click on its button reports the cell's index to every
/// listener added.
/// </summary>
public class UITableCell : MonoBehaviour
{
	public int index;

	[SerializeField]
	Button button;

	[SerializeField]
	Text buttonTxt;
	public Text ButtonTxt { get { return buttonTxt; } }

	Action<int> onClickButton;

	void Awake()
	{
		if(button != null)
		{
			button.onClick.AddListener(OnClickButton);
		}
	}

	public void AddClickButtonListener(Action<int> _listener)
	{
		onClickButton += _listener;
	}

	public void RemoveAllClickButtonListener()
	{
		onClickButton = null;
	}

	void OnClickButton()
	{
		if(onClickButton != null)
		{
			onClickButton(index);
		}
	}
}
