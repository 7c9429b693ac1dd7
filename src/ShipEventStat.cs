using System;

// A ship was bought. Stored in GameStatsDB.ShipStats.
[Serializable]
public class ShipEventStat
{
	public ShipsDB.ShipType ShipBoughtType;
	public ShipsDB.ShipQualityType ShipBoughtQuality;
	public string ShipName;
	public TimeStamp Date = new TimeStamp();
}
