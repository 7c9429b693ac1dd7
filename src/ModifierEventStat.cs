/*
 * Stores one modifier event's kind, modifier type, position and date. The position is kept as two
 * floats, which the Position property converts to and from a Vector2. Date starts as a new
 * TimeStamp, not null.
 */
using System;
using UnityEngine;

// A map modifier appeared or disappeared. Stored in GameStatsDB.ModifierStats.
[Serializable]
public class ModifierEventStat
{
	public enum ModifierEventType
	{
		Spawn = 0,
		Disappear
	}

	public ModifierEventType EventType;
	public ModifierInfo.ModifierType Modifier;
	public float PositionX;
	public float PositionY;
	public TimeStamp Date = new TimeStamp();

	public Vector2 Position {
		get { return new Vector2(PositionX, PositionY); }
		set { PositionX = value.x; PositionY = value.y; }
	}
}
