/*
 * Keeps the player's analytics counters, control setting and per-level completion flags in memory,
 * and stores them as one XML document under Application.persistentDataPath. Awake replaces the
 * three public fields with what an existing file holds. Start then pads the level list to the
 * level count LevelManager reports. Other scripts change the fields through Instance, and SaveData
 * wraps the current objects in a SaveFile and writes them back, so changes reach disk only when it
 * is called.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public class SaveDataManager : MonoBehaviour
{
    #region Data Classes
    public class AnalyticsData
    {
        public bool HasSelectedControls;
        public int TotalLevelsUnlocked;
        public int TotalSkipped;
        public int TotalRetries;
        public int TotalCompleted;
        public int TotalFailed;
    }

    public class SettingsData
    {
        public GameManager.ControlMethods ControlMethod;
    }

    public class LevelInfoData
    {
        public bool IsCompleted;
    }

    /// <summary>
    /// Root element of the XML document; its field initializers supply the defaults used when
    /// nothing has been saved yet.
    /// </summary>
    public class SaveFile
    {
        public AnalyticsData PlayerAnalytics = new AnalyticsData();
        public SettingsData PlayerSettings = new SettingsData();
        public List<LevelInfoData> LevelInfo = new List<LevelInfoData>();
    }
    #endregion

    #region Member Variables
    public static SaveDataManager Instance;

    public AnalyticsData PlayerAnalytics = new AnalyticsData();

    public SettingsData PlayerSettings = new SettingsData();

    public List<LevelInfoData> LevelInfo = new List<LevelInfoData>();

    private string SavePath
    {
        get { return Path.Combine(Application.persistentDataPath, "SaveData.xml"); }
    }
    #endregion

    #region Member Functions
    private void Awake()
    {
        // Keeps whichever instance woke first; a later instance still loads the file into its own
        // fields.
        Instance = (Instance == null) ? this : Instance;

        if (File.Exists(SavePath))
        {
            using (FileStream Stream = File.OpenRead(SavePath))
            {
                SaveFile LoadedData = (SaveFile)new XmlSerializer(typeof(SaveFile)).Deserialize(Stream);
                PlayerAnalytics = LoadedData.PlayerAnalytics;
                PlayerSettings = LoadedData.PlayerSettings;
                LevelInfo = LoadedData.LevelInfo;
            }
        }
    }

    private void Start()
    {
        // LevelManager may not have woken before this Awake, so the levels are counted here
        while (LevelInfo.Count < LevelManager.Instance.LevelData.Count)
        {
            // New entries have IsCompleted false, e.g. 3 saved entries and 5 levels gives two new
            // ones, while a save with more entries than levels keeps all of them.
            LevelInfo.Add(new LevelInfoData());
        }
    }

    public void SaveData()
    {
        SaveFile DataToSave = new SaveFile { PlayerAnalytics = PlayerAnalytics, PlayerSettings = PlayerSettings, LevelInfo = LevelInfo };
        // File.Create truncates an earlier save, so the file holds only this snapshot.
        using (FileStream Stream = File.Create(SavePath))
        {
            new XmlSerializer(typeof(SaveFile)).Serialize(Stream, DataToSave);
        }
    }
    #endregion
}
