using System.Collections.Generic;
using UnityEngine;

namespace Twitchy
{
	/// <summary>
	/// Sways its object sideways along swingAxis by the value DelegatePosValue gives (a device tilt, say, from -1
	/// to 1), easing toward it each frame. Only the sway is added to the position, so the object can be moved by
	/// others meanwhile; Reset takes the sway off again. The objects in Items sway along with it.
	/// </summary>
	public class TwitchySwinger : TwitchyObject
	{
		#region Fields
		[SerializeField] protected Vector3 swingAxis = Vector3.right;
		[SerializeField] protected float swingRange = 1f;
		[SerializeField] protected float followSpeed = 5f;
		[SerializeField] protected List<GameObject> items = new List<GameObject>();

		protected float requestedValue;
		protected float currentValue;
		#endregion

		public List<GameObject> Items { get { return items; } }

		#region Methods
		/// <summary>
		/// Starts swaying from where the object is now.
		/// </summary>
		protected override void Set()
		{
			requestedValue = 0f;
			currentValue = 0f;
		}

		void Update()
		{
			if (!isSet)
			{
				return;
			}

			float nextValue = Mathf.Lerp(currentValue, requestedValue, followSpeed * Time.deltaTime);
			Move(swingAxis * (nextValue - currentValue));
			currentValue = nextValue;
		}

		public void DelegatePosValue(float _value)
		{
			requestedValue = Mathf.Clamp(_value, -1f, 1f) * swingRange;
		}

		/// <summary>
		/// Takes the sway off and stops swaying until AcceptSet is called again.
		/// </summary>
		public void Reset()
		{
			if (!isSet)
			{
				return;
			}

			Move(-swingAxis * currentValue);
			currentValue = 0f;
			requestedValue = 0f;
			isSet = false;
		}

		protected void Move(Vector3 _delta)
		{
			transform.localPosition += _delta;
			for (int i = 0; i < items.Count; i++)
			{
				items[i].transform.localPosition += _delta;
			}
		}
		#endregion
	}
}
