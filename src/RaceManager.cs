/*
 * Runs one race as a singleton. Load reads the race data dictionary and then chains callbacks that
 * set the rules, place the downloaded environment, build the track and create the cars one at a
 * time, reporting progress fractions to the caller. SetupView binds the status panel and camera to
 * the player's car. ReadyToCountDown starts the countdown, which starts the other cars and
 * releases the player's car with a start dash that depends on timing. FixedUpdate advances a
 * millisecond race clock and every car, while car events update the panel, reorder the running
 * positions and record finish times. EndRace decides the result and fires onEndRace after two
 * seconds; ShowResultBox and ExitRace then show the results and tear the scene down.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RaceManager : Twitchy.TwitchySingleton<RaceManager> {
  /// <summary>
  /// Receives the win flag, star count, race time in milliseconds and player score, in the order
  /// EndRace passes them.
  /// </summary>
  public System.Action<bool, int, float, int> onEndRace;
  public System.Action onExitRace;
  public System.Action onShowResult;

  [SerializeField] private RaceStaticFactors staticFactors;
  [SerializeField] private WinType winType;
  [SerializeField] private int winValue;
  [SerializeField] private TrackBuilder trackBuilder;
  [SerializeField] private ModelCar carModelPrefab;
  /// <summary>
  /// Indexed by car index; SetupCar sizes it to the car list and CreateCar fills it.
  /// </summary>
  [SerializeField] private CarStatusController[] carStatus;
  [SerializeField] private Transform environmentHolder;
  [SerializeField] private GameObject environmentGO;
  /// <summary>
  /// Parallel to carStatus: entry i is the engine sound source on car i's holder object.
  /// </summary>
  [SerializeField] private AudioSource[] motorSoundEffectSource;
  [SerializeField] private AudioClip carOn, carLoop, carOff;
  [SerializeField] private AudioClip[] carSfxClips;
  [SerializeField] private Shader lightMapShader;

  private Track track;
  /// <summary>
  /// Race clock in milliseconds; it advances only while the race has started and is not ended,
  /// failed or paused.
  /// </summary>
  private float timePass = 0;
  private int bestLapTime = 0;
  private bool startRace = false, endRace = false;
  /// <summary>
  /// Per-car lap bookkeeping in timePass milliseconds; a lap time is the clock minus that car's lap
  /// start.
  /// </summary>
  private int[] lapStartTime, lapTime;
  private int numOfCar;
  private int playerCarIdx = 0;
  private RaceStatusPanelView statePanelView;
  private RaceMode raceMode;
  private int powerupUsed;
  private bool playerFail = false;
  private bool playerGoal = false;
  private bool playerReleased = false;
  private bool paused = false;
  /// <summary>
  /// Car indices in running order, leader first; sorted by progress during the race and by finish
  /// time in EndRace.
  /// </summary>
  [SerializeField] private List<int> carPos;
  /// <summary>
  /// Per car, the timePass value at its goal; PositiveInfinity means not finished or failed, so
  /// such cars sort last by time.
  /// </summary>
  [SerializeField] private List<float> carFinishTime;
  [SerializeField] private int finishedCar = 0;
  private bool winRace = false;
  private string stageId;
  private string trackId;
  private string envirId;
  private bool raceReady = false;
  /// <summary>
  /// star_score and star_time are the star thresholds used by CountStars; Load overwrites them only
  /// for story and activity races whose data has the keys.
  /// </summary>
  [SerializeField] private int star_score = 7000;
  [SerializeField] private int star_time = 30;
  [SerializeField] Vector3 environmentPosition = Vector3.one, environmentRot = Vector3.zero, environmentScale = Vector3.one;
  private float speed = 1;
  private int totalLap = 1;
  /// <summary>
  /// Set to 0.1 when the player's car fails, slowing every car's update during the two-second fail
  /// delay.
  /// </summary>
  private float movingTimeScale = 1;
  /// <summary>
  /// Cycles through 1 to 4 via SpeedUpRace and multiplies only the car update step, not the race
  /// clock.
  /// </summary>
  private float raceSpeedUpFactor = 1;

  public RaceMode RaceMode {
    get { return raceMode; }
  }

  public bool Pause {
    get { return paused; }
  }

  public static RaceManager Instance {
    get { return instance; }
  }

  protected void Awake() {
    EstablishTwitchySingleton(this);
  }

  /// <summary>
  /// Completes synchronously, so the callback runs before this method returns.
  /// </summary>
  private void LoadRaceRules(WinType wType, int wValue, System.Action callback) {
    staticFactors = GameDataManager.PartsDataManager.RaceStaticFactors;
    winType = wType;
    winValue = wValue;
    callback();
  }

  /// <summary>
  /// Replaces any previous environment with a fresh instance from the downloaded bundle, on the
  /// holder's layer, using the position, rotation and scale Load read.
  /// </summary>
  private void SetupEnvironment(string envirId, System.Action callback) {
    ResourcesManager.GetDownloadedEnvironment(envirId, (AssetBundle envirAsset) => {
      if (environmentGO != null) {
        GameObject.Destroy(environmentGO);
      }
      environmentGO = Instantiate(envirAsset.mainAsset) as GameObject;
      environmentGO.layer = environmentHolder.gameObject.layer;
      environmentGO.transform.SetParent(environmentHolder);
      environmentGO.transform.localScale = environmentScale;
      environmentGO.transform.localPosition = environmentPosition;
      environmentGO.transform.localEulerAngles = environmentRot;

      Renderer ren = environmentGO.GetComponent<Renderer>();
      // Reading Renderer.material gives this renderer its own material instance, so the shader
      // swap affects only this environment.
      ren.material.shader = lightMapShader;

      // Unload(false) frees the bundle but keeps the instantiated objects, so the environment
      // stays in the scene.
      envirAsset.Unload(false);
      callback();
    });
  }

  private void SetupTrack(string trackId, System.Action callback) {
    ResourcesManager.GetTrackData(trackId, (AssetBundle trackAsset) => {
      if (track != null) {
        GameObject.Destroy(track.gameObject);
      }
      GameObject trackGO = Instantiate(trackAsset.mainAsset) as GameObject;
      track = trackGO.GetComponent<Track>();
      track.transform.SetParent(this.transform);
      track.transform.localScale = Vector3.one;

      trackBuilder.trackData = track;
      // The lap count used by the panel and the lap display clamp is taken from the track's lane
      // count.
      totalLap = trackBuilder.trackData.lanesData.numOfLanes;

      trackBuilder.BuildTrack();

      trackAsset.Unload(false);
      callback();
    });
  }

  /// <summary>
  /// Builds cars recursively: the next car starts only inside the previous car's SetupRaceCar
  /// callback, so with 3 cars the calls run for indices 0, 1, 2 and then index 3 fires the callback
  /// once.
  /// </summary>
  private void CreateCar(int idx, List<RaceCarData> carDictList, System.Action callback) {
    // 如果車子建完
    if (idx >= carDictList.Count) {
      callback();
      return;
    }

    // Each car starts in index order and unfinished; ResetRace restores the same state.
    carPos.Add(idx);
    carFinishTime.Add(float.PositiveInfinity);
    RaceCarData singelCarDatas = carDictList[idx];

    // The format gives names such as "CAR03" for index 3.
    GameObject carHolderGO = new GameObject("CAR" + idx.ToString("00"));
    carHolderGO.transform.SetParent(this.transform);
    // Relies on SetupCar having sized carStatus and motorSoundEffectSource to the car count
    // beforehand.
    motorSoundEffectSource[idx] =  carHolderGO.AddComponent<AudioSource>();

    CarStatusController carController = carHolderGO.AddComponent<CarStatusController>();
    carStatus[idx] = carController;
    carController.OnCarMove += HandleOnCarMove;
    carController.OnCarFail += HandleOnCarFail;
    carController.OnEnterLapEnd += EnterLapEnd;

    ModelCar carModel = Instantiate(carModelPrefab) as ModelCar;
    carModel.CacheTransform.SetParent(carHolderGO.transform);
    carModel.CacheTransform.localPosition = Vector3.zero;
    carModel.CacheTransform.localScale = Vector3.one * 0.95f;
    carModel.CacheTransform.localRotation = Quaternion.identity;
    CarSpecs carSpecs = new CarSpecs(singelCarDatas, staticFactors);
    if(idx == playerCarIdx) {
      // 根據現在玩家使用的油類道具 減低車子的穩定值
      if(Util.GetBool(powerupUsed, 2)) {
        // For example, a resistance of 50 becomes 45.
        carSpecs.inCarResistance *= 0.9f;
        carSpecs.straightResistance *= 0.9f;
        carSpecs.cornerResistance *= 0.9f;
      }
    }
    CarManager.SetupRaceCar(carModel, singelCarDatas, (string carName) => {
      // Cars get the sound clips and SFX volume only when the "CAR_SFX" function is unlocked.
      if(GameDataManager.SystemSettingManager.CheckFunctionUnlock("CAR_SFX")) {
        carController.Init(idx, carSpecs, staticFactors, track, carModel, carSfxClips, AudioManager.GetSFXVolume());
      } else {
        carController.Init(idx, carSpecs, staticFactors, track, carModel);
      }
      CreateCar(idx + 1, carDictList, callback);
    });
  }

  private void SetupCar(List<RaceCarData> carDictList, System.Action callback) {
    playerReleased = false;
    // Arrays and lists are recreated before any car is built, so previous race entries are dropped
    // and all indices line up with carDictList.
    carStatus = new CarStatusController[carDictList.Count];
    carPos = new List<int>();
    carFinishTime = new List<float>();
    motorSoundEffectSource = new AudioSource[carDictList.Count];
    numOfCar = carDictList.Count;
    lapStartTime = new int[numOfCar];
    lapTime = new int[numOfCar];

    CreateCar(0, carDictList, () => {
      callback();
    });
  }

  /// <summary>
  /// Valid only after SetupCar has filled carStatus at the index Load chose for the player.
  /// </summary>
  private CarStatusController PlayerCar {
    get { return carStatus[playerCarIdx]; }
  }

  /// <summary>
  /// Returns the fields to their defaults before a Load; totalLap stays 1 until SetupTrack reads
  /// the track, and playerCarIdx is 0 for the swap in Load.
  /// </summary>
  private void RestData(RaceMode rMode) {
    movingTimeScale = 1;
    finishedCar = 0;
    totalLap = 1;
    timePass = 0;
    bestLapTime = 0;
    startRace = false;
    endRace = false;
    speed = 1;
    playerCarIdx = 0;
    raceMode = rMode;
    playerFail = false;
    playerGoal = false;
    raceSpeedUpFactor = 1;
  }

  // load logic
  public void Load(RaceMode rMode, int puUsed, Dictionary<string, object> raceData, List<RaceCarData> carDictList, int carIdex, System.Action<float, string> finishCallback) {  
    // Requires the keys win_type, win_value, stage_id, track_id, envir_id and envir_pos in
    // raceData; finishCallback reports progress from 0.2 to 1 with a step label.
    RestData(rMode);
    
    WinType winType = Util.ParseTo<WinType>((string)raceData["win_type"]);
    int winValue = System.Convert.ToInt32(raceData["win_value"]);
    // Time-attack limits arrive in seconds and are compared with the millisecond clock, so 45
    // becomes 45000.
    if(winType == WinType.time_attack) {
      winValue *= 1000;
    }

    if(rMode == RaceMode.STORY || rMode == RaceMode.ACTIVITY) {
      if(raceData.ContainsKey("star_score")) {
        star_score = System.Convert.ToInt32(raceData["star_score"]);
      }
      if(raceData.ContainsKey("star_time")) {
        star_time = System.Convert.ToInt32(raceData["star_time"]);
      }
    }

    stageId = (string)raceData["stage_id"];
    trackId = (string)raceData["track_id"];
    envirId = (string)raceData["envir_id"];
    environmentPosition = Util.StringToVector3((string)raceData["envir_pos"], ',');
    // When envir_rot or envir_scal is absent, the previous or serialized value stays in use.
    if(raceData.ContainsKey("envir_rot")) {
      environmentRot = Util.StringToVector3((string)raceData["envir_rot"], ',');
    }
    if(raceData.ContainsKey("envir_scal")) {
      environmentScale = Util.StringToVector3((string)raceData["envir_scal"], ',');
    }

    this.powerupUsed = puUsed;
    // In PVC races, each set powerup flag and the whole combination are only logged here.
    if(rMode == RaceMode.PVC) {
      // 每場都用的道具狀態

      if(Util.GetBool(powerupUsed, 0)) {
        FlurryTopManager.LogPowerupTypeUsed("Auto Start");
      }
      if(Util.GetBool(powerupUsed, 1)) {
        FlurryTopManager.LogPowerupTypeUsed("Premium Battery");
      }
      if(Util.GetBool(powerupUsed, 2)) {
        FlurryTopManager.LogPowerupTypeUsed("Premium Oil");
      }
      FlurryTopManager.LogPowerupComboUsed(powerupUsed);
    }

    // 把玩家設定的車子挪到第一個
    Util.Swap<RaceCarData>(carDictList, playerCarIdx, carIdex);   
    // After the swap, the player's car is tracked at index carIdex, and every per-car array built
    // later uses this indexing.
    playerCarIdx = carIdex;

    finishCallback(0.2f, "Setup Race Rules");
    LoadRaceRules(winType, winValue, () => {
      finishCallback(0.3f, "Setup Environment");
      SetupEnvironment(envirId, () => {
        finishCallback(0.4f, "Setup Track");
        SetupTrack(trackId, () => {
          finishCallback(0.5f, "Setup Cars");
          SetupCar(carDictList, () => {
            // raceReady is set only after every async step, so DebugWin does nothing during
            // loading.
            raceReady = true;
            finishCallback(1f, "Finished!");
          });
        });
      });
    });
  }

  // setup race UI
  public void SetupView(UIPanelView uiView, System.Action finishCallback) {
    // Needs Load to have finished, since it reads PlayerCar and track; the main 3D camera is
    // hidden while the race camera runs.
    MainUIController.Instance.Main3DCamera.gameObject.SetActive(false);

    statePanelView = (RaceStatusPanelView)uiView;
    statePanelView.gameObject.SetActive(true);
    statePanelView.OnClickChangeCam += HandleOnCamChanged;
    statePanelView.OnClickRepeatRace += HandleOnRepeatRace;
    statePanelView.OnSpeedUp += SpeedUpRace;
    
    // The panel is sized from the lap count, the player car's stability and energy segments, and
    // the track's lap lengths.
    statePanelView.Setup(totalLap, PlayerCar.carSpecs.stabSegments, PlayerCar.carSpecs.enSegments, track.CountLapLengths());
    statePanelView.SetupCarProgress(carStatus.Length, playerCarIdx);

    statePanelView.SetupPowerups(Util.GetBool(powerupUsed, 0), Util.GetBool(powerupUsed, 1), Util.GetBool(powerupUsed, 2));

    // Story and activity races show level progress from total experience; PVC shows the stored
    // rank record, or 0 points, rank 0 of 1 without one.
    if(raceMode == RaceMode.STORY || raceMode == RaceMode.ACTIVITY) {
      int currentExp = GameDataManager.PlayerDataManager.TotalExp;
      int preLevel;
      int nextLevel;
      int nextLevelExp;
      GameDataManager.PlayerDataManager.ExpToLevelData(currentExp, out preLevel, out nextLevel, out nextLevelExp);
      statePanelView.InitStoryResult(preLevel, nextLevel, GameDataManager.PlayerDataManager.GetMaxExp);
    } else if (raceMode == RaceMode.PVC) {
      if (GameDataManager.PvpDataManager.HasPlayerRaceRecord) {
        int rank = System.Convert.ToInt32(GameDataManager.PvpDataManager.PlayerRaceRecord["rank"]);
        int total = System.Convert.ToInt32(GameDataManager.PvpDataManager.PlayerRaceRecord["total"]);
        int rankPts = System.Convert.ToInt32(GameDataManager.PvpDataManager.PlayerRaceRecord["rankingPts"]);
        statePanelView.InitPvpResult(rankPts, rank, total);
      } else {
        statePanelView.InitPvpResult(0, 0, 1);
      }
    }

    statePanelView.Lap = PlayerCar.Lap;
    statePanelView.TimePass = (int)timePass;
    statePanelView.LastLapTime = bestLapTime;
    // Only the player's car feeds energy, speed and stability to the panel.
    PlayerCar.OnEnergyChanged += HandleOnCarEnergyChanged;
    PlayerCar.OnCarSpeedChanged += HandleOnCarSpeedChanged;
    PlayerCar.OnCarStabilityChanged += HandleOnCarStabilityChanged;

    trackBuilder.cameraConroller.SetTarget(PlayerCar.transform);
    trackBuilder.cameraConroller.FocusStartPoint();
    trackBuilder.cameraConroller.CameraOn();
    trackBuilder.cameraConroller.UpdateCamera();

    statePanelView.PlayViewEnterAnimation(() => {
      finishCallback();
    });
  }

  public void ReadyToCountDown() {
    paused = false;
    // The countdown view calls the first callback when it ends and the second with the player's
    // press timing; powerup flag 0 is passed to it.
    statePanelView.ReadyToCountDown(Util.GetBool(powerupUsed, 0), () => {
      StartRace();
    }, (float overTime) => {
      ReleaseCar(overTime);
    });
  }

  // UI event
  private void HandleOnCarMove(int idx, float progress) {
    // Runs for every car's move event, so the camera follows only on the player's moves.
    if (idx == playerCarIdx) {
      trackBuilder.cameraConroller.UpdateCamera();
    }

    if (!endRace) {
      if (idx < numOfCar && !carStatus[idx].Goal) {
        statePanelView.UpdateCarProgress(idx, progress);
      }
    }

    if (idx == playerCarIdx) {
      if (!carStatus[idx].Goal) {
        statePanelView.Score = PlayerCar.Score;
      }
    }

    // Reorders only when this car has passed the car directly ahead, sorting all cars by progress,
    // highest first. Example: order [0,1,2] with car 2 at 0.5 and car 1 at 0.4 becomes [0,2,1] if
    // car 0 leads.
    int currentPos = carPos.IndexOf(idx);
    if (currentPos != 0 && (!carStatus[idx].Goal)) {
      if (carStatus[idx].CarProgress > carStatus[carPos[currentPos - 1]].CarProgress) {
        carPos.Sort((int p1, int p2) => {
          return carStatus[p2].CarProgress.CompareTo(carStatus[p1].CarProgress);
        });
      }
    }
  }

  private void HandleOnCarSpeedChanged(CarStatusController sender, float val) {
    // Negative speeds show as 0.
    statePanelView.Speed = Mathf.Max(0, val);
  }

  private void HandleOnCarStabilityChanged(float sVal, float jVal) {
    // Panel bars show the complement, so a value of 0.25 displays as 0.75.
    statePanelView.Stability = 1 - sVal;
    statePanelView.JumpStab = 1 - jVal;
  }

  private void HandleOnCarEnergyChanged(CarStatusController sender, float val) {
    statePanelView.Energy = val;
  }

  private void HandleOnCamChanged(int idx) {
    trackBuilder.cameraConroller.ChangeCameraPoint(idx);
    trackBuilder.cameraConroller.UpdateCamera();
  }

  private void HandleOnRepeatRace() {
    ResetRace(() => {
      ReadyToCountDown();
    });
  }

  /// <summary>
  /// Restarts on the already built track and cars instead of reloading. It restores index order,
  /// infinite finish times and each car's state, then rebuilds the panel and camera the same way
  /// SetupView does.
  /// </summary>
  private void ResetRace(System.Action finishCallback) {
    movingTimeScale = 1;
    finishedCar = 0;
    // Recomputed from the track because the lap count is not kept elsewhere between races.
    totalLap = trackBuilder.trackData.lanesData.numOfLanes;
    timePass = 0;
    bestLapTime = 0;
    startRace = false;
    endRace = false;
    speed = 1;
    playerFail = false;
    playerGoal = false;
    playerReleased = false;   

    lapStartTime = new int[numOfCar];
    lapTime = new int[numOfCar];

    for (int i = 0 ; i < carPos.Count ; i++) {
      carPos[i] = i;
    }

    for (int i = 0 ; i < carFinishTime.Count ; ++i) {
      carFinishTime[i] = float.PositiveInfinity;
    }

    for (int i = 0 ; i < carStatus.Length ; i++) {
      carStatus[i].Reset();
    }

    MainUIController.Instance.Main3DCamera.gameObject.SetActive(false);

    statePanelView.Setup(totalLap, PlayerCar.carSpecs.stabSegments, PlayerCar.carSpecs.enSegments, track.CountLapLengths());
    statePanelView.SetupCarProgress(carStatus.Length, playerCarIdx);

    if(raceMode == RaceMode.STORY || raceMode == RaceMode.ACTIVITY) {
      int currentExp = GameDataManager.PlayerDataManager.TotalExp;
      int preLevel;
      int nextLevel;
      int nextLevelExp;
      GameDataManager.PlayerDataManager.ExpToLevelData(currentExp, out preLevel, out nextLevel, out nextLevelExp);
      statePanelView.InitStoryResult(preLevel, nextLevel, GameDataManager.PlayerDataManager.GetMaxExp);
    } else if (raceMode == RaceMode.PVC) {
      if (GameDataManager.PvpDataManager.HasPlayerRaceRecord) {
        int rank = System.Convert.ToInt32(GameDataManager.PvpDataManager.PlayerRaceRecord["rank"]);
        int total = System.Convert.ToInt32(GameDataManager.PvpDataManager.PlayerRaceRecord["total"]);
        int rankPts = System.Convert.ToInt32(GameDataManager.PvpDataManager.PlayerRaceRecord["rankingPts"]);
        statePanelView.InitPvpResult(rankPts, rank, total);
      } else {
        statePanelView.InitPvpResult(0, 0, 1);
      }
    }

    statePanelView.Lap = PlayerCar.Lap;
    statePanelView.TimePass = (int)timePass;
    statePanelView.LastLapTime = bestLapTime;

    trackBuilder.cameraConroller.SetTarget(PlayerCar.transform);
    trackBuilder.cameraConroller.FocusStartPoint();
    trackBuilder.cameraConroller.CameraOn();
    trackBuilder.cameraConroller.UpdateCamera();

    statePanelView.PlayViewEnterAnimation(() => {
      finishCallback();
    });
  }

  public static void PauseRace(bool _isPause) {
    // Toggles through the singleton instance, and the current paused state decides the direction.
    instance.HandleOnClickPause();
  }

  public void SpeedUpRace() {
    // Cycles x1, x2, x3, x4, then back to x1.
    raceSpeedUpFactor++;
    if(raceSpeedUpFactor > 4) {
      raceSpeedUpFactor = 1;
    }
    statePanelView.RaceSpeed = "x" + raceSpeedUpFactor;
  }

  public static void DebugWin(bool isWin, int stars) {
    // Fires onEndRace directly with a time of 10000000 and score 0, skipping EndRace; it runs only
    // after loading has finished.
    if(instance.raceReady) {
      instance.onEndRace(isWin, stars, 10000000f, 0);
    }    
  }

  private void HandleOnClickPause() {
    // Pausing is ignored once the player has failed, since the fail delay already pauses all cars.
    if(instance.playerFail) {
      return;
    }

    if (instance.paused) {
      instance.paused = false;
      for (int i = 0 ; i < instance.carStatus.Length ; i++) {
        instance.carStatus[i].Pause = false;
        // Disabling a car's audio source silences its engine while paused; resuming enables it
        // again.
        motorSoundEffectSource[i].enabled = true;
      }
      FlurryTopManager.LogResumeRace(GameDataManager.PlayerDataManager.PlayerLevel, instance.RaceMode, stageId);
    } else {
      instance.paused = true;
      for (int i = 0 ; i < instance.carStatus.Length ; i++) {
        instance.carStatus[i].Pause = true;
        motorSoundEffectSource[i].enabled = false;
      }
      FlurryTopManager.LogPauseRace(GameDataManager.PlayerDataManager.PlayerLevel, instance.RaceMode, stageId);
    }
  }

  private void HandleOnCarFail(int idx) {
    // A failed car counts as finished with an infinite time, so it sorts behind every car that
    // reached the goal.
    finishedCar++;
    carFinishTime[idx] = float.PositiveInfinity;

    if (idx == playerCarIdx) {
      playerFail = true;
      // Cars keep moving at a tenth of their speed for two seconds before the camera moves to the
      // fail point, everything is paused and the race ends as a loss.
      movingTimeScale = 0.1f;
      LeanTween.delayedCall(2, () => {
        trackBuilder.cameraConroller.FocusFailPoint();
        for (int i = 0 ; i < instance.carStatus.Length ; i++) {
          instance.carStatus[i].Pause = true;
          motorSoundEffectSource[i].enabled = false;
        }
        EndRace(false);
      });
    }
  }

  private void EnterLapEnd(int carIdx, int lap, bool goal) {
    // Uses the race clock cast to whole milliseconds.
    lapTime[carIdx] = (int)timePass - lapStartTime[carIdx];
    if (carIdx == playerCarIdx) {
      statePanelView.LastLapTime = lapTime[carIdx];
      // The record slot is lap - 1, so completing lap 1 fills slot 0.
      statePanelView.AddLapRecord(lap - 1, lapTime[carIdx]);

      int showLap = lap;
      // After the final lap, lap can exceed totalLap; with 3 laps, a reported lap 4 still shows 3.
      if (showLap > totalLap) {
        showLap = totalLap;
      }
      statePanelView.Lap = showLap;
      lapStartTime[carIdx] = (int)timePass;
      if (goal) {
        playerGoal = true;
        statePanelView.PlayerGoal();
      }
    }

    if (goal) {
      CarGoal(carIdx, timePass);
    }
  }

  private void CarGoal(int carIdx, float time) {
    // Records the finish time; the race ends as soon as the player's car finishes, even if other
    // cars are still running.
    finishedCar++;
    carFinishTime[carIdx] = time;
    if (carIdx == playerCarIdx) {
      EndRace(true);
    }
  }

  // race state
  private void StartRace() {
    // Other cars start with a random dash of up to 0.4 and their engine sounds. If the player
    // pressed early, ReleaseCar already set playerReleased without starting the car, so the car is
    // released here with -1, a failed start.
    statePanelView.Lap = 1;
    startRace = true;

    for (int i = 0 ; i < carStatus.Length ; i++) {
      if (i != playerCarIdx) {
        // Random Dash
        carStatus[i].Dash(Random.Range(0, 0.4f));
        carStatus[i].TurnOn();
        StartCoroutine(PlayCarSEX(i));
      }
    }

    if (playerReleased && !PlayerCar.IsTurnedOn) {
      ReleaseCar(-1);
    }
  }

  private void ReleaseCar(float overTime) {
    // Before the countdown ends this only marks the press; StartRace later completes the release.
    playerReleased = true;
    if (startRace) {
      statePanelView.HideStartButton();
      
      // The press timing picks the start: below 0 fails with no dash, [0, 0.1) is perfect with a
      // 0.4 dash, [0.1, 1) is good with a 0.2 dash, and 1 or more is normal with no dash. For
      // example, 0.05 gives a perfect start.
      if (overTime < 0)  {
        statePanelView.PlayerFailStart();
        FlurryTopManager.LogStartRace(GameDataManager.PlayerDataManager.PlayerLevel, raceMode, stageId, "Fail");
      } else if (overTime < 0.1f) {
        statePanelView.PlayerPerfectStart();
        PlayerCar.Dash(0.4f);
        FlurryTopManager.LogStartRace(GameDataManager.PlayerDataManager.PlayerLevel, raceMode, stageId, "Perfect");
      } else if (overTime >= 1) {
        statePanelView.PlayerNormalStart();
        FlurryTopManager.LogStartRace(GameDataManager.PlayerDataManager.PlayerLevel, raceMode, stageId, "Normal");
      } else {
        PlayerCar.Dash(0.2f);
        statePanelView.PlayerGoodStart();
        FlurryTopManager.LogStartRace(GameDataManager.PlayerDataManager.PlayerLevel, raceMode, stageId, "Good");
      }
      PlayerCar.TurnOn();

      StartCoroutine(PlayCarSEX(playerCarIdx));
      // After half a second the camera switches to point 0.
      LeanTween.delayedCall(0.5f, () => {
        trackBuilder.cameraConroller.ChangeCameraPoint(0);
      });
    }
  }

  private void FixedUpdate() {
    if (startRace == false) {
      return;
    }

    // Inside FixedUpdate, Unity's Time.deltaTime returns the fixed step, so a 0.02 step adds 20 ms
    // to the clock at speed 1.
    float dt = Time.deltaTime;

    if (!endRace && !playerFail && !paused) {
      timePass += dt * 1000 * speed;
      if (playerGoal) {
        statePanelView.TimePass = (int)carFinishTime[playerCarIdx];
      } else {
        statePanelView.TimePass = (int)timePass;
      }
    }

    for (int i = 0 ; i < carStatus.Length ; i++) {
      // Cars keep updating after the race ends, scaled by the fail slowdown and the speed-up
      // factor.
      carStatus[i].UpdateCar(dt * movingTimeScale * raceSpeedUpFactor);
    }
  }

  // Race Result
  private void EndRace(bool goal = true) {
    // Stops pending engine-start coroutines so no loop clip is started after the off sound.
    StopAllCoroutines();
    endRace = true;
    statePanelView.Stop();

    if (goal) {
      switch (winType) {
        case WinType.win_opponent: {
            // Sorts by finish time, earliest first; unfinished and failed cars stay at infinity,
            // so the player wins by being first to the goal.
            carPos.Sort((int p1, int p2) => {
              return carFinishTime[p1].CompareTo(carFinishTime[p2]);
            });
            winRace = carPos[0] == playerCarIdx;
            AudioManager.PlaySFX(AudioManager.SFXEnum.RACE_WIN);
          }
          break;

        case WinType.time_attack:
          // Both values are in milliseconds: a limit of 45000 with a time of 44980 wins.
          winRace = timePass <= winValue;
          break;
      }
    } else {
      winRace = false;
    }
    
    // Every car plays the engine-off clip once.
    foreach (var s in motorSoundEffectSource) {
      s.clip = carOff;
      s.loop = false;
      s.volume = AudioManager.GetSFXVolume();
      s.Play();
    }

    // Stars are computed now, but listeners hear of the result only after a two-second delay.
    int gotStars = CountStars(raceMode, winRace, (int)timePass, PlayerCar.Score);
    LeanTween.delayedCall(2, () => {
      onEndRace(winRace, gotStars, timePass, PlayerCar.Score);
    });

    FlurryTopManager.LogFinishRace(GameDataManager.PlayerDataManager.PlayerLevel, raceMode, stageId, winRace);
    if (winRace) {
      FlurryTopManager.LogWin(raceMode, stageId, gotStars, PlayerCar.Score, (int)timePass);
    } else {
      if (goal) {
        // Losses are logged as "Rules" with the whole seconds raced, or "Off Track" with the
        // player's progress as a percentage.
        FlurryTopManager.LogLose(raceMode, stageId, "Rules", (((int)(timePass / 1000f)).ToString()));
      } else {
        FlurryTopManager.LogLose(raceMode, stageId, "Off Track", (((int)(PlayerCar.CarProgress * 100)).ToString()));
      }
    }
  }

  /// <summary>
  /// PVC reads the new ranking points from result["ranking"] and the rank and total from the stored
  /// record; other modes derive levels from the player's current exp. ExitRace is passed as the
  /// box's close action.
  /// </summary>
  public void ShowResultBox(Dictionary<string, object> result, int gotStars) {
    if (raceMode == RaceMode.PVC) {
      Dictionary<string, object> afterRace = (Dictionary<string, object>)result["ranking"];

      int rank = System.Convert.ToInt32(GameDataManager.PvpDataManager.PlayerRaceRecord["rank"]);
      int total = System.Convert.ToInt32(GameDataManager.PvpDataManager.PlayerRaceRecord["total"]);
      int rankPts = System.Convert.ToInt32(afterRace["rankingPts"]);
      statePanelView.ShowStoryPvpBox(gotStars, winRace, (int)timePass, PlayerCar.Score, rankPts, rank, total, result, ExitRace);
    } else {
      int currentExp = 0;
      int preLevel = 0;
      int nextLevel = 0;
      int nextLevelExp = 0;
      currentExp = System.Convert.ToInt32(GameDataManager.PlayerDataManager.BasicData["exp"]);
      GameDataManager.PlayerDataManager.ExpToLevelData(currentExp, out preLevel, out nextLevel, out nextLevelExp);
      statePanelView.ShowStoryResultBox(gotStars, winRace, (int)timePass, PlayerCar.Score, preLevel, nextLevel, result, ExitRace);
    }

    if (onShowResult != null) {
      onShowResult();
    }
  }

  /// <summary>
  /// PVC gives 1 star for a win. Other modes give 1 for a win, plus 1 for a score above star_score
  /// and plus 1 for a time below star_time; a win with score 8000 against 7000 earns at least 2.
  /// </summary>
  private int CountStars(RaceMode mode, bool winRace, int time, int score) {
    if (mode == RaceMode.PVC) {
      return winRace ? 1 : 0;
    }

    if (winRace) {
      int star = 1;
      if (score > star_score) {
        ++star;
      }
      if (time < star_time) {
        ++star;
      }
      return star;
    }
    return 0;
  }

  public void StaticExitRace(bool playerQuit = false) {
    // On quit, the log gets the player's progress percent and the best progress among the other
    // cars, so 0.456 is logged as 45.
    if (playerQuit) {
      int[] carProgress = new int[2];
      for (int i = 0 ; i < carStatus.Length ; i++) {
        if (i == playerCarIdx) {
          carProgress[0] = (int)(carStatus[i].CarProgress * 100);
        } else {
          if ((int)(carStatus[i].CarProgress * 100) > carProgress[1]) {
            carProgress[1] = (int)(carStatus[i].CarProgress * 100);
          }
        }
      }
      FlurryTopManager.LogQuitRace(GameDataManager.PlayerDataManager.PlayerLevel, raceMode, stageId, carProgress[0], carProgress[1]);
    }
    // Exit is delayed by one second.
    LeanTween.delayedCall(1, () => {
      ExitRace();
    });
  }

  /// <summary>
  /// Unsubscribes the player-car handlers, destroys the track, environment and car holders, stops
  /// coroutines, clears raceReady and then calls onExitRace.
  /// </summary>
  private void ExitRace() {
    trackBuilder.cameraConroller.CameraOff();
    MainUIController.Instance.Main3DCamera.gameObject.SetActive(true);
    PlayerCar.OnEnergyChanged -= HandleOnCarEnergyChanged;
    PlayerCar.OnCarSpeedChanged -= HandleOnCarSpeedChanged;
    PlayerCar.OnEnterLapEnd -= EnterLapEnd;

    trackBuilder.RemoveTrack();
    if (environmentGO != null) {
      GameObject.Destroy(environmentGO);
    }
    if (track != null) {
      GameObject.Destroy(track.gameObject);
    }

    for (int i = 0 ; i < carStatus.Length ; i++) {
      if (carStatus[i] != null) {
        GameObject.Destroy(carStatus[i].gameObject);
      }
    }
    startRace = false;
    StopAllCoroutines();

    raceReady = false;
    onExitRace();
  }

  /// <summary>
  /// Plays the engine-on clip once, waits for its length and then loops the running clip, reading
  /// the SFX volume each time.
  /// </summary>
  IEnumerator PlayCarSEX(int idx) {
    motorSoundEffectSource[idx].clip = carOn;
    motorSoundEffectSource[idx].loop = false;
    motorSoundEffectSource[idx].volume = AudioManager.GetSFXVolume();
    motorSoundEffectSource[idx].Play();
    yield return new WaitForSeconds(carOn.length);
    motorSoundEffectSource[idx].clip = carLoop;
    motorSoundEffectSource[idx].loop = true;
    motorSoundEffectSource[idx].volume = AudioManager.GetSFXVolume();
    motorSoundEffectSource[idx].Play();
  }
}
