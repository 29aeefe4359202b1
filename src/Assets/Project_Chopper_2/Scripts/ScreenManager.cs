/*
 * Switches UI screens kept in Screens, which is indexed by ScreenType's numeric value, so the list
 * needs one object per enum member in the same order.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScreenManager : MonoBehaviour
{
    #region Enums
    public enum ScreenType
    {
        Menu,
        LevelSelect,
        Brief,
        ControlSelect,
        Loading,
        Cutscene,
        Ingame,
        Pause,
        Pass,
        Fail,
        Backscreen,
    }
    #endregion

    #region Member Variables
    public static ScreenManager Instance;

    public List<GameObject> Screens = new List<GameObject>();
    #endregion

    #region Member Functions
    private void Awake()
    {
        Instance = (Instance == null) ? this : Instance;
    }

    // HideOthers false shows the screen over the current one (the back screen)
    public void SetScreen(ScreenType Type, bool HideOthers = true)
    {
        if (!HideOthers)
        {
            Screens[(int)Type].SetActive(true);
            return;
        }

        // Exclusive mode leaves only the requested screen active, e.g. SetScreen(ScreenType.Pause)
        // leaves only index 7 on.
        for (int i = 0; i < Screens.Count; i++)
        {
            Screens[i].SetActive(i == (int)Type);
        }
    }

    public void HideScreen(ScreenType Type)
    {
        // Changes only this screen, so an overlay shown without hiding others can be removed while
        // the one beneath stays.
        Screens[(int)Type].SetActive(false);
    }
    #endregion
}
