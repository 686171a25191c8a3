/*
 * Fills a modification confirm popup. It shows the slot's mod data, adds one material slot per
 * required material with owned and needed counts, writes the coin cost into the second value text,
 * and enables the second internal button only when every material requirement is met.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ModPartConfirmPopPanel : ConfirmPopPanel
{
    [SerializeField]
    private ModDisplayPanel modData;

    [SerializeField]
    private ModMaterialSlot prefab_mat_slot;

    [SerializeField]
    private Transform materialContainer;

    public void SetupPanelData(PartsData partData, ModSlotData modSlotData)
    {
        modData.SetupModData(modSlotData, false);

        var matList = GameDataManager.PartsDataManager.FindModMaterialList(partData, modSlotData.type);

        // Starts true and turns false at the first material the player holds too few of, so an
        // empty material list leaves the button enabled.
        bool canMod = true;
        foreach (var m in matList)
        {
            var matSlot = (ModMaterialSlot)Instantiate(prefab_mat_slot);

            var entry = (Dictionary<string, object>)m;

            string matId = (string)entry["mat"];
            int qty = System.Convert.ToInt32(entry["qty"]);

            var data = GameDataManager.PartsDataManager.GetMaterialData(matId);

            int grade = System.Convert.ToInt32(data["grade"]);

            matSlot.RankStarImage.sprite = UIResourceManager.GetGradeIcon((GradeStar)grade);

            matSlot.IconImage.sprite = ResourcesManager.GetIcon(matId);

            int hasMat = GameDataManager.PlayerDataManager.GetMaterialQty(matId);
            // Example: holding 3 of a required 5 shows a red 3 followed by /5, while holding 5 or
            // more shows the plain count.
            matSlot.QtyText.text = string.Format(hasMat < qty ? "<color=#ff0000>{0}</color>" : "{0}", hasMat) + "/" + qty.ToString();

            if (hasMat < qty)
            {
                canMod = false;
            }

            // Passing false keeps the slot's own layout values instead of its world position.
            matSlot.transform.SetParent(materialContainer, false);
            matSlot.gameObject.SetActive(true);
        }

        int cost = GameDataManager.PartsDataManager.GetModCost(modSlotData.count, partData.grade);
        valueAry[1].text = string.Format(Twitchy.Localization.TwitchyDynamicLocalizer.Get("MOD_COST"), Twitchy.Localization.TwitchyDynamicLocalizer.Get(StoreDataManager.Currency.coins.GetName()), cost);

        internalButtonAry[1].Btn.interactable = canMod;
    }
}
