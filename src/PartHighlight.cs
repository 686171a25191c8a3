/// <summary>Highlight levels of a part cell, as indexes into its highlighter's objects and sprites.</summary>
public enum PartHighlight
{
	Normal,
	Current,
	Focus
}
