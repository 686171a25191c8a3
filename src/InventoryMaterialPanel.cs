/*
 * Shows the player's materials as cells under interfaces[0], and splits each material's quantity
 * across cells that hold at most materialCellMaxQuantity each (set in the inspector, 99 by
 * default). SetPartsData must supply the quantities before Set lists the material IDs and builds
 * the cells. Each cell shows its own share of the count and a grade-based state. Its click handler
 * captures the material ID, the cell's index and the cell's quantity.
 */
using System;
using System.Collections.Generic;

public class InventoryMaterialPanel : UIPanelView
{
	// properties.
	private Dictionary<string, int> materialsDatas;



	// layout control members.
	protected Dictionary<string, List<SelectableCell>> materialIDCellPairs = new Dictionary<string, List<SelectableCell>>();
	protected List<string> materialsIDs = new List<string> ();
	[UnityEngine.SerializeField]
	protected int materialCellMaxQuantity = 99;
	[UnityEngine.SerializeField]
	protected SelectableCell		ipfb_cell;
    protected Action<bool, Action> handleAddOrRemoveNumberPopupPanelPage;



	// public methods.
	public void SetPartsData(Dictionary<string, int> _materialData, Action <bool, Action> _handleAddOrRemoveNumberPopupPanelPage)
	{
		materialsDatas = _materialData;
        handleAddOrRemoveNumberPopupPanelPage = _handleAddOrRemoveNumberPopupPanelPage;
	}



	// layout control methods.
	protected void createMatieralCell(string _materialID)
	{
		// The ID must be a key of materialsDatas; a quantity of zero or less builds no cell and
		// adds no list entry.
		int materialDataQuantity = materialsDatas [_materialID];
		int quantityToLoad = materialDataQuantity;

		while (quantityToLoad > 0) 
		{
			Dictionary<string, object> materialData = GameDataManager.PartsDataManager.GetMaterialData (_materialID);

			// For 250 at the default 99, the passes give cells of 99, 99 and 52. quantityToLoad
			// goes 250, 151, 52, and then -47 ends the loop.
			int cellQty = materialCellMaxQuantity;
			if (quantityToLoad < materialCellMaxQuantity) 
			{
				cellQty = quantityToLoad;
			}

			//Instantiate Cell.
			SelectableCell cell = Instantiate (ipfb_cell);
			cell.gameObject.SetActive (true);

			cell.ThumbnailImgs[0].sprite = ResourcesManager.GetIcon (_materialID);
			cell.Txts[1].text = cellQty.ToString ();
			cell.transform.SetParent (interfaces[0].transform, false);
			// Grade 1 maps to state 0, because state indexes start at 0.
			cell.Changers[0].CurrentStateIndex = Convert.ToInt32(materialData["grade"]) - 1;

			if(!materialIDCellPairs.ContainsKey(_materialID))
			{
				materialIDCellPairs.Add (_materialID, new List<SelectableCell> ());
			}
			string materialIDCache = _materialID;
			// Taken before the Add below, so it is this cell's index in the material's list;
			// cellQty is per iteration, so each handler keeps its own share.
			int materialCellNoCache = materialIDCellPairs [_materialID].Count;
			cell.WdBtns [0].onClick = (UnityEngine.GameObject _go) => 
			{
                handleOnClickCell(materialIDCache, materialCellNoCache, cellQty);
			};

			materialIDCellPairs [_materialID].Add (cell);
			quantityToLoad -= materialCellMaxQuantity;
		}
	}
	protected void createMaterialCells(List<string> _materialsIDs)
	{
		for(int i = 0; i < _materialsIDs.Count; i ++)
		{
			createMatieralCell (_materialsIDs [i]);
		}
	}



	// event handler methods.
	protected void handleOnClickCell(string _materialID, int _cellNo, int _cellQty)
	{
	}



	// override methods.
	protected override void Set()
	{
		// Clearing first keeps a repeated call from listing the IDs twice; materialsDatas must
		// already be set.
		materialsIDs.Clear ();
		foreach (KeyValuePair<string, int> idDataPair in materialsDatas) 
		{
			materialsIDs.Add (idDataPair.Key);
		}
		createMaterialCells (materialsIDs);

		base.Set ();
	}
}
