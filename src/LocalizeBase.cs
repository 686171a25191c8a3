/*
 * Fetches the language list and per-language CSV text through GameDataManager. When a fetch fails
 * or returns empty text, it falls back to the base class loader with the same callback.
 */
using UnityEngine;
using Twitchy.Localization;

public class LocalizeBase : TwitchyLocalizeBase
{
    /// <summary>
    /// Key passed to GameDataManager to fetch the language list CSV.
    /// </summary>
    protected static string languageMetaDataFile = "languages"; 
    protected override void GetLanguageMetaDataCSV(System.Action<string> _callbackWithCSV)
    {
        GameDataManager.GetLanguageDataCSV(
            languageMetaDataFile,
            (bool success, string _csv) => 
            {
                if(!success || string.IsNullOrEmpty(_csv))
                {
                    // On failure the base loader receives the callback, including a null one, and
                    // handles the call itself.
                    base.GetLanguageMetaDataCSV(_callbackWithCSV);
                }
                else if (_callbackWithCSV != null)
                {
                    // On success a null callback is skipped, so the fetched text is discarded.
                    _callbackWithCSV(_csv);
                }
            });
    }

    protected override void GetLanguageCSV(string _langaugeKey, System.Action<string> _callbackWithCSV)
    {
        TwitchyDebug.Log("GetLanguageCSV:");
        GameDataManager.GetLanguageDataCSV(
            _langaugeKey,
            (bool success, string _csv) =>
            {
                if (!success || string.IsNullOrEmpty(_csv))
                {
                    // Same fallback as for the language list: a failed or empty fetch for this
                    // language key goes to the base loader.
                    base.GetLanguageCSV(_langaugeKey, _callbackWithCSV);
                }
                else if (_callbackWithCSV != null)
                {
                    _callbackWithCSV.Invoke(_csv);
                }
            });
    }
}
