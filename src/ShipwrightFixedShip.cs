using System;
using UnityEngine;

/// <summary>
/// The least number of ships of a class a shipwright offers.
/// </summary>
[System.Serializable]
public class ShipwrightFixedShip
{
	public ShipsDB.ShipClassType Class;
	public int Min;
}
