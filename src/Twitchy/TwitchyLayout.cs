/*
 * Lines scene objects up at evenly spaced local positions taken from template marker objects.
 * MemorizeTemplate, run through Set, stores the first marker's position and a per-item step, and
 * may hide the markers; AcceptSetItems then places each item along that step. Until
 * MemorizeTemplate runs, the start and step are zero vectors, so every item would stack at the
 * origin.
 */
using UnityEngine;
using System.Collections.Generic;
using TouchScript.Utils.Attributes;

namespace Twitchy
{
	public class TwitchyLayout : TwitchyIterator
	{
		[SerializeField] protected List<GameObject> positions;
		protected Vector3 startPos;
		protected Vector3 averageDistanceBetweenItems;
		
		// Items currently in the layout. This should be set by the layout manager
		[SerializeField] protected List<GameObject> items;
		[SerializeField] protected bool isWillHideTemplate = true;

    public TwitchyLayout()
    {
    }

    public Vector3 AverageDistanceBetweenItems { get { return averageDistanceBetweenItems; } }
    public List<GameObject> Items { get { return items; } }
		
		protected override void Set()
		{
			MemorizeTemplate();
		}
		
		protected void MemorizeTemplate()
		{
			// Only the first and last markers count: with four markers at x=0 and x=6, the step is
			// x=2.
			averageDistanceBetweenItems = (positions[positions.Count - 1].transform.localPosition - positions[0].transform.localPosition) / (positions.Count - 1);
			
			startPos = positions[0].transform.localPosition;
			if (isWillHideTemplate)
			{
				for (int i = 0; i < positions.Count; i++)
				{
					positions[i].SetActive(false);
				}
			}
		}
		
		public void AcceptSetItems(List<GameObject> _items) 
		{
			ReportSet ();
			items = _items;
			
			for (int i = 0; i < Items.Count; i++)
			{
				// Item i lands i steps from the first marker, so index 3 with step x=2 sits at
				// x=6.
				Items[i].transform.localPosition =  startPos + i * averageDistanceBetweenItems;
			}
		}
	}
}
