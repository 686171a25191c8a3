/*
 * Base PlayMaker action for the car-edit state group. It keeps static car state that every derived
 * part screen shares. On group set it copies the selected car's slot-to-part map into
 * originalCarDetail and into a separate working copy, and adds a panel-change submission blocker.
 * When a change to a panel outside the group is blocked, it either offers to revert (main car
 * missing core parts) or saves the working copy, then resumes the held change. Saving calls the
 * update API only when values differ from stored data, then reloads both copies. OnExit tears down
 * the edit page, icons and car view unless the next event stays inside the group.
 */
using System;
using HutongGames.PlayMaker;
using System.Collections.Generic;
using UnityEngine;
using Twitchy.Iterators;

[ActionCategory("GameUI")]
public class CarEditGroupAction : TwitchyGroupedAction
{
    /// <summary>
    /// Snapshot of the selected car's part map, taken in groupSet and again after each save. It is
    /// static, so every action deriving from this class sees the same snapshot. RevertCarDetail
    /// copies it back into the working map.
    /// </summary>
    protected static Dictionary<string, string> originalCarDetail = null;
    /// <summary>
    /// Working copy that edits change. SetModifiedCarDetail copies its input, so this is never the
    /// same Dictionary instance as originalCarDetail.
    /// </summary>
    private static Dictionary<string, string> modifiedCarDetail;
    /// <summary>
    /// Hands out the live working dictionary, not a copy, so any caller that changes it changes the
    /// state every derived action sees.
    /// </summary>
    protected static Dictionary<string, string> ModifiedCarDetail { get { return modifiedCarDetail; } }
    public FsmString selectedCarID;
    public const string KEY_partUnequipped = null;

    /// <summary>
    /// Filled lazily by updateInventorySize. Unlike the edit state below, it is per instance.
    /// </summary>
    protected Dictionary<string, object> inventoryData;
    protected static EditPanel editPanel;
    protected static PartsType partsType; // current editing part type
    protected static EditablePartTypeEnum editablePartType;
    /// <summary>
    /// Part shown by the detail, mod and related screens. It is static so it survives moves between
    /// actions of the group. It is set to null on group entry and after a successful sell or
    /// decompose.
    /// </summary>
    protected static PartsData partModifying;
    protected static ModSlotData modSlotData;
    /// <summary>
    /// Recreated empty in groupSet, and not otherwise touched in this class.
    /// </summary>
    protected static Dictionary<string, string> partsWithOriCarsRefRemoved;
    /// <summary>
    /// Becomes true once the 3D car is ready, either at once when returning from RaceCarDetail or
    /// in the setup callback. onCarReady, if assigned, runs at that same moment.
    /// </summary>
    protected bool isCarReady;
    protected Action onCarReady;

    /// <summary>
    /// Drops all edits by copying the snapshot back into a new working dictionary, then resets the
    /// player's in-use part list.
    /// </summary>
    protected void RevertCarDetail()
    {
        SetModifiedCarDetail(originalCarDetail);
        GameDataManager.PlayerDataManager.ResetInUseParts();
    }
    protected void SetModifiedCarDetail(Dictionary<string, string> newCarDetail)
    {
        modifiedCarDetail = new Dictionary<string, string>(newCarDetail);
        TwitchyDebug.UpdateDictionary("modifiedCarDetail", modifiedCarDetail);
    }
    /// <summary>
    /// Returns the value the key held before, or null if the key was absent. Calling with no value
    /// stores null, so the key stays present. Example: with key k mapped to "p1",
    /// UpdateModifiedCarDetail(k, "p2") returns "p1"; a second call UpdateModifiedCarDetail(k)
    /// returns "p2" and leaves k mapped to null.
    /// </summary>
    protected string UpdateModifiedCarDetail(string key, string value = null)
    {
        TwitchyDebug.Log("UpdateModifiedCarDetail- " + key + ":" + value);
        string prev = null;
        if (modifiedCarDetail.ContainsKey(key))
            prev = modifiedCarDetail[key];
        modifiedCarDetail[key] = value;
        TwitchyDebug.UpdateDictionary("modifiedCarDetail", modifiedCarDetail);
        return prev;
    }
    /// <summary>
    /// Reverse lookup that returns the slot key of the first entry whose part id equals value, or
    /// null if there is none. If the same id sits in several slots, which key comes back depends on
    /// dictionary enumeration order.
    /// </summary>
    protected string GetPartPosUseInCar(string value, Dictionary<string, string> carDetail)
    {
        foreach (KeyValuePair<string, string> pair in carDetail) {
            if (pair.Value == value) {
                return pair.Key;
            }
        }
        return null;
    }
    /// <summary>
    /// For a roller mounted in one of the three roller slots of _carData, the result is true only
    /// when that slot differs from the slot being edited. For example, a roller at midroller while
    /// frontroller is edited gives true. An unmounted roller and any non-roller part count as used
    /// only when their carId is set and names a different car.
    /// </summary>
    public static bool CheckIsPartUsed(Dictionary<string, string> _carData, EditablePartTypeEnum _currentEditingPartType, string _carID, PartsData _partData)
    {
        // Rollers can occupy any of three slots, so the car's own map is checked before the part's
        // carId.
        if (_partData.type == PartsType.roller) {
            EditablePartTypeEnum usePartType = EditablePartTypeEnum.body;
            if (CheckIsRollerUsedInCar(_carData, _partData.id, editablePartType, out usePartType)) {
                if (_currentEditingPartType == usePartType) { // in this case do nothing in the api call
                    return false;
                } else {
                    return true;
                }
            } else {
                // Not found in any roller slot of this map, so ownership falls back to the part's
                // carId.
                if (string.IsNullOrEmpty(_partData.carId)) {
                    return false;
                } else {
                    if (_partData.carId != _carID) {
                        return true;
                    } else {
                        return false; // its own roller
                    }
                }
            }
        } else {
            // Non-roller parts go by carId alone: a part with no carId, or with this car's id, is
            // free.
            if (!string.IsNullOrEmpty(_partData.carId)) {
                if (_partData.carId == _carID) {
                    return false;// its own part
                } else {
                    return true;
                }
            } else {
                return false;
            }
        }
    }
    /// <summary>
    /// Checks the front, mid and rear slots in that order; the first slot whose value equals
    /// _partId wins and is reported through _usedAtPartType. With no match, the out value is
    /// currentType and the result is false.
    /// </summary>
    public static bool CheckIsRollerUsedInCar(Dictionary<string, string> _carData, string _partId, EditablePartTypeEnum currentType, out EditablePartTypeEnum _usedAtPartType)
    {
        if (_carData.ContainsKey(EditablePartTypeEnum.frontroller.GetName()) && _carData[EditablePartTypeEnum.frontroller.GetName()] == _partId) {
            _usedAtPartType = EditablePartTypeEnum.frontroller;
            return true;
        } else if (_carData.ContainsKey(EditablePartTypeEnum.midroller.GetName()) && _carData[EditablePartTypeEnum.midroller.GetName()] == _partId) {
            _usedAtPartType = EditablePartTypeEnum.midroller;
            return true;
        } else if (_carData.ContainsKey(EditablePartTypeEnum.rearroller.GetName()) && _carData[EditablePartTypeEnum.rearroller.GetName()] == _partId) {
            _usedAtPartType = EditablePartTypeEnum.rearroller;
            return true;
        } else {
            _usedAtPartType = currentType;
            return false;
        }
    }

    #region util method
    /// <summary>
    /// Shows the owned part count against capacity for one part type. Capacity is read from
    /// inventoryData under the type's name, and a missing key throws KeyNotFoundException. Nothing
    /// is shown while editPanel is still null, which is the case before the Edit page callback has
    /// run.
    /// </summary>
    protected void updateInventorySize(PartsType partsType)
    {
        if (inventoryData == null) {
            inventoryData = GameDataManager.PlayerDataManager.InventoryData;
        }
        if (editPanel != null) {
            int partsCnt = GameDataManager.PlayerDataManager.GetPartsList(partsType).Count;
            int invCnt = Convert.ToInt32(inventoryData[partsType.GetName()]);
            editPanel.SetInventorySize(partsCnt, invCnt);
        }
    }
    /// <summary>
    /// Activates the edit panel and plays its enter animation; the optional callback runs from the
    /// animation's completion callback.
    /// </summary>
    protected void showEditPage(Action callback = null)
    {
        editPanel.gameObject.SetActive(true);
        if (editPanel.gameObject.activeSelf) {
            editPanel.PlayViewEnterAnimation(() => {
                if (callback != null) {
                    callback();
                }
            });
        }
    }
    /// <summary>
    /// Only an active panel animates out. It is deactivated inside the leave-animation callback, so
    /// it stays visible until the animation ends.
    /// </summary>
    protected void hideEditPage()
    {
        if (editPanel.gameObject.activeSelf) {
            editPanel.PlayViewLeaveAnimation(delegate {
                editPanel.gameObject.SetActive(false);
            });
        }
    }

    /// <summary>
    /// Saves the working copy for the selected car. Whatever the result, the snapshot is then
    /// reloaded from player data and the working copy is reset to a copy of it. So after a failed
    /// save the working copy holds the stored parts again, not the edits.
    /// </summary>
    protected void saveCar(Action<bool> _isCarSaveCallback = null)
    {
        saveCar(selectedCarID.Value, ModifiedCarDetail, delegate(bool _isSuccess) {
            Dictionary<string, string> tmp = GameDataManager.PlayerDataManager.GetCarPartIdDict(selectedCarID.Value);
            originalCarDetail = new Dictionary<string, string>(tmp);
            TwitchyDebug.UpdateDictionary("originalCarDetail", originalCarDetail);
            SetModifiedCarDetail(new Dictionary<string, string>(originalCarDetail));
            if (_isCarSaveCallback != null) {
                _isCarSaveCallback(_isSuccess);
            }
        });
    }

    /// <summary>
    /// Runs inside a Loader page callback. It compares carDetail with the stored map using
    /// DictFindValueDiff. With no differing keys it reports success without calling UpdateCar;
    /// otherwise the API's result is passed through to the callback.
    /// </summary>
    protected void saveCar(string carId, Dictionary<string, string> carDetail, Action<bool> _isCarSaveCallback = null)
    {
        addPage(MainUIController.PageEnum.Loader, delegate {
            Dictionary<string, string> dict = GameDataManager.PlayerDataManager.GetCarPartIdDict(carId);
            var changedKeys = IteratorGeneral.DictFindValueDiff<string, string>(carDetail, dict);
            int cnt = changedKeys.Length;
            if (cnt <= 0) {
                if (_isCarSaveCallback != null) {
                    _isCarSaveCallback(true);
                }
                return;
            } else {
                CustomizationAPIHandler.UpdateCar(carId, carDetail, delegate(bool _isSuccess) {
                    if (_isCarSaveCallback != null) {
                        _isCarSaveCallback(_isSuccess);
                    }
                });
            }
        }, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
    }
    #endregion

    protected override void groupFirstPageEntering()
    {
        // Coming back from RaceCarDetail means the car model is already set up, so it is marked
        // ready at once. Any other entry builds the model asynchronously and shows the car.
        if (MainUIController.Instance.UIFsm.Fsm.PreviousActiveState.Name == "RaceCarDetail") {
            isCarReady = true;
            if (onCarReady != null) {
                onCarReady();
            }
        } else {
            CarManager.SetupPlayerCar(CarRoomController.Instance.CustomModelCar, selectedCarID.Value, delegate(string carName) {
                isCarReady = true;
                if (onCarReady != null) {
                    onCarReady();
                }
            });
            CarRoomController.Instance.ShowCar();
        }
        // The Edit page is added without its enter animation and then hidden, so showEditPage can
        // reveal it later. The panel reference is stored statically, and the click handler is
        // added with += on each group entry.
        addGroupPage(MainUIController.PageEnum.Edit, delegate {
            editPanel = MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.Edit) as EditPanel;
            editPanel.OnClickPanelButton += HandleOnClickPanelButton;
            editPanel.gameObject.SetActive(false);
        }, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.SkipEnterAnim);

        // No part is selected when the group starts.
        partModifying = null;
        base.groupFirstPageEntering();
    }
    /// <summary>
    /// Panel button 0 jumps to the shop; every other index does nothing.
    /// </summary>
    void HandleOnClickPanelButton(int idx)
    {
        switch (idx) {
            case 0:
                MenuPairManager.GoToShortcut(MenuShortcut.MenuBtnIdx.SHOP);
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Called when a panel change hits the blocker added in groupSet. Events inside the group pass.
    /// Others are held: if the selected car is the main car and the working copy lacks core parts,
    /// a popup asks the user. Only a Yes answer reverts, lifts the blocker and replays the held
    /// event, so any other answer keeps the user in the group. Otherwise the car is saved and the
    /// event is replayed whatever the save result.
    /// </summary>
    protected virtual void handleOnChangePanelSubmissionBlocked(Action<bool> _letPassCallback)
    {
        if (MainUIController.ChangePanelSubmission.isCurrentSubmissionEvent) {
            string submissionEvent = MainUIController.ChangePanelSubmission.CurrentEventToExecuteName;
            if (checkExecutedEventIsGroupInternal(submissionEvent)) {
                _letPassCallback(true);
            } else {
                _letPassCallback(false);
                // Missing core parts only matter when this car is the player's main car.
                var missingParts = CarRoomController.GetMissingCoreParts(ModifiedCarDetail);
                if (missingParts.Count > 0 && GameDataManager.PlayerDataManager.MainCarId == selectedCarID.Value) {
                    var popup = PopupController.AddMissingPartsInMainCarPopup(missingParts);
                    popup.onResponded = (_respond) => {
                        if (_respond == PopupPanel.ResponseEnum.Yes) {
                            RevertCarDetail();
                            MainUIController.ChangePanelSubmission.RemoveSubmissionBlocker(stateGroupName, false, true);
                            changeAction(submissionEvent, (Action)null, MainUIController.ChangePanelSubmission.ChangeActionFlag.Default);
                        }
                    };
                } else {
                    saveCar((success) => {
                        MainUIController.ChangePanelSubmission.RemoveSubmissionBlocker(stateGroupName, false, true);
                        changeAction(submissionEvent, (Action)null, MainUIController.ChangePanelSubmission.ChangeActionFlag.Default);
                    });
                }
            }
        } else {
            _letPassCallback(true);
        }
    }
    protected override void groupSet()
    {
        // The blocker must be in place before editing starts, so leaving the group goes through
        // handleOnChangePanelSubmissionBlocked.
        MainUIController.ChangePanelSubmission.AddSubmissionBlocker(stateGroupName);
        // backup current car detail
        Dictionary<string, string> tmp = GameDataManager.PlayerDataManager.GetCarPartIdDict(selectedCarID.Value);
        originalCarDetail = new Dictionary<string, string>(tmp);
        TwitchyDebug.UpdateDictionary("originalCarDetail", originalCarDetail);
        // The working copy is built from its own copy of the stored map, separate from the
        // snapshot.
        SetModifiedCarDetail(new Dictionary<string, string>(tmp));
        partsWithOriCarsRefRemoved = new Dictionary<string, string>();
        base.groupSet();
    }
    public override void OnEnter()
    {
        // Subscribed here and removed in OnExit, so the handler is attached once per entry.
        MainUIController.ChangePanelSubmission.OnSubmissionBlocked += handleOnChangePanelSubmissionBlocked;
        base.OnEnter();
    }
    public override void OnExit()
    {
        MainUIController.ChangePanelSubmission.OnSubmissionBlocked -= handleOnChangePanelSubmissionBlocked;
        // Moving to another action of the same group keeps the Edit page and the car. Only a real
        // exit destroys the page, unloads icons, resets the model and shadow rotations, hides the
        // car and drops the blocker.
        if (checkExecutedEventIsGroupInternal()) {
            //  do not remove edit page here
        } else {
            MainUIController.Instance.DestoryPage(MainUIController.PageEnum.Edit);
            ResourcesManager.UnloadPartIcons(partsType);
            CarRoomController.Instance.CustomModelCar.transform.localEulerAngles = Vector3.zero;
            CarRoomController.Instance.CustomModelCarUIInterface.CarShadow.transform.localEulerAngles = Vector3.zero;
            CarRoomController.Instance.HideCar();
            MainUIController.ChangePanelSubmission.RemoveSubmissionBlocker(stateGroupName, false, false);
        }
        base.OnExit();
    }
}
