using System;
using UnityEngine;

/// <summary>
/// The reward factor of a delivery between two cities.
/// </summary>
[System.Serializable]
public class CitiesDistanceFactor
{
	public CityDB.CityID City1;
	public CityDB.CityID City2;
	public int Factor;
}
