using UnityEngine;
using System.Collections.Generic;

//*********************************************************************
namespace ListScrollerCollections
{
	//*********************************************************************
	// Base for areas that do something of their own to a list scroller's buttons (hide them, say).
	// OverridingAreaUpdate runs each time the container has moved and updated the buttons, after it, so what it
	// sets wins; NonOverridingAreaUpdate runs every frame while there are buttons.
	public abstract class ListScroller_CustomAreaBehaviour : MonoBehaviour
	//*********************************************************************
	{
		[SerializeField] protected ListScroller listScroller;

		// the list's buttons and clones; null before they are made
		public List<ListScroller_Button> Buttons { get { return listScroller.GetButtonsAndClones(); }}

		protected abstract void OverridingAreaUpdate();

		protected abstract void NonOverridingAreaUpdate();

		protected virtual void OnEnable()
		{
			listScroller.ButtonContainer.onButtonsRequestUpdate += HandleOnButtonsRequestUpdate;
		}

		protected virtual void OnDisable()
		{
			listScroller.ButtonContainer.onButtonsRequestUpdate -= HandleOnButtonsRequestUpdate;
		}

		// The container reports false before it changes the buttons and true once it is done.
		protected void HandleOnButtonsRequestUpdate(bool _isUpdateAllowed)
		{
			if(_isUpdateAllowed && Buttons != null)
			{
				OverridingAreaUpdate();
			}
		}

		protected virtual void Update()
		{
			if(Buttons != null)
			{
				NonOverridingAreaUpdate();
			}
		}
	}
}
