/*
 * Holds the mutable state of a running game: crew roster, captain, ship, map modifiers, quests,
 * stats and the flags describing how the session started. Hired crew is stored as a list of crew
 * IDs whose order is the UI order, and the lookup methods translate between that index, the ID and
 * the CrewMember record held in Crew. Removing a member changes three stores together: the
 * member's ownership, the hired ID list and the ship's assignments. The context-menu methods are
 * editor actions that bulk-edit modifiers, quests and crew IDs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class GameDB : MonoBehaviour
{    
    public CrewDB Crew;
    public CaptainDB Captain;
    /// <summary>
    /// IDs into Crew; a member's position here is the index used by GetHiredMember and returned by
    /// GetHiredMemberIndexFromID.
    /// </summary>
    public List<int> HiredCrew;
    public NonCityHarborsDB NonCityHarbors;
    public TimeStamp CurrentTime;
    public CityDB.CityID CurrentCity;    
    public TimeStamp LastCityVisitedTime;
    public ModifierDB Modifiers;
    public ShipDB Ship;
    public ActiveQuestsDB Quests;
    public NewspaperDB Newspaper;
    public ShipwrightDB Shipwright;
    public bool Demo;

    public CombatHistoryDB CombatHistory;
    public List<CrewMember> DeadMembers;
    public ActiveNotificationsDB Notifications;
    public GuiConfig GUIConfig;
    public CityHarborsDB CityHarbors;
    public QuestsDB ActiveQuests;
    public PiratesDB Pirates;
    public FogOfWarDB FogOfWar;
    public WindsDB Winds;
    public bool NewGame;
    public bool FromSaveGame;
    public bool Tutorial;
    public SeaAreasDB.SeaAreaType CurrentSeaArea;
    public bool LevelingUp;
    public ActiveEvents2DB EventsHistory;
    public GameStatsDB Stats;
    public StoredEventsDB GameplayEventsHappened;
    [SaveDefaultValueType("false")]
    public bool Ironman;
    public CombatDeploymentsDB CombatDeployments;
    public AchievementsDB Achievements;
        
	// Use this for initialization
    void OnLevelLoaded()
    {
        // Both the container and its list are created on demand, so later code can append events
        // without null checks whatever state was assigned before the level loaded.
        if (GameplayEventsHappened == null)
        {
            GameplayEventsHappened = new StoredEventsDB();
        }
        if (GameplayEventsHappened.EventsHappened == null)
        {
            GameplayEventsHappened.EventsHappened = new List<StoredEventInstance>();
        }
    }

    public CrewMember GetHiredMember(int uiIndex)
    {
        // Any index outside 0..Count-1 yields null instead of throwing.
        if (uiIndex >= HiredCrew.Count || uiIndex < 0)
        {
            return null;
        }
        else
        {
            int ID = HiredCrew[uiIndex];
            CrewMember member = Crew.GetCrewMemberFromID(ID);
            return member;
        }
    }

    public CrewMember[] GetHiredCrewMembers()
    {
        List<CrewMember> members = new List<CrewMember>();
        // The result keeps HiredCrew order, so element i is the member at UI index i.
        for(int i=0; i<HiredCrew.Count ; i++)
        {
            members.Add(GetHiredMember(i));
        }

        return members.ToArray();
    }

    public int GetHiredMemberIndexFromID(int ID)
    {
        // Returns the first matching position, or -1 when the ID is not in the hired list.
        for (int i = 0; i < HiredCrew.Count; i++)
        {
            if (HiredCrew[i] == ID)
            {
                return i;
            }
        }

        return -1;
    }

    public void RemoveMemberFromCrew(int ID)
    {
        // The record stays in Crew, marked Inactive; only the hired ID and the ship assignment are
        // dropped, and List.Remove drops only the first occurrence of the ID.
        CrewMember member = Crew.GetCrewMemberFromID(ID);
        member.Ownership = CrewMember.OwnershipType.Inactive;
        HiredCrew.Remove(ID);
        Ship.RemoveAssigment(ID);
    }

    public void TutorialFix()   
    {
        // Replaces each stats list and the stored events with new empty lists, discarding
        // everything recorded so far.
        Stats.CrewStats = new List<CrewEventStat>();
        Stats.CaptainStats = new List<CaptainEventStat>();
        Stats.ModifierStats = new List<ModifierEventStat>();
        Stats.StateStats = new List<StateEventStat>();
        Stats.HarborStats = new List<HarborEventStat>();
        Stats.ShipStats = new List<ShipEventStat>();
        Stats.ResearchStats = new List<ResearchEventStat>();
        Stats.QuestStats = new List<QuestEventStat>();
        Stats.PirateStats = new List<PirateEventStat>();
        Stats.FogOfWarStats = new List<FogOfWarEventStat>();
        GameplayEventsHappened.EventsHappened = new List<StoredEventInstance>();
    }

    [ContextMenu("Show all modifiers")]
    public void SetAllModifiersVisible()
    {
        foreach (Modifier m in Modifiers.Modifiers)
        {
            m.Visible = true;
            m.FogOfWarVisible = true;
            m.FogOfWarSpotted = true;
        }
    }

    [ContextMenu("Fix Vectors for Serialization")]
    void FixVectorsForSerialization()
    {
        foreach (Modifier m in Modifiers.Modifiers)
        {
            // Copies the Vector2 coordinates into plain float fields, for every modifier and for
            // the ship's map position.
            m.PositionX = m.Position.x;
            m.PositionY = m.Position.y;
        }

        Ship.MapPositionX = Ship.MapPosition.x;
        Ship.MapPositionY = Ship.MapPosition.y;
    }

    [ContextMenu("Accept All Legendary Quests")]
    void AcceptAllLegendaryQuests()
    {
        // Appends the IDs of every available legendary creature quest; IDs already in
        // AcceptedQuests are appended again.
        ActiveQuests.AcceptedQuests.AddRange(
            ActiveQuests.Quests.Where(q =>
                    q.Type == QuestsSpecsDB.QuestType.LegendaryCreature &&
                    q.Status == QuestsSpecsDB.QuestStatusType.Available).Select(q => q.ID));
    }

    [ContextMenu("Reward All Legendary Quests")]
    void RewardAllLegendaryQuests()
    {
        // Same selection as above but for quests with Success status, appended to RewardedQuests.
        ActiveQuests.RewardedQuests.AddRange(
            ActiveQuests.Quests.Where(q =>
                    q.Type == QuestsSpecsDB.QuestType.LegendaryCreature &&
                    q.Status == QuestsSpecsDB.QuestStatusType.Success).Select(q => q.ID));
    }

    [ContextMenu("Reset unique id to all crew members")]
    private void ResetCrewUniqueID()
    {
        // Sets IDUnique to -1 on every member in Crew, hired or not.
        Crew.Members.ForEach((m) => { m.IDUnique = -1; });
    }
}
