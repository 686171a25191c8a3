/*
 * Stage selection screen: a scrolling list of stage buttons for one act, with a track information
 * panel and a minimap that follow the focused stage. SetPartsData records event mode and builds
 * the list once through setStageListScroller, which fills stagesData and stagesRaceIDs; Set, the
 * focus handler and HasNextStage read that state afterwards. Selecting a button plays a click
 * sound and raises onStageSelect with the index and the stage ID. The enter and leave animations
 * reorder the panel layers and build button animation layers that spread outward from the closest
 * button; the leave animation reuses the buttons gathered on entry.
 */
using Source.GameData.Stage;
using System;
using System.Collections.Generic;
using ListScrollerCollections;
using Twitchy.Animation;
using Twitchy.GameData;
using Twitchy.Localization;
using Twitchy.Math;

using UnityEngine;
using UnityEngine.UI;

public class StageMenuView : UIPanelView
{
    [SerializeField]
    protected Twitchy.TwitchyAnimationController buttonsAnimController;
    /// <summary>
    /// Built in PlayViewEnterAnimation from the buttons and their clones, and reused by
    /// PlayViewLeaveAnimation.
    /// </summary>
    protected List<TwitchyCustomLinearAnimation> buttonAnims;

    protected Twitchy.TwitchyGeneralInterface stageTrackInfoInterface
    {
        get
        {
            return interfaces[0];
        }
    }
    protected Twitchy.TwitchyGeneralInterface stageTrackMiniMapDisplay
    {
        get
        {
            return interfaces[1];
        }
    }

    protected Dictionary<string, object> raceGroupData;

    protected List<object> stagesData;
    /// <summary>
    /// Stage IDs by stage index, passed to onStageSelect along with the index.
    /// </summary>
    protected string[] stagesRaceIDs;
    /// <summary>
    /// Read from STAGE_COUNT rather than counted from stagesData.
    /// </summary>
    private int totalStages;

    /// <summary>
    /// Chooses activity stage data over story stage data, and the second stamina sprite over the
    /// first, on the buttons.
    /// </summary>
    private bool eventMode;

    /// <summary>
    /// Set by the first setStageListScroller call, so the list is built only once.
    /// </summary>
    protected bool isListScrollerSet;
    [SerializeField]
    private WDListScroller stageListScroller;

    /// <summary>
    /// Cached on the first enter animation so the same animations can be put into different layer
    /// slots on enter and leave.
    /// </summary>
    protected Twitchy.TwitchyAnimation trackContainerAnim;
    protected Twitchy.TwitchyAnimation stageListScrollerAnim;
    protected Twitchy.TwitchyAnimation focusArrowGroupAnim;

    [SerializeField]
    private Sprite[] staminaSprites;

    /// <summary>
    /// Returns null when the scroller has no focused button.
    /// </summary>
    public UnityEngine.UI.Button GetFocusStageButton()
    {
        var buttun = stageListScroller.ButtonContainer.CurrentFocusButton;
        if (buttun != null)
        {
            return buttun.gameObject.GetComponent<UnityEngine.UI.Button>();
        }
        return null;
    }

    /// <summary>
    /// For example, with totalStages 5, index 3 has a next stage and index 4 does not.
    /// </summary>
    public bool HasNextStage(int idx)
    {
        int nextIdx = idx + 1;
        return (nextIdx < totalStages);
    }

    public Action<int, string> onStageSelect;

    /// <summary>
    /// Takes the same path as a button selection, including the click sound.
    /// </summary>
    public void ForceStageSelect(int idx)
    {
        HandleOnStageSelect(idx);
    }

    private void HandleOnStageSelect(int integer)
    {
        AudioManager.PlaySFX(AudioManager.SFXEnum.GeneralBtnClick);

        // onStageSelect is called without a null check, so it must be assigned before any stage is
        // selected.
        onStageSelect(integer, stagesRaceIDs[integer]);
    }

    /// <summary>
    /// The idx argument is not read; the stage and track come from the scroller's current real
    /// focus index.
    /// </summary>
    private void HandleOnStageFocused(int idx)
    {
        string stageId = (string)((Dictionary<string, object>)stagesData[stageListScroller.CurrentFocusRealButtonIndex])["STAGE_ID"];

        Dictionary<string, object> stageData = new Dictionary<string, object>();
        // In event mode the stage is looked up among activity stages; otherwise among story
        // stages.
        if (eventMode)
        {
            stageData = GameDataManager.StageDataManager.GetActivityStage(stageId);
        }
        else
        {
            stageData = GameDataManager.StageDataManager.GetStoryStage(stageId);
        }

        string trackId = (string)((Dictionary<string, object>)stagesData[stageListScroller.CurrentFocusRealButtonIndex])["TRACK_ID"];

        Dictionary<string, object> track = GameDataManager.StageDataManager.GetTrack(trackId);
        TwitchyDynamicLocalizer.AutoLocalize(stageTrackInfoInterface.Txts[0], (string)track["name"]);
        TwitchyDynamicLocalizer.AutoLocalize(stageTrackInfoInterface.Txts[1], (string)track["type"]);

        string requirement = (string)stageData["win_type"];
        int requireValue = Convert.ToInt32(stageData["win_value"]);
        string reqDesc = string.Empty;
        // "win_opponent" stages describe a win count, with a separate text when the value is 1;
        // any other win_type is described as a time in seconds.
        if (requirement == "win_opponent")
        {
            if (requireValue == 1)
            {
                reqDesc = string.Format(TwitchyDynamicLocalizer.Get("win_opp_req_first"), requireValue);
            }
            else
            {
                reqDesc = string.Format(TwitchyDynamicLocalizer.Get("win_opp_req"), requireValue);
            }
        }
        else
        {
            // Values up to 60 use the seconds text; above that the value is split into minutes and
            // seconds, so 125 gives 2 and 5.
            if (requireValue <= 60)
            {
                reqDesc = string.Format(TwitchyDynamicLocalizer.Get("time_att_req_sec"), requireValue);
            }
            else
            {
                reqDesc = string.Format(TwitchyDynamicLocalizer.Get("time_att_req"), requireValue / 60, requireValue % 60);
            }
        }
        stageTrackInfoInterface.Txts[2].text = reqDesc;

        // The description key is the stage ID followed by "_DECS".
        TwitchyDynamicLocalizer.AutoLocalize(stageTrackInfoInterface.Txts[3], stageId + "_DECS");

        int difficulty = Convert.ToInt32(track["difficulty"]);
        // The first difficulty changers are lit: with difficulty 3 and five changers, changers 0
        // to 2 get state 1 and changers 3 and 4 get state 0.
        for (int i = 0; i < stageTrackInfoInterface.changers.Length; i++)
        {
            if (i < difficulty)
            {
                stageTrackInfoInterface.changers[i].CurrentStateIndex = 1;
            }
            else
            {
                stageTrackInfoInterface.changers[i].CurrentStateIndex = 0;
            }
        }

        // Stops any running minimap animation and waits for state 0; only then is the new track's
        // sprite loaded, framed and animated to state 1.
        stageTrackMiniMapDisplay.anims[0].AcceptStopAllAnimation();
        stageTrackMiniMapDisplay.anims[0].AcceptSetRequestedStateIndex(0, delegate ()
        {
            ResourcesManager.GetTrackMiniMapSprite(trackId, delegate (UnityEngine.Sprite _stageTrackMiniMapSpr)
            {
                stageTrackMiniMapDisplay.GetComponent<Twitchy.UI.TwitchyPhotoFrame>().FrameSprite(_stageTrackMiniMapSpr);
                stageTrackMiniMapDisplay.anims[0].RequestedStateIndex = 1;
            });
        });
    }

    /// <summary>
    /// Returns at once after the first call, so later calls with another act or stage do not
    /// rebuild the list.
    /// </summary>
    protected void setStageListScroller(Dictionary<string, object> raceGroupData, string _actID, string _lastStageIDSelected)
    {
        if (isListScrollerSet)
            return;

        isListScrollerSet = true;

        stageListScroller.Can = MainUIController.Instance.FrontUICanvas;
        stageListScroller.onButtonSelected += HandleOnStageSelect;
        stageListScroller.onButtonFocused += HandleOnStageFocused;

        // The act entry holds both the STAGES list and STAGE_COUNT.
        stagesData = (List<object>)((Dictionary<string, object>)raceGroupData[_actID])["STAGES"];
        totalStages = Convert.ToInt32(((Dictionary<string, object>)raceGroupData[_actID])["STAGE_COUNT"]);
        stagesRaceIDs = new string[stagesData.Count];
        // Fills each list slot; idx % stagesData.Count maps clone slots back onto stages, so with
        // 5 stages slot 7 shows stage 2.
        stageListScroller.buttonSetter = delegate (int idx, ListScroller_Button btn)
        {
            int id = idx % stagesData.Count;
            Dictionary<string, object> stageData = (Dictionary<string, object>)stagesData[id];
            int stars = Convert.ToInt32(stageData["RANK"]);
            // Images 1 to 3 are shown up to the stage's RANK: a rank of 2 enables images 1 and 2
            // and hides image 3.
            for (int str = 1; str <= 3; ++str)
            {
                btn.Imgs[str].enabled = (str <= stars);
            }

            if (eventMode)
            {
                btn.Imgs[4].sprite = staminaSprites[1];
            }
            else
            {
                btn.Imgs[4].sprite = staminaSprites[0];
            }
            // Txts[1] shows "X" followed by the STAM value.
            btn.Txts[1].text = "X" + Convert.ToInt32(stageData["STAM"]);
        };

        List<ListScroller_ButtonData> buttonDatasList = new List<ListScroller_ButtonData>();
        int lastStageIdx = -1;
        for (int i = 0; i < stagesRaceIDs.Length; ++i)
        {
            Dictionary<string, object> stageData = (Dictionary<string, object>)stagesData[i];
            ListScroller_ButtonData data = new ListScroller_ButtonData((string)stageData["NAME"]);
            stagesRaceIDs[i] = (string)stageData["STAGE_ID"];
            // Remembers which index holds the last selected stage so focus can return to it.
            if ((string)stageData["STAGE_ID"] == _lastStageIDSelected)
                lastStageIdx = i;

            buttonDatasList.Add(data);
        }

        // The second argument is true only when there are more than two stages.
        if (buttonDatasList.Count > 2)
        {
            stageListScroller.AcceptCreateButtons(buttonDatasList, true);
        }
        else
        {
            stageListScroller.AcceptCreateButtons(buttonDatasList, false);
        }

        // The initial focus is made with IsPlayBtnChangeSFX turned off, and the earlier setting is
        // restored afterwards.
        var isPlayBtnChangeSFX = stageListScroller.IsPlayBtnChangeSFX;
        stageListScroller.IsPlayBtnChangeSFX = false;
        // When no stage matches _lastStageIDSelected, focus goes to the last stage in the list.
        if (lastStageIdx < 0)
        {
            stageListScroller.AcceptFocusButtonImmediately(stagesRaceIDs.Length - 1);
        }
        else
        {
            stageListScroller.AcceptFocusButtonImmediately(lastStageIdx);
        }
        stageListScroller.IsPlayBtnChangeSFX = isPlayBtnChangeSFX;
    }

    /// <summary>
    /// Reads stagesData at the current focus, so setStageListScroller must have run before this.
    /// </summary>
    protected override void Set()
    {
        // Records every button text, clones included, with its current value in textDict.
        List<ListScroller_Button> buttons = stageListScroller.GetButtonsAndClones();
        for (int i = 0; i < buttons.Count; ++i)
        {
            for (int j = 0; j < buttons[i].Txts.Count; j++)
            {
                textDict.Add(buttons[i].Txts[j], buttons[i].Txts[j].text);
            }
        }

        MainUIController.Instance.BackgroundController.SetMainBG(sp_background, () =>
        {
        });

        // The minimap starts in state 0 and moves to state 1 once its sprite has loaded.
        stageTrackMiniMapDisplay.anims[0].CurrentStateIndex = 0;

        string trackId = (string)((Dictionary<string, object>)stagesData[stageListScroller.CurrentFocusRealButtonIndex])["TRACK_ID"];

        Dictionary<string, object> track = GameDataManager.StageDataManager.GetTrack(trackId);
        TwitchyDynamicLocalizer.AutoLocalize(stageTrackInfoInterface.Txts[0], (string)track["name"]);

        ResourcesManager.GetTrackMiniMapSprite(trackId,
            delegate (Sprite _stageTrackMiniMapSpr)
            {
                stageTrackMiniMapDisplay.imgs[0].sprite = _stageTrackMiniMapSpr;
                stageTrackMiniMapDisplay.anims[0].RequestedStateIndex = 1;
            });

        // The base setup runs after the track name and minimap have been prepared.
        base.Set();
    }

    /// <summary>
    /// Sets event mode before the list is built, because the button setter and focus handler read
    /// it; an empty _raceGroupData skips the build and leaves stagesData unset.
    /// </summary>
    public void SetPartsData(Dictionary<string, object> _raceGroupData, bool _eventMode, string _actID, string _stageID)
    {
        eventMode = _eventMode;

        raceGroupData = _raceGroupData;

        if (eventMode)
        {
            FlurryTopManager.LogEnterPage("Race Select", "Activity Stage");
        }
        else
        {
            FlurryTopManager.LogEnterPage("Race Select", "Story Stage");
        }
        if (_raceGroupData.Count > 0)
        {
            setStageListScroller(_raceGroupData, _actID, _stageID);
        }
    }

    public override void PlayViewEnterAnimation(Action _callback)
    {
        // Swap animations
        if (trackContainerAnim == null && stageListScrollerAnim == null && focusArrowGroupAnim == null)
        {
            // On entry the track container sits in layer 0 and the list with its focus arrows in
            // layer 1; PlayViewLeaveAnimation swaps these two layers.
            trackContainerAnim = panelChangeAnimationController.LayeredAnimations[0, 0];
            stageListScrollerAnim = panelChangeAnimationController.LayeredAnimations[1, 0];
            focusArrowGroupAnim = panelChangeAnimationController.LayeredAnimations[1, 1];
        }

        panelChangeAnimationController.LayeredAnimations[0, 0] = trackContainerAnim;
        panelChangeAnimationController.LayeredAnimations[0, 1] = null;
        panelChangeAnimationController.LayeredAnimations[1, 0] = stageListScrollerAnim;
        panelChangeAnimationController.LayeredAnimations[1, 1] = focusArrowGroupAnim;

        // Buttons
        List<ListScroller_Button> buttons = stageListScroller.GetButtonsAndClones();
        // Rebuilt on every entry from the buttons and clones that exist at that moment.
        buttonAnims = new List<TwitchyCustomLinearAnimation>();
        for (int i = 0; i < buttons.Count; ++i)
        {
            buttonAnims.Add(buttons[i].gameObject.GetComponent<TwitchyCustomLinearAnimation>());
        }

        // Layer 0 gets the button closest to focus; each later layer pairs the buttons layerIdx
        // steps on either side of it, found through MathGeneral.IndexLoop.
        buttonsAnimController.LayeredAnimations[0, 0] = buttonAnims[stageListScroller.ButtonContainer.CurrentClosestButtonIndex];

        // buttonAnims.Count / 2 is integer division done before CeilToInt, so 7 buttons give
        // layers 1 to 3, and 6 buttons also give layers 1 to 3.
        for (int layerIdx = 1; layerIdx <= Mathf.CeilToInt(buttonAnims.Count / 2); layerIdx++)
        {
            buttonsAnimController.LayeredAnimations[
                layerIdx, 0] = buttonAnims[
                MathGeneral.IndexLoop(buttonAnims.Count, stageListScroller.ButtonContainer.CurrentClosestButtonIndex, layerIdx)];
            buttonsAnimController.LayeredAnimations[
                layerIdx, 1] = buttonAnims[
                MathGeneral.IndexLoop(buttonAnims.Count, stageListScroller.ButtonContainer.CurrentClosestButtonIndex, -layerIdx)];
        }

        // Setting every button to state 1 and restarting optimisation happen in this callback. The
        // incoming _callback runs after these steps.
        Action __callback = () =>
        {
            for (int i = 0; i < buttons.Count; ++i)
            {
                buttonAnims[i].CurrentStateIndex = 1;
            }

            stageListScroller.StartAllOptimizations();

            if (_callback != null)
                _callback();
        };

        base.PlayViewEnterAnimation(__callback);
    }

    /// <summary>
    /// Interaction is disabled and optimisations are stopped before animating out;
    /// StartAllOptimizations runs again only in the enter callback.
    /// </summary>
    public override void PlayViewLeaveAnimation(Action _callback)
    {
        stageListScroller.IsInteractable = false;
        stageListScroller.StopAllOptimizations();

        // Reverses the entry layering: the list and focus arrows go to layer 0 and the track
        // container to layer 1.
        panelChangeAnimationController.LayeredAnimations[0, 0] = stageListScrollerAnim;
        panelChangeAnimationController.LayeredAnimations[0, 1] = focusArrowGroupAnim;
        panelChangeAnimationController.LayeredAnimations[1, 0] = trackContainerAnim;
        panelChangeAnimationController.LayeredAnimations[1, 1] = null;

        // Uses buttonAnims from the last entry, so PlayViewEnterAnimation must have run first.
        buttonsAnimController.LayeredAnimations[0, 0] = buttonAnims[stageListScroller.ButtonContainer.CurrentClosestButtonIndex];

        for (int layerIdx = 1; layerIdx <= Mathf.CeilToInt(buttonAnims.Count / 2); layerIdx++)
        {
            buttonsAnimController.LayeredAnimations[
                layerIdx, 0] = buttonAnims[
                MathGeneral.IndexLoop(buttonAnims.Count, stageListScroller.ButtonContainer.CurrentClosestButtonIndex, layerIdx)];
            buttonsAnimController.LayeredAnimations[
                layerIdx, 1] = buttonAnims[
                MathGeneral.IndexLoop(buttonAnims.Count, stageListScroller.ButtonContainer.CurrentClosestButtonIndex, -layerIdx)];
        }

        // When the leave animation is played, it is set to state 1, state 0 is requested, and
        // _callback runs on arrival; otherwise _callback runs at once.
        if (panelChangeAnimationController != null && isWillPlayLeavePanelAnimation)
        {
            panelChangeAnimationController.AcceptStopAllAnimation();
            panelChangeAnimationController.CurrentStateIndex = 1;
            panelChangeAnimationController.AcceptSetRequestedStateIndex(0, delegate ()
            {
                if (_callback != null)
                    _callback();
            });
        }
        else if (_callback != null)
        {
            _callback();
        }
    }
}
