using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The 3D model of a car: one Parts for every PartsID and the trail it leaves in a race. When a
/// chassis is mounted, the other parts move to the chassis' mount points (one per PartsID); the
/// tires ride on their wheels. Parts are selected for the garage by PartsID ranges.
/// </summary>
public class ModelCar : MonoBehaviour {
	[SerializeField]
	private Parts[] parts;
	[SerializeField]
	private Trail trail;
	[SerializeField]
	private Material dummyMaterial;
	[SerializeField]
	private Material unfocusMaterial;
	[SerializeField]
	private int focusLayer;
	[SerializeField]
	private int unfocusLayer;

	/// <summary>
	/// Raised for each part type taken off because a part it sits on was unmounted.
	/// </summary>
	public System.Action<EditablePartTypeEnum> onPartsUnmounted;

	private Transform cacheTransform;

	public Transform CacheTransform {
		get {
			if (cacheTransform == null) cacheTransform = transform;
			return cacheTransform;
		}
	}

	public Trail Trail {
		get { return trail; }
	}

	public Material DummyMaterial {
		get { return dummyMaterial; }
	}

	void Awake() {
		GetPart(PartsID.Chassis).onMounted += HandleOnChassisMounted;
	}

	/// <summary>
	/// Puts every part but the chassis and the tires on the chassis' mount point of its PartsID.
	/// </summary>
	private void HandleOnChassisMounted(PartsID chassisId) {
		Parts chassis = GetPart(PartsID.Chassis);
		if (chassis.RefPosAry == null) {
			return;
		}
		for (int i = 0; i < parts.Length; i++) {
			PartsID partId = (PartsID)i;
			if (partId == PartsID.Chassis || (partId >= PartsID.FLTire && partId <= PartsID.BRTire)) {
				continue;
			}
			if (i < chassis.RefPosAry.Length) {
				parts[i].CacheTransform.localPosition = chassis.RefPosAry[i];
			}
			if (chassis.RefRotAry != null && i < chassis.RefRotAry.Length) {
				parts[i].CacheTransform.localEulerAngles = chassis.RefRotAry[i];
			}
		}
	}

	public Parts GetPart(PartsID id) {
		return parts[(int)id];
	}

	public void SetBodyColor(Color32 color) {
		((BodyParts)GetPart(PartsID.Body)).ChangeColor(color);
	}

	/// <summary>
	/// Turns the wheels by val degrees; the tires turn with them.
	/// </summary>
	public void RollingTire(float val) {
		for (PartsID id = PartsID.FLWheel; id <= PartsID.BRWheel; id++) {
			GetPart(id).Animate(val);
		}
	}

	public void RollingRoller(float val) {
		for (PartsID id = PartsID.FLRoller; id <= PartsID.RRRoller; id++) {
			GetPart(id).Animate(val);
		}
	}

	/// <summary>
	/// Shows the parts from `from` to `to` (in PartsID order) as they are and dims the others.
	/// </summary>
	public void SelectPart(PartsID from, PartsID to) {
		for (int i = 0; i < parts.Length; i++) {
			parts[i].gameObject.SetActive(true);
			if (i >= (int)from && i <= (int)to) {
				parts[i].Focus(focusLayer);
			} else {
				parts[i].UnFocus(unfocusLayer, unfocusMaterial);
			}
		}
	}

	public void DeselectParts() {
		for (int i = 0; i < parts.Length; i++) {
			parts[i].gameObject.SetActive(true);
			parts[i].Focus(gameObject.layer);
		}
	}

	/// <summary>
	/// Hides the motor until the next selection.
	/// </summary>
	public void HideEngine() {
		GetPart(PartsID.Motor).gameObject.SetActive(false);
	}

	/// <summary>
	/// The part types that sit on a part of the given type and come off with it: the motor and the
	/// gearset on the chassis, the mid roller on the mid stay, the rear roller on the rear stay.
	/// </summary>
	public static List<EditablePartTypeEnum> GetLinkedPartsType(EditablePartTypeEnum type) {
		List<EditablePartTypeEnum> linked = new List<EditablePartTypeEnum>();
		switch (type) {
			case EditablePartTypeEnum.chassis:
				linked.Add(EditablePartTypeEnum.motor);
				linked.Add(EditablePartTypeEnum.gearset);
				break;
			case EditablePartTypeEnum.midstay:
				linked.Add(EditablePartTypeEnum.midroller);
				break;
			case EditablePartTypeEnum.rearstay:
				linked.Add(EditablePartTypeEnum.rearroller);
				break;
		}
		return linked;
	}
}
