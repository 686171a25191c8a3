using System;
using UnityEngine;

/// <summary>
/// Last sign-up screen: shows the chosen name and the starting car, and signs up normally
/// (internal button 0) or through Facebook (internal button 1).
/// </summary>
public class PlayerConfirmationPanel : NewPlayerPanel
{
    [SerializeField]
    protected Transform carPoint;
    [SerializeField]
    protected Transform camPoint;

    public Action onConfirm;
    public Action onConfirmByFacebook;

    /// <summary>
    /// valueAry[0] shows the player's name and valueAry[1] the car's; the car is placed at carPoint
    /// and the 3D camera at camPoint.
    /// </summary>
    public void SetStartingState(string _playerName, string _carName, ModelCarUIInterface _car, Camera _camera3D)
    {
        valueAry[0].text = _playerName;
        valueAry[1].text = _carName;

        _car.transform.position = carPoint.position;
        _car.transform.eulerAngles = carPoint.eulerAngles;

        _camera3D.transform.position = camPoint.position;
        _camera3D.transform.eulerAngles = camPoint.eulerAngles;
    }

    protected override void SetInternalBtns()
    {
        internalButtonAry[0].onClick += (_go) =>
        {
            if (onConfirm != null)
                onConfirm();
        };
        internalButtonAry[1].onClick += (_go) =>
        {
            if (onConfirmByFacebook != null)
                onConfirmByFacebook();
        };

        base.SetInternalBtns();
    }
}
