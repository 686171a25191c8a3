using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The track: the component on a track bundle's main asset. It holds the parts TrackBuilder lays out,
/// the race camera points (JSON) and the lanes the cars run on.
/// </summary>
public class Track : MonoBehaviour {
	public TrackPartsData[] partsDataList;

	public string cameraPointsJson;

	public LanesData lanesData;

	public Vector3[] GetLanePositionArray(int lane) {
		return lanesData.lanes[lane].positions;
	}

	public Quaternion[] GetLaneRotationArray(int lane) {
		return lanesData.lanes[lane].rotations;
	}

	/// <summary>
	/// The lane's events in the order of their points, as MoveOnTrack walks them with a forward
	/// index. Events on the same point keep their order.
	/// </summary>
	public LaneEventData[] GetLaneEventDataArray(int lane) {
		return lanesData.lanes[lane].events.OrderBy(e => e.point).ToArray();
	}

	/// <summary>
	/// The race distance: the length of the first lane's line. All lanes run every lane once, so
	/// they have the same length.
	/// </summary>
	public float CountPathLength() {
		return LineLength(GetLanePositionArray(0), 0, GetLanePositionArray(0).Length - 1);
	}

	/// <summary>
	/// The length of each lap of the first lane, split at its LapEnd events; the last lap ends at
	/// the goal.
	/// </summary>
	public float[] CountLapLengths() {
		Vector3[] positions = GetLanePositionArray(0);
		List<float> laps = new List<float>();
		int from = 0;
		foreach (LaneEventData e in GetLaneEventDataArray(0)) {
			if (e.type == LaneEventType.LapEnd) {
				laps.Add(LineLength(positions, from, e.point));
				from = e.point;
			}
		}
		laps.Add(LineLength(positions, from, positions.Length - 1));
		return laps.ToArray();
	}

	private static float LineLength(Vector3[] positions, int from, int to) {
		float length = 0;
		for (int i = from; i < to; i++) {
			length += (positions[i + 1] - positions[i]).magnitude;
		}
		return length;
	}
}
