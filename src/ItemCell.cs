/*
 * Base UI cell that holds an icon image and a cached RectTransform; subclasses add text, buttons
 * and other parts on top of it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ItemCell : MonoBehaviour {
	[SerializeField]
	protected RectTransform cacheTransform;
	[SerializeField]
	protected Image iconImg;

	public virtual RectTransform rectTransform {
		get {
			if (cacheTransform == null) {
				cacheTransform = transform as RectTransform;
			}
			return cacheTransform;
		}
	}

	public virtual Color color {
		get { return iconImg.color; }
		set { iconImg.color = value; }
	}

	public virtual Sprite icon {
		get { return iconImg.sprite; }
		set {
			// Assigning null hides the image but keeps its old sprite, which the getter still
			// returns.
			iconImg.enabled = (value != null);
			if (iconImg.enabled) {
				iconImg.sprite = value;
			}
		}
	}
	
	public Image IconImage {
		get { return iconImg; }
	}
}
