/*
 * Builds a first-time avatar picker from a list of avatar IDs. SetPartsData must store the IDs,
 * sprites and data before Set runs. Set then creates one text box per ID in a scroller and one
 * button per ID in a list scroller, and wires the list's events. Scrolling the list moves the text
 * boxes with it and disables the side and select buttons. Focusing a button re-enables them and
 * records the index. The select button sends the focused ID through onCharacterSelected. The enter
 * and leave animations put the closest text box and button into the layered animation grids.
 */
using UnityEngine;
using Twitchy;
using Twitchy.Localization;
using Twitchy.Animation;
using ListScrollerCollections;
using System.Collections.Generic;
using System;

public class FirstAvatarSelectPanel : NewPlayerPanel 
{
	protected List<ListScroller_ButtonData> buttonsData;
	protected List<string> beginningAvatarsIDs;
	protected Dictionary<string, object> avatarsDatas;
	protected Dictionary<string, Sprite> avatarsSprites;

	public Sprite[] sps_charEnable;
	public string[] strs_avatarNameKey;
	public string[] strs_avatarDescKey;

	/// <summary>
	/// Index into beginningAvatarsIDs, updated by SelectCharacter whenever the list scroller
	/// focuses a button.
	/// </summary>
	private int selectedCharIdx = 0;

	public UITextBox titleBox;
	protected UITextBox[] dataBoxAry;

	[SerializeField]
	protected ListScrollerCollections.ListScroller characterListScroller;
	[SerializeField]
	protected TwitchyScroller avatarDataBoxContainer;
	[SerializeField]
	protected TwitchyAnimationController buttonsAnimController;

	protected List<TwitchyCustomLinearAnimation> buttonAnims;

	public Action<string> onCharacterSelected;

	/// <summary>
	/// Set false while the list scrolls, so a select click made during scrolling sends nothing.
	/// </summary>
	protected bool isHaveAvatarFocused = true;

	public void SelectCharacter(int idx)
	{
		// Runs before the equality check, so buttons are re-enabled even when focus returns to the
		// same avatar.
		AvatarFocused();

		if(selectedCharIdx == idx)return;

		this.selectedCharIdx = idx;
	}

	protected void MoveDataBox(Vector3 _vector)
	{
		// Text boxes follow the buttons at nine tenths of their movement: a 100-unit button move
		// shifts the boxes by 90 units.
		_vector = _vector / 10f * 9f;
		avatarDataBoxContainer.AcceptMoveItemsInLocalSpace(_vector, false);
	}
	
	protected void enableOrDisableSelectBtn(bool _isEnable)
	{		
		// Internal button 0 is the select button. Changer state 1 gives the enabled look and state
		// 0 the disabled look.
		this.internalButtonAry[0].Btn.enabled = _isEnable;
		internalButtonAry[0].TwitchyChangerAry[0].RequestedStateIndex = _isEnable ? 1 : 0;
	}
	protected override void Set()
	{
		avatarDataBoxContainer.SetItemsCount(beginningAvatarsIDs.Count);
		avatarDataBoxContainer.AcceptSet();

		dataBoxAry = new UITextBox[beginningAvatarsIDs.Count];
		for(int i = 0;i < beginningAvatarsIDs.Count ; ++i )
		{
			dataBoxAry[i] = avatarDataBoxContainer.Items[i].GetComponent<UITextBox>();
			dataBoxAry[i].ShowText(this.beginningAvatarsIDs[i],this.beginningAvatarsIDs[i]);
		}

		buttonsData = new List<ListScroller_ButtonData>();

		for(int i = 0; i < beginningAvatarsIDs.Count; ++i)
		{
			// Every ID must have an entry in avatarsSprites, or the dictionary lookup throws
			// KeyNotFoundException.
			buttonsData.Add(new ListScroller_ButtonData(beginningAvatarsIDs[i], avatarsSprites[beginningAvatarsIDs[i]]));
		}

		characterListScroller.Can = MainUIController.Instance.FrontUICanvas;

		characterListScroller.onButtonFocused = (int _idx)=>
		{
			SelectCharacter(_idx);
		};

		characterListScroller.onStartScrolling = ()=>
		{
			AvatarScrolling();
		};
		characterListScroller.onButtonsMove = MoveDataBox;
		characterListScroller.AcceptCreateButtons(buttonsData, true, 0, true);

		this.internalButtonAry[0].Btn.onClick.AddListener
		(
		   ()=>
		   {
				// Only sends an ID while an avatar is focused. It sends the ID at selectedCharIdx.
				if(onCharacterSelected != null && this.isHaveAvatarFocused)
				{
					onCharacterSelected(beginningAvatarsIDs[selectedCharIdx]);
				}
		   }
		);
		
		// Runs the base setup after all of this panel's wiring is in place.
		base.Set();
	}

	public void SetPartsData(List<string> _beginningAvatarIDs,
	                         Dictionary<string, object> _avatarsDatas,
	                         Dictionary<string, Sprite> _avatarsSprites)
	{
		this.beginningAvatarsIDs = _beginningAvatarIDs;
		this.avatarsDatas = _avatarsDatas;
		this.avatarsSprites = _avatarsSprites;
	}

	protected void AvatarScrolling()
	{
		isHaveAvatarFocused = false;

		// Internal buttons 1 and 2 are disabled with the select button during scrolling and
		// restored in AvatarFocused.
		internalButtonAry[1].Btn.enabled = false;
		internalButtonAry[2].Btn.enabled = false;
		internalButtonAry[1].TwitchyChangerAry[0].RequestedStateIndex = 0;
		internalButtonAry[2].TwitchyChangerAry[0].RequestedStateIndex = 0;
		enableOrDisableSelectBtn(false);
	}

	protected void AvatarFocused()
	{
		isHaveAvatarFocused = true;

		internalButtonAry[1].Btn.enabled = true;
		internalButtonAry[2].Btn.enabled = true;
		internalButtonAry[1].TwitchyChangerAry[0].RequestedStateIndex = 1;
		internalButtonAry[2].TwitchyChangerAry[0].RequestedStateIndex = 1;

		enableOrDisableSelectBtn(true);

		// Moves the text-box scroller's focus to the list's focused real button index, so the
		// shown text matches the focused avatar.
		avatarDataBoxContainer.CurrentFocusButtonIndex = characterListScroller.CurrentFocusRealButtonIndex;
	}

	public void EnableScollers(bool _isEnable)
	{
		this.characterListScroller.gameObject.SetActive(_isEnable);
	}

	public override void PlayViewEnterAnimation (Action _callback)
	{
		ReportSet();

		avatarDataBoxContainer.AcceptResetItemsVisualPos();

		// Grid slot [0,5] receives the line animation of the text box at GetClosestItemIdx, reset
		// so that it plays from its start with the panel.
		panelChangeAnimationController.LayeredAnimations[0, 5] = avatarDataBoxContainer.Items[avatarDataBoxContainer.GetClosestItemIdx()].GetComponent<TwitchyCustomLineAnimation>();
		panelChangeAnimationController.LayeredAnimations[0, 5].AcceptReset();

		List<ListScroller_Button> buttons = characterListScroller.GetButtonsAndClones();
		// Rebuilt on each entry from the buttons plus their clones, so the indices match the
		// list's CurrentClosestButtonIndex.
		buttonAnims = new List<TwitchyCustomLinearAnimation>();
		for(int i = 0; i < buttons.Count; ++i)
		{
			buttonAnims.Add(buttons[i].gameObject.GetComponent<TwitchyCustomLinearAnimation>());
		}

		// The button animation controller animates only the button closest to the list's focus.
		buttonsAnimController.LayeredAnimations[0, 0] = buttonAnims[characterListScroller.ButtonContainer.CurrentClosestButtonIndex];

		// Select stays disabled until the entry animation finishes; the given callback then runs.
		enableOrDisableSelectBtn(false);

		Action action = ()=>
		{
			enableOrDisableSelectBtn(true);
			if(_callback != null)
			{
				_callback();
			}
		};
		
		base.PlayViewEnterAnimation(action);
	}

	public override void PlayViewLeaveAnimation (Action _callback)
	{
		// Slots the same box and button as on entry, using the positions they have at leave time.
		panelChangeAnimationController.LayeredAnimations[0, 5] = avatarDataBoxContainer.Items[avatarDataBoxContainer.GetClosestItemIdx()].GetComponent<TwitchyCustomLineAnimation>();
		panelChangeAnimationController.LayeredAnimations[0, 5].AcceptReset();
		
		List<ListScroller_Button> buttons = characterListScroller.GetButtonsAndClones();
		for(int i = 0; i < buttons.Count; ++i)
		{
			buttonAnims.Add(buttons[i].gameObject.GetComponent<TwitchyCustomLinearAnimation>());
		}
		buttonsAnimController.LayeredAnimations[0, 0] = buttonAnims[characterListScroller.ButtonContainer.CurrentClosestButtonIndex];

		// Select is disabled for the whole leave animation. It is not re-enabled here.
		enableOrDisableSelectBtn(false);

		base.PlayViewLeaveAnimation (_callback);
	}
}
