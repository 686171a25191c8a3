/*
 * Shows a highlight level by swapping an Image sprite or activating one GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Highlighter", 102)]
public class UIHighlighter : MonoBehaviour {
	[SerializeField]
	protected Sprite[] highlightSprites;
	[SerializeField]
	protected GameObject[] highlightObject;
	[SerializeField]
	protected Image highlightImage;

	public void SetSpriteHighlight(int level) {
		// Level 5 with 3 sprites picks index 2; a null slot keeps the current sprite.
		int i = level % highlightSprites.Length;
		if (highlightSprites[i] != null) {
			highlightImage.sprite = highlightSprites[i];
		}
	}
	
	public void SetGOHighlight(int level) {
		// Wraps by the object count.
		int i = level % highlightObject.Length;
		for (int j = 0; j < highlightObject.Length; ++j) {
			if (highlightObject[j] != null) {
				// Activates the object at index i and deactivates every other non-null one.
				highlightObject[j].SetActive(j == i);
			}
		}
	}
}
