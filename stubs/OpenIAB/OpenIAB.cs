// Stand-in for OpenIAB (OnePF in-app billing): billing is reported supported, the inventory holds the mapped SKUs
// with no price and nothing owned, and a purchase answers unpaid (purchaseFailedEvent) unless a test's own call sets
// OpenIAB.TestPurchasesSucceed. Events arrive on the next frame, as the plug-in's messages do.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class OpenIABEventManager
{
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<OnePF.Inventory> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<OnePF.Purchase> purchaseSucceededEvent;
    public static event Action<int, string> purchaseFailedEvent;
    public static event Action<OnePF.Purchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;
    public static event Action<string> transactionRestoredEvent;
    public static event Action restoreSucceededEvent;
    public static event Action<string> restoreFailedEvent;

    static readonly List<Action> pending = new List<Action>();
    internal static void Later(Action a)
    {
        if (pending.Count == 0) PlayerLoop.AddFrameHook(Flush);
        pending.Add(a);
    }
    static void Flush()
    {
        PlayerLoop.RemoveFrameHook(Flush);
        Action[] now = pending.ToArray();
        pending.Clear();
        foreach (Action a in now) a();
    }
    internal static void BillingSupported() { Later(() => { if (billingSupportedEvent != null) billingSupportedEvent(); }); }
    internal static void Inventory(OnePF.Inventory i) { Later(() => { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(i); }); }
    internal static void Purchased(OnePF.Purchase p) { Later(() => { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }); }
    internal static void PurchaseFailed(int code, string message) { Later(() => { if (purchaseFailedEvent != null) purchaseFailedEvent(code, message); }); }
    internal static void Consumed(OnePF.Purchase p) { Later(() => { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(p); }); }
}

namespace OnePF
{
    public enum SearchStrategy { INSTALLER_THEN_BEST_FIT }
    public enum OptionsVerifyMode { VERIFY_SKIP }
    public class Options
    {
        public bool checkInventory;
        public SearchStrategy storeSearchStrategy;
        public string[] availableStoreNames, prefferedStoreNames;
        public OptionsVerifyMode verifyMode;
    }
    public static class OpenIAB_Android { public const string STORE_GOOGLE = "com.google.play"; }
    public class SkuDetails { public string Sku, Price = "", CurrencyCode = "", Json = "{}"; public string PriceValue = ""; }
    public class Purchase { public string Sku, OriginalJson, Signature; }
    public class Inventory
    {
        internal readonly Dictionary<string, SkuDetails> skus = new Dictionary<string, SkuDetails>();
        internal readonly Dictionary<string, Purchase> purchases = new Dictionary<string, Purchase>();
        public Purchase GetPurchase(string sku) { Purchase p; return purchases.TryGetValue(sku, out p) ? p : null; }
        public List<SkuDetails> GetAllAvailableSkus() { return new List<SkuDetails>(skus.Values); }
        public List<string> GetAllOwnedSkus() { return new List<string>(purchases.Keys); }
    }

    public static class OpenIAB
    {
        static readonly Dictionary<string, string> skuMap = new Dictionary<string, string>();
        static readonly Inventory owned = new Inventory();
        /// <summary>Only a test's own call sets this: then a purchase is paid, with a made-up receipt.</summary>
        public static bool TestPurchasesSucceed;
        public static void mapSku(string sku, string storeName, string storeSku) { skuMap[sku] = storeSku; }
        public static void init(Options options) { OpenIABEventManager.BillingSupported(); }
        public static void queryInventory(string[] skus)
        {
            Inventory inv = new Inventory();
            foreach (string s in skus) inv.skus[s] = new SkuDetails { Sku = s };
            foreach (KeyValuePair<string, Purchase> p in owned.purchases) inv.purchases[p.Key] = p.Value;
            OpenIABEventManager.Inventory(inv);
        }
        public static void purchaseProduct(string sku, string developerPayload)
        {
            if (!TestPurchasesSucceed) { OpenIABEventManager.PurchaseFailed(1, "User canceled"); return; }
            string storeSku;
            if (!skuMap.TryGetValue(sku, out storeSku)) storeSku = sku;
            Purchase p = new Purchase { Sku = storeSku, OriginalJson = "{\"productId\":\"" + storeSku + "\",\"orderId\":\"" + Guid.NewGuid() + "\"}", Signature = "test" };
            owned.purchases[storeSku] = p;
            OpenIABEventManager.Purchased(p);
        }
        public static void consumeProduct(Purchase purchase) { owned.purchases.Remove(purchase.Sku); OpenIABEventManager.Consumed(purchase); }
    }
}
