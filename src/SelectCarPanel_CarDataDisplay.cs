/*
 * Shows one car card: a name, six stat texts and an ability graph, with an optional second graph
 * for a comparison car. `AcceptDisplayValues` and `Set` either take a `CarSpecs` or build one from
 * `RaceCarData` plus the parts manager's static factors, store it with the name, and call
 * `Refresh`, which rewrites every text and graph axis. The name goes to the input field when one
 * is assigned, otherwise to the plain text, and finished edits are passed out through
 * `OnCarNameEdited`.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SelectCarPanel_CarDataDisplay : MonoBehaviour
{
	#region UI

	#endregion

	#region Core
	[SerializeField] protected CarSpecs car;
	[SerializeField] protected CarSpecs compareCar;

	//Well let's use string now...
	protected string carName;
	[SerializeField] protected InputField carNameInputField;
	[SerializeField] protected Text carNameValueText;

	[SerializeField] protected Text[] carDataValueTextAry;

	[SerializeField] protected AbilityGraph abilityGraph;
	[SerializeField] protected AbilityGraph diffAbilityGraph;
	/// <summary>
	/// Set by `SetCompareValues` and cleared by `DisableCompare`. Setting it does not redraw; the
	/// comparison graph appears on the next `Refresh`.
	/// </summary>
	private bool compareValue;

	#endregion

	/// <summary>
	/// Paired with the removal in `OnDisable`, so re-enabling the card does not add a second
	/// end-edit listener.
	/// </summary>
	void OnEnable()
	{
		if (carNameInputField != null)
		{
			carNameInputField.onEndEdit.AddListener(HandleOnEndEditName);
		}
	}

	void OnDisable()
	{
		if (carNameInputField != null)
		{
			carNameInputField.onEndEdit.RemoveListener(HandleOnEndEditName);
		}
	}

	/// <summary>
	/// Updates only the name; the stats and graphs keep their last values.
	/// </summary>
	public void SetCarName(string carname)
	{
		carName = carname;

		if (carNameInputField == null)
		{
			carNameValueText.text = carName;
		}
		else
		{
			carNameInputField.text = carName;
		}
	}
	
	#region InternalEvents

	/// <summary>
	/// Writes the six stats into text slots 0 to 5 in a fixed order; speed is shown as-is and the
	/// others are floored. Each graph axis is the stat divided by its factor, except weight, which
	/// is inverted as 6 minus weight divided by its factor: with an assumed weight of 1200 and
	/// factor 400, 6 - 3 gives 3, so heavier cars score lower. A zero weight gives 0 rather than 6.
	/// </summary>
	protected void Refresh()
	{
		if (carNameInputField == null)
		{
			carNameValueText.text = carName;
		}
		else
		{
			carNameInputField.text = carName;
		}

		carDataValueTextAry[0].text = car.CarSpeed().ToString();
		carDataValueTextAry[1].text = Mathf.FloorToInt(car.CarDriveForce()).ToString();
		carDataValueTextAry[2].text = Mathf.FloorToInt(car.CarWeight()).ToString();
		carDataValueTextAry[3].text = Mathf.FloorToInt(car.CarTotalAntiRes()).ToString();
		carDataValueTextAry[4].text = Mathf.FloorToInt((float)car.CarStability()).ToString();
		carDataValueTextAry[5].text = Mathf.FloorToInt((float)car.CarDownForce()).ToString();
		
		abilityGraph.SetAbilityValues(0, car.CarSpeed() / GameStaticSettings.UIStatics.SPEED_ABILITY_FACTOR);
		abilityGraph.SetAbilityValues(1, car.CarDriveForce() / GameStaticSettings.UIStatics.FORCE_ABILITY_FACTOR);
		if (car.CarWeight() != 0)
		{
			abilityGraph.SetAbilityValues(2, 6 - car.CarWeight() / GameStaticSettings.UIStatics.WEIGHT_ABILITY_FACTOR);
		}
		else
		{
			abilityGraph.SetAbilityValues(2, 0);
		}
		if (car.CarTotalAntiRes() != 0)
		{
			abilityGraph.SetAbilityValues(3, car.CarTotalAntiRes() / GameStaticSettings.UIStatics.ANTI_RES_ABILITY_FACTOR);
		}
		else
		{
			abilityGraph.SetAbilityValues(3, 0);
		}
		abilityGraph.SetAbilityValues(4, car.CarStability() / GameStaticSettings.UIStatics.STABILITY_ABILITY_FACTOR);
		abilityGraph.SetAbilityValues(5, car.CarDownForce() / GameStaticSettings.UIStatics.DOWNFORCE_ABILITY_FACTOR);

		// The comparison graph is only switched on here and only switched off in `DisableCompare`.
		if (compareValue)
		{
			diffAbilityGraph.gameObject.SetActive(true);
			diffAbilityGraph.SetAbilityValues(0, compareCar.CarSpeed() / GameStaticSettings.UIStatics.SPEED_ABILITY_FACTOR);
			diffAbilityGraph.SetAbilityValues(1, compareCar.CarDriveForce() / GameStaticSettings.UIStatics.FORCE_ABILITY_FACTOR);
			if (compareCar.CarWeight() != 0)
			{
				diffAbilityGraph.SetAbilityValues(2, 6 - compareCar.CarWeight() / GameStaticSettings.UIStatics.WEIGHT_ABILITY_FACTOR);
			}
			else
			{
				diffAbilityGraph.SetAbilityValues(2, 0);
			}
			if (compareCar.CarTotalAntiRes() != 0)
			{
				diffAbilityGraph.SetAbilityValues(3, compareCar.CarTotalAntiRes() / GameStaticSettings.UIStatics.ANTI_RES_ABILITY_FACTOR);
			}
			else
			{
				diffAbilityGraph.SetAbilityValues(3, 0);
			}
			diffAbilityGraph.SetAbilityValues(4, compareCar.CarStability() / GameStaticSettings.UIStatics.STABILITY_ABILITY_FACTOR);
			diffAbilityGraph.SetAbilityValues(5, compareCar.CarDownForce() / GameStaticSettings.UIStatics.DOWNFORCE_ABILITY_FACTOR);
		}
	}

	/// <summary>
	/// Does the same as `Set(string, CarSpecs)`.
	/// </summary>
	protected void DisplayCarDataValue(string name, CarSpecs _carSpecs)
	{
		carName = name;
		car = _carSpecs;
		Refresh();
	}

	#endregion

	#region InterfaceMethod

	public void AcceptDisplayValues(string name, CarSpecs _carSpecs)
	{
		DisplayCarDataValue(name, _carSpecs);
	}

	/// <summary>
	/// `CarSpecs` is built fresh from the car data each call, so later changes to that data are
	/// only shown after this is called again.
	/// </summary>
	public void AcceptDisplayValues(RaceCarData carData)
	{
		CarSpecs tempCarSpecs = new CarSpecs(carData, GameDataManager.PartsDataManager.RaceStaticFactors);

		DisplayCarDataValue(carData.Name, tempCarSpecs);
	}

	public void SetCompareValues(RaceCarData carData)
	{
		compareCar = new CarSpecs(carData, GameDataManager.PartsDataManager.RaceStaticFactors);
		compareValue = true;
	}

	/// <summary>
	/// Hides the comparison graph at once, without waiting for a `Refresh`.
	/// </summary>
	public void DisableCompare()
	{
		compareValue = false;
		diffAbilityGraph.gameObject.SetActive(false);
	}

	#endregion

	#region CarBoxSetters


	public void Set(RaceCarData carData)
	{
		CarSpecs tempCarSpecs = new CarSpecs(carData, GameDataManager.PartsDataManager.RaceStaticFactors);

		Set(carData.Name, tempCarSpecs);
	}

	public void Set(string _name, CarSpecs _carSpecs)
	{
		car = _carSpecs;
		carName = _name;
		Refresh();
	}

	public void AcceptRefresh()
	{
		Refresh();
	}

	public void SetCarNameEditActive(bool isActive)
	{
		carNameInputField.gameObject.SetActive(isActive);
	}

	/// <summary>
	/// Receives the text from the name field's end-edit event.
	/// </summary>
	public Action<string> OnCarNameEdited;

	private void HandleOnEndEditName(string newName)
	{
		if (OnCarNameEdited != null)
		{
			OnCarNameEdited(newName);
		}
	}

	#endregion
}
