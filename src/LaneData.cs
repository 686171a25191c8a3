using UnityEngine;

/// <summary>
/// The path of one car through the whole race: a closed line of points (the last equals the first),
/// the car's rotation at each point, and the events met along it.
/// </summary>
[System.Serializable]
public class LaneData
{
	public Vector3[] positions;
	public Quaternion[] rotations;
	public LaneEventData[] events;
}
