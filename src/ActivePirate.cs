using System;
using UnityEngine;

// One pirate of this game: its name, the modifier (or quest pirate) it belongs to, where it sails
// and its state of mind. Stored in PiratesDB.Pirates.
[Serializable]
public class ActivePirate
{
	public int ID;
	public int IDRef;	// the pirate area modifier, or the quest pirate when Special
	public string Name;
	public bool Special;
	public bool Spotted;

	public PiratesDB.PirateStatus Status;
	public TimeStamp StatusDate = new TimeStamp();

	public PirateBehaviour.PirateStatus CurrentStatus;
	public TimeStamp StartPassive = new TimeStamp();
	public bool CollidedInLastChase;
	public int HitsTaken;

	// Kept as floats so that they are written with the save data
	public float PositionX;
	public float PositionY;
	public float DestX;
	public float DestY;

	public Vector2 Position {
		get { return new Vector2(PositionX, PositionY); }
		set { PositionX = value.x; PositionY = value.y; }
	}

	public Vector2 Dest {
		get { return new Vector2(DestX, DestY); }
		set { DestX = value.x; DestY = value.y; }
	}
}
