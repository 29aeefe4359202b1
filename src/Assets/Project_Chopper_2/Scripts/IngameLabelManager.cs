/*
 * Holds in-game labels indexed by LabelType, so UpdateLabel(Task, text) writes Labels[0]. The list
 * needs one label per type used.
 */
using System.Collections.Generic;
using UnityEngine;

public class IngameLabelManager : MonoBehaviour
{
    #region Enums
    public enum LabelType
    {
        Task,
    }
    #endregion

    #region Member Variables
    public static IngameLabelManager Instance;

    public List<UILabel> Labels = new List<UILabel>();
    #endregion

    #region Member Functions
    private void Awake()
    {
        Instance = (Instance == null) ? this : Instance;
    }

    public void UpdateLabel(LabelType Type, string Text)
    {
        Labels[(int)Type].text = Text;
    }
    #endregion
}
