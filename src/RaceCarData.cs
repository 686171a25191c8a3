/*
 * Holds one car's owner fields, id, name and mounted parts keyed by mount point. It flattens these
 * into a string dictionary, derives roller width, position and height categories from roller and
 * stay data, and checks that the required parts are mounted. Every method reads partsDict and
 * expects it to be non-null.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class RaceCarData {
	
	public string ownerId;
	public string ownerName;
	public string id;
	public string Name;
	public Dictionary<EditablePartTypeEnum, PartsData> partsDict;
	
	/// <summary>
	/// A null or empty id or name becomes an empty string. Each non-null part adds its mount-point
	/// name mapped to the part's id.
	/// </summary>
	public Dictionary<string, string> ToCarDictionary () {
		Dictionary<string, string> data = new Dictionary<string, string>();
		if (Util.IsNullOrEmpty(id)) {
		  data["id"] = string.Empty;
		}
		else {
		  data["id"] = id;
		}
		if (Util.IsNullOrEmpty(Name)) {
		  data["name"] = string.Empty;
		}
		else {
		  data["name"] = Name;
		}

		foreach (var kvp in partsDict) {
			if (kvp.Value != null) {
				data[Util.GetName(kvp.Key)] = kvp.Value.id;
			}
		}
		
		return data;
	}

	/// <summary>
	/// Each position's total is its roller size plus its stay size, and missing parts add 0. Front
	/// is compared with the larger of mid and rear. For example, front 3 against max 3 gives Wide,
	/// front 2 against 2 gives Narrow, front 4 against 3 gives Corner, and a smaller front gives
	/// Stable.
	/// </summary>
	public RollerWidthSetUp GetRollerWidthSetUp() {
		int frontTotal = 0;
		if (partsDict.ContainsKey(EditablePartTypeEnum.frontroller) && partsDict[EditablePartTypeEnum.frontroller] != null) {
			frontTotal = (int)((RollerData) partsDict[EditablePartTypeEnum.frontroller]).size;
		}

		int midTotal = 0;
		if (partsDict.ContainsKey(EditablePartTypeEnum.midroller) && partsDict[EditablePartTypeEnum.midroller] != null) {
			midTotal = (int)((RollerData) partsDict[EditablePartTypeEnum.midroller]).size;
		}
		int rearTotal = 0;
		if (partsDict.ContainsKey(EditablePartTypeEnum.rearroller) && partsDict[EditablePartTypeEnum.rearroller] != null) {
			rearTotal = (int)((RollerData) partsDict[EditablePartTypeEnum.rearroller]).size;
		}

		if (partsDict.ContainsKey(EditablePartTypeEnum.frontstay) && partsDict[EditablePartTypeEnum.frontstay] != null) {
			frontTotal += (int)((StayData) partsDict[EditablePartTypeEnum.frontstay]).size;
		}
		if (partsDict.ContainsKey(EditablePartTypeEnum.midstay) && partsDict[EditablePartTypeEnum.midstay] != null) {
			midTotal += (int)((StayData) partsDict[EditablePartTypeEnum.midstay]).size;
		}
		if (partsDict.ContainsKey(EditablePartTypeEnum.rearstay) && partsDict[EditablePartTypeEnum.rearstay] != null) {
			rearTotal += (int)((StayData) partsDict[EditablePartTypeEnum.rearstay]).size;
		}
		int diff = frontTotal - Mathf.Max(midTotal, rearTotal);

		if (diff < 0) {
			return RollerWidthSetUp.Stable;
		} else if (diff == 0) {
			if (frontTotal > 2) {
				return RollerWidthSetUp.Wide;
			}
			return RollerWidthSetUp.Narrow;
		} else {
			return RollerWidthSetUp.Corner;
		}
	}

	/// <summary>
	/// Only the presence of the keys counts here, even when a stored part is null.
	/// </summary>
	public RollerPosSetUp GetRollerPosSetUp() {
		if (partsDict.ContainsKey(EditablePartTypeEnum.midroller)) {
			if (partsDict.ContainsKey(EditablePartTypeEnum.rearroller)) {
				return RollerPosSetUp.ALL;
			} else {
				return RollerPosSetUp.Side;
			}
		} else if (partsDict.ContainsKey(EditablePartTypeEnum.rearroller)) {
			return RollerPosSetUp.Rear;
		} else {
			return RollerPosSetUp.Unable;
		}
	}

	/// <summary>
	/// A missing roller stays at -1, and having neither a mid nor a rear roller gives UNABLE. The
	/// rear stay shifts the rear value by rollerHeight - 2, so rollerType 2 with rollerHeight 3
	/// gives 3. The highest of the three values then maps to LOW below 3, MIDDLE at 3 and HIGH
	/// above 3.
	/// </summary>
	public RollerHeight GetRollerHeightSetUp() {
		int frontRat = -1;
		if (partsDict.ContainsKey(EditablePartTypeEnum.frontroller) && partsDict[EditablePartTypeEnum.frontroller] != null) {
			frontRat = (int)((RollerData) partsDict[EditablePartTypeEnum.frontroller]).rollerType;
		}

		int midRat = -1;
		if (partsDict.ContainsKey(EditablePartTypeEnum.midroller) && partsDict[EditablePartTypeEnum.midroller] != null) {
			midRat = (int)((RollerData) partsDict[EditablePartTypeEnum.midroller]).rollerType;
		}

		int rearRat = -1;
		if (partsDict.ContainsKey(EditablePartTypeEnum.rearroller) && partsDict[EditablePartTypeEnum.rearroller] != null) {
			rearRat = (int)((RollerData) partsDict[EditablePartTypeEnum.rearroller]).rollerType;
		}

		if (midRat < 0 && rearRat < 0) 
            return RollerHeight.UNABLE;

		if (partsDict.ContainsKey(EditablePartTypeEnum.rearstay) && partsDict[EditablePartTypeEnum.rearstay] != null) {
			rearRat += (int)((RearStayData) partsDict[EditablePartTypeEnum.rearstay]).rollerHeight - 2;
		}

		int total = Mathf.Max(midRat, rearRat, frontRat);
		
		if (total < 3) {
			return RollerHeight.LOW;
		} else if (total == 3) {
			return RollerHeight.MIDDLE;
		} else {
			return RollerHeight.HIGH;
		}
	}

	/// <summary>
	/// Body, chassis, motor, gearset, wheel, tire and front roller are all required, plus at least
	/// one of the mid or rear roller. Because &amp;&amp; binds tighter than ||, the last two checks
	/// form a single condition.
	/// </summary>
	public bool CheckIsCarRaceable()
	{
		if (!partsDict.ContainsKey(EditablePartTypeEnum.body) || partsDict[EditablePartTypeEnum.body] == null
			|| !partsDict.ContainsKey(EditablePartTypeEnum.chassis) || partsDict[EditablePartTypeEnum.chassis] == null
			|| !partsDict.ContainsKey(EditablePartTypeEnum.motor) || partsDict[EditablePartTypeEnum.motor] == null
			|| !partsDict.ContainsKey(EditablePartTypeEnum.gearset) || partsDict[EditablePartTypeEnum.gearset] == null
			|| !partsDict.ContainsKey(EditablePartTypeEnum.wheel) || partsDict[EditablePartTypeEnum.wheel] == null
			|| !partsDict.ContainsKey(EditablePartTypeEnum.tire) || partsDict[EditablePartTypeEnum.tire] == null
			|| !partsDict.ContainsKey(EditablePartTypeEnum.frontroller) || partsDict[EditablePartTypeEnum.frontroller] == null
			|| (!partsDict.ContainsKey(EditablePartTypeEnum.midroller) || partsDict[EditablePartTypeEnum.midroller] == null) 
			 && (!partsDict.ContainsKey(EditablePartTypeEnum.rearroller) || partsDict[EditablePartTypeEnum.rearroller] == null))
		{
			return false;
		}

		return true;
	}
}
