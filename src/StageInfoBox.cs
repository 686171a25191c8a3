using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Box about the stage picked on the ranks screen. Its race button confirms with false; its auto
/// race button, when there is one, confirms with true (the race to run by itself).
/// </summary>
public class StageInfoBox : MonoBehaviour
{
    [SerializeField]
    protected Button btn_confirm;
    [SerializeField]
    protected Button btn_autoConfirm;

    public Action<bool> onConfirm;

    void Awake()
    {
        btn_confirm.onClick.AddListener(() => confirm(false));
        if (btn_autoConfirm != null)
            btn_autoConfirm.onClick.AddListener(() => confirm(true));
    }

    protected void confirm(bool _isAuto)
    {
        if (onConfirm != null)
            onConfirm(_isAuto);
    }
}
