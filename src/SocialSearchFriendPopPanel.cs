/*
 * Search popup: a click on its first internal button passes the input field's current text to
 * OnSearch, if it has a subscriber.
 */
using System;
using Twitchy.Localization;
using UnityEngine;
using UnityEngine.UI;

public class SocialSearchFriendPopPanel : UIPanelView
{
    [SerializeField]
    protected InputField input;

    public Action<string> OnSearch;

    protected override void SetInternalBtns()
    {
        internalButtonAry[0].onClick = delegate(GameObject _go)
        {
            if (OnSearch != null)
                OnSearch(input.text);
        };

        base.SetInternalBtns();
    }

    /// <summary>
    /// Adds nothing to the base setup.
    /// </summary>
    protected override void Set()
    {
        base.Set();
    }

    public void SetPartsData()
    {
    }
}
