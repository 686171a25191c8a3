/*
 * Presents a carousel of 3D car models paired with a scroller of spec cells. SetPartsData places
 * the cars in a row from focusCarPoint, positions the camera and links the accelerometer to the
 * camera swinger. Set fills each cell and keeps the car models moving in step with the cells,
 * wrapping them around at the ends. Dragging the analog control, or calling SelectNextCar or
 * SelectPrevCar, moves the cells. The IsMoving setter disables the buttons while cells move and
 * re-enables them once a cell is focused. The select button sends the focused index through
 * onSelectCar.
 */
using UnityEngine;
using System;

using Twitchy;
using Twitchy.Animation;
using Twitchy.UI;
using Twitchy.Math;
using Twitchy.Localization;

public class FirstCarSelectPanel : NewPlayerPanel
{
	/// <summary>
	/// Taken from the focused cell index when select is clicked, and reset to 0 on entry.
	/// </summary>
	protected int selectedCarPackIdx;
	protected bool isMoving;

	public UIAnalogControl ac_carPackSelectPanel;
	public float[] targetRotateValue;

	protected DragAnalyser dragAnalyser;

	[SerializeField]
	protected Vector2 carDataDisplayAnimPos;
	[SerializeField]
	protected Vector2 carAnimPos;
	[SerializeField]
	protected Vector2 carShadowAnimPos;
	[SerializeField]
	protected Vector3 nextSelectableCarOffsetPoint;
	[SerializeField]
	protected Transform focusCarPoint;
	[SerializeField]
	protected Transform camPoint;

	public UITextBox titleBox;
	public UITextBox[] dataBoxAry;

	private ObjectWithCamersPoint obj_selectedCarPack;

	protected ModelCarUIInterface[] selectableCars;
	protected CarSpecs[] selectableCarSpecs;

	protected string[] carNameKey;

	[SerializeField]
	protected Twitchy.TwitchyScroller carDataCellContainer;
	[SerializeField]
	protected TwitchyAccelerometer accelerometer;

	Camera main3dCam;

	public Action<int> onSelectCar;

	[SerializeField]
	protected float dragSpeedMultiply = 3;

	/// <summary>
	/// The setter calls AtCarScrolling or AtCarFocused only when the value changes. Code that
	/// writes isMoving directly skips those button updates.
	/// </summary>
	protected bool IsMoving
	{
		get
		{
			return isMoving;
		}
		set
		{
			if(isMoving == value)return;

			isMoving = value;

			if(isMoving)
			{
				AtCarScrolling();
			}
			else
			{
				AtCarFocused();
			}
		}
	}

	public Vector3 NextSelectableCarOffsetPoint
	{
		get { return nextSelectableCarOffsetPoint; }
	}

	public void SelectNextCar()
	{
		IsMoving = true;
		// Sets IsMoving first so the buttons lock, then requests focus one index forward using
		// MathGeneral.IndexLoop over the cell count. The callback clears IsMoving, which
		// re-enables the buttons.
		carDataCellContainer.SetRequestedFocusButtonIndex(
			MathGeneral.IndexLoop(carDataCellContainer.Items.Count,
			                      carDataCellContainer.RequestedFocusButtonIndex,
			                      1),
			()=>{IsMoving = false;});
	}

	public void SelectPrevCar()
	{
		IsMoving = true;
		// Same as SelectNextCar, but with a step of -1.
		carDataCellContainer.SetRequestedFocusButtonIndex(
			MathGeneral.IndexLoop(carDataCellContainer.Items.Count,
			                      carDataCellContainer.RequestedFocusButtonIndex,
			                      -1),
			()=>{IsMoving = false;});
	}
	
	protected void enableOrDisableSelectBtn(bool _isEnable)
	{		
		internalButtonAry[0].Btn.enabled = _isEnable;
		internalButtonAry[0].TwitchyChangerAry[0].RequestedStateIndex = _isEnable ? 1 : 0;
	}
	protected void AtCarScrolling()
	{
		for(int i = 0; i < internalButtonAry.Length; ++i)
		{
			// Stops at the first button whose requested state is already 0 and leaves the
			// remaining buttons as they are.
			if(internalButtonAry[i].TwitchyChangerAry[0].RequestedStateIndex == 0)
			{
				return;
			}
			internalButtonAry[i].Btn.enabled = false;
			internalButtonAry[i].TwitchyChangerAry[0].RequestedStateIndex = 0;
		}
	}
	protected void AtCarFocused()
	{
		for(int i = 0; i < internalButtonAry.Length; ++i)
		{
			internalButtonAry[i].Btn.enabled = true;
			internalButtonAry[i].TwitchyChangerAry[0].RequestedStateIndex = 1;
		}
	}
	private void OnDragCarPack(Vector2 delta)
	{
		// Drags are ignored while a snap or selection move is running.
		if(!IsMoving)
		{
			// The first move event creates the analyser, and later events add their delta to it. A
			// non-null analyser is how OnEndDragCarPack knows that a drag happened.
			if(dragAnalyser == null)
			{
				dragAnalyser = new DragAnalyser(delta);
			}
			else
			{
				dragAnalyser.AddFrameDelta(delta);
			}
			
			AtCarScrolling();
			
			float ratio = MainUIController.Instance.PixelRatio;
			
			// The cells move by delta.x × PixelRatio × dragSpeedMultiply. For example, delta 10
			// with ratio 2 and multiplier 3 moves them 60 units.
			float moveValue = delta.x * ratio;
			moveValue *= dragSpeedMultiply;
			carDataCellContainer.AcceptMoveItemsInLocalSpace(new Vector3(moveValue, 0f, 0f), false);
		}
	}
	
	private void OnEndDragCarPack(Vector2 delta)
	{
		// A move-end with no move before it does nothing.
		if(dragAnalyser == null)return;
		
		IsMoving = true;
		// After a drag, the cells snap to the item closest to focus. The buttons stay locked until
		// the snap callback clears IsMoving.
		carDataCellContainer.SetRequestedFocusButtonIndex(carDataCellContainer.GetClosestItemIdx(), () =>
		{
			IsMoving = false;
		});

		this.dragAnalyser = null;
	}

	protected override void Set()
	{
		base.Set();
		
		this.internalButtonAry[0].onClick = (GameObject go)=>
		{
			if(onSelectCar != null)
			{
				selectedCarPackIdx = carDataCellContainer.CurrentFocusButtonIndex;

				onSelectCar(selectedCarPackIdx);
			}
		};
		
		carDataCellContainer.AcceptSet();
		carDataCellContainer.onItemMove = (Vector3 _velocity) =>
		{
			// Converts cell movement into car movement: the velocity measured in cell spacings,
			// times the car offset. For example, velocity 50 with a spacing of 100 and an offset x
			// of 4 moves each car 2 units.
			float moveValue = _velocity.x / carDataCellContainer.AverageDistanceBetweenItems.x * NextSelectableCarOffsetPoint.x;

			for(int i = 0; i < selectableCars.Length; ++i)
			{
				selectableCars[i].transform.position +=  new Vector3(moveValue, 0f, 0f);

				// Wraps cars inside a fixed window around world x = 0. With 5 cars, half is 2 and
				// halfAdjust is 3. With an offset of 4, a car at x ≥ 12 moves back 20, and a car
				// below -8 moves forward 20, which keeps every car within [-8, 12).
				int half = selectableCars.Length / 2;
				int halfAdjust = half + (selectableCars.Length % 2);
				if(selectableCars[i].transform.position.x >= Mathf.Abs(NextSelectableCarOffsetPoint.x * halfAdjust))
				{
					selectableCars[i].transform.position -= new Vector3(Mathf.Abs(NextSelectableCarOffsetPoint.x) * (half + halfAdjust), 0f, 0f);
				}
				else if(selectableCars[i].transform.position.x < -Mathf.Abs(NextSelectableCarOffsetPoint.x * half))
				{
					selectableCars[i].transform.position += new Vector3(Mathf.Abs(NextSelectableCarOffsetPoint.x) * (half + halfAdjust), 0f, 0f);
				}
			}
		};

		// Loops over dataBoxAry.Length, so Items, carNameKey and selectableCarSpecs each need at
		// least that many entries.
		for(int i = 0; i < dataBoxAry.Length; ++i)
		{
			carDataCellContainer.Items[i].GetComponent<SelectCarPanel_CarDataDisplay>().Set(TwitchyDynamicLocalizer.Get(carNameKey[i]), selectableCarSpecs[i]);
		}
	}

	protected override void OnEnable ()
	{
		base.OnEnable ();

		// Drag listeners are added on enable and removed on disable, so drags are only handled
		// while the panel is active.
		ac_carPackSelectPanel.AddMoveListener(this.OnDragCarPack);
		ac_carPackSelectPanel.AddMoveEndListener(this.OnEndDragCarPack);
	}
	
	protected override void OnDisable ()
	{
		base.OnDisable ();

		// Returns the main camera swinger to its reset state when the panel is disabled.
		MainUIController.Instance.MainCameraSwinger.Reset();

		ac_carPackSelectPanel.RemoveMoveListener(this.OnDragCarPack);
		ac_carPackSelectPanel.RemoveMoveEndListener(this.OnEndDragCarPack);

	}

	public void setPositionCamera(Camera _camera3D)
	{
		_camera3D.transform.position = camPoint.position;
		_camera3D.transform.eulerAngles = camPoint.eulerAngles;
	}

	public void setSelectableCars(string[] _carNameKeys, ModelCarUIInterface[] _selectableCars, CarSpecs[] _carSpecs)
	{
		carNameKey = _carNameKeys;
		selectableCarSpecs = _carSpecs;
		selectableCars = _selectableCars;

		carDataCellContainer.SetItemsCount(_selectableCars.Length);

		for(int i = 0; i < selectableCars.Length; ++i)
		{
			// Car i is placed at focusCarPoint + i × offset. With an offset of (4,0,0), the cars
			// sit 0, 4, 8 and so on from the focus point, all facing the same way.
			selectableCars[i].transform.position = focusCarPoint.position + (i * nextSelectableCarOffsetPoint);
			selectableCars[i].transform.eulerAngles = focusCarPoint.eulerAngles;
			selectableCars[i].Swinger.AcceptReset();
		}

		MainUIController.Instance.MainCameraSwinger.AcceptSet();
		accelerometer.onAccelerometerValueChange = (Vector3 _vector) => 
		{
			for(int i =0; i < this.selectableCars.Length; ++i)
			{
				Vector3 finalAcceleroVector = Vector3.zero;

				// The accelerometer's x is rotated by the negative of each car's yaw. The negated
				// x of the result is then passed to the camera swinger's position.
				Vector2 convertedVector2 = VectorCollection.RotateVector2(new Vector2(_vector.x, 0f), -(selectableCars[i].transform.rotation.eulerAngles.y));
				finalAcceleroVector.x = -convertedVector2.x;
				finalAcceleroVector.z = convertedVector2.y;

				MainUIController.Instance.MainCameraSwinger.DelegatePosValue(finalAcceleroVector.x);
			}
		};
	}
	
	public void SetPartsData(string[] _carNameKeys,
	                         ModelCarUIInterface[] _selectableCars,
	                         CarSpecs[] _carSpecs,
	                         Camera _camera)
	{
		setSelectableCars(_carNameKeys, _selectableCars, _carSpecs);
		setPositionCamera(_camera);

		// Writes the backing field so that no button changes fire during setup. The enter
		// animation later clears it through IsMoving.
		isMoving = true;

		ReportSet();

		carDataCellContainer.AcceptResetItemsVisualPos();

		((TwitchyTransformDynamic)selectableCars[carDataCellContainer.CurrentFocusButtonIndex].Anims[1]).SetDefaultStateAsCurrent();

		// carAnimPos and carDataDisplayAnimPos hold grid coordinates as a Vector2, and are cast to
		// int to pick a slot.
		panelChangeAnimationController.LayeredAnimations[(int)carAnimPos.x, (int)carAnimPos.y] = selectableCars[carDataCellContainer.CurrentFocusButtonIndex].Anims[1];
		panelChangeAnimationController.LayeredAnimations[(int)carDataDisplayAnimPos.x, (int)carDataDisplayAnimPos.y] = carDataCellContainer.Items[carDataCellContainer.GetClosestItemIdx()].GetComponent<TwitchyCustomLineAnimation>();
		panelChangeAnimationController.LayeredAnimations[(int)carDataDisplayAnimPos.x, (int)carDataDisplayAnimPos.y].AcceptReset();
		
		for(int i = 0; i < selectableCars.Length; ++i)
		{
			// The focused car's model object is added to every car's swinger before each swinger
			// is reset.
			selectableCars[i].Swinger.Items.Add(selectableCars[carDataCellContainer.CurrentFocusButtonIndex].car.gameObject);
			selectableCars[i].Swinger.AcceptReset();
		}
	}
			
	public override void PlayViewEnterAnimation (Action _callback)
	{
		isMoving = true;
		
		// All buttons are disabled at once with their visual state set to 0. They are re-enabled
		// only after the enter animation finishes.
		for(int i = 0; i < internalButtonAry.Length; ++i)
		{
			internalButtonAry[i].Btn.enabled = false;
			internalButtonAry[i].TwitchyChangerAry[0].CurrentStateIndex = 0;
		}
		
		selectedCarPackIdx = 0;
		
		enableOrDisableSelectBtn(false);
		
		System.Action action = ()=>
		{
			// isMoving is true at this point, so this assignment runs AtCarFocused. The call after
			// it enables the buttons again.
			IsMoving = false;
			AtCarFocused();

			if(_callback != null)
			{
				_callback();
			}
		};
		
		base.PlayViewEnterAnimation(action);
	}
	
	public override void PlayViewLeaveAnimation (Action _callback)
	{
		((TwitchyTransformDynamic)selectableCars[carDataCellContainer.CurrentFocusButtonIndex].Anims[1]).SetDefaultStateAsCurrent();
		
		panelChangeAnimationController.LayeredAnimations[(int)carAnimPos.x, (int)carAnimPos.y] = selectableCars[carDataCellContainer.CurrentFocusButtonIndex].Anims[1];

		panelChangeAnimationController.LayeredAnimations[(int)carDataDisplayAnimPos.x, (int)carDataDisplayAnimPos.y] = carDataCellContainer.Items[carDataCellContainer.GetClosestItemIdx()].GetComponent<TwitchyCustomLineAnimation>();
		panelChangeAnimationController.LayeredAnimations[(int)carDataDisplayAnimPos.x, (int)carDataDisplayAnimPos.y].AcceptReset();
		
		enableOrDisableSelectBtn(false);
		base.PlayViewLeaveAnimation(_callback);
	}
}
