using System;
using Twitchy.Localization;
using UnityEngine;
using HutongGames.PlayMaker;

  [ActionCategory("GameUI")]
  public class LocalInitializationAction : TwitchyAction
  {
    private LoadingPanelView loadingPanel;

    /// <summary>
    /// Steps 0 to 4 run in order, each starting only after the previous one reports back. Progress
    /// goes 0.2, 0.4, 0.6, 0.8, 1.0, and any index from 5 up calls _callback.
    /// </summary>
    protected override void pageLoading(int _loadItemIdx, Action _callback, Action<float> _completionRatioCallback)
    {
      switch(_loadItemIdx){
      case 0:
        ResourcesManager.Initialize(
         (bool success) =>
         {
            // If a step fails the failure is logged and the chain stops, so _callback never runs
            // and the action does not finish.
            if (success)
            {
              if (_completionRatioCallback != null)
                _completionRatioCallback(0.2f);
              this.pageLoading(1, _callback, _completionRatioCallback);
            }
            else
            {
              Debug.LogError("ResourcesManager initialization failed.");
            }
        });
        break;
      case 1:
        GameDataManager.Initialize(
         (bool success) =>
         {
            if (success)
            {
              if (_completionRatioCallback != null)
                _completionRatioCallback(0.4f);
             this.pageLoading(2, _callback, _completionRatioCallback);
            }
            else
            {
              Debug.LogError("GameDataManager initialization failed.");
           }
        });
        break;
        case 2:
        // Steps 2 and 4 are synchronous and continue within the same call.
        GameLocalSaveManager.Initialize();
        if (_completionRatioCallback != null)
            _completionRatioCallback(0.6f);
        this.pageLoading(3, _callback, _completionRatioCallback);
        break;
      case 3:
        PopupController.loadPopupsDatas(
           () => {
            if (_completionRatioCallback != null)
                  _completionRatioCallback(0.8f);
            this.pageLoading(4, _callback, _completionRatioCallback);
        });
        break;
      case 4:
        TwitchyLocalizeBase.ReloadLanguage();
        if (_completionRatioCallback != null)
            _completionRatioCallback(1f);
          this.pageLoading(5, _callback, _completionRatioCallback);
        break;
       default:
        if (_callback != null)
         _callback();
        break;
      }
    }

    public override void OnEnter()
    {
      loadingPanel = (LoadingPanelView)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.Loading);
      loadingPanel.SetLoadingPercentage(0);
      this.pageLoading(()=>{
        this.Finish();
      },
       (float _completionRatio)=>{
        loadingPanel.SetLoadingPercentage(_completionRatio);
      });
    }

    public override void OnExit()
    {
      // The loading panel is destroyed whenever the state exits.
      MainUIController.Instance.DestroyPanelView(MainUIController.PanelViewID.Loading);
      base.OnExit();
    }
  }
