using System;
using UnityEngine;

// A pirate spawned, was met, captured or killed. Stored in GameStatsDB.PirateStats.
[Serializable]
public class PirateEventStat
{
	public enum PirateEventType
	{
		Spawned = 0,
		Encountered,
		Captured,
		Killed
	}

	public PirateEventType EventType;
	public string Name;
	public float PositionX;
	public float PositionY;
	public TimeStamp Date = new TimeStamp();

	public Vector2 Position {
		get { return new Vector2(PositionX, PositionY); }
		set { PositionX = value.x; PositionY = value.y; }
	}
}
