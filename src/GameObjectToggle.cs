/*
 * isOn shows Object_On and hides Object_Off, or the reverse; reading it returns Object_On's own
 * active flag.
 */
using UnityEngine;

public class GameObjectToggle : MonoBehaviour
{
	[SerializeField]
	private GameObject Object_On;
	[SerializeField]
	private GameObject Object_Off;
    private bool _isOn;

    public bool isOn
	{
		get{
		return Object_On.activeSelf;
		}
		set{
			Object_On.SetActive(value);
		Object_Off.SetActive(!value);
		}
	}
}
