using System;
using UnityEngine;

// A spot of the map where the player may build a safe dock; Nations empty means any nation.
// Stored in SafeDocksDB.Slots.
[Serializable]
public class SafeDockSlot
{
	public int ID;
	public float PositionX;
	public float PositionY;
	public NationDB.NationType[] Nations = new NationDB.NationType[0];

	public Vector2 Position {
		get { return new Vector2(PositionX, PositionY); }
		set { PositionX = value.x; PositionY = value.y; }
	}
}
