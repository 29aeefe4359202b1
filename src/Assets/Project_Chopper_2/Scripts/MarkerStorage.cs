/*
 * Groups MarkerData records in one list that starts empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class MarkerStorage
{
    public List<MarkerData> Data = new List<MarkerData>();
}
