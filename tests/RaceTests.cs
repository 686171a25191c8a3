using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The race below RaceManager: a start pack's car gets its figures from CarSpecs, and runs the
/// track's lanes through CarStatusController, stepped as RaceManager.FixedUpdate steps it.
/// </summary>
[Collection("started game")]
public class RaceTests : IDisposable
{
    /// <summary>Steps the cars as RaceManager.FixedUpdate does, counting the race time in ms.</summary>
    class RaceClock : MonoBehaviour
    {
        public List<CarStatusController> cars = new List<CarStatusController>();
        public float timePass;

        void FixedUpdate()
        {
            float dt = Time.deltaTime;
            timePass += dt * 1000;
            foreach (CarStatusController car in cars) car.UpdateCar(dt);
        }
    }

    /// <summary>What a car reported in a race.</summary>
    class Run
    {
        public List<int> lapEnds = new List<int>();
        public int goalLap;
        public float goalTime = float.PositiveInfinity;
        public float failTime = float.PositiveInfinity;
        public float lowestStability = 1;
    }

    readonly List<GameObject> made = new List<GameObject>();
    readonly PartsDataManager parts;
    readonly RaceStaticFactors factors;

    /// <summary>The scene's managers, after the start-up chain.</summary>
    public RaceTests(StartedGame game)
    {
        Assert.True(game.LocalInitialized);
        parts = GameDataManager.PartsDataManager;
        factors = GameDataManager.PartsDataManager.RaceStaticFactors;
    }

    public void Dispose()
    {
        foreach (GameObject go in made) UnityEngine.Object.DestroyImmediate(go);
    }

    GameObject Make(string name)
    {
        GameObject go = new GameObject(name);
        made.Add(go);
        return go;
    }

    static string GameData(string name)
    {
        string dir = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "src", "BuildInAssets"))) dir = Path.GetDirectoryName(dir);
        return File.ReadAllText(Path.Combine(dir, "src", "BuildInAssets", "gameData.unity3d", name + ".txt"));
    }

    /// <summary>
    /// The first start pack's car (PACK_SPEED) with the battery the race adds (E0001), as
    /// LoadInGameAction hands it to RaceManager; motorId, when given, replaces the pack's motor.
    /// </summary>
    RaceCarData StartPackCar(string motorId = null)
    {
        var beginning = (Dictionary<string, object>)MiniJSON.Json.Deserialize(GameData("BeginningData"));
        var pack = (Dictionary<string, object>)((List<object>)beginning["startPack"])[0];
        var car = (Dictionary<string, object>)pack["car"];
        car["name"] = "Starter";
        if (motorId != null) ((Dictionary<string, object>)car["motor"])["partId"] = motorId;
        RaceCarData carData = parts.GetRaceCarData(car);
        carData.partsDict.Add(EditablePartTypeEnum.battery, new BatteryData(parts.GetPartsDict("E0001")));
        return carData;
    }

    /// <summary>
    /// The track of the stages (track_01) from the built-in content the game installs, instantiated
    /// from its bundle's main asset as RaceManager.SetupTrack does.
    /// </summary>
    Track LoadTrack()
    {
        TextAsset content = Resources.Load("BuildInAssets", typeof(TextAsset)) as TextAsset;
        byte[] bundleBytes;
        using (ZipArchive zip = new ZipArchive(new MemoryStream(content.bytes)))
        using (Stream entry = zip.GetEntry("Tracks/track_01.unity3d").Open())
        {
            MemoryStream m = new MemoryStream();
            entry.CopyTo(m);
            bundleBytes = m.ToArray();
        }
        AssetBundle bundle = AssetBundle.CreateFromMemoryImmediate(bundleBytes);
        GameObject trackGO = UnityEngine.Object.Instantiate(bundle.mainAsset) as GameObject;
        made.Add(trackGO);
        bundle.Unload(false);
        return trackGO.GetComponent<Track>();
    }

    /// <summary>
    /// The car model as its prefab holds it (the prefab is scene data): a part for every PartsID, the tires on their
    /// wheels, and the trail, set in ModelCar's serialized fields as the scene's loading sets them (see InitScene).
    /// </summary>
    static ModelCar CarModel()
    {
        GameObject go = new GameObject("ModelCar");
        go.SetActive(false);
        ModelCar model = go.AddComponent<ModelCar>();
        PartsID[] ids = (PartsID[])Enum.GetValues(typeof(PartsID));
        Parts[] carParts = new Parts[ids.Length];
        foreach (PartsID id in ids)
        {
            GameObject partGO = new GameObject(id.ToString());
            partGO.transform.SetParent(id >= PartsID.FLTire && id <= PartsID.BRTire ? carParts[(int)id - 4].transform : go.transform, false);
            Parts part;
            if (id == PartsID.Body) part = partGO.AddComponent<BodyParts>();
            else if (id == PartsID.Chassis) part = partGO.AddComponent<ChassisParts>();
            else if (id == PartsID.Gearset) part = partGO.AddComponent<GearsetParts>();
            else if (id >= PartsID.FLWheel && id <= PartsID.BRWheel) part = partGO.AddComponent<WheelParts>();
            else part = partGO.AddComponent<Parts>();
            part.id = id;
            carParts[(int)id] = part;
        }
        GameObject trail = new GameObject("Trail");
        trail.transform.SetParent(go.transform, false);
        InitScene.SetSerialized(model, "parts", carParts);
        InitScene.SetSerialized(model, "trail", trail.AddComponent<Trail>());
        go.SetActive(true);
        return model;
    }

    /// <summary>
    /// Races the cars on the track (car i on lane i) as RaceManager does: a holder with a
    /// CarStatusController and the car's model for each, Init, TurnOn, then a fixed step a frame.
    /// Runs until every car has reached the goal or failed.
    /// </summary>
    List<Run> Race(Track track, params CarSpecs[] specs)
    {
        RaceClock clock = Make("RaceManager").AddComponent<RaceClock>();
        List<Run> runs = new List<Run>();
        for (int i = 0; i < specs.Length; i++)
        {
            GameObject holder = Make("CAR" + i.ToString("00"));
            CarStatusController car = holder.AddComponent<CarStatusController>();
            ModelCar model = CarModel();
            model.CacheTransform.SetParent(holder.transform);
            car.Init(i, specs[i], factors, track, model);

            Run run = new Run();
            car.OnEnterLapEnd += (idx, lap, goal) => {
                if (goal) { run.goalLap = lap; run.goalTime = clock.timePass; }
                else run.lapEnds.Add(lap);
            };
            car.OnCarFail += idx => run.failTime = clock.timePass;
            car.OnCarStabilityChanged += (stability, jump) => run.lowestStability = Mathf.Min(run.lowestStability, stability);
            runs.Add(run);
            clock.cars.Add(car);
        }
        foreach (CarStatusController car in clock.cars) car.TurnOn();
        PlayerLoop.RunUntil(() => clock.cars.TrueForAll(c => c.Goal || c.Failed), 10000);
        return runs;
    }

    /// <summary>
    /// A prefab's own widgets, as the prefab holds them: each serialized field of a game component
    /// type that InitScene.Blank leaves empty gets a blank one (one of each type, an animation a
    /// blank controller), wired the same way, and sprite lists get blank sprites.
    /// </summary>
    static void Widgets(Component view, Dictionary<Type, object> made)
    {
        made.TryAdd(view.GetType(), view);
        foreach (FieldInfo f in InitScene.SerializedFields(view.GetType()))
        {
            Type element = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
            if (element == typeof(Twitchy.TwitchyAnimation)) element = typeof(Twitchy.TwitchyAnimationController);
            if (element != typeof(GameObject) && element != typeof(Sprite) && (!typeof(Component).IsAssignableFrom(element) || element.IsAbstract || element.Assembly == typeof(Component).Assembly)) continue;
            Array items = f.GetValue(view) as Array;
            if (items != null && items.Length > 0)
            {
                foreach (object item in items) if (item is Component c) Widgets(c, made);
                continue;
            }
            if (!f.FieldType.IsArray && f.GetValue(view) as UnityEngine.Object != null) continue;
            object blank;
            if (!made.TryGetValue(element, out blank))
            {
                if (element == typeof(GameObject)) { GameObject go = new GameObject(f.Name); go.transform.SetParent(view.transform); blank = go; }
                else if (element == typeof(Sprite)) blank = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
                else blank = typeof(RaceTests).GetMethod("BlankWidgets", BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(element).Invoke(null, new object[] { view.transform, made });
                made[element] = blank;
            }
            if (!f.FieldType.IsArray) { f.SetValue(view, blank); continue; }
            items = Array.CreateInstance(f.FieldType.GetElementType(), 4);
            for (int i = 0; i < 4; i++) items.SetValue(blank, i);
            f.SetValue(view, items);
        }
    }

    /// <summary>A blank T (InitScene.Blank) with its widgets blank.</summary>
    static T BlankWidgets<T>(Transform parent, Dictionary<Type, object> made) where T : Component { return InitScene.Blank<T>(parent, v => Widgets(v, made)); }

    /// <summary>
    /// The race scene's parts that RaceManager's serialized fields hold, as the scene wires them
    /// (blank art): the track builder with a blank prefab for each track part type and its camera,
    /// the car model prefab, the environment holder and the engine sounds; and the race's view.
    /// </summary>
    RaceManager RaceScene(out RaceStatusPanelView view)
    {
        Transform prefabs = Make("prefabs").transform;
        prefabs.gameObject.SetActive(false);
        GameObject scene = Make("RaceScene");
        scene.SetActive(false);
        RaceManager race = scene.AddComponent<RaceManager>();
        TrackBuilder builder = InitScene.Blank<TrackBuilder>(scene.transform);
        builder.partsPrefabs = new GameObject[Enum.GetValues(typeof(TrackPartsType)).Length];
        for (int i = 0; i < builder.partsPrefabs.Length; i++)
        {
            builder.partsPrefabs[i] = new GameObject(((TrackPartsType)i).ToString());
            builder.partsPrefabs[i].transform.SetParent(prefabs);
        }
        builder.cameraConroller = InitScene.Blank<RaceCameraConroller>(scene.transform, c => {
            c.cameraPointPrefab = InitScene.Blank<CameraPoint>(prefabs);
            c.startCamPoint = InitScene.Blank<CameraPoint>(c.transform);
            c.failCamPoint = InitScene.Blank<CameraPoint>(c.transform);
            c.cameraPoints = new List<CameraPoint>();
        });
        InitScene.SetSerialized(race, "trackBuilder", builder);
        ModelCar model = CarModel();
        model.transform.SetParent(prefabs);
        InitScene.SetSerialized(race, "carModelPrefab", model);
        InitScene.SetSerialized(race, "environmentHolder", new GameObject("Environment").transform);
        foreach (string clip in new[] { "carOn", "carLoop", "carOff" }) InitScene.SetSerialized(race, clip, new AudioClip());
        InitScene.SetSerialized(race, "carSfxClips", new AudioClip[0]);
        InitScene.SetSerialized(race, "lightMapShader", new Shader());
        scene.SetActive(true);
        view = BlankWidgets<RaceStatusPanelView>(scene.transform, new Dictionary<Type, object>());
        // The start button's image, its target graphic.
        UnityEngine.UI.Button start = (UnityEngine.UI.Button)typeof(RaceStatusPanelView).GetField("startBtn", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view);
        start.image = start.gameObject.AddComponent<UnityEngine.UI.Image>();
        return race;
    }

    /// <summary>What the race reports when it ends (RaceManager.onEndRace).</summary>
    class Result
    {
        public bool win;
        public int stars;
        public float time;
        public int score;
    }

    /// <summary>
    /// A story stage started as LoadInGameAction and InGameAction run it: the player's car (in slot playerSlot)
    /// against the stage's opponents, each with the race battery, loaded by RaceManager from the stage's rules, its
    /// view set up and counted down with the auto start; each end the race reports goes to ended.
    /// </summary>
    RaceManager StartStage(string stageId, RaceCarData player, int playerSlot, Action<Result> ended, out RaceStatusPanelView view)
    {
        Dictionary<string, object> stage = GameDataManager.StageDataManager.GetStoryStage(stageId);
        List<RaceCarData> cars = new List<RaceCarData> { player };
        foreach (object enemy in (List<object>)stage["enemy_id"])
        {
            RaceCarData enemyData = GameDataManager.StageDataManager.GetEnemyRaceCarData((string)enemy);
            enemyData.partsDict.Add(EditablePartTypeEnum.battery, new BatteryData(parts.GetPartsDict("E0001")));
            cars.Add(enemyData);
        }
        RaceManager race = RaceScene(out view);
        // The opponents' dash at the start and the stability rolls come from one seed.
        UnityEngine.Random.InitState(7);
        race.onEndRace = (win, stars, time, score) => ended(new Result { win = win, stars = stars, time = time, score = score });
        bool loaded = false;
        race.Load(RaceMode.STORY, 1, stage, cars, playerSlot, (progress, step) => loaded = progress >= 1);
        Assert.True(PlayerLoop.RunUntil(() => loaded, 1000));
        race.SetupView(view, race.ReadyToCountDown);
        return race;
    }

    /// <summary>A story stage raced from the first slot until the race reports its end.</summary>
    Result RaceStage(string stageId, RaceCarData player)
    {
        Result result = null;
        RaceStatusPanelView view;
        RaceManager race = StartStage(stageId, player, 0, ended => result = ended, out view);
        Assert.True(PlayerLoop.RunUntil(() => result != null, 20000));
        UnityEngine.Object.DestroyImmediate(race.gameObject);
        return result;
    }

    [Fact]
    public void StageRaceResultFollowsTheStageRules()
    {
        // a1s01 (win_opponent, en_01): the start pack car finishes first, under star_time (45 s)
        // and above star_score (6000): won, three stars.
        Result ahead = RaceStage("a1s01", StartPackCar());
        Assert.True(ahead.win);
        Assert.InRange(ahead.time, 0, 45000);
        Assert.True(ahead.score > 6000);
        Assert.Equal(3, ahead.stars);

        // a1s02 adds en_02, its parts upgraded: the car finishes in the same time, behind it: lost.
        Result behind = RaceStage("a1s02", StartPackCar());
        Assert.Equal(ahead.time, behind.time);
        Assert.False(behind.win);
        Assert.Equal(0, behind.stars);

        // a1s03 (time_attack, 60 s): won; under star_time (40 s), not above star_score (8000): two stars.
        Result timed = RaceStage("a1s03", StartPackCar());
        Assert.True(timed.win);
        Assert.InRange(timed.time, 0, 40000);
        Assert.InRange(timed.score, 0, 8000);
        Assert.Equal(2, timed.stars);

        // A stability decay mod of 19 on the chassis (twenty times the car's own 1) throws the car
        // off in a turn: the race is lost.
        RaceCarData shaky = StartPackCar();
        Mod(shaky, ModAttributeType.stabDecRate, 19);
        Result thrownOff = RaceStage("a1s01", shaky);
        Assert.True(thrownOff.time < ahead.time);
        Assert.False(thrownOff.win);
        Assert.Equal(0, thrownOff.stars);
    }

    [Fact]
    public void ARepeatedRaceKeepsTheTracksLapsAndThePlayersCar()
    {
        // a1s01 with the player's car in the second slot, as a ranked race on the other lane loads it.
        List<bool> wins = new List<bool>();
        RaceStatusPanelView view;
        RaceManager race = StartStage("a1s01", StartPackCar(), 1, result => wins.Add(result.win), out view);
        Assert.True(PlayerLoop.RunUntil(() => wins.Count == 1, 20000));

        // The result's repeat button: the track's three laps, no car at the goal, the view and the result still
        // follow the player's car (the second), and it wins again.
        view.OnClickRepeatRace();
        Assert.Equal(3, view.TotalLap);
        CarStatusController[] cars = (CarStatusController[])typeof(RaceManager).GetField("carStatus", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(race);
        Assert.All(cars, car => Assert.False(car.Goal));
        Assert.Equal(1, typeof(RaceManager).GetField("playerCarIdx", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(race));
        Assert.True(PlayerLoop.RunUntil(() => wins.Count == 2, 20000));
        Assert.Equal(new[] { true, true }, wins);
        UnityEngine.Object.DestroyImmediate(race.gameObject);
    }

    /// <summary>A mod slot on the car's chassis that adds value to the attribute.</summary>
    static void Mod(RaceCarData car, ModAttributeType type, float value)
    {
        car.partsDict[EditablePartTypeEnum.chassis].modSlots = new[] { new ModSlotData { type = ModSlotType.sta, value = 2, count = 1,
            attributes = new[] { new ModAttributeData { type = type, valueType = global::ValueType.value, value = value } } } };
    }

    [Fact]
    public void StartPackCarGetsItsFiguresFromItsParts()
    {
        CarSpecs specs = new CarSpecs(StartPackCar(), factors);

        // Wheel wh_01 (radius 11) with tire tr_01 (4 thick): r = 0.015 m; motor m_01: 14000 rpm,
        // torque 2; gearset gr_01: ratio 4.
        // Speed: 0.015 * 14000 / 4 * 0.10472 * 3.6 = 19.792 km/h, to 2 places 19.79.
        Assert.Equal(19.79f, specs.CarSpeed(), 3);
        // Drive force: 2 / 1000 * 4 / 0.015 = 0.5333, to 2 places 0.53, times 1000.
        Assert.Equal(530f, specs.CarDriveForce(), 3);
        // Weight: body 18 + chassis 30 + motor 17 + gearset 4 + wheel 8 + tire 8 + stays 4, 3, 4
        // + rollers 2, 2, 2 + battery 46 = 148 g.
        Assert.Equal(148f, specs.CarWeight(), 3);
        // Rollers rr_01, rr_01, rr_02 (anti-resistance 250, 250, 300; angle 0): all three set
        // (ALL) and, front size S+S against rear M+S, set for stability (Stable). With the maximum
        // 1000: straight (1000 - 800/3) * 1.1 * 1.15 - 800/3 = 661.0; corner (1000 - 550/2) * 1.15
        // - 800/3 = 567.083; in-car 2000 - (gearset 300 + chassis 300) = 1400.
        // 4 * 1000 - 661.0 - 567.083 - 1400 = 1371.917.
        Assert.Equal(1371.917f, specs.CarTotalAntiRes(), 0.01f);
        // Stability: rollers 120 + 120 + 150 = 390, * 1.1 (ALL) * 1.2 (Stable) = 514.8, * 0.001,
        // shown * 1000 and cut to 514.
        Assert.Equal(514, specs.CarStability());
    }

    [Fact]
    public void StartPackCarRunsTheLanesToTheGoal()
    {
        Track track = LoadTrack();
        CarSpecs specs = new CarSpecs(StartPackCar(), factors);

        Run run = Race(track, specs)[0];

        // Three lanes, three laps: laps 2 and 3 begin at the lane's LapEnd points, and the goal
        // reports one more than the laps run, as CarStatusController counts it.
        Assert.Equal(3, track.lanesData.numOfLanes);
        Assert.Equal(new List<int> { 2, 3 }, run.lapEnds);
        Assert.Equal(4, run.goalLap);
        Assert.True(float.IsPositiveInfinity(run.failTime));
        // No car covers the race distance faster than at its top speed all the way: the track
        // moves a car 2 units a second for each km/h.
        float fastest = track.CountPathLength() / (specs.CarSpeed() * 2) * 1000;
        Assert.InRange(run.goalTime, fastest, 60000f);
    }

    [Fact]
    public void CarWithAWeakerMotorFinishesLater()
    {
        Track track = LoadTrack();
        // m_01 (14000 rpm, torque 2.0) against m_03 (15500 rpm, torque 2.6), the rest the same.
        CarSpecs weaker = new CarSpecs(StartPackCar(), factors);
        CarSpecs stronger = new CarSpecs(StartPackCar("m_03"), factors);

        List<Run> runs = Race(track, weaker, stronger);

        Assert.Equal(4, runs[0].goalLap);
        Assert.Equal(4, runs[1].goalLap);
        Assert.True(runs[0].goalTime > runs[1].goalTime);
    }

    [Fact]
    public void CarThatLosesItsStabilityIsThrownOffTheTrackAndFails()
    {
        Track track = LoadTrack();
        float[] failTimes = new float[2];
        for (int attempt = 0; attempt < 2; attempt++)
        {
            CarSpecs specs = new CarSpecs(StartPackCar(), factors);
            // Its stability drains twenty times as fast in the turns: at the next corner point the
            // dice is rolled against the low bands' fail rates, a failed roll throws the car into a
            // jump, and it flies straight on while the turn bends away.
            specs.stabDecRate *= 20;
            UnityEngine.Random.InitState(7);

            Run run = Race(track, specs)[0];

            Assert.False(float.IsPositiveInfinity(run.failTime));
            Assert.Equal(0, run.goalLap);
            failTimes[attempt] = run.failTime;
        }
        // The same seed repeats the same race.
        Assert.Equal(failTimes[0], failTimes[1]);
    }

    [Fact]
    public void CornerStabilityAndTheSafeSegmentModKeepTheCarSafer()
    {
        Track track = LoadTrack();
        // Both drain their stability three times as fast in the turns, where the corner stability
        // is added back: with twice as much, the car keeps more of it (in the safe band, no roll fails).
        CarSpecs plain = new CarSpecs(StartPackCar(), factors);
        CarSpecs steady = new CarSpecs(StartPackCar(), factors);
        plain.stabDecRate *= 3;
        steady.stabDecRate *= 3;
        steady.cornerStability *= 2;
        Assert.True(Race(track, steady)[0].lowestStability > Race(track, plain)[0].lowestStability);

        // The bands from RaceData (safe 0.5, normal 0.3, danger 0.2) stay as they are without a mod;
        // a safe-segment mod of 0.25 makes the safe band 0.75 / 1.25 = 0.6 and the danger band 0.16.
        RaceCarData modded = StartPackCar();
        Mod(modded, ModAttributeType.stabSegmentSafe, 0.25f);
        CarSpecs safer = new CarSpecs(modded, factors);
        Assert.Equal(0.5f, plain.stabSegments[0], 5);
        Assert.Equal(0.6f, safer.stabSegments[0], 5);
        Assert.Equal(0.16f, safer.stabSegments[2], 5);
    }

    [Fact]
    public void CarMovementReportsTheSegmentThatHoldsTheCar()
    {
        Track track = LoadTrack();
        for (int lane = 0; lane < track.lanesData.numOfLanes; lane++)
        {
            // Where each segment of the lane begins, and the lane's length, from its points.
            Vector3[] points = track.GetLanePositionArray(lane);
            float[] starts = new float[points.Length];
            for (int i = 1; i < points.Length; i++) starts[i] = starts[i - 1] + (points[i] - points[i - 1]).magnitude;
            float length = starts[points.Length - 1];

            CarMovement move = Make("CarMovement").AddComponent<CarMovement>();
            move.Init(lane, track, factors.OFF_TRACK_DIS, factors.GRAVITY);
            move.StartMove();
            // A fast car (40 km/h) at the race's fourfold speed-up (0.08 s a step) moves 6.4 units a
            // step, more than the turns' shorter segments.
            move.Speed = 40;
            int steps = 0;
            move.onMove += pIdx => {
                // Progress is the share of the lap; CarMovement places the car at that share of its lane.
                if (move.Progress >= 1) return;
                float distance = move.Progress * length;
                Assert.InRange(distance, starts[pIdx] - 0.001f, starts[pIdx + 1] + 0.001f);
                steps++;
            };
            while (move.Progress < 1) move.UpdateMove(0.08f);
            Assert.True(steps > points.Length);
        }
    }

    [Fact]
    public void Mini4WDStepsFromRest()
    {
        CarSpecs specs = new CarSpecs(StartPackCar(), factors);
        Mini4WD car = Make("Mini4WD").AddComponent<Mini4WD>();
        car.Init(specs, GameDataManager.PartsDataManager.engineCurves[0], factors);
        car.PowerOn();

        // At rest the motor gives its full torque: 2 / 1000 * 1.05 (the battery's first stage, full
        // above 60 %) = 0.0021; drive force 0.0021 * 4 / 0.015 = 0.56 N, and nothing resists yet.
        // a = 0.56 / 0.148 = 3.78378 m/s2, v = 0.02 * a = 0.0756757 m/s = 0.272432 km/h.
        car.DoPhysics(0.02f);
        Assert.Equal(0.272432f, car.ResultSpeed, 4);
        // Energy 400 * 3600 = 1440000, drained by 60 * 100 / 0.7 a second: 171.4286 in the step.
        Assert.Equal(1f - 171.4286f / 1440000f, car.CurrentEnergyPercent, 6);

        // Second step: the motor turns at v / r / 0.10472 * 4 = 192.70 rpm, so the torque falls to
        // 2 * (1 - 0.019270 / 1.4) / 1000 * 1.05 = 0.0020711, plus the wheels' inertia 0.016 *
        // 0.015 / 2 * a = 0.00045405: drive force 0.0025252 * 4 / 0.015 = 0.67338 N. Against it:
        // rolling (0.005 + 0.02) * v = 0.0018919, air v^2 * 0.00171 * 1.2 = 0.0000118, inertia
        // 0.148 * a = 0.56, straight and in-car (0.00661 + 0.014) * v = 0.0015597: 0.56346 N.
        // a = (0.67338 - 0.56346) / 0.148 = 0.74270, v = 0.0756757 + 0.0148540 = 0.0905297 m/s.
        car.DoPhysics(0.02f);
        Assert.Equal(0.0905297f * 3.6f, car.ResultSpeed, 3);

        // Stability lost while steering comes back on the straight at its rate, the same in each step.
        car.Steerangle = 0.5f;
        for (int i = 0; i < 25; i++) car.DoPhysics(0.02f);
        car.Straight();
        float before = car.Stability;
        car.DoPhysics(0.02f);
        float first = car.Stability - before;
        car.DoPhysics(0.02f);
        Assert.True(first > 0);
        Assert.InRange((car.Stability - before - first) / first, 0.95f, 1.05f);
    }
}
