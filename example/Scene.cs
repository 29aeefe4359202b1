// Stands in for the engine loading the game scene: builds its objects in code, wires them, activates them and runs the first frame.
using System.Collections.Generic;
using EVP;
using UnityEngine;
using UnityEngine.Audio;
using UnityStandardAssets.ImageEffects;

public static class Scene
{
    /// <summary>
    /// Titles, Descriptions, Tasks and Spawns are all indexed by level number, 0 to 2.
    /// </summary>
    static readonly string[] Titles = { "Joyride", "Double Trouble", "Most Wanted" };
    static readonly string[] Descriptions = {
        "Two suspects stole cars downtown. Stop at least one of them before they get away!",
        "Two bank robbers are fleeing in separate cars. Stop them both!",
        "Suspect #2 is the one we want. Stop them; the other is optional." };
    static readonly string[] Tasks = { "Stop any suspect", "Stop all suspects", "Stop suspect #2" };
    static readonly Vector3[] Spawns = { new Vector3(0, 0, 0), new Vector3(300, 0, -300), new Vector3(-300, 0, 300) };

    public static void Build()
    {
        // Each name's index is its layer number, so "Road" is layer 8, and the empty entries keep
        // later names in place.
        LayerMask.LayerNames = new[] { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Road" };
        int Road = LayerMask.NameToLayer("Road");

        GameObject Root = new GameObject("Scene");
        // The root stays inactive until the end of Build, so no component under it wakes before
        // every reference is wired.
        Root.SetActive(false);
        Transform R = Root.transform;
        // Prefabs is created inactive, so templates placed under it never wake themselves.
        Transform Prefabs = Make("Prefabs", R, false).transform;

        // Managers (LevelManager first: the others' Awake and OnEnable may read it)
        Transform Mg = Make("Managers", R).transform;
        LevelManager LM = Add<LevelManager>("LevelManager", Mg);
        GameManager GM = Add<GameManager>("GameManager", Mg);
        ScreenManager SM = Add<ScreenManager>("ScreenManager", Mg);
        SoundManager Snd = Add<SoundManager>("SoundManager", Mg);
        Add<SaveDataManager>("SaveDataManager", Mg);
        CameraManager CM = Add<CameraManager>("CameraManager", Mg);
        MessagePopupManager MP = Add<MessagePopupManager>("MessagePopupManager", Mg);
        IngameMessageManager IMM = Add<IngameMessageManager>("IngameMessageManager", Mg);
        IngameLabelManager ILM = Add<IngameLabelManager>("IngameLabelManager", Mg);
        Add<InputManager>("InputManager", Mg);
        Add<AccelerometerManager>("AccelerometerManager", Mg);
        SuspectBarManager SB = Add<SuspectBarManager>("SuspectBarManager", Mg);
        WeaponManager WM = Add<WeaponManager>("WeaponManager", Mg);
        MinimapManager MM = Add<MinimapManager>("MinimapManager", Mg);
        Add<AdMob_Manager>("AdMob_Manager", Mg);
        Add<IAS_Manager>("IAS_Manager", Mg);
        GM.MainAudioMixer = new AudioMixer();
        // One AudioSource is added per SoundList value, in enum order and named after the value.
        // Show lists these by name alone.
        foreach (SoundManager.SoundList S in System.Enum.GetValues(typeof(SoundManager.SoundList)))
        {
            Snd.Sounds.Add(Add<AudioSource>(S.ToString(), Snd.transform));
        }

        // Cameras
        Transform Cams = Make("Cameras", R).transform;
        // The main camera starts 20 up and 30 back from the origin. Its water level of -1 matches
        // the pool's water level described for the ground below.
        CM.MainCamera = Add<Camera>("MainCamera", Cams, new Vector3(0, 20, -30));
        CM.MainCamera.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        CM.MainCamera.gameObject.AddComponent<WaterDetectionHandler>().WaterLevel = -1;
        CM.CameraNoiseEffect = CM.MainCamera.gameObject.AddComponent<NoiseAndScratches>();
        CM.CameraGrayscaleEffect = CM.MainCamera.gameObject.AddComponent<Grayscale>();
        CM.SkyboxCamera = Add<Camera>("SkyboxCamera", Cams);
        CM.UICamera = Add<Camera>("UICamera", Cams);
        CM.MinimapCamera = Add<Camera>("MinimapCamera", Cams);

        // Screens, one per ScreenType, all active so that every Awake runs; GameManager.Start shows the menu
        Transform UI = Make("UI", R).transform;
        // Sc maps each ScreenType to its screen, and SM.Screens receives the screens in enum
        // order.
        Dictionary<ScreenManager.ScreenType, Transform> Sc = new Dictionary<ScreenManager.ScreenType, Transform>();
        foreach (ScreenManager.ScreenType T in System.Enum.GetValues(typeof(ScreenManager.ScreenType)))
        {
            GameObject S = Make(T.ToString(), UI);
            SM.Screens.Add(S);
            Sc[T] = S.transform;
        }

        Transform Menu = Sc[ScreenManager.ScreenType.Menu];
        Label("Title", Menu, "Project Chopper 2");
        Buttons(Menu, ButtonHandler.ButtonType.GoLevelSelect, ButtonHandler.ButtonType.PlayFreeFlight, ButtonHandler.ButtonType.MoreGames);

        Transform Select = Sc[ScreenManager.ScreenType.LevelSelect];
        Label("Title", Select, "Select a mission");
        // Three GoBrief buttons carry LevelID 0, 1 and 2. Each frame, LevelButtonData switches a
        // button to LevelLocked while its level is not unlocked.
        for (int i = 0; i < 3; i++)
        {
            GameObject B = Make("Level" + (i + 1), Select);
            B.AddComponent<ButtonHandler>().ButtonActionType = ButtonHandler.ButtonType.GoBrief;
            B.AddComponent<LevelButtonData>().LevelID = i;
        }
        Buttons(Select, ButtonHandler.ButtonType.LevelComingSoon, ButtonHandler.ButtonType.GoMainMenu);

        Transform Brief = Sc[ScreenManager.ScreenType.Brief];
        // The brief labels start empty, and references to them are handed to LevelManager.
        LM.BriefTitle = Label("BriefTitle", Brief);
        LM.BriefDescription = Label("BriefDescription", Brief);
        Buttons(Brief, ButtonHandler.ButtonType.DebugMissionAccept, ButtonHandler.ButtonType.GoLevelSelect);

        Transform Controls = Sc[ScreenManager.ScreenType.ControlSelect];
        Label("Title", Controls, "Choose your controls");
        Buttons(Controls, ButtonHandler.ButtonType.SelectJoystickControls, ButtonHandler.ButtonType.SelectTiltControls);

        Label("Title", Sc[ScreenManager.ScreenType.Loading], "Loading...");

        Transform Cut = Sc[ScreenManager.ScreenType.Cutscene];
        // The cutscene labels start empty, each with a display component attached.
        Label("CamTopLeft", Cut).gameObject.AddComponent<DisplayCamTopLeftOnEnable>();
        Label("CamTime", Cut).gameObject.AddComponent<DisplayCameraTimeInfo>();
        Label("CamTask", Cut).gameObject.AddComponent<DisplayTaskOnEnable>();

        Transform Ing = Sc[ScreenManager.ScreenType.Ingame];
        Buttons(Ing, ButtonHandler.ButtonType.ToggleWings, ButtonHandler.ButtonType.ToggleJetEngines, ButtonHandler.ButtonType.NextCameraAngle,
            ButtonHandler.ButtonType.ToggleSirenStinger);
        // The FireMissile button is the only one set to the OnRelease event type; every other
        // button keeps its default.
        Button(Ing, ButtonHandler.ButtonType.FireMissile).ButtonEventType = ButtonHandler.EventType.OnRelease;
        Buttons(Ing, ButtonHandler.ButtonType.FireBullet, ButtonHandler.ButtonType.FlipVehicle, ButtonHandler.ButtonType.PauseGame);
        LM.MissionEndButton = Button(Ing, ButtonHandler.ButtonType.EndMission).gameObject;
        // Game's stick command drives this object, and Thumb is the child whose position becomes
        // the axes.
        GM.JoystickObj = Make("Joystick", Ing);
        GM.JoystickObj.AddComponent<Joystick_NGUI>().Thumb = Make("Thumb", GM.JoystickObj.transform).transform;
        LM.SirenStateLabel = Label("SirenState", Ing);
        // This is the first label in Labels, index 0, which matches LabelType.Task in UpdateLabel.
        ILM.Labels.Add(Label("Task", Ing));
        // IngameMessageManager.Awake hides this label, so it stays hidden until a message is
        // shown.
        IMM.MessageLabel = Label("Message", Ing);
        WM.MissileLabel = Label("Missiles", Ing);
        WM.BulletLabel = Label("Bullets", Ing);
        SB.BarsContainer = Make("SuspectBars", Ing);
        LM.Suspect1GPSHandler = GPS(Ing, 1);
        LM.Suspect2GPSHandler = GPS(Ing, 2);
        // One health label is made for each of the two suspects, under the bars container.
        for (int i = 1; i <= 2; i++)
        {
            SB.HealthLabels.Add(Label("Suspect" + i + "Health", SB.BarsContainer.transform));
        }
        // Game.Walk lists the markers under this container in place of its children.
        MM.MarkerContainer = Make("Minimap", Ing).transform;
        GameObject Marker = Make("Marker", Prefabs);
        Marker.AddComponent<UISprite>();
        MM.MarkerTemplate = Marker;
        // The underwater overlay starts inactive.
        CM.UnderwaterUIOverlay = Make("UnderwaterOverlay", Ing, false);

        Transform Pause = Sc[ScreenManager.ScreenType.Pause];
        Label("Title", Pause, "Paused");
        Buttons(Pause, ButtonHandler.ButtonType.UnPauseGame, ButtonHandler.ButtonType.RetryMission, ButtonHandler.ButtonType.ChangeControls, ButtonHandler.ButtonType.GoMainMenu);
        Transform Pass = Sc[ScreenManager.ScreenType.Pass];
        Label("Title", Pass, "Mission complete!");
        Buttons(Pass, ButtonHandler.ButtonType.NextLevel, ButtonHandler.ButtonType.RetryMission, ButtonHandler.ButtonType.GoMainMenu);
        Transform Fail = Sc[ScreenManager.ScreenType.Fail];
        Label("Title", Fail, "Mission failed!");
        Buttons(Fail, ButtonHandler.ButtonType.RetryMission, ButtonHandler.ButtonType.SkipLevel, ButtonHandler.ButtonType.GoMainMenu);
        Transform Back = Sc[ScreenManager.ScreenType.Backscreen];
        Label("Title", Back, "Leaving already?");
        Buttons(Back, ButtonHandler.ButtonType.BackscreenResume, ButtonHandler.ButtonType.BackscreenRate, ButtonHandler.ButtonType.MoreGames, ButtonHandler.ButtonType.BackscreenQuit);

        // The popup, over the screens
        MP.Container = Make("Popup", UI, false);
        Transform Pop = MP.Container.transform;
        MP.TitleLabel = Label("PopupTitle", Pop);
        MP.BodyLabel = Label("PopupBody", Pop);
        MP.YesContainer = Make("Yes", Pop);
        MP.YesLabel = Label("YesLabel", MP.YesContainer.transform);
        Buttons(MP.YesContainer.transform, ButtonHandler.ButtonType.PopupMessageYesButton);
        MP.NoContainer = Make("No", Pop);
        MP.NoLabel = Label("NoLabel", MP.NoContainer.transform);
        Buttons(MP.NoContainer.transform, ButtonHandler.ButtonType.PopupMessageNoButton);
        MP.OkContainer = Make("Ok", Pop);
        MP.OkLabel = Label("OkLabel", MP.OkContainer.transform);
        // The Ok button uses PopupMessageYesButton as well, so "tap PopupMessageYesButton" presses
        // whichever visible one is found first.
        Buttons(MP.OkContainer.transform, ButtonHandler.ButtonType.PopupMessageYesButton);

        // Ground: Road boxes 8 m deep with their top at y = 0 over -1500..1500, but for a pool (water level -1) 80 m ahead of the
        // first level's spawn; bedrock beneath all, so that a car in the pool comes to rest
        Transform World = Make("World", R).transform;
        // South covers z -1500..80 and North covers 140..1500; West and East fill z 80..140 except
        // x -30..30. This leaves a 60 by 60 m gap as the pool. For South, Box centres the collider
        // at (0, -4, -710) with size (3000, 8, 1580).
        Box(World, "Ground South", -1500, 1500, -1500, 80, 0, Road);
        Box(World, "Ground North", -1500, 1500, 140, 1500, 0, Road);
        Box(World, "Ground West", -1500, -30, 80, 140, 0, Road);
        Box(World, "Ground East", 30, 1500, 80, 140, 0, Road);
        // Bedrock has its top at -8, level with the road boxes' bottoms, so it forms the pool
        // floor. It is on layer 0 and so is left untagged.
        Box(World, "Bedrock", -1500, 1500, -1500, 1500, -8, 0);
        // The sky traffic object sits 150 up, over the centre of the map.
        Add<SkyTrafficManager>("SkyTraffic", World, new Vector3(0, 150, 0));

        // The player's car, active so that its Awake runs (LevelManager.Start puts it away)
        GameObject Car = Make("PlayerCar", World);
        FlightHandler PF = Vehicle(Car);
        PF.WindSource = Add<AudioSource>("WindSource", Car.transform);
        Car.AddComponent<WaterCollisionHandler>().WaterLevel = -5;
        LM.PlayerSirenHandler = Car.AddComponent<SirenHandler>();
        // The red and blue siren lights start inactive, on either side of the roof.
        LM.PlayerSirenHandler.SirenLights.Add(Make("SirenRed", Car.transform, false, new Vector3(-0.4f, 1.6f, 0)));
        LM.PlayerSirenHandler.SirenLights.Add(Make("SirenBlue", Car.transform, false, new Vector3(0.4f, 1.6f, 0)));
        LM.PlayerFlightHandler = PF;
        CM.PlayerCar = Car.transform;
        CM.PlayerCarFirstPerson = Make("FirstPerson", Car.transform, true, new Vector3(0, 1.2f, 0.3f)).transform;

        // The suspects' car
        GameObject AI = Make("SuspectCar", Prefabs);
        Vehicle(AI);
        AIController AIC = AI.AddComponent<AIController>();
        AIC.NavAgent = AI.AddComponent<NavMeshAgent>();
        AIC.SmokeParticles = Add<ParticleSystem>("Smoke", AI.transform, new Vector3(0, 1, 1.5f));
        AIC.FireParticles = Add<ParticleSystem>("Fire", AI.transform, new Vector3(0, 1, 1.5f));
        // The mask has only the Road bit set, 1 << 8 = 256.
        AIC.AvoidLayers = 1 << Road;
        LM.AICarTemplate.Add(AI);

        // Levels, one per LevelType, two suspects each
        for (int i = 0; i < 3; i++)
        {
            LevelDataStorage L = new LevelDataStorage();
            L.LevelTitle = Titles[i];
            L.LevelDescription = Descriptions[i];
            // The level number is cast straight to LevelTypes, so the enum needs at least three
            // values.
            L.LevelType = (LevelManager.LevelTypes)i;
            L.RequiredSuspectID = 1;
            L.PlayerSpawnTransform = Make("Level" + (i + 1) + "Spawn", World, true, Spawns[i]).transform;
            for (int s = 0; s < 2; s++)
            {
                SuspectDataStorage Sus = new SuspectDataStorage();
                // Suspects start 40 m to either side and 30 m ahead of the spawn. For the second
                // level, whose spawn is (300, 0, -300), they start at (260, 0, -270) and (340, 0,
                // -270).
                Sus.CarPositionTemplate = Make("Level" + (i + 1) + "Suspect" + (s + 1), World, true, Spawns[i] + new Vector3(s == 0 ? -40 : 40, 0, 30)).transform;
                L.SuspectVehicles.Add(Sus);
            }
            // Each level's container starts inactive, with its CCTV camera 15 up and 20 behind
            // that level's spawn.
            L.Container = Make("Level" + (i + 1) + "Container", World, false);
            L.CCTV = Add<CCTVHandler>("CCTV", L.Container.transform, Spawns[i] + new Vector3(0, 15, -20));
            L.TotalMissiles = 2;
            L.TotalBullets = 10;
            L.CutsceneTime = 3;
            // For the first level this gives "CAM 01 - JOYRIDE".
            L.CutsceneTopLeftText = "CAM 0" + (i + 1) + " - " + Titles[i].ToUpper();
            L.Task = Tasks[i];
            LM.LevelData.Add(L);
        }

        // Activating the root wakes every component at once, after all references are set. The
        // first frame then runs the Start methods.
        Root.SetActive(true);
        Engine.RunFrame();
    }

    /// <summary>
    /// The player car and the suspect template share this setup. The wings start inactive, and a
    /// jet particle system sits on each side at the rear.
    /// </summary>
    static FlightHandler Vehicle(GameObject Car)
    {
        Car.AddComponent<Rigidbody>();
        Car.AddComponent<VehicleController>();
        Car.AddComponent<VehicleDamage>();
        Car.AddComponent<VehicleAudio>();
        WingStateHandler W = Car.AddComponent<WingStateHandler>();
        W.Wings = Make("Wings", Car.transform, false, new Vector3(0, 0.8f, 0));
        W.JetEngineParticlesLeft = Add<ParticleSystem>("JetLeft", Car.transform, new Vector3(-0.5f, 0.6f, -2.2f));
        W.JetEngineParticlesRight = Add<ParticleSystem>("JetRight", Car.transform, new Vector3(0.5f, 0.6f, -2.2f));
        FlightHandler F = Car.AddComponent<FlightHandler>();
        F.NitroLoop = Add<AudioSource>("NitroLoop", Car.transform);
        F.WingHandler = W;
        return F;
    }

    static GPSHandler GPS(Transform Parent, int N)
    {
        // The object is named SuspectNGPS, with an Arrow child and a distance label under it.
        GPSHandler G = Add<GPSHandler>("Suspect" + N + "GPS", Parent);
        G.Arrow = Make("Arrow", G.transform).transform;
        G.DistanceLabel = Label("Suspect" + N + "Distance", G.transform);
        return G;
    }

    static void Box(Transform Parent, string Name, float X0, float X1, float Z0, float Z1, float Top, int Layer)
    {
        // The box is 8 high and centred 4 below Top, so its upper face lies at Top.
        BoxCollider B = Add<BoxCollider>(Name, Parent, new Vector3((X0 + X1) / 2, Top - 4, (Z0 + Z1) / 2));
        B.size = new Vector3(X1 - X0, 8, Z1 - Z0);
        B.gameObject.layer = Layer;
        // Layer 0 gets "Untagged", and any other layer gets the "Road" tag.
        B.gameObject.tag = Layer == 0 ? "Untagged" : "Road";
    }

    static void Buttons(Transform Parent, params ButtonHandler.ButtonType[] Types)
    {
        foreach (ButtonHandler.ButtonType T in Types)
        {
            Button(Parent, T);
        }
    }

    static ButtonHandler Button(Transform Parent, ButtonHandler.ButtonType Type)
    {
        // The button object is named after its type, which is the name Game.Show prints.
        ButtonHandler B = Add<ButtonHandler>(Type.ToString(), Parent);
        B.ButtonActionType = Type;
        return B;
    }

    static UILabel Label(string Name, Transform Parent, string Text = "")
    {
        UILabel L = Add<UILabel>(Name, Parent);
        L.text = Text;
        return L;
    }

    // Parented before any component is added, so that nothing wakes before the whole scene is activated
    static GameObject Make(string Name, Transform Parent, bool Active = true, Vector3 Place = default(Vector3))
    {
        GameObject G = new GameObject(Name);
        G.transform.parent = Parent;
        G.transform.localPosition = Place;
        G.SetActive(Active);
        return G;
    }

    static T Add<T>(string Name, Transform Parent, Vector3 Place = default(Vector3)) where T : Component
    {
        // The new object is active itself but sits under the inactive root, so the added component
        // does not wake until Build activates the root.
        return Make(Name, Parent, true, Place).AddComponent<T>();
    }
}
