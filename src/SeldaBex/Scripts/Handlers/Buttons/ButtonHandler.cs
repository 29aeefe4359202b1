/*
 * Turns UI event messages into one action picked in the inspector. OnClick, OnPress, OnDoubleClick
 * and Update each call CallEvent only when ButtonEventType matches their gesture. OnPress and
 * OnDisable keep IsPressDown current so that Update can repeat the action every frame while the
 * button is held. CallEvent switches on ButtonActionType and calls singleton managers for screens,
 * levels, weapons, popups and save data. Haptic feedback follows any recognised action.
 */
using UnityEngine;

public class ButtonHandler : MonoBehaviour
{
	public enum ButtonType
	{
		GoLevelSelect,
		GoMainMenu,
		MoreGames,
		GoBrief,
		DebugMissionAccept,
		NextCameraAngle,
		ToggleWings,
		ToggleJetEngines,
		RetryMission,
		PauseLevel,
		ToggleSirenStinger,
		PauseGame,
		UnPauseGame,
		NextLevel,
		SkipLevel,
		LevelComingSoon,
		PopupMessageYesButton,
		PopupMessageNoButton,
		FlipVehicle,
		PlayFreeFlight,
		BackscreenQuit,
		BackscreenResume,
		BackscreenRate,
		LevelLocked,
		FireMissile,
		FireBullet,
		ToggleSirenWail,
		ToggleSirenYelp,
		ToggleSirenOff,
		EndMission,
		SelectJoystickControls,
		SelectTiltControls,
		ChangeControls,
	}
	
	public enum EventType
	{
		OnClick,
		OnPress,
		OnRelease,
		OnDoubleClick,
		OnUpdateWhilePressed,
	}
	
	/// <summary>
	/// ButtonEventType picks which gesture fires the action. ButtonActionType picks the action
	/// itself, and the siren cases in CallEvent rewrite it at runtime.
	/// </summary>
	public EventType ButtonEventType;
	public ButtonType ButtonActionType;
	
	/// <summary>
	/// Set on both press edges by OnPress and read by Update for OnUpdateWhilePressed.
	/// </summary>
	private bool IsPressDown;
	
	public bool DoHapticFeedback = true;
	
	/// <summary>
	/// Clearing here means a button disabled while held does not resume firing every frame when it
	/// is enabled again.
	/// </summary>
	private void OnDisable()
	{
		IsPressDown = false;
	}
	
	private void OnClick()
	{
		if(ButtonEventType == EventType.OnClick)
		{
			CallEvent();
		}
	}
	
	/// <summary>
	/// The held state is recorded on both edges before filtering. OnPress fires on the down edge
	/// and OnRelease on the up edge, while the other event types only update IsPressDown.
	/// </summary>
	private void OnPress(bool IsDown)
	{
		IsPressDown = IsDown;
		if((ButtonEventType == EventType.OnPress && IsDown) || (ButtonEventType == EventType.OnRelease && !IsDown))
		{
			CallEvent();
		}
	}
	
	private void OnDoubleClick()
	{
		if(ButtonEventType == EventType.OnDoubleClick)
		{
			CallEvent();
		}
	}
	
	/// <summary>
	/// Calls the action once per frame while held, so FireBullet configured this way fires at frame
	/// rate.
	/// </summary>
	private void Update()
	{
		if(ButtonEventType == EventType.OnUpdateWhilePressed && IsPressDown)
		{
			CallEvent();
		}
	}
	
	/// <summary>
	/// Success stays true unless the default branch runs. Every declared ButtonType has a case, so
	/// only a value cast outside the enum reaches default.
	/// </summary>
	public void CallEvent()
	{
		bool Success = true;
		
		switch (ButtonActionType)
		{
			case ButtonType.GoLevelSelect :
				ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.LevelSelect);
				break;
			case ButtonType.GoMainMenu :
				LevelManager.Instance.LevelQuit();
				ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Menu);
				break;
			case ButtonType.MoreGames :
				GameManager.Instance.OpenMoreGamesLink();
				break;
			case ButtonType.GoBrief :
				ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Brief);
				// GoBrief needs a LevelButtonData component on the same GameObject. If it is
				// absent, reading LevelID on the null result throws.
				LevelButtonData SelfLevelDataScript = GetComponent<LevelButtonData>();
				LevelManager.Instance.MarkSelectedLevel(SelfLevelDataScript.LevelID);
				GameManager.Instance.InterstitialWanted = true;
				break;
			case ButtonType.DebugMissionAccept :
				LevelManager.Instance.SetupLevel(LevelManager.Instance.CurrentLevel);
				break;
			case ButtonType.NextCameraAngle :
				CameraManager.Instance.NextCameraAngle();
				break;
			case ButtonType.ToggleWings :
				LevelManager.Instance.PlayerFlightHandler.WingHandler.ToggleWingState();
				break;
			case ButtonType.ToggleJetEngines :
				LevelManager.Instance.PlayerFlightHandler.WingHandler.ToggleJetEngineState(LevelManager.Instance.PlayerFlightHandler.NitroLoop);
				break;
			case ButtonType.RetryMission :
				LevelManager.Instance.RestartLevel();
				break;
			case ButtonType.PauseLevel :
				GameManager.Instance.TogglePausedState();
				break;
			// Each siren case applies its siren type and then retargets this button to the next
			// one, so repeated presses cycle Stinger, Wail, Yelp, None, Stinger. The cycle
			// position lives on this component.
			case ButtonType.ToggleSirenStinger :
				LevelManager.Instance.ChangeSirenType(LevelManager.SirenTypes.Stinger);
				ButtonActionType = ButtonType.ToggleSirenWail;
				break;
			case ButtonType.ToggleSirenWail :
				LevelManager.Instance.ChangeSirenType(LevelManager.SirenTypes.Wail);
				ButtonActionType = ButtonType.ToggleSirenYelp;
				break;
			case ButtonType.ToggleSirenYelp :
				LevelManager.Instance.ChangeSirenType(LevelManager.SirenTypes.Yelp);
				ButtonActionType = ButtonType.ToggleSirenOff;
				break;
			case ButtonType.ToggleSirenOff :
				LevelManager.Instance.ChangeSirenType(LevelManager.SirenTypes.None);
				ButtonActionType = ButtonType.ToggleSirenStinger;
				break;
			case ButtonType.PauseGame :
				ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Pause);
				GameManager.Instance.SetPausedState(true);
				break;
			case ButtonType.UnPauseGame :
				ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame);
				// Calibration is set before SetPausedState(false), so it is already in place when
				// play resumes.
				AccelerometerManager.Instance.SetCalibrationAngle();
				GameManager.Instance.SetPausedState(false);
				break;
			case ButtonType.NextLevel :
				LevelManager.Instance.PlayNextLevel();
				break;
			case ButtonType.SkipLevel :
				LevelManager.Instance.SkipLevel();
				break;
			case ButtonType.LevelComingSoon :
				// The bracketed tags are label markup for bold, colour and colour reset.
				MessagePopupManager.Instance.ShowMessage("Coming soon!",
				                                         "These levels aren't available yet! Check back for future updates including more levels!\n\n" +
				                                         "[b][FF4444]Have level ideas?[-][/b] Leave us feedback on Google Play and we'll consider them in future updates!");
				break;
			case ButtonType.LevelLocked :
				MessagePopupManager.Instance.ShowMessage("Mission locked!",
				                                         "Need to complete all the previous missions!\n\n" +
				                                         "[b][FF4444]Stuck on a mission?[-][/b] Keep trying and you'll eventually be asked if you want to skip it!");
				break;
			case ButtonType.PopupMessageYesButton :
				MessagePopupManager.Instance.OnYesClick();
				break;
			case ButtonType.PopupMessageNoButton :
				MessagePopupManager.Instance.OnNoClick();
				break;
			case ButtonType.FlipVehicle :
				LevelManager.Instance.PlayerFlightHandler.FlipVehicle();
				// Rights the vehicle while keeping its heading, then repairs damage.
				LevelManager.Instance.PlayerFlightHandler.SelfVehicleDamage.Repair();
				break;
			case ButtonType.PlayFreeFlight :
				// SetupLevel receives -1 here instead of a selected level index.
				LevelManager.Instance.SetupLevel(-1);
				break;
			case ButtonType.BackscreenQuit :
				Application.Quit();
				break;
			case ButtonType.BackscreenResume :
				GameManager.Instance.SetBackscreenState(false);
				break;
			case ButtonType.BackscreenRate :
				GameManager.Instance.OpenRateLink();
				break;
			case ButtonType.FireMissile :
				WeaponManager.Instance.FireMissile();
				break;
			case ButtonType.FireBullet :
				WeaponManager.Instance.FireBullet();
				break;
			case ButtonType.EndMission :
				LevelManager.Instance.LevelComplete(LevelManager.CompleteReasons.SuspectDestroyed);
				break;
			// The choice is applied live, flagged in analytics, stored in settings and saved.
			// Outside a level the current level is then set up; inside one the pause screen
			// returns.
			case ButtonType.SelectJoystickControls :
				GameManager.Instance.SetControlMethod(GameManager.ControlMethods.Joystick);
				SaveDataManager.Instance.PlayerAnalytics.HasSelectedControls = true;
				SaveDataManager.Instance.PlayerSettings.ControlMethod = GameManager.ControlMethods.Joystick;
				SaveDataManager.Instance.SaveData();
				if(!LevelManager.Instance.IsInLevel)
				{
					LevelManager.Instance.SetupLevel(LevelManager.Instance.CurrentLevel);
				}
				else
				{
					ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Pause);
				}
                break;
			case ButtonType.SelectTiltControls :
				GameManager.Instance.SetControlMethod(GameManager.ControlMethods.Tilt);
				SaveDataManager.Instance.PlayerAnalytics.HasSelectedControls = true;
				SaveDataManager.Instance.PlayerSettings.ControlMethod = GameManager.ControlMethods.Tilt;
				SaveDataManager.Instance.SaveData();
                if(!LevelManager.Instance.IsInLevel)
                {
	                LevelManager.Instance.SetupLevel(LevelManager.Instance.CurrentLevel);
                }
                else
                {
	                ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Pause);
                }
                break;
			case ButtonType.ChangeControls :
				ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.ControlSelect);
				break;
			default :
				Success = false;
				Debug.Log("Unknown button action!");
				break;
		}
		
		// Unknown actions and buttons with DoHapticFeedback off give no vibration.
		if(Success && DoHapticFeedback)
		{
			JarLoader.DoHapticFeedback(1);
		}
	}
}
