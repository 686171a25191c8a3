/*
 * Forwards clicks on targetButton to onClickButton along with the stored Index.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// 인덱스 버튼
/// </summary>
public class IndexButton : MonoBehaviour
{
	public Action<int> onClickButton;

	[SerializeField]
	Image buttonBG;
	public Image ButtonBG => buttonBG;

	[SerializeField]
	Text buttonName;
	public Text ButtonName => buttonName;

	[SerializeField]
	Button targetButton;
	public Button TargetButton => targetButton;

	int index;
	public int Index
	{
		get { return index; }
		set{index = value;}
	}

	/// <summary>
	/// The listener is added on enable and removed on disable, so repeated enabling never stacks
	/// handlers. If onClickButton is unset, a click does nothing.
	/// </summary>
	void OnEnable()
	{
		if(targetButton != null)
		{
			targetButton.onClick.AddListener(OnClickButton);
		}
	}

	void OnDisable()
	{
		if(targetButton != null)
		{
			targetButton.onClick.RemoveListener(OnClickButton);
		}
	}

	void OnClickButton()
	{
		if(onClickButton != null)
		{
			onClickButton(index);
		}
	}
}
