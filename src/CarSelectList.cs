using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A row of garage cars, each with its camera point. Selecting a car moves the camera
/// (targetCamObject) to that car's point; FreeMove slides it along the row while dragging.
/// </summary>
public class CarSelectList : MonoBehaviour {
	public GameObject targetCamObject;
	public System.Action<int> onListMoveEnd;

	[SerializeField]
	private float distanceBetweenCars = 10f;
	[SerializeField]
	private float moveTime = 0.3f;

	private List<ModelCarUIInterface> cars = new List<ModelCarUIInterface>();
	private List<Transform> camPoints = new List<Transform>();
	private int selectedCarIdx;

	public List<ModelCarUIInterface> Cars {
		get { return cars; }
	}

	public int SelectedCarIdx {
		get { return selectedCarIdx; }
	}

	public int Length {
		get { return cars.Count; }
	}

	public float DistanceBetweenCamPoints {
		get { return distanceBetweenCars; }
	}

	/// <summary>
	/// Lays numOfCar cars along the list's x axis; each car's camera point has the given local
	/// position and angles relative to its car.
	/// </summary>
	public void CreateCarListWithCameraPoint(int numOfCar, ModelCarUIInterface carPrefab, Vector3 camPos, Vector3 camEuler) {
		for (int i = 0; i < numOfCar; i++) {
			Vector3 carPos = new Vector3(i * distanceBetweenCars, 0, 0);

			ModelCarUIInterface car = Instantiate(carPrefab);
			car.transform.SetParent(transform, false);
			car.transform.localPosition = carPos;
			cars.Add(car);

			Transform point = new GameObject("CameraPoint" + i).transform;
			point.SetParent(transform, false);
			point.localPosition = carPos + camPos;
			point.localEulerAngles = camEuler;
			camPoints.Add(point);
		}
	}

	public void SelectCar(int idx) {
		if (cars.Count == 0) {
			return;
		}
		selectedCarIdx = Mathf.Clamp(idx, 0, cars.Count - 1);
		if (targetCamObject == null) {
			return;
		}
		int selected = selectedCarIdx;
		LeanTween.cancel(targetCamObject);
		targetCamObject.transform.rotation = camPoints[selected].rotation;
		LeanTween.move(targetCamObject, camPoints[selected].position, moveTime).setOnComplete(() => {
			if (onListMoveEnd != null) {
				onListMoveEnd(selected);
			}
		});
	}

	public void SelectNextCar() {
		SelectCar(selectedCarIdx + 1);
	}

	public void SelectPrevCar() {
		SelectCar(selectedCarIdx - 1);
	}

	/// <summary>
	/// Puts the camera `space` along the row from the selected car's point.
	/// </summary>
	public void FreeMove(float space) {
		if (targetCamObject == null || cars.Count == 0) {
			return;
		}
		LeanTween.cancel(targetCamObject);
		targetCamObject.transform.position = camPoints[selectedCarIdx].position + transform.right * space;
	}
}
