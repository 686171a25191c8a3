/*
 * Add-car slot component whose glow start only runs a one-time set-up guarded by a flag.
 */
using UnityEngine;

using Twitchy.WorldDynamic;

public class CarSelect3DWorld_AddCarSlot : MonoBehaviour {

	[SerializeField]TwitchyMaterialColorDynamic glowCrossAnim;

	bool isSet = false;

	protected void Set(){
		if(isSet)
			return;
		isSet = true;
	}


	public void AcceptStartCrossGlowing(){
		Set();
	}
}
