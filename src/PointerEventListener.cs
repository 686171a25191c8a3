using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Reports the pointer entering and leaving its game object; Get adds it where it is missing.
/// </summary>
public class PointerEventListener : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	public Delegate.GameObjectDelegate onEnter;
	public Delegate.GameObjectDelegate onExit;

	public static PointerEventListener Get(GameObject _go)
	{
		PointerEventListener listener = _go.GetComponent<PointerEventListener>();
		if (listener == null)
		{
			listener = _go.AddComponent<PointerEventListener>();
		}
		return listener;
	}

	public void OnPointerEnter(PointerEventData _eventData)
	{
		Delegate.SafeCall(onEnter, gameObject);
	}

	public void OnPointerExit(PointerEventData _eventData)
	{
		Delegate.SafeCall(onExit, gameObject);
	}
}
