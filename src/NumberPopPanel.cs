using System;
using UnityEngine;

/// <summary>
/// Pop panel for picking a quantity from 0 to a maximum. Internal buttons: 0 cancels, 1 confirms,
/// 2 takes one off, 3 adds one. valueAry[0] shows the value and valueAry[1], when there is one, the
/// maximum.
/// </summary>
public class NumberPopPanel : PopPanel
{
    /// <summary>
    /// (confirmed, value); a cancel reports the value shown at that moment with false.
    /// </summary>
    public Action<bool, int> onSelected;

    protected int maxValue;
    protected int currentValue;

    public void SetPartsData(int _maxValue, int _startValue)
    {
        maxValue = Mathf.Max(0, _maxValue);

        setValue(_startValue);
    }

    /// <summary>
    /// Clamps to [0, max] and shows the result.
    /// </summary>
    protected void setValue(int _value)
    {
        currentValue = Mathf.Clamp(_value, 0, maxValue);

        valueAry[0].text = currentValue.ToString();
        if (valueAry.Length > 1)
            valueAry[1].text = maxValue.ToString();
    }

    protected override void SetInternalBtns()
    {
        internalButtonAry[0].onClick += (_go) => select(false);
        internalButtonAry[1].onClick += (_go) => select(true);
        internalButtonAry[2].onClick += (_go) => setValue(currentValue - 1);
        internalButtonAry[3].onClick += (_go) => setValue(currentValue + 1);

        base.SetInternalBtns();
    }

    protected void select(bool _isConfirmed)
    {
        if (isPlayingEnterPanelAnimation || isPlayingLeavePanelAnimation)
            return;

        if (onSelected != null)
            onSelected(_isConfirmed, currentValue);
    }
}
