/*
 * Runs the fragment tab of the inventory. It first loads body part icons and then the player's
 * fragment counts, in a chained loading sequence. When that finishes, it gives the counts to the
 * fragment panel and routes the panel's create requests to atCreate. atCreate checks inventory
 * space and the fragment count before asking the server to redeem. While the request is pending,
 * the Loader page covers the screen; on success the panel is updated and the new part is shown in
 * an item popup. The panel also receives AddOrRemoveFragmentCraeteConfirmPopupPanel so it can open
 * and close the confirm page.
 */
using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using Twitchy.Localization;
using UnityEngine;

    [ActionCategory ("GameUI")]
    public class InventoryFragmentAction : InventoryGroupAction
	{
        /// <summary>
        /// Fragment counts keyed by fragment id. Filled by loading step 1 from the player data
        /// manager and read by atCreate.
        /// </summary>
        private Dictionary<string, int> fragmentsDatas;
        private InventoryFragmentPanel fragmentPanel;

        /// <summary>
        /// Each step calls this method again with the next index, and step 0 only advances from
        /// inside the icon-load callback, so the steps run strictly in order. If the icon load
        /// reports failure, the chain stops there and _callback never runs.
        /// _completionRatioCallback is only handed along.
        /// </summary>
        protected override void pageLoading (int _loadItemIdx, System.Action _callback, System.Action<float> _completionRatioCallback)
        {
            switch (_loadItemIdx)
            {
                case 0: // Part Icons
                    ResourcesManager.LoadPartsIcon (PartsType.body, (bool success) => {
                        if (success)
                        {
                            pageLoading (_loadItemIdx + 1, _callback, _completionRatioCallback);
                        }
                    });
                    break;
                case 1: // Get player fragments data
                    this.fragmentsDatas = GameDataManager.PlayerDataManager.FragmentData;
                    pageLoading (_loadItemIdx + 1, _callback, _completionRatioCallback);
                    break;
                // Any index past the last real step ends the sequence by running the completion
                // callback once.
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
            fragmentPanel = (InventoryFragmentPanel)MainUIController.Instance.GetPanelView (MainUIController.PanelViewID.InventoryFragment);
            fragmentPanel.PlayAnimation (0, true);
            fragmentPanel.OnCreatePart = this.atCreate;
            // Put load resources here
            pageLoading (() => {
                // This runs only after every loading step has finished, so fragmentsDatas is
                // already set when the panel receives it.
                this.fragmentPanel.SetPartsData (this.fragmentsDatas, this.AddOrRemoveFragmentCraeteConfirmPopupPanel);
                this.fragmentPanel.PlayViewEnterAnimation ();
            }, null);
            // The base call subscribes the tab and back handlers on the shared group panel; here
            // it runs after loading has been started.
            base.firstPageEntering ();
        }
        protected void atCreate (string _fragmentID)
        {
            // The dictionary indexer throws KeyNotFoundException if the player has no entry for
            // this fragment id.
            int fragQty = this.fragmentsDatas [_fragmentID];
            Dictionary<string, object> partData = GameDataManager.PartsDataManager.GetPartsDict (_fragmentID);
            // The part's "frag" entry is the number of fragments needed. For example, owning 8
            // with "frag" at 10 shows the not-enough message, while owning 10 or more goes on to
            // redeem.
            int fragQtyNeed = Convert.ToInt32 (partData ["frag"]);
            PartsType partType = PartsDataManager.GetPartsTypeByPartId (_fragmentID);

            // The inventory-full check runs first, so a full inventory for this part's type blocks
            // creation even when enough fragments are owned.
            List<PartsType> fullInventoryPartsType = GameDataManager.PlayerDataManager.CheckPartInventory ();
            // Check if the inventory of this part type is full
            if (fullInventoryPartsType.Contains (partType))
            {
                // Display inventory full popup and go to shortcut
                PopupPanel popPanel = PopupController.AddInventoryFullPopup (fullInventoryPartsType);
                // Only a Yes answer jumps to the shop shortcut; any other response just closes the
                // popup.
                popPanel.onResponded = (PopupPanel.ResponseEnum _response) => {
                    if (_response == PopupPanel.ResponseEnum.Yes)
                        MenuPairManager.GoToShortcut (MenuShortcut.MenuBtnIdx.SHOP);
                };
            }
            else if (fragQty < fragQtyNeed)
            {
                PopupController.AddMessagePopup (" ", TwitchyDynamicLocalizer.Get ("FRAGMENT_NOT_ENOUGH"));
            }
            else
            {
                // The Loader page stays up until the redeem reply arrives.
                this.addPage (MainUIController.PageEnum.Loader);
                CustomizationAPIHandler.RedeemFragments (_fragmentID, (bool _isSuccess, int _qty) => {
                    if (_isSuccess)
                    {
                        // The quantity returned in the server reply is handed to the panel
                        // together with the fragment id.
                        this.fragmentPanel.UpdateFragments (_fragmentID, _qty);
                        this.ShowGotItemPopup (partData);
                    }
                    // The Loader is removed whether redeem succeeded or failed.
                    this.removePage (MainUIController.PageEnum.Loader);
                });
                
            }
        }

        /// <summary>
        /// Builds a one-item popup showing the part described by partData. It reads the "id",
        /// "color" and "grade" entries, plus "sticker" for body parts.
        /// </summary>
        private void ShowGotItemPopup(Dictionary<string, object> partData)
        {
            Dictionary<string, object> popupSettings = new Dictionary<string, object> ();
            popupSettings.Add ("TYPE", "Items");
            popupSettings.Add ("MSG", TwitchyDynamicLocalizer.Get ("SHELL_ASSEMBLE"));
            ItemMessagePopup itemMessagePopup = (ItemMessagePopup)PopupController.AddPopup (popupSettings);
            // Only one cell is requested, and this callback fills that cell and returns true.
            itemMessagePopup.SetItems (1, (idx, item) => {
                string id = partData ["id"].ToString ();
                int colorInt = Convert.ToInt32 (partData ["color"]);
                int grade = Convert.ToInt32 (partData ["grade"]);
                Color color = Util.IntToColor (colorInt);
                // The icon comes from "modelId" when partData has one, otherwise from the part id
                // itself.
                string modelId = id;
                if (partData.ContainsKey ("modelId"))
                {
                    modelId = (string)partData ["modelId"];
                }
                PartsType type = PartsDataManager.GetPartsTypeByPartId (id);
                item.Text = string.Empty;
                item.rank = UIResourceManager.GetGradeIcon ((GradeStar)grade);
                UIResourceManager.SetPartIcon (modelId, item.IconImage, type);
                // A body part's icon is tinted with the part color and gets its sticker as a cover
                // image. This requires the cell to be a PartItemCell.
                if (type == PartsType.body)
                {
                    string sticker = (string)partData ["sticker"];
                    item.IconImage.color = color;
                    UIResourceManager.SetPartIcon (sticker, ((PartItemCell)item).IconCoverImg, type);
                }
                return true;
            });
        }

        /// <summary>
        /// With _isAdd true, this pushes the confirm page; once the page is added, both its back
        /// button and the dim background remove it, and then _callback runs. With false, it removes
        /// the page and _callback is not used.
        /// </summary>
        public void AddOrRemoveFragmentCraeteConfirmPopupPanel(bool _isAdd, System.Action _callback = null)
        {
            if (_isAdd)
            {
                System.Action popPanelPageBack = () => {
                    this.removePage (MainUIController.PageEnum.FragmentCreateConfirmPopPanel);
                };
                this.addPage (MainUIController.PageEnum.FragmentCreateConfirmPopPanel, () => {
                    FragmentCreateConfirmPopPanel fragmentCreateConfirmPopPanel = (FragmentCreateConfirmPopPanel)MainUIController.Instance.GetPanelView (MainUIController.PanelViewID.FragmentCreateConfirmPopPanel);
                    PopPanelDimBackgroundPanel popPanelDimBackgroundPanel = (PopPanelDimBackgroundPanel)MainUIController.Instance.GetPanelView (MainUIController.PanelViewID.PopPanelDimBackground);
                    popPanelDimBackgroundPanel.OnClickDimBackground += popPanelPageBack;
                    fragmentCreateConfirmPopPanel.OnClickBackButton += popPanelPageBack;

                    if (_callback != null)
                    {
                        _callback ();
                    }
                });
            }
            else
            {
                this.removePage (MainUIController.PageEnum.FragmentCreateConfirmPopPanel);
            }
        }
	}
