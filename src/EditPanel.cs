/*
 * Panel that exposes a shadow prefab reference and shows inventory usage as count over capacity,
 * such as 3/20, in its first value text.
 */
using UnityEngine;
using UnityEngine.UI;
using Twitchy;

public class EditPanel : UIPanelView
{
    [SerializeField]
    protected TwitchyGeneralInterface pfb_shadowForCustomCar;
    public TwitchyGeneralInterface Pfb_shadowForCustomCar
    {
        get { return pfb_shadowForCustomCar; }
    }

    public void SetInventorySize(int _invNum, int _maxSize)
    {
        valueAry[0].text = "" + _invNum + "/" + _maxSize;
    }
}
