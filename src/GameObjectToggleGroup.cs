using UnityEngine;
using Twitchy;
using Twitchy.UI;

/// <summary>
/// Switches toggles by index; an index outside toggleList throws.
/// </summary>
public class GameObjectToggleGroup : MonoBehaviour {

	[SerializeField]
	private GameObjectToggle[] toggleList;

    /// <summary>
    /// 선택한 인덱스에 해당하는 Toggle 켜기
    /// </summary>
    public void TurnOnToggle(int idx)
	{
		toggleList[idx].isOn = true;
	}

	/// <summary>
	/// 선택한 인덱스에 해당하는 Toggle 끄기
	/// </summary>
	public void TurnOffToggle(int idx)
	{
		toggleList[idx].isOn = false;
	}
    
    /// <summary>
    /// 선택한 인덱스에 해당하는 Toggle On/Off
    /// </summary>
    public void TurnToggle(int idx, bool isOn)
	{
        toggleList[idx].isOn = isOn;
	}
}
