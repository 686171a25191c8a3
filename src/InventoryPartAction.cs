/*
 * Runs the parts tab of the inventory, where the player can sort and filter parts and sell or
 * decompose the selected ones. On entry it reads the player's parts, restores the filter state
 * saved locally (or writes defaults), fills the part panel, and requests icons for each part type.
 * Sell and decompose each go through a confirm popup, then the Loader page, then a server call. On
 * success, the part data is reloaded and the panel redrawn with the current filters. On exit it
 * unloads part icons and saves the panel's filter state.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using Twitchy.Localization;

    [ActionCategory ("GameUI")]
    public class InventoryPartAction : InventoryGroupAction
	{
        /// <summary>
        /// Each of the player's parts keyed by part id, holding that part's data dictionary.
        /// Reloaded after every successful sell or decompose.
        /// </summary>
        protected Dictionary<string, Dictionary<string, object>> playerPartDictDict;
        /// <summary>
        /// The player's part ids grouped by part type, reloaded together with playerPartDictDict.
        /// </summary>
        protected Dictionary<PartsType, List<string>> playerPartsTypeList;


        /// <summary>
        /// Current sort direction. It is set to false on each entry, because it is not part of the
        /// saved filter data.
        /// </summary>
        protected bool isPartOrderReversed;
        protected OtherFilterEnum otherFilter;
        /// <summary>
        /// Part types being shown. It is replaced by the filter popup only when that popup is
        /// closed.
        /// </summary>
        protected List<PartsType> partsTypeFilter;

        private InventoryPartPanel partPanel;

        /// <summary>
        /// Sends a copy of the selected ids to the server. On success, it reloads both part
        /// collections and redraws the panel with the current filters. The Loader page is removed
        /// in both outcomes.
        /// </summary>
        protected void atSell()
        {
            CustomizationAPIHandler.SellParts (new List<string> (this.partPanel.PartsIDsSelected), (bool _isSuccess) => {
                    if (_isSuccess)
                    {
                        this.playerPartDictDict = GameDataManager.PlayerDataManager.PlayerPartDict;
                        this.playerPartsTypeList = GameDataManager.PlayerDataManager.PlayerPartsTypeList;
                        this.partPanel.SetPartsData (this.playerPartDictDict, this.playerPartsTypeList, this.isPartOrderReversed, this.otherFilter, this.partsTypeFilter);
                this.removePage (MainUIController.PageEnum.Loader);
                FlurryTopManager.LogSuccessSellParts("Inventory");
                    }
            this.removePage (MainUIController.PageEnum.Loader);
        });
        }

        protected void atDecompose()
        {
            // Call the decompose api
            CustomizationAPIHandler.DecomposeParts (new List<string> (this.partPanel.PartsIDsSelected), (bool _isSuccess, Dictionary<string, int> _data) => {
                if (_isSuccess)
                {
                    this.playerPartDictDict = GameDataManager.PlayerDataManager.PlayerPartDict;
                    this.playerPartsTypeList = GameDataManager.PlayerDataManager.PlayerPartsTypeList;
                    this.partPanel.SetPartsData (this.playerPartDictDict, this.playerPartsTypeList, this.isPartOrderReversed, this.otherFilter, this.partsTypeFilter);
                    // On success, the Loader stays until the got-material popup calls its first
                    // callback. On failure, it is removed at once.
                    UIResourceManager.ShowGotMaterialPopup (_data, () => {
                        this.removePage (MainUIController.PageEnum.Loader);
                    }, () => { });
                    FlurryTopManager.LogSuccessDecomposed("Inventory");
                }
                else
                {
                    this.removePage (MainUIController.PageEnum.Loader);
                }

            });
        }

        protected void popPartSellConfirmPopPanel()
        {
            // Adds up the sell price of every selected part for the message. For example, two
            // parts priced 100 and 250 show a total of 350.
            List<string> sellPartIDsList = new List<string> (this.partPanel.PartsIDsSelected);
            int totalSellingPrice = 0;
            foreach (var partID in sellPartIDsList)
            {
                PartsData partsData = GameDataManager.PlayerDataManager.GetPartsData (partID);
                totalSellingPrice += partsData.sellPrice;
            }
            PopupPanel popupPanel = PopupController.AddConfirmPopup (string.Empty,
                                                                string.Format (TwitchyDynamicLocalizer.Get ("PART_SELL_CONFIRM_MSG"), totalSellingPrice),
                                                                TwitchyDynamicLocalizer.Get ("YES"),
                                                                TwitchyDynamicLocalizer.Get ("NO"));
            // Only Yes starts the sale. The Loader page is added first, and atSell runs as its
            // callback, so the request starts after the Loader is up.
            popupPanel.onResponded = (PopupPanel.ResponseEnum _response) => {
                if (_response == PopupPanel.ResponseEnum.Yes)
                {
                    this.addPage (MainUIController.PageEnum.Loader, this.atSell);
                }
            };
        // The click is logged when the popup opens, whatever the answer.
        FlurryTopManager.LogClickSellParts("Inventory");
    }

        protected void popPartDecomposeConfirmPopPanel()
        {
            // The message shows how many parts are selected.
            PopupPanel popupPanel = PopupController.AddConfirmPopup (string.Empty,
                                                                string.Format (TwitchyDynamicLocalizer.Get ("PARTS_DECOMPOSE_CONFIRM_MSG"), this.partPanel.PartsIDsSelected.Count),
                                                                TwitchyDynamicLocalizer.Get ("YES"),
                                                                TwitchyDynamicLocalizer.Get ("NO"));
            // As with selling, only Yes adds the Loader page, and the decompose call starts from
            // its callback.
            popupPanel.onResponded = (PopupPanel.ResponseEnum _response) => {
                if (_response == PopupPanel.ResponseEnum.Yes)
                {
                    this.addPage (MainUIController.PageEnum.Loader, this.atDecompose);
                }
            };
        FlurryTopManager.LogClickDecomposed("Inventory");
    }

        protected override void firstPageEntering ()
        {
            // Base runs first so the group handlers are subscribed before this tab adds its own.
            base.firstPageEntering ();
            this.partPanel = (InventoryPartPanel)MainUIController.Instance.GetPanelView (MainUIController.PanelViewID.InventoryPart);
            this.partPanel.PlayAnimation (this.partPanel.EnterAnimationStatesSteps [0], true);
            // The sub-buttons of the group panel's second internal button drive sorting and
            // filtering. This subscription is removed in atBeginLeave.
            InventoryGroupAction.inventoryGroupPanel.InternalButtonAry [1].onSubBtnClicked += this.handleOnClickFilterBtns;
            this.partPanel.OnClickActionBtns += this.handleOnClickActionBtns;
            this.playerPartDictDict = GameDataManager.PlayerDataManager.PlayerPartDict;
            this.playerPartsTypeList = GameDataManager.PlayerDataManager.PlayerPartsTypeList;
            // Fills the three filter fields from local save, or with defaults when nothing is
            // saved.
            this.getOrAlsoSetStartingPartsFiltersData (out this.isPartOrderReversed, out this.otherFilter, out this.partsTypeFilter);
            this.partPanel.SetPartsData (this.playerPartDictDict, this.playerPartsTypeList, this.isPartOrderReversed, this.otherFilter, this.partsTypeFilter);
            this.partPanel.PlayViewEnterAnimation ();
            // Requests icons for every part type; when a type's icons are ready, the matching
            // cells in the panel get them.
            PartsType[] partsTypes = (PartsType[])Enum.GetValues (typeof(PartsType));
            for (int i = 0; i < partsTypes.Length; i++)
            {
                // A per-iteration copy is needed because the for-loop variable is shared by all
                // the closures. Without it, the callbacks would read i after the loop ends, which
                // equals partsTypes.Length and is out of range.
                int idx = i;
                ResourcesManager.CheckgateLoadPartIcons (partsTypes[i], () => {
                    this.partPanel.SetCellsPartsIcons (partsTypes [idx]);
                });
            }
        }

        protected override void atBeginLeave (string _executingEvent)
        {
            InventoryGroupAction.inventoryGroupPanel.InternalButtonAry [1].onSubBtnClicked -= this.handleOnClickFilterBtns;
            base.atBeginLeave (_executingEvent);
        }

        /// <summary>
        /// Index 0 sells and index 1 decomposes; any other index is ignored.
        /// </summary>
        protected void handleOnClickActionBtns(int _idx)
        {
            if (_idx == 0)
            {
                this.popPartSellConfirmPopPanel ();
            }
            else if (_idx == 1)
            {
                this.popPartDecomposeConfirmPopPanel ();
            }
        }

        protected void handleOnClickFilterBtns(int _idx)
        {
            if (_idx == 0)
            {
                // Index 0 flips the sort direction and re-shows the parts under the unchanged
                // filters.
                this.isPartOrderReversed = !(this.isPartOrderReversed);
                this.partPanel.ShowPartsUnderFilter (this.otherFilter, this.partsTypeFilter, this.isPartOrderReversed);
            }
            else if (_idx == 1)
            {
                this.AddOrRemovePartSortAndTypeFilterPopPanel (true, () => {
                    // The popup's choices are staged in these copies and applied only when the
                    // popup is closed. The copy keeps popup edits from changing partsTypeFilter
                    // directly.
                    List<PartsType> partTypesFilterToBe = new List<PartsType> (this.partsTypeFilter);
                    OtherFilterEnum otherFilterToBe = this.otherFilter;
                    PartSortAndTypeFilterPopPanel partSortAndTypeFilterPopPanel = (PartSortAndTypeFilterPopPanel)MainUIController.Instance.GetPanelView (MainUIController.PanelViewID.PartSortAndTypeFilterPopPanel);
                    PopPanelDimBackgroundPanel popPanelDimBackgroundPanel = (PopPanelDimBackgroundPanel)MainUIController.Instance.GetPanelView (MainUIController.PanelViewID.PopPanelDimBackground);
                    // This handler runs alongside the one added by
                    // AddOrRemovePartSortAndTypeFilterPopPanel, which removes the page; together,
                    // closing the popup applies the staged filters and removes the page.
                    System.Action popPanelBack = () => {
                        this.partsTypeFilter = partTypesFilterToBe;
                        this.otherFilter = otherFilterToBe;
                        this.partPanel.ShowPartsUnderFilter (this.otherFilter, this.partsTypeFilter, this.isPartOrderReversed);
                    };
                    popPanelDimBackgroundPanel.OnClickDimBackground += popPanelBack;
                    partSortAndTypeFilterPopPanel.OnClickBackButton += popPanelBack;
                    partSortAndTypeFilterPopPanel.SetStartingState (this.partsTypeFilter, this.otherFilter);
                    // Each change in the popup replaces the staged value; nothing is shown until
                    // the popup closes.
                    partSortAndTypeFilterPopPanel.OnClickPartTypeFilterBtn += (List<PartsType> _partsTypeFilter) => {
                        partTypesFilterToBe = _partsTypeFilter;
                    };
                    partSortAndTypeFilterPopPanel.OnClickOtherFilterBtn += (OtherFilterEnum _otherFilter) => {
                        otherFilterToBe = _otherFilter;
                    };
                });
            }
        }

        ///This is used to getting or also setting original over PlayerData Parts filters state.
        protected void getOrAlsoSetStartingPartsFiltersData(out bool _isPartOrderReversed, out OtherFilterEnum _otherFitler, out List<PartsType> _partsTypeFilter)
        {
            // Sort direction is never restored from the save and always starts false.
            _isPartOrderReversed = false;
            Dictionary<string, object> playerUIFilterData = GameLocalSaveManager.GetPlayerLocalUIData (GameLocalSaveManager.LocalUIDataKey.PartsFilter);
            // When there is no saved filter data, the defaults are written to local save and
            // returned.
            if (playerUIFilterData == null)
            {
                setStartingPartsFilters (out _otherFitler, out _partsTypeFilter);
            }
            else
            {
                // Saved filters are stored as enum names and are parsed back to enum values here.
                _otherFitler = Util.ParseTo<OtherFilterEnum> ((string)playerUIFilterData ["OtherFilter"]);
                List<object> partsTypeFilterList = (List<object>)playerUIFilterData ["PartsTypeFilter"];
                _partsTypeFilter = new List<PartsType> ();
                for (int i = 0; i < partsTypeFilterList.Count; i++)
                {
                    _partsTypeFilter.Add (Util.ParseTo<PartsType> ((string)partsTypeFilterList [i]));
                }
            }
        }

        /// <summary>
        /// The default filter is the type filter with an empty part type list. It is saved at once
        /// so the next entry finds stored data.
        /// </summary>
        protected void setStartingPartsFilters(out OtherFilterEnum _otherFitler, out List<PartsType> _partsTypeFilter)
        {
            _otherFitler = OtherFilterEnum.type;
            _partsTypeFilter = new List<PartsType> ();
            Dictionary<string, object> localSettings = new Dictionary<string, object> ();
            localSettings.Add ("OtherFilter", Util.GetName (_otherFitler));
            localSettings.Add ("PartsTypeFilter", _partsTypeFilter);
            GameLocalSaveManager.SetPlayerLocalUIData (GameLocalSaveManager.LocalUIDataKey.PartsFilter, localSettings);
        }


        /// <summary>
        /// Raises the exit event.
        /// </summary>
        public override void OnExit ()
        {
            // Unloads resources from action which won't be used again
            PartsType[] partsTypes = (PartsType[])Enum.GetValues (typeof(PartsType));
            // Unloads icons for every part type except battery.
            for (int i = 0; i < partsTypes.Length; i++)
            {
                if (partsTypes [i] == PartsType.battery)
                    continue;
                ResourcesManager.UnloadPartIcons (partsTypes [i]);
            }
            // Save the current state of filters
            Dictionary<string, object> localUIData = new Dictionary<string, object> ();
            // The saved state is read from the panel's current filters, not from this action's
            // fields.
            localUIData.Add ("OtherFilter", Util.GetName (this.partPanel.OtherFilter));
            localUIData.Add ("PartsTypeFilter", this.partPanel.PartsTypesFilter);
            GameLocalSaveManager.SetPlayerLocalUIData (GameLocalSaveManager.LocalUIDataKey.PartsFilter, localUIData);
            base.OnExit ();
        }
    }
