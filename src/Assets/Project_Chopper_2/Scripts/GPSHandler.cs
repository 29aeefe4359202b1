using UnityEngine;

public class GPSHandler : MonoBehaviour
{
    #region Member Variables
    public Transform Arrow;

    public UILabel DistanceLabel;
    #endregion

    #region Member Functions
    // AIController passes (target, false, suspect or player flying, true); the flags are not needed to point the arrow
    public void SetDestination(Vector3 Position, bool FollowRoads, bool IsAnyoneFlying, bool ShowDistance)
    {
        Transform PlayerTransform = LevelManager.Instance.PlayerFlightHandler.transform;
        Vector3 Direction = Position - PlayerTransform.position;

        float TargetHeading = Mathf.Atan2(Direction.x, Direction.z) * Mathf.Rad2Deg;
        Arrow.localEulerAngles = new Vector3(0, 0, PlayerTransform.eulerAngles.y - TargetHeading);

        DistanceLabel.text = Direction.magnitude.ToString("0") + "m";
    }
    #endregion
}
