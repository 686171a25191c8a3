using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Box for choosing the car on the ranks screen; its confirm button reports through onConfirm.
/// </summary>
public class CarSelectBox : MonoBehaviour
{
    [SerializeField]
    protected Button btn_confirm;

    public Action onConfirm;

    void Awake()
    {
        btn_confirm.onClick.AddListener(() =>
        {
            if (onConfirm != null)
                onConfirm();
        });
    }
}
