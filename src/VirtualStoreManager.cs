/*
 * Bridges the game server's virtual store and in-app billing through OpenIAB. Initialize fetches
 * the product list from the server, maps each productId to its Google Play sku and starts OpenIAB.
 * The billing-supported event then returns the list and triggers an inventory query. That query
 * records sku prices and settles owned purchases with the server. Purchase and query results
 * arrive as OpenIAB events, each matched to its caller through one pending-callback slot per
 * request kind, so only one request of each kind can be open at a time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Twitchy;
using Twitchy.Account;

public class VirtualStoreManager : TwitchySingleton<VirtualStoreManager>
{
    protected bool mIsOpenIABInitialized = false;
    /// <summary>
    /// Server product entries, each a dictionary holding productId and sku; null until the server
    /// list arrives, and once set, Initialize answers immediately.
    /// </summary>
    protected List<object> mStoreList;
    /// <summary>
    /// Price data per sku from the latest successful inventory query; null before the first one.
    /// </summary>
    protected Dictionary<string, object> mStoreMetaList;

    /// <summary>
    /// Each slot is cleared before its callback is invoked, so that callback can start a new
    /// request of the same kind without being rejected as pending.
    /// </summary>
    protected Action<bool, Dictionary<string, object>> mOpenInitializeRequest = null;
    protected Action<bool, Dictionary<string, object>> mOpenPurchaseRequest = null;
    protected Action<bool, Dictionary<string, object>> mOpenQueryRequest = null;

    /// <summary>
    /// These static entry points reach the registered instance, so Awake must have run first.
    /// </summary>
    public static void Initialize(Action<bool, Dictionary<string, object>> callback)
    {
        instance._getProductList(callback);
    }

    public static void PurchaseProduct(string productId, Action<bool, Dictionary<string, object>> callback)
    {
        instance._purchaseProduct(productId, callback);
    }

    public static void QueryInventory(Action<bool, Dictionary<string, object>> callback)
    {
        instance._queryInventory(callback);
    }

#region Initialization

    /// <summary>
    /// Of the handlers subscribed here, only billing, inventory and purchase handlers do work; the
    /// consume and restore handlers are empty.
    /// </summary>
    protected void Awake()
    {
        OpenIABEventManager.billingSupportedEvent += OnBillingSupportedEvent;
        OpenIABEventManager.billingNotSupportedEvent += OnBillingNotSupportedEvent;
        OpenIABEventManager.queryInventorySucceededEvent += OnQueryInventorySucceededEvent;
        OpenIABEventManager.queryInventoryFailedEvent += OnQueryInventoryFailedEvent;
        OpenIABEventManager.purchaseSucceededEvent += OnPurchaseSucceededEvent;
        OpenIABEventManager.purchaseFailedEvent += OnPurchaseFailedEvent;
        OpenIABEventManager.consumePurchaseSucceededEvent += OnConsumePurchaseSucceededEvent;
        OpenIABEventManager.consumePurchaseFailedEvent += OnConsumePurchaseFailedEvent;
        OpenIABEventManager.transactionRestoredEvent += OnTransactionRestoredEvent;
        OpenIABEventManager.restoreSucceededEvent += OnRestoreSucceededEvent;
        OpenIABEventManager.restoreFailedEvent += OnRestoreFailedEvent;

        EstablishTwitchySingleton(this);
    }

#endregion

#region Data

    /// <summary>
    /// Rebuilds a productId-keyed dictionary from mStoreList on every call, or returns null before
    /// initialization; Dictionary.Add throws if two entries share a productId.
    /// </summary>
    public static Dictionary<string, object> GetStoreProductData()
    {
        if (instance.mStoreList != null)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            foreach (var product in instance.mStoreList)
            {
                Dictionary<string, object> productDict = product as Dictionary<string, object>;
                dict.Add(productDict["productId"] as string, productDict);
            }
            return dict;
        }
        return null;
    }
    /// <summary>
    /// Null either before initialization or when productId is not in the list.
    /// </summary>
    public static Dictionary<string, object> GetProductData(string productId)
    {
        Dictionary<string, object> productList = GetStoreProductData();
        if (productList != null && productList.ContainsKey(productId))
        {
            return productList[productId] as Dictionary<string, object>;
        }
        return null;
    }

    /// <summary>
    /// Keyed by sku, as built in OnQueryInventorySucceededEvent.
    /// </summary>
    public static Dictionary<string, object> GetStoreMetaData()
    {
        return instance.mStoreMetaList;
    }
    /// <summary>
    /// The lookup key must be a sku because mStoreMetaList is keyed by sku; the whole table is
    /// logged as JSON on each call.
    /// </summary>
    public static Dictionary<string, object> GetProductMetaData(string productId)
    {
        TwitchyDebug.Log("GetProductMetaData:" + MiniJsonTools.ToJson(instance.mStoreMetaList));
        if (instance.mStoreMetaList != null && instance.mStoreMetaList.ContainsKey(productId))
        {
            return instance.mStoreMetaList[productId] as Dictionary<string, object>;
        }
        return null;
    }
#endregion

#region Forward Requests

    /// <summary>
    /// A cached list is returned at once as {"data": list}, and a second call during a pending
    /// initialization fails with TransactionPending. Otherwise the callback waits until the server
    /// fetch and OpenIAB initialization end in a billing event.
    /// </summary>
    protected void _getProductList(Action<bool, Dictionary<string, object>> callback)
    {
        if (mStoreList != null)
        {
            Dictionary<string, object> imResult = new Dictionary<string, object>();
            imResult.Add("data", mStoreList);
            callback(true, imResult);
            return;
        }

        if (mOpenInitializeRequest != null)
        {
            Dictionary<string, object> imError = new Dictionary<string, object>();
            imError.Add("error", "TransactionPending");
            imError.Add("desc", "Initialize() is already in progress.");
            callback(false, imError);
            return;
        }

        mOpenInitializeRequest = callback;
        ServerCommManager.GetVirtualStore((bool success, Dictionary<string, object> result) =>
        {
            if (success == false)
            {
                // A server failure ends the request here, with the slot cleared first so a retry
                // is accepted.
                Action<bool, Dictionary<string, object>> req = mOpenInitializeRequest;
                mOpenInitializeRequest = null;
                req(success, result);
                return;
            }

            // Mapping each productId to its Google Play sku lets purchaseProduct later be called
            // with the productId.
            List<object> storeList = result["data"] as List<object>;
            foreach (object meta in storeList)
            {
                string productId = (meta as Dictionary<string, object>)["productId"] as string;
                string sku = (meta as Dictionary<string, object>)["sku"] as string;
                OnePF.OpenIAB.mapSku(productId, OnePF.OpenIAB_Android.STORE_GOOGLE, sku);
            }

            // Restricts OpenIAB to Google Play and skips its client-side verification and its
            // inventory check. Purchase JSON and signature go to the server instead, and inventory
            // is queried after billing support is reported.
            OnePF.Options options = new OnePF.Options();
            options.checkInventory = false;
            options.storeSearchStrategy = OnePF.SearchStrategy.INSTALLER_THEN_BEST_FIT;
            options.availableStoreNames = new string[] { OnePF.OpenIAB_Android.STORE_GOOGLE };
            options.prefferedStoreNames = new string[] { OnePF.OpenIAB_Android.STORE_GOOGLE };
            options.verifyMode = OnePF.OptionsVerifyMode.VERIFY_SKIP;
            OnePF.OpenIAB.init(options);

            // The request itself completes in OnBillingSupportedEvent or
            // OnBillingNotSupportedEvent.
            mStoreList = storeList;
        });

    }

    /// <summary>
    /// Rejected with PendingTransaction while another purchase is open; otherwise the result
    /// arrives through OnPurchaseSucceededEvent or OnPurchaseFailedEvent.
    /// </summary>
    protected void _purchaseProduct(string productId, Action<bool, Dictionary<string, object>> callback)
    {
        if (mOpenPurchaseRequest != null)
        {
            Dictionary<string, object> errorDict = new Dictionary<string, object>();
            errorDict.Add("error", "PendingTransaction");
            errorDict.Add("desc", "Another transaction is in progress.");
            callback(false, errorDict);
            return;
        }

        mOpenPurchaseRequest = callback;
        OnePF.OpenIAB.purchaseProduct(productId, string.Empty);
    }

    protected void _queryInventory(Action<bool, Dictionary<string, object>> callback)
    {
        if(mOpenQueryRequest != null)
        {
            Dictionary<string, object> imError = new Dictionary<string, object>();
            imError.Add("error", "PendingTransaction");
            imError.Add("desc", "Another transaction is in progress.");
            callback(false, imError);
            return;
        }

        mOpenQueryRequest = callback;
        // Every sku from the server list is queried; before initialization the array is empty.
        List<string> skuList = new List<string>();
        if (mStoreList != null)
        {
            foreach (object meta in mStoreList)
            {
                string sku = (meta as Dictionary<string, object>)["sku"] as string;
                skuList.Add(sku);
            }
        }
        OnePF.OpenIAB.queryInventory(skuList.ToArray());
    }

    /// <summary>
    /// Settles locally saved purchase records one at a time. Each record's value goes to the
    /// server, and on success the record is deleted and the returned items are put ahead of those
    /// gathered so far. The walk ends with true once MoveNext finds no entry, or with false and the
    /// items gathered so far at the first server failure.
    /// </summary>
    protected void _finishUnclaimedTransactions(Action<bool, Dictionary<string, object>> callback,
                                                Dictionary<string, object>.Enumerator historyEnum,
                                                Dictionary<string, object> results)
    {
        if (historyEnum.MoveNext())
        {
            KeyValuePair<string, object> entry = historyEnum.Current;
            ServerCommManager.CompleteVirtualStoreTransaction(entry.Value.ToString(), string.Empty, (success, response) =>
            {
                if (success)
                {
                    GameLocalSaveManager.DeleteIAPHistoryByKey(entry.Key);

                    List<object> newItemList = response["data"] as List<object>;
                    if(results != null)
                    {
                        List<object> itemList = results["data"] as List<object>;
                        // If this response carries [c] and earlier steps gathered [a, b], the
                        // combined list is [c, a, b].
                        newItemList.AddRange(itemList);
                    }

                    Dictionary<string, object> ressults = new Dictionary<string, object>();
                    ressults.Add("data", newItemList);
                    
                    Dictionary<string, object> history = GameLocalSaveManager.GetIAPHistory();
                    // The walk continues from a fresh enumerator over the reloaded history, not
                    // the old one, so each step sees the history after the deletion above.
                    historyEnum = history.GetEnumerator();
                    _finishUnclaimedTransactions(callback, historyEnum, ressults);
                }
                else
                {
                    if (results != null)
                        callback(false, results);
                    else callback(false, new Dictionary<string, object>());
                }
            });
        }
        else
        {
            if (results != null)
                callback(true, results);
            else callback(true, new Dictionary<string, object>());
        }
    }

    /// <summary>
    /// Settles owned store purchases in the order of the owned sku list. Each purchase's JSON and
    /// signature go to the server, and only after the server accepts is the purchase consumed and
    /// its items merged ahead of earlier ones. The first server failure reports the server's
    /// response, dropping items gathered before it.
    /// </summary>
    protected void _consumeUnclaimedTransactions(OnePF.Inventory inventory,
                                                 List<string>.Enumerator ownedEnum,
                                                 Dictionary<string, object> result,
                                                 Action<bool, Dictionary<string, object>> callback)
    {
        if (ownedEnum.MoveNext())
        {
            OnePF.Purchase purchase = inventory.GetPurchase(ownedEnum.Current);
            ServerCommManager.CompleteVirtualStoreTransaction(purchase.OriginalJson, purchase.Signature, (success, response) => 
            {
                if(success == true)
                {
                    OnePF.OpenIAB.consumeProduct(purchase);

                    List<object> newItemList = response["data"] as List<object>;
                    if (result != null)
                    {
                        List<object> itemList = result["data"] as List<object>;
                        newItemList.AddRange(itemList);
                    }

                    Dictionary<string, object> results = new Dictionary<string, object>();
                    results.Add("data", newItemList);
                    // The same enumerator, already advanced by MoveNext above, is passed on, so
                    // the next call handles the next owned sku.
                    _consumeUnclaimedTransactions(inventory, ownedEnum, results, callback);
                }
                else
                {
                    if(callback != null) callback(success, response);
                }
            });
        }
        else
        {
            if (callback != null)
            {
                if(result != null)
                    callback(true, result);
                else callback(true, new Dictionary<string, object>());
            }
        }
    }

#endregion

#region Callbacks

    protected void OnBillingSupportedEvent()
    {
        // Only a pending Initialize is answered; without one the event does nothing.
        if (mOpenInitializeRequest != null)
        {
            Action<bool, Dictionary<string, object>> req = mOpenInitializeRequest;

            Dictionary<string, object> result = new Dictionary<string, object>();
            result.Add("data", mStoreList);
            mOpenInitializeRequest = null;
            req(true, result);

            // The callback is empty because the work happens in OnQueryInventorySucceededEvent:
            // filling mStoreMetaList and settling owned purchases.
            QueryInventory((bool success, Dictionary<string, object> results) =>
            {
                // nothing to do for this time 
                // just query metadata from Google Play
            });
        }
    }

    protected void OnBillingNotSupportedEvent(string errorMsg)
    {
        if (mOpenInitializeRequest != null)
        {
            Action<bool, Dictionary<string, object>> req = mOpenInitializeRequest;

            Dictionary<string, object> result = new Dictionary<string, object>();
            result.Add("error", "BillingNotSupported");
            result.Add("desc", errorMsg);
            mOpenInitializeRequest = null;
            req(false, result);
        }
    }

    /// <summary>
    /// Rebuilds mStoreMetaList from all available skus with price text, numeric price, currency
    /// code and raw JSON, then checks owned skus.
    /// </summary>
    protected void OnQueryInventorySucceededEvent(OnePF.Inventory inventory)
    {
        List<OnePF.SkuDetails> skuDetailsList = inventory.GetAllAvailableSkus();
        mStoreMetaList = new Dictionary<string, object>();
        foreach (OnePF.SkuDetails sku in skuDetailsList)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            result.Add("Sku", sku.Sku);
            result.Add("Price", sku.Price);
            result.Add("PriceValue", sku.PriceValue);
            result.Add("CurrencyCode", sku.CurrencyCode);
            result.Add("Raw", sku.Json);

            mStoreMetaList.Add(sku.Sku, result);
        }

        List<string> ownedSkus = inventory.GetAllOwnedSkus();
        // At the first owned sku with a purchase record, settling starts over the whole owned list
        // and the loop ends. The pending query is answered when settling finishes, with the sku
        // table added under "inv". An owned sku without a record answers the pending query with
        // false.
        foreach (string sku in ownedSkus)
        {
            OnePF.Purchase purchase = inventory.GetPurchase(sku);
            if (purchase != null)
            {
                _consumeUnclaimedTransactions(inventory, ownedSkus.GetEnumerator(), null, (success, result) =>
                {
                    result.Add("inv", mStoreMetaList);
                    if (mOpenQueryRequest != null)
                    {
                        Action<bool, Dictionary<string, object>> req = mOpenQueryRequest;
                        mOpenQueryRequest = null;
                        req(success, result);
                    }
                });
                break;
            }
            else if (mOpenQueryRequest != null)
            {
                Action<bool, Dictionary<string, object>> req = mOpenQueryRequest;
                Dictionary<string, object> result = new Dictionary<string, object>();
                result.Add("inv", mStoreMetaList);
                mOpenQueryRequest = null;
                req(false, result);
            }

        }
    }

    protected void OnQueryInventoryFailedEvent(string errorMsg)
    {
        // A pending query gets only an "error" entry holding the message, with no "desc".
        Debug.Log("Query Inventory Failed: " + errorMsg);

        Dictionary<string, object> result = new Dictionary<string, object>();
        result.Add("error", errorMsg);
        if (mOpenQueryRequest != null)
        {
            Action<bool, Dictionary<string, object>> req = mOpenQueryRequest;
            mOpenQueryRequest = null;
            req(false, result);
        }
    }

    /// <summary>
    /// Consumes the purchase only if the server accepts it; a rejected purchase stays owned, so a
    /// later inventory query sends it to the server again. The pending callback gets the server's
    /// flag and response either way.
    /// </summary>
    protected void OnPurchaseSucceededEvent(OnePF.Purchase purchase)
    {
        string originalJson = purchase.OriginalJson;
        string signature = purchase.Signature;

        ServerCommManager.CompleteVirtualStoreTransaction(originalJson, signature, (success, response) => 
        {
            if (success)
            {
                OnePF.OpenIAB.consumeProduct(purchase);
            }

            if (mOpenPurchaseRequest != null)
            {
                Action<bool, Dictionary<string, object>> req = mOpenPurchaseRequest;
                mOpenPurchaseRequest = null;
                req(success, response);
            }
        });
    }

    /// <summary>
    /// The OpenIAB error code goes under "error" as a string and the message under "desc".
    /// </summary>
    protected void OnPurchaseFailedEvent(int errorCode, string errorMsg)
    {
        Dictionary<string, object> result = new Dictionary<string, object>();
        result.Add("error", errorCode.ToString());
        result.Add("desc", errorMsg);
        if (mOpenPurchaseRequest != null)
        {
            Action<bool, Dictionary<string, object>> req = mOpenPurchaseRequest;
            mOpenPurchaseRequest = null;
            req(false, result);
        }
    }

    /// <summary>
    /// Subscribed in Awake; takes no action.
    /// </summary>
    protected void OnConsumePurchaseSucceededEvent(OnePF.Purchase purchase)
    {
    }

    protected void OnConsumePurchaseFailedEvent(string errorMsg)
    {
    }

    /// <summary>
    /// Like the consume handlers, the restore handlers here are subscribed but take no action.
    /// </summary>
    protected void OnTransactionRestoredEvent(string msg)
    {

    }

    protected void OnRestoreFailedEvent(string errorMsg)
    {

    }

    protected void OnRestoreSucceededEvent()
    {

    }

#endregion
}
