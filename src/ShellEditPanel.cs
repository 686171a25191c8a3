/*
 * Drives a shell editing panel that switches between a color picker and a sticker grid, sliding
 * one out and the other in. SetInternalBtns wires the revert, save and mode-toggle buttons to
 * public callbacks. Sticker cell clicks pass through stickerPicked to OnStickerPicked. The owner
 * fills the grid with SetStickers, then marks cells with FocusedSticker and EquippedSticker, which
 * share lastSelect and usedIdx to restore a cell's earlier highlight. editColorMode decides which
 * editor the enter and leave animations move.
 */
using System;
using System.Collections.Generic;
using Twitchy.Logic;
using UnityEngine;
using UnityEngine.UI;

public class ShellEditPanel : UIPanelView
{
    public System.Action OnRevert;
    public System.Action OnSave;
    public System.Action<bool> OnChangeMode;
    public System.Action<int> OnStickerPicked;

    [SerializeField]
    private TwitchyColorPicker colorPicker;
    [SerializeField]
    private ItemCellSetter stickerCellSetter;
    
    /// <summary>
    /// True while the color picker is the active editor; ChangeMode flips it and the enter and
    /// leave animations read it.
    /// </summary>
    private bool editColorMode = true;
    /// <summary>
    /// Index of the cell that last got the focus highlight, or -1 before any cell is focused.
    /// </summary>
    private int lastSelect = -1;
    /// <summary>
    /// Index of the equipped sticker cell, or -1 before any is equipped; FocusedSticker reads it so
    /// a cell losing focus keeps its equipped marker.
    /// </summary>
    private int usedIdx = -1;

    public void SetStartingColor(Color color)
    {
        colorPicker.SetStartingColor(color);
    }

    public void SetStickers(StoreDataManager.Currency currencyType, int cost, Dictionary<string, StickerResData> stickersDict)
    {
        // Keys are copied into a list so the setter's integer index can address them. The
        // dictionary's enumeration order becomes the cell order and the index later passed to
        // OnStickerPicked.
        var stickerKeys = new List<string>(stickersDict.Keys);

        stickerCellSetter.SetItems(stickerKeys.Count, (idx, item) =>
        {
            var cell = item as PartSelectCell;
            var resData = stickersDict[stickerKeys[idx]];
            // Each cell gets two icons: a base icon from the sticker's target resource and a cover
            // icon from the sticker key itself.
            cell.icon = ResourcesManager.GetIcon(resData.target);
            cell.iconCover = ResourcesManager.GetIcon(stickerKeys[idx]);
            // Every sticker shows the same currency and cost passed in.
            cell.SetPrice(currencyType, cost);
            cell.SetupButtonListener(idx, stickerPicked);
            return true;
        });
    }

    public void SetStickerColor(Color newColor)
    {
        // Tints the icon image of every cell, so a new shell color shows on all stickers at once.
        stickerCellSetter.ForEachItem((idx, item) =>
        {
            item.IconImage.color = newColor;
            return true;
        });
    }

    public void FocusedSticker(int idx)
    {
        if (idx == lastSelect)
        {
            return;
        }

        // The previously focused cell loses only its focus highlight and keeps the equipped marker
        // if it is the equipped cell. With lastSelect at -1 there is nothing to restore.
        // Throughout this class, SetHighligh gets the equipped test first and the focus flag
        // second.
        if (lastSelect != -1)
        {
            var lastCell = stickerCellSetter.GetItem(lastSelect) as PartSelectCell;
            lastCell.SetHighligh(lastSelect == usedIdx, false);
        }

        var cell = stickerCellSetter.GetItem(idx) as PartSelectCell;            
        cell.SetHighligh(idx == usedIdx, true);
        lastSelect = idx;
    }

    public void EquippedSticker(int idx)
    {
        if (idx == usedIdx)
        {
            return;
        }

        // The old equipped cell is cleared of both markers and the new one gets both, so equipping
        // also shows focus on that cell.
        if (usedIdx != -1)
        {
            var lastCell = stickerCellSetter.GetItem(usedIdx) as PartSelectCell;
            lastCell.SetHighligh(false, false);
        }

        var cell = stickerCellSetter.GetItem(idx) as PartSelectCell;
        cell.SetHighligh(true, true);
        usedIdx = idx;
    }

    /// <summary>
    /// Forwards to the color picker, so handlers are stored on the picker rather than on this
    /// panel.
    /// </summary>
    public Action<Color> OnColorPicked
    {
        get { return colorPicker.OnColorPicked; }
        set { colorPicker.OnColorPicked = value; }
    }

    private void stickerPicked(int idx, ItemCell cell)
    {
        if (OnStickerPicked != null)
        {
            OnStickerPicked(idx);
        }
    }

    private void ShowColorPicker(Action callback)
    {
        // Moves the picker to x 0 over 0.2 seconds and runs callback when the tween completes. The
        // Hide methods move the same transform to x 800 at the same height.
        LeanTween.move(colorPicker.CacheTransform, new Vector2(0, 460), 0.2f).setOnComplete(callback);
    }

    private void HideColorPicker(Action callback)
    {
        LeanTween.move(colorPicker.CacheTransform, new Vector2(800, 460), 0.2f).setOnComplete(callback);
    }

    private void ShowStickers(Action callback)
    {
        LeanTween.move(stickerCellSetter.CacheTransform, new Vector2(0, 460), 0.2f).setOnComplete(callback);
    }

    private void HideStickers(Action callback)
    {
        LeanTween.move(stickerCellSetter.CacheTransform, new Vector2(800, 460), 0.2f).setOnComplete(callback);
    }

    private void ChangeMode()
    {
        // The flag flips before the animations start, so both the branch below and animationEnd
        // see the new mode.
        editColorMode = !editColorMode;
        // The mode, revert and save buttons stay disabled through the whole hide-then-show chain
        // (0.2 s + 0.2 s), so a second tap cannot start overlapping tweens.
        internalButtonAry[1].Btn.interactable = false;
        internalButtonAry[0][0].Btn.interactable = false;
        internalButtonAry[0][1].Btn.interactable = false;

        var animationEnd = new Delegate.VoidDelegate(() =>
        {
            // Changer state 1 stands for color mode and 0 for sticker mode, matching the initial
            // state set in SetInternalBtns.
            internalButtonAry[1].TwitchyChangerAry[0].CurrentStateIndex = editColorMode ? 1 : 0;
            internalButtonAry[1].Btn.interactable = true;
            internalButtonAry[0][0].Btn.interactable = true;
            internalButtonAry[0][1].Btn.interactable = true;

            // Listeners hear about the new mode only after both tweens have finished.
            if (OnChangeMode != null)
            {
                OnChangeMode(editColorMode);
            }
        });

        // The outgoing editor slides away first, and the incoming one starts only from that
        // tween's completion callback, so the two never move at the same time.
        if (editColorMode)
        {
            HideStickers(() =>
            {
                ShowColorPicker(() =>
                {
                    animationEnd();
                });
            });
        }
        else
        {
            HideColorPicker(() =>
            {
                ShowStickers(() =>
                {
                    animationEnd();
                });
            });
        }
    }

    protected override void SetInternalBtns()
    {
        // Button row 0 holds revert and save; button 1 toggles the mode.
        internalButtonAry[0][0].onClick += (go) =>
        {
            if (OnRevert != null)
            {
                OnRevert();
            }
        };
        internalButtonAry[0][1].onClick += (go) =>
        {
            if (OnSave != null)
            {
                OnSave();
            }
        };

        // Starts the toggle's changer at state 1 to match editColorMode's initial value of true.
        internalButtonAry[1].TwitchyChangerAry[0].CurrentStateIndex = 1;
        internalButtonAry[1].onClick += (go) =>
        {
            ChangeMode();
        };

        base.SetInternalBtns();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        FlurryTopManager.LogEnterPage("Edit", "Shell Edit");
    }

    public override void PlayViewEnterAnimation(Action _callback)
    {
        // Only the editor for the current mode slides in. Its callback is empty, so the base
        // animation and _callback run without waiting for this tween.
        if (editColorMode == true)
        {
            ShowColorPicker(() => { });
        }
        else
        {
            ShowStickers(() => { });
        }

        base.PlayViewEnterAnimation(_callback);
    }

    public override void PlayViewLeaveAnimation(Action _callback)
    {
        // Mirrors the enter animation: the current editor slides out while the base leave
        // animation runs.
        if (editColorMode == true)
        {
            HideColorPicker(() => { });
        }
        else
        {
            HideStickers(() => { });
        }

        base.PlayViewLeaveAnimation(_callback);
    }
}
