using UnityEngine;
using DLCUtility;
using HutongGames.PlayMaker;
using System;

  [ActionCategory("GameUI")]
  public class InitializeViewAction : FsmStateAction
  {
    [UIHint(UIHint.Variable)] public FsmObject loadingViewObject;
    private LoadingPanelView loadingPanelView;

    protected void TEMP_setSkipServerSynchronizationProcess () {
    if (DLCManager.IsAllowSkipDLC) {
     }
    }

    public override void OnEnter()
    {
      // Progress updates need this variable to hold a LoadingPanelView.
      if (loadingViewObject.Value != null) {
        this.loadingPanelView = (LoadingPanelView)loadingViewObject.Value;
      }
      // Callbacks are added before the check starts so that any event it raises reaches this
      // action.
      DLCManager.AddStartCallback( HandleStart );
      DLCManager.AddProgressCallback( HandleProgress );
      DLCManager.AddErrorCallback( HandleError );
      DLCManager.AddCompleteCallback( HandleComplete );
      DLCManager.CheckAndDownloadAsset();
      TwitchyDebug.Log("Version:"+GlobalSettings.bundleVersion + (ServerCommManager.IsProduction() ? "" : " testing"));
    }

    private void HandleStart(int taskCount) {
    }

    private void HandleProgress(int task, float progress)
    {
      this.loadingPanelView.SetLoadingPercentage(progress);
    }

    private void HandleError(int task, string error)
    {
      // Task -1 shows the localized error: update messages open the store and anything else quits.
      // Task 0 offers a retry that reruns the whole check. Other tasks show nothing.
      if(task == -1) {
        PopupPanel p = PopupController.AddMessagePopup ("",  Twitchy.Localization.TwitchyDynamicLocalizer.Get(error) );
        p.onResponded = (PopupPanel.ResponseEnum _response) => {
          if(error == "VERSION_UPDATE" || error.Contains("更新") || error.Contains("pdate")) {
           Application.OpenURL(GlobalSettings.storeLink);
          }else if(error == "SRV_MAINT") {
           Application.Quit ();
          }else {
           Application.Quit ();
          }
        };
      }else if (task == 0)
      {
        PopupPanel p = PopupController.AddConfirmPopup(" ",
          Twitchy.Localization.TwitchyDynamicLocalizer.Get("CONNECT_ERROR"),
          Twitchy.Localization.TwitchyDynamicLocalizer.Get("RETRY"),
          Twitchy.Localization.TwitchyDynamicLocalizer.Get("QUIT"));
        p.onResponded = (PopupPanel.ResponseEnum _response) => {
          if(_response == PopupPanel.ResponseEnum.Yes) {
            DLCManager.CheckAndDownloadAsset();
          }else {
            Application.Quit();
          }
        };
      }
    }

    /// <summary>
    /// The state advances only on completion, never on error.
    /// </summary>
    private void HandleComplete()
    {
      this.Finish();
    }
  }
