/*
 * Adds a rank image to the text cell; assigning null hides it and keeps its previous sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class RankedItemCell : ItemTextCell {
	[SerializeField]
	protected Image rankImg;

	public virtual Sprite rank {
		get { return rankImg.sprite; }
		set {
			rankImg.enabled = (value != null);
			if (rankImg.enabled) {
				rankImg.sprite = value;
			}
		}
	}
}
