/*
 * Builds and keeps a list of cells cloned from one prefab inside a container. Each new cell goes
 * to a caller-supplied delegate that fills it and returns whether it should be visible. SetItems
 * replaces the whole list, AddItems appends to it, ClearItem destroys the cells, and ForEachItem
 * revisits the existing ones.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemCellSetter : MonoBehaviour {
	public delegate bool ItemSetterDelegate(int idx, ItemCell item);

	[SerializeField]
	protected RectTransform cacheTransform;
	[SerializeField]
	protected ItemCell itemCellPrefab;
	[SerializeField]
	protected RectTransform itemContainer;
	[SerializeField]
	protected List<ItemCell> itemList;

	public RectTransform CacheTransform {
		get {
			if (cacheTransform == null) {
				cacheTransform = transform as RectTransform;
			}
			return cacheTransform;
		}
	}

	public RectTransform ItemContainer {
		get { return itemContainer; }
	}

	public List<ItemCell> ItemList {
		get { return itemList; }
	}

	public ItemCell GetItem(int idx) {
		return itemList[idx];
	}

	public void SetItems(int itemCount, ItemSetterDelegate itemSetter) {
		ClearItem();
		// The container stays hidden while cells are created and is shown once at the end,
		// including when itemCount is zero.
		itemContainer.gameObject.SetActive(false);
		itemList = new List<ItemCell>();
		
		for (int i = 0; i < itemCount; ++i) {
			ItemCell newItem = Instantiate(itemCellPrefab) as ItemCell;
			newItem.transform.SetParent(itemContainer, false);
			itemList.Add(newItem);
			// For example, a setter returning idx < 2 with itemCount 4 leaves cells 0 and 1
			// active, and cells 2 and 3 inactive but still in the list.
			newItem.gameObject.SetActive(itemSetter(i, newItem));
		}
		itemContainer.gameObject.SetActive(true);
	}

	/// <summary>
	/// Needs itemList to be non-null; the setter receives 0 to itemCount - 1 for the new cells.
	/// </summary>
	public void AddItems(int itemCount, ItemSetterDelegate itemSetter) {
		for (int i = 0; i < itemCount; ++i) {
			ItemCell newItem = Instantiate(itemCellPrefab) as ItemCell;
			newItem.transform.SetParent(itemContainer, false);
			itemList.Add(newItem);
			newItem.gameObject.SetActive(itemSetter(i, newItem));
		}
	}

	public void ClearItem() {
		if (itemList == null) {
			return;
		}
			
		while (itemList.Count > 0) {
			GameObject.Destroy(itemList[itemList.Count - 1].gameObject);
			itemList.RemoveAt(itemList.Count - 1);
		}
	}

	public void ForEachItem(ItemSetterDelegate itemSetter) {
		for (int i = 0; i < itemList.Count; ++i) {
			itemSetter(i, itemList[i]);
		}
	}
}
