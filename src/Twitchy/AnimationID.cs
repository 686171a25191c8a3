/*
 * Two animation identifiers, with EastEnter as 0 and SouthEastEnter as 1.
 */
namespace Twitchy {
	public enum AnimationID {
		EastEnter,
		SouthEastEnter,
	}
}
