/*
 * Drives the in-race HUD: score, time, speed, lap and bar readouts, a car progress track, the
 * start countdown with a hold-and-release start button, start and goal messages, the grade banner
 * and the result box. The race controller calls Setup or Reset, then the enter animation makes the
 * start button usable, and ReadyToCountDown arms the button. Pressing it runs the UpdateCountDown
 * coroutine, and releasing it reports how long after "GO" the player let go. Five flags
 * (readyToStart, readyToCountDown, heldCar, countEnd, autoStart), plus tutorial, gate which of
 * these steps may run, so the calls must come in that order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;
using Twitchy.Localization;

public class RaceStatusPanelView : UIPanelView 
{
	/// <summary>
	/// Light step for the idle, not-yet-counting state; UpdateCountDown starts its last-seen number
	/// here, so the first frame below 4 already counts as a change to 3.
	/// </summary>
	private const int COUNT_DOWN_STEP = 4;
	/// <summary>
	/// Seconds from press to "GO"; UpdateCountDown starts its timer at this value plus 1, so the
	/// whole-second part runs 3, 2, 1.
	/// </summary>
	private const float COUNT_DOWN_TIME = 3f;

	#region UI elements
	public System.Action<int> OnClickChangeCam;
	public System.Action OnPaused;
	public System.Action OnSpeedUp;
	/// <summary>
	/// Both callbacks are stored by ReadyToCountDown and invoked at count end and release.
	/// </summary>
	System.Action countEndCallback;
	System.Action<float> releaseCarCallback;
	
	[SerializeField] private PulsateNumber score;
	[SerializeField] private PulsateNumber timePass;
	[SerializeField] private PulsateNumber lastLapTime;
	[SerializeField] private UnityEngine.UI.Text speed;
	[SerializeField] private UnityEngine.UI.Text lapText;
	[SerializeField] private UnityEngine.UI.Text totalLapText;
		
	[SerializeField] private CountDownLightBox countDownLightBox;
	[SerializeField] private ProgressBox progressBox;	
	[SerializeField] private SegmentedValueBar jumpBox;
	[SerializeField] private SegmentedValueBar stabilityBox;
	[SerializeField] private SegmentedValueBar durabilityBar;
		
	[SerializeField] private ResultBox resultBox;
	[SerializeField] private UnityEngine.UI.Text gradeText;
	[SerializeField] private EnhancedToggleGroup changeCamToggles;
	[SerializeField] private GameObjectToggleGroup powerupsGroup;
		
	private int lap;
	private int totalLap = 3;
	[SerializeField] private LapRecordBox lapRecord;
	[SerializeField] private UnityEngine.UI.Button startBtn;
	
	// animations
	[SerializeField] private SequenceAnimationBox topAnimations;
	[SerializeField] private SequenceAnimationBox botAnimations;
	[SerializeField] private SequenceAnimationBox startBtnAnimations;
	[SerializeField] private Twitchy.TwitchyGeneralInterface msgAnimations;
	#endregion
	
	/// <summary>
	/// Time.time at the moment the countdown reached "GO"; ReadyToCountDown sets it back to 0
	/// before each start.
	/// </summary>
	private float countEndTime;
	private bool countEnd;
	/// <summary>
	/// True from a successful press until the release is handled; a release while false does
	/// nothing.
	/// </summary>
	private bool heldCar;
	/// <summary>
	/// Set only by the enter animation's completion and cleared on release, so a press before the
	/// button has animated in is ignored.
	/// </summary>
	private bool readyToStart;
	private bool readyToCountDown;
	private bool autoStart;
	[SerializeField] private bool tutorial = false;
	/// <summary>
	/// Seconds after "GO" before a manual-mode start is released automatically, replaceable through
	/// SetTimeOut.
	/// </summary>
	private float timeOut = 1f;
	
	public System.Action OnClickRepeatRace
	{
		get
		{
			return resultBox.onClickRepeatRace;
		}
		set 
		{
			resultBox.onClickRepeatRace = value;
		}
	}
	
	public void StartTutorial()
	{
		tutorial = true;
	}

	#region setter, getter
	public int Score
	{
		get{return score.TargetNum;}
		set{score.TargetNum = value;}
	}
	public int TimePass
	{
		get{return timePass.TargetNum;}
		set{timePass.TargetNum = value;}
	}
	public int LastLapTime
	{
		get{return lastLapTime.TargetNum;}
		set{lastLapTime.TargetNum = value;}
	}
	public float Speed
	{
		// The text holds one decimal, so a value read back is rounded, e.g. 12.34 is stored as
		// "12.3" and returns 12.3.
		get{return float.Parse(speed.text);}
		set{speed.text = value.ToString("F1");}
	}
	public float Stability
	{
		set{stabilityBox.SetValue(value);}
		get{return stabilityBox.Value;}
	}
	public float JumpStab
	{
		set{jumpBox.SetValue(value);}
		get{return jumpBox.Value;}
	}
	public float Energy
	{
		set{durabilityBar.SetValue(value);}
		get{return durabilityBar.Value;}
	}
	public int Lap
	{
		get{return lap;}
		set
		{
			lap = value;
			// Shown as two digits, e.g. 3 becomes "03".
			lapText.text = lap.ToString("00");
		}
	}
	public int TotalLap
	{
		get{return totalLap;}
		set
		{
			totalLap = value;
			totalLapText.text = totalLap.ToString("00");
		}
	}
	
	public string Grade
	{
		get{return gradeText.text;}
		set{gradeText.text = value;}
	}
	
	public string RaceSpeed
	{
		get{return valueAry[0].text;}
		set{valueAry[0].text = value;}
	}
	#endregion
	
	public void SetupPowerups(bool b, bool b2, bool b3)
	{
		powerupsGroup.TurnToggle(0, b);
		powerupsGroup.TurnToggle(1, b2);
		powerupsGroup.TurnToggle(2, b3);
	}
	
	public void SetupCarProgress(int numOfCar, int playerIdx)
	{
		progressBox.SetCarPoint(numOfCar, playerIdx);
	}
	
	public void UpdateCarProgress(int idx, float prog)
	{
		progressBox.UpdateCarPoint(idx, prog);
	}
	
	public void AddLapRecord(int lap, int time)
	{
		lapRecord.SetLapTime(lap, time);
	}
	
	#region UIPanelView(Animation), global back button
	protected override void OnEnable()
	{
		changeCamToggles.onToggleOn += HandleOnClickChangeCam;
		buttonList[0].onClick.AddListener(HandleOnPaused);
		buttonList[1].onClick.AddListener(HandleOnSpeedUp);
 		FlurryTopManager.LogEnterPage("InGame", "Main");
	}
	
	protected override void OnDisable()
	{
		changeCamToggles.onToggleOn -= HandleOnClickChangeCam;
		buttonList[0].onClick.RemoveListener(HandleOnPaused);
		buttonList[1].onClick.RemoveListener(HandleOnSpeedUp);
	}

	#endregion
	
	#region setup UI
	
	/// <summary>
	/// Resets every readout, then turns lap lengths into cumulative fractions of the whole track
	/// for the progress bar's lap markers.
	/// </summary>
	public void Setup(int numLap, float[] stabSetting, float[] enSetting, float[] lapLengths)
	{
		topAnimations.Reset();
		botAnimations.Reset();
		startBtnAnimations.Reset();
		startBtn.interactable = false;
		Energy = 1f;
		Score = 0;
		TimePass = 0;
		LastLapTime = 0;
		Speed = 0f;
		Lap = 0;
		TotalLap = numLap;
		lapRecord.SetupLaps(numLap);
		float totalLen = 0f;
		float[] percents = new float[lapLengths.Length];
		// Example: lengths {100, 200, 100} give running totals {100, 300, 400}, then {0.25, 0.75,
		// 1} after the division below.
		for (int i = 0; i < lapLengths.Length; i++)
		{
			totalLen += lapLengths[i];
			percents[i] = totalLen;
		}
		// If every length is 0 the total is 0 and each marker becomes NaN; an empty array skips
		// both loops.
		for (int i = 0; i < percents.Length; i++)
			percents[i] /= totalLen;
		progressBox.SetLapPoints(percents);
		jumpBox.SetSegments(stabSetting);
		stabilityBox.SetSegments(stabSetting);
		durabilityBar.SetSegments(enSetting);
	}
	
	/// <summary>
	/// Unlike Setup it keeps the current TotalLap and lap markers and also puts the countdown
	/// lights back to the idle step.
	/// </summary>
	public void Reset()
	{
		topAnimations.Reset();
		botAnimations.Reset();
		startBtnAnimations.Reset();
		startBtn.interactable = false;
		Energy = 1f;
		Score = 0;
		TimePass = 0;
		LastLapTime = 0;
		Speed = 0f;
		Lap = 0;
		lapRecord.SetupLaps(TotalLap);
		jumpBox.SetValue(0f);
		stabilityBox.SetValue(0f);
		durabilityBar.SetValue(1f);
		countDownLightBox.SetLightStep(COUNT_DOWN_STEP);
	}

	public void InitStoryResult(int level, float exp, System.Func<int, int> expGetter)
	{
		resultBox.InitStoryResult(level, exp, expGetter);
	}
	
	public void InitPvpResult(int point, int rank, int total)
	{
		resultBox.InitPvcStartData(point, rank, total);
	}
	
	#endregion
	
	#region Response for GameController

	/// <summary>
	/// Arms the start button for one countdown; with auto set the button stays non-interactable and
	/// a press is simulated after 0.5 s.
	/// </summary>
	public void ReadyToCountDown(bool auto, System.Action startCallback, System.Action<float> releaseCallback)
	{
		autoStart = auto;
		countEndTime = 0;
		countEnd = false;
		countEndCallback = startCallback;
		releaseCarCallback = releaseCallback;
		Grade = string.Empty;
		readyToCountDown = true;
		startBtn.interactable = !autoStart;
		AudioManager.PlaySFX(AudioManager.SFXEnum.RACE_READY);
		if (autoStart)
		{
			// The simulated press still needs readyToStart, so it has no effect if the enter
			// animation has not finished by then.
			LeanTween.delayedCall(0.5f, (obj)=>
			{
				HandleOnPressHoldBtn();
			});
		}
	}
	
	public void SetTimeOut(float value)
	{
		timeOut = value;
	}
	
	void StartCountDown()
	{
		countDownLightBox.SetLightStep(COUNT_DOWN_STEP);
		// Runs once the countdown reaches "GO"; it records the end time before any release can be
		// measured.
		StartCoroutine(UpdateCountDown(COUNT_DOWN_TIME, (b)=>
		{
			countEndTime = Time.time;
			countEnd = true;
			if (!tutorial)
			{
				countEndCallback();
				if (autoStart) 
				{
					HandleOnReleaseHoldBtn();
				}
				else
				{
					// In manual mode a car still held after timeOut seconds is released by force;
					// if the player already let go, heldCar is false and the release call does
					// nothing.
					LeanTween.delayedCall(timeOut, (obj)=>
					{
						if (heldCar) 				
							TimeOut();
						HandleOnReleaseHoldBtn();
					});
				}
			}
			else
			{	
				// In the tutorial nothing is released here; the player's own release finishes the
				// start.
				ReleaseButton();
			}
		}));
	}
	
	void TimeOut()
	{}
	#endregion
	
	#region response for Animation
	public void ReleaseButton()
	{
	}
	
	/// <summary>
	/// Starts the countdown only when both the enter animation and ReadyToCountDown have armed it,
	/// and disarms it so a second press cannot start another.
	/// </summary>
	public void HandleOnPressHoldBtn()
	{
		if (readyToStart && readyToCountDown)
		{
			AudioManager.PlaySFX(AudioManager.SFXEnum.RACE_HOLD);
			readyToCountDown = false;
			heldCar = true;
			// Start count down
			StartCountDown();
		}
	}
	
	public void HandleOnReleaseHoldBtn()
	{
		// In auto mode any release before "GO" is ignored, so only the forced release at count end
		// counts.
		if (!countEnd && autoStart) 
		{
			return;
		}	
		if (heldCar)
		{
			// Example: "GO" at Time.time 10.0 and release at 10.25 gives 0.25. Outside the
			// tutorial, a release before "GO" still has countEndTime at 0, so the value equals the
			// current Time.time.
			float releaseTime = Time.time - countEndTime;
			
			// An early release in the tutorial cancels the countdown and re-arms the button so the
			// player can press again.
			if (tutorial && !countEnd)
			{
				StopAllCoroutines();
				heldCar = false;
				readyToCountDown = true;
				countDownLightBox.SetLightStep(COUNT_DOWN_STEP);
				if (TutorialController.Instance!=null)
				{
					TutorialController.Instance.ReleaseTooEarly();
				}
			}
			else
			{
				// Greys out the button so the start cannot be taken twice.
				startBtn.interactable = false;
				startBtn.image.color = Color.white * 0.5f;
				float val = 0f;
				if (tutorial)
				{
					val = 0;
					readyToStart = false;
					heldCar = false;
				}
				else
				{
					val = releaseTime;
					readyToStart = false;
					heldCar = false;
				}
				// In the tutorial countEndCallback is invoked here, not at "GO", once before and
				// once after releaseCarCallback, always with a release value of 0.
				if (tutorial)
				{
					countEndCallback();
					releaseCarCallback(val);
				}
				else
				{
					releaseCarCallback(val);
				}

				if(tutorial)
				{
					countEnd = true;
					countEndCallback();
				}

			}
		}
	}
	
	/// <summary>
	/// Chains message 0 through states 1, 2 and 3 by nested callbacks, and shows message 1 for 2
	/// seconds before hiding it and returning it to state 0.
	/// </summary>
	public void PlayerPerfectStart()
	{
		AudioManager.PlaySFX(AudioManager.SFXEnum.RACE_PERFECT);
		msgAnimations.Imgs[0].enabled = true;
		msgAnimations.Anims[0].AcceptSetRequestedStateIndex(1, ()=>
		{
			msgAnimations.Anims[0].AcceptSetRequestedStateIndex(2, ()=>
			{
				msgAnimations.Anims[0].RequestedStateIndex = 3;
			});
		});
		msgAnimations.Imgs[1].enabled = true;
		msgAnimations.Anims[1].RequestedStateIndex = 1;
		LeanTween.delayedCall(2f, ()=>
		{
			msgAnimations.Imgs[1].enabled = false;
			msgAnimations.Anims[1].RequestedStateIndex = 0;
		});
	}
	public void PlayerGoodStart()
	{
		AudioManager.PlaySFX(AudioManager.SFXEnum.RACE_GOOD);
	}
	
	public void PlayerFailStart()
	{
		AudioManager.PlaySFX(AudioManager.SFXEnum.RACE_FAIL);
	}
	
	public void PlayerNormalStart()
	{
		AudioManager.PlaySFX(AudioManager.SFXEnum.RACE_FAIL);
	}
	
	public void PlayerGoal()
	{
		msgAnimations.Imgs[2].enabled = true;
		msgAnimations.Anims[2].AcceptSetRequestedStateIndex(1, ()=>
		{
			msgAnimations.Anims[2].AcceptSetRequestedStateIndex(2, ()=>
			{
				msgAnimations.Anims[2].RequestedStateIndex = 3;
			});
		});
	}
	#endregion
	
	#region results
	public void ShowStoryResultBox(int stars, bool goal, int pTime, int pScore, int level, float exp, Dictionary<string, object> result, System.Action callback)
	{
		resultBox.ShowStoryResult(
			stars, 
			pTime, 
			pScore, 
			level, 
			exp, 
			result, 
			callback);
	}
	
	public void ShowStoryPvpBox(int stars, bool goal, int pTime, int pScore, int point, int rank, int total, Dictionary<string, object> result, System.Action callback)
	{
		resultBox.ShowPvpResult(
			(stars > 0), 
			pTime, 
			pScore, 
			point,
			rank,
			total,
			result, 
			callback);
	}

	#endregion
	
	/// <summary>
	/// Shows the enum name, slides it from x 730 to 0 in 0.1 s, holds 0.5 s, slides it out to -730,
	/// then passes the grade to the callback.
	/// </summary>
	public void PlayGradeAnimation(CarSteer.SteerGrade sgrade, System.Action<CarSteer.SteerGrade> callback)
	{
		Grade = System.Enum.GetName(typeof(CarSteer.SteerGrade), sgrade);
		gradeText.rectTransform.anchoredPosition = new Vector3(730, -400);
		LeanTween.move(gradeText.rectTransform, new Vector3(0, -400, 0), 0.1f).setOnComplete(()=>
		{
			LeanTween.move(gradeText.rectTransform, new Vector3(-730, -400, 0), 0.1f).setDelay(0.5f).setOnComplete(()=>
			{
				if (callback != null)
					callback(sgrade);
			});
		});
	}
	
	/// <summary>
	/// Example: t starts at 4 and drops by each frame's deltaTime. Crossing below 4, 3 and 2 plays
	/// the 3, 2 and 1 sounds and sets that light step. At t ≤ 1, after about 3 s, it clears the
	/// lights and plays "GO".
	/// </summary>
	IEnumerator UpdateCountDown(float time, System.Action<bool> callback)
	{
		float t = time + 1f;
		int lastCountDownNo = COUNT_DOWN_STEP;
		while (true)
		{
			t -= Time.deltaTime;
			if (t > 1f)
			{
				if (lastCountDownNo != (int)t)
				{
					// change light
					lastCountDownNo = (int)t;
					if ((int)t == 3)
					{
						AudioManager.PlaySFX(AudioManager.SFXEnum.RACE_3);
					}
					else if ((int)t == 2)
					{
						AudioManager.PlaySFX(AudioManager.SFXEnum.RACE_2);
					}
					else
					{
						AudioManager.PlaySFX(AudioManager.SFXEnum.RACE_1);
					}
					countDownLightBox.SetLightStep((int)t);
				}
			}
			else
			{
				countDownLightBox.SetLightStep(0);
				AudioManager.PlaySFX(AudioManager.SFXEnum.RACE_0);
				AudioManager.PlaySFX(AudioManager.SFXEnum.RACE_GO);
				break;
			}
			yield return null;
		}
		// The callback fires right after "GO"; the wait that follows has nothing after it.
		callback(true);
		yield return new WaitForSeconds(0.5f);
	}
	
	private void TestAnimation()
	{
		topAnimations.Reset();
		botAnimations.Reset();
		startBtnAnimations.Reset();
		PlayViewEnterAnimation(null);
	}
	
	/// <summary>
	/// Plays the start button's sequence with the extra flag set, then the bottom sequence, then
	/// switches camera toggle 0 on.
	/// </summary>
	public void HideStartButton()
	{
		startBtnAnimations.PlaySequenceAnimation(()=>
		{
			botAnimations.PlaySequenceAnimation(()=>
			{
				changeCamToggles.TurnOnToggle(0);
			});
		}, true);
	}
	
	public void HandleOnClickChangeCam(int idx)
	{
		AudioManager.PlaySFX(AudioManager.SFXEnum.RACE_CAM);
		if (OnClickChangeCam != null)
			OnClickChangeCam(idx);
	}

	/// <summary>
	/// The only place that sets readyToStart, after the top and then start-button sequences finish.
	/// </summary>
	public override void PlayViewEnterAnimation(System.Action callback)
	{
		topAnimations.PlaySequenceAnimation(()=>
		{
			startBtnAnimations.PlaySequenceAnimation(()=>
			{
				startBtn.interactable = true;
				readyToStart = true;
				
				if (callback !=null)
					callback();
			});
		});
	}

	
	public void Stop()
	{
	}
	
	public void HandleOnPaused()
	{
		if (OnPaused != null)
			OnPaused();
	}
	
	public void HandleOnSpeedUp()
	{
		if (OnSpeedUp != null)
			OnSpeedUp();
	}
	
	#region GlobalBackButton
	
	/// <summary>
	/// The back button acts as pause and reports the event as handled.
	/// </summary>
	protected override bool HandleOnGlobalBackButtonClick(bool isPlayLeaveAnimation, Delegate.VoidDelegate _callback)
	{
		if (OnPaused != null)
			OnPaused();
		return true;
	}
	#endregion 
}
