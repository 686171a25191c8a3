/*
 * Wraps a parts details box in a panel. Set routes the box's menu button clicks, with a click
 * sound, to onMenuBtnsClicked, and the public methods pass part data, locks and button state
 * straight to the box. Enabling the panel logs a page visit.
 */
using UnityEngine;
using static Delegate;

public class PartDetailPanel : UIPanelView
{
    [SerializeField]
    private PartsDetailsBox partsDetailsBox;

    public PartsDetailsBox PartsDetailsBox
    {
        get
        {
            return partsDetailsBox;
        }
    }

    //OnMenuBtnsClicked (menuBtnIdx)
    public System.Action<int> onMenuBtnsClicked;

    public System.Action onPartsDetailsBoxCloseBtnClicked;

    protected override void OnEnable()
    {
        base.OnEnable();
        FlurryTopManager.LogEnterPage("Edit", "Part Detail");
    }

    protected override void Set()
    {
        // Assigned before base.Set runs, and it replaces any earlier handler on the box instead of
        // adding to it.
        partsDetailsBox.onClickMenuButton = (int btnIdx) =>
        {
            AudioManager.PlaySFX(AudioManager.SFXEnum.GeneralBtnClick);
            if (onMenuBtnsClicked != null)
                onMenuBtnsClicked(btnIdx);
        };
        base.Set();
    }

    public void SetStartingState(PartsData _partData)
    {
        partsDetailsBox.SetData(string.Empty, _partData, null);
    }

    public void LockPart(bool locked)
    {
        partsDetailsBox.LockParts(locked);
    }

    public void LockSellAndDecom(bool locked)
    {
        partsDetailsBox.LockSellAndDecom(locked);
    }

    /// <summary>
    /// Raises the same callback as a menu click, but without the click sound.
    /// </summary>
    public void ForceMenuBtnsClicked(int btnIdx)
    {
        if (onMenuBtnsClicked != null)
            onMenuBtnsClicked(btnIdx);
    }

    public void ShowOrHideShellEditBtn(bool _isShow)
    {
        partsDetailsBox.SetButtonInteractable(global::PartsDetailsBox.MenuBtnIdx.ShellEdit, _isShow);
    }
}
