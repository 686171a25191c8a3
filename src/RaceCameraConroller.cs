using UnityEngine;
using MiniJSON;
using System.Collections.Generic;

/// <summary>
/// Places targetCam at one CameraPoint at a time, following target.
/// </summary>
public class RaceCameraConroller : MonoBehaviour {

	public CameraPoint cameraPointPrefab;
	public CameraPoint startCamPoint;
    public CameraPoint failCamPoint;

	private bool focusOnStartPoint;
    private bool focusOnFailPoint;

	public List<CameraPoint> cameraPoints;

	public Camera targetCam;
	public Transform target;

	private int targetPointIdx;

	private bool cameraOn;
	private Transform targetCamTrans;

	private float screenOffset = 4f;
    private Vector3 camRotateOffset = Vector3.zero;
    public Vector3 targetOffset = Vector3.zero;

	public bool FocusOnStartPoint { get { return focusOnStartPoint;} }
    public bool FocusOnFailPoint { get { return focusOnFailPoint; } }

	public int NumOfCameraPoints { get {return cameraPoints.Count;} }
	public int TargetPointIdx { get {return targetPointIdx;} }

	public float FieldOfView { get { return targetCam.fieldOfView; } set { targetCam.fieldOfView = value; } }

	public void FocusStartPoint() {
		focusOnStartPoint = true;
        focusOnFailPoint = false;

		FieldOfView = startCamPoint.fieldOfView;

		// The start view ignores targetOffset and camRotateOffset. targetCamTrans is set only in
		// Start, so Start must have run first.
		startCamPoint.UpdateTransform(target, Vector3.zero, Vector3.zero);

		targetCamTrans.position = startCamPoint.offsetPoint.position;
		targetCamTrans.rotation = startCamPoint.offsetPoint.rotation;

	}

    /// <summary>
    /// This does not clear focusOnStartPoint. UpdateCamera checks start focus first, so the fail
    /// view tracks only after that flag is cleared.
    /// </summary>
    public void FocusFailPoint() {
        focusOnFailPoint = true;
        FieldOfView = failCamPoint.fieldOfView;

        failCamPoint.UpdateTransform(target, targetOffset, camRotateOffset);

        targetCamTrans.position = failCamPoint.offsetPoint.position;
        targetCamTrans.rotation = failCamPoint.offsetPoint.rotation;
    }

	public void NextCameraPoint() {
        focusOnStartPoint = false;

        int targetP = targetPointIdx + 1;

        // Wraps from the last point back to the first.
        if (targetP >= cameraPoints.Count)
            targetP = 0;

		ChangeCameraPoint(targetP);
	}

	public void ChangeCameraPoint(int targetP) {
		focusOnStartPoint = false;

		// An index out of range changes nothing, but start focus is still dropped.
		if (targetP < 0 || targetP >= cameraPoints.Count)
			return;

		targetPointIdx = targetP;
		FieldOfView = cameraPoints[targetP].fieldOfView;
	}


	public void SetTarget(Transform _target) {
		target = _target;
	}

	public void CameraOn() {
		cameraOn = true;
		targetCam.gameObject.SetActive(true);
	}

	public void CameraOff() {
		cameraOn = false;
		targetCam.gameObject.SetActive(false);
	}

	void Start () {
		targetCamTrans = targetCam.transform;
	}

	void Update () {
	}

	/// <summary>
	/// Unity's Update is empty, so a caller must invoke this each frame. The default branch needs
	/// at least one camera point.
	/// </summary>
	public void UpdateCamera() {
		if (focusOnStartPoint) {

		} else if(focusOnFailPoint){
            failCamPoint.UpdateTransform(target, targetOffset, camRotateOffset);
            targetCamTrans.position = failCamPoint.offsetPoint.position;
            targetCamTrans.rotation = failCamPoint.offsetPoint.rotation;

        } else {
			cameraPoints[targetPointIdx].UpdateTransform(target, targetOffset, camRotateOffset);

			targetCamTrans.position = cameraPoints[targetPointIdx].offsetPoint.position;
			targetCamTrans.rotation = cameraPoints[targetPointIdx].offsetPoint.rotation;
		}
	}

	public void SetPointData(string cameraPointsJson) {
		// The JSON must be an array of objects, because the casts below throw otherwise.
		List<object> camPoints = (List<object>)Json.Deserialize(cameraPointsJson);

        if (cameraPoints.Count != 0) {
            foreach (CameraPoint point in cameraPoints) {
                Destroy(point.gameObject);
            }
        }

        cameraPoints = new List<CameraPoint>();

		for (int i = 0; i < camPoints.Count; i++) {
            CameraPoint camPoint = Instantiate(cameraPointPrefab) as CameraPoint;
            camPoint.name = "Point" + i.ToString();
            camPoint.transform.SetParent(transform);
			camPoint.SetData((Dictionary<string, object>)camPoints[i]);
			cameraPoints.Add(camPoint);
		}

		// Keeps targetPointIdx valid after loading fewer points.
		if (targetPointIdx >= cameraPoints.Count)
			targetPointIdx = 0;
	}

	/// <summary>
	/// Produces the same array layout that SetPointData reads.
	/// </summary>
	public string BuildCamData() {
		List<Dictionary<string, object>> camPointDataList = new List<Dictionary<string, object>>();

		foreach (CameraPoint point in cameraPoints) {
			camPointDataList.Add(point.GetData());
		}

		return Json.Serialize(camPointDataList);
	}
}
