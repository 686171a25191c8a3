/*
 * Holds the main UI background pieces: the background image, an overlay image used for crossfades,
 * an avatar image, a canvas and a particle system. Background changes always record the previous
 * sprite. The animated path copies the outgoing sprite onto the overlay, swaps the main image, and
 * runs the overlay's color animation from state 0 to state 1. It then hides the overlay and runs
 * the optional callback.
 */
using UnityEngine;
using UnityEngine.UI;
using Twitchy;
using Twitchy.UI;

public class UIBackgroundController : MonoBehaviour {
	#region BaseReference
	[SerializeField] UnityEngine.UI.Image mainBG;
	[SerializeField] protected UnityEngine.UI.Image mainChangeBG;
	[SerializeField] protected Sprite lastMainBGSprite;
	[SerializeField] protected TwitchyAnimation avatarEnterAnim;
	[SerializeField] Image avatarDisplay;
	[SerializeField] protected Canvas can;
	[SerializeField] protected ParticleSystem2D bkgdParticleSystem;
	
	public Image MainBG { get { return mainBG; } }
	public Sprite LastMainBGSprite { get { return lastMainBGSprite; } }
	public TwitchyAnimation AvatarEnterAnim { get { return avatarEnterAnim; } }
	public Canvas Can { get { return can; } }
	public ParticleSystem2D BkgdParticleSystem { get { return bkgdParticleSystem; } }
	
	
	/// <summary>
	/// Swaps instantly with no overlay animation.
	/// </summary>
	public void SetMainBG(Sprite bgSprite)
	{
		lastMainBGSprite = mainBG.sprite;
		mainBG.sprite = bgSprite;
	}
	public void SetMainBG(Sprite bgSprite, bool _isUseAnimChange)
	{
		SetMainBG(bgSprite, _isUseAnimChange, null);
	}
	public void SetMainBG(Sprite bgSprite, System.Action callback)
	{
		SetMainBG(bgSprite, true, callback);
	}
	protected void SetMainBG(Sprite bgSprite, bool _isUseAnimChange, System.Action _callback)
	{
		mainChangeBG.gameObject.SetActive(true);
		mainChangeBG.sprite = mainBG.sprite;
		lastMainBGSprite = mainBG.sprite;
		mainBG.sprite = bgSprite;

		TwitchyImageColorDynamic animation = mainChangeBG.gameObject.GetComponent<TwitchyImageColorDynamic>();
		// The animation is reset to state 0 before requesting state 1, so the transition plays
		// again on every call.
		animation.CurrentStateIndex = 0;
		animation.AcceptSetRequestedStateIndex(
			1,
			() => {
				// The callback runs only after the transition to state 1 completes, once the
				// overlay is hidden.
				mainChangeBG.gameObject.SetActive(false);
				if (_callback != null) _callback();
			}
		);
	}
	public void SetAvatarVisible(bool _visible)
	{
		if (avatarDisplay != null) {
			// Deactivating first means a visible avatar is re-enabled on every call, not just left
			// as it was.
			avatarDisplay.gameObject.SetActive(false);
			avatarDisplay.gameObject.SetActive(_visible);
		}
	}
	public void SetAvatar(Sprite avatarSprite, bool visiable) {
		avatarDisplay.sprite = avatarSprite;
		avatarDisplay.SetNativeSize();
		
		SetAvatarVisible(visiable);
	}
	public void SetAvatar(int idx, bool _visible) {
		SetAvatarVisible(_visible);
	}
	public void SetAvatarPosition(Vector3 position)
	{
		avatarDisplay.rectTransform.localPosition = position;
	}

	public void AcceptAddGOToBackCanvas(GameObject _go)
	{
		// worldPositionStays is false, so the object keeps its local position, rotation and scale
		// relative to the canvas.
		_go.transform.SetParent(can.transform, false);
	}	
	#endregion			 
}
