using UnityEngine;
using System.Collections.Generic;

namespace Twitchy.Animation
{
	////<summary>
	////Changing target transform position, rotation and scale.
	////<summary>
	public class TwitchyTransformDynamic : TwitchyDynamic {
	
	    ////<summary>
	    ////The target transform to be animated.
	    ////<summary>
	    [SerializeField]
	    protected List<GameObject> items = new List<GameObject>();

		////<summary>
		////Determine if translation transform is animated for the state.
		////<summary>
		[SerializeField][HideInInspector]
		protected List<bool> isStateMoveAnim = new List<bool>();

		////<summary>
		////Determine if translation transform is local transform.
		////<summary>
		[HideInInspector][SerializeField]
		protected List<bool> isStateMoveLocal = new List<bool>();

		////<summary>
		////Determine if target translation is position delta or position target.
		////<summary>
		[HideInInspector][SerializeField]
		protected List<bool> isStateMoveByDelta = new List<bool>();

		////<summary>
		////The target position delta for translation animation at each state.
		////<summary>
		[SerializeField][HideInInspector]
		protected List<Vector3> stateTargetPosDeltas = new List<Vector3>();

		////<summary>
		////The target position to translate at for each state.
		////<summary>
		[SerializeField][HideInInspector]
		protected List<Vector3> stateTargetPos = new List<Vector3>();

		////<summary>
		////Determine if target is rotation animated for the state.
		////<summary>
		[SerializeField][HideInInspector]
		protected List<bool> isStateRotAnim = new List<bool>();

		////<summary>
		////Determine if target rotation is local transform.
		////<summary>
		[HideInInspector][SerializeField]
		protected List<bool> isStateRotLocal = new List<bool>();

		////<summary>
		////The target rotation euler for rotation animation at each state.
		////<summary>
		[SerializeField][HideInInspector]
		protected List<Vector3> stateTargetRots = new List<Vector3>();

		////<summary>
		////Determine if target scale is animated for the state.
		////<summary>
		[SerializeField][HideInInspector]
		protected List<bool> isStateScaleAnim = new List<bool>();

		////<summary>
		////The target scale for scale animation at each state.
		////<summary>
		[SerializeField][HideInInspector]
		protected List<Vector3> stateTargetScales = new List<Vector3>();

	

		////<summary>
		////Temp list of target position calculation.
		////<summary>
		protected List<Vector3> targetPoss = new List<Vector3>();

		////<summary>
		////Initial position references.
		////<summary>
		protected List<Vector3> startPoss;

		////<summary>
		////Initial rotation references.
		////<summary>
		protected List<Vector3> startRots;

		////<summary>
		////Initial scale references.
		////<summary>
		protected List<Vector3> startScales;


		////<summary>
		////The default state to have before animation runs.
		////<summary>
		[SerializeField][HideInInspector]
		protected int defaultState = 0;

		////<summary>
		////The default items index to be animated. -1 is all.
		////<summary>
		[SerializeField][HideInInspector]
		protected int defaultItemIdx = 0;
		
		////<summary>
		////The translation  animation for each state.
		////<summary>
		public List<bool> IsStateMoveAnim{
			get{
				return isStateMoveAnim;
			}	
		}

		////<summary>
		////The translation  animation locality for each state.
		////<summary>
		public List<bool> IsStateMoveLocal{
			get{
				return isStateMoveLocal;
			}	
		}

		////<summary>
		////The position animation type for each state.
		////<summary>
		public List<bool> IsStateMoveByDelta{
			get{
				return isStateMoveByDelta;
			}	
		}


		////<summary>
		////The position delta to animate.
		////<summary>
		public List<Vector3> StateTargetPosDeltas{
			get{
				return stateTargetPosDeltas;
			}	
		}

		////<summary>
		////The actual position to animate.
		////<summary>
		public List<Vector3> StateTargetPos{
			get{
				return stateTargetPos;
			}	
		}

		////<summary>
		////The rotation animation for each state.
		////<summary>
		public List<bool> IsStateRotAnim{
			get{
				return isStateRotAnim;
			}	
		}

		////<summary>
		////The rotation animation for each state.
		////<summary>
		public List<bool> IsStateRotLocal{
			get{
				return isStateRotLocal;
			}	
		}

		////<summary>
		////The rotation euler to animate.
		////<summary>
		public List<Vector3> StateTargetRots{
			get{
				return stateTargetRots;
			}	
		}

		////<summary>
		////The scale animation for each state.
		////<summary>
		public List<bool> IsStateScaleAnim{
			get{
				return isStateScaleAnim;
			}	
		}

		////<summary>
		////The actual scale to animate.
		////<summary>
		public List<Vector3> StateTargetScales{
			get{
				return stateTargetScales;
			}	
		}

		////<summary>
		////The default state setter and getter.
		////<summary>
		public int DefaultState{
			get{
				return defaultState;
			}
			set{
				defaultState = value;
			}
		}

		////<summary>
		////The default items index setter and getter
		////<summary>
		public int DefaultItemIdx{
			get{
				return defaultItemIdx;
			}
			set{
				defaultItemIdx = value;	
			}
		}

		////<summary>
		////The animation items setter and getter.
		////<summary>
		public List<GameObject> Items{
			get{
				return items;
			}
		}

		////<summary>
		////Called when coroutine is processed to animate.
		////<summary>
		protected override void ReportCurrentFrame( float _completionRatio)
		{
			// A negative requested index means no state is requested, so nothing is moved.
			if( RequestedStateIndex < 0){
				return;
			}
			
			for ( int i = 0; i < Items.Count; i++){
				
				// startPoss and targetPoss must hold one entry per item, in Items order, or this
				// indexing fails.
				if( IsStateMoveAnim[RequestedStateIndex]){
					if(IsStateMoveLocal[RequestedStateIndex]){
						Items[i].transform.localPosition = Vector3.Lerp(startPoss[i], targetPoss[i], AnimCurves[RequestedStateIndex].Evaluate(_completionRatio));
					}else{
						Items[i].transform.position = Vector3.Lerp(startPoss[i], targetPoss[i], AnimCurves[RequestedStateIndex].Evaluate(_completionRatio));
					}
				}
				
				if( IsStateRotAnim[RequestedStateIndex]){
					if(IsStateRotLocal[RequestedStateIndex]){
						// Euler angles are lerped component by component, so 350 to 10 degrees
						// turns the long way through 180 rather than 20 degrees.
						Items[i].transform.localEulerAngles = Vector3.Lerp(startRots[i], stateTargetRots[RequestedStateIndex], AnimCurves[RequestedStateIndex].Evaluate(_completionRatio));
					}else{
						Items[i].transform.eulerAngles = Vector3.Lerp(startRots[i], stateTargetRots[RequestedStateIndex], AnimCurves[RequestedStateIndex].Evaluate(_completionRatio));
					}
				}
				
				if( IsStateScaleAnim[RequestedStateIndex]){
					Items[i].transform.localScale = Vector3.Lerp(startScales[i], stateTargetScales[RequestedStateIndex], AnimCurves[RequestedStateIndex].Evaluate(_completionRatio));
					
				}
				
				
			}
			
			base.ReportCurrentFrame(_completionRatio);
		
		}
		
		////<summary>
		////Triggered by state change.
		////<summary>
		protected override void ReportState(){
			
			// ReportSet comes first so startPoss exists before the targets below are built from
			// it.
			ReportSet();
			
			for ( int i = 0; i < Items.Count; i++){
				if( isStateMoveByDelta[currentStateIndex]){
					// In delta mode the target is the start plus the delta, e.g. start (1,0,0)
					// with delta (0,2,0) gives (1,2,0).
					targetPoss[i] = startPoss[i] + stateTargetPosDeltas[CurrentStateIndex];
				}else{
					targetPoss[i] = stateTargetPos[CurrentStateIndex];
				}
				
			}

			// Frames below read RequestedStateIndex, so it is pointed at the new state before any
			// fixed pose is applied.
			requestedStateIndex = currentStateIndex;
			
			TwitchyAnimation.AnimationStates stateAnimState = AnimStates[CurrentStateIndex];

			// Animate applies nothing here; the tween only moves when a run is started.
			if( stateAnimState == TwitchyAnimation.AnimationStates.Animate){
						
			}else if ( stateAnimState == TwitchyAnimation.AnimationStates.AtAnimationStart){
				// Fixed-pose states jump straight to curve time 0, 0.5 or 1 of this state's
				// animation.
				ReportCurrentFrame(0);
			} else if ( stateAnimState == TwitchyAnimation.AnimationStates.AtAnimationMiddle){
				ReportCurrentFrame(.5f);
			}
			else if ( stateAnimState == TwitchyAnimation.AnimationStates.AtAnimationEnd){
				ReportCurrentFrame(1);
			}else if ( stateAnimState == TwitchyAnimation.AnimationStates.AtReverseAnimationStart){
				ReportCurrentReverseFrame(0);
			} else if ( stateAnimState == TwitchyAnimation.AnimationStates.AtReverseAnimationMiddle){
				ReportCurrentReverseFrame(.5f);
			}
			else if ( stateAnimState == TwitchyAnimation.AnimationStates.AtReverseAnimationEnd){
				ReportCurrentReverseFrame(1);
			}else if ( stateAnimState == TwitchyAnimation.AnimationStates.ReverseAnimate){
				RequestedStateIndex = CurrentStateIndex;
			}
			
		}
	
		////<summary>
		////Called to perform animation based on animationstate
		////<summary>
		protected override void ReportRunAnimation (Delegate.VoidDelegate _callback, bool _isUseSmoothFPS)
		{
			
			ReportSet();
			
			for ( int i = 0; i < Items.Count; i++){
				// Starts are taken from the live transform in the space this state uses, so a run
				// continues from the current pose rather than the pose at Set.
				if( isStateMoveAnim[RequestedStateIndex]){
						
					if( isStateMoveLocal[RequestedStateIndex]){
							
						startPoss[i] =  Items[i].transform.localPosition;
							
					}else{
						
						startPoss[i] =  Items[i].transform.position;
							
					}
					
					// Delta targets are rebuilt from the fresh start, so repeated runs of a delta
					// state keep moving further by the delta each time.
					if( isStateMoveByDelta[RequestedStateIndex]){
						targetPoss[i] = startPoss[i] + stateTargetPosDeltas[RequestedStateIndex];
					}else{
						targetPoss[i] = stateTargetPos[RequestedStateIndex];
					}
					
				}
				
				if( isStateRotAnim[RequestedStateIndex]){
						
					if( isStateRotLocal[RequestedStateIndex]){
						
						startRots[i] = Items[i].transform.localRotation.eulerAngles;
							
					}else{
						
						startRots[i] =  Items[i].transform.rotation.eulerAngles;
							
					}
					
				}
				
				if( isStateScaleAnim[RequestedStateIndex]){
					
					startScales[i] =  Items[i].transform.localScale;
						
				}
				
			}
			
			base.ReportRunAnimation (_callback, _isUseSmoothFPS);
		}
		
		////<summary>
		////Called by MonoBehavior to start the nimation.
		////<summary>
		protected void Start(){
			if( isAutoSet){
				SetDefaultStateAsCurrent();
			}
			
			if( !isStartInstant){
				return;
			}
			
			// Asks for the state after the default one, but only when that index is still below
			// stateNum.
			if(stateNum > defaultState + 1){
				RequestedStateIndex = defaultState + 1;
			}
			
			
			
		}
		
		////<summary>
		////Set all the start value.
		////<summary>
		protected override void Set(){
	    	
			startPoss = new List<Vector3>();
			
			startRots = new List<Vector3>();

			startScales = new List<Vector3>();
			
	    	// Start values are captured in the local or world space of the current state; a state
	    	// that uses the other space must recapture before running.
	    	for ( int i = 0; i < Items.Count; i++){
	            
				if(IsStateMoveLocal[CurrentStateIndex]){
					
					startPoss.Add(Items[i].transform.localPosition);
					
					
					if( IsStateMoveByDelta[CurrentStateIndex]){
						// targetPoss is appended rather than rebuilt, so it only lines up with
						// Items the first time Set runs.
						targetPoss.Add( Items[i].transform.localPosition + StateTargetPosDeltas[CurrentStateIndex]);
					}else{
						targetPoss.Add( StateTargetPos[CurrentStateIndex]);
					}
					
					
				}else{
					
					startPoss.Add(Items[i].transform.position);
					
					if( IsStateMoveByDelta[CurrentStateIndex]){
						targetPoss.Add( Items[i].transform.position + StateTargetPosDeltas[CurrentStateIndex]);
					}else{
						targetPoss.Add( StateTargetPos[CurrentStateIndex]);
					}
					
				}
				
				if( IsStateRotLocal[CurrentStateIndex]){
					
					startRots.Add(Items[i].transform.localRotation.eulerAngles);
				
				}else{
					startRots.Add(Items[i].transform.rotation.eulerAngles);
					
				}
				
				startScales.Add(Items[i].transform.localScale);
	            
	        }
			
			base.Set();
	    }
	
		////<summary>
		////Set the initial current and requested state as the default state index.
		////<summary>
	    protected void Awake(){
			// Both indices point at the default state before Start runs, so Set reads that state's
			// flags.
			currentStateIndex = defaultState;
			requestedStateIndex = defaultState;
			
	    }

		////<summary>
		////A look for transform target for a specific state from the default item index.
		////<summary>
		public void SetDefaultStateAsCurrent(){
			// The default state's targets are overwritten with one item's local pose; position and
			// rotation are local here even when that state is set to world space.
			stateTargetPos[defaultState] = items[defaultItemIdx].transform.localPosition;
			stateTargetRots[defaultState] = items[defaultItemIdx].transform.localEulerAngles;
			stateTargetScales[defaultState] = items[defaultItemIdx].transform.localScale;
		}
	}
}
