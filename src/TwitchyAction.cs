/*
 * Base PlayMaker action for UI states that records the pages it opens so it can close them when it
 * leaves. OnEnter runs Set, subscribes atBeginLeave to the submission-leaving notice, sets the
 * back button and title, then starts the first page. addPage, removePage and swapPage wrap
 * MainUIController.ChangePanelSubmission requests and update actionPages inside the transition
 * callbacks, so the set changes only when a transition reaches that step. changeAction turns every
 * owned page into the panel IDs that must leave along with the FSM event. OnExit unsubscribes and
 * destroys the starting page.
 */
using System;
using UnityEngine;
using Twitchy;
using System.Collections.Generic;
using System.Linq;

using HutongGames.PlayMaker;

[ActionCategory("GameUI")]
public class TwitchyAction : FsmStateAction
{

    [UIHint(UIHint.Variable)]
    public string title;

    [UIHint(UIHint.Variable)]
    public bool isHasTitle = true;

    [UIHint(UIHint.Variable)]
    public bool isHasBackBtn = true;


    [UIHint(UIHint.FsmEvent)]
    public FsmEvent back;

    [UIHint(UIHint.Variable)]
    public MainUIController.PageEnum startingPage;

    protected bool isSet;
    /// <summary>
    /// Pages this action owns, which changeAction expands into panel IDs to close; being a HashSet,
    /// a page added twice is held once.
    /// </summary>
    protected HashSet<MainUIController.PageEnum> actionPages = new HashSet<MainUIController.PageEnum>();



    protected string getExecutedEventName()
    {
        string executedEventName = MainUIController.ChangePanelSubmission.ExecutedEventToStartName;
        return executedEventName;
    }

    protected string getEventName(FsmEvent _event)
    {
        return _event.Name;
    }

    protected void pageLoading(Action _callback, Action<float> _completionRatioCallback = null)
    {
        pageLoading(0, _callback, null);

    }

    /// <summary>
    /// The base version loads nothing and runs the callback immediately; overrides receive the item
    /// index to start from.
    /// </summary>
    protected virtual void pageLoading(int _loadItemIdx, Action _callback, Action<float> _completionRatioCallback = null)
    {
        int tempIdx = _loadItemIdx;
        if (_callback != null)
            _callback();

    }

    protected void addPage(
           MainUIController.PageEnum _enterPage,
           Action _beforeEnterAnimCallback = null,
           Action _afterEnterAnimCallback = null,
           MainUIController.ChangePanelSubmission.ChangeActionFlag _changeActionFlag = MainUIController.ChangePanelSubmission.ChangeActionFlag.Default)
    {

        // The page is recorded only when the enter transition reaches its before-animation step,
        // and then the caller's callback runs.
        Action tempBeforeEnterAnimCallback = () =>
        {

            actionPages.Add(_enterPage);

            if (_beforeEnterAnimCallback != null)
                _beforeEnterAnimCallback();
        };

        MainUIController.ChangePanelSubmission.NewEnterPanelSubmission(_enterPage, _changeActionFlag,
            tempBeforeEnterAnimCallback,
            _afterEnterAnimCallback);
    }


    protected void removePage(
           MainUIController.PageEnum _leavePage,
           Action _afterEnterAnimCallback = null,
           MainUIController.ChangePanelSubmission.ChangeActionFlag _changeActionFlag = MainUIController.ChangePanelSubmission.ChangeActionFlag.Default)
    {

        Action tempAfterLeaveAnimCallback = () =>
        {

            // Removal waits for the leave animation; a page that was never recorded just passes
            // through to the caller's callback.
            if(actionPages.Contains(_leavePage))
            {
                actionPages.Remove(_leavePage);
            }


            if (_afterEnterAnimCallback != null)
                _afterEnterAnimCallback();
        };

        MainUIController.ChangePanelSubmission.NewLeavePanelSubmission(_leavePage, _changeActionFlag,
            tempAfterLeaveAnimCallback);
    }



    protected void swapPage(
            MainUIController.PageEnum _enterPage,
            MainUIController.PageEnum _leavePage,
            Action _beforeEnterAnimCallback = null,
            Action _afterEnterAnimCallback = null,
            MainUIController.ChangePanelSubmission.ChangeActionFlag _changeActionFlag = MainUIController.ChangePanelSubmission.ChangeActionFlag.Default)
    {
        // In a swap, dropping the leaving page and adding the entering one happen together in the
        // before-enter step.
        Action tempBeforeEnterAnimCallback = () =>
        {

            if (actionPages.Contains(_leavePage))
            {
                actionPages.Remove(_leavePage);
            }

            actionPages.Add(_enterPage);

            if (_beforeEnterAnimCallback != null)
                _beforeEnterAnimCallback();
        };

        new MainUIController.ChangePanelSubmission(_enterPage, _leavePage, _changeActionFlag,
            tempBeforeEnterAnimCallback,
            _afterEnterAnimCallback);
    }



    protected virtual void startFirstPage()
    {

        // A startingPage of 0 means the action opens no page of its own, so firstPageEntering runs
        // at once; otherwise it runs as that page's before-enter callback.
        if (startingPage == 0)
        {
            firstPageEntering();
        }
        else
        {
            addPage(startingPage, firstPageEntering);
        }
    }

    protected virtual void firstPageEntering()
    {

    }

    protected virtual void pageBacked()
    {
        // Leaves through the configured back event; TwitchyGroupedAction overrides this to stay
        // inside its group when the back event is internal.
        changeAction(back);
    }

    protected void changeAction(FsmEvent _event,
        Action _leaveCompleteCallback = null,
        MainUIController.ChangePanelSubmission.ChangeActionFlag _changeActionFlag = MainUIController.ChangePanelSubmission.ChangeActionFlag.Default)
    {
        changeAction(_event.Name, _leaveCompleteCallback, _changeActionFlag);
    }

    protected virtual void changeAction(string _eventName,
        Action _leaveCompleteCallback = null,
        MainUIController.ChangePanelSubmission.ChangeActionFlag _changeActionFlag = MainUIController.ChangePanelSubmission.ChangeActionFlag.Default)
    {
        List<MainUIController.PanelViewID> leavePanelIDs = new List<MainUIController.PanelViewID>();


        // Each page expands to its panel IDs through PageDetails. For example, two owned pages
        // with 2 and 3 panels give a leave list of 5 IDs.
        foreach (MainUIController.PageEnum page in actionPages)
        {
            leavePanelIDs.AddRange(MainUIController.Instance.PageDetails[page]);
        }


        new MainUIController.ChangePanelSubmission(_eventName, leavePanelIDs, _changeActionFlag,
            _leaveCompleteCallback);
    }

    protected virtual void atBeginLeave(string _executingEvent)
    {

    }


    protected virtual void StartBackButton()
    {
        // The back button is explicitly shown or hidden on every entry, so a previous state's
        // visibility never carries over.
        if (isHasBackBtn)
        {
            MainUIController.Instance.SetBackButtonVisible(true);
        }
        else
        {
            MainUIController.Instance.SetBackButtonVisible(false);
        }

        if (isHasTitle)
        {
            // The title text is always passed; isHasTitle only sets the second argument.
            MainUIController.Instance.SetMenuTitle(title, true, true);
        }
        else
        {
            MainUIController.Instance.SetMenuTitle(title, false, true);
        }

    }

    protected virtual void Set()
    {

    }

    public override void OnEnter()
    {
        Set();
        // The subscription is removed in OnExit; without that, exited actions would keep receiving
        // leave notices.
        MainUIController.ChangePanelSubmission.OnEventSubmissionLeaving += atBeginLeave;
        StartBackButton();
        startFirstPage();

    }

    public override void OnExit()
    {
        ResourcesManager.RemoveMaterials();

        // The starting page is torn down on exit whether or not actionPages still lists it.
        MainUIController.Instance.DestoryPage(startingPage);
        MainUIController.ChangePanelSubmission.OnEventSubmissionLeaving -= atBeginLeave;

    }


}
