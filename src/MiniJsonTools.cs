using System.Collections.Generic;
using MiniJSON;

/// <summary>MiniJSON shortcuts for JSON objects.</summary>
public static class MiniJsonTools
{
	public static string ToJson(object obj)
	{
		return Json.Serialize(obj);
	}

	/// <summary>The JSON object as a dictionary, or null when the text is not a JSON object.</summary>
	public static Dictionary<string, object> JsonToDictionary(string json)
	{
		return Json.Deserialize(json) as Dictionary<string, object>;
	}

	/// <summary>Turns {key:{innerKey:value}} into nested dictionaries whose values are cast to T.</summary>
	public static Dictionary<string, Dictionary<string, T>> DeserializeTo2DDict<T>(Dictionary<string, object> dict)
	{
		Dictionary<string, Dictionary<string, T>> result = new Dictionary<string, Dictionary<string, T>>();
		foreach (KeyValuePair<string, object> pair in dict)
		{
			Dictionary<string, T> inner = new Dictionary<string, T>();
			foreach (KeyValuePair<string, object> item in (Dictionary<string, object>)pair.Value) inner[item.Key] = (T)item.Value;
			result[pair.Key] = inner;
		}
		return result;
	}
}
