using System;
using Twitchy.Localization;
using UnityEngine;

/// <summary>
/// Pop panel that asks a yes/no question: internal button 0 answers no, internal button 1 answers
/// yes, both through onSelected. The message is msgKey's localized text formatted with the
/// arguments given to SetMessage.
/// </summary>
public class ConfirmPopPanel : PopPanel
{
    public Action<bool> onSelected;

    [SerializeField]
    protected string msgKey = string.Empty;

    /// <summary>
    /// valueAry[0] shows the message; an empty msgKey leaves the text as the prefab set it.
    /// </summary>
    public void SetMessage(string[] _args)
    {
        if (string.IsNullOrEmpty(msgKey))
            return;

        valueAry[0].text = string.Format(TwitchyDynamicLocalizer.Get(msgKey), _args);
    }

    protected override void SetInternalBtns()
    {
        internalButtonAry[0].onClick += (_go) => select(false);
        internalButtonAry[1].onClick += (_go) => select(true);

        base.SetInternalBtns();
    }

    /// <summary>
    /// Answers given while the panel animates in or out are dropped, as the base buttons do.
    /// </summary>
    protected void select(bool _isConfirmed)
    {
        if (isPlayingEnterPanelAnimation || isPlayingLeavePanelAnimation)
            return;

        if (onSelected != null)
            onSelected(_isConfirmed);
    }
}
