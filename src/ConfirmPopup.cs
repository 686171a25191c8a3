/*
 * Stores the yes and no labels in textDict under text slots 2 and 3, then lets the base refresh
 * set title and message.
 */
using UnityEngine;


public class ConfirmPopup : MessagePopup
{
    protected string yes = "YES";
    protected string no = "NO";

    protected override void refreshDisplay()
    {
        textDict[valueAry[2]] = yes;
        textDict[valueAry[3]] = no;

        base.refreshDisplay();
    }
}
