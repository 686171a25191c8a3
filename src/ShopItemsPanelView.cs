/*
 * Fills the shop's item list with one of three package kinds: inventory upgrades, stamina refills
 * or currency packs. It also handles a tap on any of them. Each Setup method records packageType
 * and packageKeys, which HandleOnClickItem uses to turn a cell index back into a package key, so
 * taps resolve against whichever setup ran last. A tap is first reported through OnClickPackage.
 * Cash packs then go straight to OnClickPurchasePackage; other packs check the balance and, for
 * refills, the stamina and refill limits, then ask for confirmation before buying.
 */
using System;
using System.Collections.Generic;
using Twitchy.Localization;
using UnityEngine;

public class ShopItemsPanelView : UIPanelView
{
    public Action<string, int, StoreDataManager.Currency> OnClickPurchasePackage;
    public Action<StoreDataManager.PackageType, string, StoreDataManager.Currency> OnClickPackage;

    [SerializeField]
    private UnityEngine.Sprite[] staminaIcons;
    [SerializeField]
    private UnityEngine.UI.ScrollRect scrollRect;
    [SerializeField]
    private ItemCellSetter inventorySetter;
    [SerializeField]
    private ItemCellSetter refillPackageSetter;
    [SerializeField]
    private ItemCellSetter currencyPackageSetter;
    [SerializeField]
    private ItemCellSetter iapPackageSetter;

    /// <summary>
    /// Keys of the listed packages in cell-index order; for currency packs the IAP keys come first,
    /// then the coin keys.
    /// </summary>
    private List<string> packageKeys;
    /// <summary>
    /// Kind of the package last set up; it selects the refill checks and the confirmation text in
    /// HandleOnClickItem.
    /// </summary>
    private StoreDataManager.PackageType packageType;

    /// <summary>
    /// Set only by SetupStaminaPackage, so HandleOnClickItem can recheck stamina and refill counts
    /// when a cell is tapped.
    /// </summary>
    private Dictionary<string, object> playerStaminaData;
    private Dictionary<string, object> storeStaminaData;

    protected override void OnEnable()
    {
        base.OnEnable();
        FlurryTopManager.LogEnterPage("Shop", "Item Select");
    }

    public void SetupInventoryPackage(Dictionary<string, object> playerInventoryData, Dictionary<string, object> storeInventoryData)
    {
        packageType = StoreDataManager.PackageType.inventory;
        packageKeys = new List<string>(storeInventoryData.Keys);
        // The friend entry is dropped and gets no cell.
        packageKeys.Remove("friend");
        inventorySetter.SetItems(packageKeys.Count, (int idx, ItemCell item) =>
        {
            var oneStoreInventory = (Dictionary<string, object>)storeInventoryData[packageKeys[idx]];

            var onePlayerInventory = playerInventoryData[packageKeys[idx]];

            var size_List = (List<object>)oneStoreInventory["size"];
            var cost_List = (List<object>)oneStoreInventory["cost"];
            var currency_List = (List<object>)oneStoreInventory["currency"];

            // Finds the player's current size in the size list; the offered tier is the one after
            // it. Example: sizes [10, 20, 30] and a current size of 20 give index 1, so the cell
            // offers 20 to 30 at cost_List[2]. IndexOf compares with object.Equals, so a boxed
            // value of another numeric type yields -1 and tier 0 is offered.
            var nextStageIdx = size_List.IndexOf(onePlayerInventory);
            // At or past the last tier, the callback returns false without filling the cell.
            if (nextStageIdx >= size_List.Count - 1)
            {
                return false;
            }
            var cell = item as StorePackageCell;
            // The roller key is not parsed as a part type and is shown with the frontroller icon.
            var partType = EditablePartTypeEnum.frontroller;
            if (packageKeys[idx] != "roller")
            {
                partType = Util.ParseTo<EditablePartTypeEnum>(packageKeys[idx]);
            }
            cell.icon = UIResourceManager.GetEditablePartTypesSprite(partType);
            cell.Text = string.Format(TwitchyDynamicLocalizer.Get("INVENTORY_LIMIT"), TwitchyDynamicLocalizer.Get(packageKeys[idx]));
            // The sub texts show the current and next size; the currency and cost belong to the
            // next tier.
            cell.SubText(0, onePlayerInventory.ToString());
            cell.SubText(1, size_List[nextStageIdx + 1].ToString());
            cell.Currency = Util.ParseTo<StoreDataManager.Currency>((string)currency_List[nextStageIdx + 1]);
            cell.Cost = Convert.ToInt32(cost_List[nextStageIdx + 1]);
            cell.SetupButtonListener(idx, HandleOnClickItem);
            return true;
        });
    }

    public void SetupStaminaPackage(Dictionary<string, object> _playerStaminaData, Dictionary<string, object> _storeStaminaData)
    {
        playerStaminaData = _playerStaminaData;
        storeStaminaData = _storeStaminaData;
        packageType = StoreDataManager.PackageType.refill;
        packageKeys = new List<string>(storeStaminaData.Keys);
        refillPackageSetter.SetItems(packageKeys.Count, (int idx, ItemCell item) =>
        {
            var oneStoreStamina = (Dictionary<string, object>)storeStaminaData[packageKeys[idx]];
            // An empty repeat value leaves -1, which means no refill limit: the cell is shown, the
            // third sub text is hidden and no limit is checked on tap. A value of 0 leaves the
            // cell unfilled, and a positive value is the limit.
            var repeat = -1;
            if (string.IsNullOrEmpty(oneStoreStamina["repeat"].ToString()) == false)
            {
                repeat = Convert.ToInt32(oneStoreStamina["repeat"]);
            }

            if (repeat == 0)
            {
                return false;
            }
            var onePlayerStamina = (Dictionary<string, object>)playerStaminaData[packageKeys[idx]];

            var nowValue = Convert.ToInt32(onePlayerStamina["qty"]);
            var maxValue = Convert.ToInt32(onePlayerStamina["max"]);

            var cell = item as StorePackageCell;
            var _staminaType = Util.ParseTo<StaminaType>(packageKeys[idx]);

            // The stamina type's enum value indexes staminaIcons, so the array order must follow
            // StaminaType.
            cell.icon = staminaIcons[(int)_staminaType];
            cell.Text = string.Format(TwitchyDynamicLocalizer.Get("REFILL_STAMINA"), TwitchyDynamicLocalizer.Get(packageKeys[idx]));
            cell.SubText(0, nowValue.ToString());

            if (nowValue >= maxValue)
            {
                cell.SubText(1, "--");
            }
            else
            {
                cell.SubText(1, (nowValue + maxValue).ToString());
            }

            if (repeat < 1)
            {
                cell.SubTexts[2].enabled = false;
            }
            else
            {
                var used = 0;
                // A player entry without refills counts as zero refills used.
                if (onePlayerStamina.ContainsKey("refills"))
                {
                    used = Convert.ToInt32(onePlayerStamina["refills"]);
                }

                cell.SubText(2, string.Format(TwitchyDynamicLocalizer.Get("REFILL_LEFT"), used, repeat));
            }

            cell.Currency = Util.ParseTo<StoreDataManager.Currency>((string)oneStoreStamina["currency"]);
            cell.Cost = Convert.ToInt32(oneStoreStamina["cost"]);

            cell.SetupButtonListener(idx, HandleOnClickItem);
            return true;
        });
    }

    public void SetupCurrencyPackage(Dictionary<string, object> storeCoinsData, Dictionary<string, object> storeIAPData, Dictionary<string, object> storeIAPMetaData)
    {
        packageType = StoreDataManager.PackageType.currency;
        // IAP keys fill packageKeys first, and their count is kept so the coin cells can be
        // numbered after them.
        packageKeys = new List<string>(storeIAPData.Keys);
        var numOfIapPackage = packageKeys.Count;
        iapPackageSetter.SetItems(packageKeys.Count, (int idx, ItemCell item) =>
        {
            var oneStoreIAP = (Dictionary<string, object>)storeIAPData[packageKeys[idx]];
            var rewardAry = (List<object>)oneStoreIAP["rewards"];

            var cell = item as StorePackageCell;
            // Each reward fills one sub image with the gems icon and one sub text with its
            // quantity, so the cell needs a sub slot for every reward.
            for (var i = 0; i < rewardAry.Count; i++)
            {
                var rewardInfo = (Dictionary<string, object>)rewardAry[i];
                cell.SubImages[i].sprite = UIResourceManager.GetCurrencyIcon(StoreDataManager.Currency.gems);
                cell.SubText(i, rewardInfo["qty"].ToString());
            }
            cell.icon = ResourcesManager.GetIcon(packageKeys[idx]);
            cell.Text = TwitchyDynamicLocalizer.Get(packageKeys[idx]);
            // IAP cells are marked as cash and hide the currency icon; the store price text
            // replaces the cost.
            cell.Currency = StoreDataManager.Currency.cash;
            cell.CurrencyImage.gameObject.SetActive(false);
            var productId = string.Empty;
            if (oneStoreIAP.ContainsKey("productId"))
            {
                productId = (string)oneStoreIAP["productId"];
            }
            // When the product's metadata has a CurrencyCode, the cost text shows the code above
            // the price with ".00" removed. For example, USD and 4.00 become "USD\n4". Otherwise a
            // fixed HKD label is shown.
            if (storeIAPMetaData != null && storeIAPMetaData.ContainsKey(productId) && ((Dictionary<string, object>)storeIAPMetaData[productId]).ContainsKey("CurrencyCode"))
            {
                var oneStoreMeta = (Dictionary<string, object>)storeIAPMetaData[productId];
                cell.CostText.text = oneStoreMeta["CurrencyCode"].ToString() + "\n" + oneStoreMeta["Price"].ToString().Replace(".00", string.Empty);
            }
            else
            {
                cell.CostText.text = "HKD";
            }
            cell.SetupButtonListener(idx, HandleOnClickItem);
            return true;
        });

        var coinKeys = new List<string>(storeCoinsData.Keys);
        // Coin keys are appended after the IAP keys so one list covers both setters.
        packageKeys.AddRange(coinKeys);
        // The coin setter numbers its own items from 0, hence the offset added to the button index
        // below.
        currencyPackageSetter.AddItems(coinKeys.Count, (int idx, ItemCell item) =>
        {
            TwitchyDebug.Log("AddRange:" + idx);
            TwitchyDebug.Log("packageKeys[idx]:" + coinKeys[idx]);
            var oneStoreCoin = (Dictionary<string, object>)storeCoinsData[coinKeys[idx]];
            var cell = item as StorePackageCell;
            cell.icon = ResourcesManager.GetIcon(coinKeys[idx]);
            cell.Text = TwitchyDynamicLocalizer.Get(coinKeys[idx]);
            cell.SubText(0, oneStoreCoin["coins"].ToString());

            // A zero or negative extra amount hides the second sub text.
            var extraCoin = Convert.ToInt32(oneStoreCoin["extraCoins"]);
            if (extraCoin > 0)
            {
                cell.SubText(1, extraCoin.ToString());
            }
            else
            {
                cell.SubTexts[1].enabled = false;
            }

            cell.Currency = StoreDataManager.Currency.gems;
            cell.Cost = Convert.ToInt32(oneStoreCoin["gems"]);
            // The offset by the IAP count lets packageKeys resolve the coin key: with 3 IAP packs,
            // coin cell 0 reports index 3.
            cell.SetupButtonListener(idx + numOfIapPackage, HandleOnClickItem);
            return true;
        });
    }

    private void HandleOnClickItem(int packageIdx, StorePackageCell cell)
    {
        // Reported before any check, so listeners see every tap even when the purchase stops
        // later.
        if (OnClickPackage != null)
        {
            OnClickPackage(packageType, packageKeys[packageIdx], cell.Currency);
        }

        var cost = cell.Cost;
        // Cash packs skip the balance check and the confirmation and go straight to the purchase
        // callback.
        if (cell.Currency == StoreDataManager.Currency.cash)
        {
            OnClickPurchasePackage(packageKeys[packageIdx], cost, StoreDataManager.Currency.cash);
            return;
        }

        // A cost equal to or below the balance is affordable. Otherwise a popup offers the shop
        // shortcut and the tap ends there.
        var hasMoney = cost <= GameDataManager.PlayerDataManager.GetCurrency(cell.Currency);
        if (hasMoney == false)
        {
            GameDataManager.StoreDataManager.ShowCurrencyNotEnoughPopup(cell.Currency,
                (bool goPurchase) =>
                {
                    if (goPurchase == true)
                    {
                        MenuPairManager.GoToShortcut(MenuShortcut.MenuBtnIdx.SHOP);
                    }
                });
            return;
        }

        if (packageType == StoreDataManager.PackageType.refill)
        {
            // Refills are rechecked against stored data. A full bar or a used-up refill limit
            // shows a message instead of the confirmation.
            var playerStamina = (Dictionary<string, object>)playerStaminaData[packageKeys[packageIdx]];
            var nowValue = Convert.ToInt32(playerStamina["qty"]);
            var maxValue = Convert.ToInt32(playerStamina["max"]);

            if (nowValue >= maxValue)
            {
                PopupController.AddMessagePopup(string.Empty, string.Format(TwitchyDynamicLocalizer.Get("STAMINA_FULL"), TwitchyDynamicLocalizer.Get(packageKeys[packageIdx])));
                return;
            }
            var storeStamina = (Dictionary<string, object>)storeStaminaData[packageKeys[packageIdx]];
            var repeat = -1;
            if (string.IsNullOrEmpty(storeStamina["repeat"].ToString()) == false)
            {
                repeat = Convert.ToInt32(storeStamina["repeat"]);
            }

            // Only a positive limit is enforced, and a player entry without refills is never
            // blocked.
            if (repeat > 0)
            {
                var used = 0;
                if (playerStamina.ContainsKey("refills"))
                {
                    used = Convert.ToInt32(playerStamina["refills"]);
                    if (used >= repeat)
                    {
                        PopupController.AddMessagePopup(string.Empty, string.Format(TwitchyDynamicLocalizer.Get("STAMINA_REFILL_LIMIT"), TwitchyDynamicLocalizer.Get(packageKeys[packageIdx]), repeat));
                        return;
                    }
                }
            }
        }

        var currencyText = string.Empty;
        // The currency enum's name serves as a localization key for the confirmation message.
        var currencyType = TwitchyDynamicLocalizer.Get(Enum.GetName(typeof(StoreDataManager.Currency), cell.Currency));
        // Each package kind has its own confirmation template taking cost, currency name and cell
        // text; any other kind throws.
        switch (packageType)
        {
            case StoreDataManager.PackageType.inventory:
                currencyText = string.Format(TwitchyDynamicLocalizer.Get("PURCHASE_INVENTORY"), cell.Cost.ToString(), currencyType, cell.Text);
                break;
            case StoreDataManager.PackageType.refill:
                currencyText = string.Format(TwitchyDynamicLocalizer.Get("PURCHASE_REFILL_STAMINA"), cell.Cost.ToString(), currencyType, cell.Text);
                break;
            case StoreDataManager.PackageType.currency:
                currencyText = string.Format(TwitchyDynamicLocalizer.Get("PURCHASE_CURRENCY"), cell.Cost.ToString(), currencyType, cell.Text);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        var popupPanel = PopupController.AddConfirmPopup(string.Empty,
            currencyText,
            TwitchyDynamicLocalizer.Get("YES"),
            TwitchyDynamicLocalizer.Get("NO"));
        // On Yes, the purchase uses the cost read before the popup and the cell's currency.
        popupPanel.onResponded = (PopupPanel.ResponseEnum _response) =>
        {
            if (_response == PopupPanel.ResponseEnum.Yes)
            {
                OnClickPurchasePackage(packageKeys[packageIdx], cost, cell.Currency);
            }
        };
    }
}
