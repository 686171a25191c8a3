/*
 * Message popup that builds a list of item cells from a prefab under a container. The caller's
 * setter delegate configures each new cell and decides whether it is shown.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ItemMessagePopup : MessagePopup
{
    [SerializeField]
    private RankedItemCell prefab_item_slot;
    [SerializeField]
    private Transform itemContainer;
    [SerializeField]
    private List<RankedItemCell> itemList;

    /// <summary>
    /// 每個Item的初始化function，傳入一個delegate，回傳是否active
    /// </summary>
    public delegate bool ItemSetterDelegate(int idx, RankedItemCell item);

    /// <summary>
    /// 生出每個Item
    /// </summary>
    /// <param name="itemCount">Item count.</param>
    /// <param name="itemSetter">Item setter.</param>
    public void SetItems(int itemCount, ItemSetterDelegate itemSetter)
    {
        itemList = new List<RankedItemCell>();

        for (int i = 0; i < itemCount; i++)
        {
            var newItem = (RankedItemCell)Object.Instantiate(prefab_item_slot);
            newItem.transform.SetParent(itemContainer, false);
            itemList.Add(newItem);
            // The setter runs after the cell is parented and added to itemList, so it receives a
            // placed cell. Its return value only sets the active state: returning false for idx 3
            // hides the fourth cell but keeps it in itemList.
            newItem.gameObject.SetActive(itemSetter(i, newItem));
        }
    }
}
