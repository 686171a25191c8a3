using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Twitchy.UI
{
	////<summary>
	////Changes the colour of UI graphics (images, texts) for each state, along the state's curve.
	////<summary>
	public class TwitchyImageColorDynamic : TwitchyDynamic {

		////<summary>
		////The colour of each state.
		////<summary>
		[HideInInspector][SerializeField]
		protected List<Color> stateColors = new List<Color>();

		////<summary>
		////The graphics to colour; when none is given, the graphic on AnimatedGO.
		////<summary>
		[SerializeField]
		protected List<Graphic> graphics = new List<Graphic>();

		////<summary>
		////The colour of each graphic when the running animation started.
		////<summary>
		protected List<Color> startColors = new List<Color>();

		public List<Color> StateColors{
			get{
				return stateColors;
			}
		}

		public List<Graphic> Graphics{
			get{
				ReportSet();
				return graphics;
			}
		}

		protected override void ReportState(){
			for( int i = 0; i < Graphics.Count; i++){
				Graphics[i].color = StateColors[CurrentStateIndex];
			}

			base.ReportState();
		}

		protected override void ReportCurrentFrame( float _completionRatio){
			for( int i = 0; i < Graphics.Count; i++){
				Graphics[i].color = Color.Lerp(startColors[i], StateColors[RequestedStateIndex], AnimCurves[RequestedStateIndex].Evaluate(_completionRatio));
			}
		}

		protected override void ReportRunAnimation (Delegate.VoidDelegate _callback, bool _isUseSmoothFPS)
		{
			startColors.Clear();
			for( int i = 0; i < Graphics.Count; i++){
				startColors.Add(Graphics[i].color);
			}

			base.ReportRunAnimation (_callback, _isUseSmoothFPS);
		}

		protected override void Set(){
			if( graphics.Count == 0 && AnimatedGO.GetComponent<Graphic>() != null){
				graphics.Add(AnimatedGO.GetComponent<Graphic>());
			}
		}
	}
}
