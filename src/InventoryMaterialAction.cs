/*
 * Runs the material tab of the inventory. It loads material icons and then the player's material
 * counts, in a chained loading sequence. When that finishes, it gives the counts to the material
 * panel along with a callback that opens and closes the number popup page. On exit it unloads the
 * material icons that step 0 loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;

    [ActionCategory ("GameUI")]
    public class InventoryMaterialAction : InventoryGroupAction
	{
        /// <summary>
        /// Material counts keyed by material id, filled by loading step 1.
        /// </summary>
        private Dictionary<string, int> materialData;
        private InventoryMaterialPanel materialPanel;

        /// <summary>
        /// Each step calls this method again with the next index; step 0 only advances from the
        /// icon-load callback. A failed icon load stops the chain, so the completion callback never
        /// runs.
        /// </summary>
        protected override void pageLoading (int _loadItemIdx, System.Action _callback, System.Action<float> _completionRatioCallback)
        {
            switch (_loadItemIdx)
            {
                case 0: // Material Icons
                    ResourcesManager.LoadMaterialIcon ((bool success) => {
                        if (success)
                        {
                            pageLoading (_loadItemIdx + 1, _callback, _completionRatioCallback);
                        }
                    });
                    break;
                case 1: // Get player materials data
                    this.materialData = GameDataManager.PlayerDataManager.MaterialData;
                    pageLoading (_loadItemIdx + 1, _callback, _completionRatioCallback);
                    break;
                // Any index past the last step finishes the sequence.
                default:
                    if (_callback != null)
                    {
                        _callback ();
                    }
                    break;
            }
        }

        protected override void firstPageEntering ()
        {
            // The panel is fetched before loading starts so that the completion callback below can
            // fill it.
            this.materialPanel = (InventoryMaterialPanel)MainUIController.Instance.GetPanelView (MainUIController.PanelViewID.InventoryMaterial);
            this.materialPanel.PlayAnimation (0, true);
            // Put load resources here
            pageLoading (() => {
                // This runs only after all loading steps, so materialData is set when the panel
                // receives it.
                this.materialPanel.SetPartsData (this.materialData, this.AddOrRemoveNumberPopupPanel);
                this.materialPanel.PlayViewEnterAnimation ();
            }, null);
            // The base call subscribes the shared group panel's tab and back handlers.
            base.firstPageEntering ();
        }

        /// <summary>
        /// Raises the exit event.
        /// </summary>
        public override void OnExit ()
        {
            // Unloads resources from action which won't be used again
            ResourcesManager.UnloadMaterialIcon ();
            base.OnExit ();
        }

        /// <summary>
        /// With _isAdd true, this pushes the number popup page; once added, its back button and the
        /// dim background both remove it, and then _callback runs. With false, the page is removed
        /// and _callback is forwarded to removePage.
        /// </summary>
        public void AddOrRemoveNumberPopupPanel(bool _isAdd, System.Action _callback = null)
        {
            if (_isAdd)
            {
                System.Action numberPopPanelPageBack = () => {
                    this.removePage (MainUIController.PageEnum.NumberPopPanel);
                };
                this.addPage (MainUIController.PageEnum.NumberPopPanel, () => {
                    NumberPopPanel numberPopPanel = (NumberPopPanel)MainUIController.Instance.GetPanelView (MainUIController.PanelViewID.NumberPopPanel);
                    PopPanelDimBackgroundPanel popPanelDimBackgroundPanel = (PopPanelDimBackgroundPanel)MainUIController.Instance.GetPanelView (MainUIController.PanelViewID.PopPanelDimBackground);
                    popPanelDimBackgroundPanel.OnClickDimBackground += numberPopPanelPageBack;
                    numberPopPanel.OnClickBackButton += numberPopPanelPageBack;

                    if (_callback != null)
                    {
                        _callback ();
                    }
                });
            }
            else
            {
                this.removePage (MainUIController.PageEnum.NumberPopPanel, _callback);
            }
        }
    }
