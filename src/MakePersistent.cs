using UnityEngine;

public class MakePersistent : MonoBehaviour {



	// Use this for initialization
	void Start () {
		// Keeps this component's GameObject alive across scene loads, so the object is not
		// destroyed when a new scene opens.
		DontDestroyOnLoad (this);
	}
	

}
