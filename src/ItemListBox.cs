/*
 * Creates a row of cells that start black and reveals them one after another with a LeanTween
 * colour fade to white. The callback runs when the last fade finishes, and Skip stops the sequence
 * and turns every cell white.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

class ItemListBox : MonoBehaviour {
	ItemCell[] itemList;
	bool counting = false;
	private LTDescr currentTween;
	/// <summary>
	/// Set only by Setup; until then Skip does nothing and OpenItems just calls back.
	/// </summary>
	bool ready = false;

	public void Skip() {
		if (ready) {
			if (currentTween != null) {
				currentTween.cancel();
			}
			counting = false;
			for (int i = 0; i < itemList.Length; i++) {
				itemList[i].color = Color.white;
			}
		}
	}

	public void Setup(int numOfCell, ItemCell itemPrefab, System.Action<int, ItemCell> cellSetter) {
		ready = true;
		
		itemList = new ItemCell[numOfCell];
		
		for (int i = 0; i < numOfCell; ++i) {
			itemList[i] = Instantiate(itemPrefab) as ItemCell;
			itemList[i].rectTransform.SetParent(transform);
			itemList[i].rectTransform.localScale = Vector3.one;
			itemList[i].color = Color.black;
			itemList[i].gameObject.SetActive(true);
			cellSetter(i, itemList[i]);
		}
	}

	public void OpenItems(System.Action callback) {
		if (!ready || itemList.Length == 0) {
			callback();
		} else {
			counting = true;
			OpenItem(0, itemList.Length - 1, callback);
		}
	}

	/// <summary>
	/// Each cell waits 0.2 s and then fades over 0.4 s, and its completion starts the next cell.
	/// Three cells therefore take about 1.8 s before the callback runs.
	/// </summary>
	private void OpenItem(int idx, int endIdx, System.Action callback) {
		itemList[idx].color = Color.black;
		
		currentTween = LeanTween.value(itemList[idx].gameObject, (c) => {
			itemList[idx].color = c;
		}, Color.black, Color.white, 0.4f)
			.setDelay(0.2f)
			.setOnComplete(
				() => {
				itemList[idx].color = Color.white;
				
				if (idx < endIdx) {
					OpenItem(idx + 1, endIdx, callback);
				} else {
					counting = false;
					callback();
				}
			}
			);
	}//OpenItem
}
