using System;
using System.Collections.Generic;

/// <summary>
/// The race's shared factors (gravity, air density, resistance and stability scales, ...), read from
/// the race data's RaceFactorSetting entry. Every key must be present.
/// </summary>
[Serializable]
public class RaceStaticFactors {
	/// <summary>
	/// Each field is read from the key of the same name, and the names are also the serialized
	/// field names, so a rename must change both.
	/// </summary>
	public float AIR_DENSITY;
	public float ANTI_RESISTANCE_MAX;
	public float CLIMB_RESISTANCE_FACTOR;
	public float CORNER_FACTOR;
	public float CORNER_RESISTANCE_FACTOR;
	public float CRF;
	public float DOWNFORCE_DEFAULT;
	public float DOWNFORCE_FACTOR;
	public float EN_ST;
	public float GRADIENT_STAB_FACTOR;
	public float GRAVITY;
	public float INCAR_RESISTANCE_FACTOR;
	public float JUMP_ANGLE_DEC_FACTOR;
	public float JUMP_SPEED_DEC_FACTOR;
	public float MASS_DOWNFORCE_FACTOR;
	public float OFF_RESISTANCE_FACTOR;
	public float OFF_TRACK_DIS;
	public float ROLLER_ANGLE_RESI_FACTOR;
	public float ROLLER_ANGLE_STAB_FACTOR;
	public float ROLLER_STAB_FACTOR;
	/// <summary>
	/// The four fail rates and three segment bounds are taken as given; nothing here checks their
	/// order, range or sign.
	/// </summary>
	public float STAB_FAIL_RATE_SAFE;
	public float STAB_FAIL_RATE_NORMAL;
	public float STAB_FAIL_RATE_DANGER;
	public float STAB_FAIL_RATE_DEADLINE;
	public float STAB_SCORE_FACTOR;
	public float STAB_SEGMENT_SAFE;
	public float STAB_SEGMENT_NORMAL;
	public float STAB_SEGMENT_DANGER;
	public float STEERANGLE_STAB_FACTOR;
	public float STRAIGHT_RESISTANCE_FACTOR;
	public float VELOCITY_DEC_STAB_FACTOR;
	public float VELOCITY_INC_STAB_FACTOR;
	public float VELOCITY_SCORE_FACTOR;
	public float WAVE_FACTOR;
	public float WEIGHT_STAB_FACTOR;

	/// <summary>
	/// Every factor stays at zero here.
	/// </summary>
	public RaceStaticFactors() {
	}

	/// <summary>
	/// Each key must be present: a missing one throws KeyNotFoundException and no object is made.
	/// Convert.ToSingle narrows the double or integer values a JSON parser yields to float; a null
	/// value gives 0 and a non-numeric string throws FormatException.
	/// </summary>
	public RaceStaticFactors(Dictionary<string, object> factors) {
		AIR_DENSITY = Convert.ToSingle(factors["AIR_DENSITY"]);
		ANTI_RESISTANCE_MAX = Convert.ToSingle(factors["ANTI_RESISTANCE_MAX"]);
		CLIMB_RESISTANCE_FACTOR = Convert.ToSingle(factors["CLIMB_RESISTANCE_FACTOR"]);
		CORNER_FACTOR = Convert.ToSingle(factors["CORNER_FACTOR"]);
		CORNER_RESISTANCE_FACTOR = Convert.ToSingle(factors["CORNER_RESISTANCE_FACTOR"]);
		CRF = Convert.ToSingle(factors["CRF"]);
		DOWNFORCE_DEFAULT = Convert.ToSingle(factors["DOWNFORCE_DEFAULT"]);
		DOWNFORCE_FACTOR = Convert.ToSingle(factors["DOWNFORCE_FACTOR"]);
		EN_ST = Convert.ToSingle(factors["EN_ST"]);
		GRADIENT_STAB_FACTOR = Convert.ToSingle(factors["GRADIENT_STAB_FACTOR"]);
		GRAVITY = Convert.ToSingle(factors["GRAVITY"]);
		INCAR_RESISTANCE_FACTOR = Convert.ToSingle(factors["INCAR_RESISTANCE_FACTOR"]);
		JUMP_ANGLE_DEC_FACTOR = Convert.ToSingle(factors["JUMP_ANGLE_DEC_FACTOR"]);
		JUMP_SPEED_DEC_FACTOR = Convert.ToSingle(factors["JUMP_SPEED_DEC_FACTOR"]);
		MASS_DOWNFORCE_FACTOR = Convert.ToSingle(factors["MASS_DOWNFORCE_FACTOR"]);
		OFF_RESISTANCE_FACTOR = Convert.ToSingle(factors["OFF_RESISTANCE_FACTOR"]);
		OFF_TRACK_DIS = Convert.ToSingle(factors["OFF_TRACK_DIS"]);
		ROLLER_ANGLE_RESI_FACTOR = Convert.ToSingle(factors["ROLLER_ANGLE_RESI_FACTOR"]);
		ROLLER_ANGLE_STAB_FACTOR = Convert.ToSingle(factors["ROLLER_ANGLE_STAB_FACTOR"]);
		ROLLER_STAB_FACTOR = Convert.ToSingle(factors["ROLLER_STAB_FACTOR"]);
		STAB_FAIL_RATE_SAFE = Convert.ToSingle(factors["STAB_FAIL_RATE_SAFE"]);
		STAB_FAIL_RATE_NORMAL = Convert.ToSingle(factors["STAB_FAIL_RATE_NORMAL"]);
		STAB_FAIL_RATE_DANGER = Convert.ToSingle(factors["STAB_FAIL_RATE_DANGER"]);
		STAB_FAIL_RATE_DEADLINE = Convert.ToSingle(factors["STAB_FAIL_RATE_DEADLINE"]);
		STAB_SCORE_FACTOR = Convert.ToSingle(factors["STAB_SCORE_FACTOR"]);
		STAB_SEGMENT_SAFE = Convert.ToSingle(factors["STAB_SEGMENT_SAFE"]);
		STAB_SEGMENT_NORMAL = Convert.ToSingle(factors["STAB_SEGMENT_NORMAL"]);
		STAB_SEGMENT_DANGER = Convert.ToSingle(factors["STAB_SEGMENT_DANGER"]);
		STEERANGLE_STAB_FACTOR = Convert.ToSingle(factors["STEERANGLE_STAB_FACTOR"]);
		STRAIGHT_RESISTANCE_FACTOR = Convert.ToSingle(factors["STRAIGHT_RESISTANCE_FACTOR"]);
		VELOCITY_DEC_STAB_FACTOR = Convert.ToSingle(factors["VELOCITY_DEC_STAB_FACTOR"]);
		VELOCITY_INC_STAB_FACTOR = Convert.ToSingle(factors["VELOCITY_INC_STAB_FACTOR"]);
		VELOCITY_SCORE_FACTOR = Convert.ToSingle(factors["VELOCITY_SCORE_FACTOR"]);
		WAVE_FACTOR = Convert.ToSingle(factors["WAVE_FACTOR"]);
		WEIGHT_STAB_FACTOR = Convert.ToSingle(factors["WEIGHT_STAB_FACTOR"]);
	}
}
