using UnityEngine;
using UnityEngine.UI;

namespace Twitchy.UI
{
	public class TwitchySpriteChanger : TwitchyChanger {

		////<summary>
		////The possible sprite value for the state.
		////<summary>
		[SerializeField]
		protected Sprite[] spriteAry;

		////<summary>
		////Use to set the image array to invisible.
		////<summary>
		protected bool isVisible;

		////<summary>
		////The image array to be changed
		////<summary>
		[SerializeField]
		protected Image img;

		////<summary>
		////Is visible setter and getter
		////<summary>
		public bool IsVisible{
			get{
				return isVisible;
			}

			set{
				isVisible = value;

				ReportUIVisibility();
			}
		}

		////<summary>
		////A reference to image. It is assign as the first find owner image if the target image is null
		////<summary>
		public Image Img{
			get{
				// Falls back to an Image on this same GameObject the first time the field is found
				// empty.
				if(img == null){
					img = this.gameObject.GetComponent<Image>();	
				}
				
				return img;
			}
		}

		////<summary>
		////Called when state is changed
		////<summary>
		protected override void ReportState(){
			// An empty spriteAry leaves the sprite unchanged; otherwise it needs an entry for
			// every state index.
			if( spriteAry.Length > 0){
				Img.sprite = spriteAry[CurrentStateIndex];
			}
			
		}
		
		////<summary>
		////Called when visibility is changed
		////<summary>
		protected void ReportUIVisibility(){
			Img.enabled = isVisible;
		}

	}
}
