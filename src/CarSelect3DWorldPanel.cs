using System;
using Twitchy;
using Twitchy.UI;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The garage screen over the 3D car world. It forwards the player's input on the world (drag,
/// pinch, rotate, tap) to the world through onDrag...onTapped while the world is touchable, shows
/// the focused car's figures and name (carDataDisplay, interfaces[0] with its show animation), and
/// covers the world with a curtain while the world is rebuilt. Edit mode (the garage) and select
/// mode (the race's car choice) show different buttons.
/// </summary>
public class CarSelect3DWorldPanel : UIPanelView
{
    public Action<Vector2> onDrag;
    public Action<Vector2> onEndDrag;
    public Action<object, EventArgs, ScaleGesture> onScaled;
    public Action<object, EventArgs, ScaleGesture> onScaleEnd;
    public Action<object, EventArgs, RotateGesture> onRotated;
    public Action<object, EventArgs, RotateGesture> onRotateEnd;
    public Action<object, EventArgs, TapGesture> onTapped;

    public Action<string> OnCarNameEdited;
    /// <summary>
    /// Called when the car detail has finished showing (true) or hiding (false).
    /// </summary>
    public Action<bool> carDetailAnimationEnd;

    [SerializeField]
    protected TwitchyTouchPlane touchPlane;
    [SerializeField]
    protected TapGesture tapGest;
    [SerializeField]
    protected ScaleGesture scaleGest;
    [SerializeField]
    protected RotateGesture rotateGest;

    [SerializeField]
    protected SelectCarPanel_CarDataDisplay carDataDisplay;

    [SerializeField]
    protected Image curtain;
    [SerializeField]
    protected TwitchyAnimation curtainAnim;
    [SerializeField]
    protected Sprite curtainOriginalSprite;

    [SerializeField]
    protected GameObject[] editModeObjs;
    [SerializeField]
    protected GameObject[] selectModeObjs;

    protected bool isWorldTouchable = true;
    protected bool isCarDetailShown;
    protected bool isDataDisplayVisible = true;

    public Sprite CurtainOriginalSprite
    {
        get { return curtainOriginalSprite; }
    }

    protected TwitchyGeneralInterface carDetailBox
    {
        get { return interfaces[0]; }
    }

    protected override void Set()
    {
        touchPlane.onDrag += (PointerEventData _eventData, Vector2 _drag) =>
        {
            if (isWorldTouchable && onDrag != null)
                onDrag(_drag);
        };
        touchPlane.onEndDrag += (PointerEventData _eventData, Vector2 _drag) =>
        {
            if (isWorldTouchable && onEndDrag != null)
                onEndDrag(_drag);
        };

        tapGest.Tapped += (sender, e) =>
        {
            if (isWorldTouchable && onTapped != null)
                onTapped(sender, e, tapGest);
        };
        scaleGest.Scaled += (sender, e) =>
        {
            if (isWorldTouchable && onScaled != null)
                onScaled(sender, e, scaleGest);
        };
        scaleGest.ScaleCompleted += (sender, e) =>
        {
            if (isWorldTouchable && onScaleEnd != null)
                onScaleEnd(sender, e, scaleGest);
        };
        rotateGest.Rotated += (sender, e) =>
        {
            if (isWorldTouchable && onRotated != null)
                onRotated(sender, e, rotateGest);
        };
        rotateGest.RotateCompleted += (sender, e) =>
        {
            if (isWorldTouchable && onRotateEnd != null)
                onRotateEnd(sender, e, rotateGest);
        };

        carDataDisplay.OnCarNameEdited = (string _newName) =>
        {
            if (OnCarNameEdited != null)
                OnCarNameEdited(_newName);
        };

        base.Set();
    }

    #region Modes
    public void SetEditMode()
    {
        setMode(true);
    }

    public void SetSelectMode()
    {
        setMode(false);
    }

    protected void setMode(bool _isEditMode)
    {
        for (int i = 0; i < editModeObjs.Length; i++)
            editModeObjs[i].SetActive(_isEditMode);
        for (int i = 0; i < selectModeObjs.Length; i++)
            selectModeObjs[i].SetActive(!_isEditMode);
    }
    #endregion

    public void SetWorldTouchable(bool _isTouchable)
    {
        isWorldTouchable = _isTouchable;
    }

    /// <summary>
    /// Runs a button's click as if the player had pressed it.
    /// </summary>
    public void ForceClickButtonEvent(int _idx)
    {
        OnClickButton(_idx);
    }

    #region Car detail
    public void DisableCarNameEdit()
    {
        carDataDisplay.SetCarNameEditActive(false);
    }

    public void SetCarName(string _name)
    {
        carDataDisplay.SetCarName(_name);
    }

    /// <summary>
    /// Shows the car's figures. _isRefresh only updates a detail already shown; otherwise the
    /// detail plays its show animation.
    /// </summary>
    public void AcceptShowCarDetail(RaceCarData _carData, bool _isRefresh)
    {
        carDataDisplay.Set(_carData);

        if (_isRefresh && isCarDetailShown)
            return;

        showCarDetail(true);
    }

    /// <summary>
    /// The add-car slot has no figures to show.
    /// </summary>
    public void AcceptWorldAddCarSlotFocused()
    {
        showCarDetail(false);
    }

    public void HandleOnWorldMoving()
    {
        showCarDetail(false);
    }

    public void HandleOnWorldScalingStarted()
    {
        showCarDetail(false);
    }

    /// <summary>
    /// The world focuses the nearest car after a pinch, which shows the detail again.
    /// </summary>
    public void HandleOnWorldScalingCompleted(int _scalingPointIdx)
    {
    }

    /// <summary>
    /// Hides or shows the figures inside the detail, for a clearer look at the car.
    /// </summary>
    public void ShowOrHideDataDisplay()
    {
        isDataDisplayVisible = !isDataDisplayVisible;
        carDataDisplay.gameObject.SetActive(isDataDisplayVisible);
    }

    protected void showCarDetail(bool _isShow)
    {
        if (isCarDetailShown == _isShow)
            return;

        isCarDetailShown = _isShow;
        carDetailBox.Anims[0].AcceptSetRequestedStateIndex(_isShow ? 1 : 0, () =>
        {
            if (carDetailAnimationEnd != null)
                carDetailAnimationEnd(_isShow);
        });
    }
    #endregion

    #region Curtain
    public void SetCurtainSprite(Sprite _sprite)
    {
        curtain.sprite = _sprite;
    }

    /// <summary>
    /// The curtain covers the world (state 1) or uncovers it (state 0); _callback runs when it has
    /// finished moving.
    /// </summary>
    public void ShowOrHideCurtain(bool _isShow, Action _callback)
    {
        curtainAnim.AcceptSetRequestedStateIndex(_isShow ? 1 : 0, () =>
        {
            if (_callback != null)
                _callback();
        });
    }

    /// <summary>
    /// After a car was added or deleted the world is rebuilt under the curtain; this uncovers it.
    /// </summary>
    public void AtWorldAddCar()
    {
        ShowOrHideCurtain(false, null);
    }
    #endregion
}
