/*
 * Colour-only page of the shell editor: on first entry it points the shared ShellEditPanel
 * callbacks at this action and seeds the picker with the preview body's current colour, and each
 * picked colour is stored in ShellEditorMiniGroupAction.newColor and painted on the preview car.
 */
using UnityEngine;
using Twitchy;
using HutongGames.PlayMaker.Actions;

[HutongGames.PlayMaker.ActionCategory("GameUI")]
public class ShellColorEditorAction : ShellEditorMiniGroupAction
{
    protected void moveToShellColorEditorPage()
    {
        ShellEditPanel shellEditorPanel = (ShellEditPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.ShellEditor);

        // The panel's button index is passed straight through as the group action index.
        shellEditorPanel.OnClickPanelButton = delegate(int _btnIdx)
        {
           changeGroupAction(_btnIdx, MainUIController.ChangePanelSubmission.ChangeActionFlag.Default);
        };
        shellEditorPanel.OnClickBackButton = pageBacked;
        shellEditorPanel.OnColorPicked = handleOnColorPicked;
        shellEditorPanel.SetStartingColor(CarRoomController.Instance.CustomModelCar.GetPart(PartsID.Body).PartsMaterial.color);
    }

    protected override void firstPageEntering()
    {
        BodyData bodyData = (BodyData) partModifying;

        moveToShellColorEditorPage();

        base.firstPageEntering();
    }

    protected void handleOnColorPicked(Color _color)
    {
        ShellEditorMiniGroupAction.newColor = _color;
        CarRoomController.Instance.CustomModelCar.SetBodyColor((Color32)_color);
    }
}
