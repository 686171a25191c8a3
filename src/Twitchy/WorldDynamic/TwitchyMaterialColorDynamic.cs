using UnityEngine;
using System.Collections.Generic;

namespace Twitchy.WorldDynamic
{
	public class TwitchyMaterialColorDynamic : TwitchyDynamic {

		////<summary>
		////Determine if the state changes the material alpha only instead of the whole color.
		////<summary>
		[SerializeField][HideInInspector]
		protected List<bool> isStateChangeAplhaOnly = new List<bool>();

		////<summary>
		////The color needed for all the state. How the color is used is determine by isStateChangeAplhaOnly state.
		////<summary>
		[HideInInspector][SerializeField]
		protected List<Color> stateColors = new List<Color>();

		////<summary>
		////The materials to be animated.
		////<summary>
		[SerializeField]
		protected List<Material> mats = new List<Material>();

		////<summary>
		////The initial color of each target material materials for reference.
		////<summary>
		protected List<Color> startColors;

		////<summary>
		////A referece to the isStateChangeAplhaOnly.
		////<summary>
		public List<bool> IsStateChangeAplhaOnly{
			get{
				return isStateChangeAplhaOnly;
			}
		}

		////<summary>
		////A referece to the Color.
		////<summary>
		public List<Color> StateColors{
			get{
				return stateColors;
			}
		}

		////<summary>
		////A referece to the material.
		////<summary>
		public List<Material> Mats{
			get{
				return mats;
			}
		}


		////<summary>
		////Called when state is changed.
		////<summary>
		protected override void ReportState(){
			
			// With no state colours the materials are left as they are; otherwise
			// isStateChangeAplhaOnly and stateColors need an entry for every state index.
			if ( StateColors.Count > 0){
				
				// Materials are shared assets, so the colour written here shows on every renderer
				// that uses them.
				if( IsStateChangeAplhaOnly[CurrentStateIndex]){
					for ( int i = 0;  i < Mats.Count; i++){
						Color newColor = Mats[i].color;
						newColor.a = StateColors[CurrentStateIndex].a; // Change material alpha alone.
						Mats[i].color = newColor;
					}
				}else{
					for ( int i = 0 ; i < Mats.Count; i++){ // Change the whole rgb alone.
						Mats[i].color = StateColors[CurrentStateIndex];
					}
				}
				
			}
			
			base.ReportState();
		
		}

		////<summary>
		////Called when coroutine is processed to change animation.
		////<summary>
		protected override void ReportCurrentFrame( float _completionRatio){
			
			// For alpha-only states the target keeps the material's current RGB, so only alpha
			// travels along the curve from startColors.
			if( IsStateChangeAplhaOnly[RequestedStateIndex]){
				for ( int i = 0; i < Mats.Count; i++){
					Color newColor = Mats[i].color;
					newColor.a = StateColors[RequestedStateIndex].a; // animate material alpha alone.
					Mats[i].color = Color.Lerp(startColors[i], newColor, AnimCurves[RequestedStateIndex].Evaluate(_completionRatio));
					 
				}
				
			}else{
				for ( int i = 0; i < Mats.Count; i++){ // animate material rgb alone.
					Mats[i].color = Color.Lerp(startColors[i], StateColors[RequestedStateIndex], AnimCurves[RequestedStateIndex].Evaluate(_completionRatio));
				}
			}
		}
		
		////<summary>
		////Run or start animation
		////<summary>
		protected override void ReportRunAnimation (Delegate.VoidDelegate _callback, bool _isUseSmoothFPS)
		{
			ReportSet();
			for( int i = 0; i < Mats.Count;i++){
				// Start colours are refreshed on each run so the tween starts from the colour now
				// shown rather than the one captured at Set.
				startColors[i] = Mats[i].color; // set startcolor with the current value.
			}

			base.ReportRunAnimation (_callback, _isUseSmoothFPS);
		}
		
		////<summary>
		////Set all values.
		////<summary>
		protected override void Set(){
			// startColors has one entry per material, in the same order as Mats; a material added
			// after Set has no entry.
			startColors = new List<Color>();
			
			for( int i = 0 ; i < Mats.Count;i++){
				startColors.Add(Mats[i].color);
			}
		}
	
	
	}
}
