/*
 * Builds one selectable cell per inventory part ID and tracks which part is focused and which is
 * equipped. SetStartingStates stores the car context, stops any running load, destroys old cells
 * and starts the loadingPart coroutine. That coroutine creates cells a few per frame, records
 * parts that cannot be equipped together with their hint text, and applies the equipped and
 * focused looks as matching cells appear. Clicking a cell only raises onPartFocused; cell looks,
 * the hint box and the details box change when SetFocusedPart is called. The equip, modify and
 * type-arrow buttons pass the focused ID or the arrow value to the public callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Twitchy;
using Twitchy.Localization;
using Twitchy.UI;

public class PartSelectPanel : UIPanelView
{
	/// <summary>
	/// States of the panel's animation; Default is its starting state.
	/// </summary>
	public enum AnimationGroup
	{
		Default
	}

	/// <summary>
	/// Because this is null, every comparison against it is a null check, and it is the default
	/// argument of SetFocusedPart and SetEquipPart.
	/// </summary>
	protected const string PART_EMPTY_ID = null;

	protected PartsType type;
	protected EditablePartTypeEnum editablePartType;
	protected List<string> partInvsIDs;
    protected string carID;
    protected Dictionary<string,string> carData;

	[SerializeField]
	protected PartSelectableCell pfb_partCell;
	
	[SerializeField]
	protected GameObject partSelectCellsContainer;
	
	[SerializeField]
	protected TwitchyGeneralInterface equipBtnInterface;
	
	/// <summary>
	/// Keyed by the id from GetPartsData. Dictionary.Add throws if two inventory IDs resolve to the
	/// same id.
	/// </summary>
	protected Dictionary<string, PartSelectableCell> partCells;

	[SerializeField]
	protected TwitchyGeneralInterface hintBox;

    [SerializeField]
    protected  RectTransform typeDisplayArea;
    public RectTransform TypeDisplayArea
    {
        get
        {
            return typeDisplayArea;
        }
    }

	[SerializeField]
    private PartsDetailsBox partsDetailsBox;

	
	/// <summary>
	/// Kept so that SetStartingStates can stop a load that is still running before it starts a new
	/// one.
	/// </summary>
	protected Coroutine partLoadingCoroutine;
    public string partIDFocused;
    public string partIDEquipped;
	protected bool isAllPartsLoaded; //not used yet
	/// <summary>
	/// While false, cells are built without thumbnails; SetCellsPartsIcons sets it to true so that
	/// cells created later in a running load get icons.
	/// </summary>
	protected bool isToLoadIcon;

	[SerializeField]
	protected float smallPartIconScale = 0.8f;

	[SerializeField]
	protected float mediumPartIconSclae = 0.9f;

	[SerializeField]
	protected string equipTxtKey = "EQUIP";
	
	[SerializeField]
	protected string unequipTxtKey = "UNEQUIP";

    //(_partIDFocused)
	public System.Action<string> onPartSelect;

    //(_partIDEquipped)
	public System.Action<string> onPartEquipped;

    //(_partIDFocused)
    public System.Action<string> onPartFocused;

    //(arrowLeftOrRight)
    public System.Action<int> onTypeArrowClicked;

	/// <summary>
	/// Maps inventory ID to the hint from CheckPartEquiptable; SetFocusedPart shows that text when
	/// such a part is focused.
	/// </summary>
	protected Dictionary<string, string> unequiptablePartInvsIDs = new Dictionary<string, string>();

	/// <summary>
	/// Cells built per frame before loadingPart yields: with 1, ten parts take ten frames. Zero or
	/// less also yields after every cell, because the count reaches 1 first.
	/// </summary>
	[SerializeField]
	protected int partToLoadPerFrame = 1;

	protected override void OnEnable()
	{
		base.OnEnable();
		// Logs a page entry each time the panel is enabled.
		FlurryTopManager.LogEnterPage("Edit", "Part Select");
	}
	
	/// <summary>
	/// Returns null for IDs with no cell, including ones that a running load has not reached yet.
	/// </summary>
	public PartSelectableCell GetPartCell(string invId)
	{
		if (partCells.ContainsKey(invId))
		{
			return partCells[invId];
		}
		
		return null;
	}

	
	protected PartSelectableCell CreatePartCell(Sprite _partThumbnail, PartsData _partData)
	{
        // No parent is set here; loadingPart reparents the cell into the container afterwards.
        PartSelectableCell newPartCell = GameObject.Instantiate(pfb_partCell) as PartSelectableCell;
		newPartCell.gameObject.SetActive(true);

		newPartCell.SetPartIcon(_partThumbnail, _partData);

		return newPartCell;
	}

	/// <summary>
	/// Rebuilds partCells and the unequipable hints on each run.
	/// </summary>
	protected IEnumerator loadingPart(List<string> _partsInvIDs)
	{
		isAllPartsLoaded = false;

		// A new dictionary replaces the old one. Old cell objects are destroyed by
		// SetStartingStates before this coroutine starts.
		partCells = new Dictionary<string, PartSelectableCell>();
		unequiptablePartInvsIDs.Clear();

		int framePartLoadedCnt = 0;
		for (int i = 0; i < _partsInvIDs.Count; i++)
		{
			//load thumbnail
			var partData = GameDataManager.PlayerDataManager.GetPartsData(partInvsIDs[i]);
            var newCellPartID = partData.id;
            PartSelectableCell newCell;
			if (isToLoadIcon)
			{
				newCell = CreatePartCell(ResourcesManager.GetIcon(partData.resId), partData);
			}
			else
			{
				//temp solution
				newCell = CreatePartCell(null, partData);
				// With no icon, the first thumbnail image is hidden instead of showing an empty
				// sprite.
				newCell.ThumbnailImgs[0].gameObject.SetActive(false);
			}

            partCells.Add(newCellPartID, newCell);
			// The button's name carries the part id, so the shared click delegate reads it back
			// from _go.name.
			partCells[newCellPartID].WdBtns[0].gameObject.name = newCellPartID;
			partCells[newCellPartID].WdBtns[0].onClick = delegate(GameObject _go)
			{
				AudioManager.PlaySFX(AudioManager.SFXEnum.PART_SELECT);
				atPartFocused(_go.name);
			};

			// Body parts tint the first thumbnail with the body color and show the sticker on the
			// second image, but only when icons are loaded.
			if(isToLoadIcon && partData is BodyData)
			{
				//deal with body sticker and color
                partCells[newCellPartID].ThumbnailImgs[0].color = ((BodyData)partData).color;
                partCells[newCellPartID].ThumbnailImgs[1].gameObject.SetActive(true);
                partCells[newCellPartID].ThumbnailImgs[1].sprite = ResourcesManager.GetIcon(((BodyData)partData).sticker);
			}

			//record non equipable part, and show it's grayed out
			string hint;
            // Equipable parts may still get the used state. Non-equipable parts get the unable
            // state and their hint, and are never checked for use.
            if (CarRoomController.CheckPartEquiptable(GameDataManager.PlayerDataManager.GetPartsData(newCellPartID), carData, out hint))
			{
				if (CarEditGroupAction.CheckIsPartUsed(carData, editablePartType, carID, partData))
				{
					partCells[newCellPartID].ChangePartStateToUsed();
				}
			}
			else
			{
				unequiptablePartInvsIDs.Add(partInvsIDs[i], hint);
                partCells[newCellPartID].ChangePartStateToUnable();
			}


            // Passing false keeps the cell's local layout values instead of its world position.
            partCells[newCellPartID].transform.SetParent(partSelectCellsContainer.transform, false);

            // SetEquipPart and SetFocusedPart skip IDs that have no cell yet, so their looks are
            // applied here as each matching cell is created.
            if (newCellPartID == partIDEquipped)
			{
                SetEquipPart(newCellPartID, false);
			}

            if (newCellPartID == partIDFocused)
			{
                SetFocusedPart(newCellPartID, false);
			}

			//solve multi parts per frame too heavy issue
			++framePartLoadedCnt;
			if (framePartLoadedCnt >= partToLoadPerFrame)
			{
				framePartLoadedCnt = 0;
				yield return null;
			}
		}
		
		isAllPartsLoaded = true;
	}

	protected void atPartFocused(string _partIDFocused)
	{
		if (onPartFocused != null)
		{
			onPartFocused(_partIDFocused);
		}
	}

	protected override void SetInternalBtns()
	{
		// Passes the currently focused ID to onPartEquipped.
		internalButtonAry[0].onClick = delegate(GameObject _go)
		{
			//send event, part equip.
            onPartEquipped(partIDFocused);
            
		};
		
		// The modify button plays a click sound and passes the focused ID to onPartSelect.
		internalButtonAry[1].onClick = delegate(GameObject _go)
		{
            AudioManager.PlaySFX(AudioManager.SFXEnum.GeneralBtnClick);
            onPartSelect(partIDFocused);
		};
		
		// += adds the delegate value held at this moment, so assigning onTypeArrowClicked later
		// does not reach this button.
		internalButtonAry[2].onSubBtnClicked += onTypeArrowClicked;
		
	}

	protected void Awake ()
	{
		// Puts the hint box straight into its hidden state 0, without a transition.
		hintBox.anims[0].CurrentStateIndex = 0;
	}

    public void SetCellsPartsIcons()
    {
        isToLoadIcon = true;
        // Only cells that already exist are updated here; body color and sticker are not
        // reapplied.
        foreach (var item in partCells)
        {
            var partData = GameDataManager.PlayerDataManager.GetPartsData(item.Key);
            item.Value.SetPartIcon(ResourcesManager.GetIcon(partData.resId), partData);
        }
    }

	public void SetStartingStates(List<string> _partInvsIDs, string _partIDEquipped, string _partIDFocused,string _carID,EditablePartTypeEnum _editablePartType,Dictionary<string,string> _carData)
	{
        carID = _carID;
		partInvsIDs = _partInvsIDs;
		partIDFocused = _partIDFocused;
		partIDEquipped = _partIDEquipped;
		editablePartType = _editablePartType;
        carData = _carData;

		// Each new set of starting states begins without icons.
		isToLoadIcon = false;
		// A load still running from an earlier call is stopped, and its cells leave the container.
		if (partLoadingCoroutine != null)
			StopCoroutine(partLoadingCoroutine);
		if (partCells != null)
			foreach (var cell in partCells.Values)
				Destroy(cell.gameObject);
		partLoadingCoroutine = StartCoroutine(loadingPart(_partInvsIDs));
	}

	/// <summary>
	/// True shows the equip text key and false shows the unequip key, both localized into the
	/// button's first text.
	/// </summary>
	public void SetEquipBtnTxt(bool _isEquipNotUnequip)
	{
		if (_isEquipNotUnequip)
		{
			TwitchyDynamicLocalizer.AutoLocalize(equipBtnInterface.txts[0], equipTxtKey);
		}
		else
		{
			TwitchyDynamicLocalizer.AutoLocalize(equipBtnInterface.txts[0], unequipTxtKey);
		}
	}

	public void SetEnableEquipBtn(bool _isEnable, bool _isAnimImmediate = false)
	{
		internalButtonAry[0].Btn.interactable = _isEnable;
		// Animation state 1 means enabled and 0 means disabled. The immediate path sets
		// CurrentStateIndex, while the other path requests a transition.
		int newAnimStateIdx = _isEnable ? 1 : 0;
		if (_isAnimImmediate)
		{
			internalButtonAry[0].TwitchyAnimations[0].CurrentStateIndex = newAnimStateIdx;
		}
		else 
		{
			internalButtonAry[0].TwitchyAnimations[0].RequestedStateIndex = newAnimStateIdx;
		}
		
	}

	public void SetEnableModifyBtn(bool _isEnable, bool _isAnimImmediate = false)
	{
		// Same scheme as SetEnableEquipBtn, applied to the modify button at index 1.
		internalButtonAry[1].Btn.interactable = _isEnable;
		int newAnimStateIdx = _isEnable ? 1 : 0;
		if (_isAnimImmediate)
		{
			internalButtonAry[1].TwitchyAnimations[0].CurrentStateIndex = newAnimStateIdx;
		}
		else 
		{
			internalButtonAry[1].TwitchyAnimations[0].RequestedStateIndex = newAnimStateIdx;
		}
	}

	public void SetFocusedPart(string _partID = PART_EMPTY_ID,  bool _isPlaySFX = true)
	{
        // The previously focused cell goes back to its equipped look if it is the equipped part,
        // or to its default look otherwise.
        if (!string.IsNullOrEmpty(this.partIDFocused) && this.partIDFocused != PART_EMPTY_ID)
		{
            string lastPartCarID = GameDataManager.PlayerDataManager.GetPartsData(this.partIDFocused).carId;
            if (this.partIDFocused == this.partIDEquipped)
            {
                if(this.partCells.ContainsKey(this.partIDFocused))
                    this.partCells[this.partIDFocused].ChangeUIStateToEquipped();                
            }
            else
            {
                if(this.partCells.ContainsKey(this.partIDFocused))
                    this.partCells[this.partIDFocused].ChangeUIStateToDefault();
            }
		}

		this.partIDFocused = _partID;
		// An empty string is not equal to null, so it still enters this branch.
		if (this.partIDFocused != PART_EMPTY_ID)
		{
            //this flow is for focus
            if (this.partCells.ContainsKey(_partID))
            {
				this.partCells[this.partIDFocused].ChangeUIStateToFocused();
            }

			//set detail infomation
            PartsData focusedData = GameDataManager.PlayerDataManager.GetPartsData(this.partIDFocused);
			// The hint box opens only for parts recorded as non-equipable during loading, and it
			// is hidden for all others.
			if (unequiptablePartInvsIDs.ContainsKey(this.partIDFocused))
			{
				//show hint
				hintBox.anims[0].RequestedStateIndex = 1;
				hintBox.txts[0].text = unequiptablePartInvsIDs[this.partIDFocused];
			}
			else
			{
				//hide hint
				hintBox.anims[0].RequestedStateIndex = 0;
			}
			
			if (focusedData != null)
			{
			    partsDetailsBox.gameObject.SetActive(true);
                // When a different part is equipped, the details box gets the equipped part's data
                // for comparison; otherwise it gets null.
                if (this.partIDEquipped != null && partIDFocused != this.partIDEquipped)
				{
					PartsData equippedData =  GameDataManager.PlayerDataManager.GetPartsData(this.partIDEquipped);
					partsDetailsBox.SetData(TwitchyDynamicLocalizer.Get(focusedData.partsId), focusedData, equippedData);
				}
				else
				{
					partsDetailsBox.SetData(TwitchyDynamicLocalizer.Get(focusedData.partsId), focusedData, null);
				}
			}
		}
		else
		{
			// Clearing focus hides the details box but leaves the hint box in its current state.
			partsDetailsBox.gameObject.SetActive(false);
		}
	}
    
    /// <summary>
    /// Resets the old equipped cell, when it is loaded, and marks the new one.
    /// </summary>
    public void SetEquipPart(string _partID = PART_EMPTY_ID, bool _isPlaySFX = true)
    {
        // The old cell always returns to its default look; its part state is reset only when
        // Changers[1] is not at state 1.
        if (this.partIDEquipped != null && this.partCells.ContainsKey(this.partIDEquipped))
        {
			this.partCells[this.partIDEquipped].ChangeUIStateToDefault();

			//avoid caring car editting situation
			if(this.partCells[this.partIDEquipped].Changers[1].CurrentStateIndex != 1)
				this.partCells[this.partIDEquipped].ChangePartStateToDefault();
        }

        // A null or empty ID clears the equipped part without marking any cell.
        if (_partID == PART_EMPTY_ID || string.IsNullOrEmpty(_partID))
        {
            if (this.partIDEquipped != null && this.partCells.ContainsKey(this.partIDEquipped))
            {
				this.partCells[this.partIDEquipped].ChangeUIStateToDefault();
            }

			this.partIDEquipped = PART_EMPTY_ID;
			return;
		}

        if (this.partCells.ContainsKey(_partID))
        {
			this.partCells[_partID].ChangeUIStateToEquipped();
			this.partCells[_partID].ChangePartStateToEquipped();
        }

        // The ID is stored even when no cell exists yet, so loadingPart can mark that cell when it
        // is created.
        this.partIDEquipped = _partID;
    }

	public void SetUsedPart(string _partID)
    {
		// The indexer throws KeyNotFoundException if no cell exists for _partID.
		partCells[_partID].ChangePartStateToUsed();
    }

	public override void PlayViewLeaveAnimation(System.Action callback) 
	{
		// When the hint is showing, its animation is added to layer 0 of the leave animation so
		// that it exits together with the panel.
		if(hintBox.anims[0].CurrentStateIndex == 1)
		{
			panelChangeAnimationController.LayeredAnimations.AcceptLayerAddCell(0, hintBox.anims[0]);
		}

		base.PlayViewLeaveAnimation(callback);
    }
}
