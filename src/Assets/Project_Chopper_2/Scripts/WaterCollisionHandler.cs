/*
 * Fails the level with the Hydrolock reason the first time this object drops below WaterLevel
 * during a level, and VehicleResetWaterState re-arms it.
 */
using UnityEngine;

public class WaterCollisionHandler : MonoBehaviour
{
    #region Member Variables
    public float WaterLevel;

    private bool HasHitWater;
    #endregion

    #region Member Functions
    private void Update()
    {
        if (!HasHitWater && LevelManager.Instance.IsInLevel && transform.position.y < WaterLevel)
        {
            // Set before the call, so the failure is sent only once while the object stays under
            // water.
            HasHitWater = true;
            LevelManager.Instance.LevelFail(LevelManager.FailureReasons.Hydrolock);
        }
    }

    public void VehicleResetWaterState()
    {
        HasHitWater = false;
    }
    #endregion
}
