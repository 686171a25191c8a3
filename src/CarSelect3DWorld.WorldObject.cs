/*
 * Focusable world object exposing the inspector-set camera point and selection-frame target point.
 */
using UnityEngine;

public class CarSelect3DWorld_WorldObject : MonoBehaviour {
	[SerializeField]Transform camPoint;
	[SerializeField]Transform selectFramePoint;

	public Transform CamPoint { get{ return camPoint; } }
	public Transform SelectFramePoint { get{ return selectFramePoint; } }
}
