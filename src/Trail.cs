using UnityEngine;

/// <summary>
/// The streak a racing car leaves behind. Nothing is drawn until StartEmit; lifeTime is how long a
/// point of the streak stays (the race sets it from the car's speed) and Pause freezes it.
/// </summary>
public class Trail : MonoBehaviour {
	public float lifeTime = 0.01f;

	[SerializeField]
	private TrailRenderer trailRenderer;

	private bool emitting;
	private bool paused;

	public bool Pause {
		set { paused = value; }
	}

	void Awake() {
		if (trailRenderer == null) {
			trailRenderer = gameObject.AddComponent<TrailRenderer>();
		}
		trailRenderer.enabled = false;
	}

	public void StartEmit() {
		emitting = true;
		trailRenderer.enabled = true;
		trailRenderer.time = lifeTime;
	}

	void LateUpdate() {
		if (emitting && !paused) {
			trailRenderer.time = lifeTime;
		}
	}
}
