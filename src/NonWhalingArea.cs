using System;
using UnityEngine;

// A spot of the map without whales, used as a false lead by whaling area quests. Stored in ModifierDB.NonWhalingAreas.
[Serializable]
public class NonWhalingArea : WhalingAreaSpec
{
	public int ID;
	public float PositionX;
	public float PositionY;

	public Vector2 Position {
		get { return new Vector2(PositionX, PositionY); }
		set { PositionX = value.x; PositionY = value.y; }
	}
}
