/*
 * Controls a menu shortcut bar. It has a set of buttons with at most one highlighted, a localized
 * title box with its own enter and leave animation, a back button whose listeners callers add and
 * remove, and numeric notice badges. The highlighted index is kept in currentIdx, with -1 meaning
 * none. The title's animation joins the panel's layered enter and leave animations only while the
 * title box is active. Every enable hides all six badges.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using Twitchy;
using Twitchy.UI;
using Twitchy.Animation;
using Twitchy.Localization;

public class MenuShortcut : UIPanelView
{
	/// <summary>
	/// Values match positions in wdButtonAry, starting from 0. NONE is -1, which HighLightButton
	/// ignores.
	/// </summary>
	public enum MenuBtnIdx
	{
		NONE = -1,
		RACE,
		CUSTOMIZE,
		SHOP,
		DRAW,
		SOCIAL,
		OPTION
	}

	[SerializeField]
	protected Button backButton;
	[SerializeField]
	private GameObject mainButtons;
	[SerializeField]
	protected UITextBox titleBox;
	[SerializeField]
	protected TwitchyTransformDynamic titleBoxAnimation;
	[SerializeField]
	protected Transform titleBoxPosCache;
	[SerializeField]
	protected WDButton[] wdButtonAry;
	[SerializeField]
	protected Vector2 titleBoxAnimPos;
	[SerializeField]
	protected Text[] noticeValueAry;

	protected int currentIdx = -1;

	public string TitleBoxString
	{
		get
		{
			return this.titleBox.txt_title.text;
		}
	}
	
	private WDButton[] WDButtonAry
	{
		get
		{
			return this.wdButtonAry;
		}
	}

	public int CurrentIdx
	{
		get
		{
			return this.currentIdx;
		}
	}

	/// <summary>
	/// True only when the title box is active and its text is non-empty.
	/// </summary>
	public bool IsTitleUsedCurrently
	{
		get
		{
			if(!titleBox.gameObject.activeSelf)
			{
				return false;
			}
			
			if(string.IsNullOrEmpty(titleBox.txt_title.text))
			{
				return false;
			}

			return true;
		}
	}

	protected void SetNoticeValue(int _noticeValueTextIndex, int _value)
	{
		// Zero hides the badge's parent object. Any other value, negatives included, shows it with
		// the number.
		if(_value == 0)
		{
			this.noticeValueAry[_noticeValueTextIndex].transform.parent.gameObject.SetActive(false);
		}
		else
		{
			this.noticeValueAry[_noticeValueTextIndex].transform.parent.gameObject.SetActive(true);
			this.noticeValueAry[_noticeValueTextIndex].text = _value.ToString();
		}
	}

	protected override void OnClickButton(int idx)
	{
		base.OnClickButton (idx);
	}

	public void HighLightButton(MenuBtnIdx idx)
	{
		HighLightButton((int)idx);
	}

	public void HighLightButton(int idx)
	{
		// Re-highlighting the current button, or passing -1, does nothing. UnHighLightButton
		// clears the highlight.
		if(idx == this.CurrentIdx || idx == -1)
		{
			return;
		}

		this.currentIdx = idx;
		for(int i = 0; i < this.WDButtonAry.Length; ++i)
		{
			// Changer 0 is a highlight sprite, and changer 1 is an animation whose state 1 is
			// highlighted. The chosen button is moved to last sibling so that it draws above the
			// others.
			if(this.currentIdx == i)
			{
				((TwitchySpriteChanger)this.WDButtonAry[i].TwitchyChangerAry[0]).IsVisible = true;
				((TwitchyCustomLinearAnimation)this.WDButtonAry[i].TwitchyChangerAry[1]).AcceptSetRequestedStateIndex(1);
				
				this.WDButtonAry[i].transform.SetAsLastSibling();
			}
			else
			{
				((TwitchySpriteChanger)this.WDButtonAry[i].TwitchyChangerAry[0]).IsVisible = false;
				// Buttons heading to the highlighted state animate back to 0. The rest jump to
				// state 0 directly.
				if(((TwitchyCustomLinearAnimation)this.WDButtonAry[i].TwitchyChangerAry[1]).RequestedStateIndex == 1)
				{
					((TwitchyCustomLinearAnimation)this.WDButtonAry[i].TwitchyChangerAry[1]).AcceptSetRequestedStateIndex(0);
				}
				else
				{
					((TwitchyCustomLinearAnimation)this.WDButtonAry[i].TwitchyChangerAry[1]).CurrentStateIndex = 0;
				}
			}
		}
	}

	public void UnHighLightButton()
	{
		this.currentIdx = -1;
		for(int i = 0; i < this.WDButtonAry.Length; ++i)
		{
			((TwitchySpriteChanger)this.WDButtonAry[i].TwitchyChangerAry[0]).IsVisible = false;
			if(((TwitchyCustomLinearAnimation)this.WDButtonAry[i].TwitchyChangerAry[1]).RequestedStateIndex == 1)
			{
				((TwitchyCustomLinearAnimation)this.WDButtonAry[i].TwitchyChangerAry[1]).AcceptSetRequestedStateIndex(0);
			}
			else
			{
				((TwitchyCustomLinearAnimation)this.WDButtonAry[i].TwitchyChangerAry[1]).CurrentStateIndex = 0;
			}
		}
	}
	
	public void AddBackButtonListener(UnityAction callback)
	{
		this.backButton.onClick.AddListener(callback);
	}

	public void RemoveBackButtonListener(UnityAction callback)
	{
		this.backButton.onClick.RemoveListener(callback);
	}

	public void RemoveAllBackButtonListener()
	{
		this.backButton.onClick.RemoveAllListeners();
	}

	public void SetTitle(string title, bool visible, bool runAnim = true)
	{
		// An empty or null title keeps whatever text the box already has.
		if(title == string.Empty || string.IsNullOrEmpty(title))
		{

		}
		else
		{
			TwitchyDynamicLocalizer.AutoLocalize(this.titleBox.txt_title, title);
		}

		if(!visible)
		{
			// A hidden title is briefly activated so its animation state can be set to 0, then
			// deactivated again.
			this.titleBox.gameObject.SetActive(true);
			this.titleBoxAnimation.CurrentStateIndex = 0;
			this.titleBox.gameObject.SetActive(false);
		}
		this.titleBox.gameObject.SetActive(visible);
		
		// Runs the enter animation only if the box is active in the hierarchy and runAnim is true.
		if(this.titleBox.gameObject.activeInHierarchy && runAnim)
		{
			this.AcceptRunTitleAnimation(true);
		}
	}

	public void SetShortcutVisible(bool isVisible)
	{
		this.mainButtons.SetActive(isVisible);
	}

	public void SetBackButtonVisible(bool visible)
	{
		this.backButton.gameObject.SetActive(visible);
	}

	protected void Display()
	{
		// Hides badges 0 to 5 by giving each a value of 0.
		this.SetNoticeValue(0, 0);
		this.SetNoticeValue(1, 0);
		this.SetNoticeValue(2, 0);
		this.SetNoticeValue(3, 0);
		this.SetNoticeValue(4, 0);
		this.SetNoticeValue(5, 0);
	}

	protected override void	Set ()
	{
		base.Set ();

		SetAnimsDefaultStates();
		// The title's default-state target becomes the local position of titleBoxPosCache.
		this.titleBoxAnimation.StateTargetPos[titleBoxAnimation.DefaultState] = titleBoxPosCache.transform.localPosition;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		this.Display();
	}

	protected void Start()
	{

	}

	public void AcceptRunTitleAnimation(bool _isEnter, Delegate.VoidDelegate _callback)
	{
		// Stops any title animation in progress, then heads to state 1 on enter or state 0 on
		// leave.
		this.titleBoxAnimation.AcceptStopAllAnimation();

		if(_isEnter)
		{
			this.titleBoxAnimation.AcceptSetRequestedStateIndex(1, _callback);
		}
		else
		{
			this.titleBoxAnimation.AcceptSetRequestedStateIndex(0, _callback);
		}
	}

	public void AcceptRunTitleAnimation(bool _isEnter)
	{
		AcceptRunTitleAnimation(_isEnter, null);
	}

	public override void PlayViewEnterAnimation (System.Action callback)
	{
		// An inactive title leaves its grid slot null, so it is left out of the panel animation.
		if(this.titleBox.gameObject.activeSelf)
		{
			this.panelChangeAnimationController.LayeredAnimations[(int)titleBoxAnimPos.x, (int)titleBoxAnimPos.y] = this.titleBox.GetComponent<TwitchyTransformDynamic>();
		}
		else
		{
			this.panelChangeAnimationController.LayeredAnimations[(int)titleBoxAnimPos.x, (int)titleBoxAnimPos.y] = null;
		}
		
		base.PlayViewEnterAnimation (callback);
	}

	public override void PlayViewLeaveAnimation (System.Action callback)
	{
		if(this.titleBox.gameObject.activeSelf)
		{
			this.panelChangeAnimationController.LayeredAnimations[(int)titleBoxAnimPos.x, (int)titleBoxAnimPos.y] = this.titleBox.GetComponent<TwitchyTransformDynamic>();
		}
		else
		{
			this.panelChangeAnimationController.LayeredAnimations[(int)titleBoxAnimPos.x, (int)titleBoxAnimPos.y] = null;
		}

		base.PlayViewLeaveAnimation (callback);
	}

	public void PlayButtonHighlightAnimation(int btnIdx)
	{
		// Scales the button to 1.1 over 0.4 seconds and back again in a loop, until
		// StopButtonHighlightAnimation cancels it.
		LTDescr lt = LeanTween.scale(buttonList[btnIdx].gameObject, Vector3.one * 1.1f, 0.4f);
		lt.setLoopPingPong();
	}

	public void StopButtonHighlightAnimation(int btnIdx)
	{
		LeanTween.cancel(buttonList[btnIdx].gameObject);
		// After cancelling, the scale is set back to 1, because the tween may have stopped
		// partway.
		buttonList[btnIdx].transform.localScale = Vector3.one;
	}

}
