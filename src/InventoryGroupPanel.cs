/*
 * Tab bar of the inventory screen that forwards clicks on its first button group to OnClickTab,
 * can highlight one tab, and logs the Edit/Inventory page entry through FlurryTopManager each time
 * it is enabled.
 */
using System;

public class InventoryGroupPanel : UIPanelView
{
	public Action<int> OnClickTab;



	// life cycle methods.
	protected override void OnEnable()
	{
		base.OnEnable ();
		FlurryTopManager.LogEnterPage ("Edit", "Inventory");
	}



	// event handler methods.
	protected void handleOnClickTabInternalBtn(int _idx)
	{
		if (OnClickTab != null) {
			OnClickTab (_idx);
		}
	}



	// override methods.
	protected override void SetInternalBtns ()
	{
		internalButtonAry[0].onSubBtnClicked += handleOnClickTabInternalBtn;
		base.SetInternalBtns ();
	}
		


	// public methods.
	public void ChangeSelectedTab(int _idx)
	{
		// The chosen tab gets state 1 and all others get state 0; an index outside the range
		// leaves every tab at 0.
		for(int i = 0; i < internalButtonAry[0].Btns.Count; i ++)
		{
			if(i == _idx)
			{
				internalButtonAry[0] [i].TwitchyChangerAry [0].CurrentStateIndex = 1;
			}
			else
			{
				internalButtonAry[0] [i].TwitchyChangerAry [0].CurrentStateIndex = 0;
			}
		}
	}
}
