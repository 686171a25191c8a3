using System;
using System.Collections.Generic;
using Ralmero;

  [HutongGames.PlayMaker.ActionCategory("GameUI")]
  public class MaterialDetailAction : CarEditGroupAction
  {
    private Dictionary<string, int> materialData;
    private MaterialPanelView materialPanel;

    protected void MoveToMaterialDetailPage(){
      // Each call adds another handler to the panel; nothing here removes them.
      materialPanel.OnClickBackButton += pageBacked;
      materialPanel.SetPartsData(materialData, AddOrRemoveNumberPopupPanel);
      this.materialPanel.PlayViewEnterAnimation();
    }

    protected override void firstPageEntering ()
    {
      base.firstPageEntering();
      materialPanel = (MaterialPanelView)MainUIController.Instance.GetPanelView (MainUIController.PanelViewID.MaterialList);
      materialPanel.PlayAnimation (0, true);
      // The success flag is not checked, so data is read and the page is shown after a failed icon
      // load too.
      ResourcesManager.LoadMaterialIcon( (bool success) =>
      {
        materialData = GameDataManager.PlayerDataManager.MaterialData;
        this.MoveToMaterialDetailPage();
      });
    }

    public override void OnExit ()
    {
      // Releases the icons loaded on entry.
      ResourcesManager.UnloadMaterialIcon ();
      base.OnExit ();
    }

    /// <summary>
    /// True opens the number popup and false removes it. The back button and the dimmed background
    /// both close it through the same removeAction.
    /// </summary>
    public void AddOrRemoveNumberPopupPanel(bool _isAdd){
      if (_isAdd) {
        Action removeAction = () => {
          this.removePage(MainUIController.PageEnum.NumberPopPanel, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
        };
        this.addPage(MainUIController.PageEnum.NumberPopPanel, null, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
        NumberPopPanel popPanel = (NumberPopPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.NumberPopPanel);
        PopPanelDimBackgroundPanel imgPopPanel = (PopPanelDimBackgroundPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PopPanelDimBackground);
        imgPopPanel.OnClickDimBackground += removeAction;
        popPanel.OnClickBackButton += removeAction;
      } else {
        this.removePage(MainUIController.PageEnum.NumberPopPanel, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
      }
    }
  }
