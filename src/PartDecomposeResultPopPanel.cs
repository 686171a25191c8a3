/*
 * Popup listing the materials a part decomposes into. For each material ID and quantity passed to
 * SetPartsData, it instantiates a slot, fills in the grade star, icon and quantity from the
 * material data, and adds the slot under materialContainer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PartDecomposeResultPopPanel : PopPanel {
	// properties.
	protected Dictionary<string, int> materialsDatas;
	[SerializeField]
	private ModMaterialSlot prefab_mat_slot;
	[SerializeField]
	private Transform materialContainer;



	public void SetPartsData(Dictionary<string, int> _materialsDatas)
	{
		materialsDatas = _materialsDatas;

		foreach (KeyValuePair<string, int> matDataPair in _materialsDatas) 
		{
			ModMaterialSlot slot = Instantiate (prefab_mat_slot);
			string matId = matDataPair.Key;
			int matQty = matDataPair.Value;
			Dictionary<string, object> materialData = GameDataManager.PartsDataManager.GetMaterialData (matId);
			// The grade number is cast directly to GradeStar to pick the star icon.
			int grade = Convert.ToInt32 (materialData ["grade"]);
			slot.RankStarImage.sprite = UIResourceManager.GetGradeIcon ((GradeStar)grade);
			slot.IconImage.sprite = ResourcesManager.GetIcon (matId);
			slot.QtyText.text = matQty.ToString ();
			slot.transform.SetParent (materialContainer, false);
			slot.gameObject.SetActive (true);
		}
	}
}
