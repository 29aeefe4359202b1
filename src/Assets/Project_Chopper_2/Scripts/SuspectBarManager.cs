/*
 * Tracks the suspects of the current level, shows each one's health as a percentage label, and
 * reports to LevelManager once when a suspect is destroyed or gets too far from the player.
 * SetupBars fills ActiveVehicles in the same order as the labels, and WeaponManager lowers
 * CachedHealth on these entries. Update turns that health into label text and a single destroyed
 * or escaped report per suspect.
 */
using System.Collections.Generic;
using UnityEngine;

public class SuspectBarManager : MonoBehaviour
{
    #region Nested Classes
    /// <summary>
    /// Per-suspect state for one level; IsReported stops the same suspect from being reported
    /// twice.
    /// </summary>
    public class ActiveVehicleData
    {
        public SuspectDataStorage SuspectData;

        // 1 = whole, 0 = destroyed
        public float CachedHealth = 1f;

        public bool IsReported;

        public ActiveVehicleData(SuspectDataStorage InSuspectData)
        {
            SuspectData = InSuspectData;
        }
    }
    #endregion

    #region Member Variables
    public static SuspectBarManager Instance;

    public GameObject BarsContainer;

    public List<UILabel> HealthLabels = new List<UILabel>();

    public List<ActiveVehicleData> ActiveVehicles = new List<ActiveVehicleData>();
    #endregion

    #region Member Functions
    private void Awake()
    {
        Instance = (Instance == null) ? this : Instance;
    }

    public void SetupBars(List<SuspectDataStorage> Suspects)
    {
        // Cleared first, so a level with no suspects (null) leaves nothing for Update or
        // WeaponManager to act on.
        ActiveVehicles.Clear();

        if (Suspects == null)
        {
            BarsContainer.SetActive(false);
            return;
        }

        BarsContainer.SetActive(true);
        for (int i = 0; i < Suspects.Count; i++)
        {
            ActiveVehicles.Add(new ActiveVehicleData(Suspects[i]));
        }

        for (int i = 0; i < HealthLabels.Count; i++)
        {
            // Labels past the suspect count are hidden; Update indexes HealthLabels by vehicle
            // index, so there must be at least as many labels as suspects.
            HealthLabels[i].gameObject.SetActive(i < Suspects.Count);
        }
    }

    private void Update()
    {
        for (int i = 0; i < ActiveVehicles.Count; i++)
        {
            // A report may end the level
            if (!LevelManager.Instance.IsInLevel)
            {
                return;
            }

            ActiveVehicleData CurrentVehicle = ActiveVehicles[i];
            // The label keeps updating after a report; e.g. CachedHealth 0.456 shows "Suspect #1:
            // 46%", and a value below zero shows 0%.
            HealthLabels[i].text = "Suspect #" + (i + 1) + ": " + (Mathf.Clamp01(CurrentVehicle.CachedHealth) * 100f).ToString("0") + "%";

            if (CurrentVehicle.IsReported)
            {
                continue;
            }

            // Destruction is checked before distance, so a suspect at zero health that is also out
            // of range counts as destroyed, not escaped.
            if (CurrentVehicle.CachedHealth <= 0)
            {
                CurrentVehicle.IsReported = true;
                LevelManager.Instance.OnSuspectDestroyed(i);
            }
            else if (Vector3.Distance(LevelManager.Instance.PlayerFlightHandler.transform.position, CurrentVehicle.SuspectData.SelfTransform.position) > CurrentVehicle.SuspectData.EscapeDistance)
            {
                CurrentVehicle.IsReported = true;
                LevelManager.Instance.OnSuspectEscaped(i);
            }
        }
    }
    #endregion
}
