/*
 * Race-select map panel that highlights one of its map point buttons and updates a tip title and
 * description. HighLightMapPoint plays a click sound and restyles the buttons. It stores the
 * chosen index in currentPoint, read through CurrentHighlightPoint. Choosing the same index again
 * returns at once, with no sound or restyle.
 */
using UnityEngine;
using UnityEngine.UI;
using Twitchy;
using Twitchy.Localization;

using Twitchy.UI;

public class MapPanelView : UIPanelView
{
    protected static bool isStart = false;
    [SerializeField]
    protected WDButton[] wdButtonGroupAry;
    [SerializeField]
    private Text tipTitle;
    [SerializeField]
    private Text tipDect;

    /// <summary>
    /// -1 means nothing is highlighted yet, so the first call with any valid index goes through.
    /// </summary>
    protected int currentPoint = -1;

    public int CurrentHighlightPoint
    {
        get
        {
            return currentPoint;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        FlurryTopManager.LogEnterPage("Race Select", "Map");
    }

    public void HighLightMapPoint(int idx, bool isPlaySFX = true)
    {
        //SFX will not play if same location is clicked
        if(currentPoint == idx)
            return;
        
        if (isPlaySFX)
        {
            AudioManager.PlaySFX(AudioManager.SFXEnum.GeneralBtnClick);
        }

		// Only indices 0 and 2 change the tip texts; index 1 leaves the previous tip in place.
		if(idx == 0){
			tipTitle.text = TwitchyDynamicLocalizer.Get("STORY");
			tipDect.text = TwitchyDynamicLocalizer.Get("TIPS_STORY");
		}else if(idx == 2){
			tipTitle.text = TwitchyDynamicLocalizer.Get("EVENT");
			tipDect.text = TwitchyDynamicLocalizer.Get("TIPS_EVENT");
		}

        // Indices outside 0–2 skip all restyling but are still stored in currentPoint.
        if(idx == 0 || idx == 1 || idx == 2)
        {
            // Changers 0–4 switch to the selected look on the chosen button and back to the
            // default look on every other button.
            for(int i = 0; i < wdButtonGroupAry.Length; i++)
            {
                if(i == idx)
                {
                    ((TwitchySpriteChanger)wdButtonGroupAry[i].TwitchyChangerAry[0]).CurrentStateIndex = 1;
                    ((TwitchySpriteChanger)wdButtonGroupAry[i].TwitchyChangerAry[1]).CurrentStateIndex  = 1;
                    ((TwitchySpriteChanger)wdButtonGroupAry[i].TwitchyChangerAry[2]).IsVisible = true;
                    ((TwitchySpriteChanger)wdButtonGroupAry[i].TwitchyChangerAry[3]).IsVisible = true;
                    wdButtonGroupAry[i].TwitchyChangerAry[4].CurrentStateIndex = 1;

                    // The entry animation is restarted from state 0 only when state 1 is not
                    // already requested.
                    if(((TwitchyAnimation)wdButtonGroupAry[i].TwitchyChangerAry[5]).RequestedStateIndex != 1)
                    {
                        ((TwitchyAnimation)wdButtonGroupAry[i].TwitchyChangerAry[5]).CurrentStateIndex = 0;
                        ((TwitchyAnimation)wdButtonGroupAry[i].TwitchyChangerAry[5]).RequestedStateIndex = 1;
                    }
                }

                else
                {
                    ((TwitchySpriteChanger)wdButtonGroupAry[i].TwitchyChangerAry[0]).CurrentStateIndex = 0;
                    ((TwitchySpriteChanger)wdButtonGroupAry[i].TwitchyChangerAry[1]).CurrentStateIndex  = 0;
                    ((TwitchySpriteChanger)wdButtonGroupAry[i].TwitchyChangerAry[2]).IsVisible = false;
                    ((TwitchySpriteChanger)wdButtonGroupAry[i].TwitchyChangerAry[3]).IsVisible = false;
                    wdButtonGroupAry[i].TwitchyChangerAry[4].CurrentStateIndex = 0;
                    ((TwitchyAnimation)wdButtonGroupAry[i].TwitchyChangerAry[5]).CurrentStateIndex = 0;
                }
            }
        }

        currentPoint = idx;
    }
}
