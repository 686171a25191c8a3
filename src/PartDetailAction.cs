/*
 * Shows the detail page for the static partModifying and routes its six menu buttons to the
 * upgrade, mod and edit group events, to sell and decompose confirmations, and to local locking.
 * Sell and decompose each go from a confirm popup to a Loader page to an API call. On success,
 * HandlePartDisapoear removes the part from the 3D car and from both static car maps. Inventory
 * size is then refreshed, partModifying cleared and the page backed out. Sell and decompose are
 * disabled while the part is locked or in use.
 */
using UnityEngine;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using Twitchy.Localization;

[ActionCategory("GameUI")]
public class PartDetailAction : CarEditGroupAction
{
    /// <summary>
    /// Fired by menu buttons 0 (upgrade), 1 (mod) and 4 (edit, after hiding the edit page).
    /// </summary>
    [UIHint(UIHint.FsmEvent)]
    public FsmEvent upgradeEvent;
    [UIHint(UIHint.FsmEvent)]
    public FsmEvent modEvent;
    [UIHint(UIHint.FsmEvent)]
    public FsmEvent editEvent;

    /// <summary>
    /// Fetched on each first-page entry and reused by LockPart.
    /// </summary>
    PartDetailPanel partDetailPanel;

    /// <summary>
    /// Runs as the Loader page callback. HandlePartDisapoear and updateInventorySize both read
    /// partModifying, so they must run before it is set to null.
    /// </summary>
    protected void atSell()
    {
        CustomizationAPIHandler.SellParts(new List<string>() { partModifying.id }, delegate(bool _isSuccess) {
            if (_isSuccess) {
                HandlePartDisapoear();
                CarRoomController.Instance.UnmountCarPart(editablePartType);
                updateInventorySize(partModifying.type);
                partModifying = null;
                pageBacked();
                FlurryTopManager.LogSuccessSellParts("Part Detail");
            } else {
                // On failure only the Loader page goes away, leaving the detail page showing the
                // same part.
                removePage(MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
            }
        });
    }
    /// <summary>
    /// Same order as atSell, because partModifying is read before it is cleared. The material popup
    /// gets two callbacks: one removes the Loader page and the other steps back from this page.
    /// </summary>
    protected void atDecompose()
    {
        CustomizationAPIHandler.DecomposeParts(new List<string>() { partModifying.id }, delegate(bool _isSuccess, Dictionary<string, int> _mats) {
            if (_isSuccess) { // show got material popup
                HandlePartDisapoear();
                updateInventorySize(partModifying.type);
                CarRoomController.Instance.UnmountCarPart(editablePartType);
                partModifying = null;
                UIResourceManager.ShowGotMaterialPopup(_mats, () => {
                    removePage(MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
                }, () => {
                    pageBacked();
                });
                FlurryTopManager.LogSuccessDecomposed("Part Detail");
            } else {
                removePage(MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
            }
        });
    }
    protected void popPartSellConfirmPopPanel()
    {
        // The message is formatted with the part's sell price. Only a Yes answer starts the sale,
        // under a Loader page.
        PopupPanel _panel = PopupController.AddConfirmPopup(
            string.Empty,
            string.Format(TwitchyDynamicLocalizer.Get("PART_SELL_CONFIRM_MSG"),
            partModifying.sellPrice),
            TwitchyDynamicLocalizer.Get("YES"), TwitchyDynamicLocalizer.Get("NO")
        );
        _panel.onResponded = delegate(PopupPanel.ResponseEnum _response){
            if (_response == PopupPanel.ResponseEnum.Yes) {
                addPage(MainUIController.PageEnum.Loader, atSell, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
            }
        };
        // Logged when the popup opens, before the user answers.
        FlurryTopManager.LogClickSellParts("Part Detail");
    }
    protected void popPartDecomposeConfirmPopPanel()
    {
        // The message is formatted with the localized name of the part.
        PopupPanel _panel = PopupController.AddConfirmPopup(
            string.Empty,
            string.Format(TwitchyDynamicLocalizer.Get("PART_DECOMPOSE_CONFIRM_MSG"),
            TwitchyDynamicLocalizer.Get(partModifying.partsId)),
            TwitchyDynamicLocalizer.Get("YES"), TwitchyDynamicLocalizer.Get("NO")
        );
        _panel.onResponded = delegate(PopupPanel.ResponseEnum _response){
            if (_response == PopupPanel.ResponseEnum.Yes) {
                addPage(MainUIController.PageEnum.Loader, atDecompose, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
            }
        };
        FlurryTopManager.LogClickDecomposed("Part Detail");
    }

    protected override void firstPageEntering()
    {
        // Reveals the edit panel if an earlier step hid it, for example the edit button.
        if (!editPanel.gameObject.activeSelf) {
            showEditPage();
        }
        partDetailPanel = MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PartDetail) as PartDetailPanel;

        // The menu title uses the part's localization key, and the panel is filled from
        // partModifying. That field must already be set by the action that led here.
        MainUIController.Instance.SetMenuTitle(partModifying.partsId, true, true);
        partDetailPanel.SetStartingState(partModifying);
        partDetailPanel.AcceptSet();
        partDetailPanel.onPartsDetailsBoxCloseBtnClicked = pageBacked;
        partDetailPanel.OnClickBackButton = pageBacked;
        // Button indices: 0 upgrade, 1 mod, 2 sell, 3 decompose, 4 shell edit, 5 lock toggle; any
        // other index is ignored.
        partDetailPanel.onMenuBtnsClicked = delegate(int btnIdx) {
            if (btnIdx == 0) {
                changeGroupAction(upgradeEvent);
            } else if (btnIdx == 1) {
                changeGroupAction(modEvent);
            } else if (btnIdx == 2) {
                popPartSellConfirmPopPanel();
            } else if (btnIdx == 3) {
                popPartDecomposeConfirmPopPanel();
            } else if (btnIdx == 4) {
                hideEditPage();
                changeGroupAction(editEvent);
            } else if (btnIdx == 5) {
                LockPart();
            }
        };
        partDetailPanel.LockPart(GameLocalSaveManager.IsPartLocked(partModifying.id));
        // Sell and decompose are disabled here only when needed; otherwise the panel keeps the
        // state left by SetStartingState.
        if (GameLocalSaveManager.IsPartLocked(partModifying.id) || GameDataManager.PlayerDataManager.IsPartInUse(partModifying.id)) {
            partDetailPanel.LockSellAndDecom(true);
        }
        // The shell edit button appears only while the body slot is being edited.
        if (editablePartType == EditablePartTypeEnum.body) {
            partDetailPanel.ShowOrHideShellEditBtn(true);
        } else {
            partDetailPanel.ShowOrHideShellEditBtn(false);
        }

        base.firstPageEntering();
    }

    /// <summary>
    /// Toggles the part's lock in local save and refreshes the panel. Sell and decompose stay
    /// disabled if the part is now locked or in use. Example: unlocking a part that is in use gives
    /// LockSellAndDecom(true); unlocking a part that is not in use gives false.
    /// </summary>
    void LockPart()
    {
        bool isCurLocked = GameLocalSaveManager.IsPartLocked(partModifying.id);
        if (isCurLocked) 
            GameLocalSaveManager.RemoveLockedPart(partModifying.id);
        else
            GameLocalSaveManager.AddLockedPart(partModifying.id);

        partDetailPanel.LockPart(!isCurLocked);
        partDetailPanel.LockSellAndDecom(!isCurLocked || GameDataManager.PlayerDataManager.IsPartInUse(partModifying.id));
    }

    /// <summary>
    /// Clears a sold or decomposed part from the 3D car and from both car maps. It branches on the
    /// static partsType (the type being edited), not on partModifying.type.
    /// </summary>
    static void HandlePartDisapoear()
    {
        // One roller can fill several roller slots, so each slot is checked in both maps. The
        // model slot currently being edited is skipped here, because the callers unmount
        // editablePartType themselves.
        if (partsType == PartsType.roller) {
            if (ModifiedCarDetail.ContainsKey(EditablePartTypeEnum.frontroller.GetName()) && ModifiedCarDetail[EditablePartTypeEnum.frontroller.GetName()] == partModifying.id) {
                if (editablePartType != EditablePartTypeEnum.frontroller) {
                    CarRoomController.Instance.UnmountCarPart(EditablePartTypeEnum.frontroller);
                }
                CarRoomController.UnmountCarDataParts(ModifiedCarDetail, EditablePartTypeEnum.frontroller);
            }
            if (originalCarDetail.ContainsKey(EditablePartTypeEnum.frontroller.GetName()) && originalCarDetail[EditablePartTypeEnum.frontroller.GetName()] == partModifying.id) {
                CarRoomController.UnmountCarDataParts(originalCarDetail, EditablePartTypeEnum.frontroller);
            }
            if (ModifiedCarDetail.ContainsKey(EditablePartTypeEnum.midroller.GetName()) && ModifiedCarDetail[EditablePartTypeEnum.midroller.GetName()] == partModifying.id) {
                if (editablePartType != EditablePartTypeEnum.midroller) {
                    CarRoomController.Instance.UnmountCarPart(EditablePartTypeEnum.midroller);
                }
                CarRoomController.UnmountCarDataParts(ModifiedCarDetail, EditablePartTypeEnum.midroller);
            }
            if (originalCarDetail.ContainsKey(EditablePartTypeEnum.midroller.GetName()) && originalCarDetail[EditablePartTypeEnum.midroller.GetName()] == partModifying.id) {
                CarRoomController.UnmountCarDataParts(originalCarDetail, EditablePartTypeEnum.midroller);
            }
            if (ModifiedCarDetail.ContainsKey(EditablePartTypeEnum.rearroller.GetName()) && ModifiedCarDetail[EditablePartTypeEnum.rearroller.GetName()] == partModifying.id) {
                if (editablePartType != EditablePartTypeEnum.rearroller) {
                    CarRoomController.Instance.UnmountCarPart(EditablePartTypeEnum.rearroller);
                }
                CarRoomController.UnmountCarDataParts(ModifiedCarDetail, EditablePartTypeEnum.rearroller);
            }
            if (originalCarDetail.ContainsKey(EditablePartTypeEnum.rearroller.GetName()) && originalCarDetail[EditablePartTypeEnum.rearroller.GetName()] == partModifying.id) {
                CarRoomController.UnmountCarDataParts(originalCarDetail, EditablePartTypeEnum.rearroller);
            }
        } else {
            // The edited slot of the working copy decides the model: if it holds this part, both
            // model and data are unmounted; if it holds another part, that part is put back on the
            // model; if it is empty or null, the model slot is unmounted.
            if (ModifiedCarDetail.ContainsKey(editablePartType.GetName()) && ModifiedCarDetail[editablePartType.GetName()] != null) {
                if (ModifiedCarDetail[editablePartType.GetName()] == partModifying.id) {
                    CarRoomController.Instance.UnmountCarPart(editablePartType);
                    CarRoomController.UnmountCarDataParts(ModifiedCarDetail, editablePartType);
                } else {
                    // Restores the equipped part on the model. A body part also gets its sticker,
                    // and its color once the part is set.
                    PartsData equippedPartData = GameDataManager.PlayerDataManager.GetPartsData(ModifiedCarDetail[editablePartType.GetName()]);
                    string sticker = (partsType == PartsType.body) ? ((BodyData)equippedPartData).sticker : string.Empty;
                    CarRoomController.Instance.SetCarPart(editablePartType, equippedPartData.partsId, sticker,
                        delegate {
                        if (partsType == PartsType.body) {
                                CarRoomController.Instance.CustomModelCar.SetBodyColor((Color32)((BodyData)equippedPartData).color);
                            }
                        });
                }
            } else {
                CarRoomController.Instance.UnmountCarPart(editablePartType);
            }
            // The snapshot loses the part as well, so a later revert cannot bring back an id that
            // no longer exists.
            if (originalCarDetail.ContainsKey(editablePartType.GetName()) && originalCarDetail[editablePartType.GetName()] == partModifying.id) {
                CarRoomController.UnmountCarDataParts(originalCarDetail, editablePartType);
            }
        }
    }
}
