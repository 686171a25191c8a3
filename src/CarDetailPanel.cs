using System;
using Twitchy;
using Twitchy.UI;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Detail page of one car: its figures (carDataDisplay), a touch plane that turns drags and taps on
/// the car into onCarDrag/onCarEndDrag/onCarTapped, and the car buttons of buttonList: 0 back,
/// 1 inventory, 2 delete, 3 revert the changes, 4 set as main car. A button's look follows its
/// enabled state through the TwitchyImageColorDynamic on it (state 1 enabled, 0 disabled).
/// </summary>
public class CarDetailPanel : UIPanelView
{
    [SerializeField]
    protected int carAnimLayerLvl = 1;
    [SerializeField]
    protected TwitchyTouchPlane touchPlane;
    [SerializeField]
    protected SelectCarPanel_CarDataDisplay carDataDisplay;

    public Action<Vector2> onCarDrag;
    public Action<Vector2> onCarEndDrag;
    public Action onCarTapped;

    protected override void Set()
    {
        touchPlane.onDrag += handleOnDrag;
        touchPlane.onEndDrag += handleOnEndDrag;
        touchPlane.onTapped += handleTapped;
        base.Set();
    }

    /// <summary>
    /// valueAry[0] shows the car's number (its position in the car list, from 1).
    /// </summary>
    public virtual void SetPartsData(int _selectedCar, RaceCarData _carData)
    {
        valueAry[0].text = (_selectedCar + 1).ToString();
        carDataDisplay.Set(_carData);
    }

    /// <summary>
    /// The given animations, the car's own, fill the car layer so they play with the panel's; an
    /// empty array leaves the car out.
    /// </summary>
    public void SetAnimations(TwitchyAnimation[] _carAnims)
    {
        SetAnimsDefaultStates();

        panelChangeAnimationController.LayeredAnimations.AcceptSetCellNum(carAnimLayerLvl, _carAnims.Length);
        for (int i = 0; i < _carAnims.Length; i++)
        {
            panelChangeAnimationController.LayeredAnimations[carAnimLayerLvl, i] = _carAnims[i];
        }
    }

    public void SetEnableDeleteCarBtn(bool _isEnable, bool _isAnimImmediate = false)
    {
        setEnableBtn(2, _isEnable, _isAnimImmediate);
    }

    public void SetEnableRevertCarModificationBtn(bool _isEnable, bool _isAnimImmediate = false)
    {
        setEnableBtn(3, _isEnable, _isAnimImmediate);
    }

    public void SetEnableSetAsMainCarBtn(bool _isEnable, bool _isAnimImmediate = false)
    {
        setEnableBtn(4, _isEnable, _isAnimImmediate);
    }

    protected void setEnableBtn(int _btnIdx, bool _isEnable, bool _isAnimImmediate)
    {
        buttonList[_btnIdx].interactable = _isEnable;

        var look = buttonList[_btnIdx].GetComponent<TwitchyImageColorDynamic>();
        if (look == null)
            return;

        int newAnimStateIdx = _isEnable ? 1 : 0;
        if (_isAnimImmediate)
            look.CurrentStateIndex = newAnimStateIdx;
        else
            look.RequestedStateIndex = newAnimStateIdx;
    }

    #region Handling input
    protected void handleOnDrag(PointerEventData _eventData, Vector2 _drag)
    {
        if (onCarDrag != null)
            onCarDrag(_drag);
    }

    protected void handleOnEndDrag(PointerEventData _eventData, Vector2 _drag)
    {
        if (onCarEndDrag != null)
            onCarEndDrag(_drag);
    }

    protected void handleTapped(PointerEventData _eventData)
    {
        if (onCarTapped != null)
            onCarTapped();
    }
    #endregion
}
