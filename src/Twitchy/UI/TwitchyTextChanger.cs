using UnityEngine;
using UnityEngine.UI;

namespace Twitchy.UI
{
	public class TwitchyTextChanger : TwitchyChanger {
		////<summary>
		////possible strings for each state
		////<summary>
		[SerializeField]
		protected string[] strings;

		////<summary>
		////The text to be changed
		////<summary>
		[SerializeField]
		protected Text[] txts;

		////<summary>
		////A referece to the Texts
		////<summary>
		public Text[] Txts{
			get{
				return txts;
			}
		}
		
		////<summary>
		////Called when state is changed.
		////<summary>
		protected override void ReportState(){
			
			// Every text gets the same string; strings needs an entry for every state index.
			for ( int i = 0; i < txts.Length;i ++){
				txts[i].text = strings[CurrentStateIndex];
			}
			
		}
	}
}
