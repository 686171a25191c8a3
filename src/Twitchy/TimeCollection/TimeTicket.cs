/*
 * Calls a callback with this ticket each time an interval has passed, for as long as the caller
 * drives the Running coroutine, until AcceptToStop sets the flag the loop checks every frame.
 */
using UnityEngine;
using System.Collections;

namespace Twitchy.TimeCollection
{
	public class TimeTicket
	{
		float startTime;
		float intervalTime;
		Delegate.SystemObjectDelegate callback;
		volatile bool isRequestedToStop;
		float lastAlertTime;
		int alertedCount;
		
		public TimeTicket(float _intervalTime, Delegate.SystemObjectDelegate _callback)
		{
			startTime = Time.time;
			intervalTime = _intervalTime;
			lastAlertTime = startTime;
			callback = _callback;
		}
		
		public IEnumerator Running()
		{
			float time = 0;
			
			while (true)
			{
				if (isRequestedToStop)
					break;
				// The interval is measured from the last alert rather than the start, so a late
				// frame pushes back every later alert.
				if (lastAlertTime + intervalTime <= Time.time)
				{
					lastAlertTime = Time.time;
					if (callback != null)
						callback(this);
				}
				yield return null;
				time += Time.deltaTime;
			}
		}
		
		public void AcceptToStop()
		{
			isRequestedToStop = true;
		}
	}
}
