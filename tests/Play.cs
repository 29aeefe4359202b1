using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the example's scene from a fresh start, with its own save folder.
public abstract class Play : IDisposable
{
    /// <summary>
    /// A new GUID folder per test object, so tests never read each other's saves.
    /// </summary>
    protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "chopper-" + Guid.NewGuid().ToString("N"));

    protected Play()
    {
        Directory.CreateDirectory(SaveFolder);
        Restart();
    }

    // Quits and starts the program again on the same save folder
    protected void Restart()
    {
        // The save path is set after the reset and before the build, so anything the build loads
        // comes from this test's folder.
        Engine.Reset();
        Application.persistentDataPath = SaveFolder;
        Scene.Build();
    }

    // Runs the commands as the start reads them and returns all they printed
    protected string Run(params string[] Lines)
    {
        string Output = "";
        foreach (string Line in Lines)
        {
            Output += Game.Execute(Line) + "\n";
        }
        return Output;
    }

    // From the menu into a level's game view, choosing joystick controls on the first start
    protected string StartLevel(int Level)
    {
        // "key U" opens every level. Once controls are saved, the later tap finds no button and
        // only prints that. Six seconds covers the loading screen and the cutscene.
        return Run("tap GoLevelSelect", "key U", "level " + Level, "tap DebugMissionAccept", "tap SelectJoystickControls", "wait 6");
    }

    protected static LevelManager Levels => LevelManager.Instance;

    public void Dispose()
    {
        // Recursive, so files the game saved here are removed too.
        Directory.Delete(SaveFolder, true);
    }
}
