using UnityEngine;

/// <summary>
/// Holds no state or behaviour. Both Unity callbacks are empty.
/// </summary>
public class FrontUIController : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
