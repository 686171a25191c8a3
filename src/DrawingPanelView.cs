/*
 * Button 0 starts a coroutine that hides the pre-draw objects, shows the first drawn object for
 * about two seconds, then replaces it with the rest of the drawn objects. Button 1 destroys the
 * drawing panel. Every click is also passed on to the base handler.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DrawingPanelView : UIPanelView
{
	[SerializeField]
	protected GameObject[] fp_preDrawed_GOs;
	[SerializeField]
	protected GameObject[] fp_Drawed_GOs;

	protected IEnumerator Drawed()
	{
		for (int i = 0; i < fp_preDrawed_GOs.Length; i++)
		{
			fp_preDrawed_GOs[i].SetActive(false);
		}

		for (int i = 0; i < fp_Drawed_GOs.Length; i++)
		{
			fp_Drawed_GOs[0].SetActive(true);
		}

		float timePassed = 0;
		// The wait adds up scaled Time.deltaTime per frame, so it lasts longer in slow motion and
		// never ends while Time.timeScale is 0.
		while (timePassed < 2.0f)
		{
			yield return null;
			timePassed += Time.deltaTime;
		}

		fp_Drawed_GOs[0].SetActive(false);

		for (int i = 1; i < fp_Drawed_GOs.Length; i++)
		{
			fp_Drawed_GOs[i].SetActive(true);
		}
	}

	protected override void OnClickButton(int idx)
	{
		if (idx == 0)
		{
			StartCoroutine(Drawed());
		}
		else if (idx == 1)
		{
			MainUIController.Instance.DestroyPanelView(MainUIController.PanelViewID.Drawing);
		}
		

		base.OnClickButton(idx);
	}
}
