using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;

//*********************************************************************
namespace ListScrollerCollections
{
	//*********************************************************************
	// A list of buttons made from template buttons, that the player drags or flicks and that snaps the closest
	// button to the select position (where the first template stands); a click focuses a button, a click on the
	// focused one selects it. A looping list wraps around, adding clone buttons when it has too few to fill its
	// visibility area.
	// The buttons and their moves are kept by buttonContainer (ListScroller_ButtonContainer); this holds the
	// settings and areas the container reads, passes it the player's drags, and carries its events.
	public class ListScroller : Twitchy.TwitchyObject, IDragHandler, IEndDragHandler
	//*********************************************************************
	{
		[SerializeField] protected ListScroller_ButtonContainer buttonContainer;
		[SerializeField] protected RatioSensor2D highlightArea; // buttons grow toward its pivot (and spread out, emulating 3D)
		[SerializeField] protected ListScroller_VisibilityChangeArea visiblilityChangeArea; // buttons fade out across it
		[SerializeField] protected bool isVerticalScroll = true;
		[SerializeField] protected bool isInfiniteLoopList;
		[SerializeField] protected bool isEmulating3D;
		[SerializeField] protected bool isPolishingClickPosition;

		protected Canvas can;

		// called with each created button that is not a clone of another (and, in a looping list, with clones too)
		public Action<int, ListScroller_Button> buttonSetter;

		public ListScroller_ButtonContainer ButtonContainer { get { return buttonContainer; }}

		// The canvas the list is drawn in; its camera, if it has one, turns screen drags into world distances.
		public Canvas Can { get { return can; } set { can = value; }}
		public Camera Cam { get { return can != null ? can.worldCamera : null; }}

		public RatioSensor2D HighlightArea { get { return highlightArea; }}
		public ListScroller_VisibilityChangeArea VisiblilityChangeArea { get { return visiblilityChangeArea; }}

		public bool IsVerticalScroll { get { return isVerticalScroll; }}
		public bool IsInfiniteLoopList { get { return isInfiniteLoopList; }}
		public bool IsEmulating3D { get { return isEmulating3D; }}
		public bool IsPolishingClickPosition { get { return isPolishingClickPosition; }}
		public bool IsInteractable { get { return buttonContainer.IsInteractable; } set { buttonContainer.IsInteractable = value; }}

		// The events are the container's, all reporting real button indexes (a clone reports the button it copies).
		// on clicking the focused button
		public Delegate.IntDelegate onButtonSelected { get { return buttonContainer.onButtonSelected; } set { buttonContainer.onButtonSelected = value; }}
		// when a button is focused, at the end of a move
		public Delegate.IntDelegate onButtonFocused { get { return buttonContainer.onButtonFocused; } set { buttonContainer.onButtonFocused = value; }}
		// when another button becomes the closest to the select position
		public Delegate.IntDelegate onButtonClosestChanged { get { return buttonContainer.onButtonClosestChanged; } set { buttonContainer.onButtonClosestChanged = value; }}
		// when a move starts
		public Delegate.VoidDelegate onStartScrolling { get { return buttonContainer.onStartScrolling; } set { buttonContainer.onStartScrolling = value; }}
		// with each step of the buttons' moves
		public Action<Vector3> onButtonsMove { get { return buttonContainer.onButtonsMove; } set { buttonContainer.onButtonsMove = value; }}

		// -1 while no button is focused (during a drag)
		public int CurrentFocusRealButtonIndex
		{
			get
			{
				ListScroller_Button button = buttonContainer.CurrentFocusButton;
				return button == null ? -1 : buttonContainer.RetrieveRealButtonIndex(button);
			}
		}

		// Runs once, before the first buttons are made, so the canvas and the events set until then are in place.
		protected override void Set()
		{
			buttonContainer.Set(this);
		}

		public void AcceptCreateButtons(List<ListScroller_ButtonData> _buttonsData)
		{
			ReportSet();

			buttonContainer.AcceptCreateButtons(_buttonsData, buttonSetter);
		}

		public void AcceptCreateButtons(List<ListScroller_ButtonData> _buttonsData, bool _isInfiniteLoopList)
		{
			isInfiniteLoopList = _isInfiniteLoopList;

			AcceptCreateButtons(_buttonsData);
		}

		// Makes the buttons and then focuses button _focusButtonIndex, at once or by moving to it.
		public void AcceptCreateButtons(List<ListScroller_ButtonData> _buttonsData, bool _isInfiniteLoopList, int _focusButtonIndex, bool _isFocusImmediately)
		{
			AcceptCreateButtons(_buttonsData, _isInfiniteLoopList);

			if(_isFocusImmediately)
			{
				buttonContainer.AcceptFocusButtonImmediately(_focusButtonIndex);
			}
			else
			{
				buttonContainer.AcceptFocusButton(_focusButtonIndex);
			}
		}

		public void AcceptFocusButtonImmediately(int _buttonIndex)
		{
			buttonContainer.AcceptFocusButtonImmediately(_buttonIndex);
		}

		// Moves the focus one button on (_isNext) or back; a looping list wraps around at its ends.
		public void AcceptFocusNextButton(bool _isNext)
		{
			buttonContainer.AcceptFocusNextButton(_isNext);
		}

		// The buttons that are not clones, in data order; null before the buttons are made.
		public List<ListScroller_Button> GetButtons()
		{
			if(buttonContainer.Buttons == null)
			{
				return null;
			}

			return buttonContainer.Buttons.FindAll(button => !button.IsClone);
		}

		public List<ListScroller_Button> GetButtonsAndClones()
		{
			return buttonContainer.Buttons;
		}

		public void OnDrag(PointerEventData _eventData)
		{
			if(buttonContainer.Buttons != null)
			{
				buttonContainer.PlayerDragging(_eventData.delta);
			}
		}

		public void OnEndDrag(PointerEventData _eventData)
		{
			if(buttonContainer.Buttons != null)
			{
				buttonContainer.PlayerEndDragging(_eventData.delta);
			}
		}
	}
}
