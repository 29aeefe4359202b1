/*
 * Keeps named float axes that the stick and tilt code write and others read. Each SetAxis replaces
 * the previous value, and GetAxis returns 0 for a name never set.
 */
using System.Collections.Generic;
using UnityEngine;

public class InputManager : MonoBehaviour
{
    #region Member Variables
    public static InputManager Instance;

    private Dictionary<string, float> Axes = new Dictionary<string, float>();
    #endregion

    #region Member Functions
    private void Awake()
    {
        Instance = (Instance == null) ? this : Instance;
    }

    public void SetAxis(string AxisName, float Value)
    {
        Axes[AxisName] = Value;
    }

    public float GetAxis(string AxisName)
    {
        float Value;
        Axes.TryGetValue(AxisName, out Value);
        return Value;
    }
    #endregion
}
