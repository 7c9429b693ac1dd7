using System;

// The captain levelled up or gained prestige. Stored in GameStatsDB.CaptainStats.
[Serializable]
public class CaptainEventStat
{
	public enum CaptainEventType
	{
		LevelUp = 0,
		PrestigeUp
	}

	public CaptainEventType EventType;
	public int Prestige;
	public int Level;
	public TimeStamp Date = new TimeStamp();
}
