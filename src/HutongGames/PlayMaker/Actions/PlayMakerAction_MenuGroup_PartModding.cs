/*
 * PlayMaker actions in the "GameUI" category drive the car-part editing screens: picking and
 * equipping parts, playing the modding animation, selling and upgrading. All of them derive from
 * CarEditGroupAction and read and write its type-level state: the slot being edited
 * (editablePartType), its parts category (partsType), the part under modification (partModifying),
 * and two slot-name to part-ID maps. ModifiedCarDetail is the draft loadout and originalCarDetail
 * the car as it was before editing. Each action's firstPageEntering fetches its panel from
 * MainUIController, wires the panel callbacks, and only then calls the base method. Later user
 * input moves the flow on through changeGroupAction with group event IDs, while CarRoomController
 * keeps the 3D car model in step with the draft map.
 */
using Twitchy;
using Twitchy.Localization;
using System.Collections.Generic;
using UnityEngine;
using HutongGames.PlayMaker;

#region [Actions]
namespace HutongGames.PlayMaker.Actions {
    /// <summary>
    /// Runs the modding animation for partModifying, shows the success layer with modSlotData, and
    /// returns to part selection once the player confirms.
    /// </summary>
    [HutongGames.PlayMaker.ActionCategory("GameUI")]
    public class PartModdingAnimAction : CarEditGroupAction {
        #region [Functions]
        /// <summary>
        /// Fires after the panel's enter animation, because firstPageEntering subscribes it to
        /// OnEnterAnimComplete. atModPartAnimPlayed is passed as the callback, so the success layer
        /// appears only after the mod animation finishes.
        /// </summary>
        protected void atPlayModPartAnim() {
            PartModdingAnimPanel _partModdingAnimPanel = (PartModdingAnimPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PartModdingAnim);
            _partModdingAnimPanel.PlayPartModAnim(atModPartAnimPlayed);
        }

        /// <summary>
        /// The success layer shows CarEditGroupAction.modSlotData, so that shared value must
        /// already hold the result of the modification when the animation ends.
        /// </summary>
        protected void atModPartAnimPlayed() {
            PartModdingAnimPanel _partModdingAnimPanel = (PartModdingAnimPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PartModdingAnim);

            _partModdingAnimPanel.ShowSuccessLayer(CarEditGroupAction.modSlotData);
        }

        /// <summary>
        /// Raised by the panel's OnPartModSuccessConfirmed. It sends the BACK_TO_SELECT_PART group
        /// event, which ends this action.
        /// </summary>
        protected void handleOnPartModSuccessConfirmed() {
            changeGroupAction((int)PartModdingGroupEvents.BACK_TO_SELECT_PART, MainUIController.ChangePanelSubmission.ChangeActionFlag.Default);
        }

        /// <summary>
        /// Subscribes both panel events before base.firstPageEntering, so the enter animation
        /// cannot complete before atPlayModPartAnim is attached.
        /// </summary>
        protected override void firstPageEntering() {
            PartModdingAnimPanel _partModdingAnimPanel = (PartModdingAnimPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PartModdingAnim);
            _partModdingAnimPanel.OnEnterAnimComplete += atPlayModPartAnim;
            _partModdingAnimPanel.OnPartModSuccessConfirmed += handleOnPartModSuccessConfirmed;
            // Body parts carry a sticker and a colour, so they need the three-argument
            // SetPartsData. Every other part type is shown by its resource ID alone.
            if (CarEditGroupAction.partModifying.type == PartsType.body) {
                BodyData bodyData = (BodyData)CarEditGroupAction.partModifying;
                _partModdingAnimPanel.SetPartsData(CarEditGroupAction.partModifying.resId, bodyData.sticker, bodyData.color);
            }
            else {
                _partModdingAnimPanel.SetPartsData(CarEditGroupAction.partModifying.resId);
            }
            base.firstPageEntering();
        }
        #endregion
    }

    /// <summary>
    /// Drives the part-selection screen for one slot. It previews focused parts on the 3D car,
    /// equips and unequips them into ModifiedCarDetail, cycles through slot types with the arrow
    /// buttons, and opens the modify flow.
    /// </summary>
    [HutongGames.PlayMaker.ActionCategory("GameUI")]
    public class PartSelectAction : CarEditGroupAction {
        #region [Variables]
        /// <summary>
        /// Default of one part per frame. No method here reads this field.
        /// </summary>
        protected int partToLoadPerFrame = 1;
        /// <summary>
        /// Captures partsType at entry. changeType overwrites CarEditGroupAction.partsType before
        /// the CHANGE_PART_TYPE transition, so OnExit needs this copy to unload the icon set that
        /// was actually loaded.
        /// </summary>
        protected PartsType startingPartsType;
        /// <summary>
        /// Duration handed to SelectAndLookAtCarPart when the camera turns to the slot being
        /// edited.
        /// </summary>
        public float timeToLookAtPartType = 0.5f;
        /// <summary>
        /// Screen-space centre of the panel's type display area, filled in by
        /// SetTypeDisplayAreaCenterPixelPos and used as the point the camera frames the part at.
        /// </summary>
        protected Vector3 typeDisplayAreaCenterPixelPos;
        #endregion

        #region [Functions]
        protected PartSelectPanel partSelectPanel;
        /// <summary>
        /// Inventory part IDs for the current partsType, plus the IDs of the part highlighted in
        /// the list and the part equipped in the draft. Either ID may be null.
        /// </summary>
        protected List<string> partInvsIDs;
        protected string partIDFocused, partIDEquipped;

        /// <summary>
        /// Rebuilds the inventory list and the equipped and focused IDs from shared state. The
        /// draft entry under the slot's name sets both IDs. A non-null partModifying then overrides
        /// only the focus, so after coming back from modding the modded part stays highlighted even
        /// if another part is equipped.
        /// </summary>
        protected void ReportEquiptablePartInvsListAndPartIdxStates() {
            partInvsIDs = GameDataManager.PlayerDataManager.GetPartsList(CarEditGroupAction.partsType); // Inventory
            partIDEquipped = null;
            partIDFocused = null;

            string carDetailEditingEquippedPartID = null;
            // Slot keys in the detail maps are Twitchy.Util.GetName of the EditablePartTypeEnum
            // value, the same key form used by every lookup in this file.
            if (CarEditGroupAction.ModifiedCarDetail.ContainsKey(Twitchy.Util.GetName(CarEditGroupAction.editablePartType))) {
                carDetailEditingEquippedPartID = CarEditGroupAction.ModifiedCarDetail[Twitchy.Util.GetName(CarEditGroupAction.editablePartType)];
            }

            if (carDetailEditingEquippedPartID != null && !string.IsNullOrEmpty(carDetailEditingEquippedPartID)) {
                partIDEquipped = carDetailEditingEquippedPartID;
                partIDFocused = carDetailEditingEquippedPartID;
            }

            if (CarEditGroupAction.partModifying != null) {
                partIDFocused = CarEditGroupAction.partModifying.id;
            }
        }

        /// <summary>
        /// Removes a part from the current slot and reports, through the return value, whether the
        /// part now belongs somewhere else. Callers then mark the part as used and, for rollers,
        /// mount it back on the model at the slot given in the out parameter. The out parameter
        /// starts as the current slot, and an empty ID returns false with nothing changed.
        /// </summary>
        protected bool unequipPart(string _partIDToUnEquipped, out EditablePartTypeEnum _previousEquippedRollerUsedAtCarPartType) {
            _previousEquippedRollerUsedAtCarPartType = CarEditGroupAction.editablePartType;

            if (string.IsNullOrEmpty(_partIDToUnEquipped)) {
                return false;
            }

            // The three roller slots share one roller pool, so a roller being unequipped here may
            // also be recorded in another roller slot in the draft or the original car.
            if (CarEditGroupAction.editablePartType == EditablePartTypeEnum.frontroller ||
                CarEditGroupAction.editablePartType == EditablePartTypeEnum.midroller ||
                CarEditGroupAction.editablePartType == EditablePartTypeEnum.rearroller) {

                if (CarEditGroupAction.CheckIsRollerUsedInCar(CarEditGroupAction.ModifiedCarDetail, _partIDToUnEquipped, CarEditGroupAction.editablePartType, out _previousEquippedRollerUsedAtCarPartType)) {
                    // The draft holds the roller in this very slot, so the original car decides
                    // the outcome. If the original had it in a different roller slot, the roller
                    // goes back there and true is returned. If the original had it here, or not at
                    // all, the result is false.
                    if (_previousEquippedRollerUsedAtCarPartType == CarEditGroupAction.editablePartType) { // if the roller is in use by the premod 
                        if (CarEditGroupAction.CheckIsRollerUsedInCar(CarEditGroupAction.originalCarDetail, _partIDToUnEquipped, CarEditGroupAction.editablePartType, out _previousEquippedRollerUsedAtCarPartType)) {
                            if (_previousEquippedRollerUsedAtCarPartType == CarEditGroupAction.editablePartType) {
                                return false;
                            }
                            UpdateModifiedCarDetail(Twitchy.Util.GetName(_previousEquippedRollerUsedAtCarPartType), _partIDToUnEquipped);
                            return true;
                        }
                        return false;
                    }
                    // The draft holds the roller in another roller slot, so that slot is
                    // re-recorded with the roller and true is returned.
                    UpdateModifiedCarDetail(Twitchy.Util.GetName(_previousEquippedRollerUsedAtCarPartType), _partIDToUnEquipped);
                    return true;
                }

                // The roller is absent from the draft but present in the original. If the original
                // had it in this slot, the slot is recorded as empty and false is returned. If it
                // was another slot, that slot gets the roller back and true is returned.
                if (CarEditGroupAction.CheckIsRollerUsedInCar(CarEditGroupAction.originalCarDetail, _partIDToUnEquipped, CarEditGroupAction.editablePartType, out _previousEquippedRollerUsedAtCarPartType)) {
                    if (_previousEquippedRollerUsedAtCarPartType == CarEditGroupAction.editablePartType) {
                        UpdateModifiedCarDetail(Twitchy.Util.GetName(_previousEquippedRollerUsedAtCarPartType), null);
                        return false;
                    }
                    UpdateModifiedCarDetail(Twitchy.Util.GetName(_previousEquippedRollerUsedAtCarPartType), _partIDToUnEquipped);
                    return true;
                }
            }

            // Any part type reaches this point, including rollers not found in either map. A part
            // borrowed from another car has its ID in partsWithOriCarsRefRemoved, and removing
            // that entry hands the part back to its car, which counts as true.
            if (CarEditGroupAction.partsWithOriCarsRefRemoved.ContainsKey(_partIDToUnEquipped)) {
                CarEditGroupAction.partsWithOriCarsRefRemoved.Remove(_partIDToUnEquipped);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shows a message popup with a blank title and the localized PART_WAS_USED text.
        /// </summary>
        protected void popPartUsedPopPanel(PartsData _partData, System.Action _handleEquipPart) {
            PopupPanel _popup = PopupController.AddMessagePopup(" ", TwitchyDynamicLocalizer.Get("PART_WAS_USED"));
            _popup.onResponded = (PopupPanel.ResponseEnum _response) => {
            };
        }

        protected override void firstPageEntering() {
            // Pushes both detail maps to the debug dictionary on entry. atEquipPart does the same
            // after every change.
            TwitchyDebug.UpdateDictionary("originalCarDetail", CarEditGroupAction.originalCarDetail);
            TwitchyDebug.UpdateDictionary("ModifiedCarDetail", CarEditGroupAction.ModifiedCarDetail);

            MainUIController.Instance.SetMenuTitle(string.Concat("SELECT|", Twitchy.Util.GetName(CarEditGroupAction.editablePartType).ToUpper()), true);
            partSelectPanel = (PartSelectPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PartSelect);
            partSelectPanel.onTypeArrowClicked += handleOnClickTypeArrow;
            partSelectPanel.onPartSelect = atModifyingPart;
            partSelectPanel.onPartEquipped = atEquipPart;
            partSelectPanel.onPartFocused = atFocusedPart;
            partSelectPanel.OnClickBackButton = this.pageBacked;

            // Must run before SelectAndLookAtCarPart below, which reads the computed screen
            // position.
            SetTypeDisplayAreaCenterPixelPos(partSelectPanel);

            startingPartsType = CarEditGroupAction.partsType;
            string _previousActiveState = MainUIController.Instance.UIFsm.Fsm.PreviousActiveState.Name;
            string _activeState = MainUIController.Instance.UIFsm.Fsm.ActiveState.Name;
            // The camera turns to the slot only when the FSM's previous and active states share a
            // name, that is, when this state was re-entered from itself.
            if (_previousActiveState == _activeState) {
                CarRoomController.Instance.SelectAndLookAtCarPart(CarEditGroupAction.editablePartType, timeToLookAtPartType, (Vector2)typeDisplayAreaCenterPixelPos);
            }

            partSelectPanel.PlayAnimation((int)PartSelectPanel.AnimationGroup.Default);

            // The starting IDs must be computed before SetStartingStates and before the button
            // logic below, which compares them.
            ReportEquiptablePartInvsListAndPartIdxStates();
            partSelectPanel.SetStartingStates(partInvsIDs, partIDEquipped, partIDFocused, selectedCarID.Value, CarEditGroupAction.editablePartType, CarEditGroupAction.ModifiedCarDetail);

            // A false label marks the focused part as the equipped one, the case atEquipPart
            // treats as an unequip. When nothing is equipped or focused, both IDs are null, so the
            // label is also false.
            if (partIDFocused == partIDEquipped) {
                partSelectPanel.SetEquipBtnTxt(false);
            }
            else {
                partSelectPanel.SetEquipBtnTxt(true);
            }

            string errorMsg = string.Empty;
            // With nothing focused, both the equip and modify buttons are disabled. A focused part
            // that fails CheckPartEquiptable against the draft disables only the equip button, and
            // errorMsg is not shown.
            if (partIDFocused == null) {
                partSelectPanel.SetEnableEquipBtn(false, true);
                partSelectPanel.SetEnableModifyBtn(false, true);
            }
            else if (!CarRoomController.CheckPartEquiptable(GameDataManager.PlayerDataManager.GetPartsData(partIDFocused), CarEditGroupAction.ModifiedCarDetail, out errorMsg)) {
                partSelectPanel.SetEnableEquipBtn(false, true);
            }

            partSelectPanel.PlayViewEnterAnimation();

            // Icons are requested for the entry partsType. The cells get their icons only in the
            // completion callback, after loading finishes.
            System.Action _loadImageCompleteAction = () => {
                partSelectPanel.SetCellsPartsIcons();
            };
            ResourcesManager.CheckgateLoadPartIcons(CarEditGroupAction.partsType, _loadImageCompleteAction);

            // Subscribed here and removed in OnExit, so automatic unmounts are written back into
            // the draft only while this screen is active.
            CarRoomController.Instance.CustomModelCar.onPartsUnmounted += atPartsUnmountedAutomatically;

            base.firstPageEntering();
        }

        /// <summary>
        /// When the model drops a part by itself, the slot is recorded as empty so the draft
        /// matches what the model shows.
        /// </summary>
        protected void atPartsUnmountedAutomatically(EditablePartTypeEnum _partMountType) {
            UpdateModifiedCarDetail(Twitchy.Util.GetName(_partMountType), null);
        }

        /// <summary>
        /// Saves the car first, then loads partModifying and sends PART_TO_MODIFY from inside the
        /// save callback. The transition happens whatever success value saveCar reports.
        /// </summary>
        protected void atModifyingPart(string _partID) {
            saveCar((bool success) => {
                CarEditGroupAction.partModifying = GameDataManager.PlayerDataManager.GetPartsData(_partID);
                changeGroupAction((int)SelectPartGroupEvents.PART_TO_MODIFY, MainUIController.ChangePanelSubmission.ChangeActionFlag.Default);
            });
        }

        /// <summary>
        /// Handles a list highlight. Empty IDs are ignored. Otherwise it updates the buttons,
        /// previews the part on the model and marks it focused in the panel. Nothing is written to
        /// the detail maps, so a preview is not a change to the loadout.
        /// </summary>
        protected void atFocusedPart(string _partID) {
            if (string.IsNullOrEmpty(_partID)) {
                return;
            }

            partIDFocused = _partID;
            partSelectPanel.SetEnableModifyBtn(partIDFocused != null, false);

            string errorMsg = string.Empty;
            if (CarRoomController.CheckPartEquiptable(GameDataManager.PlayerDataManager.GetPartsData(partIDFocused), CarEditGroupAction.ModifiedCarDetail, out errorMsg)) {
                partSelectPanel.SetEnableEquipBtn(true, false);
            }
            else {
                partSelectPanel.SetEnableEquipBtn(false, false);
            }

            if (partIDFocused == partIDEquipped) {
                partSelectPanel.SetEquipBtnTxt(false);
            }
            else {
                partSelectPanel.SetEquipBtnTxt(true);
            }

            PartsData partData = GameDataManager.PlayerDataManager.GetPartsData(_partID);
            // Only body parts have a sticker, and any other type passes an empty string. The cast
            // to BodyData depends on partsType being body.
            string partSticker = (CarEditGroupAction.partsType == PartsType.body) ? ((BodyData)partData).sticker : string.Empty;

            // The body colour is applied in the load callback because the body model has to be
            // mounted before it can be recoloured.
            CarRoomController.Instance.SetCarPart(CarEditGroupAction.editablePartType, partData.partsId, partSticker, () => {
                if (CarEditGroupAction.editablePartType == EditablePartTypeEnum.body) {
                    CarRoomController.Instance.CustomModelCar.SetBodyColor(((BodyData)partData).color);
                }
            });

            partSelectPanel.SetFocusedPart(_partID);
        }

        /// <summary>
        /// Toggles equipment for the clicked ID. If it equals the equipped ID, the part is
        /// unequipped. Otherwise the new part is equipped, which may first require a popup when
        /// CheckIsPartUsed reports the part in use. partData is looked up from partIDFocused, not
        /// from _partID.
        /// </summary>
        protected void atEquipPart(string _partID) {
            PartsData partData = GameDataManager.PlayerDataManager.GetPartsData(partIDFocused);
            if (partIDEquipped == _partID) { // Unequip part of _ID
                AudioManager.PlaySFX(AudioManager.SFXEnum.PART_UNEQUIP);
                partIDFocused = _partID;
                partIDEquipped = null;
                partSelectPanel.SetEquipPart();
                partSelectPanel.SetFocusedPart();
                partSelectPanel.SetEquipBtnTxt(true);
                partSelectPanel.SetEnableEquipBtn(false, false);
                partSelectPanel.SetEnableModifyBtn(false, false);

                // The model is cleared before unequipPart runs, because unequipPart may then mount
                // the same roller on another slot through the branch below.
                CarRoomController.Instance.UnmountCarPart(CarEditGroupAction.editablePartType);

                EditablePartTypeEnum roomCarEditingPart;
                if (unequipPart(_partID, out roomCarEditingPart)) {
                    partSelectPanel.SetUsedPart(_partID);

                    PartsData rollerData = GameDataManager.PlayerDataManager.GetPartsData(_partID);
                    if (rollerData != null && rollerData.type == PartsType.roller) {
                        CarRoomController.Instance.SetCarPart(roomCarEditingPart, rollerData.partsId, string.Empty);
                    }
                }
                // Called with only the slot name, after unequipPart may already have re-recorded
                // the part in another roller slot.
                UpdateModifiedCarDetail(Twitchy.Util.GetName(CarEditGroupAction.editablePartType));
            }
            else { // Equip part of _ID
                AudioManager.PlaySFX(AudioManager.SFXEnum.PART_EQUIP);
                // Wrapped in a closure so the same equip steps can run either straight away or
                // through the used-part branch below. The previously equipped part is released
                // first. With a null partIDEquipped, unequipPart returns false and nothing else
                // happens.
                System.Action _autoUnEquipInventoryPart = () => {
                    EditablePartTypeEnum roomCarEditingPart;
                    if (unequipPart(partIDEquipped, out roomCarEditingPart)) {
                        partSelectPanel.SetUsedPart(partIDEquipped);

                        PartsData rollerData = GameDataManager.PlayerDataManager.GetPartsData(partIDEquipped);
                        // Unlike the unequip branch, the released roller is put back on the model
                        // only if it belongs to the selected car.
                        if (rollerData != null && rollerData.carId == selectedCarID.Value && rollerData.type == PartsType.roller) {
                            CarRoomController.Instance.SetCarPart(roomCarEditingPart, rollerData.partsId, string.Empty);
                        }
                    }

                    EditablePartTypeEnum previousEquippedEditablePartType = EditablePartTypeEnum.body;
                    // For a roller, the first check searches the draft and the second, run only
                    // when the draft has no match because of short-circuit evaluation, searches
                    // the original car. The out value comes from whichever check matched.
                    if (partData.type == PartsType.roller) {
                        if (CarEditGroupAction.CheckIsRollerUsedInCar(CarEditGroupAction.ModifiedCarDetail, partData.id, CarEditGroupAction.editablePartType, out previousEquippedEditablePartType)
                            || CarEditGroupAction.CheckIsRollerUsedInCar(CarEditGroupAction.originalCarDetail, partData.id, CarEditGroupAction.editablePartType, out previousEquippedEditablePartType)) {

                            // The roller is already in this slot, so the slot is only re-recorded.
                            // Otherwise the roller is taken off its other roller slot on the
                            // model, recorded here, and its old slot is recorded as empty.
                            if (previousEquippedEditablePartType == CarEditGroupAction.editablePartType) {
                                UpdateModifiedCarDetail(Twitchy.Util.GetName(CarEditGroupAction.editablePartType), _partID);
                            }

                            else {
                                CarRoomController.Instance.UnmountCarPart(previousEquippedEditablePartType);
                                UpdateModifiedCarDetail(Twitchy.Util.GetName(CarEditGroupAction.editablePartType), _partID);
                                UpdateModifiedCarDetail(Twitchy.Util.GetName(previousEquippedEditablePartType), null);
                            }
                        }

                        else if (!string.IsNullOrEmpty(partData.carId) && partData.carId != selectedCarID.Value) {
                            CarEditGroupAction.ModifiedCarDetail[Twitchy.Util.GetName(CarEditGroupAction.editablePartType)] = _partID;

                            if (partData.type == PartsType.roller) {
                                if (!CarEditGroupAction.partsWithOriCarsRefRemoved.ContainsKey(partData.id)) {
                                    CarEditGroupAction.partsWithOriCarsRefRemoved.Add(partData.id, partData.carId);
                                }
                            }
                            else {
                                CarEditGroupAction.partsWithOriCarsRefRemoved.Add(partData.id, partData.carId);
                            }
                        }
                        else {
                            UpdateModifiedCarDetail(Twitchy.Util.GetName(CarEditGroupAction.editablePartType), _partID);
                        }
                    }
                    else {
                        // A non-roller part owned by another car follows the same path. Here the
                        // dictionary indexer is used, so repeating the equip overwrites the stored
                        // car ID instead of throwing.
                        if (!string.IsNullOrEmpty(partData.carId) && partData.carId != selectedCarID.Value) {
                            CarEditGroupAction.ModifiedCarDetail[Twitchy.Util.GetName(CarEditGroupAction.editablePartType)] = _partID;

                            if (partData.type == PartsType.roller) {
                                if (!CarEditGroupAction.partsWithOriCarsRefRemoved.ContainsKey(partData.id)) {
                                    CarEditGroupAction.partsWithOriCarsRefRemoved.Add(partData.id, partData.carId);
                                }
                            }
                            else {
                                CarEditGroupAction.partsWithOriCarsRefRemoved[partData.id] = partData.carId;
                            }
                        }
                        else {
                            UpdateModifiedCarDetail(Twitchy.Util.GetName(CarEditGroupAction.editablePartType), _partID);
                        }
                    }

                    // Whichever branch ran, the clicked part ends up both focused and equipped,
                    // and the label flips to the unequip state.
                    partIDFocused = _partID;
                    partIDEquipped = _partID;
                    partSelectPanel.SetEquipPart(_partID);
                    partSelectPanel.SetFocusedPart(_partID);
                    partSelectPanel.SetEquipBtnTxt(false);
                };

                // CheckIsPartUsed is given the draft, the slot, the selected car and the part.
                // When it returns true, the used-part popup is shown. When it returns false, the
                // equip runs immediately.
                if (CarEditGroupAction.CheckIsPartUsed(CarEditGroupAction.ModifiedCarDetail, CarEditGroupAction.editablePartType, selectedCarID.Value, partData)) {
                    popPartUsedPopPanel(partData, _autoUnEquipInventoryPart);
                }
                else {
                    _autoUnEquipInventoryPart();
                }
            }

            TwitchyDebug.UpdateDictionary("originalCarDetail", CarEditGroupAction.originalCarDetail);
            TwitchyDebug.UpdateDictionary("ModifiedCarDetail", CarEditGroupAction.ModifiedCarDetail);
        }

        /// <summary>
        /// Steps through EditablePartTypeEnum with wrap-around and never stops on battery. Going
        /// forward from battery lands on body and going back lands on rearroller. For example,
        /// rearroller with +1 gives body instead of battery.
        /// </summary>
        private int NextEditablePartTypeEnum(int current, int delta) {
            // The loop length is the number of EditablePartTypeEnum values, so this relies on the
            // enum values running from zero without gaps.
            int next = Twitchy.Math.MathGeneral.IndexLoop((int)System.Enum.GetValues(typeof(EditablePartTypeEnum)).Length, current, delta);

            if (next == (int)EditablePartTypeEnum.battery && delta > 0) {
                next = (int)EditablePartTypeEnum.body;
            }
            else if (next == (int)EditablePartTypeEnum.battery && delta < 0) {
                next = (int)EditablePartTypeEnum.rearroller;
            }

            return next;
        }

        /// <summary>
        /// The arrow index is passed straight on. changeType treats index 0 as backward and any
        /// other value as forward.
        /// </summary>
        protected void handleOnClickTypeArrow(int _idx) {
            changeType(_idx);
        }

        private void changeType(int _idx) {
            // The model still shows a part that was focused but not equipped, so the equipped part
            // is put back before the type changes. With nothing equipped, the previewed part is
            // unmounted instead.
            if (partIDEquipped == null && partIDFocused != null) {
                CarRoomController.Instance.UnmountCarPart(CarEditGroupAction.editablePartType);
            }
            else if (partIDEquipped != partIDFocused) {
                PartsData partData = GameDataManager.PlayerDataManager.GetPartsData(partIDEquipped);
                string partSticker = (CarEditGroupAction.partsType == PartsType.body) ? ((BodyData)partData).sticker : string.Empty;

                CarRoomController.Instance.SetCarPart(CarEditGroupAction.editablePartType, partData.partsId, partSticker, () => {
                    if (CarEditGroupAction.partsType == PartsType.body) {
                        CarRoomController.Instance.CustomModelCar.SetBodyColor(((BodyData)partData).color);
                    }
                });
            }

            // Reset the ModifiedCarDetail to original, since modified will disappear on unmounted
            SetModifiedCarDetail(new Dictionary<string, string>(CarEditGroupAction.originalCarDetail));

            // Uneditable slots are keyed by enum integer and derived from the freshly reset draft.
            // The do-while always moves at least one step. For example, moving forward from a slot
            // whose successor is uneditable skips that successor and lands on the next editable
            // one.
            Dictionary<int, string> _uneditableCarParts = new Dictionary<int, string>();
            int next = (int)CarEditGroupAction.editablePartType;
            CarRoomController.RetrieveUneditablePartType(CarEditGroupAction.ModifiedCarDetail, out _uneditableCarParts);
            do {
                if (_idx == 0) {
                    next = NextEditablePartTypeEnum(next, -1);
                }
                else {
                    next = NextEditablePartTypeEnum(next, 1);
                }
            } while (_uneditableCarParts.ContainsKey(next));
            // Both the slot and its parts category are updated before updateInventorySize and the
            // transition, so the re-entered state loads the new type's inventory.
            CarEditGroupAction.editablePartType = (EditablePartTypeEnum)next;
            CarEditGroupAction.partsType = CarRoomController.ConvertEditablePartTypeNameToPartType(CarEditGroupAction.editablePartType);

            updateInventorySize(CarEditGroupAction.partsType);
            changeGroupAction((int)SelectPartGroupEvents.CHANGE_PART_TYPE, MainUIController.ChangePanelSubmission.ChangeActionFlag.Default);
        }

        /// <summary>
        /// Only a CHANGE_PANEL exit restores the model from the draft. The slot shows the part
        /// recorded there, or it is unmounted with focus and buttons cleared when no part data is
        /// found. partModifying is then reset so the next selection screen does not refocus it.
        /// </summary>
        protected override void atBeginLeave(string _executingEvent) {
            if (_executingEvent == groupInternalEvents[(int)SelectPartGroupEvents.CHANGE_PANEL].Name) {
                PartsData _partData = null;
                if (CarEditGroupAction.ModifiedCarDetail.ContainsKey(Twitchy.Util.GetName(CarEditGroupAction.editablePartType))) {
                    _partData = GameDataManager.PlayerDataManager.GetPartsData(CarEditGroupAction.ModifiedCarDetail[Twitchy.Util.GetName(CarEditGroupAction.editablePartType)]);
                }

                if (_partData == null) {
                    CarRoomController.Instance.UnmountCarPart(CarEditGroupAction.editablePartType);
                    partSelectPanel.SetFocusedPart();
                    partSelectPanel.SetEnableEquipBtn(false, false);
                    partSelectPanel.SetEnableModifyBtn(false, false);
                }
                else {
                    string partSticker = (CarEditGroupAction.partsType == PartsType.body) ? ((BodyData)_partData).sticker : string.Empty;
                    CarRoomController.Instance.SetCarPart(CarEditGroupAction.editablePartType, _partData.partsId, partSticker, () => {
                        if (CarEditGroupAction.partsType == PartsType.body) {
                            CarRoomController.Instance.CustomModelCar.SetBodyColor(((BodyData)_partData).color);
                        }
                    });
                }
                CarEditGroupAction.partModifying = null;
            }
            base.atBeginLeave(_executingEvent);
        }

        protected void SetTypeDisplayAreaCenterPixelPos(PartSelectPanel _partSelectPanel) {
            RectTransform _partsContentDisplayArea = _partSelectPanel.TypeDisplayArea;

            // Converts the area's world position to screen pixels through the front canvas camera,
            // so the result is only valid for that canvas's current layout.
            typeDisplayAreaCenterPixelPos = MainUIController.Instance.FrontUICanvas.worldCamera.WorldToScreenPoint(_partsContentDisplayArea.transform.position);
        }

        /// <summary>
        /// Unloads Part Icons when changing panel or part type
        /// </summary>
        public override void OnExit() {
            // Always unsubscribes from the model event. Icons are released only when leaving by
            // CHANGE_PANEL or CHANGE_PART_TYPE, using the type captured at entry.
            CarRoomController.Instance.CustomModelCar.onPartsUnmounted -= atPartsUnmountedAutomatically;
            if (getExecutedEventName() == groupInternalEvents[(int)SelectPartGroupEvents.CHANGE_PANEL].Name || getExecutedEventName() == groupInternalEvents[(int)SelectPartGroupEvents.CHANGE_PART_TYPE].Name) {
                CarEditGroupAction.partModifying = null;
                ResourcesManager.UnloadPartIcons(startingPartsType);
            }

            base.OnExit();
        }
        #endregion
    }

    /// <summary>
    /// Connects the sell panel's back button to pageBacked before the base entry logic runs.
    /// </summary>
    [HutongGames.PlayMaker.ActionCategory("GameUI")]
    public class PartSellAction : CarEditGroupAction {
        #region [Functions]
        protected override void firstPageEntering() {
            PartSellPanel _partSellPanel = (PartSellPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PartSell);
            _partSellPanel.OnClickBackButton = this.pageBacked;
            base.firstPageEntering();
        }
        #endregion
    }

    /// <summary>
    /// Upgrades partModifying by consuming other inventory parts of the same type. The server
    /// request is sent through CustomizationAPIHandler, and any consumed parts are removed from
    /// both detail maps and from the model.
    /// </summary>
    [HutongGames.PlayMaker.ActionCategory("GameUI")]
    public class PartUpgradeAction : CarEditGroupAction {
        #region [Functions]
        protected List<string> partInvsIDs;
        protected PartUpgradePanel upgradePanel;

        /// <summary>
        /// The part being upgraded is taken out of the candidate list, so it cannot be offered as
        /// its own material.
        /// </summary>
        protected void setUpgradePanelStartingStates() {
            partInvsIDs = GameDataManager.PlayerDataManager.GetPartsList(CarEditGroupAction.partsType); // Inventory
            partInvsIDs.Remove(CarEditGroupAction.partModifying.id);

            upgradePanel.SetPartsData(partInvsIDs, CarEditGroupAction.partModifying.id, CarEditGroupAction.editablePartType);
        }

        /// <summary>
        /// Public entry that calls atUpgrade directly. It skips the coin check, the confirmation
        /// popup and the Loader page that handleOnPartsSelected goes through.
        /// </summary>
        public void ForceUpgrade(List<string> _usedPartsIDs) {
            atUpgrade(_usedPartsIDs);
        }

        /// <summary>
        /// The level is captured before the request. The success callback compares it with the
        /// re-fetched part, so the level-up sound and animation play only when the level actually
        /// rose.
        /// </summary>
        protected void atUpgrade(List<string> _usedPartsIDs) {
            int lastLevel = CarEditGroupAction.partModifying.level;
            CustomizationAPIHandler.UpgradePart(CarEditGroupAction.partModifying.id, _usedPartsIDs, (bool _isSuccess) => {
                if (_isSuccess) {
                    CarEditGroupAction.partModifying = GameDataManager.PlayerDataManager.GetPartsData(CarEditGroupAction.partModifying.id);
                    if (CarEditGroupAction.partModifying.level > lastLevel) {
                        AudioManager.PlaySFX(AudioManager.SFXEnum.PART_LEVELUP);
                        upgradePanel.ShowLevelUpAnimation();
                    }

                    // A set makes the membership tests on consumed IDs cheap across the slot
                    // checks below.
                    HashSet<string> _removedPartsIDs = new HashSet<string>(_usedPartsIDs);

                    // A consumed roller may sit in any of the three roller slots, so each slot is
                    // checked in both maps. The model is unmounted only for roller slots other
                    // than the one being edited, while the data is cleared in every matching slot.
                    if (CarEditGroupAction.partsType == PartsType.roller) {
                        if (CarEditGroupAction.ModifiedCarDetail.ContainsKey(Twitchy.Util.GetName(EditablePartTypeEnum.frontroller)) && _removedPartsIDs.Contains(CarEditGroupAction.ModifiedCarDetail[Twitchy.Util.GetName(EditablePartTypeEnum.frontroller)])) {
                            if (CarEditGroupAction.editablePartType != EditablePartTypeEnum.frontroller) {
                                CarRoomController.Instance.UnmountCarPart(EditablePartTypeEnum.frontroller);
                            }
                            CarRoomController.UnmountCarDataParts(CarEditGroupAction.ModifiedCarDetail, EditablePartTypeEnum.frontroller);
                        }
                        if (CarEditGroupAction.originalCarDetail.ContainsKey(Twitchy.Util.GetName(EditablePartTypeEnum.frontroller)) && _removedPartsIDs.Contains(CarEditGroupAction.originalCarDetail[Twitchy.Util.GetName(EditablePartTypeEnum.frontroller)])) {
                            CarRoomController.UnmountCarDataParts(CarEditGroupAction.originalCarDetail, EditablePartTypeEnum.frontroller);
                        }

                        if (CarEditGroupAction.ModifiedCarDetail.ContainsKey(Twitchy.Util.GetName(EditablePartTypeEnum.midroller)) && _removedPartsIDs.Contains(CarEditGroupAction.ModifiedCarDetail[Twitchy.Util.GetName(EditablePartTypeEnum.midroller)])) {
                            if (CarEditGroupAction.editablePartType != EditablePartTypeEnum.midroller) {
                                CarRoomController.Instance.UnmountCarPart(EditablePartTypeEnum.midroller);
                            }
                            CarRoomController.UnmountCarDataParts(CarEditGroupAction.ModifiedCarDetail, EditablePartTypeEnum.midroller);
                        }
                        if (CarEditGroupAction.originalCarDetail.ContainsKey(Twitchy.Util.GetName(EditablePartTypeEnum.midroller)) && _removedPartsIDs.Contains(CarEditGroupAction.originalCarDetail[Twitchy.Util.GetName(EditablePartTypeEnum.midroller)])) {
                            CarRoomController.UnmountCarDataParts(CarEditGroupAction.originalCarDetail, EditablePartTypeEnum.midroller);
                        }

                        if (CarEditGroupAction.ModifiedCarDetail.ContainsKey(Twitchy.Util.GetName(EditablePartTypeEnum.rearroller)) && _removedPartsIDs.Contains(CarEditGroupAction.ModifiedCarDetail[Twitchy.Util.GetName(EditablePartTypeEnum.rearroller)])) {
                            if (CarEditGroupAction.editablePartType != EditablePartTypeEnum.rearroller) {
                                CarRoomController.Instance.UnmountCarPart(EditablePartTypeEnum.rearroller);
                            }
                            CarRoomController.UnmountCarDataParts(CarEditGroupAction.ModifiedCarDetail, EditablePartTypeEnum.rearroller);
                        }
                        if (CarEditGroupAction.originalCarDetail.ContainsKey(Twitchy.Util.GetName(EditablePartTypeEnum.rearroller)) && _removedPartsIDs.Contains(CarEditGroupAction.originalCarDetail[Twitchy.Util.GetName(EditablePartTypeEnum.rearroller)])) {
                            CarRoomController.UnmountCarDataParts(CarEditGroupAction.originalCarDetail, EditablePartTypeEnum.rearroller);
                        }
                    }

                    else {
                        // Non-roller types have a single slot, so only the edited slot is checked
                        // in the draft and in the original car.
                        if (CarEditGroupAction.ModifiedCarDetail.ContainsKey(Twitchy.Util.GetName(CarEditGroupAction.editablePartType)) && _removedPartsIDs.Contains(CarEditGroupAction.ModifiedCarDetail[Twitchy.Util.GetName(CarEditGroupAction.editablePartType)])) {
                            CarRoomController.UnmountCarDataParts(CarEditGroupAction.ModifiedCarDetail, CarEditGroupAction.editablePartType);
                        }

                        if (CarEditGroupAction.originalCarDetail.ContainsKey(Twitchy.Util.GetName(CarEditGroupAction.editablePartType)) && _removedPartsIDs.Contains(CarEditGroupAction.originalCarDetail[Twitchy.Util.GetName(CarEditGroupAction.editablePartType)])) {
                            CarRoomController.UnmountCarDataParts(CarEditGroupAction.originalCarDetail, CarEditGroupAction.editablePartType);
                        }
                    }

                    // Refresh the Panel's Editting Part List
                    setUpgradePanelStartingStates();

                    FlurryTopManager.LogSuccessUpgrade(CarEditGroupAction.partModifying.type, CarEditGroupAction.partModifying.partsId, lastLevel, CarEditGroupAction.partModifying.level);
                }
                else {
                    FlurryTopManager.LogFailUpgrade(CarEditGroupAction.partModifying.type, CarEditGroupAction.partModifying.partsId, CarEditGroupAction.partModifying.level, "error");
                }
                // Runs on both success and failure, closing the Loader page that
                // handleOnPartsSelected opened before the request.
                removePage(MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
            });
        }

        /// <summary>
        /// Unlike the other actions, this one adds its panel view rather than fetching an existing
        /// one, and subscribes with += before setting the starting states.
        /// </summary>
        protected override void firstPageEntering() {
            upgradePanel = (PartUpgradePanel)MainUIController.Instance.AddPanelView(MainUIController.PanelViewID.PartUpgrade);
            upgradePanel.OnClickBackButton += this.pageBacked;
            upgradePanel.OnPartsSelected += handleOnPartsSelected;

            setUpgradePanelStartingStates();

            base.firstPageEntering();
        }

        protected void handleOnPartsSelected(List<string> _usedPartsIDs) {
            FlurryTopManager.LogClickUpgrade(CarEditGroupAction.partModifying.type, CarEditGroupAction.partModifying.partsId, CarEditGroupAction.partModifying.level);

            // The cost is the per-part price at the current level times the number of parts
            // consumed. For example, a price of 100 with 3 parts gives 300. An empty selection
            // costs 0.
            int cost = GameDataManager.PartsDataManager.GetUpgradeCost(CarEditGroupAction.partModifying.level) * _usedPartsIDs.Count;

            // The upgrade is refused only when the cost is strictly greater than the coins, so an
            // exact balance is allowed. Choosing to add coins opens the shop shortcut.
            if (cost > GameDataManager.PlayerDataManager.GetCurrency(StoreDataManager.Currency.coins)) {
                GameDataManager.StoreDataManager.ShowCurrencyNotEnoughPopup(StoreDataManager.Currency.coins, (bool gotoAdd) => { if (gotoAdd) { MenuPairManager.GoToShortcut(MenuShortcut.MenuBtnIdx.SHOP); } });
                FlurryTopManager.LogFailUpgrade(CarEditGroupAction.partModifying.type, CarEditGroupAction.partModifying.partsId, CarEditGroupAction.partModifying.level, "Not Enough Coins");
            }
            else {
                // The message is the localized confirmation with the cost filled in, followed by a
                // description looked up under the parts type's enum name plus "_desc1".
                PopupPanel confirmationPopupPanel = PopupController.AddConfirmPopup(string.Empty, string.Format(TwitchyDynamicLocalizer.Get("PART_UPGRADE_CONFIRM_MSG"), cost) + "\n" + TwitchyDynamicLocalizer.Get(System.Enum.GetName(typeof(PartsType), CarEditGroupAction.partModifying.type) + "_desc1"), TwitchyDynamicLocalizer.Get("YES"), TwitchyDynamicLocalizer.Get("NO"));
                confirmationPopupPanel.onResponded = (PopupPanel.ResponseEnum _response) => {
                    switch (_response) {
                        case PopupPanel.ResponseEnum.Yes: {
                                // On Yes, the Loader page is added with atUpgrade as its callback,
                                // so the request starts only once the loader is in place. No
                                // simply closes the popup.
                                addPage(MainUIController.PageEnum.Loader, () => { atUpgrade(_usedPartsIDs); }, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
                                break;
                            }
                        case PopupPanel.ResponseEnum.No:
                            break;
                    }
                };
            }
        }
        #endregion
    }
}
#endregion
