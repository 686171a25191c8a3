using System;
using System.Collections.Generic;
using ListScrollerCollections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Act (or event) picker: a scrolling list with one button per act, in the acts' ORDER. Choosing a
/// button reports the act id through OnActChoose. With no act the list hides and the empty notice
/// (interfaces[0]) shows instead.
/// </summary>
public class ActMenuView : UIPanelView
{
    public Action<string> OnActChoose;

    [SerializeField]
    private WDListScroller actListScroller;

    /// <summary>
    /// Act ids in button order.
    /// </summary>
    protected List<string> actIDs = new List<string>();

    public Button GetFocusActButton()
    {
        var button = actListScroller.ButtonContainer.CurrentFocusButton;
        if (button != null)
        {
            return button.gameObject.GetComponent<Button>();
        }
        return null;
    }

    public void ForceActSelect(int idx)
    {
        HandleOnActSelect(idx);
    }

    /// <summary>
    /// Clone buttons of a looping list map back onto the acts by modulo.
    /// </summary>
    private void HandleOnActSelect(int idx)
    {
        AudioManager.PlaySFX(AudioManager.SFXEnum.GeneralBtnClick);

        if (OnActChoose != null)
            OnActChoose(actIDs[idx % actIDs.Count]);
    }

    /// <summary>
    /// _actsOrder holds the act ids by ORDER; empty slots are skipped. The focus goes to
    /// _actIDSelected, or to the last act when it is not in the list.
    /// </summary>
    public void SetStartingState(Dictionary<string, object> _raceGroupData, string[] _actsOrder, string _actIDSelected)
    {
        actIDs.Clear();
        List<ListScroller_ButtonData> buttonDatasList = new List<ListScroller_ButtonData>();
        int selectedIdx = -1;
        for (int i = 0; i < _actsOrder.Length; ++i)
        {
            if (string.IsNullOrEmpty(_actsOrder[i]) || !_raceGroupData.ContainsKey(_actsOrder[i]))
                continue;

            Dictionary<string, object> actData = (Dictionary<string, object>)_raceGroupData[_actsOrder[i]];
            if (_actsOrder[i] == _actIDSelected)
                selectedIdx = actIDs.Count;

            actIDs.Add(_actsOrder[i]);
            buttonDatasList.Add(new ListScroller_ButtonData((string)actData["NAME"]));
        }

        interfaces[0].gameObject.SetActive(false);
        actListScroller.gameObject.SetActive(true);
        actListScroller.Can = MainUIController.Instance.FrontUICanvas;
        actListScroller.onButtonSelected = HandleOnActSelect;

        // Looping only with more than two acts, as the stage list does.
        actListScroller.AcceptCreateButtons(buttonDatasList, buttonDatasList.Count > 2);

        var isPlayBtnChangeSFX = actListScroller.IsPlayBtnChangeSFX;
        actListScroller.IsPlayBtnChangeSFX = false;
        actListScroller.AcceptFocusButtonImmediately(selectedIdx < 0 ? actIDs.Count - 1 : selectedIdx);
        actListScroller.IsPlayBtnChangeSFX = isPlayBtnChangeSFX;
    }

    public void SetEmpty()
    {
        actIDs.Clear();
        actListScroller.gameObject.SetActive(false);
        interfaces[0].gameObject.SetActive(true);
    }
}
