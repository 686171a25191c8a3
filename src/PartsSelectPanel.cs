/*
 * Shows part cells through an item cell setter and tracks two indexes, lastSelect for the focused
 * cell and usedIdx for the equipped one, where -1 means none. The owner supplies a per-cell
 * setter, receives picked indexes through onPartFocus, and then calls FocusedPart, EquippedPart
 * and SetPartDetail to restyle cells and fill the details box. The internal buttons raise the
 * equip, modify and type-arrow callbacks, and the hint box toggles with an animation.
 */
using System.Collections.Generic;
using Twitchy.Localization;
using Twitchy.UI;
using UnityEngine;
using UnityEngine.UI;

public class PartsSelectPanel : UIPanelView
{
    [SerializeField]
    private ItemCellSetter partCellSetter;

    [SerializeField]
    private RectTransform typeDisplayArea;
    public RectTransform TypeDisplayArea
    {
        get
        {
            return typeDisplayArea;
        }
    }

    [SerializeField]
    private PartsDetailsBox partsDetailsBox;

    public System.Action onClickHints;
    private bool hintShown;

    public System.Action onPartModify;

    public System.Action<bool> onPartEquip;
    public System.Action onPartUnequip;

    public System.Action<int> onTypeArrowClicked;

    public System.Action<int> onPartFocus;

    List<string> partInvsIDs;

    private int lastSelect = -1;
    private int usedIdx = -1;

    private bool equipMode = true;

    public void SetPartsData(List<string> _partInvIds, System.Action<int, PartSelectCell> itemSetter)
    {
        // Copies the id list so later changes to the caller's list do not shift index lookups, and
        // resets both indexes to -1.
        this.partInvsIDs = new List<string>(_partInvIds);
        lastSelect = -1;
        usedIdx = -1;
        partCellSetter.SetItems(partInvsIDs.Count,
            (int idx, ItemCell item) =>
            {
                PartSelectCell cell = (PartSelectCell)item;
                itemSetter(idx, cell);
                // Wires every cell to report its own index to HandleOnPartPicked.
                cell.SetupButtonListener(idx, HandleOnPartPicked);

                return true;
            });
    }

    public void FocusedPart(int idx, bool equipable)
    {
        // Button states update even when idx is unchanged, and -1 disables the modify button.
        internalButtonAry[0].Btn.interactable = equipable;
        internalButtonAry[1].Btn.interactable = (idx != -1);

        if (idx == lastSelect)
            return;

        // Example: moving focus from equipped cell 2 to cell 5 calls SetHighligh(true, false) on
        // cell 2 and SetHighligh(false, true) on cell 5.
        if (lastSelect != -1)
        {
            PartSelectCell lastCell = (PartSelectCell)partCellSetter.GetItem(lastSelect);
            lastCell.SetHighligh(lastSelect == usedIdx, false);
        }

        if (idx != -1)
        {
            PartSelectCell cell = (PartSelectCell)partCellSetter.GetItem(idx);
            cell.SetHighligh(idx == usedIdx, true);
        }

        lastSelect = idx;
    }

    public void EquippedPart(int idx)
    {
        if (idx == usedIdx)
            return;

        // Clears both highlight flags on the old equipped cell, then sets both on the new one and
        // calls SetInUse(false); an index of -1 only clears.
        if (usedIdx != -1)
        {
            PartSelectCell usedCell = (PartSelectCell)partCellSetter.GetItem(usedIdx);
            usedCell.SetHighligh(false, false);

        }

        if (idx != -1)
        {
            PartSelectCell cell = (PartSelectCell)partCellSetter.GetItem(idx);
            cell.SetHighligh(true, true);
            cell.SetInUse(false);
        }

        usedIdx = idx;
    }

    public void SetPartDetail(string partName, PartsData newPartsData, PartsData equippedPartData)
    {
        if (newPartsData != null)
        {
            partsDetailsBox.gameObject.SetActive(true);
            if (equippedPartData != null)
            {
                partsDetailsBox.SetData(TwitchyDynamicLocalizer.Get(newPartsData.partsId), newPartsData, equippedPartData);
            }
            else
            {
                partsDetailsBox.SetData(TwitchyDynamicLocalizer.Get(newPartsData.partsId), newPartsData, null);
            }
        }
        else
        {
            this.partsDetailsBox.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Flips the current visibility, so a hidden box calls SetHintsBoxVisible(true, msg).
    /// </summary>
    public void SetHintsBoxVisible(string msg = null)
    {
        SetHintsBoxVisible(!hintShown, msg);
    }

    public void SetHintsBoxVisible(bool isVisible, string msg = null)
    {
        // Only a change in visibility animates, with state 1 to show and state 2 to hide. During
        // the tween the first button is disabled and the second is hidden. Afterwards the first
        // button's interactability follows the new visibility, and the second button shows only
        // while the box is hidden.
        if (hintShown != isVisible)
        {
            hintShown = isVisible;
            int tweenTo = isVisible ? 1 : 2;

            ButtonList[0].interactable = false;
            ButtonList[1].gameObject.SetActive(false);

            Interfaces[0].anims[0].AcceptSetRequestedStateIndex(tweenTo, ()=>{
                ButtonList[0].interactable = isVisible;
                ButtonList[1].gameObject.SetActive(!isVisible);
            });
        }

        // A null or empty message keeps the current text.
        if (!string.IsNullOrEmpty(msg))
            Interfaces[0].txts[0].text = msg;
    }

    public void SetEquipMode(bool equip)
    {
        equipMode = equip;
        // equipMode is later passed to onPartEquip, so the button text and the flag the owner
        // receives stay in step.
        Interfaces[1].txts[0].text = equip ? TwitchyDynamicLocalizer.Get("EQUIP") : TwitchyDynamicLocalizer.Get("UNEQUIP");
    }

    public PartSelectCell GetPartCell(string id)
    {
        // An id that is not in the list gives -1, which is passed to GetItem unchanged.
        int idx = partInvsIDs.IndexOf(id);
        return (PartSelectCell)partCellSetter.GetItem(idx);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        FlurryTopManager.LogEnterPage("Edit", "Part Select");
    }

    protected override void SetInternalBtns()
    {
        internalButtonAry[0].onClick = HandelOnClickEquip;
        internalButtonAry[1].onClick = HandelOnClickModify;
        // Attaches the delegate onTypeArrowClicked holds at this moment, so handlers assigned
        // afterwards are not attached.
        internalButtonAry[2].onSubBtnClicked += onTypeArrowClicked;
    }

    protected override void OnClickButton(int idx)
    {
        // Every base-list button first raises onClickHints, with no null check, before the base
        // handling runs.
        onClickHints();
        base.OnClickButton(idx);
    }

    void HandelOnClickEquip(GameObject go)
    {
        onPartEquip(equipMode);
    }
    void HandelOnClickModify(GameObject go)
    {
        AudioManager.PlaySFX(AudioManager.SFXEnum.GeneralBtnClick);
        onPartModify();
    }

    public void EnableArrow(bool isEnable)
    {
        foreach (var item in internalButtonAry[2].Btns)
        {
            item.Btn.interactable = isEnable;
        }
    }

    /// <summary>
    /// The cell argument is ignored: only the index reaches onPartFocus, and nothing is raised when
    /// no listener is set.
    /// </summary>
    void HandleOnPartPicked(int idx, ItemCell cell)
    {
        if (onPartFocus != null)
        {
            onPartFocus(idx);
        }
    }
}
