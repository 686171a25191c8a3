/*
 * Adds a double-shaft flag, read from the "doubleShaft" entry after the base data is applied.
 */
using UnityEngine;
using System.Collections.Generic;

public class GearsetParts : Parts
 {
	[SerializeField]
	private bool doubleShaft;

	public bool DoubleShaft{
		get{return doubleShaft;}
	}

	public override void SetData(Dictionary<string, object> data){
		base.SetData(data);
		doubleShaft = (bool)data["doubleShaft"];
	}
}
