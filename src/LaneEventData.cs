/// <summary>
/// One event on a lane: at lane point index `point` the car meets `type`. The value depends on the
/// type: Corner and Wave take a steer factor (1 is straight, smaller is sharper), Uphill a grade
/// fraction, Downhill an angle in radians (negative goes down), Jump the take-off angle in degrees;
/// the other types carry 0.
/// </summary>
[System.Serializable]
public class LaneEventData
{
	public int point;
	public LaneEventType type;
	public float value;

	public LaneEventData()
	{
	}

	public LaneEventData(int point, LaneEventType type, float value)
	{
		this.point = point;
		this.type = type;
		this.value = value;
	}
}
