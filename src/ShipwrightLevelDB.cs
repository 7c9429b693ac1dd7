using System;
using UnityEngine;

/// <summary>
/// What a shipwright of one level offers: a number of random ships and a minimum per ship class.
/// </summary>
[System.Serializable]
public class ShipwrightLevelDB
{
	public int Level;
	public int AmountRandomShips;
	public ShipwrightFixedShip[] FixedShips;
}
