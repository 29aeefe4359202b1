/*
 * Each frame sets the sibling ButtonHandler to GoBrief when LevelID is at most the unlocked-level
 * count or the all-levels cheat is on, and to LevelLocked otherwise.
 */
using UnityEngine;

public class LevelButtonData : MonoBehaviour
{
    #region Member Variables
    public int LevelID;

    private ButtonHandler SelfButtonHandler;
    #endregion

    #region Member Functions
    private void Awake()
    {
        SelfButtonHandler = GetComponent<ButtonHandler>();
    }

    private void Update()
    {
        bool IsUnlocked = LevelID <= SaveDataManager.Instance.PlayerAnalytics.TotalLevelsUnlocked || LevelManager.Instance.AllLevelsCheatActive;
        SelfButtonHandler.ButtonActionType = IsUnlocked ? ButtonHandler.ButtonType.GoBrief : ButtonHandler.ButtonType.LevelLocked;
    }
    #endregion
}
