using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A drag area used like an analog stick: move listeners get each drag's screen delta, move-end listeners the last
/// delta when the drag ends.
/// </summary>
public class UIAnalogControl : MonoBehaviour, IDragHandler, IEndDragHandler
{
	protected Action<Vector2> onMove;
	protected Action<Vector2> onMoveEnd;

	public void AddMoveListener(Action<Vector2> _listener) { onMove += _listener; }
	public void RemoveMoveListener(Action<Vector2> _listener) { onMove -= _listener; }
	public void AddMoveEndListener(Action<Vector2> _listener) { onMoveEnd += _listener; }
	public void RemoveMoveEndListener(Action<Vector2> _listener) { onMoveEnd -= _listener; }

	public void OnDrag(PointerEventData _eventData)
	{
		if (onMove != null) onMove(_eventData.delta);
	}

	public void OnEndDrag(PointerEventData _eventData)
	{
		if (onMoveEnd != null) onMoveEnd(_eventData.delta);
	}
}
