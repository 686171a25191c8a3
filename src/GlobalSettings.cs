public class GlobalSettings
{
	public static string bundleIdentifier = "com.dorvivo.google.minilegend";
	/// <summary>
	/// Opened by the update popup; its id must match bundleIdentifier.
	/// </summary>
	public static string storeLink = "market://details?id=com.dorvivo.google.minilegend";
	public static string bundleVersion = "1.0.3";
}
