using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One part of the 3D car (ModelCar), identified by its PartsID. Mount puts a part's mesh and
/// material on it; Unmount leaves a dummy in its place. RefPosAry and RefRotAry are the mount points
/// the part's resource gives for the other parts (the chassis gives one per PartsID).
/// </summary>
public class Parts : MonoBehaviour {
	public PartsID id;

	public System.Action<PartsID> onMounted;
	public System.Action<PartsID> onUnmounted;

	[SerializeField]
	protected bool isDummy = true;
	[SerializeField]
	private Vector3[] refPosAry;
	[SerializeField]
	private Vector3[] refRotAry;
	[SerializeField]
	private Material partsMaterial;

	private Transform cacheTransform;
	private MeshFilter meshFilter;
	private Renderer partRenderer;

	public Transform CacheTransform {
		get {
			if (cacheTransform == null) cacheTransform = transform;
			return cacheTransform;
		}
	}

	public Vector3[] RefPosAry {
		get { return refPosAry; }
		set { refPosAry = value; }
	}

	public Vector3[] RefRotAry {
		get { return refRotAry; }
		set { refRotAry = value; }
	}

	public Renderer PartRenderer {
		get {
			if (partRenderer == null) {
				partRenderer = GetComponent<Renderer>();
				if (partRenderer == null) partRenderer = gameObject.AddComponent<MeshRenderer>();
			}
			return partRenderer;
		}
	}

	public Mesh PartsMesh {
		get { return MeshFilter_.sharedMesh; }
		set { MeshFilter_.sharedMesh = value; }
	}

	/// <summary>
	/// The part's own material. The renderer shows it unless the part is unfocused.
	/// </summary>
	public Material PartsMaterial {
		get { return partsMaterial; }
		set {
			partsMaterial = value;
			PartRenderer.material = value;
		}
	}

	private MeshFilter MeshFilter_ {
		get {
			if (meshFilter == null) {
				meshFilter = GetComponent<MeshFilter>();
				if (meshFilter == null) meshFilter = gameObject.AddComponent<MeshFilter>();
			}
			return meshFilter;
		}
	}

	/// <summary>
	/// Takes the part's data entry (PartsData); the subclasses read what their type needs.
	/// </summary>
	public virtual void SetData(Dictionary<string, object> data) {
		isDummy = false;
	}

	public virtual void Mount(Parts3DRes res) {
		if (onUnmounted != null)
			onUnmounted(this.id);
		RefPosAry = res.refPos;
		RefRotAry = res.refRot;
		PartsMesh = res.mesh;
		if (res.mat != null) {
			PartsMaterial = new Material(res.mat);
			PartsMaterial.color = res.color;
		}
		if (onMounted != null)
			onMounted(this.id);
	}

	public virtual void Unmount(Material dummyMat = null) {
		isDummy = true;
		if (onUnmounted != null)
			onUnmounted(this.id);
		PartsMesh = null;
		PartsMaterial = dummyMat != null ? new Material(dummyMat) : null;
	}

	public virtual void Focus(int focusLayer) {
		gameObject.layer = focusLayer;
		PartRenderer.material = PartsMaterial;
	}

	public virtual void UnFocus(int unfocusLayer, Material unfocusMaterial) {
		gameObject.layer = unfocusLayer;
		PartRenderer.material = unfocusMaterial;
	}

	/// <summary>
	/// Turns the part by val degrees; a roller spins about its upright axis.
	/// </summary>
	public virtual void Animate(float val) {
		CacheTransform.Rotate(Vector3.up, val);
	}
}
