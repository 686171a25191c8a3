using System.Collections.Generic;
using HutongGames.PlayMaker;

	/// <summary>
	/// PlayMaker action that runs the loading bar, then picks a default car when none is set and
	/// prepares its model.
	/// </summary>
	[ActionCategory("GameUI")]
    public class LoadingPanelAction : FsmStateAction
	{
        [UIHint(UIHint.Variable)]
        public FsmObject loadingViewObject;
        public FsmString selectedCarID;
	
        protected void LoadModelCar()
        {
            // Assign car id when the car id is not set before, even when the car id be assign, the cars on room panel won't changed at first
            if (string.IsNullOrEmpty (this.selectedCarID.Value))
            {
                Dictionary<string, Dictionary<string, string>> carData = GameDataManager.PlayerDataManager.GetCarList ();
                string carId = string.Empty;
                foreach (var data in carData)
                {
                    // The first entry of the car list is taken as the default.
                    carId = data.Key;
                    this.selectedCarID.Value = carId; // Save to blackboard
                    break;
                }

                // Load Car Model and make sure it finish before disable dim background
                CarManager.SetupPlayerCar (CarRoomController.Instance.CustomModelCar, carId, (string carName) => {
                    // Hack fix for Post on main exit disable the car due to no click(but cars still being loaded last page)
                    CarRoomController.Instance.HideCar ();
                    // Finish runs from the setup callback; when a car id was already set
                    // the state finishes right away instead.
                    this.Finish ();
                });
            }
            else
            {
                this.Finish ();
            }
        }

        public override void OnEnter()
		{
            // With no loading view set nothing happens, and the action does not finish.
            if (this.loadingViewObject.Value != null)
            {
                LoadingPanelView loadingPanelView = (LoadingPanelView)this.loadingViewObject.Value;
                // The bar tweens from 0 to 1 over one second before the car is loaded.
                LeanTween.value (loadingPanelView.gameObject, loadingPanelView.SetLoadingPercentage, 0f, 1f, 1f).setEase (LeanTweenType.easeInOutQuint).setOnComplete (() => {
                    this.LoadModelCar ();
                });
            }
		}
	}
