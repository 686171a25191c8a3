using UnityEngine;

/// <summary>
/// The grades a car's start is given, shown by the race panel (RaceStatusPanelView.PlayGradeAnimation); nothing
/// grades a start yet, so no grade is named.
/// </summary>
public class CarSteer : MonoBehaviour {
	public enum SteerGrade {
	}
}
