/*
 * PlayMaker actions for the shop entry page. ShopAction wires the shop panel's button callback and
 * stores the chosen category in the shared shopCategoryIndex variable. Once package icons have
 * loaded, it switches to the group's first action. ShopGroupAction holds that variable and
 * otherwise defers to the base grouped action.
 */
using UnityEngine;

using MiniJSON;

using Twitchy;
using Twitchy.Localization;

using HutongGames.PlayMaker;

[ActionCategory("GameUI")]
public class ShopAction : ShopGroupAction
{
	private ShopPanelView shopSelectPanel;
	protected override void firstPageEntering()
	{
		shopSelectPanel = (ShopPanelView)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.Shop);
		shopSelectPanel.OnClickPanelButton = HandleOnClickPanelButton;

		base.firstPageEntering();
	}

	private void HandleOnClickPanelButton(int btnIdx)
	{
		// Button index 3 only shows a not-ready message and leaves the category unchanged.
		if (btnIdx == 3)
		{
			PopupPanel popup = PopupController.AddMessagePopup(" ", TwitchyDynamicLocalizer.Get("FUNCTION_NOT_READY"));
		}
		else
		{
			shopCategoryIndex.Value = btnIdx;
			ResourcesManager.LoadPackageIcon((bool success) =>
				{
					changeGroupAction(0, MainUIController.ChangePanelSubmission.ChangeActionFlag.Default);
				}
			);
		}
	}
}

[ActionCategory("GameUI")]
public class ShopGroupAction : TwitchyGroupedAction
{	
	[UIHint(UIHint.Variable)]
	public FsmInt shopCategoryIndex = -1;

	protected override void firstPageEntering()
	{
		base.firstPageEntering();
	}

	protected override void atBeginLeave(string _executingEvent)
	{
		base.atBeginLeave(_executingEvent);
	}


	protected override void groupFirstPageEntering ()
	{
		base.groupFirstPageEntering ();
	}
}
