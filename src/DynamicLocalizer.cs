using System;
using UnityEngine;
using Twitchy.Localization;

public class DynamicLocalizer : TwitchyDynamicLocalizer
{
    protected override bool exists(string _key)
    {
        return TwitchyLocalizeBase.Exists(_key);
    }

    protected override string get(string _key)
    {
        // An unknown key is returned unchanged, so missing entries show the key instead of empty
        // text.
        if (exists(_key)) return TwitchyLocalizeBase.Get(_key);
        else return _key;// return plain parameter
    }

    protected override void Set()
    {
        // Each call adds one more handler to the static event.
        TwitchyLocalizeBase.onLocalize += new Action(HandleLanguageChange);
    }

    public static string Language
    {
        get
        {
            return TwitchyLocalizeBase.Language;
        }
        set
        {
            TwitchyLocalizeBase.Language = value;
        }
    }

    public static string[] KnownLanguages
    {
        get
        {
            return TwitchyLocalizeBase.KnownLanguages;
        }
    }
}
