using System;
using System.Collections.Generic;

// Per-game progress of achievements that need memory. HiredWhenCabinBoys: IDs of hired members
// first seen as cabin boys. Stored in GameDB.Achievements.
[Serializable]
public class AchievementsDB
{
	public List<int> HiredWhenCabinBoys = new List<int>();
}
