/*
 * Panel whose first internal button raises OnClickDimBackground when clicked. The handler is added
 * with +=, so existing click handlers stay, and a null callback is skipped.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PopPanelDimBackgroundPanel : UIPanelView
{
    public Action OnClickDimBackground;

    protected override void SetInternalBtns()
    {
        internalButtonAry[0].onClick += delegate(GameObject _go)
        {
            if (OnClickDimBackground != null)
            {
                OnClickDimBackground();
            }
        };

        base.SetInternalBtns();
    }

}
