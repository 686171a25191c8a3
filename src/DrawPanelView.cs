/*
 * Builds paged draw package cells from a package dictionary and reports a clicked package's
 * groupId through OnDrawPackageSelect. SetPartsData stores the data, wires the list scroller and
 * calls setPackageCells, which makes one scroller page per four packages, collects every page's
 * cells, fills one cell per package and hooks its click. The two sub-buttons of
 * internalButtonAry[0] step the scroller, and their animation states follow focus changes and the
 * enter and leave transitions.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using Twitchy;
using Twitchy.Localization;

using ListScrollerCollections;

public class DrawPanelView : UIPanelView
{
	[SerializeField]
    private UITableCell packageCellPrefab;

    [SerializeField]
    private UITableCell cellSeperationLinePrefab;

    /// <summary>
    /// Package id mapped to a nested dictionary holding icon, grade, currency, cost and groupId; it
    /// is set only by SetPartsData.
    /// </summary>
    protected Dictionary<string, object> packagesDatas;

    protected List<DrawPackageCellsSlide> packageCellsSlides = new List<DrawPackageCellsSlide>();
	/// <summary>
	/// All cells of all pages in page order, so index i serves the i-th package key; cells beyond
	/// the package count stay hidden.
	/// </summary>
	protected List<SelectableCell> packageCells = new List<SelectableCell>();

    protected List<ListScroller_ButtonData> buttonsData;

    //=============
    // UI variable
    //=============

	[SerializeField] private ScrollRect scrollRect;

    [SerializeField]
    protected ListScroller drawSlideListScroller;

	[SerializeField] private List<UITableCell> packageCellList = new List<UITableCell>();

	#region SUBSCRIBABLE_DELEGATE

	public System.Action<string> OnDrawPackageSelect;

	#endregion

	protected override void OnEnable ()
	{
		base.OnEnable ();

        FlurryTopManager.LogEnterPage("Draw", "Package Select");
	}
		
	#region UI_CONTROL

	public SelectableCell GetPackageCell(int idx)
	{
		return packageCells [idx];
	}

    protected void AddCellToContainer(GameObject _cell)
    {
        _cell.transform.SetParent(scrollRect.content.transform);
        _cell.transform.localScale = Vector3.one;
    }

    private void handleOnPackageCellSelect(string _packageID)
    {
		if (OnDrawPackageSelect != null) 
		{
			OnDrawPackageSelect (_packageID);
		}
    }

    protected void handleOnClickArrowBtns(int _idx)
    {
        if (_idx == 0)
        {
            //left button clicked
            drawSlideListScroller.AcceptFocusNextButton(true);
        }
        else
        {
            //right button clicked
            drawSlideListScroller.AcceptFocusNextButton(false);
        }
    }

    /// <summary>
    /// Sets the sub-buttons' animation states for the focused page: page 0 puts the first in state
    /// 0, the last page puts the second in state 0, and any other sub-button still at 0 is raised
    /// to 1. With three pages, focusing page 2 sets the second to 0 and raises the first to 1 if it
    /// was at 0.
    /// </summary>
    protected void handleOnListScrollerButtonFocused(int _idx)
    {
        if (_idx == 0)
        {
            internalButtonAry [0][0].TwitchyAnimations [0].RequestedStateIndex = 0;

            if (internalButtonAry[0][1].TwitchyAnimations[0].RequestedStateIndex == 0)
                internalButtonAry [0][1].TwitchyAnimations [0].RequestedStateIndex = 1;

        }
        else if (_idx == drawSlideListScroller.GetButtons().Count - 1)
        {
            internalButtonAry[0][1].TwitchyAnimations[0].RequestedStateIndex = 0;

            if (internalButtonAry[0][0].TwitchyAnimations[0].RequestedStateIndex == 0)
                internalButtonAry [0][0].TwitchyAnimations [0].RequestedStateIndex = 1;
        }
        else
        {
            if (internalButtonAry[0][0].TwitchyAnimations[0].RequestedStateIndex == 0)
                internalButtonAry [0][0].TwitchyAnimations [0].RequestedStateIndex = 1;

            if (internalButtonAry[0][1].TwitchyAnimations[0].RequestedStateIndex == 0)
                internalButtonAry [0][1].TwitchyAnimations [0].RequestedStateIndex = 1;
        }
    }

    #endregion

    #region PART_VISUAL_DISPLAY_SETTING

    /// <summary>
    /// Needs packagesDatas set first; the pages must together hold at least as many cells as there
    /// are packages, because cells are indexed by key position.
    /// </summary>
    protected void setPackageCells()
    {
        buttonsData = new List<ListScroller_ButtonData>();
        packageCellsSlides.Clear();
        packageCells.Clear();

        // Float division rounds partial pages up: 10 packages give CeilToInt(2.5) = 3 pages.
        for (int i = 0; i < Mathf.CeilToInt(packagesDatas.Count / 4f); i++)
        {
            ListScroller_ButtonData _buttonData = new ListScroller_ButtonData(i + "");

            buttonsData.Add(_buttonData);
        }

        drawSlideListScroller.AcceptCreateButtons(buttonsData, false, 0, true);
        drawSlideListScroller.AcceptFocusButtonImmediately(0);

		List<ListScroller_Button> _buttons = drawSlideListScroller.GetButtons();

		for (int b = 0; b < _buttons.Count; b++) 
        {
            packageCellsSlides.Add(_buttons[b].GetComponent<DrawPackageCellsSlide>());

			for (int j = 0; j < packageCellsSlides [b].DrawPackageCells.Count; j++) 
			{
				packageCells.Add (packageCellsSlides [b].DrawPackageCells [j]);
                // Every slot starts hidden; only slots that receive a package are shown again
                // below.
                packageCells[packageCells.Count - 1].gameObject.SetActive(false);
			}
		}

        // The dictionary's enumeration order decides which cell each package lands in.
        List<string> _keyList = new List<string>(packagesDatas.Keys);

        for (int i = 0; i < _keyList.Count; i++)
        {
            Dictionary<string, object> _pkgData = (Dictionary<string, object>)packagesDatas[_keyList[i]];
            string _iconPath = (string)_pkgData["icon"];

			// Images 0 to 2 take the icon, the grade sprite and the currency icon, with grade and
			// currency parsed from strings into enums; the title is the localized package key, not
			// a field of the data.
			UIResourceManager.SetImageSprite (_iconPath, packageCells [i].ThumbnailImgs [0], true);
			packageCells [i].ThumbnailImgs [1].sprite = UIResourceManager.GetPackageGradeSprite (Util.ParseTo<StoreDataManager.PackageGrade> ((string)_pkgData ["grade"]));
			packageCells [i].ThumbnailImgs [2].sprite = UIResourceManager.GetCurrencyIcon (Util.ParseTo<StoreDataManager.Currency> ((string)_pkgData ["currency"]));
			packageCells [i].Txts [0].text = TwitchyDynamicLocalizer.Get (_keyList [i]);
			packageCells [i].Txts [1].text = _pkgData ["cost"].ToString ();

			// Declared per iteration so each click handler keeps its own package's groupId instead
			// of the last one.
			string partsTypeCache = (string)_pkgData ["groupId"];
			packageCells [i].gameObject.SetActive (true);
			packageCells[i].WdBtns [0].onClick += (_go) => 
				{
					handleOnPackageCellSelect (partsTypeCache);
				};
        }

        if (buttonsData.Count <= 4)
        {
            internalButtonAry[0][0].TwitchyAnimations[0].RequestedStateIndex = 0;
            internalButtonAry[0][1].TwitchyAnimations[0].RequestedStateIndex = 0;
        }
	}

	/// <summary>
	/// Recursively activates the cell at k for packIds[k] and wires its click to that package's
	/// groupId, then moves on to k + 1; once k reaches packIds.Count it calls callback if one is
	/// given.
	/// </summary>
	void LoadPagkage(int k, List<string> packIds, System.Action callback)
	{
		if (k < packIds.Count) 
		{
			Dictionary<string, object> _pkgData = (Dictionary<string, object>)packagesDatas[packIds [k]];

			string partsTypeCache = (string)_pkgData ["groupId"];
			packageCells [k].gameObject.SetActive (true);
			packageCells[k].WdBtns [0].onClick += (_go) => 
				{
					handleOnPackageCellSelect (partsTypeCache);
				};

			LoadPagkage (k + 1, packIds, callback);
		}
		else
		{
			if (callback != null)
			{
				callback ();
			}
		}
	}

    #endregion

    protected override void SetInternalBtns()
    {
        internalButtonAry[0].onSubBtnClicked += handleOnClickArrowBtns;

        base.SetInternalBtns();
    }

	protected override void Set ()
	{
		for (int i = 0; i < packageCellList.Count; i++) 
		{
			textDict.Add(packageCellList [i].ButtonTxt, packageCellList [i].ButtonTxt.text);
		}

		base.Set ();
	}

    #region PUBLIC_FUNCTION

    /// <summary>
    /// Activates the scroller, stores the data, gives the scroller the front canvas and subscribes
    /// to focus changes before building the cells.
    /// </summary>
    public void SetPartsData(Dictionary<string, object> _packagesDatas)
    {
        drawSlideListScroller.gameObject.SetActive(true);

        packagesDatas = _packagesDatas;

		drawSlideListScroller.Can = MainUIController.Instance.FrontUICanvas;
		drawSlideListScroller.onButtonFocused += handleOnListScrollerButtonFocused;

		setPackageCells ();
    }

    #endregion

    #region UNITY_ENTRY_POINT

    protected void Awake()
	{
		drawSlideListScroller.gameObject.SetActive(false);
	}

    #endregion

    #region TRANSITION_PROCESS

    /// <summary>
    /// Raises each sub-button to state 1 unless focus is on the page at its end, then queues each
    /// cell's first animation on layer 0 before the base animation runs.
    /// </summary>
    public override void PlayViewEnterAnimation (System.Action _callback)
	{
		ReportSet ();

        if (drawSlideListScroller.CurrentFocusRealButtonIndex != 0)
            internalButtonAry[0][0].TwitchyAnimations[0].RequestedStateIndex = 1;
        
		if (drawSlideListScroller.CurrentFocusRealButtonIndex != drawSlideListScroller.GetButtons().Count - 1)
            internalButtonAry[0][1].TwitchyAnimations[0].RequestedStateIndex = 1;

		for (int i = 0; i < packageCells.Count; i++) 
		{
			this.panelChangeAnimationController.LayeredAnimations.AcceptLayerAddCell (0, packageCells[i].Anims [0]);
		}

		base.PlayViewEnterAnimation (_callback);
	}

	/// <summary>
	/// With no scroller buttons or clones the callback is invoked right here; sub-buttons in state
	/// 1 are reset to 0.
	/// </summary>
	public override void PlayViewLeaveAnimation (System.Action _callback)
	{
        if (drawSlideListScroller.GetButtonsAndClones() == null || drawSlideListScroller.GetButtonsAndClones().Count <= 0)
        {
            if (_callback != null)
                _callback();
        }

        if (internalButtonAry[0][0].TwitchyAnimations[0].RequestedStateIndex == 1)
        {
            internalButtonAry[0][0].TwitchyAnimations[0].RequestedStateIndex = 0;
        }

        if (internalButtonAry[0][1].TwitchyAnimations[0].RequestedStateIndex == 1)
        {
            internalButtonAry[0][1].TwitchyAnimations[0].RequestedStateIndex = 0;
        }

        base.PlayViewLeaveAnimation (_callback);
	}

    #endregion
}
