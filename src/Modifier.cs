using System;
using UnityEngine;

// One modifier placed on the sea map (whale area, migration route, storm, pirates, shipwreck,
// legendary creature...). Stored in ModifierDB.Modifiers; its static effects are in ModifierInfo.
[Serializable]
public class Modifier
{
	public int ID;
	public ModifierInfo.ModifierType Type;

	// Position and direction on the map, kept as floats so that they are written with the save data
	public float PositionX;
	public float PositionY;
	public float DirectionX;
	public float DirectionY;

	public bool Visible;
	public bool FogOfWarVisible;	// currently inside the ship's sight
	public bool FogOfWarSpotted;	// has been seen at least once
	public TimeStamp StartTime = new TimeStamp();

	public Vector2 Position {
		get { return new Vector2(PositionX, PositionY); }
		set { PositionX = value.x; PositionY = value.y; }
	}

	public Vector2 Direction {
		get { return new Vector2(DirectionX, DirectionY); }
		set { DirectionX = value.x; DirectionY = value.y; }
	}
}
