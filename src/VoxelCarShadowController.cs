using UnityEngine;

/// <summary>
/// The shadow under a garage car. Its anims are the shadow's animations; the second one shows the
/// shadow (state 1) or sends it back to idle.
/// </summary>
public class VoxelCarShadowController : Twitchy.TwitchyGeneralInterface {
	public enum AnimStateIndex {
		Idle,
		Show
	}
}
