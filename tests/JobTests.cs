/*
 * Plays the game from outside, as Program does: each test feeds command lines to Run (taps, waits,
 * keys, stick and tilt input, show) and asserts on the text they print and on the managers'
 * singletons. Tests reach a level by tapping through the menus or with StartLevel, and call
 * Restart to check what the save keeps. A mission spends about 2 seconds loading and 3 on its
 * cutscene before Ingame, so most tests wait 6 after accepting.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// One test per job, each played through the example's scene as the player would.
public class JobTests : Play
{
    /// <summary>
    /// Expression-bodied, so each use reads the current Instance, including one made after Restart.
    /// </summary>
    static GameManager Manager => GameManager.Instance;
    static SaveDataManager Saved => SaveDataManager.Instance;

    [Fact]
    public void StartShowsTheMenu()
    {
        string Shown = Run("show");
        // StartsWith pins the order: the menu is the first screen listed, with its title and three
        // buttons, and nothing is printed before it.
        Assert.StartsWith("screens: Menu\nTitle: Project Chopper 2\nbutton GoLevelSelect\nbutton PlayFreeFlight\nbutton MoreGames\n", Shown);
        Assert.Contains("camera Menu", Shown);
        Assert.Contains("sounds: MenuMusic\n", Shown);
        // No car line means no player vehicle exists outside a level.
        Assert.DoesNotContain("\ncar ", Shown);
        Assert.False(Levels.IsInLevel);
    }

    [Fact]
    public void LevelSelectBriefsUnlockedLevelsAndPopsUpLockedAndComingSoon()
    {
        string Select = Run("tap GoLevelSelect", "show");
        // On this save only level 0 offers a brief; levels 1 and 2 show the locked button, and the
        // last slot is coming soon.
        Assert.Contains("button GoBrief level 0\nbutton LevelLocked level 1\nbutton LevelLocked level 2\nbutton LevelComingSoon", Select);
        // A locked level keeps the select screen and opens a popup instead of the brief.
        string Locked = Run("level 1", "show");
        Assert.Contains("screens: LevelSelect\n", Locked);
        Assert.Contains("PopupTitle: Mission locked!", Locked);
        Assert.Contains("PopupTitle: Coming soon!", Run("tap PopupMessageYesButton", "tap LevelComingSoon", "show"));
        // After the U key, level 2 offers GoBrief.
        Assert.Contains("button GoBrief level 2", Run("tap PopupMessageYesButton", "key U", "show"));
        string Brief = Run("level 2", "show");
        Assert.Contains("screens: Brief\nBriefTitle: Most Wanted\nBriefDescription: Suspect #2 is the one we want.", Brief);
        Assert.Equal(2, Levels.CurrentLevel);
    }

    [Fact]
    public void ControlsAreAskedOnceChangedFromPauseAndSaved()
    {
        // The first accept asks for controls because none have been chosen yet.
        Assert.Contains("screens: ControlSelect\n", Run("tap GoLevelSelect", "level 0", "tap DebugMissionAccept", "show"));
        // Six seconds covers loading and the cutscene, so the joystick is on screen by the time
        // show runs.
        Assert.Contains("joystick 0.0 0.0", Run("tap SelectJoystickControls", "wait 6", "show"));
        string Paused = Run("tap PauseGame", "tap ChangeControls", "tap SelectTiltControls", "show");
        Assert.Contains("screens: Pause\n", Paused);
        Assert.Contains("controls Tilt", Paused);
        Run("tap UnPauseGame", "tilt 0.25 0 -1");
        // A sideways tilt of 0.25 reads back as a horizontal axis of 0.25, to three decimal
        // places.
        Assert.Equal(0.25f, InputManager.Instance.GetAxis("Horizontal"), 3);
        Assert.DoesNotContain("joystick", Run("show"));
        // After Restart the saved choice is used: accepting goes straight to Loading with tilt
        // controls and skips ControlSelect.
        Restart();
        string Again = Run("tap GoLevelSelect", "level 0", "tap DebugMissionAccept", "show");
        Assert.Contains("screens: Loading\n", Again);
        Assert.Contains("controls Tilt", Again);
    }

    [Fact]
    public void MissionLoadsWithAdThenCctvCutsceneThenChase()
    {
        // Show runs before wait 2, so the Loading screen and the interstitial request appear in
        // the same output.
        string Loading = Run("tap GoLevelSelect", "level 0", "tap DebugMissionAccept", "tap SelectJoystickControls", "show", "wait 2");
        Assert.Contains("screens: Loading\n", Loading);
        Assert.Contains("[AdMob] LoadInterstitial(True, False)", Loading);
        string Cutscene = Run("show");
        Assert.Contains("screens: Cutscene\nCamTopLeft: CAM 01 - JOYRIDE\n", Cutscene);
        Assert.Contains("CamTask: [b]Task:[/b] Stop any suspect\n", Cutscene);
        Assert.Matches(@"camera Cutscene angle 0 at \(0\.0, 15\.0, -20\.0\) fov [\d.]+ cctv", Cutscene);
        // The extra 3 seconds end the cutscene and bring the Ingame screen.
        string Ingame = Run("wait 3", "show");
        Assert.Contains("screens: Ingame\n", Ingame);
        Assert.Contains("Missiles: 2\nBullets: 10\nSuspect1Health: Suspect #1: 100%\nSuspect2Health: Suspect #2: 100%\nSuspect1Distance: ", Ingame);
        // The self marker is listed before the two suspect markers.
        Assert.Matches(@"marker SelfMarker SelfMarker .*\nmarker Suspect \w+ .*\nmarker Suspect \w+ ", Ingame);
        Assert.Matches(@"suspect 1 .* health 1\.0\nsuspect 2 .* health 1\.0\n", Ingame);
    }

    [Fact]
    public void FreeFlightGoesStraightInWithoutSuspects()
    {
        Assert.Contains("screens: ControlSelect\n", Run("tap PlayFreeFlight", "show"));
        string Shown = Run("tap SelectJoystickControls", "wait 2", "show");
        Assert.Contains("screens: Ingame\n", Shown);
        Assert.Contains("Missiles: Unlimited\nBullets: Unlimited\nmarker SelfMarker SelfMarker", Shown);
        // Free flight requests no interstitial, has no suspects and uses level -1.
        Assert.DoesNotContain("LoadInterstitial", Shown);
        Assert.DoesNotContain("Suspect", Shown);
        Assert.DoesNotContain("suspect", Shown);
        Assert.True(Levels.IsInLevel);
        Assert.Equal(-1, Levels.CurrentLevel);
    }

    [Fact]
    public void CarTakesOffSteersWrapsTheWorldAndFlips()
    {
        // Wings and jet are switched on after loading, so the car is airborne within the next 5
        // seconds.
        Run("tap PlayFreeFlight", "tap SelectJoystickControls", "wait 2", "tap ToggleWings", "tap ToggleJetEngines");
        FlightHandler Car = Levels.PlayerFlightHandler;
        Assert.Matches(@"car .* flying yes wings yes jet yes .*\nsounds: PlayerCar/NitroLoop", Run("wait 5", "show"));
        Assert.True(Car.transform.position.y > 10);
        string Flight = "";
        // Flies in one-second steps for up to 60 s and stops as soon as z is not positive. Ending
        // below -900 rather than near 0 shows a jump to the far side of the world rather than
        // steady flight.
        for (int i = 0; i < 60 && Car.transform.position.z > 0; i++)
        {
            Flight += Run("wait 1");
        }
        Assert.True(Car.transform.position.z < -900);
        Assert.DoesNotContain("Exception", Flight);
        Run("stick 1 0", "wait 1");
        // A full right stick rolls the car past -20 degrees within a second.
        Assert.True(Car.GetRollDegrees() < -20);
        // Without full rotations the roll stops at 30 degrees
        Car.DoFullRotations = false;
        Run("stick -1 0", "wait 6");
        // Six seconds of full left stick end between 25 and 31 degrees, against the 30-degree
        // stop.
        Assert.InRange(Car.GetRollDegrees(), 25, 31);
        Run("stick 0 0", "tap FlipVehicle");
        // FlipVehicle levels the roll to within 2 degrees and leaves the car slower than 5.
        Assert.InRange(Car.GetRollDegrees(), -2, 2);
        Assert.True(Car.SelfRigidbody.velocity.magnitude < 5);
    }

    [Fact]
    public void CameraChasesGoesFirstPersonShowsUnderwaterAndFollowsFlight()
    {
        StartLevel(0);
        // Angle 0 is the chase view 2.5 up and 7 behind; NextCameraAngle moves to angle 1, just
        // above and ahead of the seat.
        Assert.Contains("camera Ingame angle 0 at (0.0, 2.5, -7.0)", Run("show"));
        Assert.Contains("camera Ingame angle 1 at (0.0, 1.2, 0.3)", Run("tap NextCameraAngle", "show"));
        string Shown = Run("tap ToggleJetEngines");
        // Steps of 0.03 s, at most 300 of them (9 s), until the camera reports underwater. The
        // level must still be running then, and one second later it has failed.
        for (int i = 0; i < 300 && Levels.IsInLevel && !Shown.Contains(" underwater"); i++)
        {
            Shown = Run("wait 0.03", "show");
        }
        Assert.Contains(" underwater", Shown);
        Assert.True(Levels.IsInLevel);
        Assert.Contains("screens: Fail\n", Run("wait 1", "show"));
        // After the retry's 6 seconds of loading the car takes off again, and the camera stays
        // within 12 m of it in flight.
        Run("tap RetryMission", "wait 6", "tap ToggleWings", "tap ToggleJetEngines", "wait 5");
        Assert.True(Levels.PlayerFlightHandler.IsFlying);
        Assert.True(Vector3.Distance(CameraManager.Instance.MainCamera.transform.position, Levels.PlayerFlightHandler.transform.position) < 12);
    }

    [Fact]
    public void SirenButtonCyclesStingerWailYelpOff()
    {
        StartLevel(0);
        GameObject Light = Levels.PlayerSirenHandler.SirenLights[0];
        // Each siren mode has its own tap and label colour; Off shows Inactive in another colour
        // and puts out the lights.
        Assert.Contains("[FFAA00]Stinger[-]", Run("tap ToggleSirenStinger", "show"));
        Assert.True(Light.activeSelf);
        Assert.Contains("siren Wail\n", Run("tap ToggleSirenWail", "show"));
        string Yelp = Run("tap ToggleSirenYelp", "show");
        Assert.Contains("siren Yelp\n", Yelp);
        Assert.Contains("sounds: SirenYelp,", Yelp);
        string Off = Run("tap ToggleSirenOff", "show");
        Assert.Contains("[FF6600]Inactive[-]", Off);
        // Only the text after "sounds:" is searched, so the siren button names earlier in the
        // output don't count.
        Assert.DoesNotContain("Siren", Off.Substring(Off.IndexOf("sounds:")));
        Assert.False(Light.activeSelf);
        Assert.Contains("button ToggleSirenStinger", Off);
    }

    [Fact]
    public void MissileAndBulletSpendAmmoAndDamageTheSuspectAhead()
    {
        StartLevel(0);
        string Shown = Run("tap FireMissile", "tap FireBullet", "show");
        Assert.Contains("Missiles: 1\nBullets: 9\n", Shown);
        Assert.Contains("Suspect #1: 100%", Shown);
        // One missile and one bullet leave index 1 at 0.45 health, while the label for suspect #1
        // still reads 100%.
        Assert.Equal(0.45f, SuspectBarManager.Instance.ActiveVehicles[1].CachedHealth, 3);
    }

    [Fact]
    public void SuspectsDriveSmokeBurnWreckAndFly()
    {
        StartLevel(2);
        Assert.Matches(@"suspect 1 .* flying no .* health 1\.0\n", Run("show"));
        // On suspect 2, one missile brings smoke, six bullets more bring fire and a second missile
        // wrecks it.
        Assert.Matches(@"suspect 2 .* smoke\n", Run("tap FireMissile", "show"));
        Assert.Matches(@"suspect 2 .* smoke fire\n", Run("tap FireBullet", "tap FireBullet", "tap FireBullet", "tap FireBullet", "tap FireBullet", "tap FireBullet", "show"));
        Assert.Matches(@"suspect 2 .* smoke fire wrecked\n", Run("tap FireMissile", "show"));
        string Shown = "";
        // Waits in one-second steps, up to 90, for suspect 1 to take to the air; the wrecked
        // suspect stays grounded at speed 0.
        for (int i = 0; i < 90 && !Regex.IsMatch(Shown, "suspect 1 .* flying yes"); i++)
        {
            Shown = Run("wait 1", "show");
        }
        Assert.Matches(@"suspect 1 .* flying yes wings yes jet yes", Shown);
        Assert.Matches(@"suspect 2 .* speed 0\.0 flying no .* wrecked", Shown);
    }

    [Fact]
    public void CaptureAndEndMissionPassesAndSavesThenAnEscapeFails()
    {
        StartLevel(0);
        // Two missiles capture level 0's suspect, and that brings up the EndMission button.
        Assert.Contains("button EndMission", Run("tap FireMissile", "tap FireMissile", "show"));
        Assert.Contains("screens: Pass\n", Run("tap EndMission", "show"));
        // Restart proves the pass was saved: level 0 is completed and level 1 now offers a brief.
        Restart();
        Assert.True(Saved.LevelInfo[0].IsCompleted);
        Assert.Contains("button GoBrief level 1", Run("tap GoLevelSelect", "show"));
        Run("level 1", "tap DebugMissionAccept", "wait 6");
        // Without any shots, level 1's suspect escapes within 120 seconds, which fails the mission
        // and counts one failure.
        for (int i = 0; i < 120 && Levels.IsInLevel; i++)
        {
            Run("wait 1");
        }
        Assert.Contains("screens: Fail\n", Run("show"));
        Assert.Equal(1, Saved.PlayerAnalytics.TotalFailed);
    }

    [Fact]
    public void PauseStopsTimeAndMutesUntilResumed()
    {
        StartLevel(0);
        Run("tap ToggleSirenStinger");
        string Paused = Run("tap PauseGame", "show");
        Assert.Contains("screens: Pause\n", Paused);
        // Pausing sets timescale 0 and mutes: the mixer's MasterVolume reads -80 until resuming
        // puts it back to 0.
        Assert.Contains("paused yes, muted yes, timescale 0.0", Paused);
        float Volume;
        Manager.MainAudioMixer.GetFloat("MasterVolume", out Volume);
        Assert.Equal(-80, Volume);
        float Before = Levels.TimeInLevel;
        Run("wait 2");
        // Time in the level stands still through wait 2 while paused; after resuming, one second
        // adds more than 0.9.
        Assert.Equal(Before, Levels.TimeInLevel);
        string Resumed = Run("tap UnPauseGame", "wait 1", "show");
        Assert.Contains("screens: Ingame\n", Resumed);
        Assert.Contains("paused no, muted no, timescale 1.0", Resumed);
        Manager.MainAudioMixer.GetFloat("MasterVolume", out Volume);
        Assert.Equal(0, Volume);
        Assert.True(Levels.TimeInLevel > Before + 0.9f);
    }

    [Fact]
    public void BackScreenRatesShowsMoreGamesResumesAndQuits()
    {
        // Escape on the menu lays the backscreen over it and resets the main banners.
        string Open = Run("key Escape", "show");
        Assert.Contains("[IAS] ResetMainBanners", Open);
        Assert.Contains("screens: Menu, Backscreen\n", Open);
        Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.example.projectchopper2", Run("tap BackscreenRate"));
        Assert.Contains("OpenURL: " + Manager.MoreGamesURL, Run("tap MoreGames"));
        string Resumed = Run("tap BackscreenResume", "show");
        Assert.Contains("screens: Menu\n", Resumed);
        Assert.Contains("paused no", Resumed);
        // Quit prints Application.Quit and sets HasQuit, the flag that ends Program's read loop.
        Assert.Contains("Application.Quit", Run("key Escape", "tap BackscreenQuit"));
        Assert.True(Application.HasQuit);
    }

    [Fact]
    public void RetryNextSkipAndMainMenu()
    {
        StartLevel(0);
        // Retrying from pause counts one retry and returns suspect 2 to (40, 0, 30). Assert.Equal
        // uses Vector3.Equals, which compares exactly, not the tolerant ==.
        Run("tap PauseGame", "tap RetryMission");
        Assert.Equal(1, Saved.PlayerAnalytics.TotalRetries);
        Assert.Equal(new Vector3(40, 0, 30), Levels.LevelData[0].SuspectVehicles[1].SelfTransform.position);
        Run("wait 6", "tap FireMissile", "tap FireMissile", "tap EndMission", "tap NextLevel", "wait 6");
        Assert.Equal(1, Levels.CurrentLevel);
        // Level 1 is left to fail by escape; SkipLevel then moves on to level 2, marks level 1
        // completed and counts one skip.
        for (int i = 0; i < 120 && Levels.IsInLevel; i++)
        {
            Run("wait 1");
        }
        Run("tap SkipLevel", "wait 6");
        Assert.Equal(2, Levels.CurrentLevel);
        Assert.True(Saved.LevelInfo[1].IsCompleted);
        Assert.Equal(1, Saved.PlayerAnalytics.TotalSkipped);
        // The target suspect is captured; Next after the last level goes back to the level select
        SuspectBarManager.Instance.ActiveVehicles[1].CachedHealth = 0;
        // Wait 0.05 lets the zero health take effect before EndMission is tapped.
        string Last = Run("wait 0.05", "tap EndMission", "tap NextLevel", "show");
        Assert.DoesNotContain("Exception", Last);
        // Next after the last level returns to the level select with the coming-soon slot.
        Assert.Contains("screens: LevelSelect\n", Last);
        Assert.Contains("button LevelComingSoon\n", Last);
        string Menu = Run("tap GoMainMenu", "show");
        Assert.Contains("screens: Menu\n", Menu);
        Assert.DoesNotContain("\ncar ", Menu);
        Assert.False(Levels.IsInLevel);
    }

    [Fact]
    public void PopupsAnswerYesNoAndOk()
    {
        string Answer = "";
        // Two callbacks give a Yes and a No button; No runs the second callback and closes the
        // popup.
        MessagePopupManager.Instance.ShowMessage("Skip?", "Skip this mission?", () => Answer = "yes", () => Answer = "no");
        string Question = Run("show");
        Assert.Contains("popup:\nPopupTitle: Skip?\nPopupBody: Skip this mission?\nYesLabel: Yes\nbutton PopupMessageYesButton\nNoLabel: No\nbutton PopupMessageNoButton\ncamera", Question);
        Assert.Contains("sounds: NotificationBeep", Question);
        Assert.DoesNotContain("popup:", Run("tap PopupMessageNoButton", "show"));
        Assert.Equal("no", Answer);
        // The coming-soon popup has only an Ok label, which sits on the Yes button.
        string Ok = Run("tap GoLevelSelect", "tap LevelComingSoon", "show");
        Assert.Contains("OkLabel: Ok\nbutton PopupMessageYesButton\ncamera", Ok);
        Assert.DoesNotContain("PopupMessageNoButton", Ok);
        Assert.DoesNotContain("popup:", Run("tap PopupMessageYesButton", "show"));
    }

    [Fact]
    public void MessagesQueueAndTaskLabelCompletes()
    {
        StartLevel(2);
        string Captured = Run("tap FireMissile", "tap FireMissile", "show");
        // Capturing the target completes the task label and queues messages shown one at a time:
        // the optional hint appears once the first has had its turn, and none remain 5 s later.
        Assert.Contains("Task: [b]Task Complete[/b]\nMessage: [b]Target suspect #2[/b] has been captured!\n", Captured);
        Assert.Contains("Message: [b]Optional:[/b] stop the other suspect too", Run("wait 5.5", "show"));
        Assert.DoesNotContain("Message:", Run("wait 5", "show"));
    }

    [Fact]
    public void ButtonsBuzzAndAMissingButtonIsHarmless()
    {
        // A tap on a visible button gives haptic type 1 and prints nothing else.
        Assert.Equal("[Haptic] DoHapticFeedback(1)\n", Run("tap GoLevelSelect"));
        string Missed = Run("tap FireMissile", "show");
        // Tapping a button that isn't on screen prints a notice, gives no buzz and leaves the
        // screen as it was.
        Assert.StartsWith("no visible FireMissile button\nscreens: LevelSelect\n", Missed);
        Assert.DoesNotContain("[Haptic]", Missed);
        Assert.Equal("[Haptic] DoHapticFeedback(1)\n", Run("tap GoMainMenu"));
    }
}
