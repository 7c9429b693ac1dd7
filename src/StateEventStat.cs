using System;

// A state (illness, wound...) was added to or removed from the captain or a member named
// TargetName. Stored in GameStatsDB.StateStats.
[Serializable]
public class StateEventStat
{
	public enum StateEventType
	{
		Added = 0,
		Removed
	}

	public StateEventType EventType;
	public CrewStateSpecsDB.CrewStateType State;
	public string TargetName;
	public TimeStamp Date = new TimeStamp();
}
