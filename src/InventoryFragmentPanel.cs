/*
 * Shows the player's part fragments as cells under interfaces[0], and splits each fragment's
 * quantity across cells that hold at most fragmentCellMaxQuantity each. A caller must first pass
 * the quantities and a popup-page handler to SetPartsData; Set then lists the fragment IDs and
 * builds the cells. Clicking a cell opens the fragment create confirm popup through that handler,
 * and a confirmed choice raises OnCreatePart with the fragment ID. UpdateFragments later rewrites
 * or removes the last cell of one fragment.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class InventoryFragmentPanel : UIPanelView
{
	// properties.
	private Dictionary<string, int> fragmentsDatas;



	/// <summary>
	/// Raised with the fragment ID only when the confirm popup reports a positive selection.
	/// </summary>
	public Action<string> OnCreatePart;



	// layout control members.
	protected Dictionary<string, List<SelectableCell>> fragmentIDCellPairs = new Dictionary<string, List<SelectableCell>>();
	protected List<string> fragmentsIDs = new List<string> ();
	protected int fragmentCellMaxQuantity = 999;
	[UnityEngine.SerializeField]
	protected SelectableCell		ipfb_cell;
    protected Action<bool, Action> handleAddOrRemoveFragmentCreateConfirmPopPanelPage;


	// public method.
	public void UpdateFragments(string _fragmentID, int fragQty)
	{
		// Only the last cell of the fragment is touched: a positive quantity rewrites its
		// "quantity/frag" text, and zero or less destroys it and drops it from the list. The ID
		// must already be a key of fragmentIDCellPairs or the lookup throws; an empty list leaves
		// everything unchanged.
		Dictionary<string, object> partDict = (Dictionary<string, object>)GameDataManager.PartsDataManager.GetPartsDict (_fragmentID);
		int combineCnt = Convert.ToInt32 (partDict ["frag"]);
		List<SelectableCell> fragCells = fragmentIDCellPairs [_fragmentID];
		if (fragCells.Count > 0) 
		{
			if (fragQty > 0) 
			{
				fragCells [fragCells.Count - 1].Txts [0].text = fragQty + "/" + combineCnt;
			} 
			else 
			{
				Destroy (fragCells [fragCells.Count - 1].gameObject);
				fragCells.RemoveAt (fragCells.Count - 1);
			}
		}
	}
		
	public void SetPartsData(Dictionary<string, int> _fragmentsDatas, Action <bool, Action> _handleAddOrRemoveFragmentCreateConfirmPopPanelPage)
	{
		fragmentsDatas = _fragmentsDatas;
        handleAddOrRemoveFragmentCreateConfirmPopPanelPage = _handleAddOrRemoveFragmentCreateConfirmPopPanelPage;
	}



	// layout control methods.
	protected void createFragmentCells(List<string> _fragmentsIDs)
	{
		for(int i = 0; i < _fragmentsIDs.Count; i ++)
		{
			createFragmentCell (_fragmentsIDs [i]);
		}
	}
	protected void createFragmentCell(string _fragmentID)
	{
		// The ID must be a key of fragmentsDatas. A quantity of zero or less builds no cell and
		// adds no list entry.
		int fragmentDataQuantity = fragmentsDatas [_fragmentID];
		int quantityToLoad = fragmentDataQuantity;

		while (quantityToLoad > 0) 
		{
			Dictionary<string, object> partDict = (Dictionary<string,object>)GameDataManager.PartsDataManager.GetPartsDict (_fragmentID);
			int combineCnt = Convert.ToInt32 (partDict ["frag"]);

			// Each pass fills one cell with up to fragmentCellMaxQuantity and subtracts the full
			// maximum. For 2500 with the default 999 this gives cells of 999, 999 and 502, after
			// which quantityToLoad reaches -497 and the loop ends.
			int cellQty = fragmentCellMaxQuantity;
			if (quantityToLoad < fragmentCellMaxQuantity) 
			{
				cellQty = quantityToLoad;
			}

			//Instantiate Cell.
			SelectableCell cell = Instantiate (ipfb_cell);
			cell.gameObject.SetActive (true);

			cell.ThumbnailImgs[0].sprite = ResourcesManager.GetIcon (_fragmentID);
			cell.Txts[0].text = cellQty + "/" + combineCnt;
			cell.transform.SetParent (interfaces[0].transform, false);
			// Grade starts at 1 while state indexes start at 0, so grade 1 selects state 0.
			cell.Changers[0].CurrentStateIndex = Convert.ToInt32(partDict["grade"]) - 1;

			if(!fragmentIDCellPairs.ContainsKey(_fragmentID))
			{
				fragmentIDCellPairs.Add (_fragmentID, new List<SelectableCell> ());
			}
			string materialIDCache = _fragmentID;
			// This is read before the Add below, so it equals this cell's index in the list.
			// cellQty is declared inside the loop, so each click handler keeps its own value.
			int materialCellNoCache = fragmentIDCellPairs [_fragmentID].Count;
            cell.WdBtns[0].onClick = (UnityEngine.GameObject _go) =>
            {
                handleOnClickCell(materialIDCache, materialCellNoCache, cellQty);
            };
            fragmentIDCellPairs[_fragmentID].Add (cell);
			quantityToLoad -= fragmentCellMaxQuantity;
		}
	}


	protected void handleOnClickCell(string _fragmentID, int _cellNo, int _cellQty)
	{
        var cell = fragmentIDCellPairs [_fragmentID] [_cellNo];

        var  partData = GameDataManager.PartsDataManager.GetPartsDict(_fragmentID);

        // The popup is fetched and configured inside the callback passed along with true, so that
        // setup runs only when the handler invokes it.
        handleAddOrRemoveFragmentCreateConfirmPopPanelPage(true, () => {
            var confirmPopPanel = (FragmentCreateConfirmPopPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.FragmentCreateConfirmPopPanel);
            confirmPopPanel.PlayAnimation(0, true);
            confirmPopPanel.onSelected = (bool _isSelected) =>
            {
                if (_isSelected)
                {
                    if (OnCreatePart != null)
                    {
                        OnCreatePart(_fragmentID);
                    }
                }
            };
            confirmPopPanel.SetPartsData(partData);
            confirmPopPanel.PlayViewEnterAnimation();
        });
	}


	// override methods.
	protected override void Set()
	{
        // Clearing first keeps a repeated call from listing the IDs twice. SetPartsData must have
        // run, since fragmentsDatas is read here.
        fragmentsIDs.Clear ();
		foreach (KeyValuePair<string, int> idDataPair in fragmentsDatas) 
		{
			fragmentsIDs.Add (idDataPair.Key);
		}
		createFragmentCells (fragmentsIDs);

		base.Set ();
	}
}
