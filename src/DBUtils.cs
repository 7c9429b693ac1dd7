/*
 * Acts as a singleton hub over the saved game state (GameDB) and the static definition tables
 * (GameStaticDB), and caches scene managers for other code to reach. It repairs
 * crew-to-compartment assignments against the ship's built upgrades and slot counts, and builds
 * default whaleboat crews by seat role. It also runs ship upgrade research: a purchase either
 * raises the level at once or queues a city-bound research entry, and later queries compare
 * elapsed days with the next level's build time. Init must run before any other member, since
 * every method reads gameDB or gameStaticDB.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.Generic;
using Smooth.Slinq;
using System.Xml.Linq;
using System.Runtime.Serialization.Formatters.Binary;

public partial class DBUtils : Singleton<DBUtils>
{
    /// <summary>
    /// Mutable save-game state: ship, crew, captain, current city and time.
    /// </summary>
    GameDB gameDB = null;
    /// <summary>
    /// Static tables such as ship types, ship classes, compartments and upgrade levels, read
    /// through the GameStaticDB property.
    /// </summary>
    GameStaticDB gameStaticDB = null;
    EventsData eventsData = null;
    public NavigationModifiersManager ModifiersManager = null;
    public ShipNavigation ShipNavigation = null;
    SeaAreasManager seaAreasManager = null;
    CombatSpecs combatSpecs = null;
    QuestManager questManager = null;
    GameOverGUIManager gameOverManager = null;
    GenericPopupManager popupManager = null;
    WindsManager windsManager = null;
    public FogOfWarManager fogOfWarManager = null;
    public SoundManager SoundManager = null;
    public VisibilityGraphData GraphData = null;
    public StatsManager Stats = null;

    protected DBUtils ()
    {

    }

    /// <summary>
    /// Stores both databases and caches each scene manager with FindObjectOfType, which yields null
    /// when no active object of that type exists, so it should run once the scene's managers are
    /// present.
    /// </summary>
    public void Init( GameDB db,  GameStaticDB staticDb )
    {
        gameDB = db;
        gameStaticDB = staticDb;
        ModifiersManager = FindObjectOfType<NavigationModifiersManager>();
        ShipNavigation = FindObjectOfType<ShipNavigation>();
        eventsData = FindObjectOfType<EventsData>();
        seaAreasManager = FindObjectOfType<SeaAreasManager>();
        combatSpecs = FindObjectOfType<CombatSpecs>();
        questManager = FindObjectOfType<QuestManager>();
        gameOverManager = FindObjectOfType<GameOverGUIManager>();
        popupManager = FindObjectOfType<GenericPopupManager>();
        fogOfWarManager = FindObjectOfType<FogOfWarManager>();
        windsManager = FindObjectOfType<WindsManager>();
        SoundManager = FindObjectOfType<SoundManager>();
    }

    /// <summary>
    /// Clears only the scene manager references; gameDB, gameStaticDB, GraphData and Stats keep
    /// their values, so the database getters still work afterwards.
    /// </summary>
    public void ShutDown()
    {
        ModifiersManager = null;
        ShipNavigation = null;
        eventsData = null;
        seaAreasManager = null;
        combatSpecs = null;
        questManager = null;
        gameOverManager = null;
        popupManager = null;
        fogOfWarManager = null;
        windsManager = null;
        SoundManager = null;
    }

    public GameStaticDB GameStaticDB
    {
        get
        {
            return gameStaticDB;
        }
    }
    public  GameDB GameDB
    {
        get
        {
            return gameDB;
        }
    }

    /// <summary>
    /// toRemove is the ship's live Assignments list, not a copy, so every RemoveAll, Remove and Add
    /// below edits the saved assignments directly.
    /// </summary>
    public void FixCrewArrangement()
    {
        List<CrewRoomAssignment> toRemove = gameDB.Ship.Assignments;
        // Drops assignments that point at a crew ID with no hired member; CrewIndex -1 is the
        // captain and is kept.
        toRemove.RemoveAll (a => a.CrewIndex != -1 && gameDB.Crew.Members.Slinq ().FirstOrDefault (m => m.Ownership == CrewMember.OwnershipType.Hired && m.ID == a.CrewIndex) == null);

        ShipCompartmentDB[] compartments = gameStaticDB.Ships.ShipCompartments;
        ShipTypeDB shipType = gameStaticDB.Ships.GetShipType (gameDB.Ship.Ship);

        // Iteration i == -1 handles the captain; indices 0 to HiredCrew.Count - 1 then handle each
        // hired member.
        for (int i = -1; i < gameDB.HiredCrew.Count; i++) {
            CrewRoomAssignment curMemberAssignment;
            int memberIndex;
            if (i == -1) {
                curMemberAssignment = gameDB.Ship.GetCaptainAssignment();
                memberIndex = -1;
            }
            else {
                CrewMember member = gameDB.GetHiredMember (i);
                memberIndex = member.ID;
                curMemberAssignment = gameDB.Ship.GetAssignmentFromCrewIndex (memberIndex);
            }

            if (curMemberAssignment != null) {
                // First throws if the static table has no entry for the assigned compartment.
                ShipCompartmentDB curCompartment = compartments.First (c => c.Compartment == curMemberAssignment.Compartment);
                // An assignment is invalid when its compartment's upgrade is unbuilt (level 0),
                // not offered for this ship type, or its slot is past the slot count. Example: on
                // a Medium ship a compartment with Slots -1 has 2 slots, so an assignment in slot
                // 2 is removed.
                if (gameDB.Ship.UpgradeLevels[(int)curCompartment.Upgrade] == 0 || !shipType.AvailableUpgrades.Contains (curCompartment.Upgrade) ||
                    GetCompartmentSlots (curMemberAssignment.Compartment) <= curMemberAssignment.Slot) {
                    toRemove.Remove (curMemberAssignment);
                    curMemberAssignment = null;
                }
            }

            // An unplaced member goes to the first compartment, in table order, that admits
            // members and is built and available, trying slot 0, then 1 if it has at least 2
            // slots, then 2 if it has at least 3. If none is free the member stays unassigned.
            // Each new assignment joins the same list, so later members see that slot as taken.
            if (curMemberAssignment == null) {
                foreach (ShipCompartmentDB compartment in compartments) {
                    if (compartment.AllowsMemberIn && gameDB.Ship.UpgradeLevels [(int)compartment.Upgrade] > 0 && shipType.AvailableUpgrades.Contains (compartment.Upgrade) &&
                        gameDB.Ship.GetAssignmentFromCompartment (compartment.Compartment, 0) == null) {
                        CrewRoomAssignment a = new CrewRoomAssignment ();
                        a.Compartment = compartment.Compartment;
                        a.CrewIndex = memberIndex;
                        a.Slot = 0;
                        toRemove.Add (a);
                        break;
                    }
                    else if (compartment.AllowsMemberIn && gameDB.Ship.UpgradeLevels [(int)compartment.Upgrade] > 0 && shipType.AvailableUpgrades.Contains (compartment.Upgrade) &&
                        GetCompartmentSlots (compartment.Compartment) > 1 &&
                        gameDB.Ship.GetAssignmentFromCompartment (compartment.Compartment, 1) == null) {
                        CrewRoomAssignment a = new CrewRoomAssignment ();
                        a.Compartment = compartment.Compartment;
                        a.CrewIndex = memberIndex;
                        a.Slot = 1;
                        toRemove.Add (a);
                        break;
                    }
                    else if (compartment.AllowsMemberIn && gameDB.Ship.UpgradeLevels [(int)compartment.Upgrade] > 0 && shipType.AvailableUpgrades.Contains (compartment.Upgrade) &&
                        GetCompartmentSlots (compartment.Compartment) > 2 &&
                        gameDB.Ship.GetAssignmentFromCompartment (compartment.Compartment, 2) == null) {
                        CrewRoomAssignment a = new CrewRoomAssignment ();
                        a.Compartment = compartment.Compartment;
                        a.CrewIndex = memberIndex;
                        a.Slot = 2;
                        toRemove.Add (a);
                        break;
                    }
                }
            }
        }

    }

    /// <summary>
    /// A compartment's Slots value of -1 means the count follows the ship's class: Small 1, Medium
    /// 2, Large 3, and 0 for any other class.
    /// </summary>
    public int GetCompartmentSlots( ShipsDB.ShipCompartmentType compartment )
    {
        ShipCompartmentDB curCompartment = gameStaticDB.Ships.GetCompartment (compartment);
        if (curCompartment.Slots != -1)
            return curCompartment.Slots;

        ShipTypeDB shipType = gameStaticDB.Ships.GetShipType (gameDB.Ship.Ship);
        switch (shipType.Class) {
            case ShipsDB.ShipClassType.Small:
                return 1;
            case ShipsDB.ShipClassType.Medium:
                return 2;
            case ShipsDB.ShipClassType.Large:
                return 3;
        }

        return 0;
    }

    CrewWhaleboatAssignment PlaceCaptainInWhaleboat( Whaleboat whaleboat, int slot )
    {
        return new CrewWhaleboatAssignment { CrewIndex = -1, WhaleboatID = whaleboat.ID, Slot = slot };
    }

    CrewWhaleboatAssignment PlaceMemberInWhaleboat( Whaleboat whaleboat, CrewMember member, int slot )
    {
        return new CrewWhaleboatAssignment { CrewIndex = member.ID, WhaleboatID = whaleboat.ID, Slot = slot };
    }

    /// <summary>
    /// Seat 0 goes to a Hunting captain, seat 1 to a Sailing captain, and seat 2 otherwise. Never
    /// returns null.
    /// </summary>
    CrewWhaleboatAssignment PlaceCaptainInBestPlaceInWhaleboat( Whaleboat whaleboat )
    {
        int slot = 2;
        switch( gameDB.Captain.GetMaxWorkingSkill() ) {
            case CrewClassDB.WorkingSkillType.Hunting:
                slot = 0;
                break;
            case CrewClassDB.WorkingSkillType.Sailing:
                slot = 1;
                break;
        }

        return PlaceCaptainInWhaleboat( whaleboat, slot );
    }

    /// <summary>
    /// Returns the first member in list order whose class matches, or null when none does; no
    /// ranking is applied beyond list order.
    /// </summary>
    CrewWhaleboatAssignment PlaceBestMembersInWhaleboat( Whaleboat whaleboat, List<CrewMember> members, CrewClassDB.ClassType crewClass, int slot )
    {
        foreach (CrewMember member in members) {
            if (member.Class == crewClass)
                return PlaceMemberInWhaleboat (whaleboat, member, slot);
        }
        return null;
    }

    /// <summary>
    /// For each of seats 0 to 2 that has no entry for this boat in assignments, takes the front
    /// member from members and seats them there. Members is shared with the caller and shrinks as
    /// people are seated, so later boats draw from what is left. The new entries only reach
    /// assignments when the caller adds the returned list.
    /// </summary>
    List<CrewWhaleboatAssignment> FillWhaleboat (Whaleboat whaleboat, ref List<CrewMember> members, List<CrewWhaleboatAssignment> assignments)
    {
        List<CrewWhaleboatAssignment> result = new List<CrewWhaleboatAssignment> ();

        for (int i = 0; i < 3; i++) {
            bool slotTaken = false;
            foreach (CrewWhaleboatAssignment assignment in assignments) {
                if (assignment.WhaleboatID == whaleboat.ID && assignment.Slot == i) {
                    slotTaken = true;
                    break;
                }
            }

            if (!slotTaken) {
                if (members.Count > 0) {
                    CrewMember member = members [0];
                    members.Remove (member);
                    result.Add (PlaceMemberInWhaleboat (whaleboat, member, i));
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Works in two passes. The first pass seats the captain on the first boat only, because
    /// PlaceCaptainInBestPlaceInWhaleboat never returns null, then adds a Harpooner to seat 0 and a
    /// Sailor to seat 1 unless the captain holds that seat. The second pass fills every remaining
    /// seat from the rest of the hired crew in list order. Example: a Hunting captain takes seat 0
    /// of the first boat, the harpooner is skipped there, a sailor takes seat 1, and seat 2 is
    /// filled in the second pass.
    /// </summary>
    public void SetDefaultWhaleboatArrangement()
    {
        List<CrewWhaleboatAssignment> assignments = new List<CrewWhaleboatAssignment> ();
        List<CrewMember> crew = gameDB.GetHiredCrewMembers ().ToList ();
        bool captainAssigned = false;

        foreach (Whaleboat whaleboat in gameDB.Ship.Whaleboats) {
            bool assignHarpooner = true;
            bool assignOarsman = true;

            if (!captainAssigned) {
                CrewWhaleboatAssignment captainAssign = PlaceCaptainInBestPlaceInWhaleboat( whaleboat );
                if( captainAssign != null ) {
                    captainAssigned = true;
                    if( captainAssign.Slot == 0 ) assignHarpooner = false; else if( captainAssign.Slot == 1 ) assignOarsman = false;
                    assignments.Add( captainAssign );
                }
            }

            if (assignHarpooner) {
                CrewWhaleboatAssignment harpoonerAssign = PlaceBestMembersInWhaleboat (whaleboat, crew, CrewClassDB.ClassType.Harpooner, 0);
                if (harpoonerAssign != null) {
                    crew.RemoveAll (c => c.ID == harpoonerAssign.CrewIndex);
                    assignments.Add (harpoonerAssign);
                }
            }

            if (assignOarsman) {
                CrewWhaleboatAssignment oarsmanAssign = PlaceBestMembersInWhaleboat (whaleboat, crew, CrewClassDB.ClassType.Sailor, 1);
                if (oarsmanAssign != null) {
                    crew.RemoveAll (c => c.ID == oarsmanAssign.CrewIndex);
                    assignments.Add (oarsmanAssign);
                }
            }
        }

        foreach (Whaleboat whaleboat in gameDB.Ship.Whaleboats) {
            assignments.AddRange (FillWhaleboat (whaleboat, ref crew, assignments));
        }

        // Replaces the previous whaleboat assignments entirely.
        gameDB.Ship.WhaleboatsAssignments = assignments;
    }

    /// <summary>
    /// Entries whose ID lookup returns null are skipped, so the result may hold fewer people than
    /// the boat has assignments.
    /// </summary>
    public List<CrewMember> GetMembersInWhaleboat( Whaleboat whaleboat )
    {
        List<CrewMember> members = new List<CrewMember> ();
        foreach (CrewWhaleboatAssignment assignment in gameDB.Ship.WhaleboatsAssignments) {
            if (assignment.WhaleboatID == whaleboat.ID) {
                CrewMember member = gameDB.Crew.GetCrewMemberFromID (assignment.CrewIndex);
                if (member != null)
                    members.Add (member);
            }
        }
        return members;
    }

    /// <summary>
    /// Finds the first entry with CrewIndex -1, the captain; it returns false with a null boat and
    /// slot -1 when the captain has no seat.
    /// </summary>
    public bool GetCaptainWhaleboatAssignment( out Whaleboat whaleboat, out int slot )
    {
        foreach (CrewWhaleboatAssignment assignment in gameDB.Ship.WhaleboatsAssignments) {
            if (assignment.CrewIndex == -1) {
                whaleboat = gameDB.Ship.GetWhaleboat (assignment.WhaleboatID);
                slot = assignment.Slot;
                return true;
            }
        }
        whaleboat = null;
        slot = -1;
        return false;
    }

    /// <summary>
    /// The count comes from the class of the current ship type, not from the length of the ship's
    /// Whaleboats list.
    /// </summary>
    public int GetWhaleboatCount()
    {
        ShipTypeDB shipType = GameStaticDB.Ships.GetShipType (GameDB.Ship.Ship);
        ShipClassDB shipClass = GameStaticDB.Ships.GetShipClass (shipType.Class);
        return shipClass.Whaleboats;
    }

    /// <summary>
    /// Only one research may run per city at a time, and a given upgrade may be researched in only
    /// one place. Level 5 is the cap. The price is looked up by level alone, so every upgrade type
    /// shares the same cost per level. Example: an upgrade at level 2 is checked against the level
    /// 3 price.
    /// </summary>
    public bool CanResearchUpgrade( ShipsDB.ShipUpgradeType upgrade )
    {
        foreach (ResearchingUpgrade research in gameDB.Ship.CurrentResearches) {
            if (research.City == gameDB.CurrentCity || research.Upgrade == upgrade)
                return false;
        }

        ShipUpgradeTypeDB upgradeInfo = gameStaticDB.Ships.GetShipUpgradeType (upgrade);
        int curLevel = gameDB.Ship.UpgradeLevels[(int)upgrade];

        if (curLevel == 5)
            return false;

        ShipUpgradeLevelDB nextUpgrade = gameStaticDB.Ships.GetShipUpgradeLevel (curLevel + 1);
        if (nextUpgrade.Price > gameDB.Captain.Cash)
            return false;

        if (upgradeInfo.PrerequisiteSkill != SkillsDB.SkillLevelType.NoSkill)
            return IsSkillActive (upgradeInfo.PrerequisiteSkill);

        return true;
    }

    /// <summary>
    /// Cash is charged at purchase in both branches. With BuildDays 0 the level rises at once and
    /// ship quality is recomputed; otherwise a research entry records the city and the current time
    /// as its start.
    /// </summary>
    public bool StartResearchShipUpgrade( ShipsDB.ShipUpgradeType upgrade )
    {
        if (!CanResearchUpgrade (upgrade))
            return false;

        int curLevel = gameDB.Ship.UpgradeLevels[(int)upgrade];
        ShipUpgradeLevelDB nextUpgrade = gameStaticDB.Ships.GetShipUpgradeLevel (curLevel + 1);
        if( nextUpgrade.BuildDays == 0 ) {
            gameDB.Ship.UpgradeLevels[(int)upgrade]++;
            gameDB.Ship.ShipQuality = GetShipQualityFromType( gameDB.Ship.Ship );
        } else {
            ResearchingUpgrade researching = new ResearchingUpgrade();
            researching.City = gameDB.CurrentCity;
            researching.StartDate = new TimeStamp( gameDB.CurrentTime );
            researching.Upgrade = upgrade;
            gameDB.Ship.CurrentResearches.Add( researching );
        }
        AddCash( -nextUpgrade.Price );
        // Logs the purchase with the level being bought, curLevel + 1.
        Stats.AddResearchStat (ResearchEventStat.ResearchEventType.Bought, upgrade, curLevel + 1, gameDB.CurrentCity);
        return true;
    }

    /// <summary>
    /// Returns the city of the first research entry for this upgrade, or NoCity when none exists.
    /// </summary>
    public CityDB.CityID GetCityWhereUpgradeIsBeingResearched( ShipsDB.ShipUpgradeType upgrade )
    {
        ResearchingUpgrade researching = gameDB.Ship.CurrentResearches.Slinq ().FirstOrDefault (r => r.Upgrade == upgrade);
        if (researching == null)
            return CityDB.CityID.NoCity;

        return researching.City;
    }

    public bool IsUpgradeCurrentlyResearchedInCurrentCity( ShipsDB.ShipUpgradeType upgrade )
    {
        ResearchingUpgrade researching = gameDB.Ship.CurrentResearches.Slinq().FirstOrDefault( r => r.City == gameDB.CurrentCity && r.Upgrade == upgrade );
        return researching != null;
    }

    public TimeStamp GetResearchEndDate( ShipsDB.ShipUpgradeType upgrade )
    {
        return GetResearchEndDate (upgrade, gameDB.CurrentCity);
    }

    /// <summary>
    /// Returns null when this upgrade is not being researched in the given city. The end date is
    /// the start date plus the BuildDays of the level after the current one, built from day, month
    /// and year only, so any time of day is dropped.
    /// </summary>
    public TimeStamp GetResearchEndDate( ShipsDB.ShipUpgradeType upgrade, CityDB.CityID city )
    {
        ResearchingUpgrade researching = gameDB.Ship.CurrentResearches.Slinq().FirstOrDefault( r => r.City == city && r.Upgrade == upgrade );
        if (researching == null)
            return null;

        int curLevel = gameDB.Ship.UpgradeLevels[(int)upgrade];
        ShipUpgradeLevelDB nextUpgrade = gameStaticDB.Ships.GetShipUpgradeLevel (curLevel + 1);

        DateTime endDate = researching.StartDate.GetDateTime ().AddDays (nextUpgrade.BuildDays);
        return new TimeStamp (endDate.Day, endDate.Month, endDate.Year);
    }

    /// <summary>
    /// Lists upgrades in this city that are still in progress, meaning fewer whole days have passed
    /// than the next level's BuildDays. It is the complement of GetUpgradesToInstall for the same
    /// city.
    /// </summary>
    public List<ShipsDB.ShipUpgradeType> GetResearchingUpgradesInCity( CityDB.CityID city )
    {
        List<ShipsDB.ShipUpgradeType> researched = new List<ShipsDB.ShipUpgradeType>();
        foreach (ResearchingUpgrade researching in gameDB.Ship.CurrentResearches) {
            int curLevel = gameDB.Ship.UpgradeLevels[(int)researching.Upgrade];
            ShipUpgradeLevelDB upgradeInfo = gameStaticDB.Ships.GetShipUpgradeLevel( curLevel + 1 );
            TimeSpan diff = gameDB.CurrentTime.GetDateTime().Subtract( researching.StartDate.GetDateTime() );
            if( diff.Days < upgradeInfo.BuildDays && researching.City == city ) {
                researched.Add( researching.Upgrade );
            }
        }

        return researched;
    }

    /// <summary>
    /// An upgrade is ready once elapsed whole days reach BuildDays. Example: started on day 1 with
    /// BuildDays 10, on day 11 the span is 10 days, so it is listed. Entries are only read here;
    /// nothing is removed from CurrentResearches.
    /// </summary>
    public List<ShipsDB.ShipUpgradeType> GetUpgradesToInstall( CityDB.CityID city )
    {
        List<ShipsDB.ShipUpgradeType> toInstall = new List<ShipsDB.ShipUpgradeType>();
        foreach (ResearchingUpgrade researching in gameDB.Ship.CurrentResearches) {
            int curLevel = gameDB.Ship.UpgradeLevels[(int)researching.Upgrade];
            ShipUpgradeLevelDB nextUpgrade = gameStaticDB.Ships.GetShipUpgradeLevel(curLevel + 1);
            TimeSpan diff = gameDB.CurrentTime.GetDateTime().Subtract(researching.StartDate.GetDateTime());
            if (diff.Days >= nextUpgrade.BuildDays && researching.City == city) {
                toInstall.Add(researching.Upgrade);
            }
        }
        return toInstall;
    }

    /// <summary>
    /// Uses the current city as stored in gameDB.
    /// </summary>
    public List<ShipsDB.ShipUpgradeType> GetUpgradesToInstallInCurrentCity()
    {
        return GetUpgradesToInstall( gameDB.CurrentCity );
    }
}
