using System;
using UnityEngine;

// A trivial quest's place on the map (a spot on land or at sea). Quest.IDRef refers to its ID.
// Stored in QuestsDB.TrivialQuests.
[Serializable]
public class TrivialQuest
{
	public enum TrivialQuestType
	{
		CountryLand = 0,	// land of the member's country
		RandomLand,
		RandomSea
	}

	public int ID;
	public float PositionX;
	public float PositionY;

	public Vector2 Position {
		get { return new Vector2(PositionX, PositionY); }
		set { PositionX = value.x; PositionY = value.y; }
	}
}
