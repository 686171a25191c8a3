using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Twitchy.Animation
{
	////<summary>
	////Constantly rotate target transform by 360 degree.
	////<summary>
	public class TwitchySimple360Rotation : TwitchyObject {
		
		////<summary>
		////rotation speed
		////<summary>
		[SerializeField]
		protected float speed = 5;

		////<summary>
		////target transform to rotate.
		////<summary>
		[SerializeField]
		protected List<GameObject> items = new List<GameObject>();

		////<summary>
		////determine if xrot is animated
		////<summary>
		[SerializeField]
		protected bool isXRot = false;
		
		////<summary>
		////determine if yrot is animated
		////<summary>
		[SerializeField]
		protected bool isYRot = true;
		
		////<summary>
		////determine if zrot is animated
		////<summary>
		[SerializeField]
		protected bool isZRot = false;
		
		////<summary>
		////the runun coroutine used to slowly animtae.
		////<summary>
		protected Coroutine currentAnimCoroutine;
		
		////<summary>
		////a reference to items. Can be used for external animation choreography
		////<summary>
		public List<GameObject> Items{
			get{
				return items;
			}	
		}

		////<summary>
		////coroutine used to rotate in steady manner.
		////<summary>
		protected IEnumerator Run(){
			
			// Runs until stopped; the step is speed * Time.deltaTime, so speed is in degrees per
			// second, e.g. 5 gives 50 degrees after 10 seconds.
			while(true){
				for( int i = 0; i < items.Count; i++){
					// Unity rewrites stored Euler angles into its own ranges, so reading them back
					// each frame can flip axes when X is animated near 90 degrees.
					Vector3 newEulerAngle = items[i].transform.localEulerAngles;
					if( isXRot){
						newEulerAngle.x = newEulerAngle.x + speed * Time.deltaTime;
					}if ( isYRot){
						newEulerAngle.y = newEulerAngle.y + speed * Time.deltaTime;
					}if ( isZRot){
						newEulerAngle.z = newEulerAngle.z + speed * Time.deltaTime;
					}
					
					items[i].transform.localEulerAngles = newEulerAngle;
				}

			
				yield return null;	
			}
		
		}

		////<summary>
		////Start the animation
		////<summary>
		public void StartAnimation(){
			// Each call starts a new coroutine and keeps only the latest handle, so calling twice
			// adds the speeds and StopAnimation halts only the newest.
			currentAnimCoroutine = StartCoroutine(Run());
		}

		////<summary>
		////Stop the animation
		////<summary>
		public void StopAnimation(){
			StopCoroutine (currentAnimCoroutine);
		}

	
	}
}
