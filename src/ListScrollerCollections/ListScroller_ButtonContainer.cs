/*
 * Drives a scrolling list of UI buttons: it copies a template into a row or column, keeps each
 * button's unscaled position in a parallel logical-position list, and moves that list on drags,
 * momentum slides and animated or immediate focus requests. Set must run first, reading spacing,
 * direction and pixel and time ratios from the placed template children; AcceptCreateButtons then
 * instantiates the buttons, adding clone buttons for infinite lists too short to fill the
 * visibility area. Every movement path edits logical positions, then the Report methods wrap
 * buttons across the boundaries, map logical to on-screen positions (optionally with 3D-style
 * scaling), and refresh scale, sibling order and visibility between onButtonsRequestUpdate(false)
 * and (true). Results go out through the public delegates as real, non-clone button indexes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

using Twitchy.Math;

//*********************************************************************
namespace ListScrollerCollections
{
	//*********************************************************************
	public class ListScroller_ButtonContainer : MonoBehaviour
	//*********************************************************************
	{
		/// <summary>
		/// Seconds of FocusButton animation per neighbour spacing travelled; a move of 2.5 spacings
		/// at 0.4 takes 1.0 s.
		/// </summary>
		[SerializeField] protected float perButtonMovingTime = 1.0f;

		/// <summary>
		/// True when button index grows toward the negative end of the scroll axis;
		/// MemorizeTemplate overwrites the serialized value from the first two template rects, and
		/// it flips the placement sign in CreateButtons and the step direction in FocusNextButton.
		/// </summary>
		[SerializeField] protected bool isNegativeOrder;

        /// <summary>
        /// World position of the first template rect; focusing moves the chosen button's logical
        /// position onto it, and every closeness test measures from it.
        /// </summary>
        protected Vector3 buttonToSelect_templatePos;
		/// <summary>
		/// Wrap thresholds on the scroll axis used by ReportOutOfBoundaryButton; set by SetBoundary
		/// after the buttons are placed.
		/// </summary>
		protected float buttonContainer_topBoundaryPos_x_or_y;
		protected float buttonContainer_bottomBoundaryPos_x_or_y;
		/// <summary>
		/// Outer edges of the visibility-change area, read in MemorizeTemplate; in this class only
		/// ReportClonesNeeded uses them, to size the button count.
		/// </summary>
		protected Vector2 visibilityArea_topBoundaryPos;
		protected Vector2 visibilityArea_bottomBoundaryPos;
		/// <summary>
		/// Corners of the highlight area; a button whose real position lies inside them gets a
		/// position-dependent ratio in ReportButtonsRealPos, others get the minimum ratio.
		/// </summary>
		protected Vector2 emulating3DArea_topBoundaryPos;
		protected Vector2 emulating3DArea_bottomBoundaryPos;

		/// <summary>
		/// Absolute world distance between the first two template rects on the scroll axis, never
		/// negative; direction is kept separately in isNegativeOrder.
		/// </summary>
		protected float distanceBetweenNeighbouringButtons;

		/// <summary>
		/// Seconds FinishDragging waits after momentum ends before snapping to the closest button.
		/// </summary>
		[SerializeField] protected float focusAfterDraggingWaitTime = 1.0f;

		/// <summary>
		/// Raw tuning values; the matching properties multiply friction and both speed limits by
		/// RealTimeUnitNormalizeRatio, so they scale with the camera's orthographic size, or by
		/// 1000 without a camera.
		/// </summary>
		[SerializeField] protected float frictionAfterDragging = 1.0f;
		[SerializeField] protected float draggingSpeedLimit;
		[SerializeField] protected float slidingSpeedLimit;

		/// <summary>
		/// Short-drag window in PlayerDragging: while the analyser's frame count is within
		/// shortDragMaxFrameNum, deltas are only recorded. slideMinDistance decides in
		/// PlayerEndDragging between a momentum slide and a one-button step; dragMinSpeed is the
		/// average delta at or below which a running slide is stopped.
		/// </summary>
		[SerializeField] protected float shortDragTime;
		[SerializeField] protected float slideMinDistance;
		[SerializeField] protected float dragMinSpeed;
		[SerializeField] protected int shortDragMaxFrameNum;

		/// <summary>
		/// Multiplier on the release velocity before it is capped at SlidingSpeedLimit in
		/// FinishDragging.
		/// </summary>
		[SerializeField] protected float speedModification;

		/// <summary>
		/// Range of the 3D-emulation position ratio: buttons outside the highlight area are pulled
		/// toward its position by the minimum, and inside it the ratio rises linearly with the y of
		/// the highlight pivot distance ratio.
		/// </summary>
		[SerializeField] protected float emulating3DMaxPixelRatio = 1.5f;
		[SerializeField] protected float emulating3DMinPixelRatio = 0.5f;
		protected float pixelNormalizeRatio = 1; // multiply this by pixel unit to get current distance to world distance
		protected float realTimeUnitNormalizeRatio = 1; // multiply this by time based on pixel (dragging speed etc.) to get std speed

		/// <summary>
		/// After CreateButtons these index the buttons at the positive (top) and negative (bottom)
		/// extremes of the scroll axis; MoveButtons clamps finite lists against them and
		/// SetBoundary derives the wrap thresholds from them.
		/// </summary>
		protected int topButtonIndex;
		protected int bottomButtonIndex;
		/// <summary>
		/// Set by ReportClonesNeeded when clone entries were appended.
		/// </summary>
		protected bool isHasCloneButtons = false;

		/// <summary>
		/// Only one button is highlighted at a time, switched through ChangeCurrentHighlightButton.
		/// </summary>
		protected ListScroller_Button currentHighlightedButton;
		/// <summary>
		/// currentFocusButton is the one settled at the selection spot and is null while dragging;
		/// requestedFocusButton is the target of the latest focus request, so the two differ while
		/// a focus animation runs.
		/// </summary>
		protected ListScroller_Button currentFocusButton;
		protected ListScroller_Button requestedFocusButton;
		/// <summary>
		/// Last closest button seen by RetrieveButtonClosest, kept so onButtonClosestChanged fires
		/// only on change; the index is a position in the full list, clones included.
		/// </summary>
		protected ListScroller_Button currentClosestButton;
		protected int currentClosestButtonIndex;

        /// <summary>
        /// Gates clicks and both drag handlers; focus calls made from code still run.
        /// </summary>
        [SerializeField] protected bool isInteractable = true;
		
		/// <summary>
		/// Set while the player drags; a non-forced FocusButton coroutine sees it on its next frame
		/// and stops.
		/// </summary>
		protected bool isPlayerScrolling;
		/// <summary>
		/// While true, a running FocusButton ignores new requests and player drags, and new focus
		/// requests are refused until it finishes and clears the flag.
		/// </summary>
		protected bool isForceFocusButton;
		/// <summary>
		/// True while a momentum slide runs; MoveButtons clears it at a list end and PlayerDragging
		/// clears it on a new drag, which makes FinishDragging stop moving.
		/// </summary>
		protected bool isSliding;
		/// <summary>
		/// Set once a drag has moved the buttons; afterwards cross-axis deltas are no longer
		/// filtered out, and release starts a slide.
		/// </summary>
		protected bool isTightDragging;

		protected bool isButtonsCreated = false;

		/// <summary>
		/// Positions before 3D emulation, parallel to buttons by index; every movement edits these
		/// and ReportButtonsRealPos derives transform positions from them.
		/// </summary>
		protected List<Vector3> buttonsLogicalPos;

		protected Vector2 lastClickPos;

		/// <summary>
		/// Number of pending FinishDragging coroutines; only the one that brings it to zero starts
		/// the final focus.
		/// </summary>
		protected int FinishDragging_calledNum = 0;

		protected ListScroller listScroller;
		protected List<ListScroller_Button> buttons;
		protected ListScroller_Button templateButton;
		/// <summary>
		/// Placed child buttons that define the layout: element 0 becomes the template and
		/// selection spot, element 1 gives spacing and direction.
		/// </summary>
		[SerializeField] protected List<RectTransform> templateButtonRects;
		/// <summary>
		/// Collects per-frame deltas of the current gesture; null between gestures.
		/// </summary>
		protected DragAnalyser dragAnalyser;
		protected bool isDragEnded;

		public bool IsEmulating3D{ get{ return Controller.IsEmulating3D; }}

		public Vector3 ButtonToSelect_templatePos{ get{ return buttonToSelect_templatePos; }}
		public float ButtonContainer_topBoundaryPos_x_or_y{ get{ return buttonContainer_topBoundaryPos_x_or_y; }}
		public float ButtonContainer_bottomBoundaryPos_x_or_y{ get{ return buttonContainer_bottomBoundaryPos_x_or_y; }}
		public Vector2 VisibilityArea_topBoundaryPos{ get{ return visibilityArea_topBoundaryPos; }}
		public Vector2 VisibilityArea_bottomBoundaryPos{ get{ return visibilityArea_bottomBoundaryPos; }}
		public Vector2 Emulating3DArea_topBoundaryPos{ get{ return emulating3DArea_topBoundaryPos; }}
		public Vector2 Emulating3DArea_bottomBoundaryPos{ get{ return emulating3DArea_bottomBoundaryPos; }}

		public float DistanceBetweenNeighbouringButtons { get { return distanceBetweenNeighbouringButtons; }}
		public float PerButtonMovingTime { get { return perButtonMovingTime; }}
		public float FocusAfterDraggingWaitTime { get { return focusAfterDraggingWaitTime; }}
		/// <summary>
		/// With no camera the ratio is 1000, so a frictionAfterDragging of 1.2 reads here as 1200.
		/// </summary>
		public float FrictionAfterDragging{ get{ return frictionAfterDragging * RealTimeUnitNormalizeRatio; }}
		public float DraggingSpeedLimit{ get{ return draggingSpeedLimit * RealTimeUnitNormalizeRatio; }}
		public float SlidingSpeedLimit{ get{ return slidingSpeedLimit * RealTimeUnitNormalizeRatio; }}
		public float ShortDragTime{ get{ return shortDragTime; }}
		public float SlideMinDistance{ get{ return slideMinDistance; }}
		public float DragMinSpeed{ get{ return dragMinSpeed; }}
		public int ShortDragMaxFrameNum{ get{ return shortDragMaxFrameNum; }}
		public float SpeedModification { get { return speedModification; }}
		public float Emulating3DMaxPixelRatio { get { return emulating3DMaxPixelRatio; }}
		public float Emulating3DMinPixelRatio { get { return emulating3DMinPixelRatio; }}
		public float PixelNormalizeRatio{ get{ return pixelNormalizeRatio; }}
		public float RealTimeUnitNormalizeRatio{ get{ return realTimeUnitNormalizeRatio; }}
		public int TopButtonIndex { get { return topButtonIndex; }}
		public int BottomButtonIndex { get { return bottomButtonIndex; }}
        public bool IsHasCloneButtons { get { return isHasCloneButtons; } }

        public bool IsInteractable { get { return isInteractable; } set { isInteractable = value; } }

		public ListScroller_Button CurrentFocusButton { get { return currentFocusButton; }}
		/// <summary>
		/// Both return -1 when the button is null, as List.IndexOf then finds no match.
		/// </summary>
		public int CurrentFocusButtonIndex { get { return buttons.IndexOf(currentFocusButton); }}
		public int RequestedFocusButtonIndex { get { return buttons.IndexOf(requestedFocusButton); }}
		public int CurrentClosestButtonIndex { get { return currentClosestButtonIndex; }}

		public bool IsButtonsCreated { get { return isButtonsCreated; }}
		public List<Vector3> ButtonsLogicalPos { get { return buttonsLogicalPos; }}

		public ListScroller Controller { get { return listScroller; }}
		public List<ListScroller_Button> Buttons { get { return buttons; }}

		/// <summary>
		/// Lazily reads the ListScroller_Button from the first template rect when none is cached;
		/// SaveMiddleButtonAsTemplateButton normally caches it during Set.
		/// </summary>
		public ListScroller_Button TemplateButton{ get 
		{
			if(templateButton == null)
			{
				templateButton = templateButtonRects[0].gameObject.GetComponent<ListScroller_Button>();
			}

			return templateButton;
		}}

		public List<RectTransform> TemplateButtonRects{ get { return templateButtonRects; }}

		/// <summary>
		/// Picks a scale from where the button sits relative to the highlight area on the axis in
		/// use: a negative pivot distance ratio gives the back scale (vertical), a ratio at or
		/// below zero gives the original scale (horizontal); otherwise Mathf.Lerp blends back to
		/// front, clamping ratios above 1 to the front scale. Example: ratio 0.25, back 0.6, front
		/// 1.0 gives 0.7.
		/// </summary>
		protected float RetrieveButtonScaleRelativeToPos(ListScroller_Button _button)
		{
			Vector2 distanceRatio = Controller.HighlightArea.RetrievePivotWorldDistanceRatio(_button.transform.position);

			if(Controller.IsVerticalScroll) // vertical
			{
				if(distanceRatio.y < 0)
				{
					return _button.AtBackScale;
				}
				else
				{
					return Mathf.Lerp(_button.AtBackScale, _button.AtFrontScale, distanceRatio.y);
				}
			}
			else // horizontal
			{
				if(distanceRatio.x <= 0)
				{
					return _button.OriginalScale;
				}
				else
				{
					return Mathf.Lerp(_button.AtBackScale, _button.AtFrontScale, distanceRatio.x);
				}
			}
		}

		/// <summary>
		/// Linear scan for the button whose real transform position is nearest the selection spot
		/// on the scroll axis; ties keep the lower index because the test is strict, and at least
		/// one button is needed. It records the index and, when the winner differs from the
		/// previous closest, raises onButtonClosestChanged with the real index; the first call only
		/// stores the button.
		/// </summary>
		protected ListScroller_Button RetrieveButtonClosest()
		{
			ListScroller_Button closestButton;
			int closestButtonlIndex = 0;

			if(Controller.IsVerticalScroll)
			{
				float bestDistance_y = Mathf.Abs(buttons[0].transform.position.y - ButtonToSelect_templatePos.y);
				closestButton = buttons[0];

				for(int i=0; i < buttons.Count; i++)
				{
					if(Mathf.Abs(buttons[i].transform.position.y - ButtonToSelect_templatePos.y) < bestDistance_y)
					{
						bestDistance_y = Mathf.Abs(buttons[i].transform.position.y - ButtonToSelect_templatePos.y);
						closestButton =  buttons[i];
						closestButtonlIndex = i;
					}
				}
			}
			else
			{
				float bestDistance_x = Mathf.Abs(buttons[0].transform.position.x - ButtonToSelect_templatePos.x);
				closestButton = buttons[0];
				
				for(int i=0 ; i < buttons.Count ; i++)
				{
					if(Mathf.Abs(buttons[i].transform.position.x - ButtonToSelect_templatePos.x) < bestDistance_x)
					{
						bestDistance_x = Mathf.Abs(buttons[i].transform.position.x - ButtonToSelect_templatePos.x);
						closestButton =  buttons[i];
						closestButtonlIndex = i;
					}
				}
			}

			currentClosestButtonIndex = closestButtonlIndex;

			if(currentClosestButton == null)
			{
				currentClosestButton = closestButton;
			}
			if(closestButton != currentClosestButton)
			{
				currentClosestButton = closestButton;

				Delegate.SafeCall(onButtonClosestChanged, RetrieveRealButtonIndex(currentClosestButton));
			}


			return closestButton;
		}

		/// <summary>
		/// Starts with _realButton as best and replaces the best with any button whose ClonedFrom
		/// equals the current best and lies strictly nearer the selection spot on the scroll axis,
		/// so a focus request goes to a copy needing a shorter move.
		/// </summary>
		protected ListScroller_Button RetrieveCloneClosest(ListScroller_Button _realButton)
		{
			ListScroller_Button closestButton;

			if(Controller.IsVerticalScroll)
			{
				float bestDistance_y = Mathf.Abs(_realButton.transform.position.y - ButtonToSelect_templatePos.y);

				closestButton = _realButton;

				foreach(ListScroller_Button button in buttons)
				{
					if(button.ClonedFrom == closestButton)
					{
						if(Mathf.Abs(button.transform.position.y - ButtonToSelect_templatePos.y) < bestDistance_y)
						{
							bestDistance_y = Mathf.Abs(button.transform.position.y - ButtonToSelect_templatePos.y);
							closestButton = button;
						}
					}
				}
			}
			else
			{
				float bestDistance_x = Mathf.Abs(_realButton.transform.position.x - ButtonToSelect_templatePos.x);

				closestButton = _realButton;

				foreach(ListScroller_Button button in buttons)
				{
					if(button.ClonedFrom == closestButton)
					{
						if(Mathf.Abs(button.transform.position.x - ButtonToSelect_templatePos.x) < bestDistance_x)
						{
							bestDistance_x = Mathf.Abs(button.transform.position.x - ButtonToSelect_templatePos.x);
							closestButton = button;
						}
					}
				}
			}

			return closestButton;
		}

		/// <summary>
		/// Clones report their source's index, so callers see indexes of real buttons; a real
		/// button returns its own position in the list.
		/// </summary>
		public int RetrieveRealButtonIndex(ListScroller_Button _button)
		{
			if(_button.IsClone)
			{
				return buttons.IndexOf(_button.ClonedFrom);
			}
			else
			{
				return buttons.IndexOf(_button);
			}
		}

		/// <summary>
		/// Drops z and makes the point relative to the highlight area's position, giving the offset
		/// that ReportButtonsRealPos scales.
		/// </summary>
		protected Vector2 Emulating3DAreaNormalizeVector(Vector3 _vector)
		{
			Vector2 normalizedVector = _vector;
			normalizedVector -= (Vector2)Controller.HighlightArea.transform.position;
			return normalizedVector;
		}

		/// <summary>
		/// Writes transform positions from logical ones. With 3D emulation and a highlight area,
		/// each offset from the area's position is scaled: inside the area ratio = (max - min) *
		/// pivot ratio y + min, e.g. (1.5 - 0.5) * 0.5 + 0.5 = 1.0, so a 100-unit offset stays 100;
		/// outside, the minimum 0.5 makes it 50. The result's z is the highlight area's z, and the
		/// inside test uses the transform position from the previous write.
		/// </summary>
		protected void ReportButtonsRealPos()
		{
			if(IsEmulating3D == true && Controller.HighlightArea != null )
			{
				for(int i=0; i<Buttons.Count; i++)
				{
					if(VectorCollection.IsInArea(Emulating3DArea_bottomBoundaryPos, Emulating3DArea_topBoundaryPos, (Vector2)Buttons[i].transform.position))
					{
						float ratio = (emulating3DMaxPixelRatio - Emulating3DMinPixelRatio) * Controller.HighlightArea.RetrievePivotWorldDistanceRatio(Buttons[i].transform.position).y + emulating3DMinPixelRatio;
						Buttons[i].transform.position = (Vector3)Emulating3DAreaNormalizeVector(ButtonsLogicalPos[i]) * ratio + Controller.HighlightArea.transform.position;
					}
					else
					{
						Buttons[i].transform.position = (Vector3)Emulating3DAreaNormalizeVector(ButtonsLogicalPos[i]) * Emulating3DMinPixelRatio + Controller.HighlightArea.transform.position;
					}
				}
			}
			else
			{
				for(int i=0 ; i < Buttons.Count ; i++)
				{
					Buttons[i].transform.position = buttonsLogicalPos[i];
				}
			}
		}

		/// <summary>
		/// Shifts every logical position by vector, raises onButtonsMove with the possibly
		/// shortened vector and refreshes real positions.
		/// </summary>
		protected void MoveButtons(Vector2 vector)
		{
			// whether canvas can move
			if(!Controller.IsInfiniteLoopList)
			{
				// Finite lists may not scroll past their ends; ends are compared by real position
				// with the hidden template's position. Moving further out from an end already at
				// the spot is refused outright; otherwise the step is shortened to land exactly on
				// it. Example: top button at y 10, template at 0, vector.y -15 gives 10 - 15 = -5,
				// so vector.y becomes -10. Both cases clear isSliding, ending a momentum slide.
				if(Controller.IsVerticalScroll)
				{
                    if ((buttons[TopButtonIndex].transform.position.y <= templateButton.transform.position.y && vector.y < 0) ||
					    (buttons[BottomButtonIndex].transform.position.y >= templateButton.transform.position.y && vector.y > 0))
                    {
                        // heading to wrong place, don't allow!
                        // interrupt dragging effect
                        isSliding = false;
                        return;
                    }

					if(buttons[TopButtonIndex].transform.position.y + vector.y <= templateButton.transform.position.y)
					{
						vector.y = templateButton.transform.position.y - buttons[TopButtonIndex].transform.position.y;
						isSliding = false;
					}
					else if(buttons[BottomButtonIndex].transform.position.y + vector.y >= templateButton.transform.position.y)
					{
						vector.y = templateButton.transform.position.y - buttons[BottomButtonIndex].transform.position.y;
						isSliding = false;
					}
				}
				else
				{
					// Same refusal and shortening on the x axis.
					if(buttons[TopButtonIndex].transform.position.x <= templateButton.transform.position.x && vector.x < 0 ||
					   buttons[BottomButtonIndex].transform.position.x >= templateButton.transform.position.x && vector.x > 0)
					{
						// heading to wrong place, don't allow!

						// interrupt dragging effect
						isSliding = false;
						return;
					}
					
					if(buttons[TopButtonIndex].transform.position.x + vector.x <= templateButton.transform.position.x)
					{
						vector.x = templateButton.transform.position.x - buttons[TopButtonIndex].transform.position.x;
						isSliding = false;
					}
					else if(buttons[BottomButtonIndex].transform.position.x  + vector.x >= templateButton.transform.position.x)
					{
						vector.x = templateButton.transform.position.x - buttons[BottomButtonIndex].transform.position.x ;
						isSliding = false;
					}
				}
			}
			
			// Only logical positions change here; transforms follow in ReportButtonsRealPos below.
			for(int i=0 ; i < Buttons.Count ; i++)
			{
				// save real position
                ButtonsLogicalPos[i] = new Vector3(ButtonsLogicalPos[i].x + vector.x, ButtonsLogicalPos[i].y + vector.y, ButtonsLogicalPos[i].z);
			}

            if (onButtonsMove != null)
            {
                onButtonsMove((Vector3)vector);
            }

			ReportButtonsRealPos();
		}

		/// <summary>
		/// Passes each button a visibility ratio sampled from the visibility-change area at its
		/// real position on the scroll axis; does nothing without such an area.
		/// </summary>
		protected void ReportVisibilityChangeButton()
		{
			if(Controller.VisiblilityChangeArea == null)
			{
				return;
			}

			for(int i=0; i < buttons.Count ; i++)
			{
				float visibilityRatio;

				if(Controller.IsVerticalScroll)
				{
					visibilityRatio = Controller.VisiblilityChangeArea.RetrieveVisibilityRatioByHeight(buttons[i].transform.position.y);
				}
				else
				{
					visibilityRatio = Controller.VisiblilityChangeArea.RetrieveVisibilityRatioByWidth(buttons[i].transform.position.x);
				}

				buttons[i].AcceptSetVisibilityRatio(visibilityRatio);
			}
		}

		/// <summary>
		/// Wraps buttons whose logical position reached a boundary to the opposite side, carrying
		/// the overshoot. Example: top 400, bottom -200: a button at 420 moves to -200 + 20 = -180,
		/// one at -210 moves to 400 + (-10) = 390. Real positions are refreshed afterwards.
		/// </summary>
		protected void ReportOutOfBoundaryButton()
		{
			for(int i=0; i < Buttons.Count ; i++)
			{
				float pos_x_or_y;
				
				if(Controller.IsVerticalScroll)
				{
					pos_x_or_y = ButtonsLogicalPos[i].y;
				}
				else
				{
					pos_x_or_y = ButtonsLogicalPos[i].x; 
				}

				if(pos_x_or_y >= buttonContainer_topBoundaryPos_x_or_y )
				{
					float distance = (pos_x_or_y - ButtonContainer_topBoundaryPos_x_or_y);
					
					if(Controller.IsVerticalScroll)
					{
						ButtonsLogicalPos[i] = new Vector3(ButtonsLogicalPos[i].x, ButtonContainer_bottomBoundaryPos_x_or_y + distance, ButtonsLogicalPos[i].z);
					}
					else
					{
						ButtonsLogicalPos[i] = new Vector3(ButtonContainer_bottomBoundaryPos_x_or_y + distance, ButtonsLogicalPos[i].y, ButtonsLogicalPos[i].z);
					}
				}
				else if(pos_x_or_y <= buttonContainer_bottomBoundaryPos_x_or_y)
				{
					float distance = (pos_x_or_y - ButtonContainer_bottomBoundaryPos_x_or_y);
					
					if(Controller.IsVerticalScroll)
					{
                        ButtonsLogicalPos[i] = new Vector3(ButtonsLogicalPos[i].x, ButtonContainer_topBoundaryPos_x_or_y + distance, ButtonsLogicalPos[i].z);
					}
					else
					{
                        ButtonsLogicalPos[i] = new Vector3(ButtonContainer_topBoundaryPos_x_or_y + distance, ButtonsLogicalPos[i].y, ButtonsLogicalPos[i].z);
					}
				}
			}

			ReportButtonsRealPos();
		}

		/// <summary>
		/// Grows the data list with clone entries until the buttons can cover the visibility area.
		/// The needed count is ceil(visible length / spacing) + 1, with spacing shrunk by the
		/// minimum 3D ratio when emulating. Example: length 500, spacing 100 needs 6; with 2 real
		/// entries, times = (6 - 1) / 2 + 1 = 3 by integer division, so (3 - 1) * 2 = 4 clones
		/// follow, 6 entries in all. Clones are appended to the passed list itself, so the caller's
		/// list grows too.
		/// </summary>
		public List<ListScroller_ButtonData> ReportClonesNeeded(List<ListScroller_ButtonData> _buttonsData)
		{
			// use area to calculate how many buttons is needed, different from button containter's boundary,
			// because container's boundary is to determine whether or not buttons put on which side.
			// only after carefully calculate visibility area can we get the actual needed number.

			int stadnardNum;
			float distance;

			if(IsEmulating3D)
			{
				distance = DistanceBetweenNeighbouringButtons * Emulating3DMinPixelRatio;
			}
			else
			{
				distance = DistanceBetweenNeighbouringButtons;
			}


			if(Controller.IsVerticalScroll)
			{
				stadnardNum = Mathf.CeilToInt((visibilityArea_topBoundaryPos.y - visibilityArea_bottomBoundaryPos.y)/ distance);
			}
			else
			{
				stadnardNum = Mathf.CeilToInt((visibilityArea_topBoundaryPos.x - visibilityArea_bottomBoundaryPos.x)/ distance);
			}

			stadnardNum = stadnardNum + 1; // plus 1 to ensure it cover the necessary area

			if(_buttonsData.Count >= stadnardNum)
			{
				return _buttonsData;
			}

			isHasCloneButtons = true;

			List<ListScroller_ButtonData> newButtonsData = _buttonsData;
			int realButtonNum = _buttonsData.Count; // including template button in _buttonsData

			int cloneDataInsertedNum = stadnardNum - 1;

			int times = cloneDataInsertedNum / realButtonNum + 1; // additional 1 to ensure it cover the necessary area

			for(int clonTimes = (times - 1) * realButtonNum , i = 0 ; i < clonTimes ; i++ )
			{			
				// Sources are chosen by MathGeneral.IndexLoop over the real entry count;
				// CreateButtons looks a clone's source up by its data index among buttons already
				// built, so a source must come before its clone.
				int cloneOf = MathGeneral.IndexLoop(realButtonNum, 0, i);
				ListScroller_ButtonData cloneButtonData = new ListScroller_CloneButtonData(_buttonsData[cloneOf]);

				newButtonsData.Add(cloneButtonData);
			}

			return newButtonsData;
		}

		// check button's  position and set scale
		protected void ReportButtonsScaleChange()
		{
			// Sets each button's requested scale from its position; skipped when there is no
			// highlight area.
			if(Controller.HighlightArea == null)
			{
				return;
			}

			for(int i=0; i<buttons.Count ; i++)
			{
				buttons[i].CurrentRequestedScale = RetrieveButtonScaleRelativeToPos(buttons[i]);
			}
		}

		// Report the button's appearing order
		protected void ReportButtonsLayers()
		{
			// Orders siblings so the button closest to the selection spot is drawn last, on top in
			// UI rendering, and buttons i steps away on either side (via MathGeneral.IndexLoop)
			// get sibling index half - i, placing farther ones lower. Calling
			// RetrieveButtonClosest here is also what raises onButtonClosestChanged during
			// movement.
			ListScroller_Button closestButton = RetrieveButtonClosest();
			int closestButtonIndex = buttons.IndexOf(closestButton);
			
			// use for-loop to show button
			for(int half = ((int)(buttons.Count/2)), i = 0 ; i < half ; i++)
			{
				buttons[MathGeneral.IndexLoop(buttons.Count, closestButtonIndex, i)].transform.SetSiblingIndex(half - i);
				buttons[MathGeneral.IndexLoop(buttons.Count, closestButtonIndex, -i)].transform.SetSiblingIndex(half - i);
			}
			
			buttons[closestButtonIndex].transform.SetAsLastSibling();
		}
		
		/// <summary>
		/// The previous button is switched off before the new one is switched on; passing null only
		/// clears.
		/// </summary>
		protected void ChangeCurrentHighlightButton(ListScroller_Button _button)
		{
			// display solid color
			if(currentHighlightedButton != null)
			{
				currentHighlightedButton.Highlight(false);
			}
			
			currentHighlightedButton = _button;
			
			if(currentHighlightedButton != null)
			{
				currentHighlightedButton.Highlight(true);
			}
		}

		/// <summary>
		/// Destroys every button and drops the list; logical positions and indexes remain, and
		/// methods that index buttons need a new AcceptCreateButtons first.
		/// </summary>
		protected void DestroyButtons()
		{
			foreach(ListScroller_Button button in buttons )
			{
				UnityEngine.Object.Destroy(button.gameObject);
			}

			buttons = null;
		}

		/// <summary>
		/// Animates the list so _button lands on the selection spot. Every frame recomputes all
		/// positions from the snapshots taken here plus the eased offset, so rounding does not
		/// accumulate and ReportOutOfBoundaryButton rewraps from fresh values. Duration is
		/// |distance| / spacing * PerButtonMovingTime, e.g. 250 / 100 * 0.4 = 1.0 s; a zero
		/// distance skips the loop and snaps at once.
		/// </summary>
		protected IEnumerator FocusButton(ListScroller_Button _button)
		{
            Delegate.SafeCall(onStartScrolling);
			requestedFocusButton = _button; 

			float[] buttons_originalPos_x_or_y = new float[buttons.Count];

			int buttonIndex = Buttons.IndexOf(_button);
			float focusButton_originalPos_x_or_y;
			float focusingButton_and_templateButtonToSelect_distance_x_or_y;
			float newPos_x_or_y;

			if(Controller.IsVerticalScroll != false)
			{
				focusButton_originalPos_x_or_y = buttonsLogicalPos[buttonIndex].y;

				for(int i=0 ; i < buttons.Count ; i++)
				{
					buttons_originalPos_x_or_y[i] = buttonsLogicalPos[i].y;
				}
				
				focusingButton_and_templateButtonToSelect_distance_x_or_y = buttonToSelect_templatePos.y - buttonsLogicalPos[buttonIndex].y ;
				newPos_x_or_y = buttonsLogicalPos[buttonIndex].y + focusingButton_and_templateButtonToSelect_distance_x_or_y;
			}
			else
			{
				focusButton_originalPos_x_or_y =  buttonsLogicalPos[buttonIndex].x;
				
				for(int i=0 ; i < buttons.Count ; i++)
				{
					buttons_originalPos_x_or_y[i] = buttonsLogicalPos[i].x;
				}
				
				focusingButton_and_templateButtonToSelect_distance_x_or_y = buttonToSelect_templatePos.x - buttonsLogicalPos[buttonIndex].x;
				newPos_x_or_y = buttonsLogicalPos[buttonIndex].x + focusingButton_and_templateButtonToSelect_distance_x_or_y;
			}

			float movingTime = Mathf.Abs(focusingButton_and_templateButtonToSelect_distance_x_or_y) / distanceBetweenNeighbouringButtons * PerButtonMovingTime;

			float startTime = Time.time;

			float lastDistance_x_or_y_Moved = 0.0f;

			float timePassed = 0.0f;
			while(timePassed < movingTime)
			{
				// A newer request or a player drag ends a non-forced animation, clearing
				// isPlayerScrolling, without the final snap or onButtonFocused; a forced one keeps
				// going.
				if(requestedFocusButton != _button || isPlayerScrolling)
				{
					if(isForceFocusButton == false)
					{
						isPlayerScrolling = false;
						yield break;
					}
				}

				// Offset from the start along the eased path; onButtonsMove below receives only
				// this frame's change.
				float distance_x_or_y_Moved = MathGeneral.Smooth(focusButton_originalPos_x_or_y, newPos_x_or_y, (Time.time - startTime) / movingTime) - focusButton_originalPos_x_or_y;

                if (Controller.IsVerticalScroll)
                {
                    if (onButtonsMove != null)
                    {
                        onButtonsMove(new Vector3(0, distance_x_or_y_Moved - lastDistance_x_or_y_Moved, 0));
                    }
                }
                else
                {
                    if(onButtonsMove != null)
                    {
                        onButtonsMove(new Vector3(distance_x_or_y_Moved - lastDistance_x_or_y_Moved, 0, 0));
                    }                    
                }

				lastDistance_x_or_y_Moved = distance_x_or_y_Moved;

				// The focus is recorded after 75% of the duration, before the snap, so
				// CurrentFocusButton already names the target near the end.
				if((Time.time - startTime) / movingTime > 0.75f)
				{
					currentFocusButton = _button;
				}

				for(int i=0; i < buttons.Count ; i++)
				{
					float button_originalPos_x_or_y = buttons_originalPos_x_or_y[i];

					if(Controller.IsVerticalScroll)
					{
                        ButtonsLogicalPos[i] = new Vector3(ButtonsLogicalPos[i].x, button_originalPos_x_or_y + distance_x_or_y_Moved, ButtonsLogicalPos[i].z);
					}
					else
					{
                        ButtonsLogicalPos[i] = new Vector3(button_originalPos_x_or_y + distance_x_or_y_Moved, ButtonsLogicalPos[i].y, ButtonsLogicalPos[i].z);
					}
				}

				Delegate.SafeCall(onButtonsRequestUpdate, false);

				ReportButtonsRealPos();
				ReportOutOfBoundaryButton();
				ReportButtonsScaleChange();
				ReportButtonsLayers();
				ReportVisibilityChangeButton();

				Delegate.SafeCall(onButtonsRequestUpdate, true);

				yield return null;

				timePassed += Time.deltaTime;
			}

			// Remaining distance for onButtonsMove, then a final snap to the exact target offset
			// whatever the easing reached.
			if(onButtonsMove != null)
			{
				onButtonsMove(buttonToSelect_templatePos - ButtonsLogicalPos[RequestedFocusButtonIndex]);
			}

			for(int i=0 ; i < buttons.Count ; i++)
			{
				if(Controller.IsVerticalScroll)
				{
					ButtonsLogicalPos[i] = new Vector3(ButtonsLogicalPos[i].x, buttons_originalPos_x_or_y[i] + focusingButton_and_templateButtonToSelect_distance_x_or_y, ButtonsLogicalPos[i].z);
				}
				else
				{
					ButtonsLogicalPos[i] = new Vector3(buttons_originalPos_x_or_y[i] + focusingButton_and_templateButtonToSelect_distance_x_or_y, ButtonsLogicalPos[i].y , ButtonsLogicalPos[i].z);
				}
			}

			Delegate.SafeCall(onButtonsRequestUpdate, false);

			ReportButtonsRealPos();
			ReportOutOfBoundaryButton();
			ReportVisibilityChangeButton();
			ReportButtonsScaleChange();
			ReportButtonsLayers();

			Delegate.SafeCall(onButtonsRequestUpdate, true);

			// Clearing the force flag lets new focus requests in again; listeners receive the real
			// index.
			isForceFocusButton = false;
			currentFocusButton = _button;

			ChangeCurrentHighlightButton(_button.GetComponent<ListScroller_Button>());

			if(onButtonFocused != null)
			{
				onButtonFocused(RetrieveRealButtonIndex(_button));
			}
		}

		/// <summary>
		/// Same target computation as FocusButton, applied in one step. Setting
		/// requestedFocusButton makes a running non-forced FocusButton for another button stop on
		/// its next frame. buttons[0].StopAllCoroutines stops coroutines started on that first
		/// button's component, not those of this container.
		/// </summary>
		protected void FocusImmediately(ListScroller_Button _button)
		{
            Delegate.SafeCall(onStartScrolling);
			requestedFocusButton = _button;

			float[] buttons_originalPos_x_or_y = new float[buttons.Count];

			int buttonIndex = Buttons.IndexOf(_button.GetComponent<ListScroller_Button>());
			float focusButton_originalPos_x_or_y;
			float focusingButton_and_templateButtonToSelect_distance_x_or_y;
			float newPos_x_or_y;
			
			if(Controller.IsVerticalScroll != false)
			{
				focusButton_originalPos_x_or_y = buttonsLogicalPos[buttonIndex].y;
				
				for(int i=0 ; i < buttons.Count ; i++)
				{
					buttons_originalPos_x_or_y[i] = buttonsLogicalPos[i].y;
				}
				
				focusingButton_and_templateButtonToSelect_distance_x_or_y = buttonToSelect_templatePos.y - buttonsLogicalPos[buttonIndex].y ;
				newPos_x_or_y = buttonsLogicalPos[buttonIndex].y + focusingButton_and_templateButtonToSelect_distance_x_or_y;
			}
			else
			{
				focusButton_originalPos_x_or_y =  buttonsLogicalPos[buttonIndex].x;
				
				for(int i=0 ; i < buttons.Count ; i++)
				{
					buttons_originalPos_x_or_y[i] = buttonsLogicalPos[i].x;
				}
				
				focusingButton_and_templateButtonToSelect_distance_x_or_y = buttonToSelect_templatePos.x - buttonsLogicalPos[buttonIndex].x;
				newPos_x_or_y = buttonsLogicalPos[buttonIndex].x + focusingButton_and_templateButtonToSelect_distance_x_or_y;
			}

            if (onButtonsMove != null)
            {
                onButtonsMove(buttonToSelect_templatePos - ButtonsLogicalPos[RequestedFocusButtonIndex]);
            }

			for(int i=0 ; i < buttons.Count ; i++)
			{
				if(Controller.IsVerticalScroll)
				{
                    ButtonsLogicalPos[i] = new Vector3(ButtonsLogicalPos[i].x, buttons_originalPos_x_or_y[i] + focusingButton_and_templateButtonToSelect_distance_x_or_y, ButtonsLogicalPos[i].z);
				}
				else
				{
                    ButtonsLogicalPos[i] = new Vector3(buttons_originalPos_x_or_y[i] + focusingButton_and_templateButtonToSelect_distance_x_or_y, ButtonsLogicalPos[i].y, ButtonsLogicalPos[i].z);
				}
			}

			ChangeCurrentHighlightButton(null);

			buttons[0].StopAllCoroutines();

			Delegate.SafeCall(onButtonsRequestUpdate, false);

			ReportButtonsRealPos();
			ReportOutOfBoundaryButton();
			ReportButtonsScaleChange();
			ReportButtonsLayers();
			ReportVisibilityChangeButton();

			Delegate.SafeCall(onButtonsRequestUpdate, true);

			isForceFocusButton = false;
			currentFocusButton = _button;
			
			ChangeCurrentHighlightButton(_button.GetComponent<ListScroller_Button>());
			
			if(onButtonFocused != null)
			{
				onButtonFocused(RetrieveRealButtonIndex(_button));
			}

		}

		/// <summary>
		/// Momentum after release: speed along the axis times SpeedModification, capped at
		/// SlidingSpeedLimit, eases to zero over absSpeed / FrictionAfterDragging seconds, e.g. 600
		/// / 1200 = 0.5 s. The slide ends early when speed drops to 1 or below or when isSliding is
		/// cleared. After FocusAfterDraggingWaitTime the last pending call focuses the closest
		/// button, then _callback runs.
		/// </summary>
		protected IEnumerator FinishDragging(Vector2 drag_delta, System.Action _callback = null)
		{
			isSliding = true;
			
			Delegate.SafeCall(onButtonsRequestUpdate, false);

			ReportVisibilityChangeButton();

			ReportButtonsScaleChange();

			Delegate.SafeCall(onButtonsRequestUpdate, true);

			// asume speed decrease linearly
			float transitionTime;
			float absSpeed ;
			bool positive_delta_x_or_y = true;

			if(Controller.IsVerticalScroll && drag_delta.y >= 0 ||
			   !Controller.IsVerticalScroll && drag_delta.x >= 0)
			{
				positive_delta_x_or_y = true;
			}
			else
			{
				positive_delta_x_or_y = false;
			}

			if(Controller.IsVerticalScroll)
			{
				absSpeed = Mathf.Abs(drag_delta.y);
			}
			else
			{
				absSpeed = Mathf.Abs(drag_delta.x);
			}

			absSpeed = absSpeed * SpeedModification;

			if(absSpeed > SlidingSpeedLimit)
			{
				absSpeed = SlidingSpeedLimit;
			}

			transitionTime = 1.0f * (absSpeed / FrictionAfterDragging); // 1.0f should be anything greater than 0, 1.0f is chosen for unity's real time unit standard

			// Each frame moves by speed times the frame time through MoveButtons, so finite-list
			// clamping can clear isSliding and stop the slide.
			for(float timePassed= 0.0f ; timePassed < transitionTime ; timePassed += Time.deltaTime)
			{
				if(!isSliding) // interrupted
				{
					FinishDragging_calledNum--;
					break;
				}
				
				float speed = MathGeneral.SmoothEnd(absSpeed, 0.0f, timePassed / transitionTime);
				
				if(speed <= 1.0f)
				{
					break;
				}
				
				if(!positive_delta_x_or_y)
				{
					speed = -speed;
				}

				if(Controller.IsVerticalScroll)
				{
					MoveButtons(new Vector2(0, speed * Time.deltaTime));
				}
				else
				{
					MoveButtons(new Vector2(speed * Time.deltaTime, 0));
				}

				Delegate.SafeCall(onButtonsRequestUpdate, false);

				ReportVisibilityChangeButton();
				ReportOutOfBoundaryButton();
				ReportButtonsScaleChange();
				ReportButtonsLayers();

				Delegate.SafeCall(onButtonsRequestUpdate, true);

				yield return null;
			}
			
			Delegate.SafeCall(onButtonsRequestUpdate, false);

			ReportVisibilityChangeButton(); 
			ReportOutOfBoundaryButton();
			ReportButtonsScaleChange();
			ReportButtonsLayers();

			Delegate.SafeCall(onButtonsRequestUpdate, true);

			for(float timePassed = 0.0f ; timePassed < FocusAfterDraggingWaitTime ; timePassed += Time.deltaTime)
			{
				yield return null;
			}

			// focus button
			ListScroller_Button targetButton = buttons[0];
			float minDistance_x_or_y;
			
			if(Controller.IsVerticalScroll)
			{
				minDistance_x_or_y = Mathf.Abs(buttons[0].transform.position.y - buttonToSelect_templatePos.y);
			}
			else
			{
				minDistance_x_or_y = Mathf.Abs(buttons[0].transform.position.x - buttonToSelect_templatePos.x);
			}

			// The interrupted path has already decremented once; the <= 0 test with the reset to 0
			// means only the last pending slide starts FocusButton.
			FinishDragging_calledNum--;

         	if(FinishDragging_calledNum <= 0)
			{
				isSliding = false;

				FinishDragging_calledNum = 0;

				StartCoroutine(FocusButton(RetrieveButtonClosest()));
			}

			if(_callback != null)
			{
				_callback();
			}
		}

		// use this to access buttons from outside 
		public ListScroller_Button GetButton(int _idx)
		{
			// _idx is a position in the full list, clones included.
			return Buttons[_idx];
		}

		// Accepted requirement from ListScroller, see ListScroller.cs
		public void ShowButtons()
		{
			// Buttons are copies of an inactive template and so start inactive; the first is
			// treated as focused. Positions were written by CreateButtons, so only visibility,
			// scale and layers are refreshed here.
			foreach(ListScroller_Button button in buttons)
			{
				button.gameObject.SetActive(true);
			}

			currentFocusButton = buttons[0];

			Delegate.SafeCall(onButtonsRequestUpdate, false);

			ReportVisibilityChangeButton();
			ReportButtonsScaleChange();
			ReportButtonsLayers();

			Delegate.SafeCall(onButtonsRequestUpdate, true);

		}
		
		
		/// <summary>
		/// One drag step: move, then visibility, wrap, scale and layers inside an update bracket.
		/// </summary>
		protected void PlayerDragged(Vector2 drag_delta)
		{
			MoveButtons(drag_delta);

			Delegate.SafeCall(onButtonsRequestUpdate, false);

			ReportVisibilityChangeButton();
			ReportOutOfBoundaryButton();
			ReportButtonsScaleChange();
			ReportButtonsLayers();

			Delegate.SafeCall(onButtonsRequestUpdate, true);
		}

		
		/// <summary>
		/// Steps focus one button from the current focus, or from the closest button while nothing
		/// is focused. Without negative order button i sits i spacings along the positive axis, so
		/// _isNext moves to i - 1; negative order flips that. Infinite lists wrap via
		/// MathGeneral.IndexLoop; finite lists ignore a step past either end, e.g. index 0 with
		/// _isNext gives -1 and nothing happens. A forced focus still in flight also blocks the
		/// step.
		/// </summary>
		protected void FocusNextButton(bool _isNext)
		{
			int closestButtonIdx = 0;
			ListScroller_Button closestButton = null;

			if(currentFocusButton == null)
			{
				closestButton = RetrieveButtonClosest();
				closestButtonIdx = buttons.IndexOf(closestButton);
			}
			else
			{
				closestButton = currentFocusButton.GetComponent<ListScroller_Button>();
				closestButtonIdx = buttons.IndexOf(closestButton);
			}

			int idx = 0;

			if(Controller.IsInfiniteLoopList)
			{
				if(_isNext)
				{
					idx = MathGeneral.IndexLoop(buttons.Count, closestButtonIdx, isNegativeOrder ? 1 : -1);
				}
				else
				{
					idx = MathGeneral.IndexLoop(buttons.Count, closestButtonIdx, isNegativeOrder ? -1 : 1);
				}
			}
			else
			{
				if(_isNext)
				{
					idx = closestButtonIdx + (isNegativeOrder ? 1 : -1);
				}
				else
				{
					idx = closestButtonIdx + (isNegativeOrder ? -1 : 1);
				}

				// not allow next member out of boundary
				if(idx >= buttons.Count || idx < 0)
				{
					return;
				}
			}

			if(requestedFocusButton != currentFocusButton && isForceFocusButton) 
			{
				return;
			}

			StartCoroutine(FocusButton(buttons[idx]));
		}
		
		/// <summary>
		/// Keeps one slide running: if one is pending, StopAllCoroutines ends it together with
		/// every other coroutine on this component, such as a FocusButton animation, and the count
		/// restarts before the new slide is counted.
		/// </summary>
		protected void finishDraggingStarts(Vector2 _vector)
		{
			if(FinishDragging_calledNum >= 1)
			{
				StopAllCoroutines();
				FinishDragging_calledNum = 0;
			}

			FinishDragging_calledNum++;
			
			StartCoroutine(FinishDragging(_vector, null));
		}

		// buttonsData.count = 1 and 2 are special circumstances which cause problem when index number rolls back
		// special exception created here
		// do not assign clones when button count = 1, 2 because it makes no sense-
		protected void CreateButtons(List<ListScroller_ButtonData> _buttonsData, System.Action<int, ListScroller_Button> callback = null)
		{
			// assign top buttons and bottom buttons's logical indexes
			if(Controller.IsInfiniteLoopList)
			{
				// For infinite lists indexes up to Count / 2 are laid out from the selection spot
				// in one direction and the rest in the other, so the list surrounds the spot;
				// finite lists, and infinite ones of one or two entries, are laid out in a single
				// run from the spot. Example: 6 entries, spacing d, positive order: indexes 0 to 3
				// at 0, d, 2d, 3d, and indexes 4 and 5 at -2d and -d.
				bottomButtonIndex = (int)(_buttonsData.Count / 2);
				topButtonIndex = MathGeneral.IndexLoop(_buttonsData.Count, bottomButtonIndex, 1);
			}
			else
			{
				// Finite: bottom is the last index and top equals Count, so the split layout is
				// never used for them.
				bottomButtonIndex = _buttonsData.Count - 1;
				topButtonIndex = _buttonsData.Count;
			}
			
			buttons = new List<ListScroller_Button>();
			buttonsLogicalPos = new List<Vector3>();
			
			float distance = distanceBetweenNeighbouringButtons;
			
			// Negative order lays buttons out toward the negative axis.
			if(isNegativeOrder)
			{
				distance = -distance;
			}
			
			if(!Controller.IsInfiniteLoopList || _buttonsData.Count <= 2)
			{
				for(int i = 0 ; i <= bottomButtonIndex ; i++)
				{
					buttons.Add((ListScroller_Button)UnityEngine.Object.Instantiate(templateButton));
					buttonsLogicalPos.Add(Vector3.zero);
					
					buttons[i].transform.SetParent(this.gameObject.transform , false);

					// A clone takes its source from the button already built at the source data's
					// index; clones get no callback in this branch, unlike in the split layout
					// below.
					if(_buttonsData[i] is ListScroller_CloneButtonData)
					{
						buttons[i].AcceptCreateAsClone(buttons[ _buttonsData.IndexOf(((ListScroller_CloneButtonData)_buttonsData[i]).CloneOf) ]);
					}
					else
					{
						buttons[i].AcceptCreation(_buttonsData[i]);

						if(callback != null)
						{
							callback(i, buttons[i]); 
						}
					}
					
					ButtonsLogicalPos[i] = buttonToSelect_templatePos;
					
					if(Controller.IsVerticalScroll)
					{
                        ButtonsLogicalPos[i] = new Vector3(ButtonsLogicalPos[i].x, ButtonsLogicalPos[i].y + distance * i, ButtonsLogicalPos[i].z);
					}
					else
					{
                        ButtonsLogicalPos[i] = new Vector3(ButtonsLogicalPos[i].x + distance * i, ButtonsLogicalPos[i].y, ButtonsLogicalPos[i].z);
					}
				}
			}
			else // Importing Clones
			{
				for(int i = 0 ; i <= bottomButtonIndex ; i++)
				{
					buttons.Add((ListScroller_Button)UnityEngine.Object.Instantiate(templateButton));
					buttonsLogicalPos.Add(Vector3.zero);
					
					buttons[i].transform.SetParent(this.gameObject.transform , false);

					if(_buttonsData[i] is ListScroller_CloneButtonData)
					{
						buttons[i].AcceptCreateAsClone(buttons[ _buttonsData.IndexOf(((ListScroller_CloneButtonData)_buttonsData[i]).CloneOf)]);

						if(callback != null)
						{
							callback(i, buttons[i]); 
						}
					}
					else
					{
						buttons[i].AcceptCreation(_buttonsData[i]);

						if(callback != null)
						{
							callback(i, buttons[i]);
						}
					}
					
					ButtonsLogicalPos[i] = buttonToSelect_templatePos;
					
					if(Controller.IsVerticalScroll)
					{
                        ButtonsLogicalPos[i] = new Vector3(ButtonsLogicalPos[i].x, ButtonsLogicalPos[i].y + distance * i, ButtonsLogicalPos[i].z);
					}
					else
					{
                        ButtonsLogicalPos[i] = new Vector3(ButtonsLogicalPos[i].x + distance * i, ButtonsLogicalPos[i].y , ButtonsLogicalPos[i].z);
					}
				}
				
				// Second run, from topButtonIndex to the end, placed (Count - i) spacings behind
				// the spot; buttons are appended, so buttons[i] is the new one only because
				// topButtonIndex is one past bottomButtonIndex.
				for(int i = topButtonIndex ; i < _buttonsData.Count ; i++)
				{
					buttons.Add((ListScroller_Button)UnityEngine.Object.Instantiate(templateButton));
					buttonsLogicalPos.Add(Vector3.zero);
					
					buttons[i].transform.SetParent(this.gameObject.transform , false);

					if(_buttonsData[i] is ListScroller_CloneButtonData)
					{
						buttons[i].AcceptCreateAsClone(buttons[ _buttonsData.IndexOf(((ListScroller_CloneButtonData)_buttonsData[i]).CloneOf)]);

						if(callback != null)
						{
							callback(i, buttons[i]); 
						}
					}
					else
					{
						buttons[i].AcceptCreation(_buttonsData[i]);

						if(callback != null)
						{
							callback(i, buttons[i]);
						}
					}
					
					ButtonsLogicalPos[i] = buttonToSelect_templatePos;
					
					if(Controller.IsVerticalScroll)
					{
                        ButtonsLogicalPos[i] = new Vector3(ButtonsLogicalPos[i].x, ButtonsLogicalPos[i].y - distance * (_buttonsData.Count - i), ButtonsLogicalPos[i].z);
					}
					else
					{
                        ButtonsLogicalPos[i] = new Vector3(ButtonsLogicalPos[i].x - distance * (_buttonsData.Count - i), ButtonsLogicalPos[i].y, ButtonsLogicalPos[i].z);
					}
				}
			}

			// manage indexes
			if(Controller.IsInfiniteLoopList)
			{
				// Re-points top and bottom at the extreme buttons on the axis: without negative
				// order index Count / 2 holds the largest coordinate and becomes top, and the
				// index after it the smallest; finite lists use 0 and the last index.
				if(isNegativeOrder)
				{
					bottomButtonIndex = (int)(_buttonsData.Count / 2);
					topButtonIndex = MathGeneral.IndexLoop(_buttonsData.Count, bottomButtonIndex, 1);
				}
				else
				{
					bottomButtonIndex = MathGeneral.IndexLoop(_buttonsData.Count, bottomButtonIndex, 1);
					topButtonIndex = (int)(_buttonsData.Count / 2);
				}
			}
			else
			{
				if(isNegativeOrder)
				{
					bottomButtonIndex = buttons.Count - 1;
					topButtonIndex = 0;
				}
				else
				{
					bottomButtonIndex = 0;
					topButtonIndex = buttons.Count - 1;
				}
			}
			
			
			// Transforms get their first positions here, before boundaries and visibility are
			// computed.
			ReportButtonsRealPos();
			
			foreach(ListScroller_Button button in buttons)
			{
				// Each handler captures its own button, so a click reports the button that raised
				// it.
				ListScroller_Button tempBtn = button;

                button.onClick += (GameObject _go) => 
                {
                    handleButtonClicked(tempBtn);
                };
                
                button.onHighlighted += (GameObject _go) => 
                {
                    HandleButtonHighlighted(tempBtn);
                };                              
			}	

			// SetBoundary reads the final top and bottom indexes, so it must follow the
			// re-pointing above.
			SetBoundary();
			ShowButtons();
		}

		/// <summary>
		/// Rebuilds every clone from the current state of its source button, keeping the clone's
		/// logical position and rewiring its handlers, then destroys the old clone. The closing
		/// refresh reapplies visibility, scale and sibling order, which the fresh copies otherwise
		/// take from their sources.
		/// </summary>
		protected void CreateNewClones()
		{
			for(int i = 0 ; i < buttons.Count ; i++)
			{
				if(buttons[i].IsClone)
				{
					ListScroller_Button buttonToBeDestryed = Buttons[i];
					Vector3 pos = ButtonsLogicalPos[i];

					buttons[i] = (ListScroller_Button)UnityEngine.Object.Instantiate(buttonToBeDestryed.ClonedFrom);
				
					buttons[i].transform.SetParent(this.gameObject.transform , false);

					buttons[i].AcceptCreateAsClone(buttonToBeDestryed.ClonedFrom);

					ButtonsLogicalPos[i] = pos;

					ReportButtonsRealPos();

					ListScroller_Button tempBtn = buttons[i];
					
					buttons[i].onClick += (GameObject _go) => 
					{
						handleButtonClicked(tempBtn);
					};
					
					buttons[i].onHighlighted += (GameObject _go) => 
					{
						HandleButtonHighlighted(tempBtn);
					};      
			
					UnityEngine.Object.Destroy(buttonToBeDestryed.gameObject);
				}
			}

			Delegate.SafeCall(onButtonsRequestUpdate, false);

			ReportVisibilityChangeButton();
			ReportButtonsScaleChange();
			ReportButtonsLayers();

			Delegate.SafeCall(onButtonsRequestUpdate, true);
		}

		/// <summary>
		/// With two or fewer serialized rects, all ListScroller_Button children are collected
		/// instead, so at least two must exist. Rect 0 gives the selection spot; rects 0 and 1 give
		/// spacing and direction, isNegativeOrder being true when rect 0 lies above or right of
		/// rect 1. Area bounds are copied when the areas exist, then rect 0 becomes the hidden
		/// template and the others are destroyed.
		/// </summary>
		protected void MemorizeTemplate()
		{
			int index = 0;
			
			if(templateButtonRects.Count <= 2)
			{
				templateButtonRects = new List<RectTransform>();

				Component [] components = this.gameObject.GetComponentsInChildren<ListScroller_Button>();

				foreach(Component component in components)
				{
					templateButtonRects.Add(component.gameObject.GetComponent<RectTransform>());
				}
			}
			
			buttonToSelect_templatePos = templateButtonRects[index].gameObject.transform.position;
			
			if(Controller.IsVerticalScroll)
			{
				distanceBetweenNeighbouringButtons = Mathf.Abs(templateButtonRects[index].position.y - templateButtonRects[index + 1].position.y);
				
				isNegativeOrder = templateButtonRects[index].position.y - templateButtonRects[index + 1].position.y > 0 ;
			}
			else
			{
				distanceBetweenNeighbouringButtons = Mathf.Abs(templateButtonRects[index].position.x - templateButtonRects[index + 1].position.x);
                
				isNegativeOrder = templateButtonRects[index].position.x - templateButtonRects[index + 1].position.x > 0 ;
			}

			if(Controller.VisiblilityChangeArea != null)
			{
				visibilityArea_bottomBoundaryPos = Controller.VisiblilityChangeArea.GetBottomAreaBottomBoundary();
				visibilityArea_topBoundaryPos = Controller.VisiblilityChangeArea.GetTopAreaTopBoundary();
			}

			if(Controller.HighlightArea != null)
			{
				emulating3DArea_bottomBoundaryPos = Controller.HighlightArea.BottomLeftWorldCorner;	
				emulating3DArea_topBoundaryPos = Controller.HighlightArea.TopRightWorldCorner;
			}

			SaveMiddleButtonAsTemplateButton();
			
			HideTemplateButtons();
		}
		
		
		/// <summary>
		/// Moves rect 0 to this object's parent, out of this object's children, and stores it
		/// inactive as the template; those inactive copies are why ShowButtons activates buttons.
		/// </summary>
		protected void SaveMiddleButtonAsTemplateButton()
		{
			int index = 0;
			
			templateButtonRects[index].transform.SetParent(this.transform.parent);
			templateButtonRects[index].gameObject.name =  "TemplateButton";

			templateButton = templateButtonRects[index].gameObject.GetComponent<ListScroller_Button>();
			((ListScroller_Button)templateButton).gameObject.SetActive(false);
		}


		/// <summary>
		/// Object.Destroy removes objects at the end of the frame, so SetPixelNormalizeRatio,
		/// called right after in Set, can still read rect 1's anchored position; the list keeps the
		/// references.
		/// </summary>
		protected void HideTemplateButtons()
		{
			// 0 as template
			for(int i=1 ; i < templateButtonRects.Count ; i++)
			{
				UnityEngine.Object.Destroy(templateButtonRects[i].gameObject);
			}
		}
		
		
		/// <summary>
		/// Infinite lists wrap between the bottom button's position and one spacing past the top
		/// button, a span of Count spacings: positions -200 to 300 with spacing 100 give bounds
		/// -200 and 400. Finite lists push both bounds Count spacings beyond their end buttons.
		/// </summary>
		protected void SetBoundary()
		{
			if(Controller.IsInfiniteLoopList)
			{
				if(Controller.IsVerticalScroll)
				{
					buttonContainer_bottomBoundaryPos_x_or_y = buttonsLogicalPos[BottomButtonIndex].y;
					buttonContainer_topBoundaryPos_x_or_y = buttonsLogicalPos[TopButtonIndex].y + distanceBetweenNeighbouringButtons;
				}
				else
				{
					buttonContainer_bottomBoundaryPos_x_or_y = buttonsLogicalPos[BottomButtonIndex].x;
					buttonContainer_topBoundaryPos_x_or_y = buttonsLogicalPos[TopButtonIndex].x + distanceBetweenNeighbouringButtons;
				}
			}		
			else
			{
				if(Controller.IsVerticalScroll)
				{
					buttonContainer_bottomBoundaryPos_x_or_y = buttonsLogicalPos[BottomButtonIndex].y - distanceBetweenNeighbouringButtons * Buttons.Count;
					buttonContainer_topBoundaryPos_x_or_y = buttonsLogicalPos[TopButtonIndex].y + distanceBetweenNeighbouringButtons * Buttons.Count;
				}
				else
				{
					buttonContainer_bottomBoundaryPos_x_or_y = buttonsLogicalPos[BottomButtonIndex].x - distanceBetweenNeighbouringButtons * Buttons.Count;
					buttonContainer_topBoundaryPos_x_or_y = buttonsLogicalPos[TopButtonIndex].x + distanceBetweenNeighbouringButtons * Buttons.Count;
				}
			}
		}
		
		
		/// <summary>
		/// Factor from input pixels to world distance. Without a camera it is world spacing over
		/// the canvas-local spacing of rects 0 and 1, e.g. 1.0 / 100 = 0.01; with one it is 1 over
		/// the screen length of one world unit along the scroll axis, e.g. 50 pixels gives 0.02.
		/// Both drag paths multiply deltas by it.
		/// </summary>
		protected void SetPixelNormalizeRatio()
		{
			int index = 0;
			
			// For Ui elements like Button. no need to calcute since its no different from parent canvas*********************************************************************
			if(Controller.Cam == null) // we need 2D to speed up calculation 
			{
				if(Controller.IsVerticalScroll)
				{
					pixelNormalizeRatio = DistanceBetweenNeighbouringButtons / Mathf.Abs(templateButtonRects[index].anchoredPosition.y - templateButtonRects[index + 1].anchoredPosition.y);
				}
				else
				{
					pixelNormalizeRatio = DistanceBetweenNeighbouringButtons / Mathf.Abs(templateButtonRects[index].anchoredPosition.x - templateButtonRects[index + 1].anchoredPosition.x);
				}
			
				return;
			}
			// *********************************************************************
			
			Vector3 zero = Controller.Cam.WorldToScreenPoint(new Vector3(0,0,0));
			Vector3 distanceStd;


			if(Controller.IsVerticalScroll)
			{
				distanceStd = Controller.Cam.WorldToScreenPoint(new Vector3(0,1,0));
			}
			else
			{
				distanceStd = Controller.Cam.WorldToScreenPoint(new Vector3(1,0,0));
			}
			
			distanceStd.x = distanceStd.x - zero.x;
			distanceStd.y = distanceStd.y - zero.y;
			distanceStd.z = distanceStd.z - zero.z;
			
			pixelNormalizeRatio = 1.0f / distanceStd.magnitude;
		}

		protected void SetRealTimeNormalizeRatio()
		{
			// 1000 without a camera, otherwise the camera's orthographic size.
			if(Controller.Cam == null)
			{
				realTimeUnitNormalizeRatio = 1000.0f;
				return;
			}
			else
			{
				realTimeUnitNormalizeRatio = Controller.Cam.orthographicSize;
			}
		} // multiply this by time based on pixel (dragging speed etc.) to get std speed

		/// <summary>
		/// Must run before AcceptCreateButtons; MemorizeTemplate sets the spacing that
		/// SetPixelNormalizeRatio divides, so this order is required.
		/// </summary>
		public void Set(ListScroller _listScroller)
		{
			listScroller = _listScroller;
			
			MemorizeTemplate();
			SetPixelNormalizeRatio();
			SetRealTimeNormalizeRatio();
		}

		/// <summary>
		/// When click polishing is on and a touch exists, the clicked button and its list
		/// neighbours on either side are compared with the touch point converted through
		/// Controller.Cam, and the nearest on the axis counts as pressed; ties keep the clicked
		/// one. onButtonClicked fires first; clicking the focused button then fires
		/// onButtonSelected, anything else starts a focus animation toward it.
		/// </summary>
		public void handleButtonClicked(ListScroller_Button _button)
		{            
            if (!isInteractable)
            {
                return;
            }

			int idx;
			
			ListScroller_Button pressed = _button;

			if(Controller.IsPolishingClickPosition == true)
			{
				if(Input.touchCount >= 1)
				{
					Vector3 pos = Controller.Cam.ScreenToWorldPoint(Input.GetTouch(0).position);

					ListScroller_Button [] buttonsAroundClickPos = new ListScroller_Button[3];

					int realIdx = Buttons.IndexOf(_button);

					buttonsAroundClickPos[0] = Buttons[realIdx];

					buttonsAroundClickPos[1] = Buttons[ MathGeneral.IndexLoop(Buttons.Count, realIdx, 1) ];
					buttonsAroundClickPos[2] = Buttons[ MathGeneral.IndexLoop(Buttons.Count, realIdx, -1) ];

					if(Controller.IsVerticalScroll)
					{
						float bestDistance_y = Mathf.Abs(buttonsAroundClickPos[0].transform.position.y - pos.y);

						ListScroller_Button closestButton = buttonsAroundClickPos[0];

						foreach(ListScroller_Button button in buttonsAroundClickPos)
						{
							if(Mathf.Abs(button.transform.position.y - pos.y) < bestDistance_y)
							{
								bestDistance_y = Mathf.Abs(button.transform.position.y - pos.y);
								closestButton = button;
							}
						}

						idx = RetrieveRealButtonIndex(closestButton);
						pressed = closestButton;
					}
					else
					{
						float bestDistance_x = Mathf.Abs(buttonsAroundClickPos[0].transform.position.x - pos.x);
						
						ListScroller_Button closestButton = buttonsAroundClickPos[0];
						
						foreach(ListScroller_Button button in buttonsAroundClickPos)
						{
							if(Mathf.Abs(button.transform.position.x - pos.x) < bestDistance_x)
							{
								bestDistance_x = Mathf.Abs(button.transform.position.x - pos.x);
								closestButton = button;
							}
						}

						idx = RetrieveRealButtonIndex(closestButton);
						pressed = closestButton;
					}
				}
				else // no touch
				{
					idx = RetrieveRealButtonIndex(_button);
				}
			}
			else // nomral
			{
				idx = RetrieveRealButtonIndex(_button);
			}
			
			if(onButtonClicked != null)
			{
				onButtonClicked(idx);
			}

			isPlayerScrolling = false;

			if(currentFocusButton != null && currentFocusButton == pressed)
			{
				if(onButtonSelected != null)
				{
					onButtonSelected(idx);
				}
			}
			else
			{
				ChangeCurrentHighlightButton(null);
				StartCoroutine(FocusButton(pressed));
			}
		}

		public void HandleButtonHighlighted(ListScroller_Button _button)
		{
			// Forwards a button's highlight event with its real index.
			int idx = RetrieveRealButtonIndex(_button);

			if(onButtonHighlighted != null)
			{
				onButtonHighlighted(idx);
			}
		}

		public void AcceptCreateButtons(List<ListScroller_ButtonData> _buttonsData,  System.Action<int, ListScroller_Button> callback = null)
		{
			// Clones are added only for infinite lists with a visibility-change area, whose bounds
			// ReportClonesNeeded uses.
			if(Controller.IsInfiniteLoopList && Controller.VisiblilityChangeArea != null) // new algorithm
			{
				List<ListScroller_ButtonData> newButtonsData = ReportClonesNeeded(_buttonsData);

				CreateButtons(newButtonsData, callback);
			}
			else
			{
				CreateButtons(_buttonsData, callback);
			}
		}

		public void AcceptDestroyButtons()
		{
			DestroyButtons();
		}

		/// <summary>
		/// Focuses whichever copy of the button at _buttonIndex is nearest the spot. A forced focus
		/// still running blocks it; otherwise _isForceFocus decides whether this animation ignores
		/// later requests and drags. A call with only an index binds to the overload below, which
		/// leaves the force flag unchanged.
		/// </summary>
		public void AcceptFocusButton(int _buttonIndex, bool _isForceFocus = true, bool _isCloneFocusable=true)
		{
			ListScroller_Button button = RetrieveCloneClosest(buttons[_buttonIndex]);

			if(requestedFocusButton != currentFocusButton && isForceFocusButton == true)
			{
				return;
			}

			isForceFocusButton = _isForceFocus;

			StartCoroutine(FocusButton(button));
		}

		/// <summary>
		/// Same as above without touching isForceFocusButton, so its current value applies to this
		/// animation.
		/// </summary>
		public void AcceptFocusButton(int _buttonIndex)
		{
			ListScroller_Button button = RetrieveCloneClosest(buttons[_buttonIndex]);
			
			if(requestedFocusButton != currentFocusButton && isForceFocusButton == true) 
			{
				return;
			}

			StartCoroutine(FocusButton(button));
		}


		/// <summary>
		/// The flag is set before FocusNextButton checks it, so a forced step is refused while
		/// another forced focus is in flight, a non-forced step passes, and setting it false also
		/// lets the running animation be interrupted.
		/// </summary>
		public void AcceptFocusNextButton(bool _isNext, bool _isForceFocus = true)
		{
			isForceFocusButton = _isForceFocus;

			FocusNextButton(_isNext);
		}

		public void AcceptFocusButtonImmediately(int _buttonIndex)
		{
			// Jumps without animation to the nearest copy of the button at _buttonIndex.
			ListScroller_Button button = RetrieveCloneClosest( buttons[_buttonIndex] );
			
			FocusImmediately(button);
		}


		public void AcceptCreateNewClones()
		{
			CreateNewClones();
		}

		/// <summary>
		/// Per-frame drag input. Before the first real move, deltas mostly across the scroll axis
		/// are ignored, e.g. (5, 3) on a vertical list. While the DragAnalyser's frame count is
		/// within ShortDragMaxFrameNum, deltas are only collected, and a running slide is stopped
		/// when their average on the axis is at most DragMinSpeed; after that the buttons follow
		/// the finger.
		/// </summary>
		public void PlayerDragging(Vector2 touchesDelta)
		{
            if (!isInteractable)
            {
                return;
            }

			if(buttons.Count == 1)
			{
				return;
			}

			if(isTightDragging == false)
			{
				if(Controller.IsVerticalScroll && Mathf.Abs(touchesDelta.y) < Mathf.Abs(touchesDelta.x) ||
				   !Controller.IsVerticalScroll && Mathf.Abs(touchesDelta.x) < Mathf.Abs(touchesDelta.y))
				{
					return;
				}
			}

            Delegate.SafeCall(onStartScrolling);
			
			// Makes any non-forced focus animation stop on its next frame.
			isPlayerScrolling = true;

			if(dragAnalyser == null)
			{
				dragAnalyser = new DragAnalyser(touchesDelta, 3);
			}
			else
			{
				dragAnalyser.AddFrameDelta(touchesDelta);
			}

			float drag_x_or_y;

			if(Controller.IsVerticalScroll)
			{
				drag_x_or_y = touchesDelta.y;
			}
			else
			{
				drag_x_or_y = touchesDelta.x;
			}

			// keep dragging speed in normalized constant  ****  // check until passed 3 frames
			if(dragAnalyser.Frame > ShortDragMaxFrameNum || dragAnalyser.StartTime - Time.time > ShortDragTime)
			{
				isSliding = false;
			}
			else
			{
				if(isSliding == true)
				{
					if(Controller.IsVerticalScroll && Mathf.Abs(dragAnalyser.RetrieveAverageFrameDelta().y) <= DragMinSpeed ||
					   !Controller.IsVerticalScroll && Mathf.Abs(dragAnalyser.RetrieveAverageFrameDelta().x) <= DragMinSpeed)
					{
						isSliding = false;
					}
				}

				return;
			}
			
			ChangeCurrentHighlightButton(null);

			// Clamps the raw pixel delta to plus or minus DraggingSpeedLimit before converting:
			// with a limit of 50 and a ratio of 0.01, a delta of 80 moves 0.5 world units.
			if(drag_x_or_y >= 0.0f)
			{
				if(drag_x_or_y > DraggingSpeedLimit) // input speed limit to be in normalizing ratio
				{
					drag_x_or_y = DraggingSpeedLimit;
				}
			}
			else
			{
				if(drag_x_or_y < -DraggingSpeedLimit) // input speed limit to be in normalizing ratio
				{
					drag_x_or_y = -DraggingSpeedLimit;
				}
			}

			// With no focus, FocusNextButton starts from the closest button.
			currentFocusButton = null;
			
			isTightDragging = true;

			if(Controller.IsVerticalScroll)
			{
				PlayerDragged(new Vector2(0, drag_x_or_y * PixelNormalizeRatio));
			}
			else
			{
				PlayerDragged(new Vector2(drag_x_or_y * PixelNormalizeRatio, 0));
			}

			return;
		}


		/// <summary>
		/// Release. After a real drag, the analyser's sample total delta over sample time,
		/// converted to world units, starts a slide. Otherwise the buttons never moved: without an
		/// analyser nothing happens; with one, total magnitude over elapsed time gives a speed
		/// signed by the axis direction of the total delta.
		/// </summary>
		public void PlayerEndDragging(Vector2 touchesDelta)
		{
            if (!isInteractable)
            {
                return;
            }

			if(buttons.Count == 1)
			{
				return;
			}

			if(isTightDragging)
			{
				isPlayerScrolling = false;
				isTightDragging = false;

				float distance_y_or_x;

				if(Controller.IsVerticalScroll)
				{
					distance_y_or_x = dragAnalyser.RetrieveSampleTotalDelta().y;
					finishDraggingStarts(new Vector2(0, distance_y_or_x / dragAnalyser.RetrieveSampleTime() * PixelNormalizeRatio));
				}
				else
				{
					distance_y_or_x = dragAnalyser.RetrieveSampleTotalDelta().x;
					finishDraggingStarts(new Vector2(distance_y_or_x / dragAnalyser.RetrieveSampleTime() * PixelNormalizeRatio, 0));
				}

				dragAnalyser = null;
				return;
			}

			if(isForceFocusButton)
			{
				return;
			}

			if(isSliding && dragAnalyser == null)
			{
				isSliding = false;
			}

			isPlayerScrolling = false;

			float distance = 0;
			float speed = 0;

			if(dragAnalyser == null)
			{
				if(Controller.IsVerticalScroll && (Mathf.Abs(touchesDelta.y) < DragMinSpeed || Mathf.Abs(touchesDelta.y) < Mathf.Abs(touchesDelta.x)) ||
				   !Controller.IsVerticalScroll && (Mathf.Abs(touchesDelta.x) < DragMinSpeed || Mathf.Abs(touchesDelta.x) < Mathf.Abs(touchesDelta.y)))
				{
					return;
				}
			}

			if(dragAnalyser == null)
			{
				return;
			}
			
			dragAnalyser.AddFrameDelta(touchesDelta);

			distance = dragAnalyser.TotalMagnitude;
			speed = distance / (Time.time - dragAnalyser.StartTime);
			
			if(Controller.IsVerticalScroll && dragAnalyser.TotalDelta.y >= 0.0f ||
			   !Controller.IsVerticalScroll && dragAnalyser.TotalDelta.x >= 0.0f)
			{
				// positive
			}
			else
			{
				if(speed > 0.0f)
				{
					speed = -speed;
				}
			}
			
			distance = Mathf.Abs(distance);
			
			dragAnalyser = null;
			
			ChangeCurrentHighlightButton(null);

			
			// Example with SlideMinDistance 50: a 30-pixel drag whose axis total is negative gives
			// a negative speed, so with no slide running focus steps via FocusNextButton(false),
			// forced so later requests wait; during a slide the same drag starts a new slide
			// instead.
			if(distance >= SlideMinDistance && isForceFocusButton == false) 
			{
				if(Controller.IsVerticalScroll)
				{
					finishDraggingStarts(new Vector2(0, speed * PixelNormalizeRatio));
				}
				else
				{
					finishDraggingStarts(new Vector2(speed * PixelNormalizeRatio, 0));
				}
				return;
			}
			else
			{
				if(isSliding == false)
				{
					if(speed >= 0.0f)
					{
						if(isForceFocusButton == false)
						{
							isForceFocusButton = true;
							FocusNextButton(true);
							return;
						}
					}
					else
					{
						if(isForceFocusButton == false)
						{
							isForceFocusButton = true;
							FocusNextButton(false);
							return;
						}
					}
				}

				if(isForceFocusButton == false)
				{
					if(Controller.IsVerticalScroll)
					{
						finishDraggingStarts(new Vector2(0, speed * PixelNormalizeRatio));
					}
					else
					{
						finishDraggingStarts(new Vector2(speed * PixelNormalizeRatio, 0));
					}
					return;
				}
			}
		}

		public void AcceptResetItemsPos()
		{
			// Reapplies logical positions to transforms, including the 3D emulation mapping.
			ReportButtonsRealPos();
		}

        // delegate function to register user-defined script
        // on clicking the focused button
        public Delegate.IntDelegate onButtonSelected;

        // on Clicked Button
        public Delegate.IntDelegate onButtonClicked;

        // when button is focused
        public Delegate.IntDelegate onButtonFocused;

        // when button is highlighted, distinctly different from focused button
        public Delegate.IntDelegate onButtonHighlighted;

        // on Request Buttons Update
        public Delegate.BooleanDelegate onButtonsRequestUpdate;

        // on button closest to edge is changed 
        public Delegate.IntDelegate onButtonClosestChanged;

        // on scrolling start
        public Delegate.VoidDelegate onStartScrolling;

        // on buttons move
        public Action<Vector3> onButtonsMove;
	}
}
