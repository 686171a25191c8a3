using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Result box.
/// </summary>
public class ResultBox : MonoBehaviour
{

	/// <summary>
	/// The on click repeat race.
	/// </summary>
	public Action onClickRepeatRace;

	/// <summary>
	/// The show finished callback.
	/// </summary>
	private Action showFinishedCallback;

	/// <summary>
	/// The fade layer.
	/// </summary>
	[SerializeField]
	Image fadeLayer;

	/// <summary>
	/// The background.
	/// </summary>
	[SerializeField]
	Image background;

	/// <summary>
	/// The skip button.
	/// </summary>
	[SerializeField]
	Button skipBtn;

	/// <summary>
	/// The button holder.
	/// </summary>
	[SerializeField]
	RectTransform buttonHolder;

	/// <summary>
	/// The next button.
	/// </summary>
	[SerializeField]
	Button nextBtn;

	/// <summary>
	/// The repeat btn.
	/// </summary>
	[SerializeField]
	Button repeatBtn;

	/// <summary>
	/// The content holder.
	/// </summary>
	[SerializeField]
	RectTransform contentHolder;

	/// <summary>
	/// The hidden position.
	/// </summary>
	[SerializeField]
	Vector2 hiddenPos;

	/// <summary>
	/// The shown position.
	/// </summary>
	[SerializeField]
	Vector2 shownPos;

	/// <summary>
	/// The btn hidden position x.
	/// </summary>
	[SerializeField]
	float btnHiddenPosX;

	/// <summary>
	/// The btn shown position x.
	/// </summary>
	[SerializeField]
	float btnShownPosX;

	/// <summary>
	/// The stage holder.
	/// </summary>
	[SerializeField]
	StageResultContent stageHolder;

	/// <summary>
	/// The pvp holder.
	/// </summary>
	[SerializeField]
	PvpResultContent pvpHolder;

	/// <summary>
	/// The is pvp.
	/// </summary>
	private bool isPvp;

	/// <summary>
	/// The can repeat.
	/// </summary>
	private bool canRepeat;

	/// <summary>
	/// Inits the story result.
	/// </summary>
	/// <param name="level">Level.</param>
	/// <param name="exp">Exp.</param>
	/// <param name="expGetter">Exp getter.</param>
	public void InitStoryResult(int level, float exp, Func<int, int> expGetter)
	{
		// Init methods fill a holder and then park the panel off screen; Show methods fade it in,
		// slide it, play the holder animation, then bring in the buttons.
		this.isPvp = false;
		stageHolder.Init(level, exp, expGetter);

		this.Reset();
	}

	/// <summary>
	/// Inits the start data.
	/// </summary>
	/// <param name="point">Point.</param>
	/// <param name="rank">Rank.</param>
	/// <param name="total">Total.</param>
	public void InitPvcStartData(int point, int rank, int total)
	{
		// isPvp selects which holder OnShowFinished and the skip button work with.
		this.isPvp = true;
		this.pvpHolder.Init(point, rank, total);

		this.Reset();
	}

	/// <summary>
	/// Reset this instance.
	/// </summary>
	private void Reset()
	{
		// Content and buttons go back to their hidden positions, and the fade layer is turned off.
		contentHolder.anchoredPosition = this.hiddenPos;

		var pos = this.buttonHolder.localPosition;
		pos.x = this.btnHiddenPosX;
		this.buttonHolder.localPosition = pos;

		this.fadeLayer.enabled = false;
		// Black minus white has alpha 0, so the layer starts invisible; it is also the fade
		// tween's starting color.
		this.fadeLayer.color = Color.black - Color.white;
	}

	/// <summary>
	/// Shows the story result.
	/// </summary>
	/// <param name="stars">Stars.</param>
	/// <param name="pTime">P time.</param>
	/// <param name="pScore">P score.</param>
	/// <param name="level">Level.</param>
	/// <param name="exp">Exp.</param>
	/// <param name="result">Result.</param>
	/// <param name="callback">Callback.</param>
	public void ShowStoryResult(int stars, int pTime, int pScore, int level, float exp, Dictionary<string, object> result, Action callback)
	{
		// Snapping back to the hidden position lets the slide-in replay from the same place every
		// time.
		contentHolder.anchoredPosition = hiddenPos;

		showFinishedCallback = callback;

		fadeLayer.enabled = true;

		// The overlay fades to 60% black over 0.3 s while the content animates.
		LeanTween.value(this.fadeLayer.gameObject, (c) =>
		{
			this.fadeLayer.color = c;
		}, Color.black - Color.white, new Color(0f, 0f, 0f, .6f), .3f);

		// For a story result the slide-in waits for the stage holder's callback; the pvp result
		// slides in right after SetFinalResult.
		this.stageHolder.SetFinalResult(stars, pTime, pScore, level, exp, result, () =>
			{
				LeanTween.move(this.contentHolder, this.shownPos, .3f).setEase(LeanTweenType.easeOutBack).setOnComplete(
					this.OnShowFinished);
			});
	}

	/// <summary>
	/// Shows the pvp result.
	/// </summary>
	/// <param name="isWin">If set to <c>true</c> is win.</param>
	/// <param name="pTime">P time.</param>
	/// <param name="pScore">P score.</param>
	/// <param name="point">Point.</param>
	/// <param name="rank">Rank.</param>
	/// <param name="total">Total.</param>
	/// <param name="result">Result.</param>
	/// <param name="callback">Callback.</param>
	public void ShowPvpResult(bool isWin, int pTime, int pScore, int point, int rank, int total, Dictionary<string, object> result, Action callback)
	{
		contentHolder.anchoredPosition = hiddenPos;

		showFinishedCallback = callback;

		fadeLayer.enabled = true;

		LeanTween.value(this.fadeLayer.gameObject, (c) =>
		{
			this.fadeLayer.color = c;
		}, Color.black - Color.white, new Color(0f, 0f, 0f, .6f), .3f);

		this.pvpHolder.SetFinalResult(isWin, pTime, pScore, point, rank, total, result);

		LeanTween.move(this.contentHolder, this.shownPos, .3f).setEase(LeanTweenType.easeOutBack).setOnComplete(
			this.OnShowFinished);
	}

	/// <summary>
	/// Shows the button.
	/// </summary>
	private void ShowButton()
	{
		var pos = this.buttonHolder.localPosition;
		pos.x = this.btnHiddenPosX;
		this.buttonHolder.localPosition = pos;
		// The holder is reset to hidden x before easing in. Next and repeat become interactable
		// only when the slide completes.
		LeanTween.moveLocalX(this.buttonHolder.gameObject, this.btnShownPosX, .3f).setEase(LeanTweenType.easeOutBack).setOnComplete(() =>
			{
				this.nextBtn.interactable = true;
				this.repeatBtn.interactable = true;
			});
	}

	/// <summary>
	/// Raises the show finished event.
	/// </summary>
	private void OnShowFinished()
	{
		if (this.isPvp)
		{
			// Skip is shown only while the holder animation runs; completion and skip both hide it
			// and bring in the buttons.
			this.skipBtn.gameObject.SetActive(true);
			this.pvpHolder.StartResultAnimation(() =>
				{
					this.skipBtn.gameObject.SetActive(false);
					this.ShowButton();
				});
		}
		else
		{
			this.skipBtn.gameObject.SetActive(true);
			this.stageHolder.StartResultAnimation(
				() =>
				{
					this.skipBtn.gameObject.SetActive(false);
					this.ShowButton();
				});
		}
	}

	/// <summary>
	/// Raises the enable event.
	/// </summary>
	void OnEnable()
	{

		// Listeners are added on enable and removed on disable, so re-enabling never registers a
		// handler twice.
		this.skipBtn.onClick.AddListener(this.HandleOnClickSkipButton);
		this.nextBtn.onClick.AddListener(this.HandleOnClickNextButton);
		this.repeatBtn.onClick.AddListener(this.HandleOnClickRepeatButton);
	}

	/// <summary>
	/// Raises the disable event.
	/// </summary>
	void OnDisable()
	{
		this.skipBtn.onClick.RemoveListener(HandleOnClickSkipButton);
		this.nextBtn.onClick.RemoveListener(HandleOnClickNextButton);
		this.repeatBtn.onClick.RemoveListener(this.HandleOnClickRepeatButton);
	}

	/// <summary>
	/// Handles the on click skip button.
	/// </summary>
	void HandleOnClickSkipButton()
	{
		if (this.isPvp)
		{
			this.pvpHolder.SkipAnimation();
		}
		else
		{
			this.stageHolder.SkipAnimation();
		}
		this.skipBtn.gameObject.SetActive(false);

		this.ShowButton();
	}

	/// <summary>
	/// Handles the on click next button.
	/// </summary>
	void HandleOnClickNextButton()
	{
		// The callback comes only from a Show method, so it is null-checked.
		if (this.showFinishedCallback != null)
		{
			this.showFinishedCallback();
		}
	}

	/// <summary>
	/// Handles the on click repeat button.
	/// </summary>
	void HandleOnClickRepeatButton()
	{
		if (this.onClickRepeatRace != null)
		{
			this.onClickRepeatRace();
		}
	}
}
