using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Twitchy;
#if !PLAYMAKER
using FsmState = HutongGames.PlayMaker.FsmState;
#endif
using HutongGames.PlayMaker;

[ActionCategory("GameUI")]
public class TwitchyGroupedAction : TwitchyAction
{
    public string stateGroupName;

    public string[] groupStatesNames;

    [UIHint(UIHint.Variable)]
    public FsmEvent[] groupInternalEvents;



    protected static bool isGroupSet = false;
    protected Action onGroupSetComplete;
    protected static bool isGroupSetComplete = false;

    protected static HashSet<MainUIController.PageEnum> groupPages = new HashSet<MainUIController.PageEnum>();

    protected static Dictionary<string, FsmState> groupEntryDict = new Dictionary<string, FsmState>();



    public string[] getGroupInternalEventsNames()
    {

        string[] groupInternalEventsStr = new string[groupInternalEvents.Length];

        for (int i = 0; i < groupInternalEvents.Length; i++)
        {
            groupInternalEventsStr[i] = groupInternalEvents[i].Name;
        }

        return groupInternalEventsStr;
    }


    public bool checkExecutedEventIsGroupInternal()
    {
        return StringCollection.IsStringElement(getGroupInternalEventsNames(), getExecutedEventName());
    }

    public bool checkExecutedEventIsGroupInternal(string _toBeExecuteEventName)
    {
        return StringCollection.IsStringElement(getGroupInternalEventsNames(), _toBeExecuteEventName);
    }

    public bool checkLastStateActionIsGroup()
    {
        return StringCollection.IsStringElement(groupStatesNames, Fsm.PreviousActiveState.Name);
    }

    protected virtual void changeGroupAction(int _groupEventIdx,
        MainUIController.ChangePanelSubmission.ChangeActionFlag _changeActionFlag = MainUIController.ChangePanelSubmission.ChangeActionFlag.Default)
    {
        changeGroupAction(groupInternalEvents[_groupEventIdx],
            _changeActionFlag);
    }

    protected virtual void changeGroupAction(FsmEvent _groupEvent,
        MainUIController.ChangePanelSubmission.ChangeActionFlag _changeActionFlag = MainUIController.ChangePanelSubmission.ChangeActionFlag.Default)
    {
        changeGroupAction(_groupEvent.Name,
            _changeActionFlag);
    }

    protected virtual void changeGroupAction(string _groupEvent,
        MainUIController.ChangePanelSubmission.ChangeActionFlag _changeActionFlag = MainUIController.ChangePanelSubmission.ChangeActionFlag.Default)
    {
        List<MainUIController.PanelViewID> leavePanelIDs = new List<MainUIController.PanelViewID>();

        foreach (MainUIController.PageEnum page in actionPages)
        {
            leavePanelIDs.AddRange(MainUIController.Instance.PageDetails[page]);
        }

        new MainUIController.ChangePanelSubmission(_groupEvent, leavePanelIDs, _changeActionFlag);
    }

    protected void checkgateIsGroupSet(Action _callback)
    {
        bool isCallbackCalled = false;

        Action tempCallback = () =>
        {
            if (isCallbackCalled)
            {
                return;
            }

            isCallbackCalled = true;

            if(_callback != null)
                _callback();
        };

        onGroupSetComplete += tempCallback;

        if (isGroupSetComplete)
            tempCallback();


    }

    protected void addGroupPage(
           MainUIController.PageEnum _enterPage,
           Action _beforeEnterAnimCallback = null,
           Action _afterEnterAnimCallback = null,
           MainUIController.ChangePanelSubmission.ChangeActionFlag _changeActionFlag = MainUIController.ChangePanelSubmission.ChangeActionFlag.Default)
    {

        Action tempBeforeEnterAnimCallback = () =>
        {

            groupPages.Add(_enterPage);

            if (_beforeEnterAnimCallback != null)
                _beforeEnterAnimCallback();
        };


        MainUIController.ChangePanelSubmission.NewEnterPanelSubmission(_enterPage, _changeActionFlag,
            tempBeforeEnterAnimCallback,
            _afterEnterAnimCallback);
    }


    protected void removeGroupPage(
           MainUIController.PageEnum _leavePage,
           Action _afterEnterAnimCallback = null,
           MainUIController.ChangePanelSubmission.ChangeActionFlag _changeActionFlag = MainUIController.ChangePanelSubmission.ChangeActionFlag.Default)
    {

        Action tempAfterLeaveAnimCallback = () =>
        {

            if (groupPages.Contains(_leavePage))
            {
                groupPages.Remove(_leavePage);
            }


            if (_afterEnterAnimCallback != null)
                _afterEnterAnimCallback();
        };

        MainUIController.ChangePanelSubmission.NewLeavePanelSubmission(_leavePage, _changeActionFlag,
            tempAfterLeaveAnimCallback);
    }

    protected void swapGroupPage(
            MainUIController.PageEnum _enterPage,
            MainUIController.PageEnum _leavePage,
            Action _beforeEnterAnimCallback = null,
            Action _afterEnterAnimCallback = null,
            MainUIController.ChangePanelSubmission.ChangeActionFlag _changeActionFlag = MainUIController.ChangePanelSubmission.ChangeActionFlag.Default)
    {
        Action tempBeforeEnterAnimCallback = () =>
        {

            if (groupPages.Contains(_leavePage))
            {
                groupPages.Remove(_leavePage);
            }

            groupPages.Add(_enterPage);

            if (_beforeEnterAnimCallback != null)
                _beforeEnterAnimCallback();
        };

        new MainUIController.ChangePanelSubmission(_enterPage, _leavePage, _changeActionFlag,
            tempBeforeEnterAnimCallback,
            _afterEnterAnimCallback);
    }

    protected override void changeAction(string _eventName,
        Action _leaveCompleteCallback = null,
        MainUIController.ChangePanelSubmission.ChangeActionFlag _changeActionFlag = MainUIController.ChangePanelSubmission.ChangeActionFlag.Default)
    {
        List<MainUIController.PanelViewID> leavePanelIDs = new List<MainUIController.PanelViewID>();

        foreach (MainUIController.PageEnum page in actionPages)
        {
            leavePanelIDs.AddRange(MainUIController.Instance.PageDetails[page]);
        }

        foreach (MainUIController.PageEnum page in groupPages)
        {
            leavePanelIDs.AddRange(MainUIController.Instance.PageDetails[page]);
        }

        groupPages.Clear();

        new MainUIController.ChangePanelSubmission(_eventName, leavePanelIDs, _changeActionFlag,
            _leaveCompleteCallback);
    }

    protected virtual void groupFirstPageEntering()
    {

        if (!isGroupSet)
        {
            isGroupSet = true;
            groupSet();
        }
    }

    protected override void firstPageEntering()
    {
        if (!checkLastStateActionIsGroup())
        {
            groupPages.Clear();

            groupFirstPageEntering();
        }

        base.firstPageEntering();
    }

    protected virtual void groupLeaving()
    {

    }

    protected override void pageBacked()
    {
        if (checkExecutedEventIsGroupInternal(back.Name))
        {
            changeGroupAction(
                Array.IndexOf(getGroupInternalEventsNames(), back.Name));
        }
        else
        {

            base.pageBacked();
        }
    }

    protected override void atBeginLeave(string _executingEvent)
    {
        base.atBeginLeave(_executingEvent);


        if (!checkExecutedEventIsGroupInternal(_executingEvent))
        {
            groupLeaving();
        }


    }




    protected virtual void SetGroupStatesNames()
    {

    }

    protected virtual void groupSet()
    {
        isGroupSetComplete = true;
        if (onGroupSetComplete != null)
            onGroupSetComplete();
    }

    public override void OnEnter()
    {

        SetGroupStatesNames();

        if (!checkLastStateActionIsGroup())
        {


            isGroupSet = false;
            isGroupSetComplete = false;


            if (groupEntryDict.ContainsKey(Fsm.ActiveState.Name) )
            {
                groupEntryDict[Fsm.ActiveState.Name] = Fsm.PreviousActiveState;
            }
            else
            {
                groupEntryDict.Add(Fsm.ActiveState.Name, Fsm.PreviousActiveState);
            }

        }


        base.OnEnter();

    }

    public override void OnExit()
    {
        base.OnExit();
       
    }
}
