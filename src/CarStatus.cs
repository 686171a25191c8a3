/// <summary>
/// Members take the implicit values 0 to 7 in declaration order.
/// </summary>
public enum CarStatus {
	Steady,
	Turn,
	SpeedUp,
	SpeedDown,
	TakeOff,
	Landing,
	Climb,
	Glissade
}
