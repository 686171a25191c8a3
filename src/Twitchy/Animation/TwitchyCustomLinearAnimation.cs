using UnityEngine;
using System.Collections.Generic;

namespace Twitchy.Animation
{
	////<summary>
	////Moves AnimatedGO in a straight line, at an even pace over intervalTime, to the place of the requested
	////state: its resting local position plus that state's offset.
	////<summary>
	public class TwitchyCustomLinearAnimation : TwitchyDynamic
	{
		////<summary>
		////The local position offset from the resting position for each state.
		////<summary>
		[SerializeField]
		protected List<Vector3> stateOffsets = new List<Vector3>();

		////<summary>
		////The local position the offsets are added to, taken at Set.
		////<summary>
		protected Vector3 restingPos;

		////<summary>
		////Where the running animation started from.
		////<summary>
		protected Vector3 startPos;

		public void AcceptSetRequestedStateIndex(int _stateIndex){
			AcceptSetRequestedStateIndex(_stateIndex, null);
		}

		////<summary>
		////The object stands at its current state's place when Set runs, so the resting position is worked back
		////from it; AcceptReset takes it again after the object was moved by something else.
		////<summary>
		protected override void Set(){
			restingPos = AnimatedGO.transform.localPosition - stateOffsets[currentStateIndex];
		}

		protected override void ReportState(){
			ReportSet();
			AnimatedGO.transform.localPosition = restingPos + stateOffsets[currentStateIndex];
			base.ReportState();
		}

		protected override void ReportRunAnimation(Delegate.VoidDelegate _callback, bool _isUseSmoothFPS){
			ReportSet();
			startPos = AnimatedGO.transform.localPosition;
			base.ReportRunAnimation(_callback, _isUseSmoothFPS);
		}

		protected override void ReportCurrentFrame(float _completionRatio){
			if(RequestedStateIndex < 0){
				return;
			}
			AnimatedGO.transform.localPosition = Vector3.Lerp(startPos, restingPos + stateOffsets[RequestedStateIndex], _completionRatio);
		}
	}
}
