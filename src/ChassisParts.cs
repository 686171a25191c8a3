/*
 * Adds chassis data to the base part: a rear bumper flag, a motor position, and a double-shaft
 * flag that is derived from the motor position. SetData reads these from a string-keyed
 * dictionary. Mount and Unmount swap the mesh and material and notify listeners by part id. The
 * focus methods and SetTopVisible rewrite the renderer's materials array, where two slots show the
 * top and one slot hides it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChassisParts : Parts
 {
	[SerializeField]
	private bool rearBumper;
	[SerializeField]
	private bool doubleShaft;
	[SerializeField]
	private PartPosition motorPosition = PartPosition.R;

	public bool RearBumper{
		get{return rearBumper;}
	}

	public bool DoubleShaft{
		get{return doubleShaft;}
	}

	public PartPosition MotorPosition{
		get{ return motorPosition; }
	}

	public override void SetData(Dictionary<string, object> data){
		base.SetData(data);
		rearBumper = (bool)data["rearBumper"];
		// The motor position comes from the "centerWeight" entry, and doubleShaft follows from it:
		// a position of C gives true, and R or any other position gives false.
		motorPosition = Util.ParseTo<PartPosition>((string)data["centerWeight"]);
		doubleShaft = motorPosition == PartPosition.C;
		isDummy = false;
	}

	public override void Unmount(Material dummyMat = null){
		isDummy = true;
		if(onUnmounted!=null){
			onUnmounted(this.id);
		}
		PartsMesh = null;

		if(dummyMat!=null){
			PartsMaterial = new Material(dummyMat);
		}else{
			PartsMaterial = null;
		}
		// The array is rewritten only when the renderer already has two slots, so a top hidden by
		// SetTopVisible(false) stays hidden.
		if(PartRenderer.materials.Length>1) PartRenderer.materials = new Material[2]{PartsMaterial, PartsMaterial};
	}

	public override void Mount(Parts3DRes res){
		if(onUnmounted!=null){
			onUnmounted(this.id);
		}
		RefPosAry = res.refPos;
		RefRotAry = res.refRot;

		PartsMesh = res.mesh;

		// The material is copied, so setting its colour leaves res.mat untouched.
		PartsMaterial = new Material(res.mat);
		PartsMaterial.color = res.color;
		
		if(PartRenderer.materials.Length>1) PartRenderer.materials = new Material[2]{PartsMaterial, PartsMaterial};
		if(onMounted!=null){
			onMounted(this.id);
		}
	}

	public override void Focus(int focusLayer){
		base.Focus(focusLayer);
		// Focus always restores two slots, which shows the top even if it was hidden.
		PartRenderer.materials = new Material[2]{PartsMaterial, PartsMaterial};
	}

	public override void UnFocus(int unfocusLayer, Material unfocusMaterial){
		base.UnFocus(unfocusLayer, unfocusMaterial);
		PartRenderer.materials = new Material[2]{unfocusMaterial, unfocusMaterial};
	}

	public void SetTopVisible(bool visible){
		if(visible){
			// Showing the top duplicates the first material into both slots, and hiding it keeps
			// only the first slot.
			PartRenderer.materials = new Material[2]{PartRenderer.material, PartRenderer.material};
		}else{
			PartRenderer.materials = new Material[1]{PartRenderer.material};
		}
	}
}
