/*
 * Lists the player's owned parts as selectable cells and tracks a multi-selection used by the sell
 * and dismantle buttons. SetPartsData stores the parts data and filters, clears the selection and
 * calls ShowPartsUnderFilter, which builds a list of inventory IDs and hands it to
 * CreatePartCells. That method replaces any earlier cells and starts the loadingPart coroutine,
 * which adds partToLoadPerFrame cells per frame. Clicking a cell toggles its highlight and
 * selection unless the part is used by a car or locked. Icons appear only for part types
 * registered through SetCellsPartsIcons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Twitchy.Localization;

public class InventoryPartPanel : UIPanelView
{
	// properties.
	protected Dictionary<string, Dictionary<string, object>> playerPartDictDict;
	/// <summary>
	/// Inventory IDs grouped by part type, read by the type filter and by SetCellsPartsIcons.
	/// </summary>
	protected Dictionary<PartsType, List<string>> playerPartsTypeList;
	protected Coroutine partLoadingCoroutine;
	protected bool isPartsOrderReverse = false;
	public Action<int> OnClickFilterBtns;
	public Action<int> OnClickActionBtns;



	protected OtherFilterEnum otherFilter = OtherFilterEnum.type;
	public OtherFilterEnum OtherFilter{
		get{ return otherFilter; }
	}
	protected List<PartsType> partsTypesFilter = new List<PartsType>();
	public List<PartsType> PartsTypesFilter{
		get{ return partsTypesFilter; }
	}
	/// <summary>
	/// Inventory IDs currently highlighted; SetPartsData clears it, and clicking a highlighted cell
	/// removes that cell's ID.
	/// </summary>
	protected HashSet<string> partsIDsSelected = new HashSet<string>();
	public HashSet<string> PartsIDsSelected{
		get{ return partsIDsSelected; }
	}
	protected HashSet<string> partsIDsUsedByCarSelected = new HashSet<string>();
	public HashSet<string> PartsIDsUsedByCarSelected{
		get{ return partsIDsUsedByCarSelected; }
	}



	// general member.
	protected void SetSelectableCellState(SelectableCell _cell, SelectableCell.State _state)
	{
		// Only Default and Highlight are applied; any other state leaves the cell unchanged.
		if(_state == SelectableCell.State.Default)
		{
			_cell.CurrentState = SelectableCell.State.Default;
		}
		else if(_state == SelectableCell.State.Highlight)
		{
			_cell.CurrentState = SelectableCell.State.Highlight;
		}
	}



	// layout control members.
	protected Dictionary<string, SelectableCell> partInvIDCellPairs = new Dictionary<string, SelectableCell> ();
	protected List<string> partsInvIDs = new List<string> ();
	/// <summary>
	/// Number of cells loadingPart creates before yielding a frame; any value of 1 or less yields
	/// after every cell.
	/// </summary>
	[UnityEngine.SerializeField]
	protected int partToLoadPerFrame = 1;

	[UnityEngine.SerializeField]
	protected SelectableCell pfb_cell;
	/// <summary>
	/// Part types whose cells load icons; cells of other types are shown with the thumbnail hidden.
	/// </summary>
	protected HashSet<PartsType> partsIconPartTypeToLoad = new HashSet<PartsType>();

	protected void CreatePartCells(List<string> _partsInvIDs)
	{
		// Stopping the earlier load keeps it from adding cells for an old list after the old cells
		// are destroyed below.
		if (partLoadingCoroutine != null) 
		{
			StopCoroutine (partLoadingCoroutine);
		}
		foreach (KeyValuePair<string, SelectableCell> idCellPair in partInvIDCellPairs) 
		{
			Destroy (idCellPair.Value.gameObject);
		}
		partInvIDCellPairs.Clear ();
		partLoadingCoroutine = StartCoroutine (loadingPart (_partsInvIDs));
	}
	protected IEnumerator loadingPart(List<string> _partsInvIDs)
	{
		// With partToLoadPerFrame at 3 and 10 IDs, the coroutine yields after cells 3, 6 and 9,
		// and creates the tenth on the fourth frame.
		int framePartLoadedCnt = 0;

		for(int i = 0; i < _partsInvIDs.Count; i ++)
		{
			PartsData partData = GameDataManager.PlayerDataManager.GetPartsData (_partsInvIDs [i]);

			//Instantiate Cell.
			SelectableCell newCell = Instantiate (pfb_cell);
			newCell.gameObject.SetActive (true);
			// The click handler uses the clicked GameObject's name as the inventory ID for its
			// lookups.
			newCell.name = _partsInvIDs [i];
			newCell.Txts [0].text = string.Empty;

			string partInvIDCache = _partsInvIDs [i];
			newCell.WdBtns [0].onClick = (GameObject _go) => {
				handleOnClickCell (_go.name);
			};
			SetSelectableCellState (newCell, SelectableCell.State.Default);

			//Load icon only when specified so.
			if (partsIconPartTypeToLoad.Contains (partData.type)) {
				((PartSelectableCell)newCell).SetPartIcon (ResourcesManager.GetIcon (partData.resId), partData);
			} else {
				newCell.ThumbnailImgs [0].gameObject.SetActive (false);
			}

			//When parts data has already changed prior to reaching here, set appropriate state.
			if (!string.IsNullOrEmpty (partData.carId)) {
				((PartSelectableCell)newCell).ChangePartStateToUsed ();
			} else if (GameLocalSaveManager.IsNewPart (partData.id)) {
				((PartSelectableCell)newCell).ChangePartStateToNew ();
			}
			// Being used by a car takes precedence over being new; the locked state is applied
			// separately, after either of them.
			if (GameLocalSaveManager.IsPartLocked (partData.id)) {
				((PartSelectableCell)newCell).ChangePartStateToLocked ();
			}
			newCell.transform.SetParent (interfaces [0].transform, false);
			// Dictionary.Add throws on a duplicate key, so each inventory ID may appear only once
			// in the list.
			partInvIDCellPairs.Add (_partsInvIDs [i], newCell);

			framePartLoadedCnt++;
			if (framePartLoadedCnt >= partToLoadPerFrame) 
			{
				framePartLoadedCnt = 0;
				yield return null;
			}
		}
	}
	protected void handleOnClickCell(string _partInvID)
	{
		// Parts used by a car or locked only show a message popup and stay unselected. Otherwise
		// the click toggles between Default and Highlight and adds or removes the ID in
		// partsIDsSelected. Sell and dismantle are enabled exactly when at least one ID is
		// selected, with a transition animation.
		SelectableCell cell = partInvIDCellPairs [_partInvID];
		PartsData partData = GameDataManager.PlayerDataManager.GetPartsData (_partInvID);
		if (!string.IsNullOrEmpty (partData.carId)) {
			PopupController.AddMessagePopup (" ", TwitchyDynamicLocalizer.Get ("PARTS_IN_USE"));
		} else if (GameLocalSaveManager.IsPartLocked (partData.id)) {
			PopupController.AddMessagePopup (" ", TwitchyDynamicLocalizer.Get ("PARTS_LOCKED"));
		} else {
			if (cell.CurrentState == SelectableCell.State.Default) {
				SetSelectableCellState (cell, SelectableCell.State.Highlight);
				partsIDsSelected.Add (_partInvID);
				if (!string.IsNullOrEmpty (partData.carId)) {
					partsIDsUsedByCarSelected.Add (_partInvID);
				}
			} else {
				if (cell.CurrentState == SelectableCell.State.Highlight) {
					SetSelectableCellState (cell, SelectableCell.State.Default);
					partsIDsSelected.Remove (_partInvID);
					if (partsIDsUsedByCarSelected.Contains (_partInvID)) {
						partsIDsUsedByCarSelected.Remove (_partInvID);
					}
				}
			}
			if (partsIDsSelected.Count > 0) {
				SetEnableSellBtn (true);
				SetEnableDismantleBtn (true);
			} else {
				SetEnableSellBtn (false);
				SetEnableDismantleBtn (false);
			}
		}
	}

	public void ShowPartsUnderFilter(OtherFilterEnum _otherFilter, List<PartsType> _partsTypesFilter, bool _isPartsOrderReverse)
	{
		//Set default filter parts.
		if (_partsTypesFilter.Count <= 0) {
			_partsTypesFilter = new List<PartsType>();
			PartsType[] types = (PartsType[])Enum.GetValues(typeof(PartsType));
			for(int i = 0; i < types.Length; i ++)
			{
				if (types [i] == PartsType.battery) 
				{
					continue;
				}
				_partsTypesFilter.Add (types [i]);
			}
		}

		//Refresh cell seeds.
		partsInvIDs.Clear ();

		// Lower-cased type names, compared in the non-type branch with each part's lower-cased
		// "partType" string, so differences in case do not matter.
		HashSet<string> partsNameLowerCases = new HashSet<string> ();
		for (int i = 0; i < _partsTypesFilter.Count; i++) 
		{
			partsNameLowerCases.Add (_partsTypesFilter[i].GetName().ToLower ());
		}

		//Filter part reference by type first.
		if (_otherFilter == OtherFilterEnum.type) 
		{
			for (int i = 0; i < _partsTypesFilter.Count; i++) 
			{
				if (playerPartsTypeList.ContainsKey (_partsTypesFilter [i])) 
				{
					List<string> filterdPartIds = playerPartsTypeList [_partsTypesFilter [i]];
					partsInvIDs.AddRange (filterdPartIds);
				}
			}
		} 
		//Filter part reference by others.
		else 
		{
			foreach (KeyValuePair<string, Dictionary<string, object>> idDictPair in playerPartDictDict) 
			{
                string partType = (string) idDictPair.Value["partType"];
                if ( partsNameLowerCases.Contains(partType.ToLower()) )
                {
                    partsInvIDs.Add(idDictPair.Key);
                }
			}
		}

		// Only a copy is reversed, so partsInvIDs keeps the unreversed order.
		List<string> showeingPartInvIds = new List<string> (partsInvIDs);
		if (_isPartsOrderReverse) {
			showeingPartInvIds.Reverse ();
			CreatePartCells (showeingPartInvIds);
		} else {
			CreatePartCells (showeingPartInvIds);
		}
	}

	//Parts icon control based on specified part type.
	public void SetCellsPartsIcons(PartsType _partsType)
	{
		// Recording the type makes cells built later by loadingPart show icons too, while the loop
		// below updates cells already built. The type must be a key of playerPartsTypeList, or the
		// lookup throws.
		partsIconPartTypeToLoad.Add (_partsType);
		List<string> partsInvIDs = playerPartsTypeList [_partsType];
		for (int i = 0; i < partsInvIDs.Count; i++) {
			if (partInvIDCellPairs.ContainsKey (partsInvIDs [i])) {
				PartsData partData = GameDataManager.PlayerDataManager.GetPartsData (partsInvIDs [i]);
				((PartSelectableCell)partInvIDCellPairs [partsInvIDs [i]]).SetPartIcon (ResourcesManager.GetIcon (partData.resId), partData);
			}
		}
	}


	// public method.
	public void SetPartsData(Dictionary<string, Dictionary<string, object>> _playerPartDictDict
							 , Dictionary<PartsType, List<string>> _playerPartsTypeList
							 , bool _isPartsOrderReverse
							 , OtherFilterEnum _otherFilter
							 , List<PartsType>_partsTypesFilter)
	{
		// The collections are kept by reference, so the caller's later changes to them show in the
		// next filter; the selection is cleared and the cells are rebuilt at once.
		playerPartDictDict = _playerPartDictDict;
		playerPartsTypeList = _playerPartsTypeList;
		isPartsOrderReverse = _isPartsOrderReverse;
		otherFilter = _otherFilter;
		partsTypesFilter = _partsTypesFilter;
		partsIDsSelected.Clear ();

		ShowPartsUnderFilter(otherFilter, partsTypesFilter, isPartsOrderReverse);
	}
	//Bottom button control.
	public void SetEnableSellBtn(bool _isEnable, bool _isAnimImmediate = false)
	{
		//Set current state.
		internalButtonAry[1] [0].Btn.interactable = _isEnable;
		// State 1 is the enabled look and 0 the disabled one. An immediate change sets
		// CurrentStateIndex; otherwise RequestedStateIndex lets the animation move there. Sell is
		// button 0 of group 1.
		int stateIdx = (_isEnable) ? 1 : 0;
		if (_isAnimImmediate) 
		{
			//Set immediate animation.
			internalButtonAry [1] [0].TwitchyAnimations [0].CurrentStateIndex = stateIdx;
		}
		else 
		{
			//Set transiting animation.
			internalButtonAry [1] [0].TwitchyAnimations [0].RequestedStateIndex = stateIdx;
		}
	}
	/// <summary>
	/// Works like SetEnableSellBtn, for the dismantle button, which is button 1 of group 1.
	/// </summary>
	public void SetEnableDismantleBtn(bool _isEnable, bool _isAnimImmediate = false)
	{
		//Set current state.
		internalButtonAry[1] [1].Btn.interactable = _isEnable;
		int stateIdx = (_isEnable) ? 1 : 0;
		if (_isAnimImmediate) 
		{
			//Set immediate animation.
			internalButtonAry [1] [1].TwitchyAnimations [0].CurrentStateIndex = stateIdx;
		}
		else 
		{
			//Set transiting animation.
			internalButtonAry [1] [1].TwitchyAnimations [0].RequestedStateIndex = stateIdx;
		}
	}

	protected override void Set ()
	{
		// Both buttons start disabled without animation, which matches the empty selection.
		SetEnableSellBtn (false, true);
		SetEnableDismantleBtn (false, true);
		base.Set ();
	}

	protected override void SetInternalBtns ()
	{
		// The += takes the value OnClickActionBtns has at this moment, so the field must be
		// assigned before this runs; a later assignment is not seen by the button group.
		internalButtonAry[1].onSubBtnClicked += OnClickActionBtns;
		base.SetInternalBtns ();
	}
}
