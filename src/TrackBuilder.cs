using UnityEngine;
using System.Collections.Generic;

public class TrackBuilder : MonoBehaviour {
	public GameObject[] partsPrefabs;

	public RaceCameraConroller cameraConroller;

	public Track trackData;

	public List<GameObject> partsList;

	/// <summary>
	/// Earlier parts are not removed here, so call RemoveTrack first.
	/// </summary>
	public void BuildTrack() {
		partsList = new List<GameObject>();

		foreach (TrackPartsData data in trackData.partsDataList) {
			InstantiateParts(data);
		}

        // These are destroyed immediately and the list is cleared, so SetPointData finds nothing
        // left to destroy.
        if (cameraConroller.cameraPoints.Count != 0) {
            foreach (CameraPoint camPoint in cameraConroller.cameraPoints) {
                DestroyImmediate(camPoint.gameObject);
            }
        }

        cameraConroller.cameraPoints.Clear();
        cameraConroller.SetPointData(trackData.cameraPointsJson);
    }

	public void RemoveTrack() {
		foreach (GameObject tPart in partsList) {
			Destroy(tPart);
		}

		partsList.Clear();
	}

	void InstantiateParts(TrackPartsData data) {
		// partsPrefabs must follow TrackPartsType value order.
		GameObject TrackPart = Instantiate(partsPrefabs[(int)data.type]) as GameObject;

		TrackPart.layer = gameObject.layer;
		TrackPart.transform.SetParent(transform);
		TrackPart.transform.localScale = TrackPart.transform.localScale * transform.lossyScale.x;
		TrackPart.transform.localPosition = data.position;
		// Position is local, but the rotation is set in world space.
		TrackPart.transform.eulerAngles = data.eulerAngles;

		partsList.Add(TrackPart);
	}
}
