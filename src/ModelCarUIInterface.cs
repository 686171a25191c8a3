using UnityEngine;

/// <summary>
/// Holds a ModelCar for the garage screens, with its animations (Anims), its shadow and the swinger
/// that sways it with the device's tilt.
/// </summary>
public class ModelCarUIInterface : Twitchy.TwitchyGeneralInterface {
	public ModelCar car;

	[SerializeField]
	private VoxelCarShadowController carShadow;

	public VoxelCarShadowController CarShadow {
		get { return carShadow; }
	}

	[SerializeField]
	private Twitchy.TwitchySwinger swinger;

	public Twitchy.TwitchySwinger Swinger {
		get { return swinger; }
	}

	/// <summary>
	/// Puts the car on this interface, at its origin.
	/// </summary>
	public void SetModelCar(ModelCar _car) {
		car = _car;
		car.CacheTransform.SetParent(transform, false);
		car.CacheTransform.localPosition = Vector3.zero;
		car.CacheTransform.localRotation = Quaternion.identity;
	}
}
