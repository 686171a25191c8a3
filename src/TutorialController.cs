/*
 * Runs a scripted, step-by-step tutorial over the main UI, driven by a JSON array of steps, each
 * with string "type", "value" and "state" entries. OnPanelsAdded watches the UI state machine and
 * passes each new state name to OnStateChange. When that state matches the current step's target
 * state, OnStateChange plays the step: a dimmed dialog, a highlighted button, or an event hook.
 * When the popup reports a step finished, handleOnTutorialEnd performs the highlighted action on
 * the real panel, then advances and saves the step index, ending the tutorial after the last step.
 * StartTutorial must run before any step logic, since it creates the popup and loads the step
 * fields.
 */
using UnityEngine;
using System.Collections.Generic;
using Twitchy;
using Twitchy.Localization;

public class TutorialController : TwitchySingleton<TutorialController> {
	/// <summary>
	/// Set by Init; StartTutorial checks it so the data is parsed and the panel handler is
	/// subscribed through Init only when not yet ready.
	/// </summary>
	bool _ready = false;
	/// <summary>
	/// Raw JSON parsed into tutorialData; every element is cast to a string-keyed dictionary whose
	/// "type", "value" and "state" are read as strings.
	/// </summary>
	[SerializeField] string teamTutorialData;
	/// <summary>
	/// The current step's type, value and target state, reloaded from tutorialData each time
	/// tutorialStep is set.
	/// </summary>
	string tutorialType = string.Empty;
	string tutorialValue = string.Empty;
	string targetState = string.Empty;
	/// <summary>
	/// Last state-machine state name passed to OnStateChange, so repeated panel-added notifications
	/// within one state do not replay a step.
	/// </summary>
	string lastEnterState = string.Empty;
	
	List<object> tutorialData;
	/// <summary>
	/// Index into tutorialData, saved through GameLocalSaveManager after every advance so a later
	/// StartTutorial can resume from it.
	/// </summary>
	int tutorialStep = 0;
	TutorialPopup tutPopup;
	
	/// <summary>
	/// True from StartTutorial until the first "Main" state is seen that is not the step's own
	/// target; that arrival resumes the saved step.
	/// </summary>
	bool firstStep = false;

	/// <summary>
	/// While resuming toward a step in another state, connectStep queues the button values that
	/// navigate there, and connecting marks that a queued value is being handled instead of the
	/// step itself.
	/// </summary>
	bool connecting = false;
	List<string> connectStep = null;
	
	public static TutorialController Instance
    {
		get {
			return instance;
		}
    }

	/// <summary>
	/// Subscribes to panel-added notifications, which EndTutorial removes again, and parses the
	/// step data only on the first call.
	/// </summary>
	public void Init()
	{
		MainUIController.Instance.onPanelsAdded += OnPanelsAdded;

		if (tutorialData == null) {
			tutorialData = (List<object>)MiniJSON.Json.Deserialize(teamTutorialData);
		}
		
		_ready = true;
	}
	
	protected void Awake() 
	{
		EstablishTwitchySingleton(this);
	}
	
	/// <summary>
	/// Tears the tutorial down: stops listening for panel changes, sends the "finished_tutorial"
	/// tracking event, flags the UI controller as done and destroys the tutorial panel and, if
	/// present, the dim background panel.
	/// </summary>
	void EndTutorial()
	{
		MainUIController.Instance.onPanelsAdded -= OnPanelsAdded;
		AppsFlyerManager.EventTracking("finished_tutorial", null);
		
		MainUIController.Instance.TutorialDone = true;
		MainUIController.Instance.DestroyPanelView(MainUIController.PanelViewID.Tutorial);

		UIPanelView dimBackgroundPanelView = MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PopPanelDimBackground);
		if (dimBackgroundPanelView != null)
		{
			MainUIController.Instance.DestroyPanelView(MainUIController.PanelViewID.PopPanelDimBackground);
		}
	}

	/// <summary>
	/// Does nothing once the player data marks the tutorial done. Otherwise it shows the tutorial
	/// popup with the "CONTINUE_TUTORIAL" text and wires its end callback. It then snaps the saved
	/// step to a checkpoint and loads that step's fields.
	/// </summary>
	public void StartTutorial()
	{
		if (GameDataManager.PlayerDataManager.TutorialDone == false)
		{
			if (_ready == false)
			{
				Init();
			}
			
			tutPopup = (TutorialPopup)MainUIController.Instance.AddPanelView(MainUIController.PanelViewID.Tutorial);
			tutPopup.SetMessage(TwitchyDynamicLocalizer.Get("CONTINUE_TUTORIAL"));
			// The popup calls this when the player completes the highlighted step, which drives
			// all later progress.
			tutPopup.onTutorialEnd = handleOnTutorialEnd;

			tutorialStep = GameLocalSaveManager.LoadTutorialStep();
			firstStep = true;
			
			
			// Saved progress is moved to a checkpoint step, mostly rounding down. Examples: 25
			// becomes 22, 17 becomes 14, 52 becomes 53, and 70 becomes 59. A saved 59 matches no
			// branch and stays 59.
			if (tutorialStep < 8) {
				tutorialStep = 0;
			}
			else if (tutorialStep < 16) {
				tutorialStep = 8;
			}
			else if (tutorialStep < 22) {
				tutorialStep = 14;
			}
			else if (tutorialStep < 31) {
				tutorialStep = 22;
			}
			else if (tutorialStep < 39) {
				tutorialStep = 31;
			}
			else if (tutorialStep < 47) {
				tutorialStep = 39;
			}
			else if (tutorialStep < 52) {
				tutorialStep = 47;
			}
			else if (tutorialStep < 59) {
				tutorialStep = 53;
			}
			else if (tutorialStep > 59) {
				tutorialStep = 59;
			}
			

			// Throws if the resolved index is outside tutorialData, or if a step lacks any of the
			// three keys.
			Dictionary<string, object> step = (Dictionary<string, object>)(tutorialData[tutorialStep]);
			tutorialType = (string)(step["type"]);
			tutorialValue = (string)(step["value"]);
			targetState = (string)(step["state"]);
		}
	}
	
	/// <summary>
	/// Completes one step, or one queued navigation value while resuming. For "button" steps it
	/// performs the same click the player was pointed at, so the UI moves on. Button actions with
	/// no player tap and the event and confirm hooks also call it.
	/// </summary>
	void handleOnTutorialEnd()
	{
		// Saved before targetState is overwritten by the next step, so the comparison at the end
		// can see whether the next step stays in the same state.
		string currentState = targetState;	// DEFAULT

		connecting = false;

		string contentValue = tutorialValue;
		// The front queued value replaces the step value and is consumed. tutorialType is still
		// the resumed step's "button" type, so the branches below perform the navigation click.
		if (connectStep != null && connectStep.Count > 0) {
			connecting = true;
			contentValue = connectStep[0];

			connectStep.RemoveAt(0);
		}

		if (tutorialType == "button") {
			if (contentValue == "Race") {
				MenuPairManager.GoToShortcut(MenuShortcut.MenuBtnIdx.RACE);
			}
			else if (contentValue == "Custom") {
				MenuPairManager.GoToShortcut(MenuShortcut.MenuBtnIdx.CUSTOMIZE);
			}
			else if (contentValue == "TutAct") {
				ActMenuView actMenu = (ActMenuView)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.ActMenu);
				actMenu.ForceActSelect(0);
			}
			else if (contentValue == "TutStage") {
				StageMenuView stageMenu = (StageMenuView)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.StageMenu);
				stageMenu.ForceStageSelect(0);
			}
			else if (contentValue == "SelectCar") {
				CarSelect3DWorldPanel carSelect = (CarSelect3DWorldPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.CarSelect3DWorld);
				// Button 5 is the one highlighted by the "SelectCar" button action.
				carSelect.InternalButtonAry[5].AtClick();
			}
			else if (contentValue == "EditCar") {
				CarSelect3DWorldPanel carSelect = (CarSelect3DWorldPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.CarSelect3DWorld);
				carSelect.ForceClickButtonEvent(0);
			}
			else if (contentValue == "SelectMotor") {
				TypeSelectPanel typeSelect = (TypeSelectPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.TypeSelect);
				// Type index 2 matches the type that "SelectMotor" focuses and highlights.
				typeSelect.ForceTypeSelect(2);
			}
			else if (contentValue == "LastNewPart") {
				PartsSelectPanel partsSelect = (PartsSelectPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PartSelect);
				List<string> freebies = GameLocalSaveManager.LastNewParts;
				// Picks the newest part, the same one the pointer highlights; an empty list throws here.
				PartSelectCell cell = partsSelect.GetPartCell(freebies[freebies.Count-1]);
				cell.InvokeClickButton();
			}
			else if (contentValue == "EquipPart") {
				PartsSelectPanel partsSelect = (PartsSelectPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PartSelect);
				partsSelect.InternalButtonAry[0].AtClick();
			}
			else if (contentValue == "EditPart") {
				PartsSelectPanel partsSelect = (PartsSelectPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PartSelect);
				partsSelect.InternalButtonAry[1].AtClick();
			}
			else if (contentValue == "UpgradePart") {
				PartDetailPanel partsDetail = (PartDetailPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PartDetail);
				partsDetail.ForceMenuBtnsClicked((int)PartsDetailsBox.MenuBtnIdx.Upgrade);
			}
			else if (contentValue == "LastNewUpgrade") {
				PartUpgradePanel upgrade = (PartUpgradePanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PartUpgrade);
				List<string> newList = GameLocalSaveManager.LastNewParts;
				// Uses the newest entry of LastNewParts, the same cell "LastNewUpgrade"
				// highlights; an empty list throws.
				PartSelectableCell cell = upgrade.GetPartCell(newList[newList.Count-1]);
				cell.WdBtns[0].AtClick();
			}
			else if (contentValue == "FreeItem") {
				PartUpgradePanel upgrade = (PartUpgradePanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PartUpgrade);
				List<string> freelist = GameDataManager.PlayerDataManager.GetFreeParts(PartsType.motor);
				// The first free motor part is the cell "FreeItem" highlights; an empty list
				// throws.
				PartSelectableCell cell = upgrade.GetPartCell(freelist[0]);
				cell.WdBtns[0].AtClick();
			}
			else if (contentValue == "ConfirmUpgrade") {
				PartUpgradePanel upgrade = (PartUpgradePanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PartUpgrade);
				upgrade.ForceUpgrade();
			}
			else if (contentValue == "Decompose") {
				PartDetailPanel partsDetail = (PartDetailPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PartDetail);
				partsDetail.ForceMenuBtnsClicked((int)PartsDetailsBox.MenuBtnIdx.Decompose);
			}
			else if (contentValue == "Mod") {
				PartDetailPanel partsDetail = (PartDetailPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PartDetail);
				partsDetail.ForceMenuBtnsClicked((int)PartsDetailsBox.MenuBtnIdx.Mod);
			}
			else if (contentValue == "ModSlot01") {
				PartModPanel partsMod = (PartModPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PartMod);
				partsMod.ForceModSlot(0);
			}
			else if (contentValue == "Draw") {
				MenuPairManager.GoToShortcut(MenuShortcut.MenuBtnIdx.DRAW);
			}
			else if (contentValue == "DrawItem01") {
				DrawPanelView draw = (DrawPanelView)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.Draw);
				draw.GetPackageCell(0).WdBtns[0].AtClick();
			}
		}

		// A navigation click does not advance the step; the next state change continues the queue
		// in OnStateChange.
		if (connecting)	return;
		
		// Advances and persists progress before loading the next step, so the saved index already
		// points at the step about to play.
		tutorialStep++;
		GameLocalSaveManager.SaveTutorialStep(tutorialStep);

		if (tutorialStep < tutorialData.Count) {
			Dictionary<string, object> step = (Dictionary<string, object>)(tutorialData[tutorialStep]);
			tutorialType = (string)(step["type"]);
			tutorialValue = (string)(step["value"]);
			targetState = (string)(step["state"]);

			// if executing step does direct do, run one more time
			if (currentState == targetState) {
				OnStateChange(targetState);
			}
			
		}
		else {
			// Reached once the last step completes, for example after step 59 of a 60-step list.
			EndTutorial();
		}
	}

	/// <summary>
	/// Forwards only real changes of the UI state machine's active state, deduplicated by
	/// lastEnterState.
	/// </summary>
	void OnPanelsAdded() {
		string currentUIFsmActiveStateName = MainUIController.Instance.UIFsm.ActiveStateName;
		if (lastEnterState != currentUIFsmActiveStateName) {
			lastEnterState = currentUIFsmActiveStateName;
			OnStateChange(currentUIFsmActiveStateName);
		}
	}

	/// <summary>
	/// Plays the current step when the new state is its target. Otherwise it handles the resume
	/// paths. Trace for a saved "button" step targeting "PartSelect": arriving in "Main" queues
	/// Custom, EditCar and SelectMotor, then highlights "Custom". Each tap pops one value, performs
	/// its navigation click and returns, and the resulting state change highlights the next queued
	/// value. Once the queue is empty, the target state plays the step, and its completion clears
	/// connecting.
	/// </summary>
	void OnStateChange (string currentState)
	{
		// Ends the tutorial instead of indexing past the data when the step index is already at or
		// beyond its end.
		if (tutorialStep >= tutorialData.Count) 
		{
			EndTutorial();
			return;
		}

		TwitchyDebug.Log("tutorialStep:" + tutorialStep + " tutorialValue:" + tutorialValue);
		
		if (currentState == targetState) 
		{
			// need play current step
			if (tutorialType == "dialog") {
				DoTutorialDialogAction(tutorialValue);
			}
			else if (tutorialType == "button") {
				DoTutorialButtonAction(tutorialValue);
			}
			else if (tutorialType == "event") {
				DoEventAction(tutorialValue);
			}
		}
		else
		{
			// Only the dim background is hidden on this screen; the step waits for its own state.
			if (currentState == "StoryBeforeRace") {
				HideDimPanel();
			}
			else if (currentState == "Main") 
			{
				if (firstStep)
				{
					firstStep = false;
					if (tutorialType == "dialog") {
						DoTutorialDialogAction(tutorialValue);
					}
					else if (tutorialType == "button") {
						if (targetState == "PartSelect")
						{
							connectStep = new List<string>() {
								"Custom",
								"EditCar",
								"SelectMotor"
							};
							DoTutorialButtonAction(connectStep[0]);
						}
						else
						{
							// Any other saved button step outside its state shows the continue
							// dialog instead of navigating there.
							DoTutorialDialogAction("CONTINUE_TUTORIAL");
						}
					}
				}
			}
			else 
			{
				if (connecting)
				{
					//  connecting...
					if (connectStep.Count == 0)
					{
						connecting = false;
					}
					else
					{
						DoTutorialButtonAction(connectStep[0]);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Dims the screen and shows the localized text for the given key; the popup's end callback
	/// then completes the step.
	/// </summary>
	void DoTutorialDialogAction(string actionValue)
	{
		ShowDimPanel();
		tutPopup.RunDialogTutorial(TwitchyDynamicLocalizer.Get(actionValue));
	}

	/// <summary>
	/// Only "Result" is handled: the race result hook is assigned, not added, so showing results
	/// completes the step.
	/// </summary>
	void DoEventAction(string actionValue)
	{
		if (actionValue == "Result") {
			RaceManager.Instance.onShowResult = () => { handleOnTutorialEnd(); };
		}
	}

	/// <summary>
	/// Maps a step or queued value to its on-screen button and points the tutorial popup at it,
	/// usually with the screen dimmed. Many branches defer highlighting until the panel's enter
	/// animation or car detail animation ends, through a handler added on each call. Values with no
	/// player tap complete the step at once. Confirm popups disable one button and complete the
	/// step when they leave.
	/// </summary>
	void DoTutorialButtonAction(string actionValue)
	{
		if (actionValue == "Race") {
			ShowDimPanel();
			UIPanelView shortcut = MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.ShortcutMenu);
			tutPopup.RunButtonTutorial(shortcut.ButtonList[0]);
		}
		else if (actionValue == "TutAct") {
			ShowDimPanel();
			ActMenuView panel = (ActMenuView)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.ActMenu);
			panel.OnEnterAnimComplete += () => { tutPopup.RunButtonTutorial(panel.GetFocusActButton()); };
		}
		else if (actionValue == "TutStage") {
			ShowDimPanel();
			StageMenuView panel = (StageMenuView)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.StageMenu);
			panel.OnEnterAnimComplete += () => { tutPopup.RunButtonTutorial(panel.GetFocusStageButton()); };
		}
		else if (actionValue == "SelectCar") {
			ShowDimPanel();
			CarSelect3DWorldPanel panel = (CarSelect3DWorldPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.CarSelect3DWorld);
			panel.carDetailAnimationEnd += (bool show) => {
				tutPopup.RunButtonTutorial(panel.InternalButtonAry[5].Btn);
			};
		}
		
		else if (actionValue == "DashStart") {
			HideDimPanel();
			
			RaceStatusPanelView panel = (RaceStatusPanelView)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.RaceStatus);
			// The first race status button is made non-interactable for the duration of the race
			// tutorial.
			panel.ButtonList[0].interactable = false;
			panel.StartTutorial();

			// These race steps need no tap, so the tutorial advances straight away.
			handleOnTutorialEnd();
		}
		else if (actionValue == "NormalStart") {
			HideDimPanel();
			
			RaceStatusPanelView panel = (RaceStatusPanelView)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.RaceStatus);
			panel.ButtonList[0].interactable = false;
			panel.SetTimeOut(0.5f);

			handleOnTutorialEnd();
		}
		else if (actionValue == "Wait") {
			HideDimPanel();
			
			handleOnTutorialEnd();
		}
		else if (actionValue == "Custom") {
			ShowDimPanel();
			UIPanelView shortcut = MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.ShortcutMenu);
			tutPopup.RunButtonTutorial(shortcut.ButtonList[1]);
		}
		else if (actionValue == "EditCar") {
			ShowDimPanel();
			CarSelect3DWorldPanel panel = (CarSelect3DWorldPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.CarSelect3DWorld);
			panel.carDetailAnimationEnd += (bool show) => {
				tutPopup.RunButtonTutorial(panel.InternalButtonAry[0].Btn);
			};
		}
		else if (actionValue == "SelectMotor") {
			ShowDimPanel();
			TypeSelectPanel panel = (TypeSelectPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.TypeSelect);
			// The focus handler is attached before SetTypeFocused(2), so the focus event for index
			// 2 is caught and highlights that type's button.
			panel.OnEnterAnimComplete += () => {
				panel.onTypeFocused += (int idx) => {
					if (idx == 2) {
						tutPopup.RunButtonTutorial(panel.GetTypeButton(2));
					}
				};
				panel.SetTypeFocused(2);
			};
		}
		else if (actionValue == "LastNewPart") {
			ShowDimPanel();

			PartsSelectPanel panel = (PartsSelectPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PartSelect);
			panel.OnEnterAnimComplete += () => {
				List<string> list = GameLocalSaveManager.LastNewParts;
				PartSelectCell cell = panel.GetPartCell(list[list.Count-1]);
				tutPopup.RunButtonTutorial(cell.Button);
			};
		}
		else if (actionValue == "EquipPart") {
			ShowDimPanel();
			PartsSelectPanel panel = (PartsSelectPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PartSelect);
			// If the panel is not ready, this branch highlights nothing; "EditPart" below waits
			// for the enter animation instead.
			if (panel.IsViewReady) {
				tutPopup.RunButtonTutorial(panel.InternalButtonAry[0].Btn, true);
			}
		}
		else if (actionValue == "EditPart") {
			ShowDimPanel();
			PartsSelectPanel panel = (PartsSelectPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PartSelect);
			
			if (panel.IsViewReady) {
				tutPopup.RunButtonTutorial(panel.InternalButtonAry[1].Btn, true);
			}
			else {
				panel.OnEnterAnimComplete += () => {
					tutPopup.RunButtonTutorial(panel.InternalButtonAry[1].Btn, true);
				};
			}
		}
		else if (actionValue == "UpgradePart") {
			ShowDimPanel();
			PartDetailPanel panel = (PartDetailPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PartDetail);
			panel.OnEnterAnimComplete += () => {
				tutPopup.RunButtonTutorial(panel.PartsDetailsBox.GetButton(PartsDetailsBox.MenuBtnIdx.Upgrade));
			};
		}
		else if (actionValue == "LastNewUpgrade") {
			ShowDimPanel();
			PartUpgradePanel panel = (PartUpgradePanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PartUpgrade);
			panel.OnEnterAnimComplete += () => {
				List<string> list = GameLocalSaveManager.LastNewParts;
				PartSelectableCell cell = panel.GetPartCell(list[list.Count-1]);
				tutPopup.RunButtonTutorial(cell.WdBtns[0].Btn);
			};
		}
		else if (actionValue == "ConfirmUpgrade") {
			ShowDimPanel();
			PartUpgradePanel panel = (PartUpgradePanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PartUpgrade);
			tutPopup.RunButtonTutorial(panel.InternalButtonAry[0].Btn, false, true);
		}
		else if (actionValue == "ConfirmPopup") {
			ShowDimPanel();
			ConfirmPopup panel = (ConfirmPopup)PopupController.GetCurrentTopPupup();
			// The popup's second button is disabled; the step completes only when the popup
			// finishes leaving.
			panel.InternalButtonAry[1].Btn.interactable = false;
			panel.OnLeaveAnimComplete += () => { handleOnTutorialEnd(); };
		}
		else if (actionValue == "FreeItem") {
			ShowDimPanel();
			PartUpgradePanel panel = (PartUpgradePanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PartUpgrade);
			panel.OnEnterAnimComplete += () => {
				List<string> list = GameDataManager.PlayerDataManager.GetFreeParts(PartsType.motor);
				PartSelectableCell cell = panel.GetPartCell(list[0]);
				tutPopup.RunButtonTutorial(cell.WdBtns[0].Btn);
			};
		}
		else if (actionValue == "Decompose") {
			ShowDimPanel();
			PartDetailPanel panel = (PartDetailPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PartDetail);
			panel.OnEnterAnimComplete += () => {
				tutPopup.RunButtonTutorial(panel.PartsDetailsBox.GetButton(PartsDetailsBox.MenuBtnIdx.Decompose));
			};
		}
		else if (actionValue == "ConfirmDecompose") {
			ShowDimPanel();
			ConfirmPopup panel = (ConfirmPopup)PopupController.GetCurrentTopPupup();
			panel.InternalButtonAry[1].Btn.interactable = false;
			panel.OnLeaveAnimComplete += () => { handleOnTutorialEnd(); };
		}
		else if (actionValue == "Mod") {
			ShowDimPanel();
			PartDetailPanel panel = (PartDetailPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PartDetail);
			panel.OnEnterAnimComplete += () => {
				tutPopup.RunButtonTutorial(panel.PartsDetailsBox.GetButton(PartsDetailsBox.MenuBtnIdx.Mod));
			};
		}
		else if (actionValue == "ModSlot01") {
			ShowDimPanel();
			PartModPanel panel = (PartModPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PartMod);
			tutPopup.RunButtonTutorial(panel.ModSlotButtons[0].TargetButton);
		}
		else if (actionValue == "ConfirmMod") {
			ShowDimPanel();
			ModPartConfirmPopPanel panel = (ModPartConfirmPopPanel)(MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.ModPartConfirmPopPanel));
			panel.InternalButtonAry[0].Btn.interactable = false;
			panel.OnLeaveAnimComplete += () => { handleOnTutorialEnd(); };
		}
		else if (actionValue == "Draw") {
			ShowDimPanel();
			
			UIPanelView shortcut = MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.ShortcutMenu);
			tutPopup.RunButtonTutorial(shortcut.ButtonList[3]);
		}
		else if (actionValue == "DrawItem01") {
			ShowDimPanel();
			DrawPanelView panel = (DrawPanelView)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.Draw);
			tutPopup.RunButtonTutorial(panel.GetPackageCell(0).WdBtns[0].Btn);
		}
		else if (actionValue == "DrawConfirm") {
			ShowDimPanel();
			DrawConfirmPopPanel panel = (DrawConfirmPopPanel)(MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.DrawConfirmPopPanel));
			panel.InternalButtonAry[0].Btn.interactable = false;
			panel.OnLeaveAnimComplete += () => { handleOnTutorialEnd(); };
		}
		
	}

	/// <summary>
	/// Shows the "INTRO_EARLY" hint; it needs tutPopup, which only StartTutorial creates.
	/// </summary>
	public void ReleaseTooEarly()
	{
		tutPopup.ShowHints(TwitchyDynamicLocalizer.Get("INTRO_EARLY"));
	}

	/// <summary>
	/// Both dim helpers toggle the popup's background object and skip it when the popup has none.
	/// </summary>
	public void HideDimPanel() {
		if (tutPopup.DimBackground != null) 
		{
			tutPopup.DimBackground.gameObject.SetActive(false);
		}
	}
	
	public void ShowDimPanel() {
		if (tutPopup.DimBackground != null) 
		{
			tutPopup.DimBackground.gameObject.SetActive(true);
		}
	}
}
