// Stand-in for the Facebook SDK: initialises at once and answers "not logged in"; a log-in is refused and an API
// call answers with an error. No sign-in service is reached.
using System;

namespace Facebook
{
    public enum HttpMethod { GET }
    public delegate void InitDelegate();
    public delegate void FacebookDelegate(FBResult result);
}
namespace Facebook.Unity { public static class SdkVersion { public const string Build = "stand-in"; } }

public class FBResult
{
    public string Error { get; private set; }
    public string Text { get; private set; }
    public FBResult(string text, string error) { Text = text; Error = error; }
    public override string ToString() { return Error ?? Text; }
}

public static class FB
{
    public static bool IsInitialized { get; private set; }
    public static bool IsLoggedIn { get { return false; } }
    public static string UserId { get { return ""; } }
    public static string AccessToken { get { return ""; } }
    public static void Init(Facebook.InitDelegate onInitComplete) { IsInitialized = true; if (onInitComplete != null) onInitComplete(); }
    public static void ActivateApp() { }
    public static void Logout() { }
    public static void Login(string scope, Facebook.FacebookDelegate callback) { if (callback != null) callback(new FBResult("", "Not logged in")); }
    public static void API(string query, Facebook.HttpMethod method, Facebook.FacebookDelegate callback) { if (callback != null) callback(new FBResult("", "Not logged in")); }
}
