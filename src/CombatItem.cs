using System;
using System.Collections.Generic;
using UnityEngine;

// One fought combat: when and where, its result and the enemies killed. DeadActors/Outcome are
// filled by the first combat system, DeadActors2/Outcome2 by the new one. Stored in CombatHistoryDB.Combats.
[Serializable]
public class CombatItem
{
	public enum CombatType
	{
		Normal = 0,
		MobyDick,
		LegendaryCreature
	}

	public CombatType Type;
	public TimeStamp Date = new TimeStamp();
	public float PositionX;
	public float PositionY;
	public int IDModifier = -1;
	public int IDQuest = -1;

	public CombatState.CombatResult Outcome;
	public List<CombatActor> DeadActors = new List<CombatActor>();
	public NewCombatManager.CombatResult Outcome2;
	public List<NewCombatActor> DeadActors2 = new List<NewCombatActor>();

	public Vector2 Position {
		get { return new Vector2(PositionX, PositionY); }
		set { PositionX = value.x; PositionY = value.y; }
	}
}
