/*
 * Forwards the revert and save buttons of a shell edit panel to the onRevert and onSave callbacks,
 * and logs entry to the shell edit page whenever the panel is enabled.
 */
using System;

public class ShellEditorGroupPanel : UIPanelView
{
    public System.Action onRevert;
    public System.Action onSave;

    protected override void SetInternalBtns()
    {
        internalButtonAry[0][0].onClick += (go) =>
        {
            if (onRevert != null)
            {
                onRevert();
            }
        };

        internalButtonAry[0][1].onClick += (go) =>
        {
            if (onSave != null)
            {
                onSave();
            }
        };

        base.SetInternalBtns();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        FlurryTopManager.LogEnterPage("Edit", "Shell Edit");
    }
}
