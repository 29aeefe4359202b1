/*
 * Tests drive the game with the same text commands a player would issue. They move the player's
 * car and the suspects directly through LevelManager and SuspectBarManager, then check the shown
 * screens and the saved analytics counters. Every test begins on a fresh scene with its own empty
 * save folder, so counters such as TotalFailed start at zero and each test's asserted totals count
 * only that test's events. The suspect helpers read the current level's data, so they work only
 * after a level has been entered.
 */
using UnityEngine;
using Xunit;

public class RuleTests : Play
{
    /// <summary>
    /// Each read goes through SaveDataManager.Instance again, so after Restart the counters come
    /// from the rebuilt instance that loaded the saved file.
    /// </summary>
    static SaveDataManager.AnalyticsData Analytics => SaveDataManager.Instance.PlayerAnalytics;

    /// <summary>
    /// Indexes the loaded level's suspect list; 0 and 1 are the two suspects every level here is
    /// tested with.
    /// </summary>
    static SuspectDataStorage Suspect(int Index) => Levels.LevelData[Levels.CurrentLevel].SuspectVehicles[Index];

    /// <summary>
    /// Full health reads as 1, so a single bullet hit shows as 0.95 and a single missile hit as
    /// 0.5.
    /// </summary>
    static float Health(int Index) => SuspectBarManager.Instance.ActiveVehicles[Index].CachedHealth;

    /// <summary>
    /// Game.Show's first line lists the visible screens, comma-separated, for example "screens:
    /// Pause, Backscreen".
    /// </summary>
    static string Screens() => Game.Show().Split('\n')[0];

    // The suspect's health is used up; the bars report it on the next frame
    void Capture(int Index)
    {
        SuspectBarManager.Instance.ActiveVehicles[Index].CachedHealth = 0;
        Run("wait 0.05");
    }

    void Escape(int Index)
    {
        // Puts the suspect 50 units past its own escape distance, east of the player, so it is out
        // of reach whatever that distance is.
        Suspect(Index).SelfTransform.position = Levels.PlayerFlightHandler.transform.position + new Vector3(Suspect(Index).EscapeDistance + 50, 0, 0);
        Run("wait 0.05");
    }

    // The player's car facing north at (0, 0, -500), each suspect the given distance ahead of it (negative: behind)
    static void Aim(float Ahead0, float Ahead1)
    {
        // Identity rotation faces +z, so a positive offset puts a suspect in front; for example,
        // Aim(30, 300) puts suspect 0 at z -470 and suspect 1 at z -200.
        Levels.PlayerFlightHandler.transform.position = new Vector3(0, 0, -500);
        Levels.PlayerFlightHandler.transform.rotation = Quaternion.identity;
        // Both suspects sit 5 units to either side of the car, so only the forward distance
        // decides which one is nearer.
        Suspect(0).SelfTransform.position = new Vector3(-5, 0, -500 + Ahead0);
        Suspect(1).SelfTransform.position = new Vector3(5, 0, -500 + Ahead1);
    }

    // From the first level's spawn the jet pushes the car into the pool ahead
    void DriveIntoWater()
    {
        Run("tap ToggleJetEngines", "wait 8");
    }

    [Fact]
    public void AnySuspectPassesOnOneCaptureAndFailsOnlyWhenBothEscape()
    {
        // On level 0, two missiles at the nearer suspect capture it. The level then stays in game
        // with an EndMission button instead of ending, which is the pass-only state.
        StartLevel(0);
        Aim(30, 300);
        Run("tap FireMissile", "tap FireMissile");
        string Screen = Game.Show();
        Assert.StartsWith("screens: Ingame", Screen);
        Assert.Contains("button EndMission", Screen);
        Assert.Contains("Task: [b]Task Complete[/b]", Screen);
        Assert.Contains("Message: [b]Suspect #1[/b] has been captured!", Screen);
        Assert.True(Levels.IsInLevel);
        Assert.True(Levels.IsLevelInPassOnlyState);

        // Once the last suspect escapes, the pass-only state turns the result into a Pass, and
        // only a completion is counted.
        Escape(1);
        Assert.Equal("screens: Pass", Screens());
        Assert.Equal(1, Analytics.TotalCompleted);
        Assert.Equal(0, Analytics.TotalFailed);

        // A retry clears the pass-only state. Escapes now count as losses, and the level fails
        // only when the second suspect escapes.
        Run("tap RetryMission", "wait 6");
        Assert.False(Levels.IsLevelInPassOnlyState);
        Assert.DoesNotContain("button EndMission", Game.Show());
        Escape(0);
        Assert.Equal("screens: Ingame", Screens());
        Escape(1);
        Assert.Equal("screens: Fail", Screens());
        Assert.Equal(1, Analytics.TotalFailed);
        Assert.Equal(1, Analytics.TotalCompleted);
    }

    [Fact]
    public void AllSuspectsNeedsBothCapturedAndFailsOnAnyEscape()
    {
        StartLevel(1);
        // On level 1, one escape fails the level at once.
        Escape(0);
        Assert.Equal("screens: Fail", Screens());
        Assert.Equal(1, Analytics.TotalFailed);

        Run("tap RetryMission", "wait 6");
        // One capture is not enough here, and no pass-only state is entered.
        Capture(0);
        Assert.Equal("screens: Ingame", Screens());
        Assert.False(Levels.IsLevelInPassOnlyState);
        Assert.DoesNotContain("button EndMission", Game.Show());
        Capture(1);
        Assert.Equal("screens: Pass", Screens());
        Assert.True(SaveDataManager.Instance.LevelInfo[1].IsCompleted);
    }

    [Fact]
    public void CertainSuspectPassesAndFailsOnTheTargetOnly()
    {
        StartLevel(2);
        // On level 2, suspect 1 is the target. Suspect 0 escaping changes nothing, and with it
        // already gone, capturing the target ends the level at once.
        Escape(0);
        Assert.Equal("screens: Ingame", Screens());
        Capture(1);
        Assert.Equal("screens: Pass", Screens());

        Run("tap RetryMission", "wait 6");
        // With the other suspect still present, capturing the target instead waits in the
        // pass-only state until EndMission is tapped.
        Capture(1);
        string Screen = Game.Show();
        Assert.StartsWith("screens: Ingame", Screen);
        Assert.Contains("button EndMission", Screen);
        Assert.Contains("Task: [b]Task Complete[/b]", Screen);
        Assert.True(Levels.IsLevelInPassOnlyState);
        Run("tap EndMission");
        Assert.Equal("screens: Pass", Screens());
        Assert.True(SaveDataManager.Instance.LevelInfo[2].IsCompleted);

        Run("tap RetryMission", "wait 6");
        // Capturing the other suspect does not complete the level, and the target's escape still
        // fails it.
        Capture(0);
        Assert.Equal("screens: Ingame", Screens());
        Assert.DoesNotContain("button EndMission", Game.Show());
        Escape(1);
        Assert.Equal("screens: Fail", Screens());
        Assert.Equal(1, Analytics.TotalFailed);
    }

    [Fact]
    public void PassOnlyStateTurnsAFailOrAQuitIntoAPass()
    {
        StartLevel(0);
        Capture(0);
        // The water crash that fails the level in the hydrolock test counts as a Pass here.
        DriveIntoWater();
        Assert.Equal("screens: Pass", Screens());
        Assert.Equal(0, Analytics.TotalFailed);
        Assert.Equal(1, Analytics.TotalCompleted);

        Run("tap RetryMission", "wait 6");
        Capture(0);
        // Quitting to the menu from the pass-only state also records a completion, which brings
        // the total to 2.
        Run("tap PauseGame", "tap GoMainMenu");
        Assert.Equal("screens: Menu", Screens());
        Assert.Equal(2, Analytics.TotalCompleted);
        Assert.Equal(0, Analytics.TotalFailed);
    }

    [Fact]
    public void APassOnlyStateEndsWithItsLevel()
    {
        StartLevel(0);
        Capture(0);
        Run("tap EndMission", "tap GoMainMenu");
        Assert.Equal(1, Analytics.TotalCompleted);
        // A new level entered after a pass-only one starts outside that state.
        Run("tap GoLevelSelect", "level 2", "tap DebugMissionAccept", "wait 6");
        Assert.False(Levels.IsLevelInPassOnlyState);
        Assert.DoesNotContain("button EndMission", Game.Show());

        Capture(1);
        // Quitting from the pass-only state leaves the game unpaused, with time running at normal
        // speed.
        Run("tap PauseGame", "tap GoMainMenu");
        Assert.Equal(2, Analytics.TotalCompleted);
        Assert.Equal("screens: Menu", Screens());
        Assert.False(GameManager.Instance.IsPaused);
        Assert.Equal(1f, Time.timeScale);
        // Level 1 still fails on one escape, so the pass-only state did not carry over to it.
        Run("tap GoLevelSelect", "level 1", "tap DebugMissionAccept", "wait 6");
        Assert.Equal("screens: Ingame", Screens());
        Escape(0);
        Assert.Equal("screens: Fail", Screens());
    }

    [Fact]
    public void SaveDataSurvivesAReload()
    {
        // Tilt is chosen here so the reload can be checked against a non-default choice. The first
        // attempt passes, and after one retry both suspects escape, giving a failure.
        Run("tap GoLevelSelect", "level 0", "tap DebugMissionAccept", "tap SelectTiltControls", "wait 6");
        Escape(0);
        Capture(1);
        Run("tap RetryMission", "wait 6");
        Escape(0);
        Escape(1);

        // Restart rebuilds the scene on the same save folder, so every value below must come from
        // what was saved to disk.
        Restart();
        Assert.True(Analytics.HasSelectedControls);
        Assert.Equal(GameManager.ControlMethods.Tilt, SaveDataManager.Instance.PlayerSettings.ControlMethod);
        Assert.Equal(GameManager.ControlMethods.Tilt, GameManager.Instance.SelectedControlMethod);
        Assert.Equal(1, Analytics.TotalLevelsUnlocked);
        Assert.Equal(1, Analytics.TotalCompleted);
        Assert.Equal(1, Analytics.TotalRetries);
        Assert.Equal(1, Analytics.TotalFailed);
        Assert.Equal(new[] { true, false, false }, SaveDataManager.Instance.LevelInfo.ConvertAll(Info => Info.IsCompleted).ToArray());
        // Level 1 opens to loading rather than the lock popup after the reload.
        Run("tap GoLevelSelect", "level 1", "tap DebugMissionAccept");
        Assert.Equal("screens: Loading", Screens());
    }

    [Fact]
    public void LevelsAboveTheUnlockedCountAreLocked()
    {
        // On a fresh save, only level 0 offers its brief.
        string Select = Run("tap GoLevelSelect", "show");
        Assert.Contains("button GoBrief level 0", Select);
        Assert.Contains("button LevelLocked level 1", Select);
        Assert.Contains("button LevelLocked level 2", Select);
        // Choosing a locked level keeps the level select open and shows a popup.
        Run("level 1");
        string Locked = Game.Show();
        Assert.StartsWith("screens: LevelSelect", Locked);
        Assert.Contains("PopupTitle: Mission locked!", Locked);

        Run("tap PopupMessageYesButton", "level 0", "tap DebugMissionAccept", "tap SelectJoystickControls", "wait 6");
        Escape(0);
        Capture(1);
        // Completing level 0 unlocks level 1 only.
        Run("tap GoMainMenu", "tap GoLevelSelect");
        Select = Game.Show();
        Assert.Contains("button GoBrief level 1", Select);
        Assert.Contains("button LevelLocked level 2", Select);
        Assert.Contains("BriefTitle: Double Trouble", Run("level 1", "show"));

        // After "key U", level 2 also opens its brief.
        Run("tap GoLevelSelect", "key U");
        Assert.Contains("BriefTitle: Most Wanted", Run("level 2", "show"));
    }

    [Fact]
    public void AmmoRunsOutAndHitsOnlyTheNearestSuspectAheadInRange()
    {
        StartLevel(0);
        WeaponManager Weapons = WeaponManager.Instance;
        // The bullet hits only suspect 0, the nearer one ahead.
        Aim(20, 100);
        Run("tap FireBullet");
        Assert.Equal(0.95f, Health(0), 3);
        Assert.Equal(1f, Health(1), 3);

        // With suspect 0 behind the car, the missile goes to suspect 1.
        Aim(-20, 100);
        Run("tap FireMissile");
        Assert.Equal(0.95f, Health(0), 3);
        Assert.Equal(0.5f, Health(1), 3);

        // Each target is placed 50 past that weapon's range, so neither shot lands and no health
        // changes.
        Aim(-20, Weapons.BulletRange + 50);
        Run("tap FireBullet");
        Aim(-20, Weapons.MissileRange + 50);
        Run("tap FireMissile");
        Assert.Equal(0.95f, Health(0), 3);
        Assert.Equal(0.5f, Health(1), 3);

        // At 0.05 a hit, dropping from 0.95 to 0.55 takes eight hits, so the ninth bullet finds
        // the counter at zero. A missile does 0.5, so none of the loop's missiles can have landed
        // either.
        for (int i = 0; i < 9; i++)
        {
            Aim(20, 100);
            Run("tap FireBullet", "tap FireMissile");
        }
        string Screen = Game.Show();
        Assert.Contains("Missiles: 0", Screen);
        Assert.Contains("Bullets: 0", Screen);
        Assert.Equal(0, Weapons.MissileCount);
        Assert.Equal(0, Weapons.BulletCount);
        Assert.Equal(0.55f, Health(0), 3);

        // Free flight shows unlimited ammo, stored as a count of -1, and firing does not use it
        // up.
        Run("tap PauseGame", "tap GoMainMenu", "tap PlayFreeFlight", "wait 3");
        Run("tap FireMissile", "tap FireMissile", "tap FireMissile", "tap FireBullet");
        Screen = Game.Show();
        Assert.Contains("Missiles: Unlimited", Screen);
        Assert.Contains("Bullets: Unlimited", Screen);
        Assert.Equal(-1, Weapons.MissileCount);
    }

    [Fact]
    public void HydrolockFailsOnceAndARestartArmsItAgain()
    {
        StartLevel(0);
        DriveIntoWater();
        Assert.True(Levels.PlayerFlightHandler.transform.position.y < Levels.PlayerFlightHandler.GetComponent<WaterCollisionHandler>().WaterLevel);
        Assert.Equal("screens: Fail", Screens());
        Assert.Equal(1, Analytics.TotalFailed);
        // Staying in the water for three more seconds adds no second failure.
        Run("wait 3");
        Assert.Equal(1, Analytics.TotalFailed);

        // A retry arms the hydrolock failure again, so a second crash counts again.
        Run("tap RetryMission", "wait 6");
        Assert.Equal("screens: Ingame", Screens());
        DriveIntoWater();
        Assert.Equal("screens: Fail", Screens());
        Assert.Equal(2, Analytics.TotalFailed);
    }

    [Fact]
    public void BackScreenPausesAndResumesToTheStateBefore()
    {
        // Escape during the opening cutscene, 2.5 seconds in, neither pauses nor opens a screen.
        Run("tap GoLevelSelect", "level 0", "tap DebugMissionAccept", "tap SelectJoystickControls", "wait 2.5", "key Escape");
        Assert.Equal("screens: Cutscene", Screens());
        Assert.False(GameManager.Instance.IsPaused);

        // After the cutscene, Escape pauses, and a second Escape layers the back screen over the
        // pause screen.
        Run("wait 4", "key Escape");
        AssertPaused("screens: Pause", true);
        Run("key Escape");
        AssertPaused("screens: Pause, Backscreen", true);
        // Resuming from the back screen returns to the pause screen, still paused.
        Run("tap BackscreenResume");
        AssertPaused("screens: Pause", true);
        Run("tap UnPauseGame");
        AssertPaused("screens: Ingame", false);

        // From the menu, Escape opens the back screen and pauses, and a second Escape closes it
        // and unpauses.
        Run("tap PauseGame", "tap GoMainMenu", "key Escape");
        AssertPaused("screens: Menu, Backscreen", true);
        Run("key Escape");
        AssertPaused("screens: Menu", false);
    }

    void AssertPaused(string Shown, bool Paused)
    {
        // Pause, mute and a time scale of zero must always change together.
        Assert.Equal(Shown, Screens());
        Assert.Equal(Paused, GameManager.Instance.IsPaused);
        Assert.Equal(Paused, GameManager.Instance.IsMuted);
        Assert.Equal(Paused ? 0f : 1f, Time.timeScale);
    }

    [Fact]
    public void EveryThirdRetryOrFailureAsksForAnInterstitial()
    {
        StartLevel(1);
        // A retry from the pause menu at the start does not ask for an interstitial.
        Assert.DoesNotContain("LoadInterstitial", Run("tap PauseGame", "tap RetryMission", "wait 6"));
        // Of the three retries that each follow a failure, only the first goes without an
        // interstitial.
        bool[] Wanted = { false, true, true };
        for (int i = 0; i < 3; i++)
        {
            Escape(0);
            Assert.Equal(Wanted[i], Run("tap RetryMission", "wait 6").Contains("LoadInterstitial"));
        }
        // The closing retry from the pause menu asks for none. That makes five retries in total,
        // three of them after a failure.
        Assert.DoesNotContain("LoadInterstitial", Run("tap PauseGame", "tap RetryMission", "wait 6"));
        Assert.Equal(5, Analytics.TotalRetries);
        Assert.Equal(3, Analytics.TotalFailed);
    }
}
