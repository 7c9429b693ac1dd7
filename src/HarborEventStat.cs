using System;

// A harbor was created (a player-built safe dock). Stored in GameStatsDB.HarborStats.
[Serializable]
public class HarborEventStat
{
	public enum HarborEventType
	{
		Created = 0
	}

	public HarborEventType EventType;
	public CityDB.CityID City;
	public int SafeDockID;
	public TimeStamp Date = new TimeStamp();
}
