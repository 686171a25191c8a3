/*
 * Base for UI panels. It wires button clicks, creates decorative objects on the background canvas,
 * applies auto-localization, and plays enter and leave transitions on a layered animation
 * controller. Entering goes from state enterAnimationStatesSteps[0] to [1]. Leaving goes back from
 * [1] to [0] with the controller's inverse flag. While either transition runs, the isPlaying flags
 * make clicks be ignored. ReportSet runs Set once before the first entry, and AcceptReset runs it
 * again. OnEnable adds listeners and decorations each time and OnDisable removes them, so the two
 * stay paired.
 */
using UnityEngine;
using System;
using Twitchy;
using Twitchy.Localization;
using Twitchy.Iterators;
using Twitchy.Animation;
using UnityEngine.UI;
using Twitchy.UI;

/// <summary>
/// UI view.
/// </summary>
public class UIPanelView : MonoBehaviour
{
    /// <summary>
    /// Only the one-argument OnClickButton reads this flag; the two-argument overload uses its own
    /// parameter.
    /// </summary>
    [SerializeField]
    protected bool isButtonListPlaySFX = true;

    /// <summary>
    /// Maps Text components to localization keys. They are started in SetAutoLocalization and
    /// stopped in OnDisable.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    protected UIPanelView.TextDictionary textDict = new UIPanelView.TextDictionary();

    /// <summary>
    /// Maps Image components to sprite lists, passed to AutoLocalizeImage whenever Set runs.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    protected UIPanelView.ImageLocalizeDictionary imageLocalizeDict = new ImageLocalizeDictionary();

    /// <summary>
    /// Listeners are added by index on every enable, so OnClickPanelButton subscribers receive the
    /// position in this array.
    /// </summary>
    [SerializeField]
    protected Button[] buttonList;

    /// <summary>
    /// Null entries are skipped. The others raise OnClickInternalPanelButton with their index.
    /// </summary>
    [SerializeField]
    protected TwitchyButton[] internalButtonAry;

    [SerializeField]
    protected TwitchyGeneralInterface[] interfaces;

    [SerializeField]
    protected Text[] valueAry;

    [SerializeField]
    protected TwitchyAnimationController panelChangeAnimationController = null;

    /// <summary>
    /// Copies of the prefabs below, created on each enable and destroyed on each disable.
    /// </summary>
    protected GameObject[] backCanvasDecorativeGOAry;

    [SerializeField]
    protected GameObject[] pfb_backCanvasDecorativeGOAry;

    [SerializeField]
    protected bool changeBackground = false;

    [SerializeField]
    protected bool isDynamicChangeBG = false;

    [SerializeField]
    protected Sprite sp_background = null;

    [SerializeField]
    protected RectTransform cacheTransform;

    [SerializeField]
    protected bool isInternalView = true;

    [SerializeField]
    protected bool isCoverView = false;

    [SerializeField]
    protected bool isStaticView = false;

    [SerializeField]
    protected bool isWillPlayEnterPanelAnimation = true;

    [SerializeField]
    protected bool isWillPlayLeavePanelAnimation = true;

    /// <summary>
    /// Serialized, but set at runtime by the animation methods. While either flag is true, clicks
    /// are ignored.
    /// </summary>
    [SerializeField]
    protected bool isPlayingEnterPanelAnimation = false;

    [SerializeField]
    protected bool isPlayingLeavePanelAnimation = false;


    [SerializeField]
    protected bool changeBackgroundMusic = false;

    [SerializeField]
    protected bool loopBackgroundMusic = true;

    [SerializeField]
    protected AudioManager.BGMEnum bgm = AudioManager.BGMEnum.None;


    /// <summary>
    /// ReportSet sets this, so Set runs through ReportSet at most once.
    /// </summary>
    protected bool isSet = false;

    /// <summary>
    /// Kept apart from isSet because AcceptReset calls Set again, and the += handlers must not be
    /// added twice.
    /// </summary>
    private bool isInternalBtnsSet = false;

    /// <summary>
    /// Only the first two entries are read: [0] is where entering starts and [1] is where it ends.
    /// Leaving uses them in reverse order.
    /// </summary>
    [SerializeField]
    protected int[] enterAnimationStatesSteps = { 0, 1 };

    /// <summary>
    /// Makes SetAnimsDefaultStates capture defaults only once per instance.
    /// </summary>
    protected bool isAnimDefaultStateSet = false;

    /// <summary>
    /// Returned by the back handler when the view is not internal.
    /// </summary>
    [SerializeField]
    protected bool menuBackButtonHandle = false;

    public Action OnEnterAnimComplete;
    public Action OnLeaveAnimComplete;

    public Action<int> OnClickPanelButton;
    public Action<int> OnClickInternalPanelButton;
    public Action OnClickBackButton;




    #region Accessor

    public Button[] ButtonList
    {
        get
        {
            return buttonList;
        }
    }

    public TwitchyButton[] InternalButtonAry
    {
        get
        {
            return internalButtonAry;
        }
    }

    public TwitchyGeneralInterface[] Interfaces
    {
        get
        {
            return interfaces;
        }
    }


    public bool IsDynamicChangeBG
    {
        get
        {
            return isDynamicChangeBG;
        }
    }

    public bool IsCoverView
    {
        get
        {
            return isCoverView;
        }
    }

    public bool IsInternalView
    {
        get
        {
            return isInternalView;
        }
    }

    public bool IsStaticView
    {
        get
        {
            return isStaticView;
        }
    }

    public bool IsViewReady
    {
        get
        {
            return isSet;
        }
    }

    public bool IsWillPlayEnterPanelAnimation
    {
        get
        {
            return isWillPlayEnterPanelAnimation;
        }
    }

    public bool IsWillPlayLeavePanelAnimation
    {
        get
        {
            return isWillPlayLeavePanelAnimation;
        }
    }

    public bool IsPlayingEnterPanelAnimation
    {
        get
        {
            return isPlayingEnterPanelAnimation;
        }
    }

    public bool IsPlayingLeavePanelAnimation
    {
        get
        {
            return isPlayingLeavePanelAnimation;
        }
    }

    public AudioManager.BGMEnum BGM
    {
        get
        {
            return bgm;
        }
    }

    public int[] EnterAnimationStatesSteps
    {
        get
        {
            return enterAnimationStatesSteps;
        }
    }

    public UIPanelView.TextDictionary TextDict
    {
        get
        {
            return textDict;
        }
    }

    public UIPanelView.ImageLocalizeDictionary ImageLocalizeDict
    {
        get
        {
            return imageLocalizeDict;
        }
    }

    public bool MenuBackButtonHandled
    {
        get
        {
            return menuBackButtonHandle;
        }
        set
        {
            menuBackButtonHandle = value;
        }
    }

    public bool NeedChangeBackground
    {
        get
        {
            return changeBackground;
        }
    }

    public bool NeedChangeBackgroundMusic
    {
        get
        {
            return changeBackgroundMusic;
        }
    }

    public bool NeedLoopBackgroundMusic
    {
        get
        {
            return loopBackgroundMusic;
        }
    }

    public Sprite BackgroundSprite
    {
        get
        {
            return sp_background;
        }
    }

    public RectTransform CacheTransform
    {
        get
        {
            if (cacheTransform == null)
            {
                // The explicit cast throws InvalidCastException if the transform is not a
                // RectTransform.
                cacheTransform = (RectTransform)transform;
            }

            return cacheTransform;
        }
    }

    #endregion

    protected virtual void ReportSet()
    {
        if (isSet)
            return;

        isSet = true;
        Set();
    }

    #region Handler

    public bool HandleOnGlobalBackButtonClick(bool _isPlayLeaveAnimation)
    {
        return HandleOnGlobalBackButtonClick(_isPlayLeaveAnimation, null);
    }

    public bool HandleOnGlobalBackButtonClick(Delegate.VoidDelegate _callback)
    {
        return HandleOnGlobalBackButtonClick(true, _callback);
    }

    public bool HandleOnGlobalBackButtonClick()
    {
        return HandleOnGlobalBackButtonClick(true, null);
    }

    /// <summary>
    /// Static views return false and do nothing else. Otherwise OnClickBackButton is raised, either
    /// after the leave animation (preceded by _callback) or at once. Without the animation,
    /// _callback is never invoked. The return value is produced right away, before any animation
    /// ends: true for internal views, otherwise menuBackButtonHandle.
    /// </summary>
    protected virtual bool HandleOnGlobalBackButtonClick(bool isPlayLeaveAnimation, Delegate.VoidDelegate _callback)
    {
        if (isStaticView)
        {
            return false;
        }

        if (isPlayLeaveAnimation)
        {
            this.PlayViewLeaveAnimation(() =>
            {
                Delegate.SafeCall(_callback);

                if (OnClickBackButton != null)
                    OnClickBackButton();
            });
        }
        else
        {
            if (OnClickBackButton != null)
                OnClickBackButton();
        }

        if (isInternalView)
        {
            return true;
        }
        else
        {
            return menuBackButtonHandle;
        }
    }

    #endregion

	/// <summary>
	/// Init view without animation.
	/// </summary>
	protected virtual void Set()
	{
        SetAutoLocalization();
        // Click handlers are added with +=, so they are added only on the first call to Set.
        if (!isInternalBtnsSet)
        {
            isInternalBtnsSet = true;
            SetInternalBtns();
        }
	}

    protected virtual void SetInternalBtns()
    {
        for (int i = 0; i < internalButtonAry.Length; i++)
        {
            if (internalButtonAry[i] != null)
            {
                // A copy of i, so each closure keeps its own index instead of the loop's final
                // value.
                int index = i;

                // The handler's argument, named pfb_backCanvasDecorativeGOAry, is not read.
                internalButtonAry[i].onClick +=
                    (pfb_backCanvasDecorativeGOAry) =>
                    {
                        if (isPlayingEnterPanelAnimation || isPlayingLeavePanelAnimation)
                        {
                            TwitchyDebug.Log("OnClickInternalButton: isPlayingEnterPanelAnimation || isPlayingLeavePanelAnimation");
                            return;
                        }

                        if (OnClickInternalPanelButton != null)
                            OnClickInternalPanelButton(index);
                    };
            }
        }
    }

    /// <summary>
    /// Hands each Text and Image pair with its key or sprite list to TwitchyDynamicLocalizer. This
    /// runs on every call to Set.
    /// </summary>
    protected virtual void SetAutoLocalization()
    {
        foreach (var item in textDict.pseudoDict)
        {
            TwitchyDynamicLocalizer.AutoLocalize(item.Key, item.Value);
        }

        foreach (var item in imageLocalizeDict.pseudoDict)
        {
            TwitchyDynamicLocalizer.AutoLocalizeImage(item.Key, item.Value.list);
        }
    }

    protected virtual void SetPartsData()
    {

    }

    #region Life Cycle

    protected virtual void OnEnable()
    {
        // Listeners are added on each enable and cleared by RemoveAllListeners on disable. That
        // also removes any listeners other code has added to these buttons.
        for (int i = 0; i < buttonList.Length; i++)
        {
            // A per-iteration copy, for the same closure reason as in SetInternalBtns.
            int idx = i;
            buttonList[i].onClick.AddListener(delegate()
            {
                this.OnClickButton(idx);
            });
        }

        this.backCanvasDecorativeGOAry = new GameObject[pfb_backCanvasDecorativeGOAry.Length];

        for (int i = 0; i < pfb_backCanvasDecorativeGOAry.Length; i++)
        {
            this.backCanvasDecorativeGOAry[i] = (GameObject)Instantiate(pfb_backCanvasDecorativeGOAry[i]);
            // Each copy is handed to the background controller's back canvas, so it lives outside
            // this panel's hierarchy.
            MainUIController.Instance.BackgroundController.AcceptAddGOToBackCanvas(this.backCanvasDecorativeGOAry[i]);
        }
    }

    protected virtual void OnDisable()
    {
        foreach (Button button in buttonList)
        {
            button.onClick.RemoveAllListeners();
        }

        // Null if the array was never built.
        if (backCanvasDecorativeGOAry != null)
        {
            for (int i = 0; i < backCanvasDecorativeGOAry.Length; i++)
            {
                Destroy(backCanvasDecorativeGOAry[i]);
            }
        }

        backCanvasDecorativeGOAry = null;

        // Only text auto-localization is stopped here. Image entries are left as they are.
        foreach (var item in TextDict.pseudoDict)
        {
            TwitchyDynamicLocalizer.StopAutoLocalize(item.Key);
        }
    }

    #endregion

    #region Button click

    protected virtual void OnClickButton(int idx)
    {
        // Clicks during a transition are dropped silently, before any sound plays.
        if (isPlayingEnterPanelAnimation || isPlayingLeavePanelAnimation)
        {
            return;
        }

        if (isButtonListPlaySFX)
        {
            AudioManager.PlaySFX(AudioManager.SFXEnum.GeneralBtnClick);
        }

        if (OnClickPanelButton != null)
            OnClickPanelButton(idx);
    }

    /// <summary>
    /// The same flow as above, but the caller chooses whether the sound plays, and the ignored
    /// click is logged.
    /// </summary>
    protected virtual void OnClickButton(int idx, bool _isWithSFX)
    {
        if (isPlayingEnterPanelAnimation || isPlayingLeavePanelAnimation)
        {
            TwitchyDebug.Log("OnClickButton: isPlayingEnterPanelAnimation || isPlayingLeavePanelAnimation");
            return;
        }


        if (_isWithSFX)
        {
            AudioManager.PlaySFX(AudioManager.SFXEnum.GeneralBtnClick);
        }

        if (OnClickPanelButton != null)
            OnClickPanelButton(idx);
    }

    #endregion

    #region Animation

    public void PlayViewEnterAnimation()
    {
        this.PlayViewEnterAnimation(null);
    }

    public virtual void PlayViewEnterAnimation(System.Action callback)
    {
        // The first entry runs Set through ReportSet, before any animation state is touched.
        ReportSet();

        if (panelChangeAnimationController != null)
        {
            // Defaults are captured before the controller's state changes for the first time.
            SetAnimsDefaultStates();
            
            // The controller jumps to the start state, then animates to the end. With steps {0,1}
            // it is set to 0 and then requests 1.
            panelChangeAnimationController.CurrentStateIndex = enterAnimationStatesSteps[0];
            isPlayingEnterPanelAnimation = true;

            // The flag clears before callback, and callback runs before OnEnterAnimComplete.
            panelChangeAnimationController.AcceptSetRequestedStateIndex(enterAnimationStatesSteps[1], delegate ()
                {
                    isPlayingEnterPanelAnimation = false;

                    if (callback != null)
                        callback();

                    if (OnEnterAnimComplete != null)
                        OnEnterAnimComplete();
                });
        }
        else
        {
            // Without a controller, both callbacks run at once in the same order.
            if (callback != null)
                callback();

            if (OnEnterAnimComplete != null)
                OnEnterAnimComplete();
        }
    }

    public void PlayViewLeaveAnimation()
    {
        PlayViewLeaveAnimation(null);
    }

    public virtual void PlayViewLeaveAnimation(System.Action callback)
    {
        // Leaving is animated only when a controller exists and isWillPlayLeavePanelAnimation is
        // set. Otherwise both callbacks run at once.
        if (panelChangeAnimationController != null && isWillPlayLeavePanelAnimation)
        {
            // Running animations are stopped and the state is set to the enter end state, so
            // leaving starts from [1] even if entering was interrupted.
            panelChangeAnimationController.AcceptStopAllAnimation();

            panelChangeAnimationController.CurrentStateIndex = enterAnimationStatesSteps[1];
            isPlayingLeavePanelAnimation = true;

            // inverse execute.
            panelChangeAnimationController.AcceptSetRequestedStateIndex(enterAnimationStatesSteps[0], 
                delegate()
                {
                    isPlayingLeavePanelAnimation = false;

                    if (callback != null)
                        callback();

                    if (OnLeaveAnimComplete != null)
                        OnLeaveAnimComplete();
                }, true);
        }
        else
        {
            if (callback != null)
                callback();

            if (OnLeaveAnimComplete != null)
                OnLeaveAnimComplete();
        }
    }

    /// <summary>
    /// With _isCompleteImmediately set, the controller jumps to the state. Otherwise, setting
    /// RequestedStateIndex lets the controller animate to it. This method does not check for a null
    /// controller.
    /// </summary>
    public void PlayAnimation(int _requestIdx, bool _isCompleteImmediately = false)
    {
        SetAnimsDefaultStates();

        if (_isCompleteImmediately)
        {
            panelChangeAnimationController.CurrentStateIndex = _requestIdx;
        }
        else
        {
            panelChangeAnimationController.RequestedStateIndex = _requestIdx;
        }
    }

    public int CurrentPanelChangeAnimationIdx
    {
        get
        {
            return panelChangeAnimationController.CurrentStateIndex;
        }
    }

    #endregion

    public virtual void DestroyView()
	{
		Destroy(this.gameObject);
	}

    /// <summary>
    /// Calls Set without the isSet guard. Localization is applied again, but internal buttons are
    /// not subscribed twice.
    /// </summary>
    public virtual void AcceptReset()
    {
        Set();
    }

    /// <summary>
    /// Goes through the guard, so this does nothing once the view is set.
    /// </summary>
    public virtual void AcceptSet()
    {
        ReportSet();
    }

    public void SetAnimsDefaultStates()
    {
        if (isAnimDefaultStateSet)
            return;

        isAnimDefaultStateSet = true;

        // Every cell of LayeredAnimations that is a TwitchyTransformDynamic takes its current
        // transform as its default. Other cell types are skipped.
        for (int i = 0; i < panelChangeAnimationController.LayeredAnimations.GetTotalCellNum(); i++)
        {
            if (panelChangeAnimationController.LayeredAnimations[i] is TwitchyTransformDynamic)
                ((TwitchyTransformDynamic)panelChangeAnimationController.LayeredAnimations[i]).SetDefaultStateAsCurrent();
        }
    }

	/// <summary>
	/// Closed, non-generic types for the serialized dictionary fields above.
	/// </summary>
	[Serializable]
	public class TextDictionary : TwitchyPseudoSerializableDictionary<Text, string>{}

    [Serializable]
    public class ImageLocalizeDictionary : TwitchyPseudoSerializableDictionary<Image, SpriteListWrapper> { }
}
