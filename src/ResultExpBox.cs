using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Result exp box.
/// </summary>
class ResultExpBox : MonoBehaviour
{

	/// <summary>
	/// The max exp getter.
	/// </summary>
	private Func<int, int> maxExpGetter;

	/// <summary>
	/// The exp value.
	/// </summary>
	[SerializeField]
	private UIValueBar expValue;

	/// <summary>
	/// The exp text.
	/// </summary>
	[SerializeField]
	private Text expText;

	/// <summary>
	/// The level text.
	/// </summary>
	[SerializeField]
	private Text levelText;

	/// <summary>
	/// The level.
	/// </summary>
	private int level;

	/// <summary>
	/// The exp percent.
	/// </summary>
	private float expPercent;

	/// <summary>
	/// The max exp.
	/// </summary>
	private int maxExp;

	/// <summary>
	/// The next level.
	/// </summary>
	private int nextLevel;

	/// <summary>
	/// The next exp percent.
	/// </summary>
	private float nextExpPercent;

	/// <summary>
	/// The max exp of the next level.
	/// </summary>
	private int nextMaxExp;

	/// <summary>
	/// The target exp.
	/// </summary>
	private int targetExp;
	/// <summary>
	/// The level up time.
	/// </summary>

	[SerializeField]
	private float levelUpTime = 0.5f;

	/// <summary>
	/// The counting.
	/// </summary>
	private bool counting;

	/// <summary>
	/// The current tween.
	/// </summary>
	private LTDescr currentTween;

	/// <summary>
	/// Gets or sets the level.
	/// </summary>
	/// <value>The level.</value>
	public int Level
	{
		get
		{
			return this.level;
		}
		set
		{
			this.level = value;

			// don't do anything if level lable doesnt existed
			if (this.levelText != null)
			{
				this.levelText.text = "LV." + value;
			}
		}
	}

	/// <summary>
	/// Expes the percent.
	/// </summary>
	/// <param name="_expP">Exp p.</param>
	/// <param name="_maxExp">Max exp.</param>
	private void ExpPercent(float _expP, int _maxExp)
	{
		// Shows the fraction as an amount of the maximum, never below zero. For example, 0.25 of
		// 200 shows "50/200".
		this.expText.text = string.Empty + Mathf.Max(0, (int)(_expP * _maxExp)) + "/" + _maxExp;
	}

	/// <summary>
	/// Skip the animation.
	/// </summary>
	public void Skip()
	{
		// Skip jumps straight to the final level and exp. It does not invoke the callback passed
		// to StartCountExp.
		if (this.currentTween != null)
		{
			this.currentTween.cancel();
		}

		this.counting = false;

		this.Level = this.nextLevel;

		var _maxExp = this.maxExpGetter(this.nextLevel);
		this.expText.text = this.targetExp + "/" + _maxExp;
		this.expValue.SetValue(this.nextExpPercent);
	}

	/// <summary>
	/// Setup the specified lv, exp and expGetter.
	/// </summary>
	/// <param name="lv">Lv.</param>
	/// <param name="exp">Exp.</param>
	/// <param name="expGetter">Exp getter.</param>
	public void Setup(int lv, float exp, Func<int, int> expGetter)
	{
		this.maxExpGetter = expGetter;

		this.Level = lv;

		// calculate Max exp and exp percent
		this.maxExp = this.maxExpGetter(lv);
		// maxExpGetter must not return 0 here. For example, 50 exp of 200 gives 0.25.
		this.expPercent = exp / this.maxExp;
		this.ExpPercent(this.expPercent, maxExp);
		this.expValue.SetValue(this.expPercent);
	}

	/// <summary>
	/// Setups the final data.
	/// </summary>
	/// <param name="nextLv">Next lv.</param>
	/// <param name="next_exp">Next_exp.</param>
	public void SetupFinalData(int nextLv, float next_exp)
	{
		this.nextLevel = nextLv;
		this.nextMaxExp = this.maxExpGetter(this.nextLevel);
		this.nextExpPercent = next_exp / this.nextMaxExp;
		this.targetExp = (int)next_exp;
	}

	/// <summary>
	/// Starts the count exp.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void StartCountExp(Action callback)
	{
		// Level and fraction share one float: level 3 at 25% is 3.25. Counting to 5.5 fills the
		// rest of 3, all of 4, then half of 5.
		this.CountExp(this.level + expPercent, this.nextLevel + this.nextExpPercent, callback);
	}

	/// <summary>
	/// Counts the exp.
	/// </summary>
	/// <param name="startLevel">Start level.</param>
	/// <param name="endLevel">End level.</param>
	/// <param name="callback">Callback.</param>
	private void CountExp(float startLevel, float endLevel, Action callback)
	{
		// This is the last step when start and end fall within the same whole level.
		var lastLevel = Mathf.Floor(endLevel) == Mathf.Floor(startLevel);

		var startP = startLevel - Mathf.Floor(startLevel);
		var endP = lastLevel ? endLevel - Mathf.Floor(endLevel) : 1.0f;

		// Duration is proportional to the distance covered: with levelUpTime 0.5, going from 0.25
		// to 1.0 takes 0.375 s.
		var time = this.levelUpTime * (endP - startP);
		// The text for each step uses that level's own maximum exp.
		var _maxExp = this.maxExpGetter((int)startLevel);
		this.currentTween = LeanTween.value(this.expValue.gameObject, (val) =>
		{
			this.expValue.SetValue(val);
			this.ExpPercent(val, _maxExp);
		}, startP, endP, time).setOnComplete(() =>
			{
				if (lastLevel)
				{
					this.counting = false;
					this.expText.text = this.targetExp + "/" + _maxExp;
					callback.Invoke();
				}
				else
				{
					// The next step starts at the next whole level with fraction 0, after the
					// flash has raised Level.
					LevelUpEffect(() => this.CountExp((int)(startLevel + 1f), endLevel, callback));
				}
			});
	}

	/// <summary>
	/// Levels the up effect.
	/// </summary>
	/// <param name="callback">Callback.</param>
	private void LevelUpEffect(Action callback)
	{
		if (this.levelText != null)
		{
			// m adds up to 1 to each of r, g and b without touching alpha, so the label flashes
			// toward white and is then restored.
			var m = Color.white - Color.black;
			var orig = this.levelText.color;
			this.currentTween = LeanTween.value(this.levelText.gameObject, (val) =>
			{
				this.levelText.color = orig + (m * val);
			}, 0f, 1f, .2f).setOnComplete(() =>
				{
					this.Level++;
					this.levelText.color = orig;

					callback.Invoke();
				});
		}
		else
		{
			// Without a level label, both the flash and Level++ are skipped.
			callback.Invoke();
		}
	}
}
