/*
 * Panel whose enter and leave animation overrides only pass the callback on to UIPanelView.
 */
using UnityEngine;

public class PopPanel : UIPanelView
{
    public override void PlayViewEnterAnimation(System.Action callback)
    {
        base.PlayViewEnterAnimation(callback);
    }
    public override void PlayViewLeaveAnimation(System.Action callback)
    {
        base.PlayViewLeaveAnimation(callback);
    }
}
