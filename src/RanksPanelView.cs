/*
 * Ranking screen that shows one of three views at a time: a tabbed folder of three tables, a stage
 * info box or a car select box. Start deselects the custom car's parts, fills each tab with ten
 * cells and shows the tables. Clicking any row opens stage info, confirming the stage opens car
 * selection, and confirming the car returns to the tables. A tab switch plays the click sound and
 * points the shared ScrollRect at that tab's content.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Twitchy;
using Twitchy.UI;
using Twitchy.Animation;
using Twitchy.Math;
using UI = UnityEngine.UI;
using Ranking;

public class RanksPanelView : UIPanelView
{
    /// <summary>
    /// Column and row of the car animation in panelChangeAnimationController's layered animations;
    /// both are truncated to int, so (2, 1) selects slot [2, 1].
    /// </summary>
    [SerializeField] protected Vector2 carAnimPosAtController;

    [SerializeField] private UITabbedFolderSeperate tabbedFolder;
    [SerializeField] private UI.ScrollRect scrollRect;
    [SerializeField] private UITableCell raceCellPrefeb;
    [SerializeField] private UITableCell challengerCellPrefeb;
    [SerializeField] private UITableCell resultCellPrefeb;
    [SerializeField] private StageInfoBox stageInfoBox;
    [SerializeField] private CarSelectBox carSelectBox;

    private List<UITableCell> raceCellList = new List<UITableCell>();
    private List<UITableCell> challengerCellList = new List<UITableCell>();
    private List<UITableCell> resultCellList = new List<UITableCell>();


    /// <summary>
    /// Each subscription here is undone in OnDisable, so re-enabling the panel never attaches a
    /// handler twice.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        tabbedFolder.onSwitchTab += HandleOnSwitchTab;
        stageInfoBox.onConfirm += HandleonConfirmStage;
        carSelectBox.onConfirm += HandleonConfirmCar;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        tabbedFolder.onSwitchTab -= HandleOnSwitchTab;
        stageInfoBox.onConfirm -= HandleonConfirmStage;
        carSelectBox.onConfirm -= HandleonConfirmCar;
    }

    /// <summary>
    /// The auto flag is ignored; every stage confirmation leads to car selection.
    /// </summary>
    private void HandleonConfirmStage(bool auto)
    {
        ShowSelectCar();
    }

    private void HandleOnSwitchTab(int idx)
    {
        AudioManager.PlaySFX(AudioManager.SFXEnum.GeneralBtnClick);
        // One ScrollRect serves every tab, so its content is switched to the selected tab's root.
        scrollRect.content = tabbedFolder.GetContent(idx).transform as RectTransform;
    }

    private void HandleonConfirmCar()
    {
        ShowSelectPlayer();
    }

    private void Start()
    {
        CarRoomController.Instance.CustomModelCar.DeselectParts();

        SetupRaceTable();
        SetupChallengerTable();
        SetupResultTable();
        ShowSelectPlayer();
    }

    /// <summary>
    /// Each Show method activates one of the three views and hides the other two.
    /// </summary>
    public void ShowSelectPlayer()
    {
        tabbedFolder.gameObject.SetActive(true);
        stageInfoBox.gameObject.SetActive(false);
        carSelectBox.gameObject.SetActive(false);
    }

    public void ShowStageInfo()
    {
        tabbedFolder.gameObject.SetActive(false);
        stageInfoBox.gameObject.SetActive(true);
        carSelectBox.gameObject.SetActive(false);
    }

    public void ShowSelectCar()
    {
        tabbedFolder.gameObject.SetActive(false);
        stageInfoBox.gameObject.SetActive(false);
        carSelectBox.gameObject.SetActive(true);
    }

    #region 테이블셋팅
    /// <summary>
    /// Builds ten rows under tab 0 with indices 0 to 9 and resets each row's local scale after
    /// parenting. The two tables below follow the same pattern for tabs 1 and 2.
    /// </summary>
    public void SetupRaceTable()
    {
        Transform cellParent = tabbedFolder.GetContent(0).transform;
        for (int i = 0; i < 10; i++)
        {
            var cell = Instantiate<UITableCell>(raceCellPrefeb);
            cell.transform.SetParent(cellParent);
            cell.transform.localScale = Vector3.one;
            cell.index = i;

            cell.AddClickButtonListener(OnClickRaceCell);
        }
    }

    private void OnClickRaceCell(int idx)
    {
        ShowStageInfo();
    }

    public void SetupChallengerTable()
    {
        Transform cellParent = tabbedFolder.GetContent(1).transform;
        for (int i = 0; i < 10; i++)
        {
            var cell = Instantiate<UITableCell>(challengerCellPrefeb);
            cell.transform.SetParent(cellParent);
            cell.transform.localScale = Vector3.one;
            cell.index = i;
            cell.AddClickButtonListener(OnClickChallengerCell);
        }
    }

    private void OnClickChallengerCell(int idx)
    {
        ShowStageInfo();
    }

    public void SetupResultTable()
    {
        Transform cellParent = tabbedFolder.GetContent(2).transform;
        for (int i = 0; i < 10; i++)
        {
            var cell = Instantiate<UITableCell>(resultCellPrefeb);
            cell.transform.SetParent(cellParent);
            cell.transform.localScale = Vector3.one;

            cell.index = i;
            cell.AddClickButtonListener(OnClickResultCell);
        }
    }

    private void OnClickResultCell(int idx)
    {
        ShowStageInfo();
    }
    #endregion

    /// <summary>
    /// Resets the car animation slot chosen by carAnimPosAtController before the base plays the
    /// enter animation.
    /// </summary>
    public override void PlayViewEnterAnimation(Action callback)
    {
		panelChangeAnimationController.LayeredAnimations[(int)carAnimPosAtController.x, (int)carAnimPosAtController.y].AcceptReset();
        base.PlayViewEnterAnimation(callback);
    }
}
