/*
 * Sticker-picking page within the body edit group. It snapshots the body's color and sticker,
 * fills the panel with the sticker list, and previews each picked sticker on the model while
 * keeping the body color. Revert also refocuses the starting sticker, and a save marks that
 * sticker as equipped.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using Twitchy;
using Twitchy.Localization;
using LogicalClasses;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("GameUI")]
	public class ShellStickerEditorAction : ShellEditorMiniGroupAction
	{
		protected ShellStickerEditorPanel shellStickerEditorPanel;

		/// <summary>
		/// Refocuses the panel before the base revert reloads the model.
		/// </summary>
		protected override void atReset()
		{
			shellStickerEditorPanel.FocusedSticker = startingSticker;

			base.atReset ();
		}

		/// <summary>
		/// Replaces the base hook, so partModifying is not reloaded here.
		/// </summary>
		protected override void atSaved()
		{
			shellStickerEditorPanel.EquippedSticker = startingSticker;
		}

		protected void moveToShellStickerEditorPage()
		{
			shellStickerEditorPanel = (ShellStickerEditorPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.ShellStickerEditor);
			shellStickerEditorPanel.OnClickPanelButton = (int _btnIdx) => 
			{
					changeGroupAction(_btnIdx, MainUIController.ChangePanelSubmission.ChangeActionFlag.Default);
			};
			shellStickerEditorPanel.onStickerPicked = atStickerPicked;
			shellStickerEditorPanel.SetPartsData(stickersDict, startingSticker, newColor);

			shellStickerEditorPanel.OnClickBackButton = this.pageBacked;

			shellStickerEditorPanel.PlayViewEnterAnimation ();
		}

		/// <summary>
		/// Takes the snapshot before the panel is filled, since SetPartsData takes startingSticker.
		/// </summary>
		protected override void firstPageEntering()
		{
			BodyData bodyEdit = (BodyData)partModifying;

			startingColor = ((BodyData)partModifying).color;
			startingSticker = ((BodyData)partModifying).sticker;

			newSticker = startingSticker;

			moveToShellStickerEditorPage ();

			base.firstPageEntering ();
		}

		protected void atStickerPicked(string _sticker)
		{
			newSticker = _sticker;
			// The color is read before the part swap and reapplied afterwards only if the edited
			// part type is still the body.
			Color tempColor = CarRoomController.Instance.CustomModelCar.GetPart (PartsID.Body).PartsMaterial.color;
			CarRoomController.Instance.SetCarPart (EditablePartTypeEnum.body, stickersDict [newSticker].target, newSticker, () =>
				{
					if (CarEditGroupAction.editablePartType == EditablePartTypeEnum.body)
					{
						CarRoomController.Instance.CustomModelCar.SetBodyColor(tempColor);
					}
				});
		}
	}
}
