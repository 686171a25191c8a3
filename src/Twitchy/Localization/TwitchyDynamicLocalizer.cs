/*
 * Localizes UI Text and Image components and keeps track of them so they can be refreshed later.
 * The static wrappers all go through TwitchySingleton<TwitchyDynamicLocalizer>.instance, so Awake
 * must have established an instance before any of them is called. A text key may be a single key
 * or several pieces joined by '|'. Each key or piece is resolved through the virtual exists/get
 * hooks, which the base class answers by treating every key as present and returning it unchanged.
 * Images keep a sprite list indexed by the number that get returns for imageLocalizeKey, and
 * HandleLanguageChange reapplies every stored key and index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Twitchy.Localization
{
	public class TwitchyDynamicLocalizer : TwitchySingleton<TwitchyDynamicLocalizer>
	{
		/// <summary>
		/// Key whose localized value is parsed as an int and used as the index into each tracked
		/// image's sprite list.
		/// </summary>
		[SerializeField] protected string imageLocalizeKey = "IMAGE_KEY";
		[SerializeField] protected bool isAllKeyUpperCase = true;
		/// <summary>
		/// Remembers the raw key string per Text so the text can be rebuilt on a language change;
		/// one entry per component, and a later call for the same Text overwrites it.
		/// </summary>
		protected Dictionary<Text, string> textKeys = new Dictionary<Text, string>();
		protected Dictionary<Image, List<Sprite>> images = new Dictionary<Image, List<Sprite>>();
		
		protected virtual bool exists(string _key)
		{
			return true;
		}
		
		protected virtual string get(string _key)
		{
			return _key;
		}
		
		/// <summary>
		/// Each '|'-separated piece is uppercased when the instance's isAllKeyUpperCase is set,
		/// then replaced by get(piece) if exists(piece), else the original piece is kept. With the
		/// base hooks, "ok|!" becomes "OK!". If every piece resolves to nothing, as for "|", the
		/// input is returned unchanged.
		/// </summary>
		protected virtual string getPreprocess(string _keysAndSubstrings)
		{
			//if combined words with a seperator '|'
			if (_keysAndSubstrings.Contains("|") == true)
			{
				string[] keySplitAry = _keysAndSubstrings.Split(new char[] { '|' });
				string combinedValue = string.Empty;
				for (int i = 0; i < keySplitAry.Length; i++)
				{
					string key = keySplitAry[i];
					if (TwitchySingleton<TwitchyDynamicLocalizer>.instance.isAllKeyUpperCase == true)
					{
						key = keySplitAry[i].ToUpper();
					}

					if (exists(key) == true)
					{
						combinedValue += get(key);
					}
					else
					{
						combinedValue += keySplitAry[i];
					}
				}
				
				if (string.IsNullOrEmpty(combinedValue) == true)
				{
					return _keysAndSubstrings;
				}
				return combinedValue;
			}
			//normal one
			else
			{
				if (TwitchySingleton<TwitchyDynamicLocalizer>.instance.isAllKeyUpperCase == true)
				{
					_keysAndSubstrings = _keysAndSubstrings.ToUpper();
				}
				return get(_keysAndSubstrings);
			}
		}
		
		/// <summary>
		/// Recording the key before setting the text means a later HandleLanguageChange redraws
		/// this Text from the same key.
		/// </summary>
		protected virtual void autoLocalize(Text textDisplay, string _keysAndSubstrings)
		{
			if (textKeys.ContainsKey(textDisplay) == true)
			{
				textKeys[textDisplay] = _keysAndSubstrings;
			}
			else
			{
				textKeys.Add(textDisplay, _keysAndSubstrings);
			}
			
			textDisplay.text = getPreprocess(_keysAndSubstrings);
		}
		
		protected virtual void autoLocalizeImage(Image _imageDisplay, List<Sprite> _sprites)
		{
			if (images.ContainsKey(_imageDisplay) == true)
			{
				images[_imageDisplay] = _sprites;
			}
			else
			{
				images.Add(_imageDisplay, _sprites);
			}
			
			//convert the key to int
			if (_sprites.Count > System.Convert.ToInt32(get(imageLocalizeKey)))
			{
				_imageDisplay.sprite = _sprites[System.Convert.ToInt32(get(imageLocalizeKey))];
			}
		}
		
		/// <summary>
		/// Removes only entries whose Text compares equal to null, which for Unity objects includes
		/// destroyed components; live entries stay tracked.
		/// </summary>
		protected void clearTexts()
		{
			List<Text> keys = new List<Text>();
			foreach (KeyValuePair<Text, string> entry in textKeys)
			{
				if (entry.Key == null)
				{
					keys.Add(entry.Key);
				}
			}
			
			for (int i = 0; i < keys.Count; i++)
			{
				textKeys.Remove(keys[i]);
			}
		}
		
		protected void clearImages()
		{
			List<Image> keys = new List<Image>();
			foreach (KeyValuePair<Image, List<Sprite>> entry in images)
			{
				if (entry.Key == null)
				{
					keys.Add(entry.Key);
				}
			}
			
			for (int i = 0; i < keys.Count; i++)
			{
				images.Remove(keys[i]);
			}
		}
		
		/// <summary>
		/// Unlike clearTexts, entries whose component is inactive in the hierarchy are also
		/// dropped, so a disabled Text is not updated now or later unless it is registered again.
		/// Removals are collected first because a Dictionary cannot be changed while it is being
		/// enumerated.
		/// </summary>
		protected virtual void HandleLanguageChange()
		{
			List<Text> textKeyDes = new List<Text>();
			foreach (KeyValuePair<Text, string> entry in textKeys)
			{
				if (entry.Key != null && entry.Key.gameObject.activeInHierarchy == true)
				{
					entry.Key.text = getPreprocess(entry.Value);
				}
				else
				{
					textKeyDes.Add(entry.Key);
				}
			}
			
			for (int i = 0; i < textKeyDes.Count; i++)
			{
				textKeys.Remove(textKeyDes[i]);
			}
			
			List<Image> imageKeyDes = new List<Image>();
			foreach (KeyValuePair<Image, List<Sprite>> entry in images)
			{
				if (entry.Key != null && entry.Key.gameObject.activeInHierarchy == true)
				{
					//convert the key to int
					int idx = System.Convert.ToInt32(get(imageLocalizeKey));
					// An out-of-range index falls back to the first sprite here, whereas
					// autoLocalizeImage leaves the sprite unchanged.
					if (idx >= entry.Value.Count)
					{
						idx = 0;
					}
					entry.Key.sprite = entry.Value[idx];
				}
				else
				{
					imageKeyDes.Add(entry.Key);
				}
			}
			
			for (int i = 0; i < imageKeyDes.Count; i++)
			{
				images.Remove(imageKeyDes[i]);
			}
		}
		
		protected virtual void Awake()
		{
			EstablishTwitchySingleton(this);
			ReportSet();
		}

		public static bool Exists(string key)
		{
			return TwitchySingleton<TwitchyDynamicLocalizer>.instance.exists(key);
		}
		
		public static string Get(string key)
		{
			return TwitchySingleton<TwitchyDynamicLocalizer>.instance.getPreprocess(key);
		}
		
		public static void AutoLocalize(Text textDisplay, string keysAndSubstrings)
		{
			TwitchySingleton<TwitchyDynamicLocalizer>.instance.autoLocalize(textDisplay, keysAndSubstrings);
		}
		
		public static void AutoLocalizeImage(Image imageDisplay, List<Sprite> sprites)
		{
			TwitchySingleton<TwitchyDynamicLocalizer>.instance.autoLocalizeImage(imageDisplay, sprites);
		}
		
		public static void StopAutoLocalize(Text textDisplay)
		{
			// Only stops tracking; the current text stays as displayed.
			TwitchySingleton<TwitchyDynamicLocalizer>.instance.textKeys.Remove(textDisplay);
		}
		
		public static void StopAutoLocalizeImage(Image imageDisplay)
		{
			TwitchySingleton<TwitchyDynamicLocalizer>.instance.images.Remove(imageDisplay);
		}
		
		public static void Clear()
		{
			TwitchySingleton<TwitchyDynamicLocalizer>.instance.clearTexts();
			TwitchySingleton<TwitchyDynamicLocalizer>.instance.clearImages();
		}
	}
}
