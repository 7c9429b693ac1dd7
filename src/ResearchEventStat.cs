using System;

// A ship upgrade was bought or finished its research in City. Stored in GameStatsDB.ResearchStats.
[Serializable]
public class ResearchEventStat
{
	public enum ResearchEventType
	{
		Bought = 0,
		Researched
	}

	public ResearchEventType EventType;
	public ShipsDB.ShipUpgradeType Upgrade;
	public int Level;
	public CityDB.CityID City;
	public TimeStamp Date = new TimeStamp();
}
