using System;
using System.Collections.Generic;

// The tiles discovered during one month. Stored in GameStatsDB.FogOfWarStats.
[Serializable]
public class FogOfWarEventStat
{
	public int Month;
	public int Year;
	public List<MapTileDB> Discovered = new List<MapTileDB>();
}
