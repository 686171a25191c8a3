/*
 * Focusable world object that also carries the add-car slot component it shows.
 */
using UnityEngine;

public class CarSelect3DWorld_AddCarSlotObj : CarSelect3DWorld_WorldObject {

	[SerializeField]CarSelect3DWorld_AddCarSlot addCarSlot;

	public CarSelect3DWorld_AddCarSlot AddCarSlot { get{ return addCarSlot; } }

}
