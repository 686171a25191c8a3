/*
 * Main menu panel that forwards drag, end-drag and tap input from a touch plane to public
 * callbacks. It guards the back button with a quit confirmation and switches its buttons between
 * enabled and disabled looks. Set subscribes the touch handlers before the base setup. A coroutine
 * first tries to open a page in an external app, then falls back to the browser if the app was not
 * left.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Twitchy;
using Twitchy.Localization;
using TouchScript.Gestures;
using Twitchy.UI;
using UnityEngine.EventSystems;

public class MainPanelView : UIPanelView
{
    [SerializeField]
    protected int avatarAnimLayerLvl;
    [SerializeField]
    protected int carAnimLayerLvl = 1;
    [SerializeField]
    protected TapGesture tapGest;
    [SerializeField]
    protected TwitchyTouchPlane touchPlane;
    [SerializeField]
    protected Image promotionImg;
    protected bool isQuitPopupShown;
    protected bool isShadowShown = true;

    public System.Action<Vector2> onCarDrag;
    public System.Action<Vector2> onCarEndDrag;
    public System.Action onCarTapped;

    public void SetPromotionImg(Sprite sp)
    {
        promotionImg.sprite = sp;
    }

    public void SetDailyBonusVisible(bool tutorialDone)
    {
        // Slot 1 of buttonList is treated as the daily bonus button and shown only once the
        // tutorial is done.
        buttonList[1].gameObject.SetActive(tutorialDone);
    }

    protected override void Set()
    {
        touchPlane.onDrag += handleOnDrag;
        touchPlane.onEndDrag += handleOnEndDrag;
        touchPlane.onTapped += handleTapped;
        base.Set();
    }

    protected override void OnEnable()
    {   
        base.OnEnable();
        FlurryTopManager.LogEnterPage("Main", "Main");
    }

    protected override void OnDisable()
    {   
        base.OnDisable();
        MainUIController.Instance.BackgroundController.BkgdParticleSystem.AcceptEnd();
    }

    public void SetAnimations(TwitchyAnimation _avatarEnterAnim)
    {
        SetAnimsDefaultStates();

        // Defaults are reset first so that the entry animation placed in this layer is not
        // overwritten.
        panelChangeAnimationController.LayeredAnimations[avatarAnimLayerLvl, 0] = _avatarEnterAnim;
    }

    #region Backbutton Logic
    protected override bool HandleOnGlobalBackButtonClick(bool isPlayLeaveAnimation, Delegate.VoidDelegate _callback)
    {
        // The flag stops a second confirmation from stacking on an open one. The response callback
        // clears it whatever the answer.
        if(!isQuitPopupShown)
        {
            isQuitPopupShown = true;

            PopupPanel popup = PopupController.AddConfirmPopup(string.Empty, TwitchyDynamicLocalizer.Get("LEAVE_RACE"),
                               TwitchyDynamicLocalizer.Get("YES"), TwitchyDynamicLocalizer.Get("NO"));

            popup.onResponded = (PopupPanel.ResponseEnum respond) =>
                {
                    isQuitPopupShown = false;

                    if(respond == PopupPanel.ResponseEnum.Yes)
                    {
                        Application.Quit();
                    }
                        
                    else
                    {
                    }
                };
        }

        // Returns true on both paths, including when a popup is already open.
        return true;
    }
    #endregion

    #region Handling input
    protected void handleOnDrag(PointerEventData _eventData, Vector2 _drag)
    {
        if(onCarDrag != null)
        {
            onCarDrag(_drag);
        }

        if(isShadowShown)
            isShadowShown = false;
    }

    protected void handleOnEndDrag(PointerEventData _eventData, Vector2 _drag)
    {
        if(onCarEndDrag != null)
        {
            onCarEndDrag(_drag);
        }
    }

    protected void handleTapped(PointerEventData _eventData)
    {
        if(onCarTapped != null)
        {
            onCarTapped();
        }
    }
    #endregion

    #region Btn ctrl
    public void EnableBtn(int btnIndex, bool _isEnable)
    {
        internalButtonAry[btnIndex].Btn.interactable = _isEnable;
        // The first animation mirrors interactable: state 1 when enabled and state 0 when
        // disabled.
        internalButtonAry[btnIndex].TwitchyAnimations[0].CurrentStateIndex = _isEnable ? 1 : 0;
    }

    public void OpenFacebookPage()
    {
        StartCoroutine(OpenFacebookPageEnumerator());
    }

    IEnumerator OpenFacebookPageEnumerator()
    {        
        // Cleared before opening the app link. If OnApplicationPause sets it within the next
        // second, the app is taken to have opened.
        leftApp = false;
        Application.OpenURL("fb://page/FACEBOOK_PAGE_ID");
        yield return new WaitForSeconds(1f);

        if(leftApp)
        {
            leftApp = false;
        }

        else
        {
            // No pause was seen, so the web page is opened in the browser instead.
            Application.OpenURL("https://www.facebook.com/ExampleRacingPage");
        }
    }

    bool leftApp;

    /// <summary>
    /// Unity calls this on both pause and resume, and because the bool parameter is omitted, both
    /// set leftApp.
    /// </summary>
    void OnApplicationPause()
    {
        leftApp = true;
    }
    #endregion
}
