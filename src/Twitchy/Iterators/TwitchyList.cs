using System;
using System.Collections.Generic;
using UnityEngine;

namespace Twitchy.Iterators
{
  /// <summary>
  /// A List whose RemoveItemsAt returns a new list and leaves this one unchanged.
  /// </summary>
  public class TwitchyList<T>: List<T>
  {
    public TwitchyList()
    {

    }

    /// <summary>
    /// Builds the result from the indexes kept from startingIndex onward, in their order; for
    /// example, indexes [4,0,2] with start 1 give [this[0], this[2]]. A repeated index copies that
    /// item twice.
    /// </summary>
    public TwitchyList<T> RemoveItemsAt(List<int> itemToKeptIndexes, int startingIndex)
    {
      TwitchyList<T> toReturn = new TwitchyList<T>();

      for (int i = startingIndex; i < itemToKeptIndexes.Count; i++)
      {
        toReturn.Add(this[itemToKeptIndexes[i]]);
      }
      return toReturn;
    }
  }

  /// <summary>
  /// Two-way map. Both Add calls throw on a duplicate, and if only the second throws, the first
  /// entry stays, leaving the maps out of step.
  /// </summary>
  public class TwitchyBiDictionary<T, W>
  {
    // We need to keep an index of objects for quick lookup
    protected Dictionary<T, W> dict = new Dictionary<T, W>();
    protected Dictionary<W, T> reverseDict = new Dictionary<W, T>();

    public TwitchyBiDictionary()
    {

    }

    public Dictionary<T, W> Dict { get { return dict; } }

    #region GeneralMethods
    public void Add(T _toValue, W _fromValue)
    {
      dict.Add(_toValue, _fromValue);
      reverseDict.Add(_fromValue, _toValue);
    }

    public W GetFromValue(T _toValue)
    {
      // Looking for a value in the reverse map is a linear scan; an absent key returns the
      // default.
      if (reverseDict.ContainsValue(_toValue))
        return dict[_toValue];
      return default(W);
    }

    public T GetToValue(W _fromValue)
    {
      // Scans the forward map's values before the keyed lookup in the reverse map.
      if (dict.ContainsValue(_fromValue))
        return reverseDict[_fromValue];
      return default(T);
    }

    public int Count { get { return dict.Count; } }

    public bool ContainFromValue(W _fromValue)
    {
      return dict.ContainsValue(_fromValue);
    }

    public bool ContainToValue(T _toValue)
    {
      return dict.ContainsKey(_toValue);
    }
    #endregion
  }

  /// <summary>
  /// Makes a dictionary survive Unity serialization by copying it to and from two parallel lists.
  /// </summary>
  [System.Serializable]
  public class TwitchyPseudoSerializableDictionary<TKey, TValue> : ISerializationCallbackReceiver 
  {
    public List<TKey> keys = new List<TKey>();

    public List<TValue> values = new List<TValue>();

    // the actual dictionary would be created at runtime based on the "keys" and "values" lists
    // you can't make this serializable! 
    public Dictionary<TKey, TValue> pseudoDict = new Dictionary<TKey, TValue>();

    /// <summary>
    /// Rebuilds the lists from the dictionary each time, so the lists always follow the dictionary.
    /// </summary>
    public void OnBeforeSerialize()
    {
      keys.Clear();
      values.Clear();
      foreach (KeyValuePair<TKey, TValue> pair in pseudoDict)
      {
        keys.Add(pair.Key);
        values.Add(pair.Value);
      }
    }

    public void OnAfterDeserialize()
    {
      pseudoDict = new Dictionary<TKey, TValue>();

      // Pairs only as many entries as the shorter list holds; a repeated key throws during load.
      for (int i = 0; i != System.Math.Min(keys.Count, values.Count); i++)
        pseudoDict.Add(keys[i], values[i]);
    }

    #region GeneralMethods
    public TValue this[TKey key] 
    { 
      get
      {
        return pseudoDict[key];
      } 
      set
      {
        pseudoDict[key] = value;
      }
    }

    public bool ContainsKey(TKey _key)
    {
      return pseudoDict.ContainsKey(_key);
    }

    public void Add(TKey _key, TValue _value)
    {
      pseudoDict.Add(_key, _value);
    }

    public int Count
    { 
      get
      {
        return pseudoDict.Count;
      }
    }
    #endregion
  }
    
  /// <summary>
  /// List wrapper.
  /// Due to serialization issue
  /// If a class need to own a list of objects
  /// The class has to own a list wrapper
  /// And the list wrapper list is being used
  /// </summary>
  [System.Serializable]
  public class ListWrapper<T>
  {
    public List<T> list = new List<T>();
  }
  
  
  #region ListWrappers
  
  [System.Serializable]
  public class SpriteListWrapper : ListWrapper<Sprite>
  {
    
  }
  
  [System.Serializable]
  public class StringListWrapper : ListWrapper<string>
  {
    
  } 
  #endregion
}
