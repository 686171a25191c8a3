using UnityEngine;
using UnityEngine.UI;
using Twitchy;


/// <summary>
/// Pvp confirm panel.
/// </summary>
public class PvpConfirmPanel : UIPanelView
{
	[SerializeField]
	public Text txt_loading;
	
	[SerializeField]
	public Slider slr_loading;
	
	/// <summary>
	/// The pvp portraits.
	/// </summary>
	/// <value>The pvp portraits.</value>
	public TwitchyGeneralInterface PvpPortraits 
	{
		
		get {
			// Expects a TwitchyGeneralInterface on the first back-canvas decorative object; the
			// animations below depend on it.
			return backCanvasDecorativeGOAry[0].GetComponent<TwitchyGeneralInterface>();
		}
	}
	
	/// <summary>
	/// Sets the loading text.
	/// </summary>
	/// <param name="text">Text.</param>
	public void SetLoadingText(string text)
	{
		txt_loading.text = text;
	}
	
	/// <summary>
	/// Sets the loading percentage.
	/// </summary>
	/// <param name="percentage">Percentage.</param>
	public void SetLoadingPercentage(float percentage)
	{
		// The value is given to the slider unchanged, so it must be in the slider's own min to max
		// range.
		slr_loading.value = percentage;
	}
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	protected void Start()
	{
		SetAutoLocalization();
	}
	
	
	/// <summary>
	/// Plaies the view enter animation.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public override void PlayViewEnterAnimation(System.Action callback)
	{
		TwitchyGeneralInterface twitchyGeneralInterface = backCanvasDecorativeGOAry[0].GetComponent<TwitchyGeneralInterface>();
		// Forced to state 0 and asked for 1 so the portraits animate in along with the panel.
		twitchyGeneralInterface.anims[0].CurrentStateIndex = 0; 
		twitchyGeneralInterface.anims[0].RequestedStateIndex = 1; 
		
		base.PlayViewEnterAnimation(callback);
	}
	
	/// <summary>
	/// Plaies the view leave animation.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public override void PlayViewLeaveAnimation(System.Action callback)
	{
		TwitchyGeneralInterface twitchyGeneralInterface = backCanvasDecorativeGOAry[0].GetComponent<TwitchyGeneralInterface>();
		// The reverse of the enter animation: from state 1 down to 0.
		twitchyGeneralInterface.anims[0].CurrentStateIndex = 1; 
		twitchyGeneralInterface.anims[0].RequestedStateIndex = 0; 
		
		base.PlayViewLeaveAnimation(callback);
	}

}
