/*
 * Holds global game state (pause, mute, control method and back screen) behind a static Instance
 * that other scripts call. Pausing saves the current time scale and mute state, then freezes time
 * and mutes; unpausing restores both. The back screen sits on top of pausing: opening it records
 * whether the game was already paused and pauses, and closing it restores that recorded state.
 * Escape pauses a running level or toggles the back screen, except during cutscenes.
 */
using UnityEngine;
using UnityEngine.Audio;
public class GameManager : MonoBehaviour
{	//CLASS VARIABLES..............................

	public static GameManager Instance;

	//SETTINGS, CONDITIONS AND EMITTERS...................
	public AudioMixer MainAudioMixer;

	public enum ControlMethods {Joystick, Tilt};
	public ControlMethods SelectedControlMethod;

	private float TimescaleBeforePause;
	private bool MutedStateBeforePause;
    
    public GameObject JoystickObj;

    public string MoreGamesURL = "https://play.google.com/store/apps/developer?id=Example+Studio";
    public float MaxInterstitialWaitTime = 3f;
    
	//ACCESSORS..............

	public bool IsPaused{get;set;}
	public bool IsMuted{get;set;}
	public bool InterstitialWanted{get;set;}

    public bool WasPausedBeforeBackscreen { get; set; }
    public bool IsBackscreenOpen { get; set; }
	
	void Awake()
	{	//SINGLETON INSTANTIATION
		// Only the first GameManager to wake becomes Instance; later ones leave it unchanged.
		Instance = (Instance == null) ? this : Instance;
		
		Screen.sleepTimeout = SleepTimeout.NeverSleep;	//Keeps the screen alive, might not be necessary but ah well.
		Application.runInBackground = true;
	}
	
	void Start()
	{
		ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Menu);
		// Relies on SaveDataManager.Instance already holding loaded settings by Start.
		SetControlMethod(SaveDataManager.Instance.PlayerSettings.ControlMethod);

	}

	public void SetControlMethod(ControlMethods InMethod)
	{
		SelectedControlMethod = InMethod;

		switch(SelectedControlMethod)
		{
		// Any unrecognised value falls through to the joystick, so the joystick shows by default.
		default:
		case ControlMethods.Joystick:
			JoystickObj.SetActive (true);
			break;
		case ControlMethods.Tilt:
			JoystickObj.SetActive (false);
			break;
		}
	}

	void OnApplicationFocus(bool InFocus){

	}

    private void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape) && CameraManager.Instance.CurrentCameraMode != CameraManager.CameraMode.Cutscene)
        {
            JarLoader.DoHapticFeedback(1);
            // When the level is already paused, Escape toggles the back screen instead of pausing
            // again.
            if(LevelManager.Instance.IsInLevel && !IsPaused)
            {
                ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Pause);
                SetPausedState(true);
            }
            else
            {
                ToggleBackscreen();
            }    
        }

        if(Input.GetKeyDown(KeyCode.U))
        {
            ActivateLevelUnlockCheat();
        }
    }

    public void ActivateLevelUnlockCheat()
    {
        LevelManager.Instance.AllLevelsCheatActive = true;
    }

    public void ToggleBackscreen()
    {
        SetBackscreenState(!IsBackscreenOpen);
    }

    public void SetBackscreenState(bool BackscreenState)
    {
        // Without this guard a repeated open would overwrite WasPausedBeforeBackscreen with true,
        // so closing would leave the game paused.
        if (IsBackscreenOpen == BackscreenState) return;
        
        IsBackscreenOpen = BackscreenState;
        if (IsBackscreenOpen)
        {
            WasPausedBeforeBackscreen = IsPaused;
            SetPausedState(true);
            IAS_Manager.Instance.ResetMainBanners();
            ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Backscreen, false);
        }
        else
        {
            // If the game was paused when the back screen opened, it stays paused after closing;
            // otherwise it resumes.
            SetPausedState(WasPausedBeforeBackscreen);
            IAS_Manager.Instance.ResetBackscreenBanners();
            ScreenManager.Instance.HideScreen(ScreenManager.ScreenType.Backscreen);
        }
    }

    public void TogglePausedState()
    {
        SetPausedState(!IsPaused);
    }

    /// <summary>
    /// Set the paused state to the provided value. 
    /// </summary>
	public void SetPausedState(bool PauseState)
	{
		// Needed because a second pause would save a time scale of 0 and a muted state, so
		// unpausing would leave time frozen and sound off.
		if (IsPaused == PauseState) return;

        IsPaused = PauseState;
	    
        if (PauseState)
	    {
	        MutedStateBeforePause = IsMuted;
            TimescaleBeforePause = Time.timeScale;
            SetMutedState(true);
            Time.timeScale = 0;
	    }
	    else
	    {
            SetMutedState(MutedStateBeforePause);
            Time.timeScale = TimescaleBeforePause;
	    }
	}

    public void SetMutedState(bool MutedState)
    {
        if (IsMuted == MutedState) return;

        IsMuted = MutedState;
        // -80 dB is the mixer's lowest level, so muting silences everything; 0 dB plays
        // unattenuated.
        MainAudioMixer.SetFloat("MasterVolume", MutedState ? -80.0f : 0.0f);
    }

    public void OpenMoreGamesLink()
    {
        Application.OpenURL(MoreGamesURL);
    }

    public void OpenRateLink()
    {
        // The store page is built from the app's own bundle identifier.
        Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.bundleIdentifier);
    }
}
