using System;
using System.Collections.Generic;

// Statistics of one game, one list per kind of event, plus the time played. Written by
// StatsManager, shown at the end of the game. Stored in GameDB.Stats.
[Serializable]
public class GameStatsDB
{
	public List<CrewEventStat> CrewStats = new List<CrewEventStat>();
	public List<CaptainEventStat> CaptainStats = new List<CaptainEventStat>();
	public List<ModifierEventStat> ModifierStats = new List<ModifierEventStat>();
	public List<StateEventStat> StateStats = new List<StateEventStat>();
	public List<HarborEventStat> HarborStats = new List<HarborEventStat>();
	public List<ShipEventStat> ShipStats = new List<ShipEventStat>();
	public List<ResearchEventStat> ResearchStats = new List<ResearchEventStat>();
	public List<QuestEventStat> QuestStats = new List<QuestEventStat>();
	public List<PirateEventStat> PirateStats = new List<PirateEventStat>();
	public List<FogOfWarEventStat> FogOfWarStats = new List<FogOfWarEventStat>();
	public int PlayingSeconds;
}
