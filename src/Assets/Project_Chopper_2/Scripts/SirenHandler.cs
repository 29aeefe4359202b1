/*
 * Turns a vehicle's siren lights on or off together by setting every object in SirenLights active
 * or inactive.
 */
using System.Collections.Generic;
using UnityEngine;

public class SirenHandler : MonoBehaviour
{
    #region Member Variables
    public List<GameObject> SirenLights = new List<GameObject>();
    #endregion

    #region Member Functions
    public void SetSirenState(bool State)
    {
        for (int i = 0; i < SirenLights.Count; i++)
        {
            SirenLights[i].SetActive(State);
        }
    }
    #endregion
}
