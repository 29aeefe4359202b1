/*
 * Registers the first instance to wake as a globally reachable singleton and holds no other state.
 */
using UnityEngine;

public class SkyTrafficManager : MonoBehaviour
{
    #region Member Variables
    public static SkyTrafficManager Instance;
    #endregion

    #region Member Functions
    private void Awake()
    {
        Instance = (Instance == null) ? this : Instance;
    }
    #endregion
}
