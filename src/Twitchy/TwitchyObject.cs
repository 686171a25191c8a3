/*
 * Once-only setup hook for MonoBehaviours: AcceptSet runs Set at most once through isSet, while
 * AcceptReset reruns Set regardless.
 */
using UnityEngine;

namespace Twitchy
{
	public class TwitchyObject : MonoBehaviour
	{
		#region Fields
		protected bool isSet;

		[SerializeField] protected bool isAutoSet;
		#endregion

		#region Methods
		virtual protected void Set(){}

		protected void ReportSet()
		{
			if(isSet == true) return;

			isSet = true;
			Set();
		}

		virtual public void AcceptSet(){ReportSet();}

		virtual public void AcceptReset(){Set();}
		#endregion
	}
}
