/*
 * Adds a quantity text to the base cell; a null or empty value hides the label and keeps its old
 * text.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ItemTextCell : ItemCell {
	[SerializeField]
	protected Text qtyText;

	public virtual string Text {
		get { return qtyText.text; }
		set {
			qtyText.enabled = !string.IsNullOrEmpty(value);
			if (qtyText.enabled) {
				qtyText.text = value;
			}
		}
	}
}
