/*
 * A reward tier row with reward and requirement labels, a nested item list and a stored highlight
 * flag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class RankRewardCell : ItemTextCell {
	[SerializeField]
	protected Text rewardText;
	[SerializeField]
	protected Text requirementText;
	[SerializeField]
	protected ItemCellSetter itemCellSetter;
	[SerializeField]
	private bool highlightCell;

	public virtual string RewardTitle {
		get { return rewardText.text; }
		set {
			rewardText.enabled = !string.IsNullOrEmpty(value);
			if (rewardText.enabled) {
				rewardText.text = value;
			}
		}
	}
	
	public virtual string Requirement {
		get { return requirementText.text; }
		set {
			requirementText.enabled = !string.IsNullOrEmpty(value);
			if (requirementText.enabled) {
				requirementText.text = value;
			}
		}
	}

	/// <summary>
	/// Each call rebuilds the nested list, destroying the cells created by the previous call.
	/// </summary>
	public void SetItems(int itemCount, ItemCellSetter.ItemSetterDelegate itemSetter) {
		itemCellSetter.SetItems(itemCount, itemSetter);
	}

	public virtual bool Highlight {
		get { return highlightCell; }
		// Only stores the flag; nothing on screen changes here.
		set {
			highlightCell = value;
		}
	}
}
