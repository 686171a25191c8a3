namespace Twitchy.Animation
{
	////<summary>
	////The name some screens look TwitchyCustomLinearAnimation up by; an object carrying this component answers
	////to both names.
	////<summary>
	public class TwitchyCustomLineAnimation : TwitchyCustomLinearAnimation {
	}
}
