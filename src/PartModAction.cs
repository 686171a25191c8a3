/*
 * Loads material icons behind a Loader page, then fills the mod panel from partModifying. Choosing
 * a slot opens a confirm popup, and confirming swaps that popup for the Loader page and calls the
 * mod API. On success partModifying is reloaded from player data, modSlotData is set to the
 * modified slot and group action 0 runs; on failure the Loader page is removed. Another button
 * opens the part-element panel, and the material icons are unloaded when the action is left.
 */
using UnityEngine;
using System;
using HutongGames.PlayMaker;
using Twitchy.Localization;

[ActionCategory("GameUI")]
public class PartModAction : CarEditGroupAction
{
    protected override void atBeginLeave(string _executingEvent)
    {
        // Releases the icons loaded in firstPageEntering before the inherited leave logic runs.
        ResourcesManager.UnloadMaterialIcon();
        base.atBeginLeave(_executingEvent);
    }

    /// <summary>
    /// Opens the part-element page. Both the dim background and the panel's back button close it
    /// through the same removePage delegate.
    /// </summary>
    protected void PopPartElementPanel()
    {
        Action _partElementBacked = delegate {
            removePage(MainUIController.PageEnum.PartElement, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
        };
        addPage(MainUIController.PageEnum.PartElement, null, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
        PartElementPanel _partElementPanel = MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PartElement) as PartElementPanel;
        PopPanelDimBackgroundPanel _bg = MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PopPanelDimBackground) as PopPanelDimBackgroundPanel;
        _bg.OnClickDimBackground += _partElementBacked;
        _partElementPanel.OnClickBackButton += _partElementBacked;
    }

    /// <summary>
    /// slotIdx indexes partModifying.modSlots. swapPage replaces the confirm popup with the Loader
    /// page before the API call.
    /// </summary>
    protected void atModPart(int slotIdx)
    {
        swapPage(MainUIController.PageEnum.Loader, MainUIController.PageEnum.ModPartConfirmPopPanel, delegate
        {
            CustomizationAPIHandler.ModPart(partModifying.id, slotIdx, delegate(bool _isSuccess) {
                if (_isSuccess) { // update car data and create new page
                    // Reloaded because the local copy does not yet reflect the mod; the logging
                    // below reads the refreshed slot values.
                    partModifying = GameDataManager.PlayerDataManager.GetPartsData(partModifying.id);
                    modSlotData = partModifying.modSlots[slotIdx];
                    changeGroupAction(0);
                    FlurryTopManager.LogSuccessMod(partModifying.type, partModifying.partsId, partModifying.modSlots[slotIdx].type, partModifying.modSlots[slotIdx].subType, partModifying.modSlots[slotIdx].value, partModifying.modSlots[slotIdx].count);
                } else {
                    removePage(MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
                }
            });
        }, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
    }

    protected override void firstPageEntering()
    {
        addPage(MainUIController.PageEnum.Loader, delegate {
            ResourcesManager.LoadMaterialIcon(delegate(bool success) {
                // The Loader page is removed whatever the success flag of the icon load.
                removePage(MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
                PartModPanel _panel = MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PartMod) as PartModPanel;
                _panel.SetStartingState(partModifying);
                _panel.OnClickBackButton = pageBacked;
                // The panel's OnDisable removes the button's listeners, so each entry adds one; the
                // slot handler is set with = and replaced on every entry.
                _panel.ButtonList[0].onClick.AddListener(delegate {
                    PopPartElementPanel();
                });

                Action modPartConfirmPopPanelBack = delegate {
                    removePage(MainUIController.PageEnum.ModPartConfirmPopPanel, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
                };
                // The slot handler is assigned with =, so only the latest entry's delegate runs.
                // The click is logged before the confirm popup is shown.
                _panel.OnModPartBtnClicked = delegate(int _btnIdx) {
                    FlurryTopManager.LogClickMod(partModifying.type, partModifying.partsId, partModifying.modSlots[_btnIdx].type, partModifying.modSlots[_btnIdx].subType, partModifying.modSlots[_btnIdx].value);
                    addPage(MainUIController.PageEnum.ModPartConfirmPopPanel, delegate {
                        ModPartConfirmPopPanel _modPanel = MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.ModPartConfirmPopPanel) as ModPartConfirmPopPanel;
                        _modPanel.SetupPanelData(partModifying, partModifying.modSlots[_btnIdx]);
                        // Declining and the popup's back button both just remove the confirm
                        // popup.
                        _modPanel.OnClickBackButton += modPartConfirmPopPanelBack;
                        _modPanel.onSelected = delegate(bool _isConfirmed) {
                            if (_isConfirmed) {
                                atModPart(_btnIdx);
                            } else {
                                modPartConfirmPopPanelBack();
                            }
                        };
                    }, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
                };
            });
        }, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
        // Runs right away, without waiting for the icon load to finish.
        base.firstPageEntering();
    }
}
