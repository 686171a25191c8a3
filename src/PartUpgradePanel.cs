/*
 * Screen for feeding other parts into a target part to raise its experience. SetPartsData loads
 * the target's data and raw dictionary and resets the selection and counters. It then starts a
 * coroutine that builds one selectable cell per inventory ID, a few per frame. Clicking a cell
 * calls atPartFocused, which toggles it in the selection up to maxPartSelectNum and updates the
 * count, cost, experience bar and a preview of the part after upgrading. It also enables the
 * upgrade button while anything is selected. The upgrade button and ForceUpgrade pass a copy of
 * the selected IDs to OnPartsSelected.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using Twitchy;
using Twitchy.Localization;

public class PartUpgradePanel : UIPanelView
{
    [SerializeField]
    protected Slider expValueBar;
    [SerializeField]
    protected PartSelectableCell pfb_partCell;

    /// <summary>
    /// Cap on how many fodder parts can be selected at once; it is also shown as the denominator of
    /// the count text.
    /// </summary>
    protected int maxPartSelectNum = 5;

    protected PartsType type;
    protected EditablePartTypeEnum editablePartType;

    protected List<string> partInvsIDs;
    protected string targetPartId;

    [SerializeField]
    protected Image levelUpImage;

    /// <summary>
    /// IDs of the currently selected fodder parts; the hash set holds each ID at most once.
    /// </summary>
    protected HashSet<string> partsIDsSelected = new HashSet<string>();
    /// <summary>
    /// Subset of the selection whose parts are attached to a car.
    /// </summary>
    protected HashSet<string> partsIDsUsedByCarSelected = new HashSet<string>();
    private PartsData targetPartData;
    /// <summary>
    /// Cost per selected part, looked up from the target's level in SetPartsData. The shown total
    /// is this times the selection count: 3 parts at 200 shows 600.
    /// </summary>
    private int upgradeCost;
    /// <summary>
    /// Running total of fodderExp over the selected parts, added on select and subtracted on
    /// deselect.
    /// </summary>
    private int fodderExpSum;
    /// <summary>
    /// Raw data of the target part. UpdatePartDataAfter copies it and adds exp to preview the
    /// result without changing this original.
    /// </summary>
    private Dictionary<string, object> origPartDict;
    [SerializeField]
    private PartsDetailsBox partsDetailsAfter;

    public HashSet<string> PartsIDsUsedByCarSelected {
        get { return partsIDsUsedByCarSelected; }
    }

    /// <summary>
    /// First entry of interfaces; part cells are parented under its transform.
    /// </summary>
    protected TwitchyGeneralInterface cellContinaer
    {
        get
        {
            return interfaces[0];
        }
    }

    /// <summary>
    /// Cells keyed by part ID, replaced by a new empty dictionary at the start of each loadingPart
    /// run.
    /// </summary>
    protected Dictionary<string, PartSelectableCell> partCells;

    [SerializeField]
    protected int partToLoadPerFrame = 1;

    /// <summary>
    /// Handle of the running load, so SetPartCells can stop it before starting another.
    /// </summary>
    private Coroutine loadingPartRoutine;

    protected string partIDFocused;

    /// <summary>
    /// Receives a new list holding the selected IDs, so the receiver can change it without touching
    /// the selection.
    /// </summary>
    public Action<List<string>> OnPartsSelected;

    public PartSelectableCell GetPartCell(string invId)
    {
        // Returns null for IDs that have no cell, including ones the loading coroutine has not
        // reached yet.
        if (partCells.ContainsKey(invId))
        {
            return partCells[invId];
        }

        return null;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        FlurryTopManager.LogEnterPage("Edit","Part Upgrade");
    }

    /// <summary>
    /// Instantiates an active cell with the given thumbnail and name; the caller parents it.
    /// </summary>
    protected PartSelectableCell CreatePartCell(Sprite _partThumbnail, string _partName,int grade)
    {
        PartSelectableCell newPartCell = GameObject.Instantiate(pfb_partCell) as PartSelectableCell;
        newPartCell.ThumbnailImgs[0].sprite = _partThumbnail;
        newPartCell.Txts[0].text = _partName;
        newPartCell.gameObject.SetActive(true);
        return newPartCell;
    }
    /// <summary>
    /// Builds one cell per inventory ID, keyed and named by the part data's id. The GameObject name
    /// is what the click handler later passes to atPartFocused.
    /// </summary>
    protected IEnumerator loadingPart(List<string> _partsInvIDs)
    {
        int framePartLoadedCnt = 0;
        partCells = new Dictionary<string, PartSelectableCell>();

        for(int i = 0; i < _partsInvIDs.Count; i++)
        {
            PartsData _partData = GameDataManager.PlayerDataManager.GetPartsData(_partsInvIDs[i]);
            string newCellPartID = _partData.id;
            PartSelectableCell newCell = null;
            newCell = CreatePartCell(null, string.Empty,_partData.grade);
            partCells.Add(newCellPartID, newCell);
            partCells[newCellPartID].gameObject.name = newCellPartID;
            // The clicked object's name, set on the line above, serves as the part ID.
            partCells[newCellPartID].WdBtns[0].onClick = (GameObject _go) => { AudioManager.PlaySFX(AudioManager.SFXEnum.PART_SELECT); atPartFocused(_go.name); };
            partCells[newCellPartID].SetPartIcon(ResourcesManager.GetIcon(_partData.resId), _partData);
            // A part attached to a car is marked used and unable; otherwise a part that is still
            // new is marked new.
            if (!string.IsNullOrEmpty(_partData.carId))
            {
                partCells[newCellPartID].ChangePartStateToUsed();
                partCells[newCellPartID].ChangePartStateToUnable();
            }
            else if (GameLocalSaveManager.IsNewPart(_partData.id))
            {
                partCells[newCellPartID].ChangePartStateToNew();
            }
            // The lock check is separate from the branch above, so a used or new part can also be
            // marked locked and unable.
            if(GameLocalSaveManager.IsPartLocked(_partData.id))
            {
                partCells[newCellPartID].ChangePartStateToLocked();
                partCells[newCellPartID].ChangePartStateToUnable();
            }
            partCells[newCellPartID].transform.SetParent(cellContinaer.transform, false);

            // With partToLoadPerFrame 3 and 7 IDs, cells are built 3, 3, then 1 per frame,
            // yielding after the 3rd and 6th.
            framePartLoadedCnt++;
            if(framePartLoadedCnt >= partToLoadPerFrame)
            {
                framePartLoadedCnt = 0;
                yield return null;
            }
        }
    }

    /// <summary>
    /// Toggles a cell's selection. It refuses with a message popup when the target is at max level,
    /// the cell is used, or the part is locked, checked in that order, so a maxed target reports
    /// only the max-level message.
    /// </summary>
    protected void atPartFocused(string _id)
    {
        if (targetPartData.level >= targetPartData.maxLevel)
        {
            PopupController.AddMessagePopup(" ", TwitchyDynamicLocalizer.Get("PARTS_LEVEL_MAX"));
            return;
        }
        // The dictionary indexer throws if the ID has no cell; clicks arrive only from cells
        // already added to partCells.
        PartSelectableCell partCell = partCells[_id];
        if (partCell.IsUsed())
        {
            PopupController.AddMessagePopup(" ", TwitchyDynamicLocalizer.Get("UNABLE_SELECT"));
            return;
        }
        if(GameLocalSaveManager.IsPartLocked(_id))
        {
            PopupController.AddMessagePopup(" ", TwitchyDynamicLocalizer.Get("PARTS_LOCKED"));
            return;
        }
        PartsData partData = GameDataManager.PlayerDataManager.GetPartsData(_id);
        // A cell in Default state gets selected; a cell in any other state is treated as selected
        // and gets deselected.
        if (partCell.CurrentState == SelectableCell.State.Default)
        {
            // A full selection blocks adding but not removing, since this check sits only on the
            // select branch.
            if (partsIDsSelected.Count >= maxPartSelectNum)
            {
                PopupController.AddMessagePopup(" ", TwitchyDynamicLocalizer.Get("UPGRADE_SLOT_FULL"));
                return;
            }           
            partCell.CurrentState = SelectableCell.State.Highlight;
            partsIDsSelected.Add(_id);
            valueAry[0].text = string.Format("{0}/{1}", partsIDsSelected.Count, maxPartSelectNum);
            valueAry[1].text = (upgradeCost * partsIDsSelected.Count).ToString();

            fodderExpSum += partData.fodderExp;
            // Fill is the target's current exp plus all selected fodder over max exp. Current 40
            // with fodder 30 and 50 against max 100 gives 1.2, which the Slider clamps to its
            // range while the text shows 120/100.
            float fillAmount = (float)(targetPartData.currentExp + fodderExpSum) / (float)targetPartData.maxExp;
            expValueBar.value = fillAmount;
            valueAry[2].text = string.Format("{0}/{1}", targetPartData.currentExp + fodderExpSum, targetPartData.maxExp);

            if (!string.IsNullOrEmpty(partData.carId))
            {
                partsIDsUsedByCarSelected.Add(_id);
            }
        }
        else
        {
            partCell.CurrentState = SelectableCell.State.Default;
            partsIDsSelected.Remove(_id);
            valueAry[0].text = string.Format("{0}/{1}", partsIDsSelected.Count, maxPartSelectNum);
            valueAry[1].text = (upgradeCost * partsIDsSelected.Count).ToString();

            fodderExpSum -= partData.fodderExp;
            float fillAmount = (float)(targetPartData.currentExp + fodderExpSum) / (float)targetPartData.maxExp;
            expValueBar.value = fillAmount;
            valueAry[2].text = string.Format("{0}/{1}", targetPartData.currentExp + fodderExpSum, targetPartData.maxExp);

            if (partsIDsUsedByCarSelected.Contains(_id))
            {
                partsIDsUsedByCarSelected.Remove(_id);
            }
        }

        // The preview uses the running total, so it reflects the whole selection, not just this
        // click.
        UpdatePartDataAfter(fodderExpSum);

        // The button is animated rather than snapped to its new state.
        if(partsIDsSelected.Count > 0)
        {
            SetEnableUpgradeBtn(true, false);
        }
        else
        {
            SetEnableUpgradeBtn(false, false);
        }
        partIDFocused = _id;
    }

    /// <summary>
    /// Previews the target after gaining addExp. It copies the raw dictionary, adds addExp to its
    /// "exp" entry, and lets PartsDataManager build new part data from it, which carries the
    /// resulting level.
    /// </summary>
    private void UpdatePartDataAfter(int addExp)
    {
        Dictionary<string, object> partData = new Dictionary<string, object>(origPartDict);
        partData["exp"] = (Convert.ToInt32(origPartDict["exp"]) + addExp);
        PartsData _partData = GameDataManager.PartsDataManager.CreatePartsData(partData);
        // When the level would change, the details box gets the new and the current data;
        // otherwise it gets only the current data with nothing to compare.
        if(targetPartData.level != _partData.level)
        {
            partsDetailsAfter.SetData(TwitchyDynamicLocalizer.Get(targetPartData.partsId), _partData, targetPartData);
            valueAry[3].text = string.Format("{0}/{1}", _partData.level, _partData.maxLevel);
        }
        else
        {
            partsDetailsAfter.SetData(TwitchyDynamicLocalizer.Get(targetPartData.partsId), targetPartData, null);
            valueAry[3].text = string.Format("{0}/{1}", targetPartData.level, targetPartData.maxLevel);
        }
        // Runs after either branch, so the label always ends up showing the previewed level and
        // max.
        valueAry[3].text = string.Format("{0}/{1}", _partData.level, _partData.maxLevel);
    }

    /// <summary>
    /// Destroys the previous cells, stops any unfinished load, and starts a new one. Every cell a
    /// stopped run created is already in partCells, so it is destroyed too; Destroy takes effect at
    /// the end of the frame.
    /// </summary>
    public void SetPartCells(List<string> _partInvsIDs)
    {
        if (partCells != null)
        {
            foreach (PartSelectableCell partCell in partCells.Values)
            {
                Destroy(partCell.gameObject);
            }
        }
        if (loadingPartRoutine != null)
        {
            StopCoroutine(loadingPartRoutine);
        }
        loadingPartRoutine = StartCoroutine(loadingPart(_partInvsIDs));
    }

    protected override void SetInternalBtns()
    {
        // Added with +=, so handlers already on the button stay. The click plays a sound and
        // passes a copy of the selection.
        internalButtonAry[0].onClick += (GameObject _go) =>
        {
            AudioManager.PlaySFX(AudioManager.SFXEnum.GeneralBtnClick);
            if (OnPartsSelected != null)
            {
                OnPartsSelected(new List<string>(partsIDsSelected));
            }
        };

        base.SetInternalBtns();
    }

    protected override void Set()
    {
        // Snaps the upgrade button to disabled before the base setup runs.
        SetEnableUpgradeBtn(false, true);
        base.Set();
    }

    /// <summary>
    /// Starts work on a new target. It resets the selection, count and cost text and the exp total,
    /// reads the target's data and raw dictionary, then rebuilds the cells and the preview.
    /// </summary>
    public void SetPartsData(List<string> _partInvsIDs, string _targetPartId, EditablePartTypeEnum _editablePartType)
    {
        partsIDsSelected.Clear();
        this.targetPartId = _targetPartId;
        partInvsIDs = _partInvsIDs;
        this.editablePartType = _editablePartType;

        targetPartData = GameDataManager.PlayerDataManager.GetPartsData(targetPartId);
        origPartDict = GameDataManager.PlayerDataManager.GetPlayerPart(targetPartId);
        valueAry[0].text = string.Format("{0}/{1}", 0, maxPartSelectNum);
        valueAry[1].text = "0";
        fodderExpSum = 0;
        // At max level the exp bar is hidden and its text is left as it was; otherwise fill is
        // current over max, so 25 of 100 gives 0.25.
        if (targetPartData.level >= targetPartData.maxLevel)
        {
            expValueBar.gameObject.SetActive(false);
        }
        else
        {
            expValueBar.gameObject.SetActive(true);
            float fillAmount = (float)targetPartData.currentExp / (float)targetPartData.maxExp;
            expValueBar.value = fillAmount;
            valueAry[2].text = string.Format("{0}/{1}", targetPartData.currentExp, targetPartData.maxExp);
        }
        valueAry[3].text = string.Format("{0}/{1}", targetPartData.level, targetPartData.maxLevel);
        // The cost is taken from the level at this moment.
        upgradeCost = GameDataManager.PartsDataManager.GetUpgradeCost(targetPartData.level);

        SetPartCells(partInvsIDs);

        // The preview starts with the target compared against itself, showing no change.
        partsDetailsAfter.SetData(TwitchyDynamicLocalizer.Get(targetPartData.partsId), targetPartData, targetPartData);
        SetEnableUpgradeBtn(false, false);
    }

    /// <summary>
    /// Fires the same callback as the upgrade button, without its click sound and regardless of
    /// whether the button is interactable.
    /// </summary>
    public void ForceUpgrade()
    {
        if (OnPartsSelected != null)
        {
            OnPartsSelected(new List<string>(partsIDsSelected));
        }
    }

    public void SetEnableUpgradeBtn(bool _isEnable, bool _isAnimImmediate = false)
    {
        internalButtonAry[0].Btn.interactable = _isEnable;
        // State 1 means enabled and 0 disabled. An immediate change sets the animation's current
        // state; otherwise the state is requested.
        int stateIndex = _isEnable ? 1 : 0;
        if (_isAnimImmediate)
        {
            internalButtonAry[0].TwitchyAnimations[0].CurrentStateIndex = stateIndex;
        }
        else
        {
            internalButtonAry[0].TwitchyAnimations[0].RequestedStateIndex = stateIndex;
        }
    }

    /// <summary>
    /// Plays the level-up banner. In 0.1 s it fades in while moving from 170 units below its anchor
    /// to the anchor, waits 0.3 s, then in 0.1 s fades out while moving 170 units above. It stays
    /// active afterwards at alpha 0.
    /// </summary>
    public void ShowLevelUpAnimation()
    {
        Color cFrom = new Color(1, 1, 1, 0);
        Color cTo = Color.white;
        Vector2 posFrom = new Vector2(0, -170);
        Vector2 posTo = Vector2.zero;
        Vector2 posEnd = new Vector2(0, 170);
        levelUpImage.gameObject.SetActive(true);
        levelUpImage.color = cFrom;
        levelUpImage.rectTransform.anchoredPosition = posFrom;
        // Tweens a value from 0 to 1 over 0.1 s; the callback lerps color and position by that
        // value.
        LeanTween.value(levelUpImage.gameObject, (float val) =>
        {
            levelUpImage.color = Color.Lerp(cFrom, cTo, val);
            levelUpImage.rectTransform.anchoredPosition = Vector2.Lerp(posFrom, posTo, val);
        }, 0, 1, 0.1f).setOnComplete(() => {
            // The pause and the leave tween are chained from completion, so a second call partway
            // through starts a new chain without cancelling the first.
            LeanTween.delayedCall(0.3f, () => {
                LeanTween.value(levelUpImage.gameObject, (float val) =>
                {
                    levelUpImage.color = Color.Lerp(cTo, cFrom, val);
                    levelUpImage.rectTransform.anchoredPosition = Vector2.Lerp(posTo, posEnd, val);
                }, 0, 1, 0.1f);
            });
        });
    }
}
