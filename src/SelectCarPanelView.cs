/*
 * Drives a car-selection panel in which a horizontally scrolling strip of data cards, a row of
 * number dots, shadow objects and a separate 3D car list (`carList`) are kept on the same index.
 * Setup runs in steps: `SetPartsData` supplies `carList`, then `AcceptSetCarDataCells`,
 * `AcceptSetNumberDots` and `AcceptSetCarShadows` build the children, since the later steps and
 * every handler read `carList`. `Set` ties strip movement to `carList.FreeMove`. The next and
 * previous buttons, or a drag, move the strip, and `AtCarScrolling` locks the internal buttons
 * while it moves. When the strip settles, `AtCarFocused` selects the car, unlocks the buttons,
 * updates the dots and arrows, and raises `onTargetCar`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SelectCarPanelView : UIPanelView
{
	#region Interface Events

	/// <summary>
	/// Raised with `carList.SelectedCarIdx` when a drag ends having travelled less than 10 units in
	/// total, so a tap on the strip counts as choosing the shown car.
	/// </summary>
	public Action<int> onSelectCar;
	/// <summary>
	/// Raised with the focused index each time the strip settles on a card, and also when `carList`
	/// reports that its own movement has ended.
	/// </summary>
	public Action<int> onTargetCar;

	#endregion

	#region UI

	[SerializeField] protected SelectCarPanel_CarDataDisplay pfb_carDataCell;
	[SerializeField] protected Twitchy.UI.TwitchyImageColorDynamic pfb_numberDot;
	[SerializeField] protected GameObject pfb_carShadow;

	public Text txt_name;
	public Text txt_lv;
	public Text txt_rpm;
	public Text txt_wt;
	public Text txt_torq;
	public Text txt_mah;
	
	public AbilityGraph ag_CarAbility;

	public Button btn_next;
	public Button btn_prev;
	public GameObject[] go_carDragPanelAry;

	#endregion

	#region Core

	/// <summary>
	/// Row in `LayeredAnimations` that holds the car's animation (cell 0) and its shadow's
	/// animation (cell 1) for the enter and leave animations.
	/// </summary>
	[SerializeField] protected int carAnimLayerLvl;
	/// <summary>
	/// Row in `LayeredAnimations` whose cell 2 holds the focused data card's line animation.
	/// </summary>
	[SerializeField] protected int carDataCellAnimLayerLvl = 1;

	protected Dictionary <string ,Dictionary <string, string>> carsDatas;

	[SerializeField] protected Twitchy.TwitchyScroller carDataCellContainer;
	[SerializeField] protected GameObject numberDotsContainer;

	protected List <SelectCarPanel_CarDataDisplay> carDataCell;
	protected List <Twitchy.UI.TwitchyImageColorDynamic> numberDots;
	protected List <GameObject> carShadows;

	public CarSelectList carList;

	private bool dragging;
	/// <summary>
	/// Sum of the raw `delta.x` values over one drag gesture, reset to 0 when the drag ends.
	/// </summary>
	private float totalDrag;

	#endregion

	#region Getter / Setter

	/// <summary>
	/// The strip's focus index doubles as the car index, because the cards, dots and shadows are
	/// all created in the same order.
	/// </summary>
	public int CurrentSelectedCarIndex
	{
		get{ 
			return carDataCellContainer.CurrentFocusButtonIndex;
		}
		set{
			carDataCellContainer.CurrentFocusButtonIndex = value;
		}
	}

	#endregion

	#region InternalEvent
	/// <summary>
	/// Only the dot at the strip's requested index is moved to state 1 through
	/// `RequestedStateIndex`; every other dot has `CurrentStateIndex` forced straight to 0.
	/// </summary>
	protected void ReportNumberDotSelected()
	{
		for (int i = 0; i < numberDots.Count; i++)
		{
			if (i == carDataCellContainer.RequestedFocusButtonIndex)
			{
				numberDots[i].RequestedStateIndex = 1;
			}
			else
			{
				numberDots[i].CurrentStateIndex = 0;
			}
		}
	}

	/// <summary>
	/// Hides an arrow at either end of the strip: its colour is requested to state 0, and only once
	/// that finishes is its enable changer set to 0. Otherwise the arrow is re-enabled and
	/// requested back to state 1. With a single card, both arrows hide.
	/// </summary>
	protected void ReportNoMoreNextCar()
	{
		//Check prev car exists
		if (carDataCellContainer.CurrentFocusButtonIndex == 0)
		{
			//don't allow change if there is no car
			btn_prev.GetComponent<Twitchy.UI.TwitchyImageColorDynamic>().AcceptSetRequestedStateIndex(0, 
			                                                                                          delegate()
			                                                                                          {
				btn_prev.GetComponent<Twitchy.UI.TwitchyGOEnableChanger>().CurrentStateIndex = 0;
			});
		}
		else
		{
			btn_prev.GetComponent<Twitchy.UI.TwitchyGOEnableChanger>().CurrentStateIndex = 1;
			btn_prev.GetComponent<Twitchy.UI.TwitchyImageColorDynamic>().RequestedStateIndex = 1;
		}

		// Check next car exists
		if (carDataCellContainer.CurrentFocusButtonIndex == carDataCellContainer.Items.Count - 1)
		{
			//don't allow change if there is no car
			btn_next.GetComponent<Twitchy.UI.TwitchyImageColorDynamic>().AcceptSetRequestedStateIndex(0, 
			                                                                                          delegate()
			                                                                                          {
				btn_next.GetComponent<Twitchy.UI.TwitchyGOEnableChanger>().CurrentStateIndex = 0;
			});
		}
		else
		{
			btn_next.GetComponent<Twitchy.UI.TwitchyGOEnableChanger>().CurrentStateIndex = 1;
			btn_next.GetComponent<Twitchy.UI.TwitchyImageColorDynamic>().RequestedStateIndex = 1;
		}
	}

	#endregion

	#region InternalEvents

	/// <summary>
	/// Advances `carList` first, then requests the next card, clamped to the last one. For example,
	/// with 3 cards and requested index 2, 3 is not below 3, so index 2 is requested again. That
	/// still registers `AtCarFocused`, so the buttons unlocked afterwards are not left locked.
	/// </summary>
	public void SelectNextCar()
	{
		carList.SelectNextCar();

		// Check carDataCell has more cell for next.
		if (carDataCellContainer.RequestedFocusButtonIndex + 1 < carDataCellContainer.Items.Count)
		{
			carDataCellContainer.SetRequestedFocusButtonIndex(carDataCellContainer.RequestedFocusButtonIndex + 1, AtCarFocused);
		}
		else
		{
			carDataCellContainer.SetRequestedFocusButtonIndex(carDataCellContainer.RequestedFocusButtonIndex, AtCarFocused);
		}

		AtCarScrolling();
	}

	/// <summary>
	/// Mirrors `SelectNextCar`: at index 0 the same index is requested again, so `AtCarFocused`
	/// still runs.
	/// </summary>
	public void SelectPreviousCar()
	{
		carList.SelectPrevCar();

		// Check carDataCell has more cell for previous.
		if (carDataCellContainer.RequestedFocusButtonIndex - 1 >= 0)
		{
			carDataCellContainer.SetRequestedFocusButtonIndex(carDataCellContainer.RequestedFocusButtonIndex -1, AtCarFocused);
		}
		else
		{
			carDataCellContainer.SetRequestedFocusButtonIndex(carDataCellContainer.RequestedFocusButtonIndex, AtCarFocused);
		}

		AtCarScrolling();
	}

	/// <summary>
	/// Locks every internal button while the strip moves. Buttons whose first changer is already
	/// requested at 0 are skipped, so the transition is not requested again on every drag frame.
	/// </summary>
	protected void AtCarScrolling()
	{
		for (int i = 0; i < internalButtonAry.Length; i++)
		{
			if (internalButtonAry[i].TwitchyChangerAry[0].RequestedStateIndex == 0) continue;

			internalButtonAry[i].Btn.enabled = false;
			internalButtonAry[i].TwitchyChangerAry[0].RequestedStateIndex = 0;
		}
	}

	/// <summary>
	/// Completion callback for each focus request on the strip. It syncs `carList` to the settled
	/// card before unlocking the buttons and refreshing the dots and arrows.
	/// </summary>
	protected void AtCarFocused()
	{	
		carList.SelectCar(carDataCellContainer.CurrentFocusButtonIndex);

		for (int i = 0; i < internalButtonAry.Length; i++)
		{
			internalButtonAry[i].Btn.enabled = true;
			internalButtonAry[i].TwitchyChangerAry[0].RequestedStateIndex = 1;
		}

		ReportNumberDotSelected();

		ReportNoMoreNextCar();

		if (onTargetCar != null)
		{
			onTargetCar(carDataCellContainer.CurrentFocusButtonIndex);
		}
	}

	bool draged;

	/// <summary>
	/// Converts the pointer's pixel delta into world units for the UI camera: twice the
	/// orthographic size divided by the pixel height gives world units per pixel. For example, size
	/// 5 and height 1000 give 0.01, so a 30-pixel drag times 2 moves the strip 0.6 units.
	/// </summary>
	void OnDragCarList(Vector2 delta)
	{
		// Check the cars are dragging
		if (dragging == false)
		{
			draged = true;
			totalDrag += delta.x;
			float orthoPerPixelScale = MainUIController.Instance.FrontUICanvas.worldCamera.orthographicSize * 2 / MainUIController.Instance.FrontUICanvas.worldCamera.pixelHeight;
			float dragScaledValue = delta.x * orthoPerPixelScale * dragMultiplier;
			carDataCellContainer.AcceptMoveInLocalSpace(new Vector3(dragScaledValue, 0, 0));
			AtCarScrolling();
		}
	}

	public float dragValueToNext = 50;
	/// <summary>
	/// Scales drag distance so the strip moves faster than the pointer.
	/// </summary>
	protected float dragMultiplier = 2;

	/// <summary>
	/// Ends a drag: less than 10 units of total travel counts as a tap and raises `onSelectCar`
	/// without moving the strip. Otherwise the strip snaps to the nearest card and `AtCarFocused`
	/// runs when it arrives. `totalDrag` is cleared on both paths so the next gesture starts from
	/// 0.
	/// </summary>
	void OnEndDragCarList(Vector2 delta)
	{
		if (Mathf.Abs(totalDrag) < 10)
		{
			totalDrag = 0;
			if (onSelectCar != null)
			{
				onSelectCar((int)carList.SelectedCarIdx);
			}
			return;
		}

		int closestItemIdx = carDataCellContainer.GetClosestItemIdx();
		carDataCellContainer.SetRequestedFocusButtonIndex(closestItemIdx, AtCarFocused);

		totalDrag = 0;
	}

	void HandleOnListMoveEnd(int selected)
	{
		if (onTargetCar != null)
		{
			onTargetCar(selected);
		}
	}

	/// <summary>
	/// Puts the panel on a given car without scrolling. It cancels all running LeanTween tweens,
	/// selects the car in `carList`, hides the arrows at the list ends and sets the dots directly.
	/// The arrows are only hidden here, never re-shown; `ReportNoMoreNextCar` does that on the next
	/// focus.
	/// </summary>
	public virtual void SelectStartCar(int value)
	{
		LeanTween.cancelAll (false);

		carList.SelectCar(value);

		if (carList.SelectedCarIdx == 0)
		{
			btn_prev.GetComponent<Twitchy.UI.TwitchyImageColorDynamic>().AcceptSetRequestedStateIndex(0, 
			                                                                                          delegate()
			                                                                                          {
				btn_prev.GetComponent<Twitchy.UI.TwitchyGOEnableChanger>().CurrentStateIndex = 0;
			});
		}

		if (carList.SelectedCarIdx == carList.Length - 1)
		{
			//don't allow change if there is no car
			btn_next.GetComponent<Twitchy.UI.TwitchyImageColorDynamic>().AcceptSetRequestedStateIndex(0, 
			                                                                                          delegate()
			                                                                                          {
				btn_next.GetComponent<Twitchy.UI.TwitchyGOEnableChanger>().CurrentStateIndex = 0;
			});
		}

		for (int i = 0; i < numberDots.Count; ++i)
		{
			if ( i == value )
			{
				numberDots[i].CurrentStateIndex = 1;
			}
			else
			{
				numberDots[i].CurrentStateIndex = 0;
			}
		}
	}

	#endregion

	#region internalMethods

	/// <summary>
	/// Sets the internal buttons straight to state 1, then links strip movement to the 3D list. A
	/// strip shift is divided by the card spacing and multiplied by the camera-point spacing, with
	/// the sign flipped: moving the strip -2 with spacing 4 gives ratio 0.5, so the list moves half
	/// a camera point. With one car or none, the list is not moved.
	/// </summary>
	protected override void Set()
	{
		for(int i = 0; i < internalButtonAry.Length; ++i)
		{
			internalButtonAry[i].TwitchyChangerAry[0].CurrentStateIndex = 1;
		}

		carDataCellContainer.onItemMove = delegate( Vector3 _vector ) {
			if( carList.Cars.Count <= 1 )
				return;
			
			var ratio = -_vector.x / carDataCellContainer.AverageDistanceBetweenItems.x;
			var space = ratio * carList.DistanceBetweenCamPoints;

			carList.FreeMove( space );
		};

		base.Set();
	}

	/// <summary>
	/// Must run before the other setup methods. Each call adds another `HandleOnListMoveEnd`
	/// subscription to the list it is given.
	/// </summary>
	public void SetPartsData(CarSelectList _carList, Dictionary <string ,Dictionary <string, string>> _carsDatas)
	{
		carsDatas = _carsDatas;

		carList = _carList;
		carList.targetCamObject = Camera.main.gameObject;
		carList.onListMoveEnd += HandleOnListMoveEnd;
	}


	/// <summary>
	/// Click listeners are cleared before they are added, so enabling the panel again does not
	/// stack duplicate next and previous handlers.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();

		for (int i = 0; i < go_carDragPanelAry.Length; ++i)
		{
			var eventTrigger = DragDropEventListener.Get(go_carDragPanelAry[i]);

			eventTrigger.onDrag += OnDragCarList;
			eventTrigger.onEndDrag += OnEndDragCarList;
		}

		btn_next.onClick.RemoveAllListeners();
		btn_prev.onClick.RemoveAllListeners();

		btn_next.onClick.AddListener(
			delegate()
			{
				SelectNextCar();
			}
		);

		btn_prev.onClick.AddListener(
			delegate()
			{
				SelectPreviousCar();
			}
		);
	}

	/// <summary>
	/// Destroys the shadows and removes them from the strip's `Movers` first, so the strip no
	/// longer moves destroyed objects. `AcceptSetCarShadows` has to run again after the panel is
	/// re-enabled.
	/// </summary>
	protected override void OnDisable()
	{
		base.OnDisable();

		for (int i = 0; i < go_carDragPanelAry.Length; ++i)
		{
			var eventTrigger = DragDropEventListener.Get(go_carDragPanelAry[i]);
			
			eventTrigger.onDrag -= OnDragCarList;
			eventTrigger.onEndDrag -= OnEndDragCarList;
		}

		if (carShadows != null)
		{
			for (int i = 0; i < carShadows.Count; ++i)
			{
				carDataCellContainer.Movers.Remove(carShadows[i]);
				Destroy (carShadows[i]);
			}
			carShadows.Clear();
		}
	}

	public void ShowCarListVisible(bool isVisible)
	{
		carList.gameObject.SetActive(isVisible);
		gameObject.SetActive(isVisible);
	}

	public void SetCarDetails()
	{

	}

	public void SetCarAbilityGraph()
	{

	}

	/// <summary>
	/// Builds one card per entry in the player's car list, parented without keeping world position,
	/// and fills each card from its `RaceCarData`. The layout receives the cards' GameObjects,
	/// `AtCarFocused` is subscribed (again on each call), and the strip is deployed focused on
	/// index 0.
	/// </summary>
	public void AcceptSetCarDataCells()
	{
		carDataCell = new List<SelectCarPanel_CarDataDisplay>();

		int diff = carList.Cars.Count - GameDataManager.PlayerDataManager.CarListCount();
		for ( int i = 0; i < diff; ++i )
		{

		}

		var carlist = GameDataManager.PlayerDataManager.CarList;
		for ( int i = 0; i < carlist.Count; ++i)
		{
			RaceCarData raceCarData = GameDataManager.PlayerDataManager.GetRaceCarData(carlist[i]);

			carDataCell.Add((SelectCarPanel_CarDataDisplay)Instantiate(pfb_carDataCell));
			carDataCell[i].transform.SetParent(carDataCellContainer.transform, false);
			carDataCell[i].AcceptDisplayValues(raceCarData);
		}

		List <GameObject> carDataCellObjAry = carDataCell.ConvertAll<GameObject>(Twitchy.ObjHandler.ObjHandler.RetrieveGameObject);
		carDataCellContainer.GetComponent<Twitchy.TwitchyLayout>().AcceptSetItems(carDataCellObjAry);
		carDataCellContainer.onItemFocused += AtCarFocused;
		carDataCellContainer.AcceptDeploy(carDataCellObjAry, 0);
	}

	/// <summary>
	/// Creates one dot per car, all at state 0, then sets the selected car's dot to 1. With no
	/// cars, or a selected index out of range, the last indexing throws.
	/// </summary>
	public void AcceptSetNumberDots()
	{
		numberDots = new List<Twitchy.UI.TwitchyImageColorDynamic>();
		for (int i = 0; i < carList.Cars.Count; ++i)
		{
			numberDots.Add((Twitchy.UI.TwitchyImageColorDynamic)Instantiate(pfb_numberDot));
			numberDots[i].transform.SetParent(numberDotsContainer.transform, false);
			numberDots[i].CurrentStateIndex = 0;
		}
		numberDots[carList.SelectedCarIdx].CurrentStateIndex = 1;
	}

	/// <summary>
	/// Each shadow goes onto the background canvas and into the strip's `Movers`, so it scrolls
	/// with the cards. It is offset by i times the average world spacing between cards; for
	/// example, the third shadow sits two spacings along.
	/// </summary>
	public void AcceptSetCarShadows()
	{
		carShadows = new List<GameObject>();
		Vector3 carAxesSpacing = pfb_carShadow.transform.TransformVector(carDataCellContainer.AvarageWorldDistanceBetweenItems);
		for (int i = 0; i < carList.Cars.Count; ++i)
		{
			carShadows.Add(((GameObject)Instantiate(pfb_carShadow)));
			MainUIController.Instance.BackgroundController.AcceptAddGOToBackCanvas(carShadows[i]);
			carDataCellContainer.Movers.Add(carShadows[i]);
			carShadows[i].transform.position += (float)i * carDataCellContainer.AvarageWorldDistanceBetweenItems;
		}
	}

	/// <summary>
	/// Fills the animation grid for the focused index: the car's first animation and the shadow's
	/// line animation go in `carAnimLayerLvl` cells 0 and 1, and the card's line animation goes in
	/// `carDataCellAnimLayerLvl` cell 2.
	/// </summary>
	public virtual void SetAnimations()
	{
		panelChangeAnimationController.LayeredAnimations[carAnimLayerLvl, 0] = carList.Cars[carDataCellContainer.CurrentFocusButtonIndex].Anims[0];
		panelChangeAnimationController.LayeredAnimations[carAnimLayerLvl, 1] = (Twitchy.TwitchyAnimation) carShadows[carDataCellContainer.CurrentFocusButtonIndex].GetComponent<Twitchy.Animation.TwitchyCustomLineAnimation>();
		
		panelChangeAnimationController.LayeredAnimations[carDataCellAnimLayerLvl, 2] = (Twitchy.TwitchyAnimation)carDataCellContainer.Items[carDataCellContainer.CurrentFocusButtonIndex].GetComponent<Twitchy.Animation.TwitchyCustomLineAnimation>();
	}

	public override void PlayViewEnterAnimation(Action callback)
	{
		base.PlayViewEnterAnimation (callback);
	}

	/// <summary>
	/// Fills the same cells as `SetAnimations` and resets each animation before the base leave
	/// animation plays them.
	/// </summary>
	public override void PlayViewLeaveAnimation(Action callback)
	{
		//Set
		panelChangeAnimationController.LayeredAnimations[carAnimLayerLvl, 0] = carList.Cars[carDataCellContainer.CurrentFocusButtonIndex].Anims[0];
		panelChangeAnimationController.LayeredAnimations[carAnimLayerLvl, 0].AcceptReset();
		panelChangeAnimationController.LayeredAnimations[carAnimLayerLvl, 1] = (Twitchy.TwitchyAnimation) carShadows[carDataCellContainer.CurrentFocusButtonIndex].GetComponent<Twitchy.Animation.TwitchyCustomLineAnimation>();
		panelChangeAnimationController.LayeredAnimations[carAnimLayerLvl, 1].AcceptReset();

		panelChangeAnimationController.LayeredAnimations[carDataCellAnimLayerLvl, 2] = (Twitchy.TwitchyAnimation)carDataCellContainer.Items[carDataCellContainer.CurrentFocusButtonIndex].GetComponent<Twitchy.Animation.TwitchyCustomLineAnimation>();
		panelChangeAnimationController.LayeredAnimations[carDataCellAnimLayerLvl, 2].AcceptReset();

		base.PlayViewLeaveAnimation (callback);
	}

	/// <summary>
	/// Leave animation without the car or shadow: after `AcceptSetCellNum(0, 0)`, only the focused
	/// card's line animation is placed, at [0, 0], and cell 2 of the card layer is cleared.
	/// </summary>
	public void PlayViewLeaveAnimationWithoutCar(Action callback)
	{
		//Set
		panelChangeAnimationController.LayeredAnimations.AcceptSetCellNum(0, 0);
		panelChangeAnimationController.LayeredAnimations[0, 0] = (Twitchy.TwitchyAnimation)carDataCellContainer.Items[carDataCellContainer.CurrentFocusButtonIndex].GetComponent<Twitchy.Animation.TwitchyCustomLineAnimation>();
		panelChangeAnimationController.LayeredAnimations[0, 0].AcceptReset();

		panelChangeAnimationController.LayeredAnimations[carDataCellAnimLayerLvl, 2] = null;

		base.PlayViewLeaveAnimation (callback);
	}
	#endregion

}
