/*
 * Extends ListScroller with scroll sounds and button hiding. Set subscribes handlers to the
 * closest-button and focus events, each of which plays a scroll sound, and starts the visibility
 * area's button hiding when isOptimizedByDefault is on. A focus sound is suppressed for the same
 * button within closeBtnClickTime seconds of its last sound.
 */
using UnityEngine;
using UnityEngine.UI;
using ListScrollerCollections;
using Twitchy;
using MathExt;

public class WDListScroller : ListScroller
{
    [SerializeField]
    protected WDListScroller_CustomVisibilityArea listScrollerCustomVisibilityArea;

    protected int lastButtonMadeSoundIndex;
    protected float lastMadeSoundTime;
    [SerializeField]
    protected bool isOptimizedByDefault = true;
    [SerializeField]
    protected float closeBtnClickTime = 0.3f;

    [SerializeField]
    protected bool isPlayBtnChangeSFX = true;

    public bool IsPlayBtnChangeSFX
    {
        get
        {
            return isPlayBtnChangeSFX;
        }
        set
        {
            isPlayBtnChangeSFX = value;
        }
    }

    protected override void Set()
    {
        // base.Set runs first, and the handlers are added afterwards.
        base.Set();
        onButtonClosestChanged += HandleOnButtonClosestChanged;
        onButtonFocused += HandleOnButtonFocused;
        lastMadeSoundTime = Time.time;

        if (isOptimizedByDefault)
        {
            listScrollerCustomVisibilityArea.StartBtnGOHiding();
        }
    }

    protected void HandleOnButtonClosestChanged(int _buttonIndex)
    {
        lastButtonMadeSoundIndex = _buttonIndex;
        // A closest-button change records the button and time and plays if enabled, so a focus on
        // that same button right afterwards stays silent.
        lastMadeSoundTime = Time.time;

        if(isPlayBtnChangeSFX)
            AudioManager.PlaySFX(AudioManager.SFXEnum.ListScroller_Scroll);
    }

    protected void HandleOnButtonFocused(int _buttonIndex)
    {
        // With closeBtnClickTime 0.3, a focus on the same button 0.2 s after its last sound
        // returns silently. At 0.4 s, or on a different button, it plays and restarts the timer.
        if(lastButtonMadeSoundIndex == _buttonIndex)
        {
            if(lastMadeSoundTime + closeBtnClickTime > Time.time)
            {
                return;
            }
        }
        else
        {
            lastButtonMadeSoundIndex = _buttonIndex;
        }

        lastMadeSoundTime = Time.time;

        if(isPlayBtnChangeSFX)
            AudioManager.PlaySFX(AudioManager.SFXEnum.ListScroller_Scroll);
    }

    /// <summary>
    /// Stops the hiding and activates every button. StartAllOptimizations only resumes hiding and
    /// does not deactivate anything itself.
    /// </summary>
    public void StopAllOptimizations()
    {
        listScrollerCustomVisibilityArea.StopBtnGOHiding();
        if (buttonContainer.Buttons != null)
        {
            for (int i = 0; i < buttonContainer.Buttons.Count; i++)
            {
                buttonContainer.Buttons[i].gameObject.SetActive(true);
            }
        }
    }

    public void StartAllOptimizations()
    {
        listScrollerCustomVisibilityArea.StartBtnGOHiding();
    }
}
