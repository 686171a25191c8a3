// Stand-in for the Flurry analytics plug-in: records what it is given and does nothing else.
using System.Collections.Generic;

public static class FlurryAndroid
{
    public static readonly List<string> Recorded = new List<string>();
    public static void onStartSession(string apiKey, bool initializeInAppPurchases, bool useTestAds) { Recorded.Add("startSession"); }
    public static void onEndSession() { Recorded.Add("endSession"); }
    public static void logEvent(string eventName) { Recorded.Add(eventName); }
    /// <summary>
    /// isTimed is ignored; Flurry would start a timed event.
    /// </summary>
    public static void logEvent(string eventName, bool isTimed) { Recorded.Add(eventName); }
    public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed) { Recorded.Add(eventName + " " + MiniJSON.Json.Serialize(parameters)); }
    public static void endTimedEvent(string eventName) { Recorded.Add("end " + eventName); }
    public static void endTimedEvent(string eventName, Dictionary<string, string> parameters) { Recorded.Add("end " + eventName); }
}
