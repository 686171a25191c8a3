/*
 * On refresh, writes the popup's title and message into the first two text slots.
 */
using UnityEngine;
using Twitchy.Localization;
public class MessagePopup : PopupPanel
{
    protected override void refreshDisplay()
    {
            valueAry[0].text = title;
            valueAry[1].text = msg;
    }    
}
