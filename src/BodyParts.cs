using LitJson;
using UnityEngine;

public class BodyParts : Parts {
	public void ChangeSticker(Texture tex){
		// Unloads the old decal before replacing it, so that texture must not be used elsewhere.
		Resources.UnloadAsset (PartsMaterial.GetTexture ("_DecalTex"));
		PartsMaterial.SetTexture ("_DecalTex", tex);
	}

	public void ChangeColor(Color32 color){
		PartsMaterial.color = color;
	}

	public override void Mount( Parts3DRes res){
		if (onUnmounted != null)
			onUnmounted(this.id);
		RefPosAry = res.refPos;
		RefRotAry = res.refRot;
		PartsMesh = res.mesh;
		if (PartsMaterial != null) {
		}
		if(res.mat != null)
			PartsMaterial = new Material(res.mat);
		if (onMounted != null)
			onMounted(this.id);
	}
}
