/*
 * Serializable setup of one mission, kept in LevelManager's LevelData list and indexed by level
 * number. It holds the brief and cutscene text, the spawn and suspect start transforms, the
 * ammunition counts and the cutscene length.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LevelDataStorage
{
    #region Brief
    public string LevelTitle;

    public string LevelDescription;
    #endregion

    #region Level Setup
    public LevelManager.LevelTypes LevelType;

    public int RequiredSuspectID;

    public List<SuspectDataStorage> SuspectVehicles = new List<SuspectDataStorage>();

    public Transform PlayerSpawnTransform;

    public CCTVHandler CCTV;

    public GameObject Container;

    public int TotalMissiles;

    public int TotalBullets;
    #endregion

    #region Cutscene
    public float CutsceneTime;

    public string CutsceneTopLeftText;

    public string Task;
    #endregion
}
