/*
 * Reports whether this object is below a fixed WaterLevel height, without acting on it.
 */
using UnityEngine;

public class WaterDetectionHandler : MonoBehaviour
{
    #region Member Variables
    public float WaterLevel;

    public bool IsInWater
    {
        get { return transform.position.y < WaterLevel; }
    }
    #endregion
}
