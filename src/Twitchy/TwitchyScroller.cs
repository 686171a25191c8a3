/*
 * Scrolls a row of item GameObjects along local x and brings a chosen item to a fixed focus point.
 * Set captures the focus position, item spacing, speed and boundary corners once. After that,
 * every movement edits itemsLogicalPos. ReportItemsOutOfBoundary then wraps or clamps those
 * logical positions, and ReportItemsVisualPos copies them, with any elastic offset, to the
 * transforms. Move also shifts the movers objects in world space by the same displacement, and
 * FocusItem animates that over frames in a coroutine. Set must run before any move, because
 * logical positions and boundary corners are only filled there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Twitchy.Math;
using System;

namespace Twitchy
{
	public class TwitchyScroller : MonoBehaviour
	{
		#region Enum Definitions
		/// <summary>
		/// Loop wraps items leaving one end to the other end; StrictBound clamps the row to the
		/// boundary; ElasticBound clamps it to a boundary widened by extendedBoundaryItemLength
		/// spacings and pulls it back visually through the elasticity curve.
		/// </summary>
		public enum BoundTypeEnum
		{
			Loop,
			StrictBound,
			ElasticBound
		}
		#endregion
		#region Event Types
		#endregion

		#region Delegates
		/// <summary>
		/// onSet fires at the end of Set, onItemFocused when a focus animation finishes, and
		/// onItemMove with each applied local delta.
		/// </summary>
		public Delegate.VoidDelegate onSet;
		public Delegate.VoidDelegate onItemFocused;
		public Action<Vector3> onItemMove;
		#endregion

		#region Fields
		//-----Serialized-----
		[SerializeField] protected float perItemMovingTime = 1.0f;
		/// <summary>
		/// When true, Set makes item 0 the focus item; otherwise currentFocusButton must already be
		/// assigned, as AcceptDeploy does.
		/// </summary>
		[SerializeField] protected bool isAutoDeploy = true;
		[SerializeField] protected bool isWillDeactivateLayoutGroup = true;

		[SerializeField] protected bool isBounded;
		[SerializeField] protected BoundTypeEnum boundType;
		/// <summary>
		/// Measured in item spacings: with spacing (100,0,0) and 1.5, the elastic margin is 150
		/// units in x.
		/// </summary>
		[SerializeField] protected float extendedBoundaryItemLength = 1.0f;
		[SerializeField] protected AnimationCurve elasticityOutsideStrictBoundary;

		/// <summary>
		/// Moved in world space by the same displacement as the items in Move, so they stay aligned
		/// with the row.
		/// </summary>
		[SerializeField] protected List<GameObject> movers;

		[SerializeField, HideInInspector] protected bool isUsingCustomMovingAnimation;
		[SerializeField, HideInInspector] protected AnimationCurve animCurve;

		[SerializeField] protected List<GameObject> items = new List<GameObject>(); // top-bottom || left-right order.

		//-----Server fields-----
		protected float movingDistancePerSecond;
		/// <summary>
		/// Local-space spacing averaged over the first-to-last span; the world version is converted
		/// through the first item's transform.
		/// </summary>
		protected Vector3 averageDistanceBetweenItems;
		protected Vector3 avarageWorldDistanceBetweenItems;
		/// <summary>
		/// Positions that moves accumulate into; transforms only reflect them after
		/// ReportItemsVisualPos, which offsets them for ElasticBound.
		/// </summary>
		protected List<Vector3> itemsLogicalPos = new List<Vector3>();

		//From here: Cosmetic
		protected Vector3 focusPos;
		/// <summary>
		/// Only index 0 (low x end) and index 2 (high x end) are filled by GenerateBoundary; stays
		/// null when unbounded.
		/// </summary>
		protected Vector3[] boundaryCorner;

		protected GameObject currentFocusButton;
		protected GameObject requestedFocusButton;

		protected int currentFocusButtonIndex = 0;
		protected int requestedFocusButtonIndex = 0;
		//To here: Cosmetic

		protected bool isSet; 
		/// <summary>
		/// Correction from the last MoveItems call, reused by AcceptMoveItemsInLocalSpace so the
		/// movers follow the corrected movement.
		/// </summary>
		private Vector3 lastItemsOutOfBoundaryDelta;
		#endregion

		#region Constructor(s)
		#endregion

		#region Property Definitions
		//------------------------------------ Serialized---------------------------------
		public bool IsBounded 
		{
			get { return isBounded; }
			set { isBounded = value; }
		}

		public float ExtendedBoundaryItemLength 
		{
			get { return extendedBoundaryItemLength; }
			set { extendedBoundaryItemLength = value; }
		}

		public AnimationCurve ElasticityOutsideStrictBoundary 
		{
			get { return elasticityOutsideStrictBoundary; }
			set { elasticityOutsideStrictBoundary = value; }
		}

		//------------------------------------ Server---------------------------------
		public float MovingDistancePerSecond 
		{
			get { return movingDistancePerSecond; }
		}

		public Vector3 AverageDistanceBetweenItems 
		{
			get { return averageDistanceBetweenItems; }
		}

		public Vector3 AvarageWorldDistanceBetweenItems 
		{
			get { return avarageWorldDistanceBetweenItems; }
		}

		//------------------------------------ Cosmetic---------------------------------

		public bool IsUsingCustomMovingAnimation 
		{
			get { return isUsingCustomMovingAnimation; }
			set { isUsingCustomMovingAnimation = value; }
		}

		public AnimationCurve AnimCurve
		{
			get { return animCurve; }
			set { animCurve = value; }
		}

		public List<GameObject> Movers 
		{
			get { return movers; }
		}


		//------------------------------------ Server & Cosmetic---------------------------------

		public List<GameObject> Items 
		{
			get { return items; }
		}
			
		public List<Vector3> ItemsLogicalPos 
		{
			get { return itemsLogicalPos; }
		}

		//	From there: Cosmetic
		//	Get, -> Property, Set -> SetRequestedFocusButtonIndex w/o callback
		public int RequestedFocusButtonIndex
		{
			get { return requestedFocusButtonIndex; }
			// Starts an animated focus with no callback.
			set { DesignateRequestedFocusButtonIndex(value); }
		}

		public int CurrentFocusButtonIndex
		{
			get { return currentFocusButtonIndex; }

			set
			{
				// Jumps immediately. FocusItem finishes by assigning this property, so the jump
				// snaps whatever distance the animation left.
				Set();

				currentFocusButtonIndex = value;
				requestedFocusButtonIndex = currentFocusButtonIndex;

				// The index must be within items, or the list indexer throws.
				currentFocusButton = items[currentFocusButtonIndex];

				FocusItemImmediately();
			}
		}

		public void SetRequestedFocusButtonIndex(int _value, Action _callback)
		{
			DesignateRequestedFocusButtonIndex(_value, _callback);
		}

		public int GetClosestItemIdx()
		{
			return RetrieveClosestItemIdx();
		}

		//	To there: Cosmetic
		#endregion

		#region Methods
		#region [PUBLIC] Core functions
		protected Vector3 ReportItemsVisualPos()
		{
			Vector3 outPos = Vector3.zero;

			if (isBounded == false)	//	does not care about boundary
			{
				for (int i = 0; i < Items.Count; i++)
				{
					Items[i].transform.localPosition = ItemsLogicalPos[i];
				}

				return outPos;
			}

			// leftOpenDelta is how far the first item sits left of corner 0 (positive) or the last
			// item right of corner 2 (negative). The curve maps that overshoot, as a fraction of
			// boundaryRange, to a displayed overshoot: with range 100, overshoot 50 and a curve
			// giving 0.3 at 0.5, targetOpenDelta is 30 and items are drawn shifted back by 20.
			if (boundType == BoundTypeEnum.ElasticBound)
			{
				Vector3 boundaryRange = extendedBoundaryItemLength * AverageDistanceBetweenItems;
				Vector3 targetOpenDelta = Vector3.zero;
				Vector3 leftOpenDelta = Vector3.zero;

				if(itemsLogicalPos[0].x < boundaryCorner[0].x)	//	left
				{
					leftOpenDelta.x = boundaryCorner[0].x - itemsLogicalPos[0].x;
				}
				else if(itemsLogicalPos[Items.Count-1].x > boundaryCorner[2].x)
				{
					leftOpenDelta.x = boundaryCorner[2].x - itemsLogicalPos[Items.Count-1].x;
				}


				targetOpenDelta.x = ElasticityOutsideStrictBoundary.Evaluate(Mathf.Abs(leftOpenDelta.x) / boundaryRange.x) * boundaryRange.x;

				// The displayed overshoot takes the sign of the logical one, because the curve
				// value's own sign is discarded.
				if(leftOpenDelta.x >= 0)	targetOpenDelta.x = Mathf.Abs(targetOpenDelta.x);
				else targetOpenDelta.x = -Mathf.Abs(targetOpenDelta.x);

				Vector3 delta = leftOpenDelta - targetOpenDelta;

				for (int i = 0; i < Items.Count; i++)
				{
					Items[i].transform.localPosition = ItemsLogicalPos[i] + delta;
				}

				outPos = -delta;

				return Vector3.zero;
			}

			// Loop and StrictBound copy positions unchanged, since ReportItemsOutOfBoundary has
			// already corrected them.
			for (int i = 0; i < Items.Count; i++)
			{
				Items[i].transform.localPosition = ItemsLogicalPos[i];
			}

			return outPos;
		}

		/// <summary>
		/// Corrects logical positions in place and returns the x shift applied to the whole row,
		/// which is zero when unbounded or for Loop; Move adds that return to its velocity so the
		/// movers follow.
		/// </summary>
		protected Vector3 ReportItemsOutOfBoundary()
		{
			Vector3 outPos = Vector3.zero;

			if(isBounded == false)	//	does not care about boundary
			{
				return outPos;
			}

			if(boundType == BoundTypeEnum.Loop)
			{
				for (int i = 0; i < Items.Count; i++)			//	out of the boundary
				{
					Vector3 pos = itemsLogicalPos[i];

					// With corners at -250 and 250, an item at 270 wraps to -230; each item wraps
					// at most once per call.
					if (pos.x > boundaryCorner[2].x)
					{
						itemsLogicalPos[i] = VectorCollection.CreateVector(itemsLogicalPos[i], boundaryCorner[0].x + (pos.x - boundaryCorner[2].x), -1.0f, -1.0f);
					}
					else if (pos.x < boundaryCorner[0].x)
					{
						itemsLogicalPos[i] = VectorCollection.CreateVector(itemsLogicalPos[i], boundaryCorner[2].x - (boundaryCorner[0].x - pos.x), -1.0f, -1.0f);
					}
				}

				return outPos;
			}

			if(boundType == BoundTypeEnum.StrictBound)
			{
				//	parameter adjusting order search:	Additional boundary-> Inner boundary
				Vector3 delta = Vector3.zero;
				int i;

				// Only one end is corrected per call, left first. The whole row shifts so the
				// first item lands on corner 0 or the last on corner 2: corner 0 at -400 and the
				// first item at -430 give delta 30.
				if (itemsLogicalPos[0].x < boundaryCorner[0].x)	//	left
				{
					delta.x = boundaryCorner[0].x - itemsLogicalPos[0].x;
				}
				else if (itemsLogicalPos[Items.Count - 1].x > boundaryCorner[2].x)
				{
					delta.x = boundaryCorner[2].x - itemsLogicalPos[Items.Count - 1].x;
				}

				for (i = 0; i < Items.Count; i++)
				{
					itemsLogicalPos[i] += delta;
				}

				outPos = delta;

				return outPos;
			}

			if(boundType == BoundTypeEnum.ElasticBound)
			{
				Vector3 delta = Vector3.zero;
				int i;

				// The limit is the corner widened by spacing times extendedBoundaryItemLength;
				// within that margin no correction is made and ReportItemsVisualPos handles the
				// visual pull.
				if (itemsLogicalPos[0].x < boundaryCorner[0].x - (AverageDistanceBetweenItems * ExtendedBoundaryItemLength).x)	//	left
				{
					delta.x = boundaryCorner[0].x - (AverageDistanceBetweenItems * ExtendedBoundaryItemLength).x - itemsLogicalPos[0].x;
				}
				else if (itemsLogicalPos[Items.Count - 1].x > boundaryCorner[2].x + (AverageDistanceBetweenItems * ExtendedBoundaryItemLength).x)
				{
					delta.x = boundaryCorner[2].x + (AverageDistanceBetweenItems * ExtendedBoundaryItemLength).x - itemsLogicalPos[Items.Count - 1].x;
				}

				for (i = 0; i < Items.Count; i++)
				{
					itemsLogicalPos[i] += delta;
				}

				outPos = delta;

				return outPos;
			}

			return outPos;
		}

		/// <summary>
		/// Linear search over logical positions, not transforms; ties keep the lower index because
		/// only strictly shorter distances replace it. Needs at least one item.
		/// </summary>
		protected int RetrieveClosestItemIdx()
		{
			float shortestDistance = Vector3.Distance(focusPos, ItemsLogicalPos[0]);
			int shortestIndex = 0;

			for (int i = 1; i < Items.Count; i++)
			{
				float dis = Vector3.Distance(focusPos, ItemsLogicalPos[i]);

				if (dis < shortestDistance)
				{
					shortestDistance = dis;
					shortestIndex = i;
				}
			}

			return shortestIndex;
		}

		/// <summary>
		/// Runs Set first so focus data exists. StopAllCoroutines cancels any running focus
		/// animation, whose callback then never runs. On an inactive object only the index changes
		/// and no animation starts.
		/// </summary>
		protected void DesignateRequestedFocusButtonIndex(int _index, Action _callback = null)
		{
			Set();
			requestedFocusButtonIndex = _index;

			requestedFocusButton = items[requestedFocusButtonIndex];

			if(gameObject.activeSelf == true)
			{
				StopAllCoroutines();
				StartCoroutine(FocusItem(_callback));
			}
		}

		protected void Move(Vector3 _velocity)
		{
			for (int i = 0; i < Items.Count; i++)	//	Move items
			{
				itemsLogicalPos[i] += _velocity;
			}

			Vector3 deltaForOutOfBoundatyItem = ReportItemsOutOfBoundary();
			Vector3 comeAndGaussPosOut = ReportItemsVisualPos();		//	This should be after move func.

			//	Targetting first item because there's a possibility that designated direction is not same as object's axis.
			Vector3 worldDeltaPos = Items[0].transform.TransformVector(_velocity + deltaForOutOfBoundatyItem);

			for (int i = 0; i < movers.Count; i++)
			{
				movers[i].transform.position += worldDeltaPos;
			}

			// Receives the velocity plus the boundary correction here, while MoveItems reports
			// only the raw velocity.
			if(onItemMove != null)
				onItemMove(_velocity + deltaForOutOfBoundatyItem);
		}

		/// <summary>
		/// Like Move, but leaves the movers alone and stores the boundary correction in
		/// lastItemsOutOfBoundaryDelta for a later MoveMovers call.
		/// </summary>
		protected void MoveItems(Vector3 _velocity)
		{
			for (int i = 0; i < Items.Count; i++)	//	Move items
			{
				itemsLogicalPos[i] += _velocity;
			}

			lastItemsOutOfBoundaryDelta = ReportItemsOutOfBoundary();
			ReportItemsVisualPos();		//	This should be after move func.

			if(onItemMove != null)
				onItemMove(_velocity);
		}

		/// <summary>
		/// World-space delta with no boundary handling.
		/// </summary>
		protected void MoveMovers(Vector3 _velocity)
		{
			foreach(var mover in movers)
			{
				mover.transform.position += _velocity;
			}
		}

		//	Cosmetic
		protected IEnumerator FocusItem(Action _callback = null) 
		{
			// Measured from the requested item's transform, which includes any elastic offset.
			// With spacing 100 and perItemMovingTime 1, speed is 100, so a 200-unit jump takes 2
			// seconds; a zero distance skips the loop.
			Vector3 distance = focusPos - requestedFocusButton.transform.localPosition;
			float runTime = distance.magnitude/movingDistancePerSecond;

			List<Vector3> originalItemsPos = new List<Vector3>();
			for(int i = 0; i < Items.Count; i++) originalItemsPos.Add(Items[i].transform.localPosition);

			List<Vector3> originalMoversPos = new List<Vector3>();
			for(int i = 0; i < movers.Count; i++) originalMoversPos.Add(movers[i].transform.position);

			Vector3 lastMovedDelta = Vector3.zero;
			float timePassed = 0.0f;

			while (timePassed < runTime) 
			{
				float completionRatio = timePassed/runTime;

				Vector3 movedDelta;

				if(isUsingCustomMovingAnimation == true)
				{
					movedDelta = Vector3.Lerp(Vector3.zero, distance, AnimCurve.Evaluate(completionRatio));
				}
				else
				{
					movedDelta = Vector3.Lerp(Vector3.zero, distance, completionRatio);
				}
					
				// Each frame applies only the increment since the last frame, so Move's additive
				// updates sum to movedDelta; Lerp clamps a custom curve's output to the 0..1
				// range.
				Vector3 currentDelta = movedDelta - lastMovedDelta;
				lastMovedDelta = movedDelta;

				Move(currentDelta);

				// Yields before adding deltaTime, so the first step uses ratio 0 and moves
				// nothing.
				yield return null;
				timePassed += Time.deltaTime;
			}

			// The loop exits before ratio 1, and this setter's immediate focus covers the rest.
			CurrentFocusButtonIndex = RequestedFocusButtonIndex;

			Delegate.SafeCall(onItemFocused);

			if(_callback != null)
				_callback();
		}

		//	Cosmetic
		protected void FocusItemImmediately()
		{
			Vector3 distance = focusPos - currentFocusButton.transform.localPosition;
			Move(distance);
		}
		#endregion
		#region [PUBLIC] Core support functions
		/// <summary>
		/// Makes item 0 the focus item; the items list must not be empty.
		/// </summary>
		protected void AutoDeploy()
		{
			currentFocusButtonIndex = 0;
			requestedFocusButtonIndex = 0;

			currentFocusButton = items[currentFocusButtonIndex];
		}

		protected void Memorize()	//	Characteristic inspection
		{
			// Items at x 0, 100 and 300 give a spacing of (150,0,0) but a speed of
			// 100/perItemMovingTime. With one item, spacing and speed keep their previous values.
			focusPos = currentFocusButton.transform.localPosition;

			if(items.Count > 1)
			{
				averageDistanceBetweenItems = (items[items.Count - 1].transform.localPosition - items[0].transform.localPosition) / (items.Count - 1);
				avarageWorldDistanceBetweenItems = Items[0].transform.TransformVector(averageDistanceBetweenItems);

				// Uses the distance between the first two items.
				movingDistancePerSecond = (items[1].transform.localPosition - items[0].transform.localPosition).magnitude / perItemMovingTime;
			}

			// Rebuilt from the current transforms, so a reset discards accumulated logical
			// offsets.
			itemsLogicalPos.Clear();

			for (int i = 0; i < items.Count; i++)
			{
				itemsLogicalPos.Add(Items[i].transform.localPosition);
			}
		}

		/// <summary>
		/// The half-width around focusPos is half the row length for Loop, and the row length minus
		/// one spacing otherwise. With 5 items spaced 100 in x, Loop puts the corners at ±250 and
		/// the other modes at ±400.
		/// </summary>
		protected void GenerateBoundary()
		{
			if(isBounded == false) return;

			Vector3 gap = VectorCollection.Abs(averageDistanceBetweenItems);
			Vector3 allRange = ((float)Items.Count) * averageDistanceBetweenItems;

			Vector3 boundaryOffset;
			if(boundType == BoundTypeEnum.Loop)
			{
				boundaryOffset = allRange/2;
			}
			else
			{
				boundaryOffset = allRange - averageDistanceBetweenItems;
			}

			boundaryOffset = VectorCollection.Abs(boundaryOffset);

			boundaryCorner = new Vector3[4];
			boundaryCorner[0] = focusPos - boundaryOffset;
			boundaryCorner[2] = focusPos + boundaryOffset;
		}

		protected void Set()
		{
			// Runs once until AcceptReset clears isSet. The order matters: AutoDeploy picks the
			// item Memorize reads, and GenerateBoundary needs Memorize's spacing and focusPos.
			if(isSet == true) return;

			isSet = true;

			if(isAutoDeploy == true)	AutoDeploy();
			Memorize();
			GenerateBoundary();

			Delegate.SafeCall(onSet);
		}
		#endregion
		#region [PUBLIC] Monobehaviour's& others
		protected void Start() 
		{
			// When Set ran before Start, applies boundary corrections to logical positions without
			// updating transforms.
			if (isSet == true)
			{
				ReportItemsOutOfBoundary();
			}
		}


		#endregion
		#region [PUBLIC] Interface
		/// <summary>
		/// Only grows the list. Each clone of item 0 is placed one spacing past the current last
		/// index, so with spacing 100 and three items the next clone goes to item 0 plus 300. With
		/// a single item the spacing is zero and clones stack. Set is not rerun, so itemsLogicalPos
		/// keeps its old length until AcceptReset.
		/// </summary>
		public void SetItemsCount(int _count)
		{
			Vector3 interval = Vector3.zero;

			if(items.Count > 1)
			{
				interval = (items[items.Count - 1].transform.localPosition - items[0].transform.localPosition) / (items.Count - 1);
			}
				
			int diff = _count - items.Count;

			if(diff > 0)	//	more items
			{
				for(int i = 0; i < diff; i++)
				{
					GameObject clone = Instantiate(Items[0]) as GameObject;

					clone.transform.SetParent(this.transform, false);
					clone.transform.localPosition = items[0].transform.localPosition + interval * items.Count;

					items.Add(clone);
				}
			}
		}

		public void AcceptDeploy(List<GameObject> _items, int _currentFocusButtonIndex)
		{
			// Set runs only if not already set, so on a set scroller the earlier spacing, logical
			// positions and boundary remain.
			items = _items;

			currentFocusButtonIndex = _currentFocusButtonIndex;
			requestedFocusButtonIndex = currentFocusButtonIndex;

			currentFocusButton = items[_currentFocusButtonIndex];

			Set();
		}

		public void AcceptMoveInLocalSpace(Vector3 _delta)
		{
			// Converts a world-space delta into the first item's local space before moving.
			Move(Items[0].transform.InverseTransformVector(_delta));
		}

		public void AcceptMoveItems(Vector3 _delta)
		{
			MoveItems(_delta);
		}

		public void AcceptMoveItemsInLocalSpace(Vector3 _delta, bool isAlsoMoveMovers = false)
		{
			MoveItems(Items[0].transform.InverseTransformVector(_delta));

			if(isAlsoMoveMovers)
			{
				// The movers get the original world delta plus the boundary correction converted
				// back into world space.
				MoveMovers(_delta + Items[0].transform.TransformVector(lastItemsOutOfBoundaryDelta));
			}
		}

		public void AcceptMoveMovers(Vector3 _delta)
		{
			MoveMovers(_delta);
		}

		public void AcceptReset()
		{
			// Clearing isSet makes Set run its full setup again.
			isSet = false;
			Set();
		}

		public void AcceptSet()
		{
			Set();
		}

		public void AcceptResetItemsVisualPos()
		{
			// Re-copies logical positions to the transforms without moving anything.
			ReportItemsVisualPos();
		}
		#endregion
		#endregion
	}
}
