using System;
using Twitchy.Localization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// First sign-up screen: type a name and go on (internal button 1), log in with the saved
/// credential (internal button 0, wired by the action), or sign in through Facebook (internal
/// button 2).
/// </summary>
public class FirstNameSelectPanel : NewPlayerPanel
{
    [SerializeField]
    protected InputField nameInput;

    public Action<string> onNameSelected;
    public Action OnClickFBSignInBtn;

    /// <summary>
    /// Control characters (tabs, line breaks...) are not allowed in a name.
    /// </summary>
    protected bool CheckPlayerName(string _name)
    {
        foreach (char c in _name)
        {
            if (char.IsControl(c))
                return false;
        }
        return true;
    }

    protected override void SetInternalBtns()
    {
        internalButtonAry[1].onClick += (_go) => confirmName();
        internalButtonAry[2].onClick += (_go) =>
        {
            if (OnClickFBSignInBtn != null)
                OnClickFBSignInBtn();
        };

        base.SetInternalBtns();
    }

    /// <summary>
    /// The name is trimmed; an empty name does nothing, an invalid one shows why.
    /// </summary>
    protected void confirmName()
    {
        string name = nameInput.text.Trim();
        if (string.IsNullOrEmpty(name))
            return;

        if (!CheckPlayerName(name))
        {
            PopupController.AddMessagePopup(string.Empty, TwitchyDynamicLocalizer.Get("INVALID_CHAR"));
            return;
        }

        if (onNameSelected != null)
            onNameSelected(name);
    }

    /// <summary>
    /// Without a saved credential there is nothing to log in with.
    /// </summary>
    public void DisableLoginBtn()
    {
        internalButtonAry[0].Btn.interactable = false;
        if (internalButtonAry[0].TwitchyChangerAry.Length > 0)
            internalButtonAry[0].TwitchyChangerAry[0].CurrentStateIndex = 0;
    }
}
