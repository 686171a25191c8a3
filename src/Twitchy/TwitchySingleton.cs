using UnityEngine;

namespace Twitchy
{
	/// <summary>
	/// Twitchy MonoBehaviour Singleton (T) CRTP
	/// 
	/// [USAGE]	EstablishTwitchySingleton(SELF);
	/// </summary>

	public abstract class TwitchySingleton<T> : TwitchyObject where T : Object
	{
		static T inst = null;

		protected TwitchySingleton(){}

		protected static T instance
		{
			get { return inst; }
		}

		/// <summary>
		/// The first caller wins. Later calls return false and leave the stored instance unchanged.
		/// </summary>
		protected bool EstablishTwitchySingleton(T _singleton)
		{
			if(instance != null)	//	already instantiated instance.
			{
				return false;
			}

			inst = _singleton;

			return true;
		}
	}
}
