/*
 * Moves a stick thumb by drag deltas, keeps it within Radius of the centre, and publishes its
 * position divided by Radius as the Horizontal and Vertical axes, each within -1..1. Any press or
 * release recentres it. With Radius 100, a drag to (120, 160) is 200 away, scales by 0.5 to (60,
 * 80), and gives axes 0.6 and 0.8.
 */
using UnityEngine;

public class Joystick_NGUI : MonoBehaviour
{
    #region Member Variables
    public static Joystick_NGUI Instance;

    public Transform Thumb;

    public float Radius = 100f;
    #endregion

    #region Member Functions
    private void Awake()
    {
        Instance = (Instance == null) ? this : Instance;
    }

    // NGUI gives no touch point, so a press starts the stick at its centre and a release lets it go back
    private void OnPress(bool IsPressed)
    {
        ResetPosition();
    }

    private void OnDrag(Vector2 Delta)
    {
        float X = Thumb.localPosition.x + Delta.x;
        float Y = Thumb.localPosition.y + Delta.y;
        float Distance = (float)System.Math.Sqrt(X * X + Y * Y);

        if (Distance > Radius)
        {
            X *= Radius / Distance;
            Y *= Radius / Distance;
        }

        SetThumbPosition(X, Y);
    }

    public void ResetPosition()
    {
        SetThumbPosition(0, 0);
    }

    private void SetThumbPosition(float X, float Y)
    {
        Thumb.localPosition = new Vector3(X, Y, Thumb.localPosition.z);
        InputManager.Instance.SetAxis("Horizontal", X / Radius);
        InputManager.Instance.SetAxis("Vertical", Y / Radius);
    }
    #endregion
}
