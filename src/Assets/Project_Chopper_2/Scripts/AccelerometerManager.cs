/*
 * Turns phone tilt into the shared Horizontal and Vertical axes, but only while tilt controls are
 * selected. Each axis is the difference from the reading saved by SetCalibrationAngle, which is
 * zero until calibrated.
 */
using UnityEngine;

public class AccelerometerManager : MonoBehaviour
{
    #region Member Variables
    public static AccelerometerManager Instance;

    private Vector3 CalibrationAcceleration;
    #endregion

    #region Member Functions
    private void Awake()
    {
        Instance = (Instance == null) ? this : Instance;
    }

    // The present tilt becomes level
    public void SetCalibrationAngle()
    {
        CalibrationAcceleration = Input.acceleration;
    }

    private void Update()
    {
        if (GameManager.Instance.SelectedControlMethod != GameManager.ControlMethods.Tilt)
        {
            return;
        }

        Vector3 Acceleration = Input.acceleration;
        InputManager.Instance.SetAxis("Horizontal", Acceleration.x - CalibrationAcceleration.x);
        InputManager.Instance.SetAxis("Vertical", Acceleration.y - CalibrationAcceleration.y);
    }
    #endregion
}
