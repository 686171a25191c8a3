/*
 * Adds nothing to FriendListPlayerCell; it gives top-player rows their own type.
 */
using UnityEngine;
using Twitchy;
using Twitchy.UI;
using Twitchy.Animation;
using Twitchy.Math;
using VP = TwitchyBind.ValueProvider;
using UI = UnityEngine.UI;

public class TopPlayerCell : FriendListPlayerCell
{
}
