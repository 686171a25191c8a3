using System;
using System.Collections.Generic;
using ListScrollerCollections;
using Twitchy.Localization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Part type picker: a scrolling list with one button per editable part type, in
/// EditablePartTypeEnum order. Focusing a button reports its index through onTypeFocused; a type
/// that cannot be edited on this car shows its hint (interfaces[0]: anims[0] shows it, txts[0]
/// holds it) and is not selectable.
/// </summary>
public class TypeSelectPanel : UIPanelView
{
    public Action<int> onTypeSelect;
    public Action<int> onTypeFocused;

    [SerializeField]
    private WDListScroller typeListScroller;

    /// <summary>
    /// The screen area the focused part is framed in.
    /// </summary>
    [SerializeField]
    private RectTransform typeDisplayArea;

    protected int typeNum;
    protected Dictionary<int, string> unEditableHints = new Dictionary<int, string>();

    public RectTransform TypeDisplayArea
    {
        get { return typeDisplayArea; }
    }

    public Button GetTypeButton(int _idx)
    {
        return typeListScroller.GetButtons()[_idx].Btn;
    }

    /// <summary>
    /// Key: the type index; value: the hint shown while that type is focused.
    /// </summary>
    public void SetPartsData(string[] _typeNames, Sprite[] _typeSprites, Dictionary<int, string> _unEditableHints)
    {
        typeNum = _typeNames.Length;
        unEditableHints = _unEditableHints ?? new Dictionary<int, string>();

        List<ListScroller_ButtonData> buttonDatasList = new List<ListScroller_ButtonData>();
        for (int i = 0; i < _typeNames.Length; ++i)
        {
            buttonDatasList.Add(new ListScroller_ButtonData(TwitchyDynamicLocalizer.Get(_typeNames[i]), _typeSprites[i]));
        }

        typeListScroller.Can = MainUIController.Instance.FrontUICanvas;
        typeListScroller.onButtonFocused = HandleOnTypeFocused;
        typeListScroller.onButtonSelected = HandleOnTypeSelected;
        typeListScroller.AcceptCreateButtons(buttonDatasList, true);
    }

    /// <summary>
    /// Jumps to the type without the scrolling; the change sound plays only with _isPlaySFX.
    /// </summary>
    public void SetTypeImmediateFocused(int _idx, bool _isPlaySFX)
    {
        var isPlayBtnChangeSFX = typeListScroller.IsPlayBtnChangeSFX;
        typeListScroller.IsPlayBtnChangeSFX = _isPlaySFX;
        typeListScroller.AcceptFocusButtonImmediately(_idx);
        typeListScroller.IsPlayBtnChangeSFX = isPlayBtnChangeSFX;
    }

    /// <summary>
    /// Scrolls to the type; onTypeFocused reports it once the list settles.
    /// </summary>
    public void SetTypeFocused(int _idx)
    {
        typeListScroller.ButtonContainer.AcceptFocusButton(_idx);
    }

    public void ForceTypeSelect(int _idx)
    {
        HandleOnTypeSelected(_idx);
    }

    /// <summary>
    /// Clone buttons of the looping list map back onto the types by modulo.
    /// </summary>
    private void HandleOnTypeFocused(int _idx)
    {
        int typeIdx = _idx % typeNum;

        if (unEditableHints.ContainsKey(typeIdx))
        {
            interfaces[0].Txts[0].text = unEditableHints[typeIdx];
            interfaces[0].Anims[0].RequestedStateIndex = 1;
        }
        else
        {
            interfaces[0].Anims[0].RequestedStateIndex = 0;
        }

        if (onTypeFocused != null)
            onTypeFocused(typeIdx);
    }

    private void HandleOnTypeSelected(int _idx)
    {
        int typeIdx = _idx % typeNum;

        if (unEditableHints.ContainsKey(typeIdx))
            return;

        AudioManager.PlaySFX(AudioManager.SFXEnum.GeneralBtnClick);

        if (onTypeSelect != null)
            onTypeSelect(typeIdx);
    }
}
