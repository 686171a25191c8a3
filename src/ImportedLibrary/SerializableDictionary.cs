using Twitchy.Iterators;

namespace ImportedLibrary
{
	/// <summary>The serializable dictionary UIResourceManager's sprite tables use: the game's own
	/// TwitchyPseudoSerializableDictionary under the name they import.</summary>
	[System.Serializable]
	public class SerializableDictionary<TKey, TValue> : TwitchyPseudoSerializableDictionary<TKey, TValue> { }
}
