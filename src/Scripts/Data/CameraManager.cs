//This script is attached to the camera and controlls where the camera will be placed and rotated over time.
using UnityEngine;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Drives the main camera through three modes. Menu drifts the camera backward. Cutscene puts it at
/// the current level's CCTV and swings it toward the CCTV's rotation until a timer runs out. Ingame
/// follows the player car. Update handles the cutscene and the grounded chase view, and FixedUpdate
/// moves the camera's Rigidbody for the menu drift, flight and first-person views.
/// </summary>
public class CameraManager : MonoBehaviour
{
    //Manages all things camera related. Amongst those are lerping cameras, NECESSARY cinematic Cameras, Camera FOV and more
    public static CameraManager Instance = null;
    public Camera MainCamera, SkyboxCamera, UICamera, MinimapCamera;
    public Transform PlayerCar, PlayerCarFirstPerson;
    public NoiseAndScratches CameraNoiseEffect;
    public Grayscale CameraGrayscaleEffect;
    public GameObject UnderwaterUIOverlay;
    /// <summary>
    /// 0 is the chase view and 1 the first-person view; NextCameraAngle cycles it, and entering
    /// Ingame resets it to 0.
    /// </summary>
    public int CameraAngle = 0;

    public WaterDetectionHandler MainCameraWaterDetectionHandler { get; set; }

    /// <summary>
    /// Seconds left in the cutscene; it is loaded from the level data when Cutscene starts and
    /// counted down in Update until it reaches zero.
    /// </summary>
    private float CutsceneTimer = 0;

    /// <summary>
    /// Moved with MovePosition and MoveRotation in FixedUpdate; its interpolation is turned off
    /// only during the cutscene.
    /// </summary>
    private Rigidbody MainCameraRigidbody;

    public enum CameraMode
    {
        Menu,
        Cutscene,
        Ingame
    }

    public CameraMode CurrentCameraMode { get; set; }

    /// <summary>
    /// Target position seen by the previous UpdateIngameCam call, used to derive the car's velocity
    /// from frame to frame.
    /// </summary>
    private Vector3 LastPosition = Vector3.zero;
    private Vector3 LastVelocity = Vector3.zero;
    /// <summary>
    /// Chase yaw in degrees; it stays unchanged while the car moves slower than 1 unit per second.
    /// </summary>
    private float LastTargetAngle = 0;
    /// <summary>
    /// Reset to 0 every physics step while flying and raised toward 1 afterward. It is the blend
    /// factor for the chase view, so the camera eases back from the flight pose over about a second
    /// instead of jumping.
    /// </summary>
    private float TimeSinceLastWing = 1;

    private bool UnderwaterEffectActive = false;
    /// <summary>
    /// Remembered so SetCameraFOV can reapply the halving.
    /// </summary>
    private bool IsHalfFOVMode = false;

    /// <summary>
    /// Requested FOV before halving; UpdateFOV derives the applied FOV from it.
    /// </summary>
    private float ActiveFOVFull = 60;

    private void Awake()
    {
        // The first instance stays the static Instance; a later one keeps the existing reference
        // but still runs its own setup.
        Instance = Instance == null ? this : Instance;
        // Both components are read from MainCamera. The Rigidbody is used right away by the
        // SetCameraMode call below, and the water handler on every Ingame physics step.
        MainCameraRigidbody = MainCamera.GetComponent<Rigidbody>();
        MainCameraWaterDetectionHandler = MainCamera.GetComponent<WaterDetectionHandler>();
        //Set Default Camera Mode to Menu
        SetCameraMode(CameraMode.Menu);
    }

    private void Start()
    {
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySound(SoundManager.SoundList.MenuMusic, 1, 1, true);
        }
    }

    /// <summary>
    /// The direct assignments are then overwritten by UpdateFOV, which applies the current halving;
    /// with half mode on, an Amount of 90 ends up as 75.
    /// </summary>
    public void SetCameraFOV(float Amount)
    {
        ActiveFOVFull = Amount;
        MainCamera.fieldOfView = Amount;
        SkyboxCamera.fieldOfView = Amount;
        UpdateFOV(IsHalfFOVMode);
    }

    /// <summary>
    /// Only the part above or below 60 is scaled, so halving pulls the FOV toward 60: a full FOV of
    /// 90 becomes 75, 20 becomes 40, and 60 stays 60.
    /// </summary>
    public void UpdateFOV(bool UseHalfed)
    {
        //Just call this to change between the halved and the full FOV
        float val = ActiveFOVFull - 60;
        IsHalfFOVMode = UseHalfed;
        MainCamera.fieldOfView = 60 + (val * (UseHalfed ? 0.5f : 1));
        SkyboxCamera.fieldOfView = 60 + (val * (UseHalfed ? 0.5f : 1));
    }

    /// <summary>
    /// Every mode change first restores the defaults: near clip 0.1, a full FOV of 60 and no
    /// underwater overlay. UpdateFOV(false) runs before SetCameraFOV(60) so half mode is already
    /// cleared when the new FOV is applied.
    /// </summary>
    public void SetCameraMode(CameraMode RequestedMode)
    {
        CurrentCameraMode = RequestedMode;
        MainCamera.nearClipPlane = 0.1f;
        UpdateFOV(false);
        SetCameraFOV(60);
        SetUnderwaterEffects(false);

        switch (RequestedMode)
        {
            case CameraMode.Menu:
                //As soon as we reset the Camera (Menu), make sure to undo all changes made to it
                CameraNoiseEffect.enabled = false;
                CameraGrayscaleEffect.enabled = false;
                MainCameraRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
                
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.UnPauseSound(SoundManager.SoundList.MenuMusic);
                }


                MinimapCamera.gameObject.SetActive(false);

                break;
            // Reads the cutscene length and the CCTV from the level data indexed by CurrentLevel,
            // so LevelManager must be set up before Cutscene mode is requested.
            case CameraMode.Cutscene:
                //Also could pre-determine a level-exclusive CCTV-type camera position / rotation, but custom orbiting camera works, too

                //Set Cutscene Timer
                CutsceneTimer = LevelManager.Instance.LevelData[LevelManager.Instance.CurrentLevel].CutsceneTime;
                CameraNoiseEffect.enabled = true;
                CameraGrayscaleEffect.enabled = true;
                // The cutscene places the camera by writing its transform directly here and its
                // rotation in Update, not through the Rigidbody moves the other modes use.
                MainCameraRigidbody.interpolation = RigidbodyInterpolation.None;

                //Could smoothly lerp the camera into the CCTV to avoid teleporting it on cutscene activation but it works perfectly fine as is

                //Set Camera to CCTV View
                Transform CCTVTransform = LevelManager.Instance.LevelData[LevelManager.Instance.CurrentLevel].CCTV.transform;
                MainCameraRigidbody.transform.position = CCTVTransform.position;
                MainCameraRigidbody.transform.rotation = CCTVTransform.rotation;

                if (SoundManager.Instance != null) {
                    SoundManager.Instance.PauseSound(SoundManager.SoundList.MenuMusic);
                }
                MinimapCamera.gameObject.SetActive(false);
                break;
            case CameraMode.Ingame:

                CameraAngle = 0;

                CameraNoiseEffect.enabled = false;
                CameraGrayscaleEffect.enabled = false;
                MainCameraRigidbody.interpolation = RigidbodyInterpolation.Interpolate;

                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.PauseSound(SoundManager.SoundList.MenuMusic);
                }

                MinimapCamera.gameObject.SetActive(true);
                break;
        }
    }

    private float CutsceneCooldownBetweenSwitch = 1;
    private bool WaitingForHigherCutsceneYDist = false;
    private bool LastCutsceneStateWasY = false;

    void Update()
    {
        // Keeps the skybox camera turned with the main camera in every mode.
        SkyboxCamera.transform.rotation = MainCamera.transform.rotation;

        switch (CurrentCameraMode)
        {
            case CameraMode.Menu:
                break;
            case CameraMode.Cutscene:
                //Loop-Move / Lerp to CCTV starting position
                {
                    Transform CCTVTransform = LevelManager.Instance.LevelData[LevelManager.Instance.CurrentLevel].CCTV.transform;

                    // The distance d from here to the look-at point sets the FOV at the end of
                    // this block. The blend is clamp01(d/50 - 0.5) * 2, capped at 1 by Lerp, so d
                    // of 25 or less keeps 60, 37.5 gives 40, and 50 or more gives 20.
                    Vector3 CCTVPosition = CCTVTransform.position;

                    Transform CCTVLookAtTransform = LevelManager.Instance.LevelData[LevelManager.Instance.CurrentLevel].CCTV.LookAtTransform;

                    float LerpTime = 1.5f;

                    Vector3 TargetAngles = CCTVTransform.eulerAngles;
                    Vector3 CurrentCameraAngles = MainCamera.transform.eulerAngles;

                    // Raw difference of the Euler components in degrees, current minus target,
                    // used as the error on each axis.
                    Vector3 TargetAnglesHeading = CurrentCameraAngles - TargetAngles;

                    Vector3 EulerAngles = MainCamera.transform.eulerAngles;

                    CutsceneCooldownBetweenSwitch += Time.deltaTime;

                    // Dividing by LerpTime (1.5) makes the thresholds 10 degrees while waiting for
                    // a larger yaw error and 5 degrees otherwise. Above them the yaw branch runs;
                    // below them the pitch branch runs.
                    if ((Mathf.Abs(TargetAnglesHeading.y) >= (15) / LerpTime && WaitingForHigherCutsceneYDist) || (Mathf.Abs(TargetAnglesHeading.y) >= (7.5f) / LerpTime && !WaitingForHigherCutsceneYDist))
                    {
                        //If the Y Rotation is off limits, we need to adjust it

                        if (LastCutsceneStateWasY || CutsceneCooldownBetweenSwitch >= 0.5f || Mathf.Abs(TargetAnglesHeading.y) >= (15) / LerpTime)
                        {
                            //We're entering the Y Lerp phase
                            if (!LastCutsceneStateWasY)
                            {
                                // Entering the yaw phase restarts the cooldown. Until 0.5 seconds
                                // pass, a switch needs a yaw error of 10 degrees or more, which
                                // stops the camera from flipping phases every frame.
                                CutsceneCooldownBetweenSwitch = 0;
                            }
                            // In the yaw phase the goal yaw is the exact target and pitch only
                            // goes three quarters of the way; the pitch phase does the reverse.
                            EulerAngles.y = TargetAngles.y;

                            EulerAngles.x = Mathf.Lerp(EulerAngles.x, TargetAngles.x, 0.75f);
                            LastCutsceneStateWasY = true;

                            if (Mathf.Abs(TargetAnglesHeading.y) <= (7.5f) / LerpTime && !WaitingForHigherCutsceneYDist)
                            {
                                // Raises the yaw entry threshold to 10 degrees.
                                WaitingForHigherCutsceneYDist = true;
                            }
                        }
                        else
                        {
                            // During the cooldown neither axis is favoured, and both aim three
                            // quarters of the way to the target.
                            EulerAngles.x = Mathf.Lerp(EulerAngles.x, TargetAngles.x, 0.75f);
                            EulerAngles.y = Mathf.Lerp(EulerAngles.y, TargetAngles.y, 0.75f);
                        }
                    }
                    else
                    {
                        if (!LastCutsceneStateWasY || CutsceneCooldownBetweenSwitch >= 0.5f)
                        {
                            //We're entering the X Lerp phase
                            if (LastCutsceneStateWasY)
                            {
                                CutsceneCooldownBetweenSwitch = 0;
                            }
                            EulerAngles.y = Mathf.Lerp(EulerAngles.y, TargetAngles.y, 0.75f);
                            EulerAngles.x = TargetAngles.x;
                            LastCutsceneStateWasY = false;

                            // The thresholds work out to about 3.3 degrees of pitch error and 6.7
                            // degrees of yaw error. When both hold, the flag is cleared so the yaw
                            // phase can start again at 5 degrees.
                            if (Mathf.Abs(TargetAnglesHeading.x) <= (5) / LerpTime && Mathf.Abs(TargetAnglesHeading.y) >= (10) / LerpTime)
                            {
                                WaitingForHigherCutsceneYDist = false;
                            }
                        }
                        else
                        {
                            // Same even blend as the cooldown case of the yaw branch.
                            EulerAngles.x = Mathf.Lerp(EulerAngles.x, TargetAngles.x, 0.75f);
                            EulerAngles.y = Mathf.Lerp(EulerAngles.y, TargetAngles.y, 0.75f);
                        }
                    }

                    // Whatever goal was composed, the camera turns only a fraction of 1.5 times
                    // the frame time toward it, so the exact target angles above still reach the
                    // view smoothly.
                    MainCamera.transform.rotation = Quaternion.Lerp(MainCamera.transform.rotation, Quaternion.Euler(EulerAngles), LerpTime * Time.deltaTime);

                    //Zoom in slightly over time
                    SetCameraFOV(Mathf.Lerp(60, 20, Mathf.Clamp01(Mathf.Clamp01(Vector3.Distance(CCTVPosition, CCTVLookAtTransform.position) / 50 - 0.5f))*2));
                }

                //Change back to Ingame when timer reaches 0s
                CutsceneTimer -= Time.deltaTime;

                //If the cutscene timer runs out, replace the CCTV cam with our High Speed Camera
                //and start the race timer, as well as the speedometer
                if (CutsceneTimer <= 0)
                {
                    // Switching to Ingame here also pauses the menu music and turns the minimap on
                    // before the ingame screen is shown.
                    SetCameraMode(CameraMode.Ingame);
                    
                    ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame, true);
                }
                break;
            case CameraMode.Ingame:
                switch (CameraAngle)
                {
                    case 0:
                        // While flying, FixedUpdate moves the camera instead and holds
                        // TimeSinceLastWing at 0.
                        if (!LevelManager.Instance.PlayerFlightHandler.IsFlying)
                        {
                            if (TimeSinceLastWing < 1)
                            {
                                TimeSinceLastWing += Time.deltaTime;
                            }
                            // The value can exceed 1 by one frame's time; Vector3.Lerp and
                            // Quaternion.Lerp clamp it.
                            UpdateIngameCam(MainCamera.transform, PlayerCar, Vector3.zero, TimeSinceLastWing);
                        }
                        break;
                    case 1:
                        //Oncar behaviour happens in fixedupdate
                        break;
                }

                break;
        }
    }

    void FixedUpdate()
    {
        //Fixedupdate camera update
        switch (CurrentCameraMode)
        {
            case CameraMode.Menu:
                // Drifts the camera backward by one unit per second.
                MainCameraRigidbody.MovePosition(MainCamera.transform.position + Vector3.back * Time.deltaTime);
                break;
            case CameraMode.Ingame:
                switch (CameraAngle)
                {
                    case 0:
                        if (LevelManager.Instance.PlayerFlightHandler.IsFlying)
                        {
                            // The flight pose sits 4 units behind and 2.75 above the car along the
                            // car's own axes. Position approaches it at 8 times the step time and
                            // rotation follows at 2.
                            MainCameraRigidbody.MovePosition(Vector3.Lerp(MainCamera.transform.position, PlayerCar.position - PlayerCar.transform.forward * 4 + PlayerCar.transform.up * 2.75f, 8f * Time.deltaTime));
                            MainCameraRigidbody.MoveRotation(Quaternion.Lerp(MainCamera.transform.rotation, PlayerCar.rotation, 2f * Time.deltaTime));
                            TimeSinceLastWing = 0;
                        }
                        break;
                    case 1:
                        //No distortiveness here
                        MainCameraRigidbody.MovePosition(PlayerCarFirstPerson.position);
                        MainCameraRigidbody.MoveRotation(PlayerCarFirstPerson.rotation);
                        break;
                }

                // Water is checked only in Ingame; the other modes leave the overlay as
                // SetCameraMode left it, which is off.
                if (MainCameraWaterDetectionHandler.IsInWater)
                {
                    SetUnderwaterEffects(true);
                }
                else
                {
                    SetUnderwaterEffects(false);
                }
                break;
        }
    }

    public void SetUnderwaterEffects(bool Active)
    {
        // Calls SetActive only on a change, since FixedUpdate requests the state on every physics
        // step.
        if (UnderwaterEffectActive != Active)
        {
            UnderwaterUIOverlay.SetActive(Active);
            UnderwaterEffectActive = Active;
        }
    }

    public void SeamlessTeleport(Vector3 Movement)
    {
        // Moving LastPosition along with the camera keeps the jump out of the next velocity
        // sample. Otherwise a 100-unit shift at a frame time of 0.02 would read as 5000 units per
        // second and swing the chase yaw.
        LastPosition += Movement;
        MainCamera.transform.position += Movement;
    }

    //Update-based camera, since the fixedupdate camera is just weird to give input too
    //This camera approach is very distance-based, so the lerping will not be time based, but distance/input based
    public void UpdateIngameCam(Transform self, Transform target, Vector3 targetOffset, float LerpValue = 1f)
    {
        //Smooth velocity calc
        Vector3 velocity = (((target.position + targetOffset) - LastPosition)) / Time.deltaTime;
        // Stored before y is zeroed, so the next sample still includes height; only the horizontal
        // part drives the yaw.
        LastPosition = target.position + targetOffset;
        velocity.y = 0;

        // Below 1 unit per second the heading is kept, so a car standing still or creeping doesn't
        // swing the camera.
        if (velocity.magnitude > 1)
        {
            LastVelocity = Vector3.Lerp(LastVelocity, velocity, 5f * Time.deltaTime);
            // Atan2(x, z) measures yaw from +z toward +x, so a smoothed velocity of (1, 0, 1)
            // gives 45 degrees.
            LastTargetAngle = (Mathf.Atan2(LastVelocity.x, LastVelocity.z) * Mathf.Rad2Deg);
        }

        // The height goal is 2.5 above the target and is approached at 5 times the frame time; yaw
        // eases toward the heading at 3.
        float targetY = (target.position.y + targetOffset.y) + 2.5f;

        float yaw = self.eulerAngles.y;
        float CurrentY = self.position.y;

        yaw = Mathf.LerpAngle(yaw, LastTargetAngle, 3f * Time.deltaTime);
        CurrentY = Mathf.Lerp(CurrentY, targetY, 5f * Time.deltaTime);

        //Rotate around yaw
        Quaternion rotation = Quaternion.Euler(0, yaw, 0);

        // Places the camera 7 units behind the target along the eased yaw, at the eased height.
        Vector3 position = (target.position + targetOffset) - (rotation * Vector3.forward * 7);
        position.y = CurrentY;

        // A LerpValue of 1 puts the camera right on the computed pose, while a TimeSinceLastWing
        // near 0 just after flight keeps it close to the flight pose.
        self.position = Vector3.Lerp(self.position, position, LerpValue);

        //Face target
        Quaternion rotate = Quaternion.LookRotation(((target.position + targetOffset) + Vector3.up * 2) - self.position);
        // Aims at a point 2 units above the target, blended by the same LerpValue as the position.
        self.rotation = Quaternion.Lerp(self.rotation, rotate, LerpValue);
    }

    public void NextCameraAngle()
    {
        // Wraps after 1, so the angles alternate 0, 1, 0.
        CameraAngle++;
        if (CameraAngle >= 2)
        {
            CameraAngle = 0;
        }

        // Lens settings change only in Ingame. Outside it the angle still advances, but the clip
        // plane and FOV stay put until SetCameraMode, which resets the angle to 0.
        switch (CurrentCameraMode)
        {
            case CameraMode.Ingame:
                switch (CameraAngle)
                {
                    case 0:
                        MainCamera.nearClipPlane = 0.1f;
                        UpdateFOV(false);
                        break;
                    case 1:
                        // First person uses a closer near plane of 0.01 and the halved FOV.
                        MainCamera.nearClipPlane = 0.01f;
                        UpdateFOV(true);
                        break;
                }
                break;
        }
    }
}
