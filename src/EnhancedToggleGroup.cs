/*
 * Wraps a fixed array of Unity toggles, optionally enforcing single selection and blocking
 * switch-off, and reports on and off changes by toggle index. Listeners are attached in OnEnable
 * and all removed in OnDisable, so the index callbacks fire only while the component is enabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EnhancedToggleGroup : MonoBehaviour
{
    #region DELEGATE

    public Action<int> onToggleOn;

    public Action<int> onToggleOff;

    #endregion

    [SerializeField] private Toggle[] toggleList;

    public bool allowMultipleSelect;

    public bool allowSwitchOff;

    public bool interactable = true;

    public void TurnOnToggle(int idx)
    {
        toggleList[idx].isOn = true;
    }

    public void TurnOffToggle(int idx)
    {
        toggleList[idx].isOn = false;
    }

    #region BUILDIN_UNITY_CALLBACK

    private void OnEnable()
    {
        for(int i = 0; i < toggleList.Length; i++)
        {
            // Copied per iteration so each listener reports its own index.
            int idx = i;

            toggleList[i].onValueChanged.AddListener((bool on) =>
            {
                if (on)
                    OnToggleOn(idx);
                else
                    OnToggleOff(idx);
            });
            
            toggleList[i].interactable = interactable;

        }
    }

    private void OnDisable()
    {
        for (int i = 0; i < toggleList.Length; i++)
        {
            toggleList[i].onValueChanged.RemoveAllListeners();
        }
    }

    #endregion

    #region TOGGLE_CALLBACK

    private void OnToggleOn(int idx)
    {
        // Turning another toggle off raises its own value change, so onToggleOff fires for it
        // before onToggleOn fires here; its interactable flag is restored to the group setting.
        if (!allowMultipleSelect)
        {
            for(int i = 0; i < toggleList.Length; i++)
            {
                if((i != idx) && toggleList[i].isOn)
                {
                    toggleList[i].isOn = false;
                    toggleList[i].interactable = interactable;
                }
            }
        }

        if(!allowSwitchOff)
        {
            toggleList[idx].interactable = false;
        }

        if (onToggleOn != null)
            onToggleOn(idx);
    }

    private void OnToggleOff(int idx)
    {
        if (onToggleOff != null)
            onToggleOff(idx);
    }

    #endregion
}
