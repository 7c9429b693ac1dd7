using System;

// A ship upgrade being built in a city's shipwright since StartDate. Stored in ShipDB.CurrentResearches.
[Serializable]
public class ResearchingUpgrade
{
	public ShipsDB.ShipUpgradeType Upgrade;
	public CityDB.CityID City;
	public TimeStamp StartDate = new TimeStamp();
}
