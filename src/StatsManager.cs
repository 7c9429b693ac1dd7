/*
 * Records dated gameplay events into the stat lists of the GameDB held by Singleton<LevelManager>,
 * and counts playing time. Each Add method fills one event record, stamps it with a TimeStamp
 * built from gameDB.CurrentTime and appends it to the matching list. Firing a crew member cancels
 * a same-day hire instead of logging both events, and the RemoveAll...OfToday methods drop records
 * dated on the current calendar day. Fog-of-war discoveries are grouped into one record per month
 * rather than one per event. A coroutine started in Start adds to PlayingSeconds about once per
 * second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Smooth.Delegates;

using Smooth.Slinq;
using UnityEngine;

public class StatsManager : MonoBehaviour
{
  void Start()
  {
    StartCoroutine(AddGameStatSecond());
  }

  public void AddCrewMemberStat(CrewEventStat.CrewEventType ev, CrewMember member)
  {
    GameDB gameDB = Singleton<LevelManager>.Instance.gameDB;

    // A same-day hire match compares Name and Class, not the member's ID. When one is found, every
    // such hire record is removed and no Fired record is written, so hiring and firing on the same
    // day leaves zero entries instead of two.
    if (ev == CrewEventStat.CrewEventType.Fired)
    {
      if (gameDB.Stats.CrewStats.Slinq().FirstOrDefault(s => s.EventType == CrewEventStat.CrewEventType.Hired && s.Name == member.Name && s.Class == member.Class && s.Date.IsSameDate(Singleton<LevelManager>.Instance.gameDB.CurrentTime)) != null)
      {
        gameDB.Stats.CrewStats.RemoveAll(s => s.EventType == CrewEventStat.CrewEventType.Hired && s.Name == member.Name && s.Class == member.Class && s.Date.IsSameDate(Singleton<LevelManager>.Instance.gameDB.CurrentTime));
        return;
      } 
    }

    CrewEventStat stat = new CrewEventStat();
    stat.EventType = ev;
    stat.Name = member.Name;
    stat.Class = member.Class;
    stat.Date = new TimeStamp(Singleton<LevelManager>.Instance.gameDB.CurrentTime);
    // The level is looked up by member ID at the moment of the event, so the record keeps the
    // level as it was then.
    stat.Level = Singleton<DBUtils>.Instance.GetLevel(member.ID);
    Singleton<LevelManager>.Instance.gameDB.Stats.CrewStats.Add(stat);
  }

  public void RemoveAllCrewMemberStatsOfToday()
  {
    GameDB gameDB = Singleton<LevelManager>.Instance.gameDB;

    // Day, month and year are compared field by field, so the time of day is ignored. Crew records
    // of every event type dated today are removed, not only hires.
    gameDB.Stats.CrewStats.RemoveAll(s => s.Date.Day == gameDB.CurrentTime.Day && 
      s.Date.Month == gameDB.CurrentTime.Month && s.Date.Year == gameDB.CurrentTime.Year);

  }

  public void AddCaptainStat(CaptainEventStat.CaptainEventType ev)
  {
    CaptainEventStat stat = new CaptainEventStat();
    stat.EventType = ev;
    // Prestige and captain level are read when the event happens, which makes each record a
    // snapshot.
    stat.Prestige = Singleton<DBUtils>.Instance.GetPrestige();
    stat.Level = Singleton<DBUtils>.Instance.GetCaptainLevel();
    stat.Date = new TimeStamp(Singleton<LevelManager>.Instance.gameDB.CurrentTime);
    Singleton<LevelManager>.Instance.gameDB.Stats.CaptainStats.Add(stat);
  }

  public void AddModifierStat(ModifierEventStat.ModifierEventType ev, Modifier modifier)
  {
    ModifierEventStat stat = new ModifierEventStat();
    stat.EventType = ev;
    stat.Modifier = modifier.Type;
    stat.Position = modifier.Position;
    stat.Date = new TimeStamp(Singleton<LevelManager>.Instance.gameDB.CurrentTime);
    Singleton<LevelManager>.Instance.gameDB.Stats.ModifierStats.Add(stat);
  }

  public void AddStateStat(StateEventStat.StateEventType ev, CrewStateSpecsDB.CrewStateType state, string targetName)
  {
    StateEventStat stat = new StateEventStat();
    stat.EventType = ev;
    stat.TargetName = targetName;
    stat.State = state;
    stat.Date = new TimeStamp(Singleton<LevelManager>.Instance.gameDB.CurrentTime);
    Singleton<LevelManager>.Instance.gameDB.Stats.StateStats.Add(stat);
  }

  public void AddHarborStat(HarborEventStat.HarborEventType ev, CityDB.CityID city, int safedockID)
  {
    HarborEventStat stat = new HarborEventStat();
    stat.EventType = ev;
    stat.City = city;
    stat.SafeDockID = safedockID;
    stat.Date = new TimeStamp(Singleton<LevelManager>.Instance.gameDB.CurrentTime);
    Singleton<LevelManager>.Instance.gameDB.Stats.HarborStats.Add(stat);
  }

  public void AddShipStat()
  {
    ShipEventStat stat = new ShipEventStat();
    stat.ShipBoughtType = Singleton<LevelManager>.Instance.gameDB.Ship.Ship;
    stat.ShipBoughtQuality = Singleton<LevelManager>.Instance.gameDB.Ship.ShipQuality;
    stat.ShipName = Singleton<LevelManager>.Instance.gameDB.Ship.Name;
    stat.Date = new TimeStamp(Singleton<LevelManager>.Instance.gameDB.CurrentTime);
    Singleton<LevelManager>.Instance.gameDB.Stats.ShipStats.Add(stat);
  }

  public void AddResearchStat(ResearchEventStat.ResearchEventType ev, ShipsDB.ShipUpgradeType upgrade, int level, CityDB.CityID city)
  {
    ResearchEventStat stat = new ResearchEventStat();
    stat.EventType = ev;
    stat.Upgrade = upgrade;
    stat.Level = level;
    stat.City = city;
    stat.Date = new TimeStamp(Singleton<LevelManager>.Instance.gameDB.CurrentTime);
    Singleton<LevelManager>.Instance.gameDB.Stats.ResearchStats.Add(stat);
  }

  /// <summary>
  /// Today's ResearchStats entries are cleared along with the ship records, using the same day,
  /// month and year match.
  /// </summary>
  public void RemoveAllShipStatsOfToday()
  {
    GameDB gameDB = Singleton<LevelManager>.Instance.gameDB;
    gameDB.Stats.ShipStats.RemoveAll(s => s.Date.Day == gameDB.CurrentTime.Day &&
      s.Date.Month == gameDB.CurrentTime.Month && s.Date.Year == gameDB.CurrentTime.Year);

    gameDB.Stats.ResearchStats.RemoveAll(s => s.Date.Day == gameDB.CurrentTime.Day &&
      s.Date.Month == gameDB.CurrentTime.Month && s.Date.Year == gameDB.CurrentTime.Year);
  }

  public void AddQuestStat(QuestEventStat.QuestEventType ev, Quest quest)
  {
    QuestEventStat stat = new QuestEventStat();
    stat.EventType = ev;
    stat.Type = quest.Type;
    stat.Number = quest.Number; 
    stat.Date = new TimeStamp(Singleton<LevelManager>.Instance.gameDB.CurrentTime);
    Singleton<LevelManager>.Instance.gameDB.Stats.QuestStats.Add(stat);
  }

  public void AddPirateStat(PirateEventStat.PirateEventType ev, ActivePirate pirate)
  {
    PirateEventStat stat = new PirateEventStat();
    stat.EventType = ev;
    stat.Name = pirate.Name;
    stat.Position = pirate.Position;
    stat.Date = new TimeStamp(Singleton<LevelManager>.Instance.gameDB.CurrentTime);
    Singleton<LevelManager>.Instance.gameDB.Stats.PirateStats.Add(stat);
  }

  public void AddFogOfWarStat(List<MapTileDB> newTiles)
  {
    GameDB gameDB = Singleton<LevelManager>.Instance.gameDB;
    // There is at most one record per month and year, found by matching gameDB.CurrentTime. A new
    // one with an empty list is created and added on the first discovery of the month.
    FogOfWarEventStat stat = Singleton<LevelManager>.Instance.gameDB.Stats.FogOfWarStats.Slinq().FirstOrDefault(s => s.Month == gameDB.CurrentTime.Month && s.Year == gameDB.CurrentTime.Year);

    if (stat == null)
    {
      stat = new FogOfWarEventStat();
      stat.Month = gameDB.CurrentTime.Month;
      stat.Year = gameDB.CurrentTime.Year;
      stat.Discovered = new List<MapTileDB>();
      Singleton<LevelManager>.Instance.gameDB.Stats.FogOfWarStats.Add(stat);
    }

    stat.Discovered.AddRange(newTiles);
    // Distinct uses MapTileDB's equality and replaces the list with a new one, so tiles reported
    // twice within a month are stored once.
    stat.Discovered = stat.Discovered.Slinq().Distinct().ToList();
  }

  /// <summary>
  /// The loop never exits and ticks on WaitForSeconds, which follows scaled game time, so it counts
  /// only while this component's coroutine keeps running.
  /// </summary>
  IEnumerator AddGameStatSecond()
  {
    while (true)
    {
      // Other level types do not add to playing time.
      if (Singleton<LevelManager>.Instance.CurrentLevelType == LevelManager.LevelType.Harbor ||
          Singleton<LevelManager>.Instance.CurrentLevelType == LevelManager.LevelType.Navigation)
      {
        Singleton<LevelManager>.Instance.gameDB.Stats.PlayingSeconds++;
      }
      yield return new WaitForSeconds(1);
    }
  }
}
