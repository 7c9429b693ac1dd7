using System;

// A crew member was hired, fired, levelled up or died. Stored in GameStatsDB.CrewStats.
[Serializable]
public class CrewEventStat
{
	public enum CrewEventType
	{
		Hired = 0,
		Fired,
		LevelUp,
		Dead
	}

	public CrewEventType EventType;
	public string Name;
	public CrewClassDB.ClassType Class;
	public int Level;
	public TimeStamp Date = new TimeStamp();
}
