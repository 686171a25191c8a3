/*
 * Plays a race's opening or closing story dialog as a PlayMaker state action, or moves the group
 * on without one. firstPageEntering uses storyTiming to pick the dialog id key from raceData. It
 * skips through changeGroupAction(0) when that key is missing or empty, when the timing is
 * Default, or when an after-race story has winRace false. RunStory passes the id through
 * RetrieveValidDialogs and opens the dialog page: the first valid dialog is loaded before the
 * enter animation and played after it. When playback ends it changes to groupInternalEvents[0]; if
 * the stage data has no such dialog it sends "DONE" instead.
 */
using System.Collections.Generic;
using UnityEngine;
using HutongGames.PlayMaker;

[ActionCategory("GameUI")]
public class StoryAction : RaceGroupAction
{
    /// <summary>
    /// Before_Race reads "dial_start_id" and After_Race reads "dial_end_id"; with Default,
    /// firstPageEntering never calls RunStory.
    /// </summary>
    public StoryTiming storyTiming;

    [UIHint(UIHint.Variable)]
    public FsmBool winRace;

    public enum StoryTiming
    {
        Default,
        Before_Race,
        After_Race
    }

    public class RaceResult
    {
        bool isWon;
    }

    /// <summary>
    /// Keeps the input order and drops ids that are null, empty or unknown to the stage data. For
    /// example, ids ["a", "", "b"] where only "b" has a dialog give a single act list, and an empty
    /// input gives an empty result.
    /// </summary>
    protected List<List<object>> RetrieveValidDialogs(List<string> _raceDialogsIDs)
    {
        List<List<object>> validDialogs = new List<List<object>>();

        for (int i = 0; i < _raceDialogsIDs.Count; i++)
        {
            if(string.IsNullOrEmpty(_raceDialogsIDs[i]))
            {
                continue;
            }

            if (GameDataManager.StageDataManager.HasDialog(_raceDialogsIDs[i]))
            {
                List<object> dialog = GameDataManager.StageDataManager.GetDialogActList(_raceDialogsIDs[i]);

                validDialogs.Add(dialog);

            }

        }

        return validDialogs;
    }

    protected void RunStory()
    {
        List<string> raceDialogsIDs = new List<string>();

        if (storyTiming == StoryTiming.Before_Race)
        {
            // firstPageEntering has already checked that this key exists and is non-empty before
            // RunStory runs.
            raceDialogsIDs.Add((string)(raceData["dial_start_id"]));
        }
        else
        {
            raceDialogsIDs.Add((string)(raceData["dial_end_id"]));
        }
        
        if (raceDialogsIDs == null)
        {
            Fsm.Event("DONE");
            return;
        }

        List<List<object>> validDialogs = RetrieveValidDialogs(raceDialogsIDs);

        // Without matching dialog data the dialog page is never opened, and "DONE" ends the state
        // instead.
        if (validDialogs.Count == 0)
        {
            Fsm.Event("DONE");
            return;
        }

        addPage(MainUIController.PageEnum.Dialog,
            () =>
            {
                DialogPanel dialogPanel = (DialogPanel)(MainUIController.Instance.GetPanelView(
                    MainUIController.PanelViewID.Dialog));
                // Only the first valid dialog is shown, so with the single id built above this is
                // that id's dialog.
                dialogPanel.SetDialog(validDialogs[0]);

            },
            () =>
            {
                DialogPanel dialogPanel = (DialogPanel)(MainUIController.Instance.GetPanelView(
                    MainUIController.PanelViewID.Dialog));
                // The state waits on the dialog's completion callback, so it stays on the dialog
                // page until playback finishes.
                dialogPanel.PlayDialog(()=> {
                    changeAction(groupInternalEvents[0]);
                });
            });
    }
    
    protected override void firstPageEntering()
    {
        base.firstPageEntering();

        MainUIController.Instance.SetMenuTitle(string.Empty, false, true);

        if (storyTiming == StoryTiming.Before_Race)
        {
            // A missing or empty start id means there is no opening story, and the group moves on
            // at once.
            if (!raceData.ContainsKey("dial_start_id") || string.IsNullOrEmpty((string)(raceData["dial_start_id"])))
            {
                changeGroupAction(0);
                return;
            }
            RunStory();
        }
        else if (storyTiming == StoryTiming.After_Race)
        {
            if (!raceData.ContainsKey("dial_end_id") || string.IsNullOrEmpty((string)(raceData["dial_end_id"])))
            {
                changeGroupAction(0);
                return;
            }
            // The ending story plays only after a win; a loss skips it even when an end id exists.
            if (!winRace.Value)
            {
                changeGroupAction(0);
                return;
            }

            RunStory();
        }
        else
        {
            changeGroupAction(0);
        }
        
    }
}
