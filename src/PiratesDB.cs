using System;
using System.Collections.Generic;

// The pirates of this game and their status. Stored in GameDB.Pirates.
[Serializable]
public class PiratesDB
{
	public enum PirateStatus
	{
		InWild = 0,	// not yet on the map
		Active,		// sailing on the map
		Hunting,	// chasing the player's ship
		Captured,
		Defeated,
		Removed
	}

	public List<ActivePirate> Pirates = new List<ActivePirate>();
}
