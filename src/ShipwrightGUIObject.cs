using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The objects of the shipwright screen shown for one shipwright level.
/// </summary>
[Serializable]
public class ShipwrightGUIObject
{
	public int Level;
	public List<GameObject> GUIObjects;
	// Where the close button sits for this level.
	public GameObject OKCancelAnchor;
}
