// Stand-in for the AppsFlyer analytics plug-in: records what it is given and does nothing else.
using System.Collections.Generic;

public static class AppsFlyer
{
    public static readonly List<string> Recorded = new List<string>();
    public static void setIsDebug(bool debug) { }
    /// <summary>
    /// No callback is ever sent, unlike the plug-in.
    /// </summary>
    public static void createValidateInAppListener(string objectName, string success, string failure) { }
    public static void loadConversionData(string objectName, string success, string failure) { }
    public static string getAppsFlyerId() { return ""; }
    public static void setCustomerUserID(string id) { Recorded.Add("customerUserID " + id); }
    public static void trackRichEvent(string eventName, Dictionary<string, string> values) { Recorded.Add(eventName + " " + MiniJSON.Json.Serialize(values)); }
    public static void trackEvent(string eventName, string value) { Recorded.Add(eventName + " " + value); }
}
