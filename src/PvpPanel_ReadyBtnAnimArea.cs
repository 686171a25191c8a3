using UnityEngine;
using System.Collections;


/// <summary>
/// Pvp panel_ ready button animation area.
/// </summary>
public class PvpPanel_ReadyBtnAnimArea : MonoBehaviour
{
	/// <summary>
	/// The anim controller.
	/// </summary>
	[SerializeField]
	protected Twitchy.TwitchyAnimationController animController;
	
	/// <summary>
	/// The light change time.
	/// </summary>
	[SerializeField]
	protected float lightChangeTime = 1f;
	/// <summary>
	/// The light pause time.
	/// </summary>
	[SerializeField]
	protected float lightPauseTime = 1f;
	
	private void Start()
	{
		StartCoroutine(iUpdate());
	}
	
	/// <summary>
	/// iUpdate this instance.
	/// </summary>
	protected IEnumerator iUpdate()
	{
		// Steps the light through states 1 to 5, waiting lightChangeTime at each; after 5 it waits
		// lightPauseTime more and starts again at 1.
		int lightState = 1;
		animController.CurrentStateIndex = lightState;
		while(true)
		{
			{
				float timePassed = 0;
				while(timePassed < lightChangeTime) 
				{
					yield return null;
					timePassed += Time.deltaTime;
				}
			}
			
			lightState++;
			if (lightState > 5)
			{
				float timePassed = 0;
				while(timePassed < lightPauseTime) 
				{
					yield return null;
					timePassed += Time.deltaTime;
				}
				lightState = 1;
			}
			
			animController.CurrentStateIndex = lightState;
			yield return null;
		}
	}
}
