using System;

// A ship on sale at the shipwright. Stored in ShipwrightDB.Ships.
[Serializable]
public class AvailableShip
{
	public string Name;
	public ShipsDB.ShipType Ship;
	public ShipsDB.ShipQualityType Quality;
}
