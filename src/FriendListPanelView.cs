/*
 * Builds a four-tab social panel: tab 0 shows pending requests and friends, tab 1 ranked players,
 * tab 2 top players and tab 3 top guilds. Start calls SetData, which builds every friend cell at
 * once and reads each list's total, and then MoveToFriendTab. The other tabs fill in batches,
 * first when they are opened and again when scrolling brings the end of their list into view. Each
 * loader stores its container's animation controller in currentContentContainerAnimController.
 * RunShowButtonAnimation later reveals the cells of that controller and clears the field.
 * ChangeTab hides the old tab, shows the new one and starts its first load.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Twitchy;
using Twitchy.UI;
using Twitchy.Animation;
using Twitchy.Math;
using VP = TwitchyBind.ValueProvider;
using UI = UnityEngine.UI;

public class FriendListPanelView : UIPanelView
{
    /// <summary>
    /// Upper bound on the cells created by one batch load; the last batch shrinks to whatever
    /// remains of the total.
    /// </summary>
    [SerializeField]
    protected int dataToLoadNumPerBatch = 15;
    /// <summary>
    /// Scrolling loads the next batch when the last visible cell is fewer than this many places
    /// from the end: with 5, a visible fifth-last cell (4 places from the end) loads more, but a
    /// sixth-last cell does not.
    /// </summary>
    [SerializeField]
    protected int cellUnreadBeforeRead = 5;
	/// <summary>
	/// Index into tabbedFolderContent of the shown tab; ChangeTab updates it only after the old
	/// tab's hide animation has finished.
	/// </summary>
	protected int currentTabNo;
	/// <summary>
	/// Totals come from SetData; the loaded counters only grow, and each loader stops once its
	/// counter reaches the matching total.
	/// </summary>
	protected int rankedPlayerTotalNum;
	protected int topPlayerTotalNum;
	protected int topGuildTotalNum;
	protected int rankedPlayerLoadedNum;
	protected int topPlayerLoadedNum;
	protected int topGuildLoadedNum;
	/// <summary>
	/// Set by the first load of each tab, so opening the tab again shows it without adding another
	/// batch.
	/// </summary>
	protected bool isFriendDataFirstBatchLoaded;
	protected bool isRankedPlayerFirstBatchLoaded;
	protected bool isTopPlayerFirstBatchLoaded;
	protected bool isTopGuildFirstBatchLoaded;
	/// <summary>
	/// Hand-off between a loader and RunShowButtonAnimation: the loader stores the controller of
	/// the container it just filled, and RunShowButtonAnimation plays it and sets this back to
	/// null, so each fill is revealed once.
	/// </summary>
	protected TwitchyAnimationController currentContentContainerAnimController;
    [SerializeField]
    protected UITabbedFolderSeperate tabbedFolder;
    /// <summary>
    /// Indexed by tab: 0 friends, 1 ranked players, 2 top players, 3 top guilds.
    /// ContentScrollerContainer[0] is always the cell parent, and its parent carries the ScrollRect
    /// and the RectTransform used as the visible area.
    /// </summary>
    [SerializeField]
    protected UITabbedFolderContent[] tabbedFolderContent;
    [SerializeField]
    protected FriendCell FriendCellPrefeb;
    [SerializeField]
    protected RankCell RankCellPrefab;
    [SerializeField]
    protected TopPlayerCell topPlayerCellPrefab;
    [SerializeField]
    protected TopGuildCell topGuildCellPrefab;
    [SerializeField]
    protected FriendListPanel_LoadButton pfb_loadBtn;
    [SerializeField]
    protected GameObject pfb_emptySpace;
	/// <summary>
	/// All five lists are null until SetData runs; the loaders append to them and use their Count
	/// to number cells.
	/// </summary>
	protected List<FriendCell> friendCells;
	protected List<FriendCell> pendingFriendCells;
	protected List<RankCell> rankCells;
	protected List<TopPlayerCell> topPlayerCells;
	protected List<TopGuildCell> topGuildCells;

    public List<FriendCell> FriendCells
    {
        get
        {
            return friendCells;
        }
    }
    public List<FriendCell> PendingFriendCells
    {
        get
        {
            return pendingFriendCells;
        }
    }
    public List<RankCell> RankCells
    {
        get
        {
            return rankCells;
        }
    }
    public List<TopPlayerCell> TopPlayerCells
    {
        get
        {
            return topPlayerCells;
        }
    }
    public List<TopGuildCell> TopGuildCells
    {
        get
        {
            return topGuildCells;
        }
    }


    /// <summary>
    /// SetParent keeps the world scale by default, so under a scaled canvas the cell would get an
    /// odd local scale. Resetting it to one lets the cell take its parent's scale; the three
    /// methods below do the same for the other tabs.
    /// </summary>
    protected void AddCellToFriendTabContent(FriendCell _friendCell)
    {
        _friendCell.transform.SetParent(tabbedFolderContent[0].ContentScrollerContainer[0].transform);
        _friendCell.transform.localScale = Vector3.one;
    }
    protected void AddCellToRankTabContent(GameObject _cell)
    {
        _cell.transform.SetParent(tabbedFolderContent[1].ContentScrollerContainer[0].transform);
        _cell.transform.localScale = Vector3.one;
    }
    protected void AddCellToTopPlayerTabContent(GameObject _cell)
    {
        _cell.transform.SetParent(tabbedFolderContent[2].ContentScrollerContainer[0].transform);
        _cell.transform.localScale = Vector3.one;
    }
    protected void AddCellToTopGuildTabContent(GameObject _cell)
    {
        _cell.transform.SetParent(tabbedFolderContent[3].ContentScrollerContainer[0].transform);
        _cell.transform.localScale = Vector3.one;
    }

	/// <summary>
	/// Each call instantiates a fresh, unparented cell for every friend of the player; SetData
	/// parents them.
	/// </summary>
	protected List<FriendCell> RetrieveFriendCells()
	{
		var rst = new List<FriendCell>();

        foreach(PlayerData playerData in PlayerData.MyPlayer.Friends)
        {
            FriendCell newCell = GameObject.Instantiate(FriendCellPrefeb) as FriendCell;
            newCell.AcceptSetData(playerData);

            rst.Add(newCell);
        }

		return rst;
	}
	/// <summary>
	/// Same as RetrieveFriendCells, but it reads the pending requests and switches each cell to the
	/// Pending state.
	/// </summary>
	protected List<FriendCell> RetrievePendingFriendCells()
	{
		var rst = new List<FriendCell>();
        
        foreach (PlayerData playerData in PlayerData.MyPlayer.PendingFriends)
        {
            FriendCell newCell = GameObject.Instantiate(FriendCellPrefeb) as FriendCell;
            newCell.AcceptSetData(playerData);

			newCell.CurrentState = FriendCell.State.Pending;
            rst.Add(newCell);
        }

        return rst;
	}
    /// <summary>
    /// Creates the next batch of ranked-player cells under tab 1 and refills the tab's controller
    /// with this batch only, so slot i holds the i-th new cell, not the i-th cell overall.
    /// </summary>
    protected void LoadRankedPlayerDataBatch()
    {
       int dataToLoadNum = dataToLoadNumPerBatch;

       // Clamps the batch to what is left: with 15 per batch, 30 loaded and 40 in total, 30 + 15 >
       // 40 gives 10; with 40 loaded it gives 0 and the method returns.
       if (rankedPlayerLoadedNum + dataToLoadNumPerBatch > rankedPlayerTotalNum)
       {
           dataToLoadNum = rankedPlayerTotalNum - rankedPlayerLoadedNum;

           if (dataToLoadNum <= 0)
               return;
       }

       var playerDataList = PlayerData.AcceptRetrieveRankedPlayerData(rankedPlayerLoadedNum, dataToLoadNum);

       // Advances by the number of rows returned rather than the number requested, so the next
       // offset follows what was actually loaded.
       rankedPlayerLoadedNum += playerDataList.Count;

       currentContentContainerAnimController = tabbedFolderContent[1].ContentScrollerContainer[0].GetComponent<TwitchyAnimationController>();
	   // Clearing the slots first keeps cells from earlier batches out of this reveal.
	   currentContentContainerAnimController.LayeredAnimations.AcceptRemoveAllAnims();
       for (int i = 0; i < playerDataList.Count; i++)
       {
           RankCell newCell = GameObject.Instantiate(RankCellPrefab) as RankCell;
           newCell.AcceptSetData(playerDataList[i]);
           RankCells.Add(newCell);

           // Numbers run from 1 across all batches, because the count already includes the cell
           // just added.
           newCell.CellNo = RankCells.Count;

           AddCellToRankTabContent(newCell.gameObject);

           currentContentContainerAnimController.LayeredAnimations[i, 0] = RankCells[RankCells.Count - 1].GetComponent<TwitchyCustomLinearAnimation>();
       }

       // Puts the controller at state 0; RunShowButtonAnimation later requests state 1 on it.
       currentContentContainerAnimController.CurrentStateIndex = 0;

       isRankedPlayerFirstBatchLoaded = true;

       // More rows remain, so a scroll listener is installed. It replaces the one from the
       // previous batch, and no new listener is added after the final batch.
       if (rankedPlayerLoadedNum < rankedPlayerTotalNum)
       {
           var scrollerComponent = tabbedFolderContent[1].ContentScrollerContainer[0].transform.parent.GetComponent<UI.ScrollRect>();
           scrollerComponent.onValueChanged.RemoveAllListeners();
           scrollerComponent.onValueChanged.AddListener(_vector =>
           {
               // GetWorldCorners fills the corners as bottom-left, top-left, top-right,
               // bottom-right, so [0] and [2] bound the viewport and each cell in the visibility
               // test.
               Vector3[] canvasVectors = new Vector3[4];
               tabbedFolderContent[1].ContentScrollerContainer[0].transform.parent.GetComponent<RectTransform>().GetWorldCorners(canvasVectors);

               Vector3[] cellVectors = new Vector3[4];

               // Scans backwards to the last cell in view. If that cell lies within
               // cellUnreadBeforeRead of the end, another batch loads; otherwise the loop stops.
               // With 15 cells and cell 11 in view, 15 - 11 - 1 = 3 < 5, so more cells load.
               for (int i = RankCells.Count - 1; i >= 0; i--)
               {
                   RankCells[i].Rect.GetWorldCorners(cellVectors);

                   if (Twitchy.Math.VectorCollection.IsSeeable(
                       canvasVectors[0], canvasVectors[2],
                       cellVectors[0], cellVectors[2]))
                   {
                       if ((RankCells.Count - i - 1) < cellUnreadBeforeRead)
                       { 
                           LoadRankedPlayerDataBatch();
						   
						   // The reveal is delayed one frame so the layout can position the new
						   // cells before their corners are measured.
						   StartCoroutine(RunShowButtonAnimationAfterWaitOneFrame());
                       }
                       else
                           break;
                   }
               }
           });
       }
    }
    /// <summary>
    /// Same clamping and listener as LoadRankedPlayerDataBatch, for tab 2. It fetches no rows; it
    /// adds the clamped batch size to topPlayerLoadedNum and creates that many cells.
    /// </summary>
    protected void LoadTopPlayerDataBatch()
    {
       int dataToLoadNum = dataToLoadNumPerBatch;

       if (topPlayerLoadedNum + dataToLoadNumPerBatch > topPlayerTotalNum)
       {
           dataToLoadNum = topPlayerTotalNum - topPlayerLoadedNum;

           if (dataToLoadNum <= 0)
               return;
       }

       topPlayerLoadedNum += dataToLoadNum;

       currentContentContainerAnimController = tabbedFolderContent[2].ContentScrollerContainer[0].GetComponent<TwitchyAnimationController>();
	   currentContentContainerAnimController.LayeredAnimations.AcceptRemoveAllAnims();
       for (int i = 0; i < dataToLoadNum; i++)
       {
           TopPlayerCell newCell = GameObject.Instantiate(topPlayerCellPrefab) as TopPlayerCell;

           TopPlayerCells.Add(newCell);

           newCell.CellNo = TopPlayerCells.Count;

           AddCellToTopPlayerTabContent(newCell.gameObject);

           currentContentContainerAnimController.LayeredAnimations[i, 0] = TopPlayerCells[TopPlayerCells.Count - 1].GetComponent<TwitchyCustomLinearAnimation>();
       }

       currentContentContainerAnimController.CurrentStateIndex = 0;

       isTopPlayerFirstBatchLoaded = true;

       if (topPlayerLoadedNum < topPlayerTotalNum)
       {
           var scrollerComponent = tabbedFolderContent[2].ContentScrollerContainer[0].transform.parent.GetComponent<UI.ScrollRect>();
           scrollerComponent.onValueChanged.RemoveAllListeners();
           scrollerComponent.onValueChanged.AddListener(_vector =>
           {
               Vector3[] canvasVectors = new Vector3[4];
               tabbedFolderContent[2].ContentScrollerContainer[0].transform.parent.GetComponent<RectTransform>().GetWorldCorners(canvasVectors);

               Vector3[] cellVectors = new Vector3[4];

               for (int i = TopPlayerCells.Count - 1; i >= 0; i--)
               {
                   TopPlayerCells[i].Rect.GetWorldCorners(cellVectors);

                   if (Twitchy.Math.VectorCollection.IsSeeable(
                       canvasVectors[0], canvasVectors[2],
                       cellVectors[0], cellVectors[2]))
                   {
                       if ((TopPlayerCells.Count - i - 1) < cellUnreadBeforeRead)
                       { 
                           LoadTopPlayerDataBatch();
						   
						   StartCoroutine(RunShowButtonAnimationAfterWaitOneFrame());
                       }
                       else
                           break;
                   }
               }
           });
       }
    }
    /// <summary>
    /// Same batching for tab 3: it fetches guild briefings from the current offset and advances by
    /// the number of guilds returned.
    /// </summary>
    protected void LoadTopGuildDataBatch()
    {
       int dataToLoadNum = dataToLoadNumPerBatch;

       if (topGuildLoadedNum + dataToLoadNumPerBatch > topGuildTotalNum)
       {
           dataToLoadNum = topGuildTotalNum - topGuildLoadedNum;

           if (dataToLoadNum <= 0)
               return;
       }

       var guildDataList = GuildData.AcceptLoadGuildsBriefingData(topGuildLoadedNum, dataToLoadNum);

       topGuildLoadedNum += guildDataList.Count;

       currentContentContainerAnimController = tabbedFolderContent[3].ContentScrollerContainer[0].GetComponent<TwitchyAnimationController>();
	   currentContentContainerAnimController.LayeredAnimations.AcceptRemoveAllAnims();
       for (int i = 0; i < guildDataList.Count; i++)
       {
           TopGuildCell newCell = GameObject.Instantiate(topGuildCellPrefab) as TopGuildCell;
		   newCell.AcceptSetData(guildDataList[i]);

           TopGuildCells.Add(newCell);

           newCell.CellNo = TopGuildCells.Count;

           AddCellToTopGuildTabContent(newCell.gameObject);

           currentContentContainerAnimController.LayeredAnimations[i, 0] = TopGuildCells[TopGuildCells.Count - 1].GetComponent<TwitchyCustomLinearAnimation>();
       }

       currentContentContainerAnimController.CurrentStateIndex = 0;

       isTopGuildFirstBatchLoaded = true;

       if (topGuildLoadedNum < topGuildTotalNum)
       {
           var scrollerComponent = tabbedFolderContent[3].ContentScrollerContainer[0].transform.parent.GetComponent<UI.ScrollRect>();
           scrollerComponent.onValueChanged.RemoveAllListeners();
           scrollerComponent.onValueChanged.AddListener(_vector =>
           {
               Vector3[] canvasVectors = new Vector3[4];
               tabbedFolderContent[3].ContentScrollerContainer[0].transform.parent.GetComponent<RectTransform>().GetWorldCorners(canvasVectors);

               Vector3[] cellVectors = new Vector3[4];

               for (int i = TopGuildCells.Count - 1; i >= 0; i--)
               {
                   TopGuildCells[i].Rect.GetWorldCorners(cellVectors);

                   if (Twitchy.Math.VectorCollection.IsSeeable(
                       canvasVectors[0], canvasVectors[2],
                       cellVectors[0], cellVectors[2]))
                   {
                       if ((TopGuildCells.Count - i - 1) < cellUnreadBeforeRead)
                       { 
                           LoadTopGuildDataBatch();
						   
						   StartCoroutine(RunShowButtonAnimationAfterWaitOneFrame());
                       }
                       else
                           break;
                   }
               }
           });
       }
    }
    
    /// <summary>
    /// yield return null waits one frame, so newly parented cells get their layout before
    /// RunShowButtonAnimation checks which of them are in view.
    /// </summary>
    protected IEnumerator RunShowButtonAnimationAfterWaitOneFrame()
    {
        yield return null;
        RunShowButtonAnimation();
    }

    /// <summary>
    /// Must run before any tab loads, because it creates the lists the loaders append to and reads
    /// the totals that bound them. All friend cells are built here, pending first and numbered as
    /// one list: 2 pending and 3 friends give CellNo 1, 2, then 3, 4, 5.
    /// </summary>
    protected void SetData()
    {
		PlayerData.MyPlayer.AcceptLoadFriendData(false);
        pendingFriendCells = RetrievePendingFriendCells();
        friendCells = RetrieveFriendCells();
        rankCells = new List<RankCell>();
        topPlayerCells = new List<TopPlayerCell>();
        topGuildCells = new List<TopGuildCell>();

        int cellNo=1;
        for (int i = 0; i < PendingFriendCells.Count; i++)
        {
            PendingFriendCells[i].CellNo = cellNo++;
            AddCellToFriendTabContent(PendingFriendCells[i]);
        }
        for (int i = 0; i < FriendCells.Count; i++)
        {
            FriendCells[i].CellNo = cellNo++;
            AddCellToFriendTabContent(FriendCells[i]);
        }

        // The totals are read only here, so rows added later are not counted until SetData runs
        // again.
        rankedPlayerTotalNum = PlayerData.GetRankedPlayerDataTotalNum();
        topPlayerTotalNum = PlayerData.GetTopPlayerDataTotalNum();
        topGuildTotalNum = GuildData.GetRankedPlayerDataTotalNum();
    }
    /// <summary>
    /// Puts pending cells in slots 0 to P-1 and friends after them, matching the order the cells
    /// were parented; this happens only on the first call.
    /// </summary>
    protected void MoveToFriendTab()
    {
		if (!isFriendDataFirstBatchLoaded)
		{
			currentContentContainerAnimController = tabbedFolderContent[0].ContentScrollerContainer[0].GetComponent<TwitchyAnimationController>();
			for (int i = 0; i < PendingFriendCells.Count; i++)
			{
				currentContentContainerAnimController.LayeredAnimations[i, 0] = PendingFriendCells[i].GetComponent<TwitchyCustomLinearAnimation>();
			}
			for (int i = 0; i < FriendCells.Count; i++)
			{
				currentContentContainerAnimController.LayeredAnimations[i + PendingFriendCells.Count, 0] = FriendCells[i].GetComponent<TwitchyCustomLinearAnimation>();
			}
			currentContentContainerAnimController.CurrentStateIndex = 0;
			isFriendDataFirstBatchLoaded = true;
		}
    }
    /// <summary>
    /// Loads the first batch once; later visits rely on the scroll listener for more cells.
    /// </summary>
    protected void MoveToRankTab()
    {
        if (!isRankedPlayerFirstBatchLoaded)
        {
            LoadRankedPlayerDataBatch();
            isRankedPlayerFirstBatchLoaded = true;
        }
    }
    protected void MoveToTopPlayerTab()
    {
        if (!isTopPlayerFirstBatchLoaded)
        {
            LoadTopPlayerDataBatch();
            isTopPlayerFirstBatchLoaded = true;
        }
    }
    protected void MoveToTopGuildTab()
    {
        if (!isTopGuildFirstBatchLoaded)
        {
            LoadTopGuildDataBatch();
            isTopGuildFirstBatchLoaded = true;
        }
    }


    /// <summary>
    /// Cells are tested in slot order. Those in view before the first cell that is out of view stay
    /// in the controller. From that cell on, every cell is set straight to state 1 and removed from
    /// its slot. The controller is then asked for state 1 and the field is cleared, so a second
    /// call does nothing.
    /// </summary>
    protected void RunShowButtonAnimation()
    {
        if (currentContentContainerAnimController != null)
        {
            var tmpAnimController = currentContentContainerAnimController;

            Vector3[] canvasVectors = new Vector3[4];
            tmpAnimController.transform.parent.GetComponent<RectTransform>().GetWorldCorners(canvasVectors);

            Vector3[] cellVectors = new Vector3[4];

            bool hitPoint = false;
            // Example: if slots 0 to 3 are in view and slot 4 is not, slots 0 to 3 stay. Slot 4
            // and every later slot are set to 1 and cleared, even one back in view, because
            // hitPoint stays true.
            for (int i = 0; i < tmpAnimController.LayeredAnimations.GetTotalCellNum(); i++)
            {
                (tmpAnimController.LayeredAnimations[i] as TwitchyCustomLinearAnimation).AnimatedGO.transform.parent.GetComponent<RectTransform>().GetWorldCorners(cellVectors);

                if (!hitPoint && Twitchy.Math.VectorCollection.IsSeeableDebug(
                    canvasVectors[0], canvasVectors[2],
                    cellVectors[0], cellVectors[2]))
                    continue;
                else
                {
                    tmpAnimController.LayeredAnimations[i].CurrentStateIndex = 1;
                    tmpAnimController.LayeredAnimations[i] = null;

                    hitPoint = true;
                }
            }

            tmpAnimController.AcceptSetRequestedStateIndex(1, () =>
            {
            });

            currentContentContainerAnimController = null;
        }
    }

    /// <summary>
    /// Plays the click sound, then requests state 0 on the current tab. The new tab appears only in
    /// that request's callback, where currentTabNo still names the old tab until its last line.
    /// </summary>
    protected void ChangeTab(int _tabNo)
    {
        AudioManager.PlaySFX(AudioManager.SFXEnum.GeneralBtnClick);
        tabbedFolderContent[currentTabNo].GetComponent<TwitchyAnimationController>().AcceptSetRequestedStateIndex(0, () =>
        {
            tabbedFolderContent[currentTabNo].gameObject.GetComponent<TwitchyGOEnableChanger>().CurrentStateIndex = _tabNo;
            tabbedFolderContent[_tabNo].gameObject.GetComponent<TwitchyGOEnableChanger>().CurrentStateIndex = _tabNo;

			// The new tab starts at state 0 and state 1 is requested. When that request completes,
			// RunShowButtonAnimation reveals the controller left by the Move call below.
			var _animController = tabbedFolderContent[_tabNo].GetComponent<TwitchyAnimationController>();
			_animController.CurrentStateIndex = 0;
			_animController.AcceptSetRequestedStateIndex(1,()=>
			{	
				RunShowButtonAnimation();
			});
            tabbedFolderContent[_tabNo].ContentScrollerContainer[0].GetComponent<UnityEngine.UI.GridLayoutGroup>().enabled = true;
            tabbedFolderContent[_tabNo].ContentScrollerContainer[0].GetComponent<UnityEngine.UI.ContentSizeFitter>().verticalFit = UnityEngine.UI.ContentSizeFitter.FitMode.MinSize;

            // Any index above 2 falls through to the top-guild tab.
            if (_tabNo == 0)
                MoveToFriendTab();
            else if (_tabNo == 1)
                MoveToRankTab();
            else if (_tabNo == 2)
                MoveToTopPlayerTab();
            else
                MoveToTopGuildTab();
            
            currentTabNo = _tabNo;
        }, true);
    }
    /// <summary>
    /// Highlights the clicked tab's button with state 1, sets every other button to 0, then
    /// switches tabs.
    /// </summary>
    protected void OnClickTab(int _tabNo)
    {
        for (int i = 0; i < internalButtonAry.Length; i++)
        {
            if (i == _tabNo)
                internalButtonAry[i].TwitchyChangerAry[0].CurrentStateIndex = 1;
            else
                internalButtonAry[i].TwitchyChangerAry[0].CurrentStateIndex = 0;
        }
        ChangeTab(_tabNo);
    }

	/// <summary>
	/// Starts on tab 0 with its button highlighted. Each handler captures its own copy of i: a
	/// for-loop variable is shared by all iterations, so without i_copy every button would pass
	/// internalButtonAry.Length.
	/// </summary>
	protected override void Set()
	{
        currentTabNo = 0;
        internalButtonAry[currentTabNo].TwitchyChangerAry[0].CurrentStateIndex = 1;
        for (int i = 0; i < internalButtonAry.Length; i++)
        {
            int i_copy = i;
            internalButtonAry[i].onClick = _go =>
            {
                OnClickTab(i_copy);
            };
        }
		
		base.Set();
	}
    protected override void OnEnable()
    {
        base.OnEnable();
    }
    protected override void OnDisable()
    {
        base.OnDisable();
    }


    /// <summary>
    /// SetData must come before MoveToFriendTab, which reads the friend lists that SetData builds.
    /// </summary>
    void Start()
    {
        SetData();


        MoveToFriendTab();
    }

    /// <summary>
    /// Wraps the caller's callback: when the base calls it back, the original callback runs first,
    /// and then RunShowButtonAnimation reveals the controller left by the last load, such as the
    /// friend tab prepared in Start.
    /// </summary>
    public override void PlayViewEnterAnimation(Action callback)
    {
        Action newCallback = () =>
        {
            if (callback != null)
                callback();

            RunShowButtonAnimation();
        };
        base.PlayViewEnterAnimation(newCallback);
    }
}
