/*
 * Runs the car-select screen as a 3D world of the player's cars. On first entry it fetches the
 * panel, builds the world, and wires the panel's gesture and button callbacks to the world's
 * focus, select and add-car callbacks in both directions. Detail-panel buttons lead to editing,
 * setting the main car, deleting, the inventory, or a data display. Create, delete and rename go
 * through CustomizationAPIHandler behind a loader page, and a successful create or delete ends the
 * world and rebuilds it behind the curtain. selectedCarID is the shared state these paths read,
 * and OnExit ends the world and turns the main 3D camera back on.
 */
using UnityEngine;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using Twitchy;
using Twitchy.Localization;
using LogicalClasses;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("GameUI")]
	public class CarSelect3DWorldAction : TwitchyGroupedAction 
	{
		[UIHint(UIHint.Variable)]
		public FsmInt selectedCar;

		[UIHint(UIHint.FsmEvent)]
		public FsmEvent selectEvent;
		[UIHint(UIHint.FsmEvent)]
		public FsmEvent selectCarEvent;
		[UIHint(UIHint.FsmEvent)]
		public FsmEvent inventoryEvent;

		[UIHint(UIHint.Variable)]
		public FsmString selectedCarID;

		/// <summary>
		/// Maps each car ID to that car's key/value details, as returned by GetCarList; CreateWorld
		/// replaces it on every call.
		/// </summary>
		protected Dictionary<string, Dictionary<string,string>> carsDatas;

		protected CarSelect3DWorldPanel panel;
		protected CarSelect3DWorld world;

		/// <summary>
		/// Set while a create request is pending, so repeated add taps are ignored until the reply
		/// arrives.
		/// </summary>
		private bool addingCar = false;
		/// <summary>
		/// Slot count taken from NumOfCarSlot; atAddCar refuses to add once numOfCar reaches it.
		/// </summary>
		private int carNumLimit = 1;
		private int numOfCar = 1;

		/// <summary>
		/// Passed to the world as its creation callback, so the camera lands on whichever car
		/// selectedCarID holds at that moment.
		/// </summary>
		protected void atWorldCreated()
		{
			world.AcceptFocusCarImmediately(selectedCarID.Value);
		}

		/// <summary>
		/// Must run after panel is set, since it writes the panel's callbacks; calling it again
		/// rebinds everything to the new world.
		/// </summary>
		protected void CreateWorld()
		{
			world = CarRoomController.AcceptCreateCarSelect3DWorld ();
			panel.onDrag = world.HandleOnDrag;
			panel.onEndDrag = world.HandleOnEndDrag;
			panel.onScaled = world.HandleScaled;
			panel.onScaleEnd = world.HandleScaleEnd;
			panel.onRotated = world.HandleRotated;
			panel.onRotateEnd = world.HandleRotateEnd;
			panel.onTapped = world.HandleTapped;

			// Renaming is wired only when the EDIT_CAR_NAME function is unlocked; otherwise the
			// panel's edit control is turned off.
			if(GameDataManager.SystemSettingManager.CheckFunctionUnlock("EDIT_CAR_NAME"))
			{
				panel.OnCarNameEdited = atCarNameEdited;
			}
			else
			{
				panel.DisableCarNameEdit();
			}
			panel.OnClickPanelButton = handleOnClickCarDetailPanelBtn;

			world.onScalingStarted = panel.HandleOnWorldScalingStarted;
			world.onScalingCompleted = panel.HandleOnWorldScalingCompleted;
			// Focusing a car only updates the ID and the detail card; it does not change
			// selectedCar.
			world.onCarFocused = (string _carID) => 
			{
				selectedCarID.Value = _carID;
				RaceCarData selectedCarDetail = GameDataManager.PlayerDataManager.GetRaceCarData (_carID);
				panel.AcceptShowCarDetail(selectedCarDetail, false);
			};
			world.onCarSelected = (string _carID) => 
			{
				// selectedCar gets the car's position in the dictionary's enumeration order, so
				// the third key gives 2. An ID not in carsDatas leaves it unchanged.
				int i = 0;
				foreach (KeyValuePair<string, Dictionary<string,string>> entry in carsDatas) 
				{
					if(entry.Key == _carID)
					{
						selectedCar.Value = i;
						break;
					}
					i++;
				}
				selectedCarID.Value = _carID;
				atEditeCar ();
			};
			world.onAddCarSlotFocused = (int _addCarSlotIdx) => 
			{
				panel.AcceptWorldAddCarSlotFocused();
			};
			world.onMoving = panel.HandleOnWorldMoving;
			world.onAddCar = atAddCar;

			Dictionary<string, Dictionary<string,string>> _cars = GameDataManager.PlayerDataManager.GetCarList ();
			numOfCar = _cars.Count;

			// Grows PlayerData.MyPlayer.Cars with CarData built from Random.Range(0, 50) values (0
			// to 49) until it holds as many entries as the car list. For example, 3 listed cars
			// and 1 stored entry adds two entries, named "Car001" and "Car002".
			int toCreate = numOfCar - PlayerData.MyPlayer.Cars.Count;
			for(int i = 0; i < toCreate; ++i)
			{
				PlayerData.MyPlayer.Cars.Add(
					new CarData(UnityEngine.Random.Range(0, 50).ToString(), 
						UnityEngine.Random.Range(0, 50), 
						UnityEngine.Random.Range(0, 50), 
						UnityEngine.Random.Range(0, 50), 
						UnityEngine.Random.Range(0, 50), 
						UnityEngine.Random.Range(0, 50), 
						UnityEngine.Random.Range(0, 50),
						"Car00" + PlayerData.MyPlayer.Cars.Count)
				);
			}

			// At most one empty add-car slot is shown: a limit of 5 with 3 cars gives 1, and a
			// limit of 3 with 3 cars gives 0.
			int toAdd = 0;
			carNumLimit = GameDataManager.PlayerDataManager.NumOfCarSlot;
			if(carNumLimit > numOfCar)
			{
				toAdd = (carNumLimit - numOfCar);
				if(toAdd > 1)
				{
					toAdd = 1;
				}
			}

			carsDatas = _cars;
			world.AcceptStartSquareSpiralBasedWorld (carsDatas, atWorldCreated, toAdd);

			panel.PlayViewEnterAnimation();
		}

		protected override void firstPageEntering()
		{
			// Set before CreateWorld so the world's creation callback focuses the main car.
			selectedCarID.Value = GameDataManager.PlayerDataManager.MainCarId;

			panel = (CarSelect3DWorldPanel)MainUIController.Instance.GetPanelView (MainUIController.PanelViewID.CarSelect3DWorld);
			panel.SetEditMode ();
			panel.SetCurtainSprite (MainUIController.Instance.BackgroundController.LastMainBGSprite);

			// Turned back on in OnExit.
			MainUIController.Instance.Main3DCamera.gameObject.SetActive (false);

			CreateWorld ();

			base.firstPageEntering ();
		}

		/// <summary>
		/// Sends the delete request from the loader page's callback. On success the world is torn
		/// down and rebuilt behind the curtain; on failure touch is restored. Both paths remove the
		/// loader.
		/// </summary>
		protected void DeleteCar()
		{
			addPage(MainUIController.PageEnum.Loader, null, () =>
				{
					CustomizationAPIHandler.DeleteCar(selectedCarID.Value, (bool _isSuccess) => 
					{
						if(_isSuccess)
						{
							numOfCar = GameDataManager.PlayerDataManager.GetCarList().Count;
							// Focus falls back to the main car, since the deleted ID no longer
							// exists.
							selectedCarID.Value = GameDataManager.PlayerDataManager.MainCarId;
							panel.SetCurtainSprite(panel.CurtainOriginalSprite);
							panel.ShowOrHideCurtain(true, () =>
								{
									world.AcceptEndWorld();
									CreateWorld();
									panel.AtWorldAddCar();
									panel.SetWorldTouchable(true);
								});
						}
						else
						{
							panel.SetWorldTouchable(true);
						}

						removePage(MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
					});
				}, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
		}

		/// <summary>
		/// Does nothing if the selected car is already the main car. A car that fails
		/// CheckIsCarRaceable gets a message popup instead of a request.
		/// </summary>
		private void setMainCar()
		{
			if (selectedCarID.Value == GameDataManager.PlayerDataManager.MainCarId)
			{
				return;
			}

			if (CarRoomController.CheckIsCarRaceable(carsDatas[selectedCarID.Value]))
			{
				addPage(MainUIController.PageEnum.Loader, null, () =>
					{
						CustomizationAPIHandler.SetMainCar(selectedCarID.Value, (bool _isSuccess) => 
						{
							if (_isSuccess)
							{
								// On success the detail card is redrawn with its second argument
								// true, where a plain focus passes false.
								panel.InternalButtonAry[1].Btn.interactable = false;

								RaceCarData selectedCarDetail = GameDataManager.PlayerDataManager.GetRaceCarData (selectedCarID.Value);
								panel.AcceptShowCarDetail(selectedCarDetail, true);
							}

							removePage(MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
						});
					}, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
			}
			else
			{
				PopupController.AddMessagePopup (" ", TwitchyDynamicLocalizer.Get("MAIN_CAR_MUST_RACEABLE"));
			}
		}

		private void atEditeCar()
		{
			changeGroupAction(0);

			FlurryTopManager.LogClickEditCarBtn("Car Select", GameDataManager.PlayerDataManager.MainCarId == selectedCarID.Value);
		}

		/// <summary>
		/// numOfCar is bumped before the request so the limit check counts a pending car. It is
		/// then reset from the real car list when the reply arrives, whether or not the request
		/// succeeded.
		/// </summary>
		protected void atAddCar()
		{
			if (addingCar)
			{
				return;
			}

			if (numOfCar >= carNumLimit)
			{
				PopupController.AddMessagePopup (" ", TwitchyDynamicLocalizer.Get("CAR_SLOT_INVLIMIT"));
				return;
			}
			else if (numOfCar < carNumLimit)
			{
				++numOfCar;
			}


			addingCar = true;
			// The new car's details come from CreateCarFromFreeParts; the request itself is sent
			// from the loader page's callback.
			Dictionary<string, string> newCarDetail = GameDataManager.PlayerDataManager.CreateCarFromFreeParts ();
			addPage(MainUIController.PageEnum.Loader, () =>
				{
					CustomizationAPIHandler.CreateCar(newCarDetail, (bool _isSuccess) => 
					{
						addingCar = false;
						numOfCar = GameDataManager.PlayerDataManager.GetCarList().Count;

						if(_isSuccess)
						{
							panel.SetCurtainSprite (panel.CurtainOriginalSprite);
							panel.ShowOrHideCurtain(true, () =>
							{
								world.AcceptEndWorld();
								CreateWorld();
								// After the rebuild, carsDatas holds the new list and the last
								// entry in its enumeration gets focus.
								world.AcceptFocusCarImmediately(carsDatas.Count - 1);
								panel.AtWorldAddCar();
							});

							FlurryTopManager.LogClickCreateCar(GameDataManager.PlayerDataManager.NumOfCar, GameDataManager.PlayerDataManager.NumOfCarSlot);
						}
						removePage(MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
					});
				}, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
				

		}

		protected void atCarNameEdited(string _newName)
		{
			// The dictionary indexer throws KeyNotFoundException if selectedCarID is not a key of
			// carsDatas.
			Dictionary<string, string> carPartIdDict = this.carsDatas[selectedCarID.Value];

			string oldName = carPartIdDict["name"];

			if (oldName != _newName)
			{
				// The new name is written into the cached entry before the request, and that whole
				// entry is sent to UpdateCar.
				carPartIdDict["name"] = _newName;
				addPage(MainUIController.PageEnum.Loader, () =>
					{
						CustomizationAPIHandler.UpdateCar(selectedCarID.Value, carPartIdDict, (bool _isSuccess) => 
							{
								if(_isSuccess)
								{
									RaceCarData selectedCarDetail = GameDataManager.PlayerDataManager.GetRaceCarData (selectedCarID.Value);
									panel.SetCarName(selectedCarDetail.Name);
								}
								removePage(MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
							});
					}, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
			}
			else
			{

				// An unchanged name sends no request and just redraws the stored name.
				RaceCarData selectedCarDetail = GameDataManager.PlayerDataManager.GetRaceCarData (selectedCarID.Value);
				panel.SetCarName(selectedCarDetail.Name);
			}
		}

		/// <summary>
		/// Index 0 edits, 1 sets the main car, 2 deletes, 3 opens the inventory and 4 toggles the
		/// data display; any other value does nothing.
		/// </summary>
		protected void handleOnClickCarDetailPanelBtn(int _idx)
		{
			if (_idx == 0)
			{
				atEditeCar();
			}
			else if (_idx == 1)
			{
				setMainCar();
			}
			else if (_idx == 2)
			{
				// Deleting needs at least two cars and never applies to the main car.
				if (carsDatas == null || carsDatas.Count <= 1)
				{
					return;
				}
				if (selectedCarID.Value == GameDataManager.PlayerDataManager.MainCarId)
				{
					return;
				}
				

				// World touch stays off until the popup is answered, or until the delete finishes.
				panel.SetWorldTouchable(false);
				RaceCarData selectedCarDetail = GameDataManager.PlayerDataManager.GetRaceCarData (selectedCarID.Value);
				PopupPanel deleteCarPopup = PopupController.AddConfirmPopup(string.Empty, 
					string.Format(TwitchyDynamicLocalizer.Get("DELETE_CAR_CONFIRM_MSG"),selectedCarDetail.Name), 
					TwitchyDynamicLocalizer.Get("YES"), TwitchyDynamicLocalizer.Get("NO"));

				deleteCarPopup.onResponded = (PopupPanel.ResponseEnum _response) =>
				{
					if(_response == PopupPanel.ResponseEnum.Yes)
					{
						DeleteCar();
					}
					else
					{
						panel.SetWorldTouchable(true);
					}
				};

				
			}
			else if (_idx == 3)
			{
				FlurryTopManager.LogClickInventoryButton(startingPage.ToString());
				changeAction(inventoryEvent);
			}
			else if(_idx == 4)
			{
				panel.ShowOrHideDataDisplay();
			}
		}

		/// <summary>
		/// Leaving through selectEvent carries this panel's background over to the main background
		/// and the curtain; any other event restores the curtain's original sprite.
		/// </summary>
		protected override void atBeginLeave(string _executingEvent)
		{
			if (_executingEvent == selectEvent.Name)
			{
				Sprite bgSprite = ((CarSelect3DWorldPanel)MainUIController.Instance.GetPanelView (MainUIController.PanelViewID.CarSelect3DWorld)).BackgroundSprite;
				MainUIController.Instance.BackgroundController.MainBG.sprite = bgSprite;
				panel.SetCurtainSprite (bgSprite);
			}
			else
			{
				panel.SetCurtainSprite (panel.CurtainOriginalSprite);
			}

			base.atBeginLeave (_executingEvent);
		}

		public override void OnExit()
		{
			world.AcceptEndWorld ();
			MainUIController.Instance.Main3DCamera.gameObject.SetActive (true);
			base.OnExit();
		}

		public override void OnEnter()
		{
			base.OnEnter();
			LightingController.SetSelectCar();
		}
	}
}
