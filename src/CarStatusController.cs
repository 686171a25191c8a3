/*
 * Ties one race car's physics model (Mini4WD), its track mover (MoveOnTrack or CarMovement) and
 * its visual model and trail together, and reports the car's state through public callbacks. Init
 * must run first: it adds the physics and movement components to this GameObject, subscribes to
 * the mover's track-point and move events, and builds the stability thresholds. After that,
 * UpdateCar steps physics and movement each frame, and the mover's events drive UpdateStatus
 * (speed, visuals, score) and HandleOnEnterCheckPoint (lane events, failure, laps, goal). Pause
 * stops both UpdateCar and UpdateStatus.
 */
using System;
using UnityEngine;

public class CarStatusController : MonoBehaviour {

    public CarSpecs carSpecs;

    public System.Action<CarStatusController, CarStatus, float> OnCarStatusChanged;
    public System.Action<CarStatusController, float> OnCarSpeedChanged;
    public System.Action<float, float> OnCarStabilityChanged;
    public System.Action<CarStatusController, float> OnEnergyChanged;
    public System.Action<CarStatusController> OnTurnOn;
    public System.Action<CarStatusController> OnTurnOff;
    public System.Action<int, int, bool> OnEnterLapEnd;
    public System.Action<int, float> OnCarMove;
    public System.Action<int> OnCarFail;

    [SerializeField]private MoveOnTrack moveOnTrack;
    [SerializeField]private Mini4WD mini4WD;
    [SerializeField]private ModelCar modelCar;
    [SerializeField]private Trail trail;

    /// <summary>
    /// Cumulative thresholds built in Init; each index pairs with the same index in
    /// stabilityFailRate, so that array must be at least as long.
    /// </summary>
    [SerializeField]private float[] stabilityPoints;
    [SerializeField]private float[] stabilityFailRate;

    /// <summary>
    /// Stays -1 until Init assigns the index; Reset leaves it unchanged.
    /// </summary>
    private int carIdx = -1;
    private float displaySpeed;
    private bool failed;
    private bool goal;
    private int lap = 1;
    private int score;
    [SerializeField] private bool turnOn;
    private bool paused;

    #region Properties
    public int CarIdx {
        get { return carIdx; }
    }

    public bool Failed {
        get { return failed; }
    }

    public bool Goal {
        get { return goal; }
    }

    /// <summary>
    /// A failed car reports 0 and a finished car reports 1, whatever the mover's own progress says.
    /// </summary>
    public float CarProgress {
        get {
            if (failed) {
                return 0;
            }
            if (goal) {
                return 1;
            }
            return moveOnTrack.Progress;
        }
    }

    public int Score {
        get { return score; }
    }

    public int Lap {
        get { return lap; }
    }

    public bool IsTurnedOn {
        get { return turnOn; }
    }

    public bool Pause {
        get { return paused; }
        set {
            paused = value;
            trail.Pause = value;
        }
    }

    public float TurningValue {
        get { return moveOnTrack.TurningVal; }
    }
    #endregion

    /// <summary>
    /// Must be called before Reset, TurnOn, UpdateCar or anything that touches mini4WD, moveOnTrack
    /// or trail, because all three are assigned here.
    /// </summary>
    public void Init(int idx, CarSpecs specs, RaceStaticFactors factors, Track track, ModelCar carModel) {
        carSpecs = specs;
        this.carIdx = idx;
        this.failed = false;
        this.turnOn = false;
        this.lap = 1;
        this.score = 0;
        this.displaySpeed = 0;
        this.modelCar = carModel;
        this.trail = carModel.Trail;

        mini4WD = this.gameObject.AddComponent<Mini4WD>();
        mini4WD.Init(specs, GameDataManager.PartsDataManager.engineCurves[0], factors);
        // Lets the physics model push a speed straight into the mover without waiting for the next
        // UpdateStatus.
        mini4WD.updateSpeedImmediately = this.UpdateSpeed;

        // The feature flag picks which mover component is added; both are used through the
        // MoveOnTrack type.
        if (GameDataManager.SystemSettingManager.CheckFunctionUnlock("NEW_MOVEMENT")) {
            moveOnTrack = this.gameObject.AddComponent<CarMovement>();
        } else {
            moveOnTrack = this.gameObject.AddComponent<MoveOnTrack>();
        }

        moveOnTrack.onEnterTrackPoint += this.HandleOnEnterCheckPoint;
        moveOnTrack.onMove += this.UpdateStatus;

        moveOnTrack.DownFroceSpeedScale = carSpecs.downForce;
        // Every car except index 0 gets the extra term EN_ST * DOWNFORCE_FACTOR added to its own
        // downForce.
        if (idx != 0) {
            moveOnTrack.DownFroceSpeedScale += factors.EN_ST * factors.DOWNFORCE_FACTOR;
        }
        moveOnTrack.Init(idx, track, factors.OFF_TRACK_DIS, factors.GRAVITY);

        stabilityFailRate = carSpecs.stabFailRate;
        stabilityPoints = new float[carSpecs.stabSegments.Length];
        // Builds suffix sums, walking from the last segment back to the first, so the thresholds
        // shrink as the index rises. For example, stabSegments {0.2, 0.3, 0.5} gives
        // stabilityPoints {1.0, 0.8, 0.5}.
        for (int i = stabilityPoints.Length - 1; i >= 0; i--) {
            if (i == stabilityPoints.Length - 1) {
                stabilityPoints[i] = carSpecs.stabSegments[i];
            } else {
                stabilityPoints[i] = stabilityPoints[i + 1];
                stabilityPoints[i] += carSpecs.stabSegments[i];
            }
        }
    }

    /// <summary>
    /// Runs the base Init first, so moveOnTrack already exists when the sound controller is given
    /// it.
    /// </summary>
    public void Init(int idx, CarSpecs specs, RaceStaticFactors factors, Track track, ModelCar carModel, AudioClip[] sfxClips, float volume) {
        Init(idx,specs,factors,track,carModel);

        CarSfxController carSfxCntrl = this.gameObject.AddComponent<CarSfxController>();
        carSfxCntrl.Init(this.moveOnTrack,sfxClips,volume);
    }

    /// <summary>
    /// Clears the per-race state and resets the physics and mover; it does not turn the car on or
    /// restart the trail.
    /// </summary>
    public void Reset() {
        this.failed = false;
        this.goal = false;
        this.paused = false;
        this.turnOn = false;
        this.lap = 1;
        this.score = 0;
        this.displaySpeed = 0;

        mini4WD.Reset();
        moveOnTrack.Reset();
    }

    public void Dash(float factor) {
        mini4WD.DashSpeed(factor);
    }

    public  void TurnOn() {
        this.turnOn = true;
        mini4WD.PowerOn();
        this.moveOnTrack.StartMove();
        this.trail.StartEmit();

        if (OnTurnOn != null)
        {
            OnTurnOn(this);
        }
    }

    /// <summary>
    /// Only cuts power and raises OnTurnOff; the mover and the trail are left running.
    /// </summary>
    public void TurnOff() {
        this.turnOn = false;
        mini4WD.PowerOff();
        if (OnTurnOff!=null) {
            OnTurnOff(this);
        }
    }

    /// <summary>
    /// Rolls one random number and tests it against every threshold the current stability is at or
    /// below. Each match whose fail rate exceeds the roll triggers its own jump. With points {1.0,
    /// 0.8, 0.5} and stability 0.4, all three indices are tested. A nonzero delayJump defers each
    /// jump through LeanTween.
    /// </summary>
    private void ProcessStabilityChanged(float delayJump = 0) {
        float dice = UnityEngine.Random.value;

        for (int i = 0; i < stabilityPoints.Length; i++) {
            if (mini4WD.Stability <= stabilityPoints[i]) {
                if (dice < stabilityFailRate[i]) {
                    if (delayJump!=0) {
                        LeanTween.delayedCall(delayJump, () => {
                            mini4WD.Jump();
                            this.moveOnTrack.StartJump(30);
                        });
                    } else {
                        mini4WD.Jump();
                        this.moveOnTrack.StartJump(30);
                    }
                }
            }
        }
    }

    private void UpdateSpeed(float speed) {
        moveOnTrack.Speed = speed;
    }

    /// <summary>
    /// Subscribed to the mover's onMove event in Init; it does nothing while paused.
    /// </summary>
    private void UpdateStatus(int pIdx) {
        if (paused) {
            return;
        }
        this.moveOnTrack.Speed = mini4WD.ResultSpeed;
        // The trail lengthens with speed: a ResultSpeed of 5 gives a lifetime of 0.01 + 0.05 =
        // 0.06.
        this.trail.lifeTime = 0.01f + mini4WD.ResultSpeed / 100.0f;
        this.modelCar.RollingTire(mini4WD.WheelRPM * 60 * Time.deltaTime);
        this.modelCar.RollingRoller(mini4WD.ResultSpeed * 200 * Time.deltaTime);

        // Score is added only while the car moves or its stability is below 1, and each addition
        // is truncated to an int.
        if (mini4WD.ResultSpeed > 0 || mini4WD.Stability < 1.0f) {
            score += (int)(mini4WD.ResultSpeed * carSpecs.speedScoreFactor + mini4WD.Stability * carSpecs.stabScoreFactor);
        }

        if (OnCarMove != null) {
            OnCarMove(carIdx, moveOnTrack.Progress);
        }

        displaySpeed = mini4WD.ResultSpeed;

        if (OnCarSpeedChanged != null) {
            OnCarSpeedChanged(this, displaySpeed);
        }
        if (OnCarStabilityChanged != null) {
            OnCarStabilityChanged(mini4WD.Stability, moveOnTrack.JumpStability);
        }
        // The energy callback fires only while the car is on.
        if (turnOn && OnEnergyChanged != null) {
            OnEnergyChanged(this, mini4WD.CurrentEnergyPercent);
        }
    }

    /// <summary>
    /// Subtracts each segment from a running total that starts at 1, and stops at the first index
    /// where current exceeds what remains. If it never does, the last index is returned. With
    /// segments {0.3, 0.3, 0.4} and current 0.5, the total goes 0.7 then 0.4, so output[1] is
    /// returned.
    /// </summary>
    private float GetEnPerf(float current, float[] segments, float[] output) {
        float step = 1;
        int idx = 0;
        for (int i = 0; i < segments.Length; i++) {
            idx = i;
            step -= segments[i];
            if (current > step) {
                break;
            }
        }
        return output[idx];
    }

    private void HandleOnEnterCheckPoint(int carIdx, LaneEventData eventData) {
        if(carIdx==0) TwitchyDebug.Log("HandleOnEnterCheckPoint eventType:"+eventData.type.GetName()+" pointIdx:"+eventData.point+" value:"+eventData.value);
        switch (eventData.type) {
            case LaneEventType.Straight:
                if (OnCarStatusChanged != null)
                    OnCarStatusChanged(this, CarStatus.Steady, 1);
                mini4WD.Straight();
                break;
            case LaneEventType.Corner:
                if (OnCarStatusChanged != null)
                    OnCarStatusChanged(this, CarStatus.Turn, 1);
                mini4WD.Corner(eventData.value);

                // A corner rolls for a stability jump after a 0.1 delay; a wave rolls immediately.
                ProcessStabilityChanged(0.1f);
                break;
            case LaneEventType.Uphill:
                if (OnCarStatusChanged != null)
                    OnCarStatusChanged(this, CarStatus.Climb, 1);
                mini4WD.Climb(eventData.value);
                break;
            case LaneEventType.Downhill:
                if (OnCarStatusChanged != null)
                    OnCarStatusChanged(this, CarStatus.Glissade, 1);
                // The event value goes through Mathf.Sin, so it is treated as an angle in radians.
                mini4WD.GradientPercent = Mathf.Sin(eventData.value);
                break;
            case LaneEventType.EndHill:
                if (OnCarStatusChanged != null)
                    OnCarStatusChanged(this, CarStatus.Steady, 1);
                mini4WD.GradientPercent = 0;
                break;
            case LaneEventType.Wave:
                if (OnCarStatusChanged != null)
                    OnCarStatusChanged(this, CarStatus.Glissade, 1);
                mini4WD.Wave(eventData.value);
                ProcessStabilityChanged();
                break;
            case LaneEventType.Jump:
                mini4WD.Jump();
                // The jump value is scaled down by the car's jumpAngleDec, so a value of 0.25
                // keeps 75 percent of it.
                moveOnTrack.StartJump(eventData.value * (1 - carSpecs.jumpAngleDec));
                break;
            case LaneEventType.Landing:
                mini4WD.Landing();
                break;
            case LaneEventType.OffTrack:
                // Going off track destroys the trail object, cuts power and marks the car failed,
                // which makes CarProgress return 0.
                GameObject.Destroy(trail.gameObject);
                mini4WD.PowerOff();
                failed = true;
                if (OnCarFail != null) {
                    OnCarFail(carIdx);
                }
                break;
            case LaneEventType.LapEnd:
                lap++;
                if (OnEnterLapEnd != null)
                    OnEnterLapEnd(carIdx, lap, false);
                break;
            case LaneEventType.Goal:
                // Goal also counts a lap. TurnOff runs before the lap-end callback, so OnTurnOff
                // fires first, and the callback's true flag marks the finish.
                lap++;
                goal = true; 
                TurnOff();
                if (OnEnterLapEnd != null)
                    OnEnterLapEnd(carIdx, lap, true);
                break;
        }

    }

    /// <summary>
    /// Physics is stepped before movement, so the mover advances with this frame's physics already
    /// applied; nothing runs while paused.
    /// </summary>
    public void UpdateCar(float deltaTime) {
        if (paused) {
            return;
        }

        mini4WD.DoPhysics(deltaTime);
        moveOnTrack.UpdateMove(deltaTime);
    }
}
