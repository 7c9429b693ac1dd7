using System;
using System.Collections.Generic;

// Ships on sale at the shipwright, drawn for the month and year given. Stored in GameDB.Shipwright.
[Serializable]
public class ShipwrightDB
{
	public int Month;
	public int Year;
	public List<AvailableShip> Ships = new List<AvailableShip>();

	public ShipwrightDB DeepCopy()
	{
		return Utils.DeepCopy<ShipwrightDB>(this);
	}

	public void RemoveShip(AvailableShip ship)
	{
		Ships.Remove(ship);
	}
}
