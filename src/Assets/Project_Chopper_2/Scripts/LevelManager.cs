/*
 * Runs the level lifecycle. It builds a level from the serialized LevelData entries by spawning or
 * repositioning the suspect vehicles, then hands off to a coroutine that shows the loading screen,
 * may wait on an interstitial ad, and starts the cutscene or free flight. While a level runs,
 * Update sets the minimap zoom from the distance to the furthest suspect. The destroyed and
 * escaped callbacks decide pass or fail according to the level type. CleanupLevel resets shared
 * state before each rebuild, and a CurrentLevel of -1 means no level or free flight.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class LevelManager : MonoBehaviour
{
    #region Enums
    /// <summary>
    /// These are the reasons passed to LevelComplete; the shown code only ever passes
    /// SuspectDestroyed, even when the last suspect escaped.
    /// </summary>
    public enum CompleteReasons
    {
        SuspectCrashedWater,
        SuspectDestroyed,
    }

    /// <summary>
    /// LevelFail handles both of these reasons the same way.
    /// </summary>
    public enum FailureReasons
    {
        SuspectEscaped,
        Hydrolock,
        
    }

    /// <summary>
    /// This is the win rule read by OnSuspectDestroyed and OnSuspectEscaped: AnySuspect needs one
    /// capture, AllSuspects fails on any escape, and CertainSuspect hinges on RequiredSuspectID. An
    /// unlisted value falls into the AllSuspects rules through the default label.
    /// </summary>
    public enum LevelTypes
    {
        AnySuspect,
        AllSuspects,
        CertainSuspect,
    }

    /// <summary>
    /// None stops every siren sound and turns the player siren off; each of the other three maps to
    /// one sound in ChangeSirenType.
    /// </summary>
    public enum SirenTypes
    {
        None,
        Stinger,
        Wail,
        Yelp
    }
    #endregion

    #region Member Variables
    /// <summary>
    /// This is the singleton reference; Awake keeps the first instance that sets it, and later
    /// instances leave it unchanged.
    /// </summary>
    public static LevelManager Instance;

    public FlightHandler PlayerFlightHandler;

    public SirenHandler PlayerSirenHandler;


    public UILabel BriefTitle;

    public UILabel BriefDescription;

    #region GPS Handlers
    /// <summary>
    /// SetupLevel links suspect index 0 to Suspect1GPSHandler and every other suspect index to
    /// Suspect2GPSHandler.
    /// </summary>
    public GPSHandler Suspect1GPSHandler;

    public GPSHandler Suspect2GPSHandler;
    #endregion

    #region Siren Handling
    public UILabel SirenStateLabel;

    /// <summary>
    /// The button is shown only once the level enters the pass-only state, and CleanupLevel hides
    /// it again.
    /// </summary>
    public GameObject MissionEndButton;
    #endregion
    #endregion

    #region Member Functions
    private void Awake()
    {
        Instance = (Instance == null) ? this : Instance;
    }

    private void Start()
    {
        // CurrentLevel is still 0 here, so this full cleanup walks level 0's suspect data before
        // it sets CurrentLevel to -1 and hides the player.
        CleanupLevel(true);

        MinimapManager.Instance.PlayerTransform = PlayerFlightHandler.transform;
        // Registers the player with the minimap and keeps the returned marker ID in
        // PlayerMarkerID.
        PlayerMarkerID = MinimapManager.Instance.CreateMarker(MinimapManager.MarkerType.SelfMarker, PlayerFlightHandler.transform.position, 0, new Vector3(1.0f, 1.3f, 1.0f), Color.yellow, true, false, false, MinimapManager.MarkerStates.Visible, MinimapManager.MarkerSprites.SelfMarker, MinimapManager.MarkerSprites.SelfMarker);
    }

    private void Update()
    {
        // IsInLevel is false after cleanup, completion or failure, so the level timer and the
        // minimap zoom freeze outside active play.
        if (!IsInLevel)
        {
            return;
        }

        TimeInLevel += Time.deltaTime;

        float FurthestSuspectDistance = -1;
        float MinimapZoom = 200;
        // The zoom is the furthest suspect distance divided by 50, then clamped to 0.5..2.5. For
        // example, 75 units gives 1.5, 10 units gives 0.2 which clamps to 0.5, and 500 units gives
        // 10 which clamps to 2.5. With no suspects the distance stays -1, so the zoom clamps to
        // 0.5.
        if (CurrentLevel >= 0)
        {
            for (int i = 0; i < LevelData[CurrentLevel].SuspectVehicles.Count; i++)
            {
                float MyDistance = Vector3.Distance(PlayerFlightHandler.transform.position, LevelData[CurrentLevel].SuspectVehicles[i].SelfTransform.position);
                if (FurthestSuspectDistance < 0 || MyDistance > FurthestSuspectDistance)
                {
                    FurthestSuspectDistance = MyDistance;
                }
            }

            MinimapZoom = FurthestSuspectDistance / 50;
        }
        else
        {
            // Free flight uses 200, which the clamp below reduces to the 2.5 maximum.
            MinimapZoom = 200;
        }

        MinimapManager.Instance.ZoomLevel = Mathf.Clamp(MinimapZoom, 0.5f, 2.5f);
    }



    /// <summary>
    /// Shifts the player, the camera, every suspect of the current level with its jet engine
    /// particles, and the sky traffic root by the same offset, so their relative positions stay the
    /// same. Suspects are skipped while CurrentLevel is negative.
    /// </summary>
    public void SeamlessTeleport(Vector3 MovementAmount)
    {
        PlayerFlightHandler.transform.position += MovementAmount;
        CameraManager.Instance.SeamlessTeleport(MovementAmount);
        for (int i = 0; CurrentLevel >= 0 && i < LevelData[CurrentLevel].SuspectVehicles.Count; i++)
        {
            LevelData[CurrentLevel].SuspectVehicles[i].SelfTransform.position += MovementAmount;
            MoveParticles(LevelData[CurrentLevel].SuspectVehicles[i].SelfFlightHandler.WingHandler.JetEngineParticlesLeft, MovementAmount);
            MoveParticles(LevelData[CurrentLevel].SuspectVehicles[i].SelfFlightHandler.WingHandler.JetEngineParticlesRight, MovementAmount);
        }
        MoveParticles(PlayerFlightHandler.WingHandler.JetEngineParticlesLeft, MovementAmount);
        MoveParticles(PlayerFlightHandler.WingHandler.JetEngineParticlesRight, MovementAmount);

        SkyTrafficManager.Instance.transform.position += MovementAmount;
    }

    /// <summary>
    /// Copies the live particles into an array sized to the current particle count, offsets each
    /// position and writes all of them back, so particles already emitted move along with their
    /// vehicle.
    /// </summary>
    public void MoveParticles(ParticleSystem InParticleSystem, Vector3 MovementAmount)
    {
        ParticleSystem.Particle[] DustParticles = new ParticleSystem.Particle[InParticleSystem.particleCount];
        InParticleSystem.GetParticles(DustParticles);
        for (int i = 0; i < DustParticles.Length; i++)
        {
            DustParticles[i].position += MovementAmount;
        }
        InParticleSystem.SetParticles(DustParticles, DustParticles.Length);
    }


    #region Triggers
    /// <summary>
    /// SuspectID is the suspect's index in the current level's SuspectVehicles, and messages show
    /// it plus one. The destroyed counter is incremented first so that every branch sees the new
    /// total.
    /// </summary>
    public void OnSuspectDestroyed(int SuspectID)
    {
        CurrentTotalSuspectsDestroyed++;
        switch (LevelData[CurrentLevel].LevelType)
        {
            // Example with two suspects: the first capture gives 1 of 2, so the level enters the
            // pass-only state and shows the end-mission button. A second capture, or the other
            // suspect escaping, brings the total to 2 and completes the level.
            case LevelTypes.AnySuspect:
                if (CurrentTotalSuspectsDestroyed >= LevelData[CurrentLevel].SuspectVehicles.Count || CurrentTotalSuspectsDestroyed + CurrentTotalSuspectsEscaped >= LevelData[CurrentLevel].SuspectVehicles.Count)
                {
                    LevelComplete(CompleteReasons.SuspectDestroyed);
                }
                else
                {
                    IngameMessageManager.Instance.ShowMessage("[b]Suspect #" + (SuspectID + 1) + "[/b] has been captured!", 5.0f, 1.0f, false);
                    IngameMessageManager.Instance.ShowMessage("[b]Optional:[/b] stop the other suspect too or tap the [b]end mission button[/b] to end the level now!", 5.0f, 1.0f, false);
                    MissionEndButton.SetActive(true);
                    // While this flag is set, LevelFail turns a failure into a completion, and
                    // LevelQuit records a completion.
                    IsLevelInPassOnlyState = true;
                    IngameLabelManager.Instance.UpdateLabel(IngameLabelManager.LabelType.Task, "[b]Task Complete[/b]");
                }
                break;
            // Unknown level types share the AllSuspects rule: the level completes only when every
            // suspect is captured.
            default:
            case LevelTypes.AllSuspects:
                if (CurrentTotalSuspectsDestroyed >= LevelData[CurrentLevel].SuspectVehicles.Count)
                {
                    LevelComplete(CompleteReasons.SuspectDestroyed);
                }
                else
                {
                    IngameMessageManager.Instance.ShowMessage("[b]Suspect #" + (SuspectID + 1) + "[/b] has been captured!", 5.0f, 1.0f, false);
                    IngameMessageManager.Instance.ShowMessage("Don't let the other suspect get away, stop them too!", 5.0f, 1.0f, false);
                }
                break;
            // The level completes once every suspect is either captured or escaped. Before that,
            // capturing the suspect at RequiredSuspectID moves to the pass-only state, and
            // capturing any other suspect only reports it.
            case LevelTypes.CertainSuspect:
                if (CurrentTotalSuspectsDestroyed + CurrentTotalSuspectsEscaped >= LevelData[CurrentLevel].SuspectVehicles.Count)
                {
                    LevelComplete(CompleteReasons.SuspectDestroyed);
                }
                else if (SuspectID == LevelData[CurrentLevel].RequiredSuspectID)
                {
                    IngameMessageManager.Instance.ShowMessage("[b]Target suspect #" + (SuspectID + 1) + "[/b] has been captured!", 5.0f, 1.0f, false);
                    IngameMessageManager.Instance.ShowMessage("[b]Optional:[/b] stop the other suspect too or tap the [b]end mission button[/b] to end the level now!", 5.0f, 1.0f, false);
                    MissionEndButton.SetActive(true);
                    IsLevelInPassOnlyState = true;
                    IngameLabelManager.Instance.UpdateLabel(IngameLabelManager.LabelType.Task, "[b]Task Complete[/b]");
                }
                else
                {
                    IngameMessageManager.Instance.ShowMessage("[b]Suspect #" + (SuspectID + 1) + "[/b] has been captured but the target suspect is still on the move!", 5.0f, 1.0f, false);
                }

                break;
        }
    }

    /// <summary>
    /// Counts the escape, then applies the level type's rule. In an AllSuspects level any escape
    /// fails at once, and in a CertainSuspect level only the escape of RequiredSuspectID fails.
    /// </summary>
    public void OnSuspectEscaped(int SuspectID)
    {
        CurrentTotalSuspectsEscaped++;
        switch (LevelData[CurrentLevel].LevelType)
        {
            // With two suspects, one escape gives 1 of 2 and only shows a warning, and a second
            // escape fails. If the other suspect was already captured, 1 + 1 reaches 2 and the
            // level completes instead.
            case LevelTypes.AnySuspect:
                if (CurrentTotalSuspectsEscaped >= LevelData[CurrentLevel].SuspectVehicles.Count)
                {
                    LevelFail(FailureReasons.SuspectEscaped);
                }
                else if (CurrentTotalSuspectsDestroyed + CurrentTotalSuspectsEscaped >= LevelData[CurrentLevel].SuspectVehicles.Count)
                {
                    LevelComplete(CompleteReasons.SuspectDestroyed);
                }
                else
                {
                    IngameMessageManager.Instance.ShowMessage("[b]Suspect " + (SuspectID + 1) + "[/b] has escaped!", 5.0f, 1.0f, false);
                    IngameMessageManager.Instance.ShowMessage("Make sure atleast one suspect is captured!", 5.0f, 1.0f, false);
                }
                break;
            default:
            case LevelTypes.AllSuspects:
                LevelFail(FailureReasons.SuspectEscaped);
                break;
            case LevelTypes.CertainSuspect:
                if (SuspectID == LevelData[CurrentLevel].RequiredSuspectID)
                {
                    LevelFail(FailureReasons.SuspectEscaped);
                }
                else
                {
                    IngameMessageManager.Instance.ShowMessage("[b]Suspect #" + (SuspectID + 1) + "[/b] has escaped!", 5.0f, 1.0f, false);
                    IngameMessageManager.Instance.ShowMessage("Make sure the targeted suspect does not escape or you will fail!", 5.0f, 1.0f, false);
                }
                break;
        }
    }
    #endregion
    #endregion

    #region Setup
    /// <summary>
    /// Runtime state properties carry XmlIgnore, so XmlSerializer skips them.
    /// </summary>
    [XmlIgnore]
    public bool IsInLevel { get; set; }

    /// <summary>
    /// This is an index into LevelData; -1 means no level is selected or free flight is active, and
    /// a full cleanup sets it.
    /// </summary>
    [XmlIgnore]
    public int CurrentLevel { get; set; }

    [XmlIgnore]
    public float TimeInLevel { get; set; }

    [XmlIgnore]
    public int CurrentTotalSuspectsDestroyed { get; set; }

    [XmlIgnore]
    public int CurrentTotalSuspectsEscaped { get; set; }

    [XmlIgnore]
    public int PlayerCarID { get; set; }

    /// <summary>
    /// Stores the selection and fills the briefing labels from that level's entry. A negative ID
    /// only stores the value and leaves every label untouched.
    /// </summary>
    public void MarkSelectedLevel(int LevelID)
    {
        CurrentLevel = LevelID;

        if (LevelID < 0)
        {
            return;
        }

        BriefTitle.text = LevelData[LevelID].LevelTitle;
        BriefDescription.text = LevelData[LevelID].LevelDescription;

        IngameLabelManager.Instance.UpdateLabel(IngameLabelManager.LabelType.Task, string.Empty);
    }

    /// <summary>
    /// The property below exposes this same list to XmlSerializer under the element name LevelData.
    /// </summary>
    public List<LevelDataStorage> _LevelData = new List<LevelDataStorage>();
    [XmlArray("LevelData")]
    public List<LevelDataStorage> LevelData
    {
        get { return _LevelData; }
        set { _LevelData = value; }
    }

    // Spawn any cars and do other things to prepare the level
    public void SetupLevel(int LevelID = 0)
    {
        // Briefing labels are refreshed only when the requested level differs, so restarting the
        // same level leaves them as they are.
        if (CurrentLevel != LevelID)
        {
            MarkSelectedLevel(LevelID);
        }

        // If controls have not been chosen yet, the control-select screen is shown and nothing is
        // spawned; CurrentLevel has already been updated by this point.
        if (!SaveDataManager.Instance.PlayerAnalytics.HasSelectedControls)
        {
            ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.ControlSelect, true);
            return;
        }

        IsInLevel = true;
        TimeInLevel = 0;

        CurrentLevel = LevelID;

        // A negative ID means free flight; index 0 is then used only to borrow level 0's player
        // spawn point.
        bool IsFreeFlight = LevelID < 0;
        LevelID = (LevelID < 0) ? 0 : LevelID;


        // This local shadows the LevelData property, which is why the right-hand side uses
        // this.LevelData.
        LevelDataStorage LevelData = this.LevelData[LevelID];

        PlayerFlightHandler.transform.position = LevelData.PlayerSpawnTransform.position;
        PlayerFlightHandler.transform.rotation = LevelData.PlayerSpawnTransform.rotation;
        PlayerFlightHandler.gameObject.SetActive(true);

        if (!IsFreeFlight)
        {
            // A null CCTV look-at target marks cars that have not been spawned. A full cleanup
            // clears it after destroying the cars, so new cars are instantiated here. After a
            // restart's partial cleanup it is still set, so the existing cars are only moved back
            // to their start positions.
            if (LevelData.CCTV.LookAtTransform == null)
            {
                MinimapManager.Instance.ClearMarkers(MinimapManager.MarkerType.Suspect);

                for (int i = 0; i < LevelData.SuspectVehicles.Count; i++)
                {
                    SuspectDataStorage CurrentSuspect = LevelData.SuspectVehicles[i];
                    Transform SpawnTransform = CurrentSuspect.CarPositionTemplate;

                    // VehicleID indexes AICarTemplate, and the car is parented under the level
                    // container so that disabling the container hides it.
                    GameObject SpawnedCar = Instantiate(AICarTemplate[CurrentSuspect.VehicleID], SpawnTransform.position, SpawnTransform.rotation, LevelData.Container.transform);
                    CurrentSuspect.AddVehicle(SpawnedCar);

                    // Suspect 0 gets the first GPS handler and marker icon; every later index
                    // shares the second handler and icon.
                    CurrentSuspect.SelfAIController.LinkedGPSHandler = (i == 0) ? Suspect1GPSHandler : Suspect2GPSHandler;

                    int NewUID = MinimapManager.Instance.CreateMarker(MinimapManager.MarkerType.Suspect, SpawnedCar.transform.position, 0, Vector3.one, Color.white, false, false, false, MinimapManager.MarkerStates.Visible, (i == 0) ? MinimapManager.MarkerSprites.Mission1Icon : MinimapManager.MarkerSprites.Mission2Icon, (i == 0) ? MinimapManager.MarkerSprites.Mission1Icon : MinimapManager.MarkerSprites.Mission2Icon);
                    CurrentSuspect.CurrentMinimapID = NewUID;

                    CurrentSuspect.SelfAIController.LevelDataSuspectID = i;

                    // Each freshly spawned suspect's PlaneForce grows by 40 per level index, so
                    // level 3 adds 120 and level 0 adds nothing. Cars that are only repositioned
                    // on a restart do not get this increase again.
                    CurrentSuspect.SelfFlightHandler.PlaneForce += (CurrentLevel * 40f);
                }

                // For a single-suspect level, only the first GPS handler stays active.
                if (LevelData.SuspectVehicles.Count >= 2)
                {
                    Suspect1GPSHandler.gameObject.SetActive(true);
                    Suspect2GPSHandler.gameObject.SetActive(true);
                }
                else
                {
                    Suspect1GPSHandler.gameObject.SetActive(true);
                    Suspect2GPSHandler.gameObject.SetActive(false);
                }
            }
            else
            {
                for (int i = 0; i < LevelData.SuspectVehicles.Count; i++)
                {
                    SuspectDataStorage CurrentSuspect = LevelData.SuspectVehicles[i];
                    Transform SpawnTransform = CurrentSuspect.CarPositionTemplate;

                    CurrentSuspect.RepositionVehicle(SpawnTransform);
                }
            }

            // Points the CCTV at the first suspect, which also marks the cars as spawned for the
            // next SetupLevel. A level needs at least one suspect for this index to exist.
            LevelData.CCTV.LookAtTransform = LevelData.SuspectVehicles[0].SelfTransform;



            SuspectBarManager.Instance.SetupBars(LevelData.SuspectVehicles);


            WeaponManager.Instance.SetLevelAmmoCounts(LevelData.TotalMissiles, LevelData.TotalBullets);
        }
        else
        {
            MinimapManager.Instance.ClearMarkers(MinimapManager.MarkerType.Suspect);
            Suspect1GPSHandler.gameObject.SetActive(false);
            Suspect2GPSHandler.gameObject.SetActive(false);


            SuspectBarManager.Instance.SetupBars(null);
            // Free flight passes -1 for both ammo counts and null for the suspect bars.
            WeaponManager.Instance.SetLevelAmmoCounts(-1, -1);
        }

        StartCoroutine(SetupLevelCoroutine(IsFreeFlight));
    }

    /// <summary>
    /// Shows the loading screen for at least 0.5 s of real time. It then either waits on an
    /// interstitial or just waits 1 s, before it enables the level and switches the camera and
    /// screen.
    /// </summary>
    IEnumerator SetupLevelCoroutine(bool IsFreeFlight)
    {
        ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Loading, true);
        yield return new WaitForSecondsRealtime(0.5f);
        if (GameManager.Instance.InterstitialWanted)
        {
            AdMob_Manager.Instance.LoadInterstitial(true, false);
            GameManager.Instance.InterstitialWanted = false;

            float TotalWaitTime = 0.0f;
            // Polls every frame while the ad is not ready, is still loading, and the summed frame
            // time is within MaxInterstitialWaitTime. The wait ends early once the ad becomes
            // ready or stops loading.
            while (!AdMob_Manager.Instance.IntIsReady && (AdMob_Manager.Instance.IntIsLoading && TotalWaitTime <= GameManager.Instance.MaxInterstitialWaitTime))
            {
                TotalWaitTime += Time.deltaTime;
                yield return null;
            }

            if (AdMob_Manager.Instance.IntIsReady || AdMob_Manager.Instance.IntWantedVisible == false || AdMob_Manager.Instance.IntIsLoading == false)
            {
                yield return new WaitForEndOfFrame();
                yield return new WaitForSecondsRealtime(0.5f);
            }
        }
        else
        {
            yield return new WaitForSecondsRealtime(1.0f);
        }
        // Any interstitial still pending is cancelled on both paths before play begins.
        AdMob_Manager.Instance.CancelInterstitial();
        AdMob_Manager.Instance.HideBanner(false);

        // Waits through ten end-of-frame yields before enabling the level.
        for (int i = 0; i < 10; i++)
        {
            yield return new WaitForEndOfFrame();
        }


        // Missions start with the cutscene camera and screen; free flight goes straight to the
        // ingame camera and screen.
        if (!IsFreeFlight)
        {
            if (LevelData[CurrentLevel].Container != null)
            {
                LevelData[CurrentLevel].Container.SetActive(true);
            }
            else
            {
                Debug.LogWarning("Level has not been setup with a valid container!");
            }

            CameraManager.Instance.SetCameraMode(CameraManager.CameraMode.Cutscene);
            ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Cutscene, true);
        }
        else
        {
            CameraManager.Instance.SetCameraMode(CameraManager.CameraMode.Ingame);
            ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame, true);
        }

        // Calibration runs last, after the screen change.
        AccelerometerManager.Instance.SetCalibrationAngle();
    }

    // Reset all items in the level so it can be rebuilt
    void CleanupLevel(bool FullCleanup)
    {
        // FullCleanup true destroys the suspect cars and sets CurrentLevel to -1. False keeps the
        // cars and CurrentLevel so that SetupLevel can reposition them for a restart. The shared
        // resets below run in both cases.
        GameManager.Instance.SetPausedState(false);
        CameraManager.Instance.SetCameraMode(CameraManager.CameraMode.Menu);
        // Disable Siren
        ChangeSirenType(SirenTypes.None);
        // Clears the pass-only state and hides its button, so the next run starts without the
        // optional-finish choice.
        IsLevelInPassOnlyState = false;
        MissionEndButton.SetActive(false);


        CurrentTotalSuspectsDestroyed = 0;
        CurrentTotalSuspectsEscaped = 0;

        // Zeroing velocity, angular velocity and drag stops leftover motion from carrying into the
        // next spawn.
        if (PlayerFlightHandler != null)
        {
            PlayerFlightHandler.SelfRigidbody.velocity = Vector3.zero;
            PlayerFlightHandler.SelfRigidbody.angularVelocity = Vector3.zero;
            PlayerFlightHandler.SelfRigidbody.drag = 0;
        }

        if (Joystick_NGUI.Instance != null)
        {
            Joystick_NGUI.Instance.ResetPosition();
        }

        if (InputManager.Instance != null)
        {
            InputManager.Instance.SetAxis("Vertical", 0.0f);
            InputManager.Instance.SetAxis("Horizontal", 0.0f);
            InputManager.Instance.SetAxis("Acceleration", 0.0f);
        }




        if (CurrentLevel >= 0)
        {
            if (!FullCleanup)
            {
                for (int i = 0; i < LevelData[CurrentLevel].SuspectVehicles.Count; i++)
                {
                    LevelData[CurrentLevel].SuspectVehicles[i].SelfFlightHandler.ResetVehicle();
                }
            }
            else
            {
                for (int i = 0; i < LevelData[CurrentLevel].SuspectVehicles.Count; i++)
                {
                    // Nulling these references, including the CCTV target, is what makes the next
                    // SetupLevel spawn fresh cars.
                    Destroy(LevelData[CurrentLevel].SuspectVehicles[i].SelfGameObject);
                    LevelData[CurrentLevel].SuspectVehicles[i].SelfGameObject = null;
                    LevelData[CurrentLevel].SuspectVehicles[i].SelfFlightHandler = null;
                    LevelData[CurrentLevel].SuspectVehicles[i].SelfTransform = null;
                    LevelData[CurrentLevel].SuspectVehicles[i].SelfVehicleDamage = null;
                    LevelData[CurrentLevel].CCTV.LookAtTransform = null;
                }
            }
        }

        PlayerFlightHandler.ResetVehicle();
        PlayerFlightHandler.SelfWaterCollisionHandler.VehicleResetWaterState();
        PlayerFlightHandler.SelfVehicleDamage.Repair();
        // The player stays inactive until SetupLevel places it and enables it again.
        PlayerFlightHandler.gameObject.SetActive(false);

        // The container is hidden here and shown again only at the end of the setup coroutine.
        if (CurrentLevel >= 0)
        {
            LevelData[CurrentLevel].Container.SetActive(false);
        }


        IsInLevel = false;
        if (FullCleanup)
        {
            CurrentLevel = -1;
        }

    }

    // Moves straight on to the next level without going back through the menus.
    public void PlayNextLevel()
    {
        GameManager.Instance.InterstitialWanted = true;

        // The ID is read before cleanup because a full cleanup sets CurrentLevel to -1. With 5
        // levels, finishing index 4 gives 5, which is out of range, so the game returns to level
        // select. From free flight (-1) the next level is 0.
        int OldLevelID = CurrentLevel;
        CleanupLevel(true);

        if (OldLevelID + 1 >= LevelData.Count)
        {
            ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.LevelSelect);
            return;
        }

        SetupLevel(OldLevelID + 1);
    }

    public void SkipLevel()
    {
        // A skipped level counts as completed: TotalLevelsUnlocked rises only the first time,
        // while TotalSkipped rises on every skip.
        if (!SaveDataManager.Instance.LevelInfo[CurrentLevel].IsCompleted)
        {
            SaveDataManager.Instance.LevelInfo[CurrentLevel].IsCompleted = true;
            SaveDataManager.Instance.PlayerAnalytics.TotalLevelsUnlocked++;
        }
        SaveDataManager.Instance.PlayerAnalytics.TotalSkipped++;
        SaveDataManager.Instance.SaveData();

        PlayNextLevel();
    }

    public void RestartLevel()
    {
        // Partial cleanup keeps CurrentLevel and the spawned cars so that SetupLevel reuses them.
        CleanupLevel(false);
        SaveDataManager.Instance.PlayerAnalytics.TotalRetries++;

        // Every third retry (3, 6, 9 and so on) requests an interstitial for the next setup
        // coroutine.
        if (SaveDataManager.Instance.PlayerAnalytics.TotalRetries % 3 == 0 && SaveDataManager.Instance.PlayerAnalytics.TotalRetries > 0)
        {
            GameManager.Instance.InterstitialWanted = true;
        }
        SaveDataManager.Instance.SaveData();


        SetupLevel(CurrentLevel);
    }

    public void LevelComplete(CompleteReasons Reason)
    {
        // Clears IsInLevel, which stops Update, but leaves the cars in place until the next
        // restart, next level or quit. The interstitial flag is set on every completion.
        CameraManager.Instance.SetCameraMode(CameraManager.CameraMode.Menu);
        ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Pass, true);
        IsInLevel = false;

        if (!SaveDataManager.Instance.LevelInfo[CurrentLevel].IsCompleted)
        {
            SaveDataManager.Instance.LevelInfo[CurrentLevel].IsCompleted = true;
            SaveDataManager.Instance.PlayerAnalytics.TotalLevelsUnlocked++;
        }
        SaveDataManager.Instance.PlayerAnalytics.TotalCompleted++;
        SaveDataManager.Instance.SaveData();

        GameManager.Instance.InterstitialWanted = true;
    }

    public void LevelFail(FailureReasons FailReason)
    {
        // Once the required objective is met, any failure is recorded as a completion instead.
        if (IsLevelInPassOnlyState)
        {
            LevelComplete(CompleteReasons.SuspectDestroyed);
            return;
        }
        CameraManager.Instance.SetCameraMode(CameraManager.CameraMode.Menu);
        ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Fail, true);
        IsInLevel = false;

        switch (FailReason)
        {
            case FailureReasons.Hydrolock:
                break;
            case FailureReasons.SuspectEscaped:
                break;
        }


        SaveDataManager.Instance.PlayerAnalytics.TotalFailed++;
        SaveDataManager.Instance.SaveData();

        // Every third failure overall requests an interstitial.
        if (SaveDataManager.Instance.PlayerAnalytics.TotalFailed % 3 == 0 && SaveDataManager.Instance.PlayerAnalytics.TotalFailed > 0)
        {
            GameManager.Instance.InterstitialWanted = true;
        }
    }

    public void LevelQuit()
    {
        // Quitting in the pass-only state counts as a completion. The IsInLevel check skips this
        // when LevelComplete has already run and cleared the flag, so one completion is not
        // counted twice.
        if (IsLevelInPassOnlyState && IsInLevel)
        {
            LevelComplete(CompleteReasons.SuspectDestroyed);
        }
        CleanupLevel(true);
    }
    #endregion

    #region Siren Handling
    [XmlIgnore]
    public bool SirenState { get; set; }

    [XmlIgnore]
    public SirenTypes SirenActiveType { get; set; }

    public void ChangeSirenType(SirenTypes Type)
    {
        // SirenStringer is the fallback sound, but for None it is never played. All three siren
        // sounds are stopped before the chosen one starts, so at most one of them plays, and the
        // player siren state follows whether a type is active.
        SirenActiveType = Type;
        SoundManager.SoundList CurrentSirenType = SoundManager.SoundList.SirenStringer;
        switch (Type)
        {
            case SirenTypes.Stinger:
                CurrentSirenType = SoundManager.SoundList.SirenStringer;
                SirenStateLabel.text = "[b]Siren Mode[/b]\n[FFAA00]Stinger[-]";
                break;
            case SirenTypes.Wail:
                CurrentSirenType = SoundManager.SoundList.SirenWail;
                SirenStateLabel.text = "[b]Siren Mode[/b]\n[FFAA00]Wail[-]";
                break;
            case SirenTypes.Yelp:
                CurrentSirenType = SoundManager.SoundList.SirenYelp;
                SirenStateLabel.text = "[b]Siren Mode[/b]\n[FFAA00]Yelp[-]";
                break;
            case SirenTypes.None:
                SirenStateLabel.text = "[b]Siren Mode[/b]\n[FF6600]Inactive[-]";
                break;
        }

        // Stop All Siren Sounds
        SoundManager.Instance.StopSound(SoundManager.SoundList.SirenStringer);
        SoundManager.Instance.StopSound(SoundManager.SoundList.SirenWail);
        SoundManager.Instance.StopSound(SoundManager.SoundList.SirenYelp);

        if (Type != SirenTypes.None)
        {
            SoundManager.Instance.PlaySound(CurrentSirenType, 1, 1, true);
            SetSirenState(true);
        }
        else
        {
            SetSirenState(false);
        }
    }

    public void ToggleSirenState()
    {
        // Only the player siren handler's state flips; no siren sound is started or stopped here.
        SetSirenState(!SirenState);
    }

    public void SetSirenState(bool State)
    {
        // An unchanged state returns early, so PlayerSirenHandler is called only on an actual
        // change.
        if (SirenState == State)
        {
            return;
        }

        SirenState = State;
        PlayerSirenHandler.SetSirenState(SirenState);
    }

    #endregion

    #region Cheats
    [XmlIgnore]
    public bool AllLevelsCheatActive { get; set; }
    #endregion

    [XmlIgnore]
    public int PlayerMarkerID { get; set; }

    #region AI Handling
    /// <summary>
    /// These are car prefabs, indexed by each suspect's VehicleID in SetupLevel.
    /// </summary>
    public List<GameObject> AICarTemplate = new List<GameObject>();
    #endregion

    #region Free Flight
    /// <summary>
    /// Set when the level's required capture is done but an optional one remains. LevelFail and
    /// LevelQuit check it, and CleanupLevel clears it.
    /// </summary>
    [XmlIgnore]
    public bool IsLevelInPassOnlyState { get; set; }
    #endregion
}
