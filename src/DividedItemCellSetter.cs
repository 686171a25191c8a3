/*
 * Adds a second list of divider cells to the item cell setter, created from their own prefab and
 * placed in the same container as the items.
 */
using System.Collections.Generic;
using UnityEngine;

public class DividedItemCellSetter : ItemCellSetter {
	[SerializeField]
	private ItemCell dividerPrefab;
	[SerializeField]
	private List<ItemCell> dividerList;

	public List<ItemCell> DividerList {
		get { return dividerList; }
	}

	public void AddDivider(ItemSetterDelegate itemSetter) {
		if (dividerList == null) {
			dividerList = new List<ItemCell>();
		}
		
		ItemCell newDivider = Instantiate(dividerPrefab) as ItemCell;
		newDivider.transform.SetParent(itemContainer, false);
		dividerList.Add(newDivider);
		// The setter receives the divider's position in dividerList, not a position among items,
		// and its return value decides whether the divider is visible.
		newDivider.gameObject.SetActive(itemSetter(dividerList.Count - 1, newDivider));
	}
}
