/*
 * After the base changer applies its state, re-localizes each text, using the text's current
 * content as the key.
 */
using UnityEngine;
using Twitchy;
using Twitchy.Logics;
using Twitchy.UI;
using Twitchy.Localization;
using MathExt;

public class WDTextChanger : TwitchyTextChanger
{
    protected override void ReportState()
    {
        base.ReportState();
        for(int i = 0; i < txts.Length; i++)
        {
            TwitchyDynamicLocalizer.AutoLocalize(txts[i], txts[i].text);
        }
    }
}
