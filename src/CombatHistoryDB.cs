using System;
using System.Collections.Generic;

// Every combat fought in this game, oldest first. Stored in GameDB.CombatHistory.
[Serializable]
public class CombatHistoryDB
{
	public List<CombatItem> Combats = new List<CombatItem>();

	// The most recent combat, null if none was fought yet
	public CombatItem GetLastCombat()
	{
		return Combats.Count == 0 ? null : Combats[Combats.Count - 1];
	}
}
