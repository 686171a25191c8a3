/*
 * Focusable world object that holds the model car parented beneath it.
 */
using UnityEngine;

using Twitchy.WorldDynamic;

public class CarSelect3DWorld_VisualCarObjInterface : CarSelect3DWorld_WorldObject {

	[SerializeField]ModelCar visualCar;
	public ModelCar VisualCar_ { get{ return visualCar; } set{ visualCar = value; } }
}
