using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A race camera point. The camera sits on offsetPoint, a child of the point, and looks at the car.
/// A following point moves with the car and turns with its heading, so offsetPoint stays behind it;
/// a fixed point stays where the track put it. Data keys: position, rotation, offset ("x,y,z"),
/// fov, follow.
/// </summary>
public class CameraPoint : MonoBehaviour {
	public float fieldOfView = 60f;
	public Transform offsetPoint;

	[SerializeField]
	private bool follow;

	void Awake() {
		if (offsetPoint == null) {
			offsetPoint = new GameObject("OffsetPoint").transform;
			offsetPoint.SetParent(transform, false);
		}
	}

	public void UpdateTransform(Transform target, Vector3 targetOffset, Vector3 rotateOffset) {
		if (follow) {
			transform.position = target.position;
			transform.rotation = Quaternion.Euler(0, target.eulerAngles.y, 0);
		}
		offsetPoint.LookAt(target.position + targetOffset);
		offsetPoint.eulerAngles += rotateOffset;
	}

	public void SetData(Dictionary<string, object> data) {
		transform.localPosition = Util.StringToVector3((string)data["position"], ',');
		transform.localEulerAngles = Util.StringToVector3((string)data["rotation"], ',');
		offsetPoint.localPosition = Util.StringToVector3((string)data["offset"], ',');
		fieldOfView = Convert.ToSingle(data["fov"]);
		follow = Convert.ToBoolean(data["follow"]);
	}

	public Dictionary<string, object> GetData() {
		Dictionary<string, object> data = new Dictionary<string, object>();
		data["position"] = VectorToString(transform.localPosition);
		data["rotation"] = VectorToString(transform.localEulerAngles);
		data["offset"] = VectorToString(offsetPoint.localPosition);
		data["fov"] = fieldOfView;
		data["follow"] = follow;
		return data;
	}

	private static string VectorToString(Vector3 v) {
		return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1},{2}", v.x, v.y, v.z);
	}
}
