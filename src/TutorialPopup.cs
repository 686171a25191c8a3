using UnityEngine;
using UnityEngine.UI;
using System;
using Twitchy.Localization;
using Twitchy;


/// <summary>
/// Tutorial popup.
/// </summary>
public class TutorialPopup : UIPanelView
{
	/// <summary>
	/// When tutorial end.
	/// </summary>
	public System.Action onTutorialEnd;
	
	/// <summary>
	/// The btn holder.
	/// </summary>
	public Transform btnHolder;
	
	/// <summary>
	/// The dim background.
	/// </summary>
	[SerializeField]
	private Image dimBackground;
	
	/// <summary>
	/// Gets the dim background.
	/// </summary>
	/// <value>The dim background.</value>
	public Image DimBackground {
		get {
			return dimBackground;
		}
	}
	
	private Vector3 origSzie;
	
	/// <summary>
	/// Raises the click button event.
	/// </summary>
	/// <param name="idx">Index.</param>
	protected override void OnClickButton(int idx)
	{
		base.OnClickButton(idx);
		
		if (idx == 0) {
			// Disabled and hidden first so a second tap during the leave animation cannot restart
			// it.
			this.buttonList[0].interactable = false;
			this.buttonList[0].gameObject.SetActive(false);
			PlayDialogLeaveAnimation(delegate {
				// When the dialog was opened as a hint, closing it does not end the tutorial; the
				// flag is then cleared for the next dialog.
				if (!hints) if (onTutorialEnd != null) onTutorialEnd();
				hints = false;
			});
		}
	}
	
	/// <summary>
	/// Sets the message.
	/// </summary>
	/// <param name="msg">Message.</param>
	public void SetMessage(string msg)
	{
		valueAry[0].text = msg;
	}
	
	private bool hints;
	
	/// <summary>
	/// Shows the hints.
	/// </summary>
	/// <param name="msg">Message.</param>
	public void ShowHints(string msg)
	{
		// Set before showing so that closing this dialog is treated as a hint rather than the
		// tutorial end.
		hints = true;
		
		RunDialogTutorial(msg);
		valueAry[0].text = msg;
		this.buttonList[0].interactable = true;
		this.buttonList[0].gameObject.SetActive(true);
		
		PlayDialogEnterAnimation(delegate {
			
		});
	}

	// Handle on click clone button
	private void HandleOnClockCloneButton()
	{
		// The highlight clone is removed before the end callback so the next step starts with an
		// empty holder.
		StopButtonAnimation();

		
		if (onTutorialEnd != null) onTutorialEnd();
	}
	
	/// <summary>
	/// Raises the enable event.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();
	}

	// Sets the start dialog.
	public void SetStartDialog(string str)
	{
		valueAry[0].text = str;
	}

	// Run the dialog tutorial.
	public void RunDialogTutorial(string str)
	{
		valueAry[0].text = str;
		PlayDialogEnterAnimation(delegate {
			this.buttonList[0].interactable = true;
			this.buttonList[0].gameObject.SetActive(true);
		});
	}

	// Play the dialog enter animation.
	private void PlayDialogEnterAnimation(System.Action callback)
	{
		if (panelChangeAnimationController != null) {
			SetAnimsDefaultStates();
			
			// Forced back to state 0 so the move to state 1 plays from the start even if the
			// dialog is already shown.
			panelChangeAnimationController.CurrentStateIndex = 0;
			panelChangeAnimationController.AcceptSetRequestedStateIndex(1, delegate {
				if (callback != null) callback();
			});
		}else{
			if (callback != null) callback();
		}
	}
	
	// Play the dialog leave animation.
	private void PlayDialogLeaveAnimation(System.Action callback)
	{	
		if (panelChangeAnimationController != null) {
			// Running animations are stopped so the forced jump to state 1 is not overwritten.
			panelChangeAnimationController.AcceptStopAllAnimation();
			
			panelChangeAnimationController.CurrentStateIndex = 1;
			panelChangeAnimationController.AcceptSetRequestedStateIndex(0, delegate {
				if (callback != null) callback();
			}, true);
		}else{
			if (callback != null) callback();
		}
	}

	/// <summary>
	/// The clone button.
	/// </summary>
	private Button cloneBtn;

	// Stops the button animation.
	private void StopButtonAnimation()
	{
		// With no clone recorded, every child under the holder is cleared; each one is detached
		// before Destroy so childCount falls at once and the loop ends.
		if (cloneBtn == null) {
			while (btnHolder.childCount != 0){
				GameObject child = btnHolder.GetChild(0).gameObject;
				LeanTween.cancel(child);
				child.transform.SetParent(null);

				GameObject.Destroy(child);
			}
		}	else {
			LeanTween.cancel(cloneBtn.gameObject);
			GameObject.Destroy(cloneBtn.gameObject);
			cloneBtn = null;
		}	
	
	}

	// Run the button tutorial.
	public void RunButtonTutorial(Button btnRef, bool fixScale = false, bool fixColor = false)
	{
		// Ref
		RectTransform refBtnRT = (RectTransform)btnRef.transform;

		// Clone
		cloneBtn = GameObject.Instantiate(btnRef) as Button;
		RectTransform RT = (RectTransform)cloneBtn.transform;
		// Parented before scale and position are set so that the values apply under the holder.
		RT.SetParent(btnHolder);


		if (fixScale) {
			RT.localScale = Vector3.one;
		}	else {
			RT.localScale = refBtnRT.localScale;
		}
		
		if (fixColor) {
			UnityEngine.UI.Graphic[] gs = cloneBtn.GetComponentsInChildren<UnityEngine.UI.Graphic>();
			
			foreach (UnityEngine.UI.Graphic g in gs) {
				g.color = Color.white;
			}
			
		}
		
		// Layout

		RT.position = refBtnRT.position;

		RT.sizeDelta = refBtnRT.sizeDelta;

		cloneBtn.interactable = true;
		cloneBtn.onClick.AddListener(HandleOnClockCloneButton);
		
		// Pulses between the current scale and 5% larger every 0.4 seconds, for example 1.0 to
		// 1.05, until cancelled.
		LTDescr anim = LeanTween.scale(cloneBtn.gameObject, cloneBtn.transform.localScale * 1.05f, 0.4f);
		anim.setLoopPingPong();
	}

	// Handle On Click Global Back Button
	protected override bool HandleOnGlobalBackButtonClick (bool isPlayLeaveAnimation, Delegate.VoidDelegate _callback)
	{
		// Returns true without closing, so the back button cannot skip the tutorial.
		return true;
	}
}
