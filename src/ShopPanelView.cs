/*
 * Keeps the shop's package table under a scroll view at a requested number of cells. It reuses
 * existing cell objects, creates missing ones from a prefab and destroys any extras. Each cell's
 * click listener passes its index to OnClickDrawPackage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Twitchy.Localization;
using Twitchy.DataObj;

public class ShopPanelView : UIPanelView
{
    [SerializeField]
    private ScrollRect scrollRect;
    [SerializeField]
    private UITableCell packageCellPrefab;

    [SerializeField]
    private List<UITableCell> packageCellList = new List<UITableCell>();

    private void OnClickDrawPackage(int idx)
    {
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        FlurryTopManager.LogEnterPage("Shop", "Type Select");
    }

    public void SetupPackageTable(int numOfCell)
    {
        var anchor = scrollRect.content;

        for (var i = 0; i < numOfCell; i++)
        {
            UITableCell cell;
            // Reused cells have their listeners cleared, so the one added below is their only
            // listener.
            if (i < packageCellList.Count)
            {
                cell = packageCellList[i];
                cell.RemoveAllClickButtonListener();
            }
            else
            {
                cell = GameObject.Instantiate(packageCellPrefab) as UITableCell;
                packageCellList.Add(cell);
                // New cells go under the scroll content; localScale is reset because SetParent
                // keeps world scale by default.
                cell.transform.SetParent(anchor);
                cell.transform.localScale = Vector3.one;
            }
            cell.AddClickButtonListener((int idx) =>
            {
                OnClickDrawPackage(idx);
            });
        }

        // Extra cells are removed from the end, so a smaller count keeps the first cells. Example:
        // 5 cells with numOfCell 3 destroys the last two.
        while (packageCellList.Count > numOfCell)
        {
            GameObject.Destroy(packageCellList[packageCellList.Count - 1].gameObject);
            packageCellList.RemoveAt(packageCellList.Count - 1);
        }
    }
}
