/// <summary>
/// The lanes of a track, one a car. Every lap the cars change lane, so the race has as many laps as
/// the track has lanes.
/// </summary>
[System.Serializable]
public class LanesData
{
	public LaneData[] lanes;

	public int numOfLanes
	{
		get { return lanes == null ? 0 : lanes.Length; }
	}
}
