/*
 * Tab panel that relays clicks from its first internal button group as OnClickTab with the tab
 * index, and highlights the chosen tab.
 */
using System;

public class SocialGroupPanel : UIPanelView
{
    public Action<int> OnClickTab;

    protected void handleOnClickTabInternalBtn(int _idx)
    {
        if (OnClickTab != null)
            OnClickTab(_idx);
    }

    /// <summary>
    /// The handler is attached before the base setup runs.
    /// </summary>
    protected override void SetInternalBtns()
    {
        internalButtonAry[0].onSubBtnClicked += handleOnClickTabInternalBtn;

        base.SetInternalBtns();
    }

    /// <summary>
    /// The selected tab's first changer goes to state 1 and every other tab's goes to state 0.
    /// </summary>
    public void ChangeSelectedTab(int _idx)
    {
        for (int index = 0; index < internalButtonAry[0].Btns.Count; ++index)
        {
            if (index == _idx)
                internalButtonAry[0][index].TwitchyChangerAry[0].CurrentStateIndex = 1;
            else
                internalButtonAry[0][index].TwitchyChangerAry[0].CurrentStateIndex = 0;
        }
    }
}
