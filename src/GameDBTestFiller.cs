/*
 * Builds a fresh test game state from inspector-set lists and random values and writes it into the
 * GameDB on the same GameObject. FillDB, run from the component's context menu, reads city,
 * nation, language, class, captain, ship and calendar data from the scene's GameStaticDB, then
 * builds crew, captain, map modifiers, non-city harbors and ship in turn, assigning them to GameDB
 * only at the end. The two entry classes are serializable so whale areas and migration routes can
 * be edited as inspector lists, then turned into Modifier records plus side tables linked by
 * modifier ID. GameDB fields not assigned at the end keep their previous values.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class WhaleAreaEntry
{
    public ModifierInfo.ModifierType Type;              
    public Vector2 Position;                            
    public EnemiesDB.EnemyCategory EnemyType;           
    /// <summary>
    /// NewsAppearanceOrder and NewsPostfix are copied unchanged into the WhaleTypeInArea built for
    /// this area.
    /// </summary>
    public int NewsAppearanceOrder;                     
    public string NewsPostfix;                          
}

[System.Serializable]
public class WhaleRouteEntry
{
    /// <summary>
    /// Copied as given into WhaleRouteInfo; they are modifier IDs in the running numbering FillDB
    /// assigns, not indexes into any one entry list.
    /// </summary>
    public int IDMatingModifier;
    public int IDFeedingModifier;
    public int RouteOrder;
    public WhaleRouteInfo.RoutePieceSize Size;
    public Vector2 Position;
    public int ZRotation;
}

public class GameDBTestFiller : MonoBehaviour {

    public CityDB.CityID City;
    public int HiredCrewNumber;
    public int MaxHiredCrew;
    public List<ModifierEntry> StartModifiers;
    public List<WhaleAreaEntry> StartWhaleAreas;
    public List<WhaleRouteEntry> StartRoutes;
    public List<ShipsDB.ShipUpgradeType> StartUpgrades;
    
	
    [ContextMenu("Fill Game Database")]
	void FillDB () {

        // Setup references
        GameDB DB = GetComponent<GameDB>();
        GameStaticDB SDB = (GameStaticDB)FindObjectOfType(typeof(GameStaticDB));

        // Create the crew list
        List<CrewMember> crewList = new List<CrewMember>();  
        List<int> hiredIDList = new List<int>();        

        // Create the hired crew
        CityDB startCity = SDB.GetCityRecord(this.City);
        NationDB startNation = SDB.GetNationRecord(startCity.Nation);
        LanguageDB startLanguage = SDB.GetLanguageRecord(startNation.Language);
        // Hired members get IDs 0 to HiredCrewNumber-1 because crewList starts empty; with 3 hired
        // that is 0, 1 and 2, and crewList[i].ID equals i.
        for (int i = 0; i < HiredCrewNumber; i++)
        {
            CrewMember member = new CrewMember();
            member = new CrewMember();
            member.ID = i;
            member.Name = Utils.GetRandomArrayElement<string>(startLanguage.Names);
            member.Class = Utils.GetRandomEnumElement<CrewClassDB.ClassType>();
            // Integer Random.Range excludes its upper bound, so members other than cabin boys get
            // 3500 to 5499 XP, while cabin boys start at 0.
            member.XP = (member.Class == CrewClassDB.ClassType.CabinBoy) ? 0 : (UnityEngine.Random.Range(3500, 5500));
            member.LastCombatMorale = 0;
            member.HasKilledLegendary = false;
            CrewClassDB memberClassInfo = SDB.GetClassFromType(member.Class);
            int level = SDB.CrewInfo.GetLevelFromXP(member.XP);
            int hpMax = memberClassInfo.GetHPMaxFromLevel(level);
            // HP falls between 1 and hpMax-1 since the upper bound is exclusive, so members start
            // below the maximum for their level.
            member.HP = UnityEngine.Random.Range(1, hpMax);
            member.Ownership = CrewMember.OwnershipType.Hired;
            member.ActiveBranch = SkillsDB.SkillType.NoSkill;
            crewList.Add(member);
            hiredIDList.Add(crewList[i].ID);
        }

        // Create the available crew
        foreach (CrewClassDB.ClassType cType in System.Enum.GetValues(typeof(CrewClassDB.ClassType)))
        {
            ProfessionDB cProf = SDB.GetProfessionRecord(0, cType);
            // Yields between MinCrew and MaxCrew-1 members for this class.
            int num = UnityEngine.Random.Range(cProf.MinCrew, cProf.MaxCrew);
            for (int i = 0; i < num; i++)
            {
                CrewMember member = new CrewMember();
                // IDs continue after the hired ones: with 3 hired, the first available member gets
                // ID 3, keeping each ID equal to its index in crewList.
                member.ID = crewList.Count;
                member.Name = Utils.GetRandomArrayElement<string>(startLanguage.Names);
                member.Class = cType;
                member.XP = (member.Class == CrewClassDB.ClassType.CabinBoy) ? 0 : UnityEngine.Random.Range(3500, 5500);                
                CrewClassDB memberClassInfo = SDB.GetClassFromType(member.Class);
                int level = SDB.CrewInfo.GetLevelFromXP(member.XP);
                int hpMax = memberClassInfo.GetHPMaxFromLevel(level);
                member.HP = UnityEngine.Random.Range(1, hpMax);
                member.LastCombatMorale = 0;
                member.HasKilledLegendary = false;
                member.Ownership = CrewMember.OwnershipType.Available;
                member.ActiveBranch = SkillsDB.SkillType.NoSkill;
                crewList.Add(member);
            }
        }

        // Fill the crew db
        CrewDB crew = new CrewDB();
        crew.Members = crewList;        

        // Fill the captain
        CaptainDB captain = new CaptainDB();
        captain.Name = "Jonas Harrow";
        // XP of 10000 to 15499; the level derived from it sets both the HP ceiling and the four
        // skill values below.
        captain.XP = UnityEngine.Random.Range(10000, 15500);
        int captainLevel = SDB.CaptainInfo.GetLevelFromXP(captain.XP);
        captain.HuntingPrestige = 100;
        captain.Cash = UnityEngine.Random.Range(10, 9999);
        int captainHpMax = SDB.CaptainInfo.GetHPMaxFromLevel(captainLevel);
        captain.HP = UnityEngine.Random.Range(1, captainHpMax);
        // Integer division: a level of 13 gives 3 in each of hunting, sailing, science and
        // crafting.
        captain.Hunting = captainLevel / 4;
        captain.Sailing = captainLevel / 4;
        captain.Science = captainLevel / 4;
        captain.Crafting = captainLevel / 4;
        captain.ActiveSkills = new List<AssignedSkill>();

        // Fill modifiers db
        ModifierDB modifierDB = new ModifierDB();
        List<Modifier> mods = new List<Modifier>();
        List<WhaleTypeInArea> whaleAreaTypes = new List<WhaleTypeInArea>();
        int curArrIndex;
        // curArrIndex is shared by the three loops below, so modifier IDs run on without gaps:
        // with 5 start modifiers, 2 whale areas and 3 routes, the IDs are 0-4, 5-6 and 7-9, and
        // each ID equals the modifier's index in mods.
        for (curArrIndex = 0; curArrIndex < StartModifiers.Count; curArrIndex++)
        {
            ModifierEntry entry = StartModifiers[curArrIndex];
            Modifier newMod = new Modifier();
            newMod.ID = curArrIndex;
            newMod.Type = entry.Type;
            newMod.Position = entry.Position;
            newMod.Direction = Vector2.zero;
            // Pirate modifiers start hidden; every other listed type starts visible.
            newMod.Visible = (entry.Type != ModifierInfo.ModifierType.Pirates);
            mods.Add(newMod);
        }
        for( ; curArrIndex < StartWhaleAreas.Count + StartModifiers.Count; curArrIndex++)
        {
            // Subtracting the count of plain modifiers turns the running ID back into an index
            // into StartWhaleAreas.
            WhaleAreaEntry entry = StartWhaleAreas[curArrIndex - StartModifiers.Count];
            Modifier newMod = new Modifier();
            newMod.ID = curArrIndex;
            newMod.Type = entry.Type;
            newMod.Position = entry.Position;
            newMod.Direction = Vector2.zero;
            newMod.Visible = false; //Areas are never visible on the map at startup
            mods.Add(newMod);

            WhaleTypeInArea areaType = new WhaleTypeInArea();
            // Links the whale type record to the area modifier just added through the shared ID.
            areaType.IDModifier = curArrIndex;
            areaType.WhaleType = entry.EnemyType;
            areaType.NewsAppearanceOrder = entry.NewsAppearanceOrder;
            areaType.NewsPostfix = entry.NewsPostfix;

            whaleAreaTypes.Add(areaType);
        }

        List<WhaleRouteInfo> whaleRoutes = new List<WhaleRouteInfo>();
        for( ; curArrIndex < StartRoutes.Count + StartWhaleAreas.Count + StartModifiers.Count; curArrIndex++)
        {
            // Subtracts both earlier counts to index StartRoutes; these modifiers get the
            // WhaleMigrationRoute type regardless of the entry.
            WhaleRouteEntry entry = StartRoutes[curArrIndex - StartWhaleAreas.Count - StartModifiers.Count];
            Modifier newMod = new Modifier();
            newMod.ID = curArrIndex;
            newMod.Type = ModifierInfo.ModifierType.WhaleMigrationRoute;
            newMod.Position = entry.Position;
            newMod.Direction = Vector2.zero;
            newMod.Visible = false; //Routes are never visible on the map at startup
            mods.Add(newMod);

            WhaleRouteInfo route = new WhaleRouteInfo();
            route.IDModifier = curArrIndex;
            route.IDFeedingModifier = entry.IDFeedingModifier;
            route.IDMatingModifier = entry.IDMatingModifier;
            route.RouteOrder = entry.RouteOrder;
            route.Size = entry.Size;
            route.ZRotation = entry.ZRotation;

            whaleRoutes.Add(route);
        }

        modifierDB.Modifiers = mods;
        modifierDB.WhalesInAreas = whaleAreaTypes;
        modifierDB.WhaleRoutes = whaleRoutes;

        // Fill non city harbor db
        NonCityHarborsDB harbors = new NonCityHarborsDB();
        List<NonCityHarbor> nonCityHarbors = new List<NonCityHarbor>();
        foreach(CityDB c in SDB.Cities)
        {
            // Only safe docks and whaling stations get a non-city harbor record; other harbor
            // types are skipped.
            if (c.HarborType == HarborTypeDB.HarborTypeID.SafeDock ||
                c.HarborType == HarborTypeDB.HarborTypeID.WhalingStation)
            {
                NonCityHarbor harbor = new NonCityHarbor();
                harbor.City = c.City;
                harbor.LastChopWoodActivation = new TimeStamp();
                // Each of the three activations is dated at the calendar's start day and month,
                // one year before the start year.
                harbor.LastChopWoodActivation.Day = SDB.CalendarInfo.StartDay;
                harbor.LastChopWoodActivation.Month = SDB.CalendarInfo.StartMonth;
                harbor.LastChopWoodActivation.Year = SDB.CalendarInfo.StartYear - 1;
                harbor.LastFindWaterActivation = new TimeStamp();
                harbor.LastFindWaterActivation.Day = SDB.CalendarInfo.StartDay;
                harbor.LastFindWaterActivation.Month = SDB.CalendarInfo.StartMonth;
                harbor.LastFindWaterActivation.Year = SDB.CalendarInfo.StartYear - 1;
                harbor.LastHuntFoodActivation = new TimeStamp();
                harbor.LastHuntFoodActivation.Day = SDB.CalendarInfo.StartDay;
                harbor.LastHuntFoodActivation.Month = SDB.CalendarInfo.StartMonth;
                harbor.LastHuntFoodActivation.Year = SDB.CalendarInfo.StartYear - 1;
                harbor.Visible = false;
                harbor.Discovered = true;                
                nonCityHarbors.Add(harbor);
            }
        }
        harbors.Harbors = nonCityHarbors;

        // Fill the ship db
        ShipDB ship = new ShipDB();
        ship.Ship = ShipsDB.ShipType.Brig;
        ship.ShipQuality = ShipsDB.ShipQualityType.Standard;
        ShipTypeDB shipType = SDB.Ships.GetShipType(ship.Ship);
        ShipClassDB shipClass = SDB.Ships.GetShipClassFromType(ship.Ship);
        ship.Name = "Acheròn";
        ship.Health = shipType.BaseHP;
        // One slot per upgrade enum name, all starting at 0 and indexed by casting the upgrade
        // type to int; each listed start upgrade is set to level 1, and a repeated entry just sets
        // it again.
        ship.UpgradeLevels = new int[System.Enum.GetNames(typeof(ShipsDB.ShipUpgradeType)).Length];
        foreach (ShipsDB.ShipUpgradeType type in StartUpgrades)
        {
            ship.UpgradeLevels[(int)type] = 1;
        }
        ship.Assignments = new List<CrewRoomAssignment>();
        ship.Whaleboats = new List<Whaleboat>();
        // The whaleboat count comes from the ship's class; boats get IDs from 0 upward and 30 HP
        // each.
        for (int i = 0; i < shipClass.Whaleboats; i++)
        {
            Whaleboat wb = new Whaleboat();
            wb.ID = i;
            wb.HP = 30;
            ship.Whaleboats.Add(wb);
        }
        ship.WhaleboatsAssignments = new List<CrewWhaleboatAssignment>();
        // Float Random.Range includes both ends, so each supply starts between 5 and 15.
        ship.Blubber = UnityEngine.Random.Range(5f, 15f);
        ship.Oil = UnityEngine.Random.Range(5f, 15f);
        ship.Food = UnityEngine.Random.Range(5f, 15f);
        ship.Wood = UnityEngine.Random.Range(5f, 15f);
        ship.Water = UnityEngine.Random.Range(5f, 15f);
        ship.Grog = UnityEngine.Random.Range(5f, 15f);
        
        // Update DB
        DB.Crew = crew;
        DB.HiredCrew = hiredIDList;
        DB.Captain = captain;
        // The game starts with no current city, and the last city visit is stamped at the calendar
        // start date.
        DB.CurrentCity = CityDB.CityID.NoCity;
        DB.LastCityVisitedTime = new TimeStamp(SDB.CalendarInfo.StartDay, SDB.CalendarInfo.StartMonth, SDB.CalendarInfo.StartYear);        
        DB.Modifiers = modifierDB;
        DB.NonCityHarbors = harbors;
        DB.Ship = ship;
	}
}
