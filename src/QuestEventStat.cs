using System;

// A quest was accepted or resolved. Stored in GameStatsDB.QuestStats.
[Serializable]
public class QuestEventStat
{
	public enum QuestEventType
	{
		Accepted = 0,
		Resolved
	}

	public QuestEventType EventType;
	public QuestsSpecsDB.QuestType Type;
	public int Number;
	public TimeStamp Date = new TimeStamp();
}
