/*
 * Shows or hides a list entry's content object, which defaults to the entry's own GameObject when
 * none is assigned.
 */
using UnityEngine;

public class ScrollRectItem : MonoBehaviour 
{	
	[SerializeField] GameObject contentHolder;
	// Use this for initialization
	void OnEnable () 
	{
		if (contentHolder == null)
			contentHolder = gameObject;
	}
	
	public void ShowContent()
	{
		contentHolder.SetActive(true);
	}
	
	public void HideContent()
	{
		contentHolder.SetActive(false);
	}
}
