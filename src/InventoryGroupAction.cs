/*
 * Base class for the inventory tab actions. When the group's first page is added, it fetches the
 * InventoryGroupPanel and stores it in a static field, so every tab subclass works with the same
 * panel. Each tab's firstPageEntering subscribes tab and back handlers on that panel, and
 * atBeginLeave removes them again, so only the active tab reacts. The class also opens and closes
 * the part sort-and-type filter popup page.
 */
using System;
using HutongGames.PlayMaker;
using Twitchy.Localization;

    [ActionCategory ("GameUI")]
    public class InventoryGroupAction : TwitchyGroupedAction
	{
        [UIHint(UIHint.Variable)]
        public FsmInt playerCoins;
        [UIHint(UIHint.Variable)]
        public FsmInt playerGems;

        /// <summary>
        /// Static and shared by all tab actions. It is set only inside the add callback in
        /// groupFirstPageEntering, so it is null until that callback has run.
        /// </summary>
        protected static InventoryGroupPanel inventoryGroupPanel;

        /// <summary>
        /// Highlights the clicked tab, then switches the group to the action at the same index,
        /// passing the IgnoreTitle flag.
        /// </summary>
        protected void handleOnClickTab(int _idx)
        {
            inventoryGroupPanel.ChangeSelectedTab (_idx);
            this.changeGroupAction (_idx, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
        }

        protected override void firstPageEntering ()
        {
            base.firstPageEntering ();
            InventoryGroupAction.inventoryGroupPanel.OnClickTab += this.handleOnClickTab;
            InventoryGroupAction.inventoryGroupPanel.OnClickBackButton += this.pageBacked;
        }
        protected override void atBeginLeave (string _executingEvent)
        {
            // These removals mirror the subscriptions in firstPageEntering; together they keep
            // handlers from piling up across tab switches.
            InventoryGroupAction.inventoryGroupPanel.OnClickTab -= this.handleOnClickTab;
            InventoryGroupAction.inventoryGroupPanel.OnClickBackButton -= this.pageBacked;
            base.atBeginLeave (_executingEvent);
        }
        protected override void groupFirstPageEntering ()
        {
            this.addGroupPage (MainUIController.PageEnum.InventoryGroup, () => {
                InventoryGroupAction.inventoryGroupPanel = (InventoryGroupPanel)MainUIController.Instance.GetPanelView (MainUIController.PanelViewID.InventoryGroup);
                // Tab 0 is selected every time the group is entered.
                InventoryGroupAction.inventoryGroupPanel.ChangeSelectedTab (0);
                InventoryGroupAction.inventoryGroupPanel.PlayViewEnterAnimation ();
            });
            base.groupFirstPageEntering ();
        }

        /// <summary>
        /// With _isAdd true, this pushes the filter popup page; after it is added, both its back
        /// button and the dim background remove it, and then _callback runs. With false, the page
        /// is removed and _callback is passed on to removePage.
        /// </summary>
        public void AddOrRemovePartSortAndTypeFilterPopPanel(bool _isAdd, System.Action _callback = null)
        {
            if (_isAdd)
            {
                System.Action popPanelBack = () => {
                    this.removePage (MainUIController.PageEnum.PartSortAndTypeFilterPopPanel);
                };
                this.addPage (MainUIController.PageEnum.PartSortAndTypeFilterPopPanel, () => {
                    PartSortAndTypeFilterPopPanel partSortAndTypeFilterPopPanel = (PartSortAndTypeFilterPopPanel)MainUIController.Instance.GetPanelView (MainUIController.PanelViewID.PartSortAndTypeFilterPopPanel);
                    PopPanelDimBackgroundPanel popPanelDimBackgroundPanel = (PopPanelDimBackgroundPanel)MainUIController.Instance.GetPanelView (MainUIController.PanelViewID.PopPanelDimBackground);
                    popPanelDimBackgroundPanel.OnClickDimBackground += popPanelBack;
                    partSortAndTypeFilterPopPanel.OnClickBackButton += popPanelBack;

                    if (_callback != null)
                    {
                        _callback ();
                    }
                });
            }
            else
            {
                this.removePage (MainUIController.PageEnum.PartSortAndTypeFilterPopPanel, _callback);
            }
        }
    }
