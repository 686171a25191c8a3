/*
 * Keeps one live controller that loads UI panel prefabs from Resources, parents them under the
 * front view root and tracks them by PanelViewID, both in a map and in an insertion-order list. In
 * Awake, Set turns the serialized Page list into a PageEnum-to-panel-ID map, which nested
 * ChangePanelSubmission objects read. Each submission registers itself as the static pending
 * change and waits while named blockers exist. It then plays leave animations for the leaving
 * panels and the title or menu pair, and finally runs ExecuteCurrent. That step destroys or hides
 * the leaving panels, adds entering panels or sends an event to the UI state machine, raises
 * static and cover panels, and counts enter animations before its callback. Calls that touch the
 * menu shortcut wait until SetMenuShortcut has run.
 */
using UnityEngine;
using System.Collections.Generic;
using Twitchy.Iterators;

public class MainUIController :  MonoBehaviour
{
	/// <summary>
	/// Holds the single instance. Awake destroys the previous holder's GameObject before replacing
	/// it.
	/// </summary>
	private static MainUIController _inst;
	
	#region .:Serialized:.
	[SerializeField] 
	[HideInInspector] 
	protected List<Page> pages = new List<Page>();
	
	[SerializeField]
	[HideInInspector]
	protected GroupStateDictionary groupStateDict = new GroupStateDictionary();
	
	[SerializeField]
	protected string panelsPrefabsPath ="Prefabs/UI/PanelView/";
	
	[SerializeField]
	private Dictionary<PanelViewID, UIPanelView> viewInCanvas = new Dictionary<PanelViewID, UIPanelView>();
	
	[SerializeField] 
	private List<PanelViewID> viewSequence = new List<PanelViewID>();
	
	[SerializeField]
	protected List<PanelViewID> staticPanelsIDs = new List<PanelViewID>();
	
	[SerializeField]
	protected List<PanelViewID> coverPanelsIDs = new List<PanelViewID>();
	
	#endregion
	
	#region .:Members:.
	public List<Page> Pages {
		get {
			return pages;
		}
	}
	
	public Dictionary<PageEnum, List<PanelViewID>> PageDetails { get { return pageDetails; } }
	/// <summary>
	/// Null until Set runs in Awake. Submissions index it directly, so a missing page key throws
	/// KeyNotFoundException.
	/// </summary>
	protected Dictionary<PageEnum, List<PanelViewID>> pageDetails;
	public GroupStateDictionary GroupStateDict { get { return groupStateDict; } }
	
	public float PixelRatio
	{
		get { return pixelRatio; }
	}
	/// <summary>
	/// World units per screen pixel of the front canvas camera, computed once in Set.
	/// </summary>
	protected float pixelRatio;
	/// <summary>
	/// Stays false until SetMenuShortcut runs. Until then, the menuView calls that check it
	/// silently do nothing.
	/// </summary>
	private bool isMainMenuReady;
	private bool isPlayerInfoReady;
	
	
	public  RaceGroupEnum CurrentDisplayedRaceGroup { 
		get { return currentDisplayedRaceGroup; } 
		// Only Act, Event and Pvp change the ticket type. Any other group is stored and the ticket
		// type is left as it was.
		set { 
			currentDisplayedRaceGroup = value;
			// Needs the PlayerInfo panel to exist already; otherwise GetPanelView returns null and
			// the calls below throw.
			PlayerInfoBar player = (PlayerInfoBar)Instance.GetPanelView(PanelViewID.PlayerInfo);
			
			if( currentDisplayedRaceGroup == RaceGroupEnum.Act )
			{
				player.ChangeTicketType( TicketTimer.TicketTypeEnum.Stamina );
			}
			else if( currentDisplayedRaceGroup == RaceGroupEnum.Event )
			{
				player.ChangeTicketType( TicketTimer.TicketTypeEnum.EventKey );
			}
			else if( currentDisplayedRaceGroup == RaceGroupEnum.Pvp )
			{
				player.ChangeTicketType( TicketTimer.TicketTypeEnum.PVCTicket );
			}
			
		} 
	}
	
	protected RaceGroupEnum currentDisplayedRaceGroup;
	#endregion
	
	#region .:Properties:.
	public static MainUIController Instance
	{
		get { return _inst; }
	}
	
	/// <summary>
	/// While this is false, HandleOnClickBackButton returns at once.
	/// </summary>
	public bool TutorialDone
	{
		get { return tutorialDone; }
		set { tutorialDone = value; }
	}
	
	/// <summary>
	/// Receives the event names that event-type submissions send in execute.
	/// </summary>
	public PlayMakerFSM UIFsm { get { return uiFsm; } }
	[SerializeField] 
	private PlayMakerFSM uiFsm;
	
	public Canvas FrontUICanvas { get { return frontUICanvas; } }
	[SerializeField] 
	private Canvas frontUICanvas;
	
	public Canvas BackUICanvas { get { return backUICanvas; } }
	[SerializeField] 
	private Canvas backUICanvas;
	
	public RectTransform FrontViewRoot { get { return frontViewRoot; } }
	[SerializeField] 
	private RectTransform frontViewRoot;
	
	public RectTransform BackViewRoot { get { return backViewRoot; } }
	[SerializeField] 
	private RectTransform backViewRoot;
	
	public Twitchy.TwitchySwinger MainCameraSwinger { get { return mainCameraSwinger; } }
	[SerializeField] 
	private Twitchy.TwitchySwinger mainCameraSwinger;
	
	public Camera Main3DCamera { get { return main3DCamera; } }
	[SerializeField]
	private Camera main3DCamera;
	
	/// <summary>
	/// Exposes the highlight3DCamera field declared further below.
	/// </summary>
	public Camera Highlight3DCamera { get { return highlight3DCamera; } }
	
	public Light MenuLight { get { return menuLight; } }
	[SerializeField]
	private Light menuLight;
	
	
	[SerializeField]
	private Camera highlight3DCamera;
	
	public FrontUIController FrontUIController { get { return frontUIController; } }
	
	public UIBackgroundController BackgroundController { get { return backgroundController; } }
	
	[SerializeField]
	private FrontUIController frontUIController;
	
	[SerializeField]
	private UIBackgroundController backgroundController;
	#endregion
	
	/// <summary>
	/// Assigned only by SetMenuShortcut and destroyed in OnDestroy along with this controller.
	/// </summary>
	protected MenuShortcut menuView;	
	
	public bool IsTitleUsedCurrently
	{
		// Returns false before the menu is ready. Submissions add a title animation to their
		// counts only when this is true, so they never wait on a callback that
		// AcceptRunTitleAnimation would skip.
		get { 
			if (isMainMenuReady)
				return menuView.IsTitleUsedCurrently;
			else 
				return false;
		}
	}
	
	
	
	/// <summary>
	/// Uses the indexer, so an ID that is not live throws KeyNotFoundException. The result keeps
	/// the order of the input list.
	/// </summary>
	public List<UIPanelView> GetPanelList(List<PanelViewID> _panelsIDs)
	{
		List<UIPanelView> panels = new List<UIPanelView>();
		for(int i = 0; i < _panelsIDs.Count; ++i)
		{
			panels.Add(viewInCanvas[ _panelsIDs[i] ]);
		}
		return panels;
	}
	
	public string TitleBoxString
	{
		// Unlike IsTitleUsedCurrently, this reads menuView without checking isMainMenuReady, so
		// SetMenuShortcut must have run first.
		get{ 
			return menuView.TitleBoxString;
		}
	}
	
	public void SetAvatar(int idx, bool visiable)
	{
		BackgroundController.SetAvatar(idx, visiable);
	}
	
	/// <summary>
	/// Two-argument form of SetMenuTitle, which always animates.
	/// </summary>
	public void PMSetMenuTitle(string title, bool visible)
	{
		SetMenuTitle(title, visible);
	}
	
	bool tutorialDone = false;
	
	public void SetMenuTitle(string title, bool visible, bool runAnim = true)
	{
		if (isMainMenuReady)
			menuView.SetTitle(title, visible, runAnim);
	}
	
	public void SetShortcutVisible( bool isVisible )
	{
		if ( isMainMenuReady )
			menuView.SetShortcutVisible( isVisible );
	}
	
	public void SetBackButtonVisible( bool visible )
	{
		if ( isMainMenuReady )
			menuView.SetBackButtonVisible( visible );
	}
	
	/// <summary>
	/// Wrappers without a callback, so they can be called with no arguments.
	/// </summary>
	public void ShowMenuPairMiniAction()
	{
		ShowMenuPair( null );
	}
	
	public void HideMenuPairMiniAction()
	{
		HideMenuPair( null );
	}
	
	
	/// <summary>
	/// The counter starts at 2: one completion from the menu and one from PlayerInfo. The callback
	/// runs only on the second completion. Both objects are activated before their enter animations
	/// start, and the PlayerInfo panel must already be live.
	/// </summary>
	public void ShowMenuPair(System.Action _callback)
	{
		int check = 2;
		System.Action pairCallbackCheck = delegate()
		{
			--check;
			if(check <= 0)
			{
				if( _callback!=null ) _callback();
			}
		};
		
		menuView.gameObject.SetActive(true);
		menuView.PlayViewEnterAnimation(pairCallbackCheck);
		UIPanelView playerInfo = GetPanelView(PanelViewID.PlayerInfo);
		playerInfo.gameObject.SetActive(true);
		playerInfo.PlayViewEnterAnimation(pairCallbackCheck);
	}
	
	/// <summary>
	/// The same two-completion count. Both objects are deactivated only after both leave animations
	/// report back, and the callback runs before that deactivation. playLeave passes its own
	/// counter here for the HideMenuPair flag.
	/// </summary>
	public void HideMenuPair(System.Action _callback)
	{
		UIPanelView playerInfo = GetPanelView(PanelViewID.PlayerInfo);
		int check = 2;
		System.Action pairCallbackCheck = delegate()
		{
			--check;
			if(check <= 0)
			{
				if(_callback != null) _callback();
				menuView.gameObject.SetActive(false);
				playerInfo.gameObject.SetActive(false);
			}
		};
		
		menuView.PlayViewLeaveAnimation(pairCallbackCheck);
		playerInfo.PlayViewLeaveAnimation(pairCallbackCheck);
	}
	
	/// <summary>
	/// Casts without a range check, so the enum's numeric values are part of this call's contract.
	/// </summary>
	public UIPanelView AddPanelView(int id)
	{
		return AddPanelView( (PanelViewID)id );
	}
	
	public UIPanelView AddPanelView(PanelViewID id)
	{
		return AddPanelView(id, false, null);
	}
	
	
	/// <summary>
	/// Always plays the enter animation. The callback receives the panel when it finishes.
	/// </summary>
	public UIPanelView AddPanelView(PanelViewID id, System.Action<UIPanelView> callback)
	{
		return AddPanelView(id, true , callback);
	}
	
	public UIPanelView AddPanelView(PanelViewID id, bool _isPlayEnterPanelAnimation)
	{
		return AddPanelView(id, _isPlayEnterPanelAnimation, null);
	}
	
	
	/// <summary>
	/// Has two paths. A known ID reuses its instance, and an unknown one is loaded from Resources.
	/// Both paths raise onPanelViewAdded. Only the load path records the panel in viewSequence and
	/// the static and cover lists, so each ID appears there at most once until it is destroyed.
	/// </summary>
	protected UIPanelView AddPanelView(PanelViewID id, bool _isPlayEnterPanelAnimation, System.Action<UIPanelView> callback)
	{
		if(viewInCanvas.ContainsKey(id))
		{
			// player's persistent state requires the UI run some recovery actions after the app was turned off and on again.
			// In our code, it needs to check if there's a previously hidden panel and the new page for replacing it has the same panel
			// in page's panel list. 
			if(!viewInCanvas[id].gameObject.activeSelf)
			{
				// A panel that was only hidden is reactivated here. Its background and music are
				// reapplied because another panel may have changed them in the meantime.
				viewInCanvas[ id ].gameObject.SetActive( true );
				if(viewInCanvas[id].NeedChangeBackground && viewInCanvas[id].BackgroundSprite != null)
				{
					if(viewInCanvas[id].IsDynamicChangeBG){
						BackgroundController.SetMainBG(viewInCanvas[id].BackgroundSprite, delegate{});
					}
					else{
						BackgroundController.SetMainBG(viewInCanvas[id].BackgroundSprite);
					}
				}	
				
				if(viewInCanvas[id].NeedChangeBackgroundMusic && AudioManager.CurrentBGMEnum != viewInCanvas[id].BGM)
				{
					// This path always loops the music, while the load path below uses
					// NeedLoopBackgroundMusic.
					AudioManager.ChangeBGM(viewInCanvas[id].BGM, true);
				}
			}
		
			// A panel that is already active is only re-animated. Its sibling order and its place
			// in viewSequence stay the same.
			if(_isPlayEnterPanelAnimation)
			{
				if(callback!=null){
					viewInCanvas[ id ].PlayViewEnterAnimation(delegate{
						callback(viewInCanvas[id]);
					});
				}else{
					viewInCanvas[ id ].PlayViewEnterAnimation();
				}
			}
			
			if(this.onPanelViewAdded != null)
			{
				this.onPanelViewAdded(id);
			}
			return viewInCanvas[id];
		}
		else
		{
			// Returns null when no prefab exists at the path, and no event fires. execute uses the
			// result without a check, so every ID used in a page needs a prefab.
			UIPanelView view =Resources.Load(panelsPrefabsPath + id, typeof(UIPanelView)) as UIPanelView;
			if(view!=null)
			{
				UIPanelView view_in_canvas = Instantiate (view) as UIPanelView;
				// The local scale, size and position are reset after reparenting so the panel fits
				// the front root whatever transform the prefab had. The zero sizeDelta makes it
				// match the parent when its anchors stretch.
				view_in_canvas.CacheTransform.SetParent (this.frontViewRoot.transform);
				view_in_canvas.CacheTransform.localScale = Vector3.one;
				view_in_canvas.CacheTransform.sizeDelta = Vector3.zero;
				view_in_canvas.CacheTransform.localPosition = Vector3.zero;
				// The newest panel is drawn above its earlier siblings until execute raises static
				// and cover panels.
				view_in_canvas.CacheTransform.SetAsLastSibling();
				
				// The panel is registered before the background and animation steps, because those
				// steps look it up again through viewInCanvas[id].
				viewInCanvas.Add(id, view_in_canvas);
				viewSequence.Add(id);
				
				if(view_in_canvas.NeedChangeBackground && view_in_canvas.BackgroundSprite != null)
				{
					if(view_in_canvas.IsDynamicChangeBG){
						// Passing an empty delegate selects the SetMainBG overload that takes a
						// completion callback.
						BackgroundController.SetMainBG(viewInCanvas[id].BackgroundSprite, delegate{});
					}
					else{
						BackgroundController.SetMainBG(viewInCanvas[id].BackgroundSprite);
					}
				}
					
				if(view_in_canvas.NeedChangeBackgroundMusic && AudioManager.CurrentBGMEnum != view_in_canvas.BGM)
				{
					AudioManager.ChangeBGM(view_in_canvas.BGM, view_in_canvas.NeedLoopBackgroundMusic);
				}
					
				if(_isPlayEnterPanelAnimation)
				{
					if(callback!=null){
						viewInCanvas[ id ].PlayViewEnterAnimation(delegate{
							callback(viewInCanvas[id]);
						});
					}else{
						viewInCanvas[ id ].PlayViewEnterAnimation();
					}
				}
				
				// The flags are read only here, when the panel is first loaded. DestroyPanelView
				// later removes the ID from these lists.
				if(view_in_canvas.IsStaticView)
				{
					staticPanelsIDs.Add(id);
				}
				
				if(view_in_canvas.IsCoverView)
				{
					coverPanelsIDs.Add(id);
				}
				
				if(this.onPanelViewAdded != null)
				{
					this.onPanelViewAdded(id);
				}
				return view_in_canvas;
			}
			else
			{
				return null;
			}
		}	
	}
	
	/// <summary>
	/// Does nothing for an ID that is not live.
	/// </summary>
	public void MovePanelToFront(PanelViewID _id)
	{
		if(viewInCanvas.ContainsKey(_id))
		{
			viewInCanvas[_id].transform.SetAsLastSibling();
		}
	}
	
	/// <summary>
	/// Goes in list order, so the panel added to the list last ends on top.
	/// </summary>
	protected void MoveStaticPanelsToFront()
	{
		for(int i = 0; i < staticPanelsIDs.Count; ++i)
		{
			if(viewInCanvas.ContainsKey(staticPanelsIDs[i]))
			{
				viewInCanvas[staticPanelsIDs[i]].transform.SetAsLastSibling();
			}
		}
	}
	
	protected void MoveCoverPanelsToFront()
	{
		for(int i = 0; i < coverPanelsIDs.Count; ++i)
		{
			if(viewInCanvas.ContainsKey(coverPanelsIDs[i]))
			{
				viewInCanvas[coverPanelsIDs[i]].transform.SetAsLastSibling();
			}
		}
	}
	
	
	/// <summary>
	/// Checks every live panel, hidden ones included, for a running enter or leave animation.
	/// </summary>
	public bool AnyViewPlayingAnimation()
	{
		foreach(KeyValuePair<PanelViewID, UIPanelView> kv in viewInCanvas)
		{
			if(kv.Value.IsPlayingEnterPanelAnimation || kv.Value.IsPlayingLeavePanelAnimation)
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// The newest panel first gets a chance to handle the back press. If
	/// HandleOnGlobalBackButtonClick returns true, nothing else happens. Otherwise the other panels
	/// are asked in turn, and the non-static ones are gathered to close. Example: with viewSequence
	/// [PlayerInfo (static), Shop, Dialog], Dialog is asked first, then PlayerInfo and Shop, and
	/// [Shop, Dialog] leave while "MAIN_PAGE" is sent.
	/// </summary>
	public void HandleOnClickBackButton()
	{
		if( tutorialDone == false )
			return;
		
		AudioManager.PlaySFX(AudioManager.SFXEnum.GeneralBtnClick);
		
		int lastViewIndex = viewSequence.Count - 1;
		if(lastViewIndex > -1)
		{
			List<PanelViewID> closePanelIDs = new List<PanelViewID>();

			int i = lastViewIndex;
			if(viewInCanvas[viewSequence[i]].HandleOnGlobalBackButtonClick(false))
				return;
			
			for(int j = 0; j < viewInCanvas.Count - 1; ++j)
			{
				if(viewInCanvas[viewSequence[j]].HandleOnGlobalBackButtonClick(false))
					return;
			
				if(viewInCanvas[viewSequence[j]].IsStaticView)
						continue;
						
				closePanelIDs.Add(viewSequence[j]);
			}
			
			if(viewInCanvas[viewSequence[i]].IsStaticView)
			{}
			else
			{
				closePanelIDs.Add( viewSequence[i] );
			}
			
			// The constructor queues the submission itself, so the object does not need to be
			// kept.
			new ChangePanelSubmission("MAIN_PAGE", closePanelIDs);
						
		}
	}
	
	
	/// <summary>
	/// Adds the back-button listener and clears the title without animation. It marks the menu
	/// ready only after that, then hands the same shortcut to MenuPairManager.
	/// </summary>
	public void SetMenuShortcut(MenuShortcut _menuShortcut)
	{
		menuView = _menuShortcut;
		menuView.AddBackButtonListener(HandleOnClickBackButton);
		menuView.SetTitle(string.Empty, false, false);
		isMainMenuReady = true;
		MenuPairManager.SetMenuShortcut(menuView);
	}
	
	/// <summary>
	/// An orthographic size is half the view height in world units, so the ratio is
	/// 2·size/pixelHeight. Example: size 5 and pixelHeight 1000 give 0.01 units per pixel. The
	/// front canvas needs a world camera.
	/// </summary>
	protected void Set()
	{
		pixelRatio = (this.FrontUICanvas.worldCamera.orthographicSize * 2)/this.FrontUICanvas.worldCamera.pixelHeight;
		
		//Assign pages to dictionary for script to read by pageName
		pageDetails = new Dictionary<PageEnum, List<PanelViewID>>();
		for(int i=0; i<Pages.Count; i++)
		{
			pageDetails.Add(Pages[i].pageName , Pages[i].panelsIDs);
		}
	}
	
	#region public delegates
	public System.Action onPanelsAdded;
	public System.Action<PanelViewID> onPanelViewAdded;
	#endregion
	
	#region MonoBehaviour functions
	/// <summary>
	/// The old instance's whole GameObject is destroyed immediately, which also runs its OnDestroy
	/// and removes its menu shortcut. Set must run before any submission is built, because
	/// submissions read pageDetails through Instance.
	/// </summary>
	void Awake()
	{
		if(_inst != null)
			DestroyImmediate(_inst.gameObject);
		_inst = this;
		Set();
		
		// initialize Leantween for UI tween animation
		LeanTween.init();
		
		if ( UnityEngine.EventSystems.EventSystem.current != null )
		{
			// The drag threshold scales with screen density, with a minimum of 5 pixels. Example:
			// dpi 326 gives 6.52, rounded to 7. dpi 325 gives 6.5, which Math.Round's default
			// to-even rounding makes 6. dpi 160 gives 3, raised to 5. A dpi of 0 gives 5.
			float dragTh = (Screen.dpi / 50);
			UnityEngine.EventSystems.EventSystem.current.pixelDragThreshold = (int)System.Math.Max(5, System.Math.Round( dragTh  ));
		}
	}
	
	/// <summary>
	/// The menu shortcut is destroyed together with this controller.
	/// </summary>
	void OnDestroy()
	{
		if(menuView != null)
		{
			GameObject.Destroy(menuView.gameObject);
		}
	}
	#endregion
	
	
	#region UIPanel management
	/// <summary>
	/// The panel is removed from the static and cover lists according to its current flags, then
	/// destroyed and dropped from the map. The viewSequence entry is removed even if the map had no
	/// entry, and an unknown ID changes nothing.
	/// </summary>
	public void DestroyPanelView(PanelViewID id)
	{
		if(viewInCanvas.ContainsKey(id))
		{
			if(viewInCanvas[id].IsStaticView)
			{
				staticPanelsIDs.Remove(id);
			}
			
			if(viewInCanvas[id].IsCoverView)
			{
				coverPanelsIDs.Remove(id);
			}
			
			viewInCanvas[id].DestroyView();
			viewInCanvas.Remove(id);
				
		}
		
		int panelSequenceIdx = viewSequence.IndexOf(id);
		if(panelSequenceIdx< 0)return;
		
		viewSequence.RemoveAt(panelSequenceIdx);
	}
	
	/// <summary>
	/// Destroys the page's panels in list order. A page missing from PageDetails throws
	/// KeyNotFoundException.
	/// </summary>
	public void DestoryPage(PageEnum _page)
	{
		List<PanelViewID> panelToDestroy = PageDetails[_page];
		for (int i = 0; i < panelToDestroy.Count; i++)
		{
			DestroyPanelView(panelToDestroy[i]);
		}
	}
	
	/// <summary>
	/// Only toggles activity. Unlike AddPanelView, it changes no background, music, animation or
	/// order.
	/// </summary>
	public void ShowPanelView(PanelViewID id)
	{
		if(viewInCanvas.ContainsKey(id))
		{
			viewInCanvas[id].gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// A hidden panel stays in viewSequence, so the back button, ReturnToMainPage and GetLivePanels
	/// still include it.
	/// </summary>
	public void HidePanelView(PanelViewID id)
	{
		if(viewInCanvas.ContainsKey(id))
		{
			viewInCanvas[id].gameObject.SetActive(false);
		}
	}
	
	
	/// <summary>
	/// Returns null for an unknown ID instead of throwing.
	/// </summary>
	public UIPanelView GetPanelView(PanelViewID id)
	{
		if(viewInCanvas.ContainsKey(id))
		{
			return viewInCanvas[id];
		}
		return null;
	}
	#endregion
	
	public void AcceptRunTitleAnimation(bool _isEnter )
	{
		AcceptRunTitleAnimation(_isEnter, null);
	}
	
	/// <summary>
	/// Before the menu is ready, the callback is never invoked.
	/// </summary>
	public void AcceptRunTitleAnimation(bool _isEnter, Delegate.VoidDelegate _callback)
	{
		if (isMainMenuReady)
			menuView.AcceptRunTitleAnimation(_isEnter, _callback);
		
	}
	
	/// <summary>
	/// Every non-static panel in viewSequence order is closed, and "MAIN" is sent. Each ID in
	/// viewSequence must also be in the map, or GetPanelView returns null and the check throws.
	/// </summary>
	public void ReturnToMainPage()
	{
		List<PanelViewID> closePanelIDs = new List<PanelViewID>();
		
		for(int i = 0; i < viewSequence.Count; ++i)
		{
			if(GetPanelView(viewSequence[i]).IsStaticView)
				continue;
					
			closePanelIDs.Add(viewSequence[i]);
		}
		
		new ChangePanelSubmission("MAIN", closePanelIDs);
	}
	/// <summary>
	/// Works like ReturnToMainPage, but sends the caller's event name.
	/// </summary>
	public void MoveToAction(string _eventName)
	{
		List<PanelViewID> closePanelIDs = new List<PanelViewID>();
		
		for(int i = 0; i < viewSequence.Count; ++i)
		{
			if(GetPanelView(viewSequence[i]).IsStaticView)
				continue;
					
			closePanelIDs.Add(viewSequence[i]);
		}
		
		new ChangePanelSubmission(_eventName, closePanelIDs);
	}
	
	
	/// <summary>
	/// Splits viewSequence by IsStaticView, hidden panels included. true returns the static IDs and
	/// false the rest, each in viewSequence order.
	/// </summary>
	public List<PanelViewID> GetLivePanels(bool _isStatic = false)
	{
		List<PanelViewID> panelIDs = new List<PanelViewID>();
		
		for(int i = 0; i < viewSequence.Count; ++i)
		{
			if(GetPanelView(viewSequence[i]).IsStaticView)
			{
				if( _isStatic )
				{
					panelIDs.Add(viewSequence[i]);
				}
				
			}
			else
			{
				if( !_isStatic )
				{
					panelIDs.Add(viewSequence[i]);
				}
			}
		}
		
		return panelIDs;
	}
	
	/// <summary>
	/// Children come in sibling order, so the log runs from the back-most panel to the front-most.
	/// </summary>
	public void LogCurrentView(){
		foreach(Transform t in frontViewRoot){
			TwitchyDebug.Log("frontViewRoot child:" + t.name);
		}
	}
	
	/// <summary>
	/// One inspector entry for a page. The same panelsIDs list instance is stored in pageDetails
	/// and handed to submissions, so changing it changes every later submission for that page.
	/// </summary>
	[System.Serializable]
	public class Page
	{
		public PageEnum pageName;
		public List<PanelViewID> panelsIDs;
		
		public Page(PageEnum _pageName)
		{
			pageName = _pageName;
		}
	}
	
	#region .:ChangePanelSubmission class:.
	/// <summary>
	/// A single UI transition. Every public constructor and every shortcut ends in Constructor,
	/// which calls processNewSubmission. That path waits on blockers, plays leave animations, and
	/// then ExecuteCurrent runs execute. Static fields hold the one pending and the one last
	/// executed submission.
	/// </summary>
	public class ChangePanelSubmission
	{
		/// <summary>
		/// EnterEvent makes execute send eventToStartName to the UI state machine instead of adding
		/// panelsToEnterIDs.
		/// </summary>
		protected SubmissionTypeFlag submissionTypeFlags;
		protected ChangeActionFlag changeActionFlags;
		
		protected List<PanelViewID> panelsToEnterIDs;
		
		protected string eventToStartName;
		
		protected List<PanelViewID> panelsToLeaveIDs;
		
		
		protected Delegate.ActionDelegate leaveAction;
		
		protected System.Action leaveAnimEndCallback;
		
		protected System.Action enterAnimEndCallback;
		
		/// <summary>
		/// Raised with the event name once an event submission starts leaving through the proceed
		/// action.
		/// </summary>
		public static System.Action<string> OnEventSubmissionLeaving;
		
		/// <summary>
		/// Given the proceed action while blockers exist. Calling it with true continues, and false
		/// drops the pending submission. With no handler, the submission stays pending until
		/// RemoveSubmissionBlocker plays it.
		/// </summary>
		public static System.Action<System.Action<bool>> OnSubmissionBlocked;
		
		public static System.Action OnPageAdded;
		
		public static System.Action OnStaticAndCoverPagesMovedForward;
		
		#region Flags
		[System.FlagsAttribute]
		public enum SubmissionTypeFlag : int
		{
			Default					= 0,
			EnterEvent				= 1,
			LeaveByActionOnly		= 2,
			
		}
		
		[System.FlagsAttribute]
		public enum ChangeActionFlag : int
		{
			Default					= 0x0,
			HideLeave				= 2,        //!< panels will not be destroyed, hide them.
			IgnoreLeave 			= 4,        //!< Not doing anything about leaving panels.
			SkipLeaveAnim			= 8,        //!< No animation when leaving
			SkipEnterAnim			= 0x10,     //!< No animation when entering
			IgnoreTitle				= 0x20,     //!< title bar stays
			HideMenuPair			= 0x40,     //!< Hide title bar and PlayerInfoBar without animation
		}
		#endregion
		
		#region Constructors
		/// <summary>
		/// Does not queue anything. The static shortcuts fill the fields first and then call
		/// Constructor themselves.
		/// </summary>
		protected ChangePanelSubmission()
		{ }
		
		/// <summary>
		/// Both lists are the page's own List instances from pageDetails. A missing page throws
		/// before anything is queued.
		/// </summary>
		public ChangePanelSubmission(    
			
			PageEnum _pageToEnterName,
			PageEnum _pageToLeaveName,
			ChangeActionFlag _changeActionFlags = ChangeActionFlag.Default,
			System.Action _leaveAnimEndCallback = null,
			System.Action _enterAnimEndCallback = null
		)
		{
			
			submissionTypeFlags = SubmissionTypeFlag.Default;
			changeActionFlags = _changeActionFlags;
			
			//Split data into new objects
			panelsToEnterIDs = MainUIController.Instance.pageDetails[_pageToEnterName];
			panelsToLeaveIDs = MainUIController.Instance.pageDetails[_pageToLeaveName];
			
			Constructor( _leaveAnimEndCallback, _enterAnimEndCallback);

		}
		
		/// <summary>
		/// Leaves a page and sends an event instead of entering panels, so panelsToEnterIDs stays
		/// null.
		/// </summary>
		public ChangePanelSubmission(    
			string              _eventToStartName,
			PageEnum              _pageToLeaveName,
			ChangeActionFlag _changeActionFlags = ChangeActionFlag.Default,
			System.Action _leaveAnimEndCallback = null,
			System.Action _enterAnimEndCallback = null
		)
		{
			
			submissionTypeFlags = SubmissionTypeFlag.EnterEvent;
			
			changeActionFlags = _changeActionFlags;
			//Spilt VC information into new objects
			eventToStartName = _eventToStartName;
			panelsToLeaveIDs = MainUIController.Instance.pageDetails[_pageToLeaveName];
			Constructor( _leaveAnimEndCallback, _enterAnimEndCallback);
		}
		
		
		/// <summary>
		/// Leaves an explicit list of panels and sends an event. The back button and
		/// ReturnToMainPage use this form.
		/// </summary>
		public ChangePanelSubmission( 
			string            _eventToStartName,
			List<PanelViewID> _panelsToLeaveIDs,
			ChangeActionFlag  _changeActionFlags = ChangeActionFlag.Default,
			System.Action _leaveAnimEndCallback = null,
			System.Action _enterAnimEndCallback = null)
			
		{
			submissionTypeFlags = SubmissionTypeFlag.EnterEvent;
			
			changeActionFlags = _changeActionFlags;
			//Spilt VC information into new objects
			eventToStartName = _eventToStartName;
			panelsToLeaveIDs = _panelsToLeaveIDs;
			Constructor( _leaveAnimEndCallback, _enterAnimEndCallback);
		}
		
		/// <summary>
		/// Swaps one panel for another, using new one-element lists.
		/// </summary>
		public ChangePanelSubmission(    
			PanelViewID              _panelToEnterID,
			PanelViewID              _panelToLeaveID,
			ChangeActionFlag _changeActionFlags = ChangeActionFlag.Default,
			System.Action _leaveAnimEndCallback = null,
			System.Action _enterAnimEndCallback = null
		)
		{
			
			submissionTypeFlags = SubmissionTypeFlag.Default;
			
			changeActionFlags = _changeActionFlags; 
			
			//Split VC information into new objects
			panelsToEnterIDs = new List<PanelViewID>();
			panelsToEnterIDs.Add(_panelToEnterID);
			
			panelsToLeaveIDs = new List<PanelViewID>();
			panelsToLeaveIDs.Add(_panelToLeaveID);
			
			Constructor( _leaveAnimEndCallback, _enterAnimEndCallback);
		}
		#endregion
		
		#region class members
		/// <summary>
		/// The submission accepted but not yet executed. A submission created while this is set
		/// replaces it (see processNewSubmission).
		/// </summary>
		protected static ChangePanelSubmission currentChangePanelSubmission = null;
		
		/// <summary>
		/// Set by ExecuteCurrent and read by ExecutedEventToStartName.
		/// </summary>
		protected static ChangePanelSubmission executedChangePanelSubmission = null;
		
		/// <summary>
		/// Names of active blockers. While any exist, new submissions go to OnSubmissionBlocked
		/// instead of proceeding.
		/// </summary>
		protected static HashSet<string> submssionBlockers = new HashSet<string>();
		
		#endregion
		
		#region class functions
		/// <summary>
		/// Moves the pending submission to the executed slot and clears the pending one before
		/// running it. A submission created from inside execute's callbacks is therefore queued as
		/// new rather than replacing this one. It does nothing when the pending submission was
		/// dismissed.
		/// </summary>
		public static void ExecuteCurrent()
		{
			// Balance external calling if currentChangePanelSubmission != null or not.
			executedChangePanelSubmission = currentChangePanelSubmission;
			currentChangePanelSubmission = null;
			
			if(executedChangePanelSubmission!=null)
				executedChangePanelSubmission.execute();
		}
		
		/// <summary>
		/// Plays the current pending submission, not necessarily the one that queued the call. It
		/// throws if none is pending.
		/// </summary>
		protected static void playCurrentLeave()
		{
			currentChangePanelSubmission.playLeave();
		}  
		
		/// <summary>
		/// Leaving panels are handled first, then entering panels or the event. Static and cover
		/// panels are then raised, the leave callback runs, and enter animations are counted last,
		/// so the enter callback sees the final panel order.
		/// </summary>
		protected void execute()
		{
			
			//leaving aniamtion
			if((SubmissionTypeFlag.LeaveByActionOnly & submissionTypeFlags ) == SubmissionTypeFlag.LeaveByActionOnly)
			{
				
			}
			else 
			{
				if((changeActionFlags & ChangeActionFlag.IgnoreLeave) == ChangeActionFlag.IgnoreLeave)
				{
					//Leaving panels stay
				}
				else if((changeActionFlags & ChangeActionFlag.HideLeave) == ChangeActionFlag.HideLeave)
				{
					//Leaving panels will be hide
					for(int leavePanelCount = 0; leavePanelCount < panelsToLeaveIDs.Count; ++ leavePanelCount)
						MainUIController.Instance.HidePanelView(panelsToLeaveIDs[leavePanelCount]);
				}
				else
				{
					//Leaving panels will be destoryed
					for(int leavePanelCount = 0; leavePanelCount < panelsToLeaveIDs.Count; ++ leavePanelCount)
						MainUIController.Instance.DestroyPanelView(panelsToLeaveIDs[leavePanelCount]);
				}
			}
			
			//entering page
			if((SubmissionTypeFlag.EnterEvent & submissionTypeFlags) == SubmissionTypeFlag.EnterEvent)
			{
				// Event submissions normally have no panelsToEnterIDs. The later block then skips
				// the animations and calls enterAnimEndCallback at once.
				MainUIController.Instance.uiFsm.SendEvent(eventToStartName);
			}
			else
			{
				// Entering panels are added without animation here. The animation block below
				// calls AddPanelView again and gets the same instances back, so onPanelViewAdded
				// fires a second time for each one.
				for(int entedPanelIndex = 0; entedPanelIndex < panelsToEnterIDs.Count; ++entedPanelIndex)
				{
					MainUIController.Instance.AddPanelView(panelsToEnterIDs[entedPanelIndex]);
				}
				
				if(OnPageAdded != null)
				{
					OnPageAdded();
				}
				
				if(MainUIController.Instance.onPanelsAdded != null)
				{
					MainUIController.Instance.onPanelsAdded();
				}
			}
			
			// put static pages on top of dynamic pages
			MainUIController.Instance.MoveStaticPanelsToFront();
			
			// put cover pages on top of dynamic pages
			MainUIController.Instance.MoveCoverPanelsToFront();
			
			if(OnStaticAndCoverPagesMovedForward != null)
			{
				OnStaticAndCoverPagesMovedForward();
			}
			
			// Runs after panels have been swapped and raised but before enter animations. The
			// shortcut methods name this parameter _beforeEnterAnimCallback.
			if(leaveAnimEndCallback!=null)
			{
				leaveAnimEndCallback();
			}
			
			Twitchy.Localization.TwitchyDynamicLocalizer.Clear();
			
			//entering animation
			if(panelsToEnterIDs!=null && panelsToEnterIDs.Count > 0)
			{
				if((changeActionFlags & ChangeActionFlag.SkipEnterAnim) == ChangeActionFlag.SkipEnterAnim)
				{
					if(enterAnimEndCallback!=null){
						enterAnimEndCallback();
					}
				}
				else
				{
					// The total is fixed before any animation starts, so completions that report
					// at once cannot reach it early. Example: two panels plus the title give a
					// total of 3, and the callback fires on the third completion. Panels that will
					// not animate count as done immediately.
					int enterAnimCompletedNum = 0;
					int enterAnimTotal = panelsToEnterIDs.Count;
				
					System.Action enterAnimEndCallbackCheck = delegate()
					{
						++enterAnimCompletedNum;
						if(enterAnimCompletedNum == enterAnimTotal)
						{
							if(enterAnimEndCallback!=null){
								enterAnimEndCallback();
							}
						}
					};
					
					if((changeActionFlags & ChangeActionFlag.IgnoreTitle) != ChangeActionFlag.IgnoreTitle && MainUIController.Instance.IsTitleUsedCurrently)
					{
						++enterAnimTotal;
						MainUIController.Instance.AcceptRunTitleAnimation(true, delegate(){
							enterAnimEndCallbackCheck();
						});
					}
					
					for(int entedPanelIndex = 0; entedPanelIndex < panelsToEnterIDs.Count; ++entedPanelIndex)
					{
						UIPanelView panel = MainUIController.Instance.AddPanelView(panelsToEnterIDs[entedPanelIndex]);
						if(panel.IsWillPlayEnterPanelAnimation)
						{
							panel.PlayViewEnterAnimation(enterAnimEndCallbackCheck);
						}
						else
						{
							enterAnimEndCallbackCheck();
						}
					}
				}
			}
			else if(enterAnimEndCallback!=null){
				enterAnimEndCallback();
			}
		}
		
		/// <summary>
		/// Counts one completion per leaving panel, plus one for the menu pair or the title.
		/// HideMenuPair takes priority over the title. Panels that are missing or inactive count as
		/// done at once. When the count is reached, ExecuteCurrent runs whichever submission is
		/// pending at that moment.
		/// </summary>
		protected void playLeave()
		{
			if(panelsToLeaveIDs!=null)
			{
				if((changeActionFlags & ChangeActionFlag.SkipLeaveAnim) == ChangeActionFlag.SkipLeaveAnim)
				{
					ExecuteCurrent();
				}
				else
				{
					int leaveAnimCompletedNum = 0;
					int leaveAnimTotal = panelsToLeaveIDs.Count;
				
					System.Action leaveAnimEndCallbackCheck = delegate()
					{
						++leaveAnimCompletedNum;
						if(leaveAnimCompletedNum == leaveAnimTotal)
						{
							ExecuteCurrent();
						}
					};
					
					if((changeActionFlags & ChangeActionFlag.HideMenuPair) == ChangeActionFlag.HideMenuPair)
					{
						++leaveAnimTotal;
						MainUIController.Instance.HideMenuPair(leaveAnimEndCallbackCheck);
					}
					else if((changeActionFlags & ChangeActionFlag.IgnoreTitle) != ChangeActionFlag.IgnoreTitle && MainUIController.Instance.IsTitleUsedCurrently)
					{
						++leaveAnimTotal;
						MainUIController.Instance.AcceptRunTitleAnimation(false, delegate(){
							leaveAnimEndCallbackCheck();
						});
					}
					
					// Happens only with an empty leave list and no menu-pair or title animation.
					// Execution then follows immediately.
					if(leaveAnimTotal == 0)
					{
						ExecuteCurrent();
					}
					else
					{
						for(int leavePanelIndex = 0; leavePanelIndex < panelsToLeaveIDs.Count; ++leavePanelIndex)
						{
							if(MainUIController.Instance.viewInCanvas.ContainsKey(panelsToLeaveIDs[leavePanelIndex]) && MainUIController.Instance.viewInCanvas[panelsToLeaveIDs[leavePanelIndex]].gameObject.activeSelf)
							{
								MainUIController.Instance.viewInCanvas[panelsToLeaveIDs[leavePanelIndex]].PlayViewLeaveAnimation(leaveAnimEndCallbackCheck);
							}
							else
							{
								leaveAnimEndCallbackCheck();
							}
						}
					}
				}
			}
			else if((SubmissionTypeFlag.LeaveByActionOnly & submissionTypeFlags ) == SubmissionTypeFlag.LeaveByActionOnly)
			{
				if(leaveAction != null)
				{
					leaveAction(delegate{ExecuteCurrent();});
				} else 
				{
					ExecuteCurrent();
				}
			}
			else
			{
				ExecuteCurrent();
			}

		}  
		
		protected void processNewSubmission()
		{
			// With nothing pending, this becomes current. It then either proceeds straight to
			// leaving or, when blockers exist, waits for the OnSubmissionBlocked handler to call
			// the proceed action.
			if(currentChangePanelSubmission == null)
			{
				currentChangePanelSubmission = this;
				#region .:play exit animation or execute:.
				System.Action<bool> proceedLeavingAction = delegate(bool _isConfirmed) 
				{
					if(_isConfirmed)
					{} // proceed
					else // dismiss
					{
						currentChangePanelSubmission = null;
						return;
					}
					
					// The leave starts before the event notification, so handlers see a submission
					// already under way.
					playCurrentLeave();

					if((SubmissionTypeFlag.EnterEvent & submissionTypeFlags) == SubmissionTypeFlag.EnterEvent)
					{
						if(OnEventSubmissionLeaving != null) 
						{
							OnEventSubmissionLeaving(eventToStartName);
						}
					}
				};
				
				if(submssionBlockers.Count > 0)
				{
					if(OnSubmissionBlocked != null)
					{
						OnSubmissionBlocked(proceedLeavingAction);
					}
				}
				else
				{
					proceedLeavingAction(true);
				}

				#endregion
			}
			else // there's a new submission is blocked before.
			{
				// Replaces the blocked or animating submission without playing its own leave.
				// Leave animations already running will call ExecuteCurrent and execute this one
				// instead.
				currentChangePanelSubmission = this;
			}
		}
		
		protected void Constructor(                
			System.Action _leaveAnimEndCallback
		)
		{
			// Forms without an enter callback pass null here.
			Constructor(_leaveAnimEndCallback, null);
		}
		
		protected void Constructor(                
			System.Action _leaveAnimEndCallback,
			System.Action _enterAnimEndCallback
		)
		{
			leaveAnimEndCallback = _leaveAnimEndCallback;
			enterAnimEndCallback = _enterAnimEndCallback;
			
			processNewSubmission();
		}
		
		protected void Start()
		{
			// Queues this instance again with the callbacks it already holds.
			Constructor(leaveAnimEndCallback, this.enterAnimEndCallback);
		}
		
		#endregion
		
		#region class properties
		public static string ExecutedEventToStartName
		{
			// Throws NullReferenceException until some submission has executed.
			get{return executedChangePanelSubmission.eventToStartName;}
		}
		
		public static string CurrentEventToExecuteName
		{
			// Both this and isCurrentSubmissionEvent require a pending submission.
			get{return currentChangePanelSubmission.eventToStartName;}
		}
		
		public static bool isCurrentSubmissionEvent
		{
			get{return(SubmissionTypeFlag.EnterEvent & currentChangePanelSubmission.submissionTypeFlags) == SubmissionTypeFlag.EnterEvent;}
		}
		
		#endregion
		
		#region public static submission shortcut
		public static void NewEnterPanelSubmission(
			List<PanelViewID>                 _panelsToEnterIDs,
			ChangeActionFlag _changeActionFlags = ChangeActionFlag.Default,
			System.Action _beforeEnterAnimCallback = null,
			System.Action _enterAnimEndCallback = null
		)
		{
			ChangePanelSubmission submission = new ChangePanelSubmission();
			submission.submissionTypeFlags = SubmissionTypeFlag.Default;
			// SkipLeaveAnim and IgnoreLeave are forced and the leave list is empty. With no
			// blockers, playLeave therefore calls ExecuteCurrent straight away and only the enter
			// phase has a visible effect.
			submission.changeActionFlags = _changeActionFlags | ChangeActionFlag.SkipLeaveAnim | ChangeActionFlag.IgnoreLeave;
			submission.panelsToEnterIDs = _panelsToEnterIDs;
			submission.panelsToLeaveIDs = new List<PanelViewID>();
			
			submission.Constructor( _beforeEnterAnimCallback, _enterAnimEndCallback);
		}
		
		public static void NewEnterPanelSubmission(
			PageEnum _pageToEnterName,
			ChangeActionFlag _changeActionFlags = ChangeActionFlag.Default,
			System.Action _beforeEnterAnimCallback = null,
			System.Action _enterAnimEndCallback = null
		)
		{
			ChangePanelSubmission submission = new ChangePanelSubmission();
			submission.submissionTypeFlags = SubmissionTypeFlag.Default;
			// Same forced flags as the list form. The panel list is taken from PageDetails.
			submission.changeActionFlags = _changeActionFlags | ChangeActionFlag.SkipLeaveAnim | ChangeActionFlag.IgnoreLeave;
			submission.panelsToEnterIDs = new List<PanelViewID>();
			submission.panelsToEnterIDs = MainUIController.Instance.PageDetails[_pageToEnterName];
			submission.panelsToLeaveIDs = new List<PanelViewID>();
			
			submission.Constructor( _beforeEnterAnimCallback, _enterAnimEndCallback);
		}
		
		public static void NewLeavePanelSubmission(
			List<PanelViewID> _panelsToLeaveIDs,
			ChangeActionFlag _changeActionFlags = ChangeActionFlag.Default,
			System.Action _leaveAnimEndCallback = null
		)
		{
			ChangePanelSubmission submission = new ChangePanelSubmission();
			submission.submissionTypeFlags = SubmissionTypeFlag.Default;
			// The caller's flags are used unchanged, so leaving panels are destroyed after their
			// animations unless HideLeave or IgnoreLeave is passed. Because the enter list is
			// empty, no enter animation runs.
			submission.changeActionFlags = _changeActionFlags;
			submission.panelsToEnterIDs = new List<PanelViewID>();
			submission.panelsToLeaveIDs = _panelsToLeaveIDs;
			
			submission.Constructor( _leaveAnimEndCallback);
		}
		
		public static void NewLeavePanelSubmission(
			PageEnum _pageToLeaveName,
			ChangeActionFlag _changeActionFlags = ChangeActionFlag.Default,
			System.Action _leaveAnimEndCallback = null
		)
		{
			ChangePanelSubmission submission = new ChangePanelSubmission();
			submission.submissionTypeFlags = SubmissionTypeFlag.Default;
			submission.changeActionFlags = _changeActionFlags;
			submission.panelsToEnterIDs = new List<PanelViewID>();
			submission.panelsToLeaveIDs = new List<PanelViewID>();
			
			submission.panelsToLeaveIDs = MainUIController.Instance.PageDetails[_pageToLeaveName];
			
			submission.Constructor( _leaveAnimEndCallback);
		}
		
		/// <summary>
		/// Backed by a set, so adding the same name twice has no effect and one removal clears it.
		/// </summary>
		public static void AddSubmissionBlocker(string blockerName)
		{
			if(!submssionBlockers.Contains(blockerName))
			{
				submssionBlockers.Add(blockerName);
			}
		}
		
		/// <summary>
		/// Removing a name does not resume anything by itself. isRemoveCurrentSubmssion drops the
		/// pending submission. Otherwise isPlayCurrentLeave plays it, needs one to be pending, and
		/// ignores any other blockers still present. This path does not raise
		/// OnEventSubmissionLeaving.
		/// </summary>
		public static void RemoveSubmissionBlocker(
			string blockerName, 
			bool isPlayCurrentLeave = false, 
			bool isRemoveCurrentSubmssion = false
			)
		{
			if(submssionBlockers.Contains(blockerName))
			{
				submssionBlockers.Remove(blockerName);
			}
			
			if(isRemoveCurrentSubmssion)
			{
				currentChangePanelSubmission = null;
			}
			else if(isPlayCurrentLeave)
			{
				playCurrentLeave();
			}
			
		}
		#endregion
	}// ChangePanelSubmission
	#endregion
	
	/// <summary>
	/// A non-generic subclass of the generic dictionary, so the groupStateDict field has a concrete
	/// serializable type.
	/// </summary>
	[System.Serializable]
	public class GroupStateDictionary : TwitchyPseudoSerializableDictionary<string, StringListWrapper>
	{
	}
	
	/// <summary>
	/// Keys of pageDetails. Unity stores enum fields in serialized Page entries as integers, so
	/// inserting or reordering values changes which page existing entries point to.
	/// </summary>
	public enum PageEnum{
		Empty,
		Loading,
		Main,
		CarSelect,
		Edit,
		Material,
		ActSelect,
		StageSelect,
		StageSelectCar,
		Rank,
		CarSelect3DWorld,
		Dialog,
		MenuPair,
		FreindList,
		DailyBonus,
		PartElement,
		PartDetail,
		ShellEditor,
		Pvp,
		PvpInfo,
		PvpRewardPopPanel,
		PvpConfirm,
		PvpActionGroup,
		TypeSelect,
		PartSelect,
		PartUpgrade,
		PartMod,
		PartSell,
		PartDecompose,
		ShellStickerEditor,
		NewPlayerChooseName,
		NewPlayerChooseAvatar,
		NewPlayerChooseCar,
		NewPlayerConfirm,
		Title,
		NumberPopPanel,
		PartUsedPopPanel,
		DeleteCarPopPanel,
		Option,
		DrawMenu,
		PartModdingAnim,
		ModPartConfirmPopPanel,
		Loader,
		AvatarSelect,
		News,
		InventoryGroup,
		InventoryPart,
		InventoryMaterial,
		InventoryFragment,
		
		PartDecomposeConfirmPopPanel,
		PartSellConfirmPopPanel,
		PartDecomposeResultPopPanel,
		PartTypeFilterPopPanel,
		PartOtherFilterPopPanel,
		FragmentCreateConfirmPopPanel,
		
		SocialGroup,
		SocialFriend,
		SocialAddFriend,
		SocialSearchFriendPopPanel,
		SocialSearchFriendResultPopPanel,
		PvpTrackInfo,
		ShellEditorMiniGroup,
		
		RaceCarSelect3DWorld,
		RaceCarDetail,
		CarNotRaceablePopPanel,
		SaveCarFailPopPanel,
		DrawConfirmPopPanel,
		
		PartSortAndTypeFilterPopPanel,
		
		MultiplePartsUsedPopPanel,
		
		PartUpgradeConfirmPopPanel,
		
		Shop,
		RacePausePopPanel,
		InGame,
		EnterTestingKey,
		ShopItems,
	}
	
	/// <summary>
	/// Each name is also the prefab file name under panelsPrefabsPath. AddPanelView(int) casts
	/// integers to this type, so both the names and the numeric order matter.
	/// </summary>
	public enum PanelViewID
	{
		ShortcutMenu=0,
		PlayerInfo,
		Title,
		Loading,
		Main,
		CustomMenu,
		CarDetail,
		Edit,
		MaterialList,
		
		ActMenu, // no use
		MapMenu, //ActSelectGroup
		Ranks,
		
		DummyAnimation,
		Shop,
		Option,
		Society,	//Group
		FreindList,
		News,
		StageMenu,
		StageSelectCar,
		Draw,
		Drawing,
		
		TypeSelect,
		PartSelect,
		PartDetail,
		PartUpgrade,
		PartMod,
		PartSell,
		PartDecompose,
		FirstNameSelect,
		FirstAvatarSelect,
		FirstCarSelect,
		PlayerConfirmation,
		RaceStatus,
		
		// background
		CarSelect3DWorld,
		
		PopupDimBackground,
		Dialog,
		DailyBonus,
		
		PartElement,
		PopPanelDimBackground,
		ShellEditor,
		
		//pvp
		Pvp,
		PvpInfo,
		PvpRewardPopPanel,
		PvpConfirm,
		
		PvpGroupLabel,
		
		ShellStickerEditor,
		
		
		NumberPopPanel,
		PartUsedPopPanel,
		DeleteCarPopPanel,
		
		Race,
		
		//Sprite
		PartModdingAnim,
		ModPartConfirmPopPanel,
		Loader,
		AvatarSelect,
		
		//Inventory
		InventoryGroup,
		InventoryPart,
		InventoryMaterial,
		InventoryFragment,
		
		PartDecomposeConfirmPopPanel,
		PartSellConfirmPopPanel,
		PartDecomposeResultPopPanel,
		PartTypeFilterPopPanel,
		PartOtherFilterPopPanel,
		FragmentCreateConfirmPopPanel,
		
		SocialGroup,
		SocialFriend,
		SocialAddFriend,
		SocialSearchFriendPopPanel,
		SocialSearchFriendResultPopPanel,
		PvpTrackInfo,
		ShellEditorMiniGroup,
		
		RaceCarSelect3DWorld,
		RaceCarDetail,
		CarNotRaceablePopPanel,
		SaveCarFailPopPanel,
		DrawConfirmPopPanel,
		
		PartSortAndTypeFilterPopPanel,
		
		MultiplePartsUsedPopPanel,
		
		PartUpgradeConfirmPopPanel,
		
		RacePausePopPanel,
		
		Tutorial,	// tutorial white background
		EnterTestingKey,
		ShopItems
	}
}
