using UnityEngine;

namespace Twitchy
{
	/// <summary>
	/// Reads the device's acceleration each frame and reports it when it has moved by more than threshold on any axis
	/// since the last report.
	/// </summary>
	public class TwitchyAccelerometer : MonoBehaviour
	{
		[SerializeField] protected float threshold = 0.01f;

		protected Vector3 lastValue;

		public System.Action<Vector3> onAccelerometerValueChange;

		void Update()
		{
			Vector3 value = Input.acceleration;

			if (Mathf.Abs(value.x - lastValue.x) <= threshold && Mathf.Abs(value.y - lastValue.y) <= threshold && Mathf.Abs(value.z - lastValue.z) <= threshold)
			{
				return;
			}

			lastValue = value;

			if (onAccelerometerValueChange != null)
			{
				onAccelerometerValueChange(value);
			}
		}
	}
}
