using System.Collections.Generic;
using UnityEngine;

/// <summary>An icon bundle's main asset: its sprites by name.</summary>
public class SpriteDataList : ScriptableObject
{
	public List<string> keys = new List<string>();
	public List<Sprite> sprites = new List<Sprite>();

	public List<string> Keys { get { return keys; } }

	public Sprite Get(string key)
	{
		int index = keys.IndexOf(key);
		return index >= 0 && index < sprites.Count ? sprites[index] : null;
	}
}
