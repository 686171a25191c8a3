using UnityEngine;

/// <summary>
/// The grades a car's start is given, shown by the race panel.
/// </summary>
public class CarSteer : MonoBehaviour {
	public enum SteerGrade {
		PERFECT,
		GOOD,
		NORMAL,
		FAIL
	}
}
