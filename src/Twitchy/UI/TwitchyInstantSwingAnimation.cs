using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Twitchy.UI
{
	////<summary>
	////An Animation that only reposition the object on screen. Use various Anim Curve to make the path prettier.
	////<summary>
	public class TwitchyInstantSwingAnimation : TwitchyAnimationActor{
	
		////<summary>
		////The target position of reposition.
		////The actual target will be [Target_Delta + Default_Target].
		////<summary>
		[SerializeField]
		protected Vector3 targetDelta;

		////<summary>
		////The default start position. This will addes to the targetDelta to get the actual target.
		////<summary>
		protected Vector3 startPos;

		////<summary>
		////Determine if this instant is using custom animation path.
		////<summary>
		[SerializeField]
		protected bool isUsingCustomAnimationPath;

		////<summary>
		////The animation curve for custom path. Only use this to help with path prettyness.
		////<summary>
		protected AnimationCurve customAnimationPath;

		////<summary>
		////Delay controller for begin interval
		////<summary>
		protected LTDescr beginInterval;

		////<summary>
		////Delay controller for half interval.
		////<summary>
		protected LTDescr halfInterval;

		////<summary>
		////Determine if the animation instant is using custom animation path.
		////<summary>
		public bool IsUsingCustomAnimationPath{
			get{
				return isUsingCustomAnimationPath;
			}
		}

		////<summary>
		////Set or get the used animation curve for custom animation path.
		////<summary>
		public AnimationCurve CustomAnimationPath{
			get{
				return customAnimationPath;
			}
			set{
				customAnimationPath = value;
			}
		}

		////<summary>
		////Set/get the animation process index.
		////<summary>
		public int AnimationProcessIndex{
			get{
				return animationProcessIndex;
			}
			set{
				animationProcessIndex = value;
				
				// Every assignment, including one made from inside a tween's onComplete, starts
				// the next leg at once; 0 starts nothing and so ends the loop.
				ReportAnimationProcess();
			}
		}
		
		private void HalfInterval(){

			halfInterval = LeanTween.move(gameObject, startPos, intervalTime / 2f);
			halfInterval.onComplete += ReportNextAnimation;
		}
		
		private void BeginInterval(){

			beginInterval = LeanTween.move(gameObject, targetDelta + startPos, intervalTime / 2f);
			beginInterval.onComplete += ReportNextAnimation;
		}
		
		protected void ReportAnimationProcess(){
			
			// Leg 1 tweens out to startPos + targetDelta and leg 2 tweens back to startPos; each
			// leg takes half of intervalTime, so one full swing lasts intervalTime.
			if( AnimationProcessIndex == 1){
				BeginInterval();
			}
			else if( AnimationProcessIndex == 2){
				HalfInterval();
			}		
		}
		

		protected void ReportNextAnimation(){

			// A leg that completes after the state went Off must not start another leg.
			if( animationState == TwitchyAnimation.AnimationStates.Off){
				return;
			}
			
			// The state read at completion decides where the swing rests: AtAnimationMiddle stops
			// at the outer point, AtAnimationStart or AtAnimationEnd stop back at startPos, and
			// any other state keeps swinging.
			if(AnimationProcessIndex == 1){
				if( stateAry[CurrentStateIndex] == TwitchyAnimation.AnimationStates.AtAnimationMiddle){
					AnimationProcessIndex = 0;
				}
				else{
					AnimationProcessIndex = 2;
				}
			}
			else if (AnimationProcessIndex == 2){
					
				if( stateAry[CurrentStateIndex] == TwitchyAnimation.AnimationStates.AtAnimationEnd || stateAry[CurrentStateIndex] == TwitchyAnimation.AnimationStates.AtAnimationStart){
					AnimationProcessIndex = 0;
				}
				else{
					AnimationProcessIndex = 1;
				}
			}
			
		}

		////<summary>
		////Change animation based on animation state index
		////<summary>
		protected override void ReportState(){
			
			// Off is handled below only by cancelling tweens; the object stays wherever the
			// running leg left it.
			animationState = stateAry[CurrentStateIndex];
			
			if( beginInterval != null){
				beginInterval.cancel();
			}
			if( halfInterval != null){
				halfInterval.cancel();
			}
				
			if(animationState == TwitchyAnimation.AnimationStates.Animate ){
				AnimationProcessIndex = 1;
			} else if(animationState == TwitchyAnimation.AnimationStates.AtAnimationMiddle){
				AnimationProcessIndex = 1;
			}else if(animationState == TwitchyAnimation.AnimationStates.AtAnimationStart){
				AnimationProcessIndex = 2;
			}else if(animationState == TwitchyAnimation.AnimationStates.AtAnimationEnd){
				AnimationProcessIndex = 2;
			}else if(animationState == TwitchyAnimation.AnimationStates.Off){
				
				if( beginInterval != null){
					beginInterval.cancel();
				}
				if( halfInterval != null){
					halfInterval.cancel();
				}
			}
		}
		
		////<summary>
		////A overriden function. No usage in this instant so it is now empty.
		////<summary>
		protected override IEnumerator Run(Delegate.VoidDelegate _callback){
			yield return null;
		}
		
		////<summary>
		////Set the default start position for instant.
		////<summary>
		protected override void Set ()
		{
			// startPos is taken once, so the swing is always measured from where the object stood
			// at Set, not from where it is now.
			startPos = animatedGO.transform.position;
		}
		
		////<summary>
		////Start the animation.
		////<summary>
		private void Start(){
			if( !isSet){
				Set();
			}
			
			if( !isStartInstant){
				return;
			}
			
			// This setter starts leg 1 before animationState becomes Animate.
			AnimationProcessIndex = 1;
			animationState = TwitchyAnimation.AnimationStates.Animate;
		}
		
		////<summary>
		////Accepts _animationState as animation state ignoring all predefined rule. Use for mimic other instant.
		////<summary>
		public void AccecptImmediateAnimationState(int _animationState){
			// Writes the backing field, so no tween is started; the object only jumps to the point
			// that leg would begin from, 1 to startPos and 2 to startPos + targetDelta.
			animationProcessIndex = _animationState;
			
			if( animationProcessIndex == 1){
				AnimatedGO.transform.position = startPos;
			}else if( animationProcessIndex == 2){
				AnimatedGO.transform.position = startPos + targetDelta;
			}
			
		}
	}
}
