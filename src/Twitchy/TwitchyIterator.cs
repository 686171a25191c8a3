namespace Twitchy
{
	/// <summary>
	/// Base for objects that lay out or step through a set of items once Set has run (TwitchyLayout).
	/// </summary>
	public abstract class TwitchyIterator : TwitchyObject
	{
	}
}
