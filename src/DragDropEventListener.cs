using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Reports the drags on its game object with their screen delta, and the end of each drag; Get adds it where it is
/// missing.
/// </summary>
public class DragDropEventListener : MonoBehaviour, IDragHandler, IEndDragHandler
{
	public Action<Vector2> onDrag;
	public Action<Vector2> onEndDrag;

	public static DragDropEventListener Get(GameObject _go)
	{
		DragDropEventListener listener = _go.GetComponent<DragDropEventListener>();
		if (listener == null)
		{
			listener = _go.AddComponent<DragDropEventListener>();
		}
		return listener;
	}

	public void OnDrag(PointerEventData _eventData)
	{
		if (onDrag != null)
		{
			onDrag(_eventData.delta);
		}
	}

	public void OnEndDrag(PointerEventData _eventData)
	{
		if (onEndDrag != null)
		{
			onEndDrag(_eventData.delta);
		}
	}
}
