using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The harbour part: the city view of the current city with its buildings, each building's screen
/// (tavern, merchant, newspaper and jobs, shipwright) and sailing away.
/// </summary>
public class HarborTests
{
    /// <summary>
    /// As a player starts: past the splash and the release notes, a new game (a captain named Ah
    /// with a trait and his points, the tutorial unchecked), Play and the intro, into Nantucket.
    /// </summary>
    static readonly string[] NewGame = Play.ToMenu.Concat(Play.NewGame).ToArray();

    static Player InHarbor(StringWriter output)
    {
        Player player = Play.Start(output);
        foreach (string c in NewGame)
            player.Execute(c);
        return player;
    }

    [Fact]
    public void TheHarbourOpensItsBuildingsAndSailingAwayReturnsToSea()
    {
        var output = new StringWriter();
        Player player = InHarbor(output);

        string city = Play.Run(player, output, "show");
        Assert.Contains("level: Harbor", city);
        Assert.Contains("clickable: Tavern, Newspaper, Merchant, Shipwright, SailAway", city);
        Assert.Contains("text UITextCity: Nantucket", city);

        // A building opens its screen; while it is open the others do not react.
        string tavern = Play.Run(player, output, "click Tavern", "wait 0.5", "click Merchant", "show");
        Assert.Contains("TavernOK", tavern);
        Assert.DoesNotContain("MerchantOK", tavern);
        Assert.Equal(HarborGameManager.HarborGameState.GUIOpened, HarborGUICoordinator.Instance.HarborManager.gameState);

        // Closing it returns to the city view, and sailing away to the sea map.
        string back = Play.Run(player, output, "click TavernCancel", "wait 0.5", "show");
        Assert.DoesNotContain("TavernOK", back);
        Assert.Equal(HarborGameManager.HarborGameState.Idle, HarborGUICoordinator.Instance.HarborManager.gameState);
        string sea = Play.Run(player, output, "click SailAway", "wait 1", "show");
        Assert.Contains("level: Navigation", sea);
        Assert.Equal(CityDB.CityID.NoCity, LevelManager.Instance.gameDB.CurrentCity);
        Assert.Empty(EngineLoop.ScriptErrors);
    }

    [Fact]
    public void TheTavernHiresWithinThePrestigeAndFiresOnConfirm()
    {
        var output = new StringWriter();
        Player player = InHarbor(output);
        GameDB db = LevelManager.Instance.gameDB;

        string tavern = Play.Run(player, output, "click Tavern", "wait 0.5", "show");
        Assert.Contains("text UITextClassName: Harpooner", tavern);
        Assert.Contains("text UITextPrestige: 0/1", tavern);
        // The new captain starts at his full health.
        int health = DBUtils.Instance.GetCaptainMaxHealth();
        Assert.Contains("text UITextHealth: " + health + "/" + health, tavern);
        // The first for hire, a level-1 harpooner: his class's lay, in whole percent.
        Assert.Contains("text UITextLay: 2%", tavern);
        // The captain's level-up buttons are not offered (nothing in the tavern shows them).
        Assert.DoesNotContain("LevelUp", tavern);
        // Each class tab lists its members for hire.
        string sailors = Play.Run(player, output, "click TabSailor", "wait 0.5", "show", "click TabHarpooner", "wait 0.5");
        Assert.Contains("text UITextClassName: Sailor", sailors);

        // The captain's prestige of 1 pays for one level-1 member: the second hire is refused.
        Play.Run(player, output, "click ForHire0", "click HireButton", "click ForHire0", "click HireButton");
        // Nothing reaches the game until the changes are confirmed.
        Assert.Empty(db.HiredCrew);
        Play.Run(player, output, "click TavernOK", "wait 0.5");
        db = LevelManager.Instance.gameDB;
        Assert.Single(db.HiredCrew);
        string hiredName = db.Crew.GetCrewMemberFromID(db.HiredCrew[0]).Name;

        // The hired member is fired again and leaves the crew when confirmed.
        string again = Play.Run(player, output, "click Tavern", "wait 0.5", "show");
        Assert.Contains("text UITextName: " + hiredName, again);
        // Firing a member hired before costs a prestige point, as the button says.
        Assert.Contains("text UIPrestigeBonusObject: -1", Play.Run(player, output, "click Hired0", "wait 0.2", "show"));
        Play.Run(player, output, "click FireButton", "click TavernOK", "wait 0.5");
        Assert.Empty(LevelManager.Instance.gameDB.HiredCrew);
        Assert.Empty(EngineLoop.ScriptErrors);
    }

    [Fact]
    public void TheMerchantSellsBarrelsAtTheCityPriceOnConfirm()
    {
        var output = new StringWriter();
        Player player = InHarbor(output);
        GameDB db = LevelManager.Instance.gameDB;
        int cash = db.Captain.Cash;
        float water = db.Ship.GetResource(ShipDB.ResourceType.Water);

        string merchant = Play.Run(player, output, "click Merchant", "wait 0.5", "click BuyWater", "click BuyWater", "show");
        Assert.Contains("text UITextObject: Return", merchant);
        // A bought barrel's sell label shows the buy price, which it refunds.
        Assert.Contains("text UITextObject: Price: " + DBUtils.Instance.GetMerchantResourceBuyPrice(ShipDB.ResourceType.Water, CityDB.CityID.Nantucket) + Environment.NewLine, merchant);
        // Cancelling drops the purchase.
        Play.Run(player, output, "click MerchantCancel", "wait 0.5");
        Assert.Equal(cash, db.Captain.Cash);

        Play.Run(player, output, "click Merchant", "wait 0.5", "click BuyWater", "click BuyWater", "click MerchantOK", "wait 0.5");
        Assert.Equal(water + 2, db.Ship.GetResource(ShipDB.ResourceType.Water));
        Assert.True(db.Captain.Cash < cash);
        Assert.Empty(EngineLoop.ScriptErrors);
    }

    [Fact]
    public void TheNewspaperPrintsTheIssueOfTheMonthAndLeadsToTheJobs()
    {
        var output = new StringWriter();
        Player player = InHarbor(output);

        string news = Play.Run(player, output, "click Newspaper", "wait 0.5", "show");
        Assert.Contains("text UITextObject: March, 1846", news);
        // The month's gameplay news (Red Bay's station, discovered on 1 March) heads the issue;
        // the month's history follows.
        Assert.Contains("text UITextObject: WhalingStations reported", news);
        Assert.Contains("text UITextObject: Ships leave port", news);
        Assert.Equal(3, LevelManager.Instance.gameDB.Newspaper.Month);

        string jobs = Play.Run(player, output, "click JobsTab", "wait 0.5", "show");
        Assert.Contains("JobsClose", jobs);
        Assert.DoesNotContain("NewsClose", jobs);
        // The board's help is the newspaper's second page.
        Assert.Contains("text HelpSubtitle: The newspaper (2 of 2)", Play.Run(player, output, "click JobsHelp", "wait 0.5", "show"));
        Play.Run(player, output, "click HelpClose", "wait 0.5", "click JobsClose", "wait 0.5");
        Assert.Equal(HarborGameManager.HarborGameState.Idle, HarborGUICoordinator.Instance.HarborManager.gameState);
        // Red Bay, which the issue discovers and the jobs board may send deliveries to, is on the sea map.
        Assert.Contains(", RedBay, ", Play.Run(player, output, "click SailAway", "wait 1", "show"));
        Assert.Empty(EngineLoop.ScriptErrors);
    }

    [Fact]
    public void TheShipwrightShowsTheShipAndClosesOnConfirm()
    {
        var output = new StringWriter();
        Player player = InHarbor(output);

        string shipwright = Play.Run(player, output, "click Shipwright", "wait 0.5", "show");
        Assert.Contains("text UITextObject: " + LevelManager.Instance.gameDB.Ship.Name, shipwright);
        Assert.Contains("ShipwrightBuyButton", shipwright);
        // A new game's ship is of standard quality: its type's base HP.
        Assert.Equal(LevelManager.Instance.gameStaticDB.Ships.GetShipType(LevelManager.Instance.gameDB.Ship.Ship).BaseHP, DBUtils.Instance.GetShipMaxHealth());
        // The help's pages highlight the screen's parts one after the other.
        string help = Play.Run(player, output, "click ShipwrightHelpButton", "wait 0.5", "click HelpNext", "wait 0.5", "click HelpNext", "wait 0.5", "click HelpNext", "wait 0.5", "show");
        Assert.Contains("text HelpSubtitle: The shipwright (4 of 4)", help);
        Play.Run(player, output, "click HelpClose", "wait 0.5", "click ShipwrightConfirmButton", "wait 0.5");
        Assert.Equal(HarborGameManager.HarborGameState.Idle, HarborGUICoordinator.Instance.HarborManager.gameState);
        Assert.Empty(EngineLoop.ScriptErrors);
    }

    [Fact]
    public void TheShipwrightRepairsBuysAShipAndResearchesAnUpgrade()
    {
        var output = new StringWriter();
        Player player = InHarbor(output);
        GameDB db = LevelManager.Instance.gameDB;
        int cash = db.Captain.Cash;

        // A repair (the ship damaged with the cheats panel: a new game's is whole) pays the
        // shipwright per HP up to full health; Cancel puts the ship and the cash back.
        UnityEngine.Random.InitState(4);   // a stock whose first ship (a sloop) leaves the price of a research
        Play.Run(player, output, "key F1", "button SetShipHP", "field 0 40", "button Call SetShipHP", "key F1", "click Shipwright", "wait 0.5");
        float health = db.Ship.Health;
        int repairCost = DBUtils.Instance.GetRepairCost();
        Assert.True(repairCost > 0);
        Play.Run(player, output, "click ShipwrightCurrentShipRepairButton");
        Assert.Equal(cash - repairCost, db.Captain.Cash);
        Assert.Equal(DBUtils.Instance.GetShipMaxHealth(), (int)db.Ship.Health);
        Play.Run(player, output, "click ShipwrightCancelButton", "wait 0.5");
        db = LevelManager.Instance.gameDB;
        Assert.Equal(cash, db.Captain.Cash);
        Assert.Equal(health, db.Ship.Health);

        // The month's stock: the ship bought (the old one traded in) replaces the captain's at full health.
        Play.Run(player, output, "click Shipwright", "wait 0.5");
        db = LevelManager.Instance.gameDB;
        Assert.NotEmpty(db.Shipwright.Ships);
        int pick = Enumerable.Range(0, Math.Min(3, db.Shipwright.Ships.Count)).First(i => DBUtils.Instance.CanBuyShip(i));
        AvailableShip bought = db.Shipwright.Ships[pick];
        int price = DBUtils.Instance.GetAvailableShipCost(pick);
        // The name popup's OK does nothing while the popup is hidden; Buy opens it (after the
        // cargo that the new hold cannot take is sold) and the typed name goes before the stock name.
        Play.Run(player, output, "click ShipwrightAvailableShipButton" + pick, "click ShipwrightPopupNameOkButton");
        Assert.Equal(cash, db.Captain.Cash);
        string named = Play.Run(player, output, "click ShipwrightBuyButton", "click ShipwrightPopupResourceOkButton",
            "click ShipwrightPopupNameTextBoxButton", "type Rachel", "click ShipwrightPopupNameOkButton", "show");
        db = LevelManager.Instance.gameDB;
        Assert.Equal(bought.Ship, db.Ship.Ship);
        Assert.Equal("Rachel" + bought.Name, db.Ship.Name);
        Assert.InRange(db.Captain.Cash, cash - price, cash);   // the price, less the cargo sold
        Assert.Equal(DBUtils.Instance.GetShipMaxHealth(), (int)db.Ship.Health);
        Assert.DoesNotContain(bought, db.Shipwright.Ships);
        Assert.Contains("text UITextObject: Rachel" + bought.Name, named);

        // Researching the caboose (not yet installed) pays its next level's price and runs for
        // that level's days in this city; the level rises only when the research ends.
        const ShipsDB.ShipUpgradeType caboose = ShipsDB.ShipUpgradeType.Caboose;
        ShipUpgradeLevelDB next = LevelManager.Instance.gameStaticDB.Ships.GetShipUpgradeLevel(db.Ship.UpgradeLevels[(int)caboose] + 1);
        int before = db.Captain.Cash;
        Play.Run(player, output, "click ShipwrightUpgradeTabButton" + (int)caboose, "click ShipwrightCurrentCompartmentResearchButton",
            "click ShipwrightConfirmButton", "wait 0.5");
        db = LevelManager.Instance.gameDB;
        Assert.Equal(before - next.Price, db.Captain.Cash);
        ResearchingUpgrade research = Assert.Single(db.Ship.CurrentResearches);
        Assert.Equal(caboose, research.Upgrade);
        Assert.Equal(CityDB.CityID.Nantucket, research.City);
        Assert.Equal(0, db.Ship.UpgradeLevels[(int)caboose]);
        Assert.Equal(db.CurrentTime.GetDateTime().Date.AddDays(next.BuildDays), DBUtils.Instance.GetResearchEndDate(caboose).GetDateTime().Date);
        Assert.Empty(EngineLoop.ScriptErrors);
    }

    [Fact]
    public void HoveringACrewMemberAHarbourOrARouteShowsItsTooltip()
    {
        var output = new StringWriter();
        Player player = InHarbor(output);
        GameDB db = LevelManager.Instance.gameDB;

        // A member for hire in the tavern: his name and level once the pointer rests on him.
        Play.Run(player, output, "click Tavern", "wait 0.5");
        var forHire = db.Crew.Members.Where(m => m.City == CityDB.CityID.Nantucket && m.Ownership == CrewMember.OwnershipType.Available).Select(m => m.Name);
        string crew = Play.Run(player, output, "click ForHire0", "wait 1", "show");
        Assert.Contains(forHire, name => crew.Contains("text Name: " + name + Environment.NewLine));
        Assert.Contains("text Level: ", crew);
        // The captain's trait, chosen at his creation: its name and what it does.
        const string traitIcon = "Harbor/TavernGUIManager/TavernWindow/CaptainPanel/UISpritesTrait0";
        Assert.Equal(TraitGUISingleton.Instance.GetIcon(db.Captain.Traits[0].Trait), GameObject.Find(traitIcon).GetComponent<SpriteRenderer>().sprite);
        Assert.NotNull(GameObject.Find(traitIcon).GetComponent<SpriteRenderer>().sprite);
        string trait = Play.Run(player, output, "click " + traitIcon, "wait 1", "show");
        Assert.Contains("text Text: <b>" + db.Captain.Traits[0].Trait + "</b> / ---- / A ", trait);
        Play.Run(player, output, "click TavernCancel", "wait 0.5");

        // At sea (Nantucket's popup open, so no route is set), a harbour not yet visited: its name
        // and prices, its buildings hidden.
        string sea = Play.Run(player, output, "click SailAway", "wait 1", "click Nantucket", "wait 0.5", "click Peterhead", "wait 1", "show");
        Assert.Contains("text City: Peterhead", sea);
        Assert.Contains("text OilPrice: $", sea);
        Assert.Contains("text UpgradeText: Not visited yet", sea);

        // Sailing there, the route's target flag (over the harbour, before it): the arrival and the schedule.
        string route = Play.Run(player, output, "click Option2", "wait 0.5", "click Peterhead", "wait 0.5", "click Map", "wait 0.2",
            "click RouteTarget", "wait 1", "show");
        Assert.Contains("text Text: Route / Arriving " + DBUtils.Instance.GetFullDateString(UnityEngine.Object.FindObjectOfType<ShipNavigation>().TargetDate), route);
        Assert.Contains("days) / On schedule", route);
        // A route to the map's lower edge: its tooltip turns to fit on screen (a panel pointing down).
        string edge = Play.Run(player, output, "click 2 -5", "wait 1", "show");
        Assert.Contains("text Text: Route / Arriving ", edge);
        Assert.Empty(EngineLoop.ScriptErrors);
    }

    /// <summary>
    /// The captain's skills and objects, set up with the game's cheats panel (F1): two objects
    /// (only story quests unlock them) and a member hired in Nantucket; at sea 250 XP take the
    /// captain to level 3, whose level-up pause lets him spend his 2 skill points.
    /// </summary>
    [Fact]
    public void TheCaptainSpendsSkillPointsAndGivesObjectsAsTheCodeAllows()
    {
        var output = new StringWriter();
        Player player = InHarbor(output);
        Play.Run(player, output, "key F1", "button UnlockObject", "field 0 KnightDiary", "button Call UnlockObject",
            "button UnlockObject", "field 0 HaidaOars", "button Call UnlockObject", "key F1",
            "click Tavern", "wait 0.5", "click ForHire0", "click HireButton", "click TavernOK", "wait 0.5", "click SailAway", "wait 1",
            "key F1", "button ChangeXP", "field 0 Ahab", "field 1 250", "button Call ChangeXP", "key F1", "wait 0.5");
        GameDB db = LevelManager.Instance.gameDB;
        string levelUp = Play.Run(player, output, "show");
        Assert.Contains("text PopupTitle: Level up", levelUp);

        // The first skill slot opens the skills of the first tab (the harpooner's branches): the
        // branch's second level needs its first and is refused; the first costs one point.
        string skills = Play.Run(player, output, "click PopupButton1", "wait 0.5", "click CaptainSkillButton0", "wait 0.5",
            "click SkillsCaptainSkillButton1", "click SkillsCaptainUnlockButton", "wait 0.2", "show");
        Assert.Contains("text UITextObject: PainMaster (needs Fasten)", skills);
        Assert.Contains("text UITextObject: 2 skill points left", skills);
        Assert.Empty(db.Captain.UnlockedSkills);
        string unlocked = Play.Run(player, output, "click SkillsCaptainSkillButton0", "click SkillsCaptainUnlockButton", "wait 0.2", "show");
        Assert.Equal(new[] { SkillsDB.SkillLevelType.Fasten }, db.Captain.UnlockedSkills);
        Assert.Contains("text UITextObject: 1 skill points left", unlocked);
        // Unlocked, the same button activates it in the chosen slot; the second level (2 points)
        // is now refused for want of points.
        Play.Run(player, output, "click SkillsCaptainUnlockButton", "wait 0.2", "click SkillsCaptainSkillButton1", "click SkillsCaptainUnlockButton", "wait 0.2");
        AssignedSkill active = Assert.Single(db.Captain.ActiveSkills);
        Assert.Equal(0, active.Slot);
        Assert.Equal(SkillsDB.SkillLevelType.Fasten, active.Skill);
        Assert.Equal(new[] { SkillsDB.SkillLevelType.Fasten }, db.Captain.UnlockedSkills);
        // The seventh slot is the first level of the tab's third branch.
        Play.Run(player, output, "click SkillsCaptainSkillButton6", "click SkillsCaptainUnlockButton", "wait 0.2");
        Assert.Equal(new[] { SkillsDB.SkillLevelType.Fasten, SkillsDB.SkillLevelType.CleanBillOfHealth }, db.Captain.UnlockedSkills);
        // Activated in the chosen slot in Fasten's place, it is the skill that the slot opens.
        string reopened = Play.Run(player, output, "click SkillsCaptainUnlockButton", "wait 0.2", "click SkillsCaptainCloseButton", "wait 0.2",
            "click CaptainSkillButton0", "wait 0.5", "show");
        Assert.Equal(SkillsDB.SkillLevelType.CleanBillOfHealth, Assert.Single(db.Captain.ActiveSkills).Skill);
        Assert.Contains("text UITextObject: The CleanBillOfHealth skill", reopened);

        // The captain takes the first object; assigning it to him again changes nothing.
        string inventory = Play.Run(player, output, "click SkillsCaptainCloseButton", "wait 0.2", "click CaptainObjectButton", "wait 0.5",
            "click CaptainInventoryObjectIconButton0", "click CaptainInventoryAssignButton", "wait 0.2", "click CaptainInventoryAssignButton", "wait 0.2", "show");
        Assert.Contains("text UITextObject: KnightDiary", inventory);
        Assert.Equal(ObjectsDB.ObjectType.KnightDiary, db.Captain.OwnedObject);

        // Given to the hired member from his sheet, it leaves the captain.
        CrewMember member = db.Crew.GetCrewMemberFromID(db.HiredCrew[0]);
        Play.Run(player, output, "click CaptainInventoryCloseButton", "wait 0.2", "click ShipExpandButton", "wait 1", "click CrewMember0", "wait 0.5",
            "click CrewObjectButton", "wait 0.5", "click CrewInventoryObjectIconButton0", "click CrewInventoryAssignButton", "wait 0.2");
        Assert.Equal(ObjectsDB.ObjectType.KnightDiary, member.OwnedObject);
        Assert.Equal(ObjectsDB.ObjectType.NoObject, db.Captain.OwnedObject);
        // The captain's sheet drew his dice throughout (their tooltips read the combat engine).
        Assert.Empty(EngineLoop.ScriptErrors);
    }

    /// <summary>
    /// A hired member whose morale is below the leaving threshold docks after two days at sea: the
    /// arrival report's crew news tell of his leaving, and closing the report takes him off the crew.
    /// No short voyage brings morale that low (the threshold is -50: an empty store of water, food
    /// and grog costs 25, a day's event at most 5), so the game's cheats panel lowers it to -100,
    /// where he surely leaves.
    /// </summary>
    [Fact]
    public void AMemberOfLowMoraleLeavesTheCrewWhenTheArrivalReportCloses()
    {
        var output = new StringWriter();
        Player player = InHarbor(output);
        Play.Run(player, output, "click Tavern", "wait 0.5", "click ForHire0", "click HireButton", "click TavernOK", "wait 0.5", "click SailAway", "wait 1");
        GameDB db = LevelManager.Instance.gameDB;
        CrewMember member = db.Crew.GetCrewMemberFromID(db.HiredCrew.Single());
        Play.Run(player, output, "key F1", "button ChangeMorale", "field 0 " + member.Name, "field 1 -200", "button Call ChangeMorale", "key F1", "click GameSpeedx2", "click Map");
        Assert.Equal(-100, DBUtils.Instance.GetMemberMorale(member));

        // Nobody leaves in his first two days at sea (sailed at double speed); then to Peterhead. A
        // day's event is answered with its last option, and the time that it paused goes on.
        var seen = new System.Text.StringBuilder();
        Func<string> sail = () =>
        {
            string shown = Play.Run(player, output, "wait 4", "show");
            seen.Append(shown);
            int last = System.Text.RegularExpressions.Regex.Matches(shown, @"text EventOption\dText").Count - 1;
            if (last >= 0)
                seen.Append(shown = Play.Run(player, output, "click EventOption" + last, "wait 0.5", "click EventClose", "wait 0.5", "show"));
            // The event leaves the time paused.
            if (shown.Contains("text PausedText: Time paused") && !shown.Contains("EventOption0"))
                Play.Run(player, output, "key Space");
            return shown;
        };
        string docked = "";
        for (int i = 0; i < 10 && (DBUtils.Instance.GetDaysAtSea() < 2 || docked.Contains("EventOption0")); i++)
            docked = sail();
        // The harbour is clicked again while an event popup may have taken the click.
        for (int i = 0; i < 10 && !docked.Contains("text Option1: Enter the harbor"); i++)
        {
            Play.Run(player, output, "click Peterhead");
            docked = sail();
        }
        Assert.Contains("text Option1: Enter the harbor", docked);

        string report = Play.Run(player, output, "click Option1", "wait 3", "show");
        Assert.Contains("text ReportCrewNews0: " + member.Name + " leaves: morale is too low", report);
        Assert.Contains(member.ID, LevelManager.Instance.gameDB.HiredCrew);
        Play.Run(player, output, "click ReportClose", "wait 1");
        db = LevelManager.Instance.gameDB;
        Assert.Empty(db.HiredCrew);
        Assert.Equal(CrewMember.OwnershipType.Inactive, db.Crew.GetCrewMemberFromID(member.ID).Ownership);
        Assert.Empty(EngineLoop.ScriptErrors);
    }

    [Fact]
    public void CrewAreDraggedBetweenTheShipsRooms()
    {
        var output = new StringWriter();
        Player player = InHarbor(output);
        Play.Run(player, output, "click Tavern", "wait 0.5", "click ForHire0", "click HireButton", "click TavernOK", "wait 0.5",
            "click SailAway", "wait 1", "click ShipExpandButton", "wait 1");
        ShipDB ship = LevelManager.Instance.gameDB.Ship;
        int member = LevelManager.Instance.gameDB.HiredCrew[0];
        Func<int, CrewRoomAssignment> room = id => ship.Assignments.Single(a => a.CrewIndex == id);
        Func<int, string> slot = id => room(id).Compartment + "Slot" + room(id).Slot;

        // A member dragged into an empty slot of a room moves there.
        Play.Run(player, output, "drag " + slot(member) + " ForecastleSlot3", "wait 1");
        Assert.Equal(ShipsDB.ShipCompartmentType.Forecastle, room(member).Compartment);
        Assert.Equal(3, room(member).Slot);

        // Dragged onto the captain's slot, the two change places.
        ShipsDB.ShipCompartmentType captainRoom = room(-1).Compartment;
        Play.Run(player, output, "drag ForecastleSlot3 " + slot(-1), "wait 1");
        Assert.Equal(captainRoom, room(member).Compartment);
        Assert.Equal(ShipsDB.ShipCompartmentType.Forecastle, room(-1).Compartment);

        // An empty slot cannot be dragged: nobody moves.
        Play.Run(player, output, "drag ForecastleSlot1 ForecastleSlot2", "wait 1");
        Assert.Equal(captainRoom, room(member).Compartment);
        Assert.Equal(ShipsDB.ShipCompartmentType.Forecastle, room(-1).Compartment);
        Assert.Equal(2, ship.Assignments.Count);

        // A room's and a member's tooltips.
        string rooms = Play.Run(player, output, "click ForecastleSlot1", "wait 1.5", "show");
        Assert.Contains("text CompartmentName: Forecastle", rooms);
        Assert.DoesNotContain("{0}", rooms);
        string name = LevelManager.Instance.gameDB.Crew.GetCrewMemberFromID(member).Name;
        Assert.Contains("text Name: " + name + Environment.NewLine, Play.Run(player, output, "click CrewMember0", "wait 1.5", "show"));
        Assert.Empty(EngineLoop.ScriptErrors);
    }

    /// <summary>
    /// A sloop takes six hired, more than the arrangement finds room for before any optional room
    /// is researched: the last hired are left without a room. The captain's prestige, which grows
    /// over the voyages, is raised with the game's cheats panel to pay for six.
    /// </summary>
    [Fact]
    public void AMemberHiredPastTheShipsRoomsIsHoveredAndSelectedInTheCrewList()
    {
        var output = new StringWriter();
        Player player = InHarbor(output);
        Play.Run(player, output, "key F1", "button SetPrestige", "field 0 100", "button Call SetPrestige", "key F1", "click Tavern", "wait 0.5",
            "click ForHire0", "click HireButton", "click ForHire0", "click HireButton", "click ForHire0", "click HireButton", "click TabSailor", "wait 0.5",
            "click ForHire0", "click HireButton", "click ForHire0", "click HireButton", "click ForHire0", "click HireButton", "click TavernOK", "wait 0.5",
            "click SailAway", "wait 1", "click ShipExpandButton", "wait 1");
        GameDB db = LevelManager.Instance.gameDB;
        Assert.Equal(6, db.HiredCrew.Count);
        int roomless = Enumerable.Range(0, 6).First(i => db.Ship.GetAssignmentFromCrewIndex(db.GetHiredMember(i).ID) == null);

        // Hovered, he shows his tooltip; clicked, he is selected (no room lights up).
        string name = db.GetHiredMember(roomless).Name;
        Assert.Contains("text Name: " + name + Environment.NewLine, Play.Run(player, output, "click CrewMember" + roomless, "wait 1.5", "show"));
        Assert.Empty(EngineLoop.ScriptErrors);
    }

    [Fact]
    public void TheJobsBoardListsTheCitysDeliveryAndDockingAtItsDestinationSucceedsIt()
    {
        var output = new StringWriter();
        UnityEngine.Random.InitState(13);   // a month whose roll offers a delivery from Nantucket to Peterhead
        Player player = InHarbor(output);
        GameDB db = LevelManager.Instance.gameDB;
        // The board's first slot: the second one offers a shipwreck this month.
        Quest quest = Assert.Single(db.ActiveQuests.Quests, q => q.City == CityDB.CityID.Nantucket && q.Type == QuestsSpecsDB.QuestType.Delivery);
        Delivery delivery = db.ActiveQuests.Deliveries.Single(d => d.ID == quest.IDRef);

        string board = Play.Run(player, output, "click Newspaper", "wait 0.5", "click JobsTab", "wait 0.5", "show");
        Assert.Contains("text UITextObject: " + quest.Title, board);

        // Accepting hands the quest to the quest manager (it goes on at sea) and loads the cargo,
        // once the hold has room for it (a new game's hold is full: water sold at the merchant).
        float cargo = db.Ship.Delivery;
        Play.Run(player, output, "click Accept0", "wait 0.5");
        Assert.Empty(db.ActiveQuests.AcceptedQuests);
        Play.Run(player, output, new[] { "click JobsClose", "wait 0.5", "click Merchant", "wait 0.5" }.Concat(Enumerable.Repeat("click SellWater", delivery.Amount))
            .Concat(new[] { "click MerchantOK", "wait 0.5", "click Newspaper", "wait 0.5", "click JobsTab", "wait 0.5", "click Accept0", "wait 0.5" }).ToArray());
        db = LevelManager.Instance.gameDB;
        Assert.Contains(quest.ID, db.ActiveQuests.AcceptedQuests);
        Assert.Equal(cargo + delivery.Amount, db.Ship.Delivery);
        // A second click does not accept it twice.
        Play.Run(player, output, "click Accept0", "wait 0.5");
        Assert.Single(db.ActiveQuests.AcceptedQuests);
        Assert.Equal(cargo + delivery.Amount, db.Ship.Delivery);

        // At sea the quest goes on; docking in the destination's harbour succeeds it, takes the
        // cargo off the ship and frees the route drawn for it.
        Assert.Equal(CityDB.CityID.Peterhead, delivery.Destination);
        Play.Run(player, output, "click JobsClose", "wait 0.5", "click SailAway", "wait 1");
        db = LevelManager.Instance.gameDB;
        quest = db.ActiveQuests.Quests.Single(q => q.ID == quest.ID);
        Assert.Equal(QuestsSpecsDB.QuestStatusType.Going, quest.Status);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<ShipwreckRouteComponent>(), r => r.OwnerID == quest.ID);
        string docked = Play.Run(player, output, "click Peterhead", "wait 4", "show");
        Assert.Contains("text Option1: Enter the harbor", docked);
        Assert.Equal(QuestsSpecsDB.QuestStatusType.Success, quest.Status);
        Assert.True(db.ActiveQuests.Deliveries.Single(d => d.ID == quest.IDRef).Redeemed);
        Assert.Equal(cargo, db.Ship.Delivery);
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<ShipwreckRouteComponent>(), r => r.OwnerID == quest.ID);
        // The arrival report holds the harbour's buildings back until it closes.
        string harbour = Play.Run(player, output, "click Option1", "wait 3", "click Merchant", "wait 0.5", "show");
        Assert.Contains("text UITextCity: Peterhead", harbour);
        Assert.Contains("ReportClose", harbour);
        Assert.DoesNotContain("MerchantOK", harbour);
        Assert.Equal(QuestsSpecsDB.QuestStatusType.Success, LevelManager.Instance.gameDB.ActiveQuests.Quests.Single(q => q.ID == quest.ID).Status);

        // The reward is paid back on the jobs board of the quest's city: the amount's money times the
        // two cities' distance factor, and the XP factor times it to the captain; a second click pays nothing.
        DeliveriesQuestsParams specs = LevelManager.Instance.gameStaticDB.QuestSpecs.DeliveriesParams;
        int factor = specs.CityDistanceFactors.Single(f => f.City1 == CityDB.CityID.Nantucket && f.City2 == CityDB.CityID.Peterhead).Factor;
        int money = specs.MoneyRewards[Array.IndexOf(specs.PossibleResourceAmounts, delivery.Amount)] * factor;
        string home = Play.Run(player, output, "click ReportClose", "wait 1", "click SailAway", "wait 1", "click Nantucket", "wait 4", "click Option1", "wait 3",
            "click ReportClose", "wait 1", "click Newspaper", "wait 0.5", "click JobsTab", "wait 0.5", "show");
        Assert.Contains("text UITextObject: Reward" + Environment.NewLine, home);
        db = LevelManager.Instance.gameDB;
        int cash = db.Captain.Cash, xp = db.Captain.XP;
        string paid = Play.Run(player, output, "click Accept0", "wait 0.5", "click Accept0", "wait 0.5", "show");
        Assert.Contains("text UITextObject: Rewarded", paid);
        Assert.Equal(cash + money, db.Captain.Cash);
        Assert.Equal(xp + specs.ExperienceRewardFactor * factor, db.Captain.XP);
        Assert.Empty(EngineLoop.ScriptErrors);
    }
}
