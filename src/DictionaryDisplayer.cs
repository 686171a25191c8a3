using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows named lists and dictionaries on the debug screen, one block each, in the order they were first given; a
/// block is replaced when its name is given again.
/// </summary>
public class DictionaryDisplayer : MonoBehaviour
{
	[SerializeField] protected Text displayText;

	protected List<string> blockNames = new List<string>();
	protected Dictionary<string, string> blocks = new Dictionary<string, string>();

	public void UpdateList(string listName, List<string> list)
	{
		SetBlock(listName, string.Join("\n", list.ToArray()));
	}

	public void RemoveList(string listName)
	{
		RemoveBlock(listName);
	}

	public void UpdateDictionary(string dictName, IDictionary dictionary)
	{
		StringBuilder text = new StringBuilder();
		foreach (DictionaryEntry entry in dictionary)
		{
			if (text.Length > 0) text.Append('\n');
			text.Append(entry.Key).Append(": ").Append(entry.Value);
		}
		SetBlock(dictName, text.ToString());
	}

	public void RemoveDictionary(string dictName)
	{
		RemoveBlock(dictName);
	}

	/// <summary>
	/// Removes every block, lists included.
	/// </summary>
	public void ClearDictionary()
	{
		blockNames.Clear();
		blocks.Clear();
		Refresh();
	}

	protected void SetBlock(string name, string text)
	{
		if (!blocks.ContainsKey(name)) blockNames.Add(name);
		blocks[name] = text;
		Refresh();
	}

	protected void RemoveBlock(string name)
	{
		blockNames.Remove(name);
		blocks.Remove(name);
		Refresh();
	}

	protected void Refresh()
	{
		StringBuilder text = new StringBuilder();
		foreach (string name in blockNames)
		{
			text.Append("[").Append(name).Append("]\n").Append(blocks[name]).Append('\n');
		}
		displayText.text = text.ToString();
	}
}
