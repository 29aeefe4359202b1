/*
 * Serializable pairing of a screen ID with its list of slot ID strings.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class IAS_Grouping
{
	private List<string> _SlotIDs = new List<string>();

    public int ScreenID { get; set; }

	public List<string> SlotIDs{get{return _SlotIDs;}set{_SlotIDs = value;}}
}
