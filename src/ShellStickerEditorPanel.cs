/*
 * Builds a sticker grid for a shell from a dictionary of sticker data, one instantiated cell per
 * key, and tracks which sticker is focused and which is equipped. SetPartsData must run first: it
 * stores the dictionary, builds the cells through SetCells, then points focus and equipment at the
 * starting sticker. Both properties are write-only. They update the cells' state changers,
 * Changers[0] for focus and Changers[1] for the equipped marker, looked up by the same string keys
 * as the data dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ShellStickerEditorPanel : UIPanelView
{
    private Dictionary<string, StickerResData> stickersDict;

    [SerializeField]
    protected SelectableCell pfb_stickerCell;

    protected string equippedSticker;

    [SerializeField]
    protected GameObject stickerCellsContainers;
    protected Dictionary<string, SelectableCell> stickerCells;

    public string FocusedSticker
    {
        set
        {
            // Before focus moves, the old cell is restored to state 2 if it is the equipped
            // sticker and to 0 otherwise. The new cell then takes state 1. Example: with A
            // equipped and focus moving from A to B, A's changer goes to 2 and B's to 1.
            if (string.IsNullOrEmpty(focusedSticker) == false)
            {
                if (equippedSticker == focusedSticker)
                    stickerCells[focusedSticker].Changers[0].CurrentStateIndex = 2;

                else
                    stickerCells[focusedSticker].Changers[0].CurrentStateIndex = 0;
            }

            focusedSticker = value;
            stickerCells[focusedSticker].Changers[0].CurrentStateIndex = 1;
        }
    }
    protected string focusedSticker;

    public string EquippedSticker
    {
        set
        {
            // The previous equipped cell has both its focus and equipped changers reset to 0; the
            // new one gets state 2 on Changers[1].
            if (string.IsNullOrEmpty(equippedSticker) == false)
            {
                stickerCells[equippedSticker].Changers[0].CurrentStateIndex = 0;
                stickerCells[equippedSticker].Changers[1].CurrentStateIndex = 0;
            }

            stickerCells[value].Changers[1].CurrentStateIndex = 2;

            this.equippedSticker = value;
        }
    }

    protected void SetCells(Color shellColor)
    {
        // Cost and currency type come from the change_sticker entry of the body edit costs, and
        // every cell shows them identically.
        var price_data = (Dictionary<string, object>)GameDataManager.PartsDataManager.BodyEditCost["change_sticker"];

        var cost = System.Convert.ToInt32(price_data["currency"]);
        var currencyType = Util.ParseTo<StoreDataManager.Currency>((string)price_data["currency_type"]);

        // Cells are keyed by sticker key so the focus and equipped setters can find them.
        stickerCells = new Dictionary<string, SelectableCell>();

        foreach (var kp in stickersDict)
        {
            var aCell = (SelectableCell)GameObject.Instantiate(pfb_stickerCell);
            stickerCells.Add(kp.Key, aCell);

            aCell.ThumbnailImgs[0].sprite = ResourcesManager.GetIcon(kp.Value.target);
            aCell.ThumbnailImgs[0].color = shellColor;
            aCell.ThumbnailImgs[1].sprite = ResourcesManager.GetIcon(kp.Key);
            aCell.Txts[0].text = cost.ToString();
            // The currency enum's numeric value selects the changer state that shows that
            // currency.
            aCell.Changers[3].CurrentStateIndex = (int)currencyType;

            // A per-iteration copy of the key, so each click handler captures its own sticker
            // rather than a shared loop variable.
            var stickerCache = kp.Key;
            aCell.WdBtns[0].onClick = (_go) =>
            {
                // A click focuses the sticker and then notifies onStickerPicked; it does not equip
                // it.
                FocusedSticker = stickerCache;
                onStickerPicked(stickerCache);
            };


            // Passing false keeps the prefab's local layout values instead of preserving its world
            // position under the container.
            aCell.transform.SetParent(stickerCellsContainers.transform, false);
            aCell.CurrentState = SelectableCell.State.Default;
        }
    }

    protected override void Set()
    {
        base.Set();
    }

    public void SetPartsData(Dictionary<string, StickerResData> _stickersDict, string _startingSticker, Color shellColor)
    {
        this.stickersDict = _stickersDict;

        SetCells(shellColor);

        // Both setters use the starting sticker, which must be a key of _stickersDict, or the
        // dictionary lookups throw KeyNotFoundException.
        FocusedSticker = _startingSticker;
        EquippedSticker = _startingSticker;
    }

    public Action<string> onStickerPicked;
}
