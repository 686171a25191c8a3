using UnityEngine;

namespace Twitchy.UI
{
	/// <summary>
	/// Turns its game objects on or off by state: on in the states marked in isStateEnabled, off in the others.
	/// </summary>
	public class TwitchyGOEnableChanger : TwitchyChanger
	{
		[SerializeField]
		protected GameObject[] gos = new GameObject[0];

		[SerializeField]
		[Tooltip("Whether the game objects are on, for each state.")]
		protected bool[] isStateEnabled = new bool[0];

		protected override void ReportState()
		{
			for (int i = 0; i < gos.Length; i++)
			{
				gos[i].SetActive(isStateEnabled[CurrentStateIndex]);
			}
		}
	}
}
