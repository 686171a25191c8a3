using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Twitchy
{
	/// <summary>
	/// Base of the per-state animations (transform, material colour, image colour, ...): a run tweens a
	/// completion ratio from 0 to 1 over intervalTime and reports each frame to the subclass, which applies it
	/// to what it animates. The run ends at the requested state and then calls back.
	/// </summary>
	public abstract class TwitchyDynamic : TwitchyAnimationActor
	{
		#region Variables
		/// <summary>
		/// The number of states; the per-state lists of the subclasses hold one entry per state.
		/// </summary>
		[SerializeField][HideInInspector]
		protected int stateNum = 2;

		/// <summary>
		/// The curve each state's run follows: completion ratio in, eased ratio out.
		/// </summary>
		[SerializeField][HideInInspector]
		protected List<AnimationCurve> animCurves = new List<AnimationCurve>();

		/// <summary>
		/// Counts the runs started, so that a newer request ends an older run still going.
		/// </summary>
		protected int runCount;
		#endregion


		#region Properties
		public List<AnimationCurve> AnimCurves { get { return animCurves; } }

		/// <summary>
		/// How each state is shown: animated to, or fixed at a point of its animation.
		/// </summary>
		public AnimationStates[] AnimStates { get { return stateAry; } }
		#endregion


		#region CODE
		/// <summary>
		/// Applies one frame of the run toward RequestedStateIndex; 0 is the start and 1 the end.
		/// </summary>
		protected virtual void ReportCurrentFrame(float _completionRatio)
		{
		}

		/// <summary>
		/// A reversed run plays the same animation from its end back to its start.
		/// </summary>
		protected virtual void ReportCurrentReverseFrame(float _completionRatio)
		{
			ReportCurrentFrame(1f - _completionRatio);
		}

		/// <summary>
		/// A state set directly counts as requested too, so the frames reported afterwards belong to it.
		/// </summary>
		protected override void ReportState()
		{
			requestedStateIndex = currentStateIndex;
		}

		protected override IEnumerator Run(Delegate.VoidDelegate _callback)
		{
			int runNo = ++runCount;
			bool isReversed = isAnimReversed;

			animationState = isReversed ? AnimationStates.ReverseAnimate : AnimationStates.Animate;

			for (float timePassed = 0f; timePassed < intervalTime; timePassed += Time.deltaTime)
			{
				if (isReversed) ReportCurrentReverseFrame(timePassed / intervalTime);
				else ReportCurrentFrame(timePassed / intervalTime);

				yield return null;

				// A newer run has taken over; it reports its own end.
				if (runNo != runCount)
				{
					yield break;
				}
			}

			if (isReversed) ReportCurrentReverseFrame(1f);
			else ReportCurrentFrame(1f);

			currentStateIndex = requestedStateIndex;
			animationState = AnimationStates.Rest;

			Delegate.SafeCall(_callback);

			yield return base.Run(_callback);
		}

		public override void AcceptStopAllAnimation()
		{
			runCount++;
			base.AcceptStopAllAnimation();
		}
		#endregion
	}
}
