using UnityEngine;
using UnityEngine.EventSystems;

namespace Twitchy.UI
{
	/// <summary>
	/// A touch area: reports drags with their delta, the end of a drag, and taps (a press released without a drag).
	/// </summary>
	public class TwitchyTouchPlane : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
	{
		protected bool isDragging;

		public System.Action<PointerEventData, Vector2> onDrag;
		public System.Action<PointerEventData, Vector2> onEndDrag;
		public System.Action<PointerEventData> onTapped;

		public void OnBeginDrag(PointerEventData _eventData)
		{
			isDragging = true;
		}

		public void OnDrag(PointerEventData _eventData)
		{
			if (onDrag != null)
			{
				onDrag(_eventData, _eventData.delta);
			}
		}

		public void OnEndDrag(PointerEventData _eventData)
		{
			isDragging = false;

			if (onEndDrag != null)
			{
				onEndDrag(_eventData, _eventData.delta);
			}
		}

		public void OnPointerClick(PointerEventData _eventData)
		{
			if (!isDragging && onTapped != null)
			{
				onTapped(_eventData);
			}
		}
	}
}
