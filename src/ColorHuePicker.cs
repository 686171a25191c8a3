using UnityEngine;

public class ColorHuePicker : MonoBehaviour {
	void SetColor(HSBColor color)
	{
		//SendMessage will call script function with given parameter
		SendMessage("SetDragPoint", new Vector3(color.h, 0f, 0f));	
	}
	
	void OnDrag(Vector3 point)
	{
		// BroadcastMessage reaches the parent and every child under it.
		transform.parent.BroadcastMessage("SetHue", point.x);
	}
}
