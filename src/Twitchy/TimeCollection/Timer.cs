/*
 * A component that repeatedly calls a callback with its GameObject: AcceptStartRun stores the
 * interval and starts a coroutine, which runs until AcceptToStop sets the flag it checks.
 */
using UnityEngine;
using System.Collections;

namespace Twitchy.TimeCollection
{
	public class Timer : MonoBehaviour 
	{
		float startTime;
		float intervalTime;
		Delegate.GameObjectDelegate callback;
		volatile bool isRequestedToStop;
		float lastAlertTime;
		int alertedCount;
		
		public Timer()
		{
			
		}
		
		protected IEnumerator Running()
		{
			float time = 0;
			
			while (true)
			{
				if (isRequestedToStop)
					break;
				if (lastAlertTime + intervalTime <= Time.time)
				{
					lastAlertTime = Time.time;
					if (callback != null)
						callback(gameObject);
				}
				// Yielding null resumes the loop once per frame, so each alert lands on the first
				// frame at or past the interval.
				yield return null;
				time += Time.deltaTime;
			}
		}
		
		public void AcceptStartRun(float _intervalTime, Delegate.GameObjectDelegate _callback)
		{
			startTime = Time.time;
			intervalTime = _intervalTime;
			lastAlertTime = startTime;
			callback = _callback;
			StartCoroutine(Running());
		}
		
		public void AcceptToStop()
		{
			isRequestedToStop = true;
		}
	}
}
