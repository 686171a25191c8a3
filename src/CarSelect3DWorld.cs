/*
 * Builds and runs a 3D car-selection scene: one model car per data entry, plus add-car slots, is
 * laid out on a square spiral grid. A screen pair object is moved and rotated so the selection
 * frame lands on whichever object is focused. Tap, drag, flick and pinch-end handlers all feed the
 * Focus coroutine and FocusImmediately, which recolor the frame, record the focused grid cell and
 * raise the car-focused or slot-focused callbacks. Each object's cell is kept as a "column,row"
 * string in a two-way map, and flicks use it to step to a neighbor.
 * AcceptStartSquareSpiralBasedWorld has to run before any handler, since the handlers read the
 * car, slot and grid maps it fills.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using TouchScript;
using TouchScript.Gestures;

using Twitchy.Math;
using Twitchy.Iterators;
using Twitchy.Animation;
using Twitchy.WorldDynamic;
using Twitchy.CoreUI.Basic;

public class CarSelect3DWorld : UIWorld<CarSelect3DWorld> {
	[SerializeField]float spiral_startSize = 1;
	[SerializeField]float spiral_cycleGrowthRate = 1;
	[SerializeField]float spiral_distanceBetweenCar = 100;

	/// <summary>
	/// Grid spacing: x is the world distance between columns, and y is the world distance between
	/// rows along z.
	/// </summary>
	[SerializeField]Vector2 carsPosDeltaBasedOnSquare;
	/// <summary>
	/// Seconds a Focus glide lasts; the curve maps the elapsed fraction 0–1 to the fraction of the
	/// path covered.
	/// </summary>
	[SerializeField]float focusCarAnimTime = 0.2f;

	[SerializeField]AnimationCurve focusCarAnimCurve;

	[SerializeField]GameObject pfb_carSelectFrame;
	[SerializeField]ModelCar pfb_visualCar;
	[SerializeField]CarSelect3DWorld_VisualCarObjInterface pfb_visualCarObjInterface;
	[SerializeField]CarSelect3DWorld_AddCarSlotObj pfb_addCarSlotObj;

	[SerializeField]
	Transform carSelectFramePoint;
	public Transform CarSelectFramePoint { get{ return carSelectFramePoint; } }

	[SerializeField]
	Vector3 visualCarInterfacePosDelta;

	/// <summary>
	/// Camera zoom stops: HandleScaleEnd snaps the camera anim to the nearest one, and the first
	/// and last stops bound the elastic zones next to the two border points.
	/// </summary>
	[SerializeField]Transform[] worldCamScalingPoints;
	[SerializeField]int defaultWorldCamScalingPoint = 0;
	[SerializeField]Transform worldCamClosetBorderPoint;
	[SerializeField]Transform worldCamFurthestBorderPoint;
	/// <summary>
	/// Local position of the default scaling point, set in Set; every zoom ratio is a camera local
	/// x divided by its x, so that x must not be zero.
	/// </summary>
	Vector3 worldCamUnitVector;
	[SerializeField]float scalingCoolDownTime = 0.5f;

	/// <summary>
	/// World units moved along the camera's forward axis per unit of pinch scale change.
	/// </summary>
	[SerializeField]float scallingMultiplier = 100;
	[SerializeField]AnimationCurve worldCamBorderElasticity;

	int squareSize;


	[SerializeField]
	GameObject worldPlane;
	[SerializeField]
	GameObject dragPlane;
	[SerializeField]
	GameObject container;

	[SerializeField]
	Camera worldCamera;
	[SerializeField]
	TwitchyTransformDynamic worldCameraAnim;
	[SerializeField]
	GameObject screenPair;
	[SerializeField]
	GameObject carSelectFrame;
	/// <summary>
	/// Two-way map between a car's creation index and its world object; index i matches carsIDs[i].
	/// </summary>
	TwitchyBiDictionary<int, CarSelect3DWorld_VisualCarObjInterface> visualCars = new TwitchyBiDictionary<int, CarSelect3DWorld_VisualCarObjInterface>();


	Dictionary<string, Dictionary<string,string>> carsDatas; // car's id
	/// <summary>
	/// Car id to index in carsIDs and visualCars; filled in CreateVisualCars, where Add throws on a
	/// duplicate id.
	/// </summary>
	Dictionary<string, int> carsIDsIdxsPair;
	// For finding of world object of the car
	List<string> carsIDs;


	int focusedCarIdx;

	/// <summary>
	/// Grid cell of the focused object, parsed back from its columnRow key in FocusImmediately;
	/// flick steps are taken from here.
	/// </summary>
	int currentFocusColumnNo;
	int currentFocusRowNo;
	/// <summary>
	/// Two-way map between a "column,row" key and the world object at that cell, filled by the
	/// spiral layout.
	/// </summary>
	TwitchyBiDictionary<string, CarSelect3DWorld_WorldObject> columnRow = new TwitchyBiDictionary<string, CarSelect3DWorld_WorldObject>();

	CarSelect3DWorld_WorldObject currentFocusedWorldObj;

	/// <summary>
	/// Input guards: taps are ignored while any of these is set, and drags while scaling or cooling
	/// down.
	/// </summary>
	bool isFocusing = false;
	bool isDragging = false;
	bool isScaling = false;
	bool isScalingCoolDown = false;
	public Action<string> onCarFocused;
	public Action<string> onCarSelected;
	public Action<int> onAddCarSlotFocused;
	public Action onAddCar;
	/// <summary>
	/// Last drag hit on the drag plane, plus the selection frame position before the latest move;
	/// together they turn pointer motion into a pan.
	/// </summary>
	Vector3 lastPressedPoint;
	Vector3 lastSelectFramePos;
	/// <summary>
	/// False between drags, so the first drag frame only records a hit point instead of jumping
	/// from a stale one.
	/// </summary>
	bool isLastFramePressed = false;

	public Action<int> onScalingCompleted; // idx of scaling point
	public Action onScalingStarted;

	public Action onMoving;


	/// <summary>
	/// Shifts the screen pair by the given world offset, first storing where the frame was so drag
	/// code can subtract the frame's own displacement.
	/// </summary>
	void MoveCameraSelectionFramePair(Vector3 _speed){
		lastSelectFramePos = carSelectFrame.transform.position;
		screenPair.transform.position += _speed;
	}

	/// <summary>
	/// Index of the car nearest the selection frame by squared distance (same order as true
	/// distance); ties keep the lower index, and at least one car must exist.
	/// </summary>
	int RetrieveClosestCarIndex(){
		int idx = 0;
		float lastDistance = (carSelectFrame.transform.position - visualCars.GetFromValue(0).transform.position).sqrMagnitude;
		for(int i = 1; i < visualCars.Count; i++){
			float crrDistance = (carSelectFrame.transform.position - visualCars.GetFromValue(i).transform.position).sqrMagnitude;
			if(crrDistance < lastDistance){
				lastDistance = crrDistance;
				idx = i;
			}
		}
		return idx;
	}

	string RetrieveColumnRowString(int _columnNo, int _rowNo){
		return _columnNo.ToString() + "," + _rowNo.ToString();
	}

	#region Return Addable Objs

	/// <summary>
	/// Like RetrieveClosestCarIndex, but also weighs add-car slots and returns the object; a slot
	/// wins only when strictly closer than every car, and addCarSlots must already be built by the
	/// spiral layout.
	/// </summary>
	CarSelect3DWorld_WorldObject RetrieveClosestFocusable(){
		
		float lastDistance = (carSelectFrame.transform.position - visualCars.GetFromValue(0).transform.position).sqrMagnitude;
		CarSelect3DWorld_WorldObject closestObj = visualCars.GetFromValue(0);

		for(int i = 1; i < visualCars.Count; i++){
			float crrDistance = (carSelectFrame.transform.position - visualCars.GetFromValue(i).transform.position).sqrMagnitude;
			if(crrDistance < lastDistance){
				lastDistance = crrDistance;
				closestObj = visualCars.GetFromValue(i);
			}
		}

		for(int i = 0; i < addCarSlots.Count; i++){
			float crrDistance = (carSelectFrame.transform.position - addCarSlots[i].transform.position).sqrMagnitude;
			if(crrDistance < lastDistance){
				lastDistance = crrDistance;
				closestObj = addCarSlots[i];
			}
		}

		return closestObj;
	}
	#endregion

	/// <summary>
	/// Animated focus: works out the offset, then each frame rotates the pair toward the target
	/// rotation and moves it by only the part of the eased path gained since the last frame.
	/// </summary>
	IEnumerator Focus(CarSelect3DWorld_WorldObject _worldObj, Action _callback = null){
		isFocusing = true;

		Vector3 deltaToMove = Vector3.zero;

		// trick for getting quaternion
		Quaternion screenPairStartQuaternion = screenPair.transform.rotation;
			// The gap is measured with the pair already at the target rotation, as it will be at
			// the end, and the start rotation is then restored; only x and z are moved, never y.
			Quaternion screenPairTargetQuaternion = _worldObj.transform.rotation;
			screenPair.transform.rotation = screenPairTargetQuaternion;
			deltaToMove.x = _worldObj.SelectFramePoint.position.x - carSelectFrame.transform.position.x;
			deltaToMove.z = _worldObj.SelectFramePoint.position.z - carSelectFrame.transform.position.z;
		screenPair.transform.rotation = screenPairStartQuaternion;

		float timePassed = 0;
		Vector3 lastMovedDelta = Vector3.zero;
		while(timePassed < focusCarAnimTime){
			// completionRatio stays below 1 inside the loop, so the last step falls short and
			// FocusImmediately below snaps the pair the rest of the way. Example: time 0.2 and
			// elapsed 0.1 give ratio 0.5 fed to the curve.
			float completionRatio = timePassed/focusCarAnimTime;
			float runRatio = focusCarAnimCurve.Evaluate(completionRatio);
			Vector3 movedDelta = Vector3.Lerp(Vector3.zero, deltaToMove, runRatio);
			screenPair.transform.rotation = Quaternion.Lerp(screenPairStartQuaternion, screenPairTargetQuaternion, runRatio);

			// Only the change since the last frame is applied, because
			// MoveCameraSelectionFramePair moves relative to the current position.
			Vector3 currentDelta = movedDelta - lastMovedDelta;
			lastMovedDelta = movedDelta;
			MoveCameraSelectionFramePair(currentDelta);

			yield return null;
			timePassed += Time.deltaTime;
		}

		// Cleared before the snap, so callbacks fired from FocusImmediately run with isFocusing
		// false.
		isFocusing = false;

		FocusImmediately(_worldObj);

		if(_callback != null)
			_callback();
	}

	/// <summary>
	/// Keeps isScalingCoolDown set for scalingCoolDownTime seconds after a pinch ends, counted from
	/// frame deltas, which blocks taps and drags meanwhile.
	/// </summary>
	IEnumerator scalingCoolDown(){
		isScalingCoolDown = true;
		float startTime = 0;
		float timePassed = 0;
		while(timePassed < scalingCoolDownTime){
			yield return null;
			timePassed += Time.deltaTime;
		}
		isScalingCoolDown = false;
	}

	/// <summary>
	/// Snaps the pair onto an object and records it as focused; returns at once when the frame is
	/// null, as after AcceptEndWorld, or when the object is null.
	/// </summary>
	void FocusImmediately(CarSelect3DWorld_WorldObject _worldObj){
		if(carSelectFrame == null || _worldObj == null)
			return;
		Vector3 deltaToMove = Vector3.zero;

		// trick for getting quaternion
		screenPair.transform.rotation = _worldObj.transform.rotation;
		deltaToMove.x = _worldObj.SelectFramePoint.position.x - carSelectFrame.transform.position.x;
		deltaToMove.z = _worldObj.SelectFramePoint.position.z - carSelectFrame.transform.position.z;

		// The rotation is set first, so the measured gap already holds for the final rotation and
		// one move lands the frame.
		MoveCameraSelectionFramePair(deltaToMove);

		lastSelectFramePos = carSelectFrame.transform.position;
		currentFocusedWorldObj = _worldObj;
		// Cars turn the frame to color state 1 and report their id; add-car slots use state 2 and
		// report 0.
		if(_worldObj is CarSelect3DWorld_VisualCarObjInterface){
			focusedCarIdx = visualCars.GetToValue((CarSelect3DWorld_VisualCarObjInterface)_worldObj);
			AtFocused(true);

			currentFocusedWorldObj = _worldObj;

			if(this.onCarFocused != null)
				this.onCarFocused(carsIDs[focusedCarIdx]);
		}
		else if(_worldObj is CarSelect3DWorld_AddCarSlotObj){
			AtFocused(false);

			if(this.onAddCarSlotFocused != null)
				this.onAddCarSlotFocused(0);
		}

		// Reverse lookup of the cell key: "-1,0" gives column -1 and row 0. The object must be
		// present in columnRow.
		string[] cnr = columnRow.GetToValue(_worldObj).Split(',');
		currentFocusColumnNo = Convert.ToInt32(cnr[0]);
		currentFocusRowNo = Convert.ToInt32(cnr[1]);
	}

	/// <summary>
	/// Called when the pair starts moving: fires onMoving and resets the frame color to state 0,
	/// writing the state only when it differs.
	/// </summary>
	void AtMoving(){
		if(onMoving != null)
			onMoving();

		if(carSelectFrame != null)
			if(carSelectFrame.GetComponent<TwitchyMaterialColorDynamic>().RequestedStateIndex != 0)
				carSelectFrame.GetComponent<TwitchyMaterialColorDynamic>().RequestedStateIndex = 0;
	}
	/// <summary>
	/// Color state 1 marks a focused car and 2 a focused slot; this method also writes only on
	/// change.
	/// </summary>
	void AtFocused(bool _isFocusCar = false){
		if(_isFocusCar){
			if(carSelectFrame.GetComponent<TwitchyMaterialColorDynamic>().RequestedStateIndex != 1)
				carSelectFrame.GetComponent<TwitchyMaterialColorDynamic>().RequestedStateIndex = 1;
		}
		else{
			if(carSelectFrame.GetComponent<TwitchyMaterialColorDynamic>().RequestedStateIndex != 2)
				carSelectFrame.GetComponent<TwitchyMaterialColorDynamic>().RequestedStateIndex = 2;
		}
	}

	/// <summary>
	/// Makes one interface object and model car per data entry, in the dictionary's enumeration
	/// order, which fixes each car's index in carsIDs, carsIDsIdxsPair and visualCars.
	/// </summary>
	void CreateVisualCars(Action _carsCreatedCallback){
		int idx = 0;
		carsIDs = new List<string>();
		carsIDsIdxsPair = new Dictionary<string, int>();
		foreach(KeyValuePair<string, Dictionary<string, string>> carData in carsDatas){
			Dictionary<string, object> carPartData = GameDataManager.PlayerDataManager.ToCarPartDict(carData.Value);
			// The part data needs a string under "carId"; a repeated id makes Dictionary.Add
			// throw.
			carsIDsIdxsPair.Add((string)carPartData["carId"], carsIDs.Count);
			carsIDs.Add((string)carPartData["carId"]);
			ModelCar car = (ModelCar)GameObject.Instantiate(pfb_visualCar);
			CarSelect3DWorld_VisualCarObjInterface interf = GameObject.Instantiate(pfb_visualCarObjInterface) as CarSelect3DWorld_VisualCarObjInterface;
			interf.transform.SetParent(container.transform);
			interf.VisualCar_ = car;
			car.transform.SetParent(interf.transform);
			// The car sits inside the interface, offset by visualCarInterfacePosDelta on top of
			// its local position.
			car.transform.localPosition += visualCarInterfacePosDelta;
			visualCars.Add(idx, interf);
			idx++;
			// Copy of the already advanced idx, so each callback keeps its own 1-based number;
			// capturing idx directly would give every lambda the final count.
			int createdIdx = idx;
			Action<int> whenAllCarsCreated = (int _idx) => {
				// Only the callback numbered carsDatas.Count, for the last car made, reports
				// creation, and it does so when that car's setup finishes. With no entries it
				// never reports.
				if(_idx == carsDatas.Count){
					if(_carsCreatedCallback != null)
						_carsCreatedCallback();
					atVisualCarCreated();
				}
			};

			CarManager.SetupRaceCar(car, carPartData, (string carName) => {
				whenAllCarsCreated(createdIdx);
			});
		}
	}

	void atVisualCarCreated(){
	}

	/// <summary>
	/// Row-major fill of a squareSize by squareSize grid from the origin; once the cars run out,
	/// each inner loop stops at its first cell.
	/// </summary>
	void PositionCarsBasedOnSquare(){
		int crrIdx = 0;
		for(int _rowIdx = 0; _rowIdx < squareSize; _rowIdx++){
			for(int _columnIdx = 0; _columnIdx < squareSize; _columnIdx++){
				if(crrIdx < carsDatas.Count){

				}
				else{
					break;
				}
				visualCars.GetFromValue(crrIdx).transform.position = new Vector3(
					carsPosDeltaBasedOnSquare.x*_columnIdx,
					0,
					carsPosDeltaBasedOnSquare.y*_rowIdx
				);
				crrIdx++;
			}
		}
	}

	List<CarSelect3DWorld_AddCarSlotObj> addCarSlots; 
	/// <summary>
	/// Lays out the cars, followed by _addCarSlotNum new add-car slots, along a square spiral
	/// around cell (0,0), and records each cell in columnRow. Starting at (0,-1) with direction 3,
	/// (0,+1), the cells run (0,0), (1,0), (1,-1), (0,-1), (-1,-1), (-1,0), (-1,1), (0,1), (1,1),
	/// (2,1). Example: 3 cars and 1 slot put the slot at (0,-1).
	/// </summary>
	void PositionCarsBasedOnSquareSpiral(int _addCarSlotNum = 1){
		addCarSlots = new List<CarSelect3DWorld_AddCarSlotObj>();
		int carNumber = carsDatas.Count+_addCarSlotNum;
		// (1, 0), (0, -1), (-1, 0), (0, 1);
		int directionPos = 3;
		int cnt = 0;

		int[,] directionMatrix = new int[,]{
			{1, 0},
			{0, -1},
			{-1, 0},
			{0, 1}
		};

		int columnNo = 0;
		int rowNo = -1;

		// Number of steps in each direction for each cycle in the cycle
		int stepsIncreaseCurrentCycle = 0;
		for (int i = 0; i < carNumber;i++) {

			// position of the car
			columnNo += directionMatrix[directionPos, 0];
			rowNo += directionMatrix[directionPos, 1];

			// set new position for the car object
			CarSelect3DWorld_WorldObject worldObj = null;
			if(i < carsDatas.Count){
				worldObj = visualCars.GetFromValue(i);
				worldObj.transform.position = new Vector3(
					carsPosDeltaBasedOnSquare.x*columnNo,
					0,
					carsPosDeltaBasedOnSquare.y*rowNo
				);
			}
			else{
				CarSelect3DWorld_AddCarSlotObj addCarSlot = GameObject.Instantiate(pfb_addCarSlotObj) as CarSelect3DWorld_AddCarSlotObj;
				addCarSlots.Add(addCarSlot);
				addCarSlot.transform.SetParent(container.transform);

				addCarSlot.AddCarSlot.AcceptStartCrossGlowing();

				worldObj = addCarSlot;

				// Slots keep the local y they have after parenting, instead of the cars' y of 0.
				worldObj.transform.position = new Vector3(
					carsPosDeltaBasedOnSquare.x*columnNo,
					addCarSlot.transform.localPosition.y,
					carsPosDeltaBasedOnSquare.y*rowNo
				);
			}

			columnRow.Add(RetrieveColumnRowString(columnNo, rowNo), worldObj);

			// Proceed next step in loop
			cnt++;

			// Time to change the direction ?
			if (directionPos == 0)
			{
				if (cnt >= stepsIncreaseCurrentCycle)
				{
					cnt = 0;
					directionPos = 1;
				}
			}
			else if (directionPos == 1)
			{
				if (cnt >= stepsIncreaseCurrentCycle)
				{
					cnt = 0;
					stepsIncreaseCurrentCycle++;
					directionPos = 2;
				}
			}
			else if (directionPos == 2)
			{
				if (cnt >= stepsIncreaseCurrentCycle)
				{
					cnt = 0;
					directionPos = 3;
				}
			}
			else if (directionPos == 3)
			{
				if (cnt >= stepsIncreaseCurrentCycle)
				{
					cnt = 0;
					stepsIncreaseCurrentCycle++;
					directionPos = 0;
				}
			}
		}
	}

	/// <summary>
	/// Registers the frame's first material with its color animator and starts it in state 1, the
	/// focused-car color.
	/// </summary>
	void SetScreenPair(){
		// material of the first mat would be locked unless [materials] is using
		carSelectFrame.GetComponent<TwitchyMaterialColorDynamic>().Mats.Add(carSelectFrame.renderer.materials[0]);
		carSelectFrame.GetComponent<TwitchyMaterialColorDynamic>().CurrentStateIndex = 1;
	}
	#region Dragging

	/// <summary>
	/// When set, tapping the focused car no longer raises onCarSelected; focusing still works.
	/// </summary>
	public bool DisableSelect { get{ return disableSelect; } set{ disableSelect = value; } }
	bool disableSelect = false;
	/// <summary>
	/// Collects per-frame drag deltas for one drag; it is created on the first drag frame and
	/// dropped at drag end.
	/// </summary>
	DragAnalyser dragAnalyser;
	/// <summary>
	/// A drag counts as a flick when it is shorter than shortDragMaxTime seconds with a total delta
	/// of at least strongShortDragMinMagnitude; degreeOffset turns its angle before it is split
	/// into eight directions.
	/// </summary>
	[SerializeField]float shortDragMaxTime = 0.2f;
	[SerializeField]float strongShortDragMinMagnitude = 500;
	[SerializeField]float degreeOffset = -12.5f;

	#endregion

	/// <summary>
	/// Keeps only the instance that becomes the singleton and destroys the game object of any
	/// other.
	/// </summary>
	void Awake(){
		if(this.EstablishTwitchySingleton(this)){
		}
		else{
			GameObject.Destroy(this.gameObject);
		}

		ReportSet();
	}

	#region Override Methods

	protected override void Set () {
		// Uses the default scaling point as the yardstick for all zoom ratios in HandleScaled.
		worldCamUnitVector = worldCamScalingPoints[defaultWorldCamScalingPoint].transform.localPosition;
		base.Set ();
	}

	#endregion
	#region Event Handlers
	/// <summary>
	/// A tap on an unfocused car or slot glides to it; a tap on the one already focused selects the
	/// car or asks to add one.
	/// </summary>
	public void HandleTapped(object sender, EventArgs e, TapGesture _tapGest){
		if(isFocusing || isDragging || isScaling || isScalingCoolDown)
			return;
		if(PopupController.IsShowingPopup)
			return;

		if (Input.touchCount > 1) { // Check because of TouchScript flaw
			return;
		}

		Ray ray = new Ray();
		if (Input.touchCount > 0) { 
			ray = this.worldCamera.ScreenPointToRay(_tapGest.ScreenPosition);
		} else {
			ray = this.worldCamera.ScreenPointToRay(Input.mousePosition );
		}

		RaycastHit hit;
		// The cast length is ten times the camera height.
		if(Physics.Raycast( ray, out hit, worldCamera.transform.position.y*10 )){
			// Cars are told apart by sharing the game object name of the first car, since all are
			// made from one prefab; slots likewise match the first slot's name.
			if( ( hit.collider.gameObject ).name == ( visualCars.GetFromValue(0).gameObject ).name ){
				CarSelect3DWorld_VisualCarObjInterface visualCarObjInterface = hit.collider.gameObject.GetComponent<CarSelect3DWorld_VisualCarObjInterface>();
				int carIdx = visualCars.GetToValue(visualCarObjInterface);
				if(currentFocusedWorldObj == visualCarObjInterface){
					if((!isFocusing)){
						if(this.onCarSelected != null && !disableSelect){
							this.onCarSelected(carsIDs[carIdx]);
						}
					}
				}
				else{
					AtMoving();
					StartCoroutine(Focus(visualCars.GetFromValue(carIdx)));
				}
			}
			else if(addCarSlots.Count > 0 && ( hit.collider.gameObject ).name == ( addCarSlots[0].gameObject ).name){
				CarSelect3DWorld_AddCarSlotObj addCarSlot = hit.collider.gameObject.GetComponent<CarSelect3DWorld_AddCarSlotObj>();
				if(currentFocusedWorldObj == addCarSlot){
					if((!isFocusing)){
						if(this.onAddCar != null){
							this.onAddCar();
						}
					}
				}
				else{
					AtMoving();
					StartCoroutine(Focus(addCarSlot));
				}
			}
		}
	}

	/// <summary>
	/// Pans while a finger or mouse drags: the pair moves opposite to the hit point's motion on the
	/// drag plane.
	/// </summary>
	public void HandleOnDrag(Vector2 _speed){		
		if(isScaling || isScalingCoolDown)
			return;

		if (Input.touchCount > 1) { // Check because of TouchScript flaw
			return;
		}

		AtMoving();

		isDragging = true;

		Ray ray = new Ray();
		if (Input.touchCount > 0) { 
			ray = this.worldCamera.ScreenPointToRay((Vector3)Input.GetTouch(0).position);
		} else {
			ray = this.worldCamera.ScreenPointToRay(Input.mousePosition );
		}

		// Dragging short analysis
		if(dragAnalyser == null)
			dragAnalyser = new DragAnalyser(_speed, 10);
		else
			dragAnalyser.AddFrameDelta(_speed);

		// For dragging effects
		RaycastHit hit;
		if (dragPlane.gameObject.collider.Raycast(ray, out hit, this.worldCamera.transform.position.y*10 )) {
			if(isLastFramePressed){
				// Subtracts the frame's own move since lastSelectFramePos, so only pointer motion
				// counts. Example: hit moved +2 x and frame moved +0.5 x, so the pair moves by
				// -1.5 x.
				Vector3 deltaMovePoint = (hit.point - lastPressedPoint) - (carSelectFrame.transform.position - lastSelectFramePos);
				MoveCameraSelectionFramePair(-deltaMovePoint);
			}
			lastPressedPoint = hit.point;
			isLastFramePressed = true;
		}
	}

	/// <summary>
	/// Ends a drag: a flick steps the focus to the neighboring grid cell in its direction;
	/// otherwise the nearest car or slot is focused.
	/// </summary>
	public void HandleOnEndDrag(Vector2 _speed){
		if(isScalingCoolDown)
			return;

		if (Input.touchCount > 1) { // Check because of TouchScript flaw
			return;
		}

		isDragging = false;

		Ray ray = new Ray();
		if (Input.touchCount > 0) { 
			ray = this.worldCamera.ScreenPointToRay((Vector3)Input.GetTouch(0).position);
		} else {
			ray = this.worldCamera.ScreenPointToRay(Input.mousePosition );
		}

		// For dragging effects
		RaycastHit hit;
		CarSelect3DWorld_WorldObject carObj = null;


		// For Short Dragging
		if(dragAnalyser == null ){
		}
		else{
			// Strong short dragging
			if(Time.time - dragAnalyser.StartTime < shortDragMaxTime && dragAnalyser.TotalMagnitude >= strongShortDragMinMagnitude){
				Vector2 dir = dragAnalyser.TotalDelta;
				// Vector3.Angle is unsigned, 0 to 180 from screen up; mirroring leftward drags
				// makes it a clockwise 0–360 angle. Example: a drag straight left gives 90, then
				// 270, then 257.5 with the default offset.
				float dragAngle = Vector3.Angle(Vector3.forward, new Vector3(dir.x, 0, dir.y)); 

				if(dir.x < 0)
					dragAngle = 360 - dragAngle;
				dragAngle += degreeOffset;
				if(dragAngle < 0)
					dragAngle = 360 + dragAngle;

				// Each of the eight parts maps to one neighbor cell, diagonal or straight, through
				// the column and row offsets below.
				int dirNo = MathGeneral.GetCirclePartWithAngleNo(8, dragAngle);

				if(dirNo == 0){
					carObj = columnRow.GetFromValue(RetrieveColumnRowString(currentFocusColumnNo - 1, currentFocusRowNo - 1));
				}
				else if(dirNo == 1){
					carObj = columnRow.GetFromValue(RetrieveColumnRowString(currentFocusColumnNo, currentFocusRowNo - 1));
				}
				else if(dirNo == 2){
					carObj = columnRow.GetFromValue(RetrieveColumnRowString(currentFocusColumnNo + 1, currentFocusRowNo - 1));
				}
				else if(dirNo == 3){
					carObj = columnRow.GetFromValue(RetrieveColumnRowString(currentFocusColumnNo + 1, currentFocusRowNo));
				}
				else if(dirNo == 4){
					carObj = columnRow.GetFromValue(RetrieveColumnRowString(currentFocusColumnNo + 1, currentFocusRowNo + 1));
				}
				else if(dirNo == 5){
					carObj = columnRow.GetFromValue(RetrieveColumnRowString(currentFocusColumnNo, currentFocusRowNo + 1));
				}
				else if(dirNo == 6){
					carObj = columnRow.GetFromValue(RetrieveColumnRowString(currentFocusColumnNo - 1, currentFocusRowNo + 1));
				}
				else if(dirNo == 7){
					carObj = columnRow.GetFromValue(RetrieveColumnRowString(currentFocusColumnNo - 1, currentFocusRowNo));
				}
			}

			dragAnalyser = null;
		}


		// Dragging effect
		if (dragPlane.gameObject.collider.Raycast(ray, out hit, this.worldCamera.transform.position.y*10 )) {
			if(isLastFramePressed){
				Vector3 deltaMovePoint = (hit.point - lastPressedPoint) - (carSelectFrame.transform.position - lastSelectFramePos);
				MoveCameraSelectionFramePair(-deltaMovePoint);
			}
			lastPressedPoint = hit.point;			
		}


		// Reset so the next drag's first frame does not move from this drag's last hit.
		isLastFramePressed = false;

		// A flick that yields no object, or no flick at all, falls back to the nearest object.
		if(carObj == null){
			carObj = RetrieveClosestFocusable();
		}
		// Skipped while a glide runs, so two Focus coroutines never move the pair at once.
		if(!isFocusing){
			StartCoroutine(Focus(carObj));
		}
	}



	/// <summary>
	/// Pinch zoom: moves the camera along its forward axis, refuses to push past the border points,
	/// damps movement beyond the first and last scaling points through the elasticity curve, and
	/// clamps the result between the borders.
	/// </summary>
	public void HandleScaled(object sender, EventArgs e, ScaleGesture _scaleGest){
		if(!isScaling){
			isScaling = true;
			if(onScalingStarted != null)
				onScalingStarted();
		}

		// Zoom state is read as the camera's local x over the default point's x; border and
		// scaling points are compared the same way.
		float crrDistanceRatio = this.worldCamera.transform.localPosition.x/worldCamUnitVector.x;

		// Positive when the pinch spreads: LocalDeltaScale 1.05 gives 0.05, a forward move of 5
		// units with the default multiplier of 100.
		float deltaScale = -( 1 - _scaleGest.LocalDeltaScale );

		// Past a border, only moves back toward the range are taken.
		if(crrDistanceRatio < worldCamClosetBorderPoint.transform.localPosition.x/worldCamUnitVector.x){
			if(deltaScale > 0)
				return;
		}
		else if(crrDistanceRatio > worldCamFurthestBorderPoint.transform.localPosition.x/worldCamUnitVector.x){
			if(deltaScale < 0)
				return;
		}

		Vector3 processScaleDeltaMovement = worldCamera.transform.forward * deltaScale * scallingMultiplier;

		if(crrDistanceRatio < (worldCamScalingPoints[0].transform.localPosition.x/worldCamUnitVector.x)){
			if(deltaScale > 0){
				float lastRatioAtCentralPoint = worldCamScalingPoints[0].transform.localPosition.x/worldCamUnitVector.x;
				float lastRatioAtClosestPoint = worldCamClosetBorderPoint.transform.localPosition.x/worldCamUnitVector.x;
				// t is 0 at the closest border and 1 at the first scaling point, and the curve
				// gets 1-t. Example: border 0.5, point 0.8 and camera 0.65 give t 0.5.
				float ratioAtCentralPoint = (crrDistanceRatio-lastRatioAtClosestPoint) / (lastRatioAtCentralPoint-lastRatioAtClosestPoint);

				// Using the closeness to an extremity to evaluate closeness
				processScaleDeltaMovement *= worldCamBorderElasticity.Evaluate(1f-ratioAtCentralPoint);
			}
		}
		else if(crrDistanceRatio > (worldCamScalingPoints[worldCamScalingPoints.Length-1].transform.localPosition.x/worldCamUnitVector.x)){
			if(deltaScale < 0){
				float lastRatioAtCentralPoint = worldCamScalingPoints[worldCamScalingPoints.Length-1].transform.localPosition.x/worldCamUnitVector.x;
				float lastRatioAtClosestPoint = worldCamFurthestBorderPoint.transform.localPosition.x/worldCamUnitVector.x;
				// Here t is 0 at the last scaling point and 1 at the furthest border, and the
				// curve gets t directly.
				float ratioAtCentralPoint = (crrDistanceRatio-lastRatioAtCentralPoint) / (lastRatioAtClosestPoint-lastRatioAtCentralPoint);

				// Using the closeness to an extremity to evaluate closeness
				processScaleDeltaMovement *= worldCamBorderElasticity.Evaluate(ratioAtCentralPoint);
			}
		}


		Vector3 postCalculatedDeltaMovement = worldCamera.transform.localPosition + processScaleDeltaMovement;
		// A step that would cross a border lands exactly on that border point's whole local
		// position.
		if(postCalculatedDeltaMovement.x/worldCamUnitVector.x < worldCamClosetBorderPoint.localPosition.x/worldCamUnitVector.x){
			worldCamera.transform.localPosition = worldCamClosetBorderPoint.localPosition;
		}
		else if(postCalculatedDeltaMovement.x/worldCamUnitVector.x > worldCamFurthestBorderPoint.localPosition.x/worldCamUnitVector.x){
			worldCamera.transform.localPosition = worldCamFurthestBorderPoint.localPosition;
		}
		else{
			worldCamera.transform.localPosition = postCalculatedDeltaMovement;			
		}
	}

	/// <summary>
	/// Ends a pinch: picks the scaling point nearest the camera (ties keep the lower index),
	/// requests that index as the camera anim state, reports it, refocuses the nearest object and
	/// starts the cooldown.
	/// </summary>
	public void HandleScaleEnd(object sender, EventArgs e, ScaleGesture _scaleGest){
		isScaling = false;

		// Finding nearest point
		float lastDistance = float.MaxValue;
		int idx = 0;
		for(int i = 0; i < worldCamScalingPoints.Length; i++){
			float crrDistance = Vector3.Distance( worldCamera.transform.localPosition, worldCamScalingPoints[i].localPosition );
			if( crrDistance < lastDistance ){
				lastDistance = crrDistance;
				idx = i;
			}
		}

		worldCameraAnim.RequestedStateIndex = idx;
		if(this.onScalingCompleted != null)
			this.onScalingCompleted(idx);

		if(!isFocusing){
			StartCoroutine(
				Focus(
				RetrieveClosestFocusable()
				)
			);
		}
		StartCoroutine(scalingCoolDown());
	}

	public void HandleRotated(object sender, EventArgs e, RotateGesture _rotGest){
	}

	public void HandleRotateEnd(object sender, EventArgs e, RotateGesture _rotGest){
	}
	#endregion


	#region Publics
	/// <summary>
	/// Builds the world from car data keyed by car id: cars first, then the spiral layout, then the
	/// frame material.
	/// </summary>
	public void AcceptStartSquareSpiralBasedWorld(Dictionary<string, Dictionary<string, string>> _carsDatas, Action _worldCreatedCallback, int _addCarSlotNum = 1){
		// Two signals are needed, the cars' creation callback and the direct call at the end, in
		// either order. With no cars only one arrives, and the world callback never fires.
		int callbackCnt = 2;
		Action callback = () => {
			callbackCnt--;

			if(callbackCnt <= 0){
				if(_worldCreatedCallback != null)
					_worldCreatedCallback();
			}
		};

		carsDatas = _carsDatas;

		CreateVisualCars(callback);
		PositionCarsBasedOnSquareSpiral(_addCarSlotNum);
		SetScreenPair();

		callback();
	}

	/// <summary>
	/// Nulling the frame makes later FocusImmediately and AtMoving calls do nothing before EndWorld
	/// runs.
	/// </summary>
	public void AcceptEndWorld(){
		carSelectFrame = null;

		EndWorld();
	}

	#endregion


	#region Accepters
	public void AcceptFocusCarImmediately(CarSelect3DWorld_VisualCarObjInterface _visualCar){
		FocusImmediately(_visualCar);
	}

	/// <summary>
	/// The index follows CreateVisualCars order.
	/// </summary>
	public void AcceptFocusCarImmediately(int _carIdx){
		FocusImmediately(visualCars.GetFromValue(_carIdx));
	}

	/// <summary>
	/// An id not passed to AcceptStartSquareSpiralBasedWorld throws KeyNotFoundException.
	/// </summary>
	public void AcceptFocusCarImmediately(string _carID){
		FocusImmediately(visualCars.GetFromValue(carsIDsIdxsPair[_carID]));
	}
	#endregion
}
