/*
 * Holds inspector-assigned arrays of GameObjects, UI images, texts, changers, animations and
 * nested interfaces, each exposed by a property that returns the same array.
 */
using UnityEngine;
using UnityEngine.UI;
using Twitchy;

namespace Twitchy
{
	public class TwitchyGeneralInterface : MonoBehaviour
	{
		public GameObject[] gos;
		public Image[] imgs;
		public Text[] txts;
		public TwitchyChanger[] changers;
		public TwitchyAnimation[] anims;
		public TwitchyGeneralInterface[] interfaces;
		
		public GameObject[] GOs { get { return gos; } }
		public Image[] Imgs { get { return imgs; } }
		public Text[] Txts { get { return txts; } }
		public TwitchyChanger[] Changers { get { return changers; } }
		public TwitchyAnimation[] Anims { get { return anims; } }
		public TwitchyGeneralInterface[] Interfaces { get { return interfaces; } }
		/// <summary>
		/// Reads and writes the interfaces array directly, so an index outside it throws.
		/// </summary>
		public TwitchyGeneralInterface this[int _index]
		{
			get
			{
				return interfaces[_index];
			}
			set
			{
				interfaces[_index] = value;
			}
		}
	}
}
