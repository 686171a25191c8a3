using System;
using System.Collections.Generic;
using UnityEngine;
using Twitchy;

namespace Twitchy.Localization
{
  /// <summary>
  /// Singleton that loads translations from Resources text files of key@value lines into static
  /// dictionaries.
  /// </summary>
  public class TwitchyLocalizeBase : TwitchySingleton<TwitchyLocalizeBase>
  {
    static string languagesFolder = "Localization/";

    static string language;

    public static bool localizationHasBeenSet = false;

    static string[] mLanguages = null;
    static Dictionary<string, string[]> languagesMetaData = new Dictionary<string, string[]>();
    static Dictionary<string, string> languageDict = new Dictionary<string, string>();
    static Dictionary<string, Font> languageFontDict = new Dictionary<string, Font>();
    static int languageLanguageIndex = -1;
    public static Action onLocalize;
    static Action chd;

    [SerializeField] protected string defaultLanguageKey = "ZH-HK";
    [SerializeField] protected bool ignoreCase = true;
    [SerializeField] protected char separator = '@';

    protected virtual void GetLanguageMetaDataCSV(Action<string> _callbackWithCSV)
    {
      if (_callbackWithCSV != null)
        _callbackWithCSV(((TextAsset)Resources.Load(languagesFolder + "languages", typeof(TextAsset))).text);
    }

    protected virtual void GetLanguageCSV(string _langaugeKey, Action<string> _callbackWithCSV)
    {
      if (_callbackWithCSV != null)
        _callbackWithCSV(((TextAsset)Resources.Load(languagesFolder + _langaugeKey, typeof(TextAsset))).text);
    }

    /// <summary>
    /// Gets the localization dictionary. Main purpose is for "fuzzy switching" o access the dictionary directly
    /// and potentially loop through all available translations.
    /// </summary>
    /// <value>
    /// The language dictionary.
    /// </value>
    public static Dictionary<string, string> LanguageDict { get { return languageDict; } }
    
    protected virtual void loadLanguage(string languageKey, Action _callback = null)
    {
      TwitchySingleton<TwitchyLocalizeBase>.instance.GetLanguageCSV(languageKey, (csv) =>
      {
        // The old entries are cleared only when the new file arrives, so keys are looked up in the
        // previous language until then.
        languageDict.Clear();
        
        // Split the localization text data into lines and start iterating through them
        string[] lines = csv.Split(new string[]{"\n"}, StringSplitOptions.None);
        
        for (int i = 0; i < lines.Length; i++)
        {
          // Everything after a second separator is dropped, and a line without a separator is
          // skipped.
          string[] strs = lines[i].Split(new char[]{ separator }, StringSplitOptions.None);
          
          // If we weren't able to split it into a / pair, continue on as something is wrong
          if (strs.Length >= 2)
          {
            // The first part of the pair is the value we want to search by
            string key = strs[0];
            
            // Some people like to have their languages non-case sensitive so we allow for them
            if (ignoreCase) key = key.ToUpper();
            
            // The first line with a key wins; later duplicates are ignored.
            if (!languageDict.ContainsKey(key))
              languageDict.Add(key, strs[1]);
          }
        }
        if (_callback != null)
          _callback();
      });
    }

    protected virtual void setMetaData(Action _callback = null)
    {
      TwitchySingleton<TwitchyLocalizeBase>.instance.GetLanguageMetaDataCSV((csv) =>
      {
        // Each line becomes a key followed by the rest of its fields. A repeated key throws, and a
        // trailing newline adds an empty key.
        string[] lines = csv.Split(new string[]{"\n"}, StringSplitOptions.None);
        for (int i = 0; i < lines.Length; i++)
        {
          string[] strs = lines[i].Split(new char[]{ separator }, StringSplitOptions.None);
          string key = strs[0];
          Array.Copy(strs, 1, strs, 0, strs.Length - 1);
          Array.Resize(ref strs, strs.Length - 1);
          languagesMetaData.Add(key, strs);
        }
        if (_callback != null) 
          _callback();
      });
    }

    protected override void Set()
    {
      // The language can only be chosen after the metadata loads, because the setter checks
      // KnownLanguages.
      TwitchySingleton<TwitchyLocalizeBase>.instance.setMetaData(() =>
      {
        CheckLanguage();
        Language = PlayerPrefs.GetString("Language", defaultLanguageKey);
      });
    }

    // Use this for initialization
    protected virtual void Awake()
    {
      EstablishTwitchySingleton(this);
      ReportSet();
    }

    void CheckLanguage()
    {
      // The default comes from the device language only when no language has been saved; any
      // Chinese device takes the second known language, and every other device takes the first.
      string currentLanguage = PlayerPrefs.GetString("Language", string.Empty);
      if (Util.IsNullOrEmpty(currentLanguage))
      {
        string[] knownLanguages = DynamicLocalizer.KnownLanguages;
        if (knownLanguages.Length > 1)
        {
          string pureKnownUILanguageName = Util.GetName(Application.systemLanguage);
          if (pureKnownUILanguageName == "Chinese" || pureKnownUILanguageName == "ChineseSimplified" || pureKnownUILanguageName == "ChineseTraditional")
            defaultLanguageKey = knownLanguages[1];
          else
            defaultLanguageKey = knownLanguages[0];
        }
        else
          defaultLanguageKey = knownLanguages.Length > 0 ? knownLanguages[0] : "ZH-HK";
      }
    }

    public static void ReloadLanguage()
    {
      TwitchySingleton<TwitchyLocalizeBase>.instance.loadLanguage(language, () =>
      {
        if (onLocalize != null) onLocalize();
      });
    }
    
    public static string Language
    {
      get
      {
        return language;
      }
      set
      {
        string oldLanguage = language;
        // Unknown keys are ignored, keeping the current language.
        if (StringCollection.IsStringElement(KnownLanguages, value))
          language = value;
        else
          return;
        TwitchySingleton<TwitchyLocalizeBase>.instance.loadLanguage(language, () =>
        {
          // Remember the language
          PlayerPrefs.SetString("Language", language);
          
          // Notify the listener(s)
          if (oldLanguage != language && onLocalize != null) onLocalize();
        });
      }
    }

    /// <summary>
    /// Gets the list of all known languages, as listed in the languages meta data.
    /// </summary>
    /// <value>
    /// The known languages.
    /// </value>
    public static string[] KnownLanguages { get { return languagesMetaData["KEY"]; } }

    #region GeneralFunctions
    /// <summary>
    /// Gets the localized value of the specified key.
    /// </summary>
    ///
    /// <param name="_stringKey">Name of the string key.</param>
    ///
    /// <returns>The localized value of that key. If the key is missing, it will return an empty string.</returns>
    public static string Get(string _stringKey)
    {
      string key = _stringKey;
      
      // If we need to be case insensitive, we need to convert the key to upper case
      if (TwitchySingleton<TwitchyLocalizeBase>.instance.ignoreCase) key = key.ToUpper();
      
      // Try to find the key in the list
      if (languageDict.ContainsKey(key))
        return languageDict[key];
      // A missing key gives an empty string, so check Exists to tell a missing key from an empty
      // value.
      return string.Empty;
    }

    public static bool Exists(string _stringKey)
    {
      string key = _stringKey;

      // If we need to be case insensitive, we need to convert the key to upper case
      if (TwitchySingleton<TwitchyLocalizeBase>.instance.ignoreCase) key = key.ToUpper();
      // Try to find the key in the list
      return languageDict.ContainsKey(key);
    }
    #endregion
  }
}
