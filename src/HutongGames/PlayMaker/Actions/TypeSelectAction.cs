/*
 * Part-type picker in the car edit group. Once the group is set, it fills the panel with each
 * editable type's name and sprite plus the types this car cannot edit, focuses the current type,
 * and moves the camera to whichever type's part is focused. Picking a type stores it in the shared
 * edit state and switches to the group's first action. The camera aims each part at the screen
 * position of the panel's type display area.
 */
using UnityEngine;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using Twitchy;
using Twitchy.Localization;

using LogicalClasses;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("GameUI")]
	public class TypeSelectAction : CarEditGroupAction
	{
		/// <summary>
		/// Screen pixel position of the type display area's center, from the front UI canvas
		/// camera; passed to SelectAndLookAtCarPart.
		/// </summary>
		protected Vector3 typeDisplayAreaCenterPixelPos;
		protected TypeSelectPanel typeSelectPanel;

		/// <summary>
		/// Seconds the camera takes to move to a part.
		/// </summary>
		public float timeToLookAtPartType = 0.5f;

		protected void SetTypeDisplayAreaCenterPixelPos(TypeSelectPanel _typeSelectPanel)
		{
			RectTransform temp = _typeSelectPanel.TypeDisplayArea;
			typeDisplayAreaCenterPixelPos = MainUIController.Instance.FrontUICanvas.worldCamera.WorldToScreenPoint(temp.transform.position);
		}

		protected void firstEditPanelEntering()
		{
			editPanel.gameObject.SetActive(true);
			editPanel.PlayViewEnterAnimation();
		}

		protected override void firstPageEntering()
		{
			checkgateIsGroupSet(()=>
				{
					typeSelectPanel = (TypeSelectPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.TypeSelect);
					SetTypeDisplayAreaCenterPixelPos(typeSelectPanel);

					string[] typeNames = GameDataManager.PartsDataManager.GetEditablePartTypeNames();
					EditablePartTypeEnum[] editablePartType = GameDataManager.PartsDataManager.GetEditablePartTypes();
					// Built parallel to the type list, so index i in the names, sprites and types
					// all refers to the same type.
					Sprite[] typeSprites = new Sprite[editablePartType.Length];

					for (int i = 0; i < editablePartType.Length; ++i)
					{
						typeSprites[i] = UIResourceManager.GetEditablePartTypesSprite(editablePartType[i]);
					}

					Dictionary<int, string> unEditable;
					// unEditable is filled from this car's details and handed to the panel along
					// with the names and sprites.
					CarRoomController.RetrieveUneditablePartType(ModifiedCarDetail, out unEditable);

					typeSelectPanel.SetPartsData(typeNames, typeSprites, unEditable);
					typeSelectPanel.onTypeSelect = atTypeSelected;
					typeSelectPanel.OnClickBackButton = this.pageBacked;
					typeSelectPanel.onTypeFocused += atTypeFocused;

					// Focus starts on the type already held in the shared edit state, so returning
					// from a part page keeps that part type.
					typeSelectPanel.SetTypeImmediateFocused((int)CarEditGroupAction.editablePartType, false);

					// Once the car is ready, the camera moves to the current type's part.
					onCarReady = () =>
					{
						CarRoomController.Instance.SelectAndLookAtCarPart(CarEditGroupAction.editablePartType, timeToLookAtPartType, typeDisplayAreaCenterPixelPos);
					};

					// The edit panel is started only if it exists and is hidden.
					if (editPanel != null && !editPanel.gameObject.activeSelf)
					{
						firstEditPanelEntering();
					}
				});
			base.firstPageEntering ();
		}

		protected override void groupFirstPageEntering()
		{
			CarRoomController.Instance.LookAt (6, 0);

			base.groupFirstPageEntering ();
		}

		/// <summary>
		/// The focused index is cast straight to EditablePartTypeEnum, then converted to a
		/// PartsType to update the inventory size before the camera moves.
		/// </summary>
		private void atTypeFocused(int _selectedTypeIdx)
		{
			PartsType typeSelected = CarRoomController.ConvertEditablePartTypeNameToPartType((EditablePartTypeEnum)_selectedTypeIdx);
			int numSlotHas = GameDataManager.PlayerDataManager.GetPartsList(typeSelected).Count;
			updateInventorySize(typeSelected);

			CarRoomController.Instance.SelectAndLookAtCarPart((EditablePartTypeEnum)_selectedTypeIdx, timeToLookAtPartType, typeDisplayAreaCenterPixelPos);
		}

		/// <summary>
		/// Here the index selects from GetEditablePartTypes. The result is stored in the static
		/// editablePartType and in partsType before switching to group action 0.
		/// </summary>
		private void atTypeSelected(int _selectedTypeIdx)
		{
			EditablePartTypeEnum[] editablePartType = GameDataManager.PartsDataManager.GetEditablePartTypes();
			CarEditGroupAction.editablePartType = editablePartType[_selectedTypeIdx];
			partsType = CarRoomController.ConvertEditablePartTypeNameToPartType(editablePartType[_selectedTypeIdx]);
			changeGroupAction(0);
		}
		protected override void atBeginLeave(string _executingEvent)
		{
			if (checkExecutedEventIsGroupInternal(_executingEvent))
			{
				if (_executingEvent == groupInternalEvents[0].Name)
				{
				}
			}
			else if (actionPages.Contains(MainUIController.PageEnum.CarSelect))
			{
			
			}

			base.atBeginLeave (_executingEvent);
		}

		public override void OnExit()
		{
			base.OnExit();
		}

		public override void OnEnter()
		{
			base.OnEnter();
			// Main-menu lighting is applied after the base entry.
			LightingController.SetMainMenu();
		}
	}
}
