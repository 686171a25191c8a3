using UnityEngine;

public class Billboard : MonoBehaviour {
	void Update () {
		// Using -Vector3.up as up rolls the object 180° about its view axis.
		transform.LookAt (Camera.main.transform.position, -Vector3.up);
	}
}
