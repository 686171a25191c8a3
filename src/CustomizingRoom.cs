using UnityEngine;

/// <summary>
/// The garage room: the camera points the garage camera moves to, for the whole car and for each
/// part type.
/// </summary>
public class CustomizingRoom : MonoBehaviour {
	public enum CameraPointID {
		Select,
		Preview,
		FrontPoint,
		BackPoint,
		WholeCar = 6
	}

	/// <summary>
	/// The states of a garage car's first animation.
	/// </summary>
	public class VoxelCarUIInterface {
		public enum AnimStateIndex {
			Idle,
			Enter
		}
	}

	/// <summary>
	/// Indexed by CameraPointID.
	/// </summary>
	[SerializeField]
	private Transform[] cameraPoints;

	/// <summary>
	/// Indexed by EditablePartTypeEnum.
	/// </summary>
	[SerializeField]
	private Transform[] partsCameraPoints;

	public Transform GetCameraPoint(CameraPointID id) {
		return cameraPoints[(int)id];
	}

	/// <summary>
	/// The same point, for a camera that moves there freely (tweened) rather than snapping.
	/// </summary>
	public Transform GetCameraPointFreely(CameraPointID id) {
		return cameraPoints[(int)id];
	}

	public Transform GetPartsCameraPoint(EditablePartTypeEnum type) {
		return partsCameraPoints[(int)type];
	}
}
