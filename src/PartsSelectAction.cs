/*
 * Drives the part-selection page of the car editor: it lists the player's parts for one editable
 * slot type, previews the focused part on the 3D car, and equips or unequips parts by writing into
 * the shared ModifiedCarDetail map. firstPageEntering wires the panel callbacks and calls
 * ReloadPartData, which rebuilds the list through CreateNewPartCell and focuses the equipped part.
 * Clicks come back through the Handle callbacks: the arrows cycle slot types via ChangeType,
 * focusing a cell previews it via SetPartFocused, and the equip button runs GetUnablePartsType and
 * any confirmation popups before EquipPart/ConfirmEquip or UnequipPart/ConfirmUnequip.
 * partIDEquipped and partIDFocused are the state these steps share, and the focus handler turns on
 * equip mode when they differ.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using HutongGames.PlayMaker;
using Twitchy;
using Twitchy.Localization;

[ActionCategory("GameUI")]
public class PartsSelectAction : CarEditGroupAction
{
	/// <summary>
	/// Fetched in firstPageEntering; every later handler relies on it already being set.
	/// </summary>
	private PartsSelectPanel partSelectPanel;

	/// <summary>
	/// Keyed by the editable part type cast to int, with the hint text to show when that slot
	/// cannot be edited; refilled on entry and on every type change.
	/// </summary>
	private Dictionary<int, string> partsNotEditableHint;
	/// <summary>
	/// Parts in the current list that CheckPartEquiptable rejected, each with its reason; recreated
	/// by ReloadPartData and filled by CreateNewPartCell as cells are built.
	/// </summary>
	private Dictionary<string, string> unequiptablePartInvsIDs;
	/// <summary>
	/// Sorted IDs of the current type; cell indices and focus indices from the panel all index into
	/// this list.
	/// </summary>
	private List<string> partInvsIDs;
	/// <summary>
	/// Part currently previewed on the car; it can differ from the equipped one until the user
	/// equips it.
	/// </summary>
	public string partIDFocused;
	/// <summary>
	/// Part stored in ModifiedCarDetail for the current slot, or null when the slot is empty.
	/// </summary>
	public string partIDEquipped;

	/// <summary>
	/// False when the current slot appears in partsNotEditableHint; every cell is then marked
	/// unable and focusing shows the hint instead of a preview.
	/// </summary>
	private bool partTypeEquipable;
	/// <summary>
	/// Set when an unable part is focused and all car parts are deselected, so the next valid focus
	/// selects the slot again.
	/// </summary>
	private bool partsDeselected;

	public override void OnEnter()
	{
		base.OnEnter();
	}

	public override void OnExit()
	{
		base.OnExit();
	}

	/// <summary>
	/// Runs when the group's first page opens: the arrow and hint events are subscribed with +=,
	/// while the other callbacks are assigned and so replace any earlier handler; then slot
	/// editability is computed and the list is loaded.
	/// </summary>
	protected override void firstPageEntering()
	{
		partSelectPanel = (PartsSelectPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PartSelect);
		partSelectPanel.onTypeArrowClicked += HandleOnClickTypeArrow;
		partSelectPanel.onClickHints += HandleOnClickHints;
		partSelectPanel.onPartModify = HandleOnModifyPart;
		partSelectPanel.onPartEquip = HandleOnEquipPart;
		partSelectPanel.onPartFocus = HandleOnFocusPart;
		partSelectPanel.OnClickBackButton = pageBacked;

		CarRoomController.RetrieveUneditablePartType(ModifiedCarDetail, out partsNotEditableHint);
		partTypeEquipable = !partsNotEditableHint.ContainsKey((int) editablePartType);

		ReloadPartData(partsType);
	}

	/// <summary>
	/// Mounts the part on the preview car, and only in the mount callback applies the body colour
	/// and fills the detail panel with the focused part alongside the equipped part's data;
	/// callback therefore runs after the model has changed.
	/// </summary>
	private void SetPartFocused(string _partID, Action callback)
	{
		Debug.Log("SetPartFocused:" + _partID);

		PartsData partData = GameDataManager.PlayerDataManager.GetPartsData(_partID);

		// Only body parts carry a sticker; every other type mounts with an empty sticker.
		string sticker = (partData.type == PartsType.body) ? ((BodyData)partData).sticker : string.Empty;
		CarRoomController.Instance.SetCarPart(editablePartType, partData.partsId, sticker, delegate
		{
			if (editablePartType == EditablePartTypeEnum.body)
				CarRoomController.Instance.CustomModelCar.SetBodyColor((Color32)((BodyData)partData).color);

			PartsData prevPartData = GameDataManager.PlayerDataManager.GetPartsData(partIDEquipped);
			partSelectPanel.SetPartDetail(Twitchy.Localization.TwitchyDynamicLocalizer.Get(partData.partsId), partData, prevPartData);

			callback();
		});
	}

	/// <summary>
	/// Opens the modify page (group action 0) for a part. When the edited car is the player's main
	/// car and is missing core parts, a popup lists them instead of saving; Yes reverts the unsaved
	/// edits and continues. Otherwise the car is saved first and the page opens only if the save
	/// succeeds.
	/// </summary>
	private void ModifyingPart(string _partID)
	{
		var missingCoreParts = CarRoomController.GetMissingCoreParts(ModifiedCarDetail);
		if (missingCoreParts.Count > 0 && GameDataManager.PlayerDataManager.MainCarId == selectedCarID.Value)
		{
			var displayParts = PopupController.AddMissingPartsInMainCarPopup(missingCoreParts);
			displayParts.onResponded = delegate(PopupPanel.ResponseEnum _respond)
			{
				if (_respond == PopupPanel.ResponseEnum.Yes)
				{
					RevertCarDetail();
					partModifying = GameDataManager.PlayerDataManager.GetPartsData(_partID);
					changeGroupAction(0, MainUIController.ChangePanelSubmission.ChangeActionFlag.Default);
				}
			};
		}
		else 
			saveCar(delegate(bool success)
			{
				if (success)
				{
					partModifying = GameDataManager.PlayerDataManager.GetPartsData(_partID);
					changeGroupAction(0, MainUIController.ChangePanelSubmission.ChangeActionFlag.Default);
				}
			});
	}

	/// <summary>
	/// Rebuilds the page for the current editablePartType: title, camera focus, list cells, and the
	/// focused and equipped markers. The focus is reset to the equipped part, and
	/// unequiptablePartInvsIDs is recreated before SetPartsData because CreateNewPartCell fills it.
	/// </summary>
	private void ReloadPartData(PartsType _type)
	{
		MainUIController.Instance.SetMenuTitle("SEL|LANGUAGE_SPACE|" + editablePartType.GetName().ToUpper(), true, true);

		// update focused type
		RectTransform typeTagButton = partSelectPanel.TypeDisplayArea;
		// Converts the type display area's world position to a screen point, which is passed as
		// the on-screen anchor for SelectAndLookAtCarPart.
		Vector3 mountSelectDotsPos = MainUIController.Instance.FrontUICanvas.worldCamera.WorldToScreenPoint(partSelectPanel.TypeDisplayArea.position);

		// Cleared here because SelectAndLookAtCarPart selects the slot again.
		partsDeselected = false;
		CarRoomController.Instance.SelectAndLookAtCarPart(editablePartType, 0.5f, mountSelectDotsPos);

		// update the current type
		partsType = _type;
		updateInventorySize(partsType);

		// Fresh map on each reload so rejection reasons from the previous type do not carry over.
		unequiptablePartInvsIDs = new Dictionary<string, string>();

		//==================
		// equipped part
		//==================
		if (ModifiedCarDetail.ContainsKey(editablePartType.GetName()))
			partIDEquipped = ModifiedCarDetail[editablePartType.GetName()];
		else
			partIDEquipped = null;
		partIDFocused = partIDEquipped;

		// equip mode
		partSelectPanel.SetEquipMode(false);

		//==================
		// all the parts
		//==================
		partInvsIDs = GameDataManager.PlayerDataManager.GetPartsList(partsType);
		// The sort fixes the order, so usedIdx and the cell indices refer to positions in this
		// sorted list.
		partInvsIDs.Sort();

		// -1 when nothing is equipped or the equipped ID is not in the list; it is captured for
		// the focus callback below.
		int usedIdx = partInvsIDs.IndexOf(partIDEquipped);
		partSelectPanel.SetPartsData(partInvsIDs, CreateNewPartCell);

		// With a part equipped, highlighting waits for the mount callback; with an empty slot, the
		// part is unmounted and both markers are cleared with -1.
		if (!string.IsNullOrEmpty(partIDEquipped))
		{
			SetPartFocused(partIDEquipped, delegate()
			{
                // highlight
                partSelectPanel.FocusedPart(usedIdx, true);
				partSelectPanel.EquippedPart(usedIdx);
			});
		}
		else
		{
			CarRoomController.Instance.UnmountCarPart(editablePartType);
			partSelectPanel.SetPartDetail(string.Empty, null, null);
			partSelectPanel.FocusedPart(-1, false);
			partSelectPanel.EquippedPart(-1);
		}
	}

	/// <summary>
	/// Cell factory called by the panel with an index into partInvsIDs. Bodies get their colour as
	/// an icon tint plus a sticker cover, and wheels show their size. The level shows MAX at or
	/// above maxLevel, otherwise for example level 3 of 5 gives Lv.3. The in-use badge takes
	/// precedence over the new badge.
	/// </summary>
	private void CreateNewPartCell(int idx, PartSelectCell partCell)
	{
		PartsData partData = GameDataManager.PlayerDataManager.GetPartsData(partInvsIDs[idx]);

		UIResourceManager.SetPartIcon(partData.resId, partCell.IconImage, partData.type, true);

		if (partData is BodyData)
		{
			partCell.IconImage.color = ((BodyData) partData).color;

			UIResourceManager.SetPartIcon(((BodyData) partData).sticker, partCell.IconCoverImg, partData.type, true);
		}
		else if (partData is WheelData)
		{
			partCell.size = ((WheelData) partData).size.GetName();
		}

		if (partData.level >= partData.maxLevel)
			partCell.level = TwitchyDynamicLocalizer.Get("MAX");
		else
			partCell.level = "Lv." + partData.level;

		partCell.rank = UIResourceManager.GetGradeIcon((GradeStar) partData.grade);

		if (GameDataManager.PlayerDataManager.IsPartInUse(partData.id))
		{
			partCell.SetInUse(true);
		}
		else if (GameLocalSaveManager.IsNewPart(partData.id))
		{
			partCell.SetNew(true);
		}

		// For an uneditable slot every cell is unable; otherwise only rejected parts are, and
		// their reason is recorded for HandleOnFocusPart.
		if (partTypeEquipable)
		{
			string unequipedReason;
			if (!CarRoomController.CheckPartEquiptable(partData, ModifiedCarDetail, out unequipedReason))
			{
				unequiptablePartInvsIDs.Add(partData.id, unequipedReason);
				partCell.SetUnable(true);
			}
		}
		else
		{
			partCell.SetUnable(true);
		}
	}

	//================================================================//
	//================================================================//

	private void ChangeType(int delta)
	{
		// Moves to a neighbouring slot type. The uneditable map is refreshed first because edits
		// made on this page can change it; then the hint box is set, the list is reloaded, and
		// after 0.5 s the arrows are turned back on, undoing the disable in
		// HandleOnClickTypeArrow.
		int last = (int)editablePartType;
		CarRoomController.RetrieveUneditablePartType(ModifiedCarDetail, out partsNotEditableHint);
		editablePartType = NextEditablePartTypeEnum(editablePartType, delta);

		partTypeEquipable = !partsNotEditableHint.ContainsKey((int)editablePartType);
		if (!partTypeEquipable)
			partSelectPanel.SetHintsBoxVisible(true, partsNotEditableHint[(int)editablePartType]);
		else
			partSelectPanel.SetHintsBoxVisible(false, TwitchyDynamicLocalizer.Get(editablePartType.GetName() + "_detail"));

		ReloadPartData(CarRoomController.ConvertEditablePartTypeNameToPartType(editablePartType));

		LeanTween.delayedCall(0.5f, delegate() {
			partSelectPanel.EnableArrow(true);
		});
	}

	private EditablePartTypeEnum NextEditablePartTypeEnum(EditablePartTypeEnum current, int delta)
	{
		// Mathf.Repeat wraps the sum into 0 to 11, so 0 with delta -1 gives 11 and 11 with delta
		// +1 gives 0.
		int nextInt = (int) Mathf.Repeat(((int) current + delta), 12f);
		return (EditablePartTypeEnum) nextInt;
	}

	//===============//
	//   UNEQUIPPPING //
	//===============//
	private void UnequipPart(List<EditablePartTypeEnum> linkedPartList)
	{
		// Releases the equipped part, empties this slot and its linked slots, and leaves the panel
		// with nothing focused but in equip mode.
		GameDataManager.PlayerDataManager.SetPartInUse(partIDEquipped, null);
		partIDEquipped = null;
		partIDFocused = null;

		ConfirmUnequip(editablePartType, linkedPartList);

		partSelectPanel.SetPartDetail(string.Empty, null, null);
		partSelectPanel.FocusedPart(-1, false);
		partSelectPanel.EquippedPart(-1);
		partSelectPanel.SetEquipMode(true);
	}


	/// <summary>
	/// Unmounts the slot from the preview and nulls it in ModifiedCarDetail; each linked slot is
	/// also emptied and the ID returned by UpdateModifiedCarDetail is released. The target slot's
	/// own part is not released here, so callers handle that one.
	/// </summary>
	private void ConfirmUnequip(EditablePartTypeEnum targetType,
								List<EditablePartTypeEnum> linkedPartList = null)
	{
		CarRoomController.Instance.UnmountCarPart(targetType);
		UpdateModifiedCarDetail(targetType.GetName(), null);

		if (linkedPartList != null)
		{
			foreach(EditablePartTypeEnum type in linkedPartList)
			{
				string part = UpdateModifiedCarDetail(type.GetName(), null);
				GameDataManager.PlayerDataManager.SetPartInUse(part, null);
			}
		}
	}
								  
	/// <summary>
	/// Edits another car's saved part map instead of ModifiedCarDetail: nulls the slot and any
	/// linked slots present, releases the linked parts, then saves that car; the callback receives
	/// the save result.
	/// </summary>
	private void UnequipPartInOtherCar(string carId,
									   EditablePartTypeEnum targetType,
									   Action<bool> _isCarSaveCallback = null)
	{
		var linkedPartList = ModelCar.GetLinkedPartsType(targetType);
		Dictionary<string, string> replaceCarDict = GameDataManager.PlayerDataManager.GetCarPartIdDict(carId);

		replaceCarDict[targetType.GetName()] = null;
		if (linkedPartList != null)
		{
			foreach(EditablePartTypeEnum type in linkedPartList)
			{
				string typeName = type.GetName();
				if (replaceCarDict.ContainsKey(typeName))
				{
					string part = replaceCarDict[typeName];
					replaceCarDict[typeName] = null;
					GameDataManager.PlayerDataManager.SetPartInUse(part, null);
				}
			}
		}

		saveCar(carId, replaceCarDict, _isCarSaveCallback);
	}

	/// <summary>
	/// Chooses how to equip partIDFocused by the car that holds it: no car equips at once; this car
	/// in another slot asks, then clears that slot and equips; the main car only shows a message;
	/// another car asks, strips the part from that car, saves it, then equips. A part already on
	/// this car but in no slot of ModifiedCarDetail leads to no action.
	/// </summary>
	private void EquipPart(List<EditablePartTypeEnum> linkedPartList)
	{
		string lastCarId = GameDataManager.PlayerDataManager.GetPartCarId(partIDFocused);
		if (Util.IsNullOrEmpty(lastCarId))
			ConfirmEquip(linkedPartList);
		else if (lastCarId == selectedCarID.Value)
		{
			// Slot name holding the part in the car being edited; it is parsed back into the enum
			// when the user confirms.
			string useInType = GetPartPosUseInCar(partIDFocused, CarEditGroupAction.ModifiedCarDetail);
			if (!Util.IsNullOrEmpty(useInType))
			{
				PopupPanel replacePartPopup = PopupController.AddConfirmPopup(string.Empty, 
				                                                               string.Format(TwitchyDynamicLocalizer.Get("PART_USEIN_CURRENT"),
				                                                                             TwitchyDynamicLocalizer.Get(useInType),
				                                                                             TwitchyDynamicLocalizer.Get(editablePartType.GetName())),
				                                                               TwitchyDynamicLocalizer.Get("YES"),
				                                                               TwitchyDynamicLocalizer.Get("NO"));
				replacePartPopup.onResponded = delegate(PopupPanel.ResponseEnum _respond) {
                    if (_respond == PopupPanel.ResponseEnum.Yes)
                    {
					    // unequip old part
	                    ConfirmUnequip(Util.ParseTo<EditablePartTypeEnum>(useInType));
	                    ConfirmEquip(linkedPartList);
	                }
				};
			}
		}
		else if (GameDataManager.PlayerDataManager.MainCarId == lastCarId)
		{
			PopupPanel mainCarPartPopup = PopupController.AddMessagePopup(string.Empty, 
			                                                              TwitchyDynamicLocalizer.Get("PART_USEIN_MAINCAR"));
		}
		else
		{
			PopupPanel unequiptablePartPopup = PopupController.AddConfirmPopup(string.Empty,
			                                                                   TwitchyDynamicLocalizer.Get("PART_USEIN_OTHERCAR"),
			                                                                   TwitchyDynamicLocalizer.Get("YES"),
			                                                                   TwitchyDynamicLocalizer.Get("NO"));
			unequiptablePartPopup.onResponded = delegate(PopupPanel.ResponseEnum _respond) {
                if (_respond == PopupPanel.ResponseEnum.Yes)
                {
				    UnequipPartInOtherCar(lastCarId, editablePartType, delegate(bool success) {
	                    ConfirmEquip(linkedPartList);
	                    removePage(MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
	                });
                }
			};
		}
	}

	/// <summary>
	/// The old equipped part is released before partIDEquipped is overwritten; reversing these
	/// steps would lose the old ID and leave it marked in use. The new part is then tied to the
	/// selected car, the marker moves, and every conflicting slot in linkedPartList is emptied with
	/// its part released.
	/// </summary>
	private void ConfirmEquip(List<EditablePartTypeEnum> linkedPartList)
	{
		GameDataManager.PlayerDataManager.SetPartInUse(partIDEquipped, null);

		partIDEquipped = partIDFocused;
		GameDataManager.PlayerDataManager.SetPartInUse(partIDEquipped, selectedCarID.Value);

		int usedIdx = partInvsIDs.IndexOf(partIDEquipped);
		partSelectPanel.EquippedPart(usedIdx);

		partSelectPanel.SetEquipMode(false);

		UpdateModifiedCarDetail(editablePartType.GetName(), partIDEquipped);

		foreach(EditablePartTypeEnum type in linkedPartList)
		{
			string part = UpdateModifiedCarDetail(type.GetName(), null);
			GameDataManager.PlayerDataManager.SetPartInUse(part, null);
		}
	}

	/// <summary>
	/// Only chassis parts are checked; any other type returns an empty list. A fitted rearstay
	/// conflicts when the chassis has no rearBumper, and a fitted motor or gearset conflicts when
	/// its doubleShaft differs from the chassis; a single-shaft motor with a double-shaft chassis,
	/// for example, adds motor.
	/// </summary>
	private List<EditablePartTypeEnum> GetUnablePartsType(PartsData partsData)
	{
		List<EditablePartTypeEnum> unablePartList = new List<EditablePartTypeEnum>();
		if (partsData.type == PartsType.chassis)
		{
			ChassisData equiptingChassis = (ChassisData) partsData;
			if (ModifiedCarDetail.ContainsKey("rearstay") &&
				!Util.IsNullOrEmpty(ModifiedCarDetail["rearstay"]) &&
				!equiptingChassis.rearBumper)
			{
				unablePartList.Add(EditablePartTypeEnum.rearstay);
			}
			if (ModifiedCarDetail.ContainsKey("motor") &&
				!Util.IsNullOrEmpty(ModifiedCarDetail["motor"]))
			{
				MotorData equiptedMotor = (MotorData) GameDataManager.PlayerDataManager.GetPartsData((ModifiedCarDetail["motor"]));
				if (equiptedMotor.doubleShaft != equiptingChassis.doubleShaft)
					unablePartList.Add(EditablePartTypeEnum.motor);
			}
			if (ModifiedCarDetail.ContainsKey("gearset") &&
				!Util.IsNullOrEmpty(ModifiedCarDetail["gearset"]))
			{
				GearsetData equiptedGearset = (GearsetData) GameDataManager.PlayerDataManager.GetPartsData((ModifiedCarDetail["gearset"]));
				if (equiptedGearset.doubleShaft != equiptingChassis.doubleShaft)
					unablePartList.Add(EditablePartTypeEnum.gearset);
			}
		}

		return unablePartList;
	}

	//=============//
	//   CALLBACKS //
	//=============//
	void HandleOnClickTypeArrow(int buttonIdx)
	{
		// Arrows stay off until ChangeType's delayed call turns them on, so repeated clicks cannot
		// start overlapping switches.
		partSelectPanel.EnableArrow(false);
		// When another part is being previewed, the equipped part is mounted again first and the
		// type changes only after that mount completes; button 0 steps back and any other button
		// steps forward.
		if (!string.IsNullOrEmpty(partIDEquipped) && partIDEquipped != partIDFocused)
		{
			partIDFocused = partIDEquipped;
			SetPartFocused(partIDFocused, delegate()
			{
				ChangeType(buttonIdx == 0 ? -1 : 1);
			});
		}
		else
		{
			ChangeType(buttonIdx == 0 ? -1 : 1);
		}
	}

	void HandleOnClickHints()
	{
		// Passes null when the slot is uneditable or nothing is focused, otherwise the slot's
		// _detail text.
		if (!partTypeEquipable)
			partSelectPanel.SetHintsBoxVisible(null);
		else if (string.IsNullOrEmpty(partIDFocused))
			partSelectPanel.SetHintsBoxVisible(null);
		else
			partSelectPanel.SetHintsBoxVisible(TwitchyDynamicLocalizer.Get(editablePartType.GetName() + "_detail"));
	}

	void HandleOnModifyPart()
	{
		ModifyingPart(partIDFocused);
	}


	/// <summary>
	/// true equips the focused part and false unequips it; both ignore an empty focus. Equip acts
	/// only when the focus differs from the equipped part, and unequip only when they match.
	/// Conflicting or linked slots ask for confirmation first, because those slots get emptied too.
	/// </summary>
	void HandleOnEquipPart(bool equip)
	{
		if (Util.IsNullOrEmpty(partIDFocused))
			return;

		if (equip)
		{
			if (partIDFocused == partIDEquipped)
				return;

			AudioManager.PlaySFX(AudioManager.SFXEnum.PART_EQUIP);

			PartsData equipedParts = GameDataManager.PlayerDataManager.GetPartsData(partIDFocused);
			List<EditablePartTypeEnum> unablePartList = GetUnablePartsType(equipedParts);
			if (unablePartList.Count == 0)
			{
				EquipPart(unablePartList);
			}
			else
			{
				PopupPanel unequipablePartPopup = PopupController.AddUnablePartsInCarPopup(editablePartType, unablePartList);
				unequipablePartPopup.onResponded = delegate(PopupPanel.ResponseEnum _response) {
					if (_response == PopupPanel.ResponseEnum.Yes)
					{
						EquipPart(unablePartList);
					}
				};
			}
		}
		else
		{
			if (partIDFocused != partIDEquipped)
				return;

			AudioManager.PlaySFX(AudioManager.SFXEnum.PART_UNEQUIP);
			List<EditablePartTypeEnum> linkedPartList = ModelCar.GetLinkedPartsType(editablePartType);
			if (linkedPartList.Count == 0)
			{
				UnequipPart(linkedPartList);
			}
			else
			{
				PopupPanel replacePartPopup = PopupController.AddUnequipLinkedPartsPopup(editablePartType, linkedPartList);
				replacePartPopup.onResponded = delegate(PopupPanel.ResponseEnum _response) {
                    if (_response == PopupPanel.ResponseEnum.Yes)
                    {
					    UnequipPart(linkedPartList);
                    }
				};
			}
		}
	}

	/// <summary>
	/// Takes an index into partInvsIDs and ignores a repeat focus. A new-part badge is cleared and
	/// saved. Equippable parts are previewed on the car, selecting the slot again if it was
	/// deselected; any other part deselects all car parts and shows either the uneditable reason or
	/// the slot's _unable text.
	/// </summary>
	void HandleOnFocusPart(int idx)
	{
		if (partIDFocused == partInvsIDs[idx])
			return;

		partIDFocused = partInvsIDs[idx];
		partSelectPanel.SetEquipMode(partIDFocused != partIDEquipped);
		if (GameLocalSaveManager.IsNewPart(partIDFocused))
		{
			partSelectPanel.GetPartCell(partIDFocused).SetNew(false);
			GameLocalSaveManager.RemoveNewParts(partIDFocused);
			GameLocalSaveManager.SaveLastNewParts();
		}

		// focus on part & update detail
		if (partTypeEquipable && !unequiptablePartInvsIDs.ContainsKey(partInvsIDs[idx]))
		{
			if (partsDeselected)
			{
				partsDeselected = false;
				CarRoomController.Instance.SelectCarPart(editablePartType);
			}
			SetPartFocused(partIDFocused, delegate(){
				partSelectPanel.FocusedPart(idx, true);
			});
			partSelectPanel.SetHintsBoxVisible(false, TwitchyDynamicLocalizer.Get(editablePartType.GetName() + "_detail"));
		}
		else 
		{
			partsDeselected = true;
			partSelectPanel.FocusedPart(idx, false);
			CarRoomController.Instance.DeselectAllCarPart();
			if (!partTypeEquipable)
				partSelectPanel.SetHintsBoxVisible(true, partsNotEditableHint[(int)editablePartType]);
			else
				partSelectPanel.SetHintsBoxVisible(true, TwitchyDynamicLocalizer.Get(editablePartType.GetName() + "_unable"));
		}
	}
}
