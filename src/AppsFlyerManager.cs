using UnityEngine;
using System.Collections.Generic;
using Twitchy;

public class AppsFlyerManager : TwitchySingleton<AppsFlyerManager>
{
    string DEV_KEY = "YOUR_APPSFLYER_DEV_KEY";


    protected void Awake()
    {
        // Registered in Awake so the instance exists before any Start runs.
        EstablishTwitchySingleton(this);
    }

    void Start()
    {
        AppsFlyer.setIsDebug(true);
        // Results arrive by method name on the object named "AppsFlyerTrackerCallbacks", so
        // renaming either side silently stops delivery.
        AppsFlyer.createValidateInAppListener("AppsFlyerTrackerCallbacks", "onInAppBillingSuccess", "onInAppBillingFailure");
        AppsFlyer.loadConversionData("AppsFlyerTrackerCallbacks", "didReceiveConversionData", "didReceiveConversionDataWithError");
        TwitchyDebug.Log("AppsFlyerManager Start AppsFlyerId = " + AppsFlyer.getAppsFlyerId());
    }

    public static void SetCustomerUserID(string id)
    {
        TwitchyDebug.Log("AppsFlyerManager SetCustomerUserID:" + id, Color.yellow);
        AppsFlyer.setCustomerUserID(id);
    }

    public static void PurchaseEventTracking(string productId, string type)
    {
        Dictionary<string, object> productData = VirtualStoreManager.GetProductData(productId);
        // Unknown products send no event at all.
        if (productData == null || !productData.ContainsKey("productId"))
        {
            return;
        }
        string itemId = (string)productData["productId"];

        // Metadata is keyed by the store's productId from the product data, not by the id passed
        // in.
        Dictionary<string, object> productMetaData = VirtualStoreManager.GetProductMetaData(itemId);
        if (productMetaData == null || !productMetaData.ContainsKey("CurrencyCode") || !productMetaData.ContainsKey("PriceValue"))
        {
            return;
        }

        Dictionary<string, string> eventValue = new Dictionary<string, string>();
        eventValue.Add("af_content_id", productId);
        eventValue.Add("af_content_type", type);
        eventValue.Add("af_currency", (string)productMetaData["CurrencyCode"]);
        // PriceValue must be stored as a string, or the cast throws.
        eventValue.Add("af_revenue", (string)productMetaData["PriceValue"]);

        // Each call reports exactly one unit.
        eventValue.Add("af_quantity", "1");
        RichEventTracking("af_purchase", eventValue);
    }

    public static void RichEventTracking(string eventId, Dictionary<string, string> eventValues)
    {
        TwitchyDebug.Log("AppsFlyerManager RichEventTracking:" + eventId + " value:" + MiniJsonTools.ToJson(eventValues), Color.yellow);
        AppsFlyer.trackRichEvent(eventId, eventValues);
    }

    public static void EventTracking(string eventId, string eventValue)
    {
        TwitchyDebug.Log("AppsFlyerManager EventTracking:" + eventId + " value:" + eventValue, Color.yellow);
        AppsFlyer.trackEvent(eventId, eventValue);
    }
}
