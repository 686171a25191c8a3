/*
 * Base for changers that reach a requested state through a run instead of at once. Setting
 * RequestedStateIndex or calling AcceptSetRequestedStateIndex stores the index, starts the
 * subclass's run through the ReportRunAnimation overloads, and then passes the index as a request
 * to each active animation among the next changers. Once a subclass's Run coroutine ends, the
 * after-animation changers get the index too: as a request if they are active animations, and as
 * an immediate current state otherwise.
 */
using UnityEngine;
using System.Collections;

namespace Twitchy
{
	public abstract class TwitchyAnimation : TwitchyChanger
	{
		#region Enum
		public enum AnimationStates
		{
			Rest,
			Animate,
			AtAnimationStart,
			AtAnimationMiddle,
			AtAnimationEnd,
			ReverseAnimate,
			AtReverseAnimationStart,
			AtReverseAnimationMiddle,
			AtReverseAnimationEnd,
			Off
		}
		#endregion



		#region Variables
		[SerializeField]
			protected bool isStartInstant = false;

		// Animators that will animate after this animator has completed its animation.
		[SerializeField]
		[Tooltip ("Animators that will animate after this animator has completed its animation.")]
		protected TwitchyChanger[] AfterAnimChangerAry;

		protected int requestedStateIndex = 0;
		protected int animationProcessIndex = 0;
		protected AnimationStates animationState = AnimationStates.Rest;

		protected bool isAnimReversed = false;

		// If true, will use TwitchyFrameHelper to wait a few frames until the animation could perform smoothly.
		// Do not set this to true if you want the animation to perform immediately.
		[SerializeField]
		[Tooltip ("If true, will use TwitchyFrameHelper to wait a few frames until the animation could perform smoothly. Do not set this to true if you want the animation to perform immediately.")]
		protected bool isUseSmoothFPS = true;
		#endregion



		#region Properties
		public bool IsUseSmoothFPS { get{ return isUseSmoothFPS; } }

		public override int RequestedStateIndex
		{ 
			get { return requestedStateIndex; } 
			set 
			{
				requestedStateIndex = value;
				ReportRunAnimation();
				ReportNextChangersRequestedStateIndex();
			}
		}
		#endregion



		#region CODE
		protected virtual void ReportRunAnimation(){
			ReportRunAnimation(null, IsUseSmoothFPS);
		}

		protected virtual void ReportRunAnimation(Delegate.VoidDelegate _callback){
			ReportRunAnimation(_callback, IsUseSmoothFPS);
		}

		/// <summary>
		/// Empty here; both shorter overloads end up in this one, so subclasses override it to
		/// start their run.
		/// </summary>
		protected virtual void ReportRunAnimation(Delegate.VoidDelegate _callback, bool _isUseSmoothFPS){
		}

		protected virtual void ReportNextChangersRequestedStateIndex(){
			for(int i = 0; i < NextChangerAry.Length; i++){
				// Plain changers are skipped here; they only follow through the base class's
				// current-state chain.
				if(NextChangerAry[i].gameObject.activeInHierarchy && typeof(TwitchyAnimation).IsAssignableFrom(NextChangerAry[i].GetType())){
					((TwitchyAnimation)NextChangerAry[i]).RequestedStateIndex = RequestedStateIndex;
				}
			}
		}

		protected virtual void ReportAfterAnimationChangersStateIndex(){
			for(int i = 0; i < AfterAnimChangerAry.Length; i++){
				if(AfterAnimChangerAry[i].gameObject.activeInHierarchy && typeof(TwitchyAnimation).IsAssignableFrom(AfterAnimChangerAry[i].GetType())){
					((TwitchyAnimation)AfterAnimChangerAry[i]).RequestedStateIndex = RequestedStateIndex;
				}
				else{
					// Inactive animations land here too and jump straight to the state, running
					// their own ReportState.
					AfterAnimChangerAry[i].CurrentStateIndex = RequestedStateIndex;
				}
			}
		}

		protected virtual IEnumerator Run(Delegate.VoidDelegate _callback){
			// An override replacing this body also drops the after-animation report unless it
			// makes that report itself.
			yield return null;

			ReportAfterAnimationChangersStateIndex();
		}

		// Public interface
		public virtual void AcceptSetRequestedStateIndex(int _stateIndex, Delegate.VoidDelegate _callback, bool _isUseSmoothFPS){
			// The field is written directly because the property setter would start a run with
			// default arguments and no callback.
			requestedStateIndex = _stateIndex;
			ReportRunAnimation(_callback, _isUseSmoothFPS);
			ReportNextChangersRequestedStateIndex();
		}

		public void AcceptSetRequestedStateIndex(int _stateIndex, Delegate.VoidDelegate _callback){
			requestedStateIndex = _stateIndex;
			ReportRunAnimation(_callback);
			ReportNextChangersRequestedStateIndex();
		}

		public virtual void AcceptStopAllAnimation(){
			// Only coroutines on this component stop; next and after-animation changers keep
			// running.
			StopAllCoroutines();
		}

		#endregion
	}
}
