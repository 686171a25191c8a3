using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Twitchy.Iterators
{
	public static class IteratorGeneral
	{
    #region IEnumerableMethods
    /// <summary>
    /// Sets the length of the list.
    /// </summary>
    ///
    /// <param name="list">The list.</param>
    /// <param name="listLength">Length of the list.</param>
    public static void SetListLength<T>(List<T> list, int listLength)
    {
      SetListLength(list, listLength, default(T));
    }

    /// <summary>
    /// Sets the length of the list.
    /// </summary>
    ///
    /// <param name="list">The list.</param>
    /// <param name="listLength">Length of the list.</param>
    /// <param name="value">The values populate list.</param>
    public static void SetListLength<T>(List<T> list, int listLength, T value)
    {
      while (listLength > list.Count)
        list.Add(value);
      while (listLength < list.Count)
        list.RemoveAt(list.Count - 1);
    }

    /// <summary>
    /// Extracts the dictionary with valid specific values.
    /// </summary>
    ///
    /// <param name="dictToExtract">The dictionary to extract.</param>
    /// <param name="validValues">The valid values.</param>
    public static void ExtractDictionary<Key, Value>(Dictionary<Key, Value> dictToExtract, List<Key> validValues)
    {
      Dictionary<Key, Value> dictToResult = new Dictionary<Key, Value>();
      for (int i = 0; i < validValues.Count; i++)
        dictToResult.Add(validValues[i], dictToExtract[validValues[i]]);
      dictToExtract.Clear();
      foreach (KeyValuePair<Key, Value> pair in dictToResult)
        dictToExtract.Add(pair.Key, pair.Value);
    }

    /// <summary>
    /// Extracts the dictionary with valid specific values.
    /// </summary>
    ///
    /// <param name="dictToExtract">The dictionary to extract.</param>
    /// <param name="validValues">The valid values.</param>
    public static void ExtractDictionary<Key, Value>(ref Dictionary<Key, Value> dictToExtract, List<Key> validValues)
    {
      Dictionary<Key, Value> dictToResult = new Dictionary<Key, Value>();
      for (int i = 0; i < validValues.Count; i++)
        dictToResult.Add(validValues[i], dictToExtract[validValues[i]]);
      dictToExtract.Clear();
      dictToExtract = dictToResult;
    }
    #endregion
    
		public static void DictionarySafeChangeValue<Key, Value>(Dictionary<Key, Value> dict, Key key, Value value)
		{
			if (dict.ContainsKey(key))
				dict[key] = value;
			else
				dict.Add(key, value);
		}

    public static Value DictionarySafeGetValue<Key, Value>(Dictionary<Key, Value> dict, Key key, [Optional]Value _defaultValue)
    {
      if (dict.ContainsKey(key))
        return dict[key];
      return _defaultValue;
    }
		
		public static Key[] DictFindValueDiff<Key, Value>(Dictionary<Key, Value> checker, Dictionary<Key, Value> checkee)
		{
			List<Key> toReturn = new List<Key>();
			foreach (KeyValuePair<Key, Value> pair in checker)
			{
				if (checker.ContainsKey(pair.Key) != checkee.ContainsKey(pair.Key))
				{
					toReturn.Add(pair.Key);
					continue;
				}
				if (pair.Value != null && checkee[pair.Key] != null)
				{
					if (!(checkee[pair.Key].Equals(pair.Value)))
					{
						toReturn.Add(pair.Key);
						continue;
					}
				}
				else if (pair.Value == null && checkee[pair.Key] != null || pair.Value != null && checkee[pair.Key] == null)
				{
					toReturn.Add(pair.Key);
					continue;
				}
			}
			return toReturn.ToArray();
		}

    public static Dictionary<string, object> ConvertDatasObjsToDict(List<object> _datasObjs, string _idKey)
    {
      Dictionary<string, object> d = new Dictionary<string, object>();
      for (int i = 0; i < _datasObjs.Count; i++)
      {
        Dictionary<string, object> dataObject = (Dictionary<string, object>)_datasObjs[i];
        d.Add((string)dataObject[_idKey], dataObject);
      }
      return d;
    }
	}
}
