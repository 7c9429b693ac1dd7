using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The navigation part: the sea map with the ship, the harbours and the calendar, routes found
/// around the land and sailed day by day, the game speed and pause, and docking in a harbour.
/// </summary>
public class NavigationTests
{
    /// <summary>
    /// A new game from the main menu as a player starts it: the captain named, a trait and two
    /// skill points given, no tutorial, the intro, Nantucket's harbour, then out to sea, where
    /// the new game puts the ship off Nantucket with the captain at the quarterdeck.
    /// </summary>
    static readonly string[] NewGameAtSea = Play.ToMenu.Concat(Play.NewGame).ToArray();

    static Player AtSea(StringWriter output, Player started = null, params string[] inHarbour)
    {
        Player player = started ?? Play.Start(output);
        foreach (string c in NewGameAtSea.Concat(inHarbour).Concat(new[] { "click SailAway", "wait 1" }))
            player.Execute(c);
        return player;
    }

    [Fact]
    public void TheMapOpensWithTheShipTheHarboursAndTheCalendar()
    {
        var output = new StringWriter();
        Player player = AtSea(output);

        string map = Play.Run(player, output, "show");
        Assert.Contains("level: Navigation", map);
        Assert.Contains("Nantucket, Peterhead", map);
        Assert.Contains("text Date: March 1st, 1846", map);

        // The ship stands where the game state left it, and only the sea around it is in sight.
        ShipNavigation ship = DBUtils.Instance.ShipNavigation;
        Assert.Equal(new Vector2(-4f, 1f), (Vector2)ship.transform.position);
        FogOfWarManager fog = Object.FindObjectOfType<FogOfWarManager>();
        GridMap grid = DBUtils.Instance.GraphData.Grid;
        Assert.Equal(FogOfWarManager.FogOfWarLevel.Sailing, fog.GetLevelFromCells(new[] { ship.CurrentCell }.ToList()));
        Assert.Equal(FogOfWarManager.FogOfWarLevel.Unexplored, fog.GetLevelFromCells(new[] { grid.GetCellFromPosition(8.5f, -4.5f) }.ToList()));
    }

    [Fact]
    public void ARouteToAHarbourIsSailedDayByDayAndTheHarbourOpens()
    {
        var output = new StringWriter();
        Player player = AtSea(output);
        GameDB db = LevelManager.Instance.gameDB;
        float water = db.Ship.Water;

        // The island between the two coasts is sailed round, not through.
        string sailing = Play.Run(player, output, "click Peterhead", "wait 1", "show");
        Assert.Contains("RouteTarget", sailing);
        Assert.Contains("text SeaArea: North Atlantic", sailing);
        ShipSubPath leg = DBUtils.Instance.ShipNavigation.GetSubPaths()[0];
        Assert.True(leg.GetStepsCount() > 1);

        string arrived = Play.Run(player, output, "wait 11", "show");
        Assert.Contains("text Date: March 2nd, 1846", arrived);
        Assert.Contains("text Option1: Enter the harbor", arrived);
        Assert.True(db.Ship.Water < water);

        string harbor = Play.Run(player, output, "click Option1", "wait 1", "show");
        Assert.Contains("level: Harbor", harbor);
        Assert.Contains("text UITextCity: Peterhead", harbor);
        Assert.Equal(CityDB.CityID.Peterhead, db.CurrentCity);
    }

    [Fact]
    public void TheYearsTurnKeepsTheHiredCrewWhenTheShipDocks()
    {
        var output = new StringWriter();
        Player player = Play.Start(output);
        GameDB db = LevelManager.Instance.gameDB;
        db.CurrentTime = new TimeStamp(31, 12, 1846);
        player = AtSea(output, player, "click Tavern", "wait 0.5", "click ForHire0", "click HireButton", "click TavernOK", "wait 0.5");
        CrewMember hired = db.Crew.GetCrewMemberFromID(db.HiredCrew.Single());

        // The voyage to Peterhead crosses into 1847; the first harbour of the year renews the
        // taverns' recruits, and the member hired stays in the crew.
        Play.Run(player, output, "click Peterhead", "wait 12", "click Option1", "wait 1");
        Assert.Equal(1847, db.CurrentTime.Year);
        Assert.Equal(CrewMember.OwnershipType.Hired, db.Crew.GetCrewMemberFromID(hired.ID).Ownership);
        Assert.Same(hired, db.Crew.GetCrewMemberFromID(hired.ID));
        string tavern = Play.Run(player, output, "click ReportClose", "wait 0.5", "click Tavern", "wait 0.5", "show");
        Assert.Contains("text UITextName: " + hired.Name, tavern);
        Assert.Empty(EngineLoop.ScriptErrors);
    }

    [Fact]
    public void ATargetOnLandIsRefused()
    {
        var output = new StringWriter();
        Player player = AtSea(output);

        string map = Play.Run(player, output, "click Land1", "wait 1", "show");
        Assert.DoesNotContain("RouteTarget", map);
        Assert.Empty(DBUtils.Instance.ShipNavigation.GetSubPaths());
    }

    [Fact]
    public void TheSpeedButtonsAndTheWatchChangeHowTimePasses()
    {
        var output = new StringWriter();
        Player player = AtSea(output);
        GameStaticDB staticDB = LevelManager.Instance.gameStaticDB;

        // Twice as fast: a day lasts half the seconds. The interface takes its clicks from the map.
        Play.Run(player, output, "click GameSpeedx2", "click CaptainWidgetButton", "wait 0.5", "click CaptainCloseButton", "wait 0.5");
        Assert.Equal(5, staticDB.CalendarInfo.GameSecondsPerDay);
        Assert.Empty(DBUtils.Instance.ShipNavigation.GetSubPaths());
        string fast = Play.Run(player, output, "click Peterhead", "wait 5.5", "show");
        Assert.Contains("text Date: March 2nd, 1846", fast);

        // The watch stops the time, and the date with it; the pause key lets it run again.
        string paused = Play.Run(player, output, "click Watch", "wait 6", "show");
        Assert.Contains("text PausedText: Time paused", paused);
        Assert.Contains("text Date: March 2nd, 1846", paused);
        string resumed = Play.Run(player, output, "key Space", "wait 5", "show");
        Assert.DoesNotContain("Time paused", resumed);
        Assert.Contains("text Date: March 3rd, 1846", resumed);
    }

    [Fact]
    public void AStormOnTheRouteSlowsTheShipWhileItIsInsideAndTellsWhatItIs()
    {
        var output = new StringWriter();
        Player player = Play.Start(output);
        LevelManager.Instance.gameDB.Modifiers.Modifiers.Add(new Modifier { ID = 9, Type = ModifierInfo.ModifierType.Storm, Position = new Vector2(0f, 3f), Visible = true });
        player = AtSea(output, player);
        NavigationModifiersManager modifiers = Object.FindObjectOfType<NavigationModifiersManager>();
        ShipNavigation ship = DBUtils.Instance.ShipNavigation;

        string map = Play.Run(player, output, "show");
        Assert.Contains("Modifier(Clone)", map);
        Assert.Contains("Storm\n----\nNavigation speed -30%", modifiers.GetGameObjectFromModifier(9).GetComponent<ModifierTooltipComponent>().TooltipText);

        Play.Run(player, output, "click Peterhead", "wait 1");
        float openSeaSpeed = DBUtils.Instance.GetShipSpeed();
        for (int i = 0; i < 600 && System.Math.Abs(ship.transform.position.x) > 0.5f; i++)
            player.Frames(1);
        Assert.Contains(modifiers.GetModifiersOnShip(), m => m.Type == ModifierInfo.ModifierType.Storm);
        Assert.True(DBUtils.Instance.GetShipSpeed() < openSeaSpeed);

        // A storm raised at sea (the cheats' spawn at the ship) is weather as the map's own are:
        // the days go on with it.
        int day = LevelManager.Instance.gameDB.CurrentTime.Day;
        Cheats.SpawnModifierInCurrentPosition("Storm");
        Play.Run(player, output, "wait 10.5");
        Assert.NotEqual(day, LevelManager.Instance.gameDB.CurrentTime.Day);
        Assert.Empty(EngineLoop.ScriptErrors);
    }

    [Fact]
    public void AWhaleRouteMovesItsActivePieceByDateAndTheTooltipsAndTheMapInfoTellTheWhaleAreas()
    {
        var output = new StringWriter();
        Player player = Play.Start(output);
        GameDB db = LevelManager.Instance.gameDB;
        // The new game's sperm whales: a feeding area (0) north of Nantucket, a mating area (1)
        // south of Red Bay and the route between them in two pieces (2, then 3).
        db.CurrentTime = new TimeStamp(15, 3, 1846);
        player = AtSea(output, player);
        NavigationModifiersManager modifiers = Object.FindObjectOfType<NavigationModifiersManager>();
        System.Func<int, string> tooltip = id => modifiers.GetGameObjectFromModifier(id).GetComponent<ModifierTooltipComponent>().TooltipText;
        System.Func<int, bool> pinShown = id => modifiers.GetGameObjectFromModifier(id).GetComponent<NavigationModifierComponent>().Attachments[0].IsUsed();

        // Halfway through March the whales are on the route's first piece; the feeding area waits for April.
        Assert.True(pinShown(2));
        Assert.False(pinShown(3));
        Assert.Contains("Whale Migration Route", tooltip(2));
        Assert.Contains("Whales are here now", tooltip(2));
        Assert.Contains("Whales pass from March 1st to March 16th and back from October 16th to October 31st", tooltip(2));
        Assert.Contains("Whales: Sperm Whale", tooltip(2));
        Assert.Contains("No whales here now", tooltip(0));
        Assert.Contains("Whales feed here from April to September", tooltip(0));

        // The whales filter shows the areas; the pointer over the feeding area (a right click, which
        // the map ignores) names it in the map info.
        string map = Play.Run(player, output, "click WhalesFilter", "wait 0.5", "rclick Modifier(Clone)", "wait 0.5", "show");
        Assert.Contains("text MapInfoArea: North Atlantic", map);
        Assert.Contains("text MapInfoWhales: Whale feeding area: no whales now", map);
        Assert.Contains("text MapInfoWarnings: No warnings", map);

        // The next day the whales have passed on to the second piece.
        Play.Run(player, output, "wait 10.5");
        Assert.Equal(16, db.CurrentTime.Day);
        Assert.True(pinShown(3));
        Assert.False(pinShown(2));
        Assert.Contains("Whales are here now", tooltip(3));
        Assert.Contains("No whales here now", tooltip(2));
    }

    [Fact]
    public void OilPricesMoveByTheirTrendEachDayAndTurnAtTheMonthOutsideTheirBand()
    {
        var output = new StringWriter();
        Player player = Play.Start(output);
        GameDB db = LevelManager.Instance.gameDB;
        GameStaticDB staticDB = LevelManager.Instance.gameStaticDB;
        db.CurrentTime = new TimeStamp(31, 3, 1846);
        player = AtSea(output, player);

        // A new voyage starts every harbour's price inside the starting band.
        Assert.All(db.CityHarbors.Cities, c => Assert.InRange(c.OilPrice, staticDB.Ships.StartOilPriceMin, staticDB.Ships.StartOilPriceMax));
        CityHarbor nantucket = db.CityHarbors.Cities.First(c => c.City == CityDB.CityID.Nantucket);
        CityHarbor peterhead = db.CityHarbors.Cities.First(c => c.City == CityDB.CityID.Peterhead);
        peterhead.OilPrice = staticDB.Ships.OilPriceMax + 10;
        nantucket.OilPrice = staticDB.Ships.OilPriceMin - 1;

        // The first of the month turns the trends: a price above the band falls, one below rises.
        Play.Run(player, output, "wait 10.5");
        Assert.Equal(1, db.CurrentTime.Day);
        Assert.Equal(CityHarbor.OilPriceTrend.Decreasing, peterhead.PricesTrend);
        Assert.Equal(CityHarbor.OilPriceTrend.Increasing, nantucket.PricesTrend);
        Assert.Equal(staticDB.Ships.OilPriceMin - 1 + staticDB.Ships.DailyOilPriceChangeIncreasing, nantucket.OilPrice, 3);
    }

    /// <summary>
    /// Stopping at open sea opens the map popup at the ship, and no random event comes while it is
    /// open. A new game lacks the Safe Docking skill and the wood (10 of 20) for a safe dock, so
    /// that option is refused; drop anchor stops the time. Given both beside a site, the crew
    /// builds a safe dock under the name typed; sail away closes the popup, and the dock on the
    /// map opens its work when the ship sails to it. (A random event comes each day at sea
    /// without a popup: the trips after the first day fit within the second.)
    /// </summary>
    [Fact]
    public void TheMapPopupAtSeaAnchorsSailsAwayAndBuildsASafeDock()
    {
        var output = new StringWriter();
        Player player = AtSea(output);
        GameDB db = LevelManager.Instance.gameDB;

        NavigationSoundController sound = Object.FindObjectOfType<NavigationSoundController>();
        Play.Run(player, output, "click SafeDockSlot0", "wait 0.2");
        Assert.True(sound.RouteSet.isPlaying);
        string popup = Play.Run(player, output, "wait 2.8", "click MapPopupOption2", "wait 0.5", "show");
        Assert.Contains("text MapPopupOption0Text: Drop anchor", popup);
        Assert.Contains("text MapPopupOption1Text: Hunt whales", popup);
        Assert.Contains("text MapPopupOption2Text: Create safe dock", popup);
        Assert.Contains("text MapPopupOption3Text: Sail away", popup);
        Assert.DoesNotContain("SafeDockOption1", popup);
        string nextDay = Play.Run(player, output, "wait 6", "show");
        Assert.Contains("text Date: March 2nd, 1846", nextDay);
        Assert.DoesNotContain("EventTitle", nextDay);
        string anchored = Play.Run(player, output, "click MapPopupOption0", "wait 0.5", "show");
        Assert.Contains("text PausedText: Time paused", anchored);
        Assert.True(sound.AnchorDrop.isPlaying);
        Assert.DoesNotContain("MapPopupOption0", anchored);

        db.Captain.ActiveSkills.Add(new AssignedSkill { Skill = SkillsDB.SkillLevelType.SafeDocking });
        db.Ship.Wood = 30f;
        string built = Play.Run(player, output, "key Space", "click SafeDockSlot1", "wait 2", "click MapPopupOption2", "wait 0.5", "type Ahab", "click SafeDockOption1", "wait 0.5", "show");
        NonCityHarbor dock = db.NonCityHarbors.Harbors.Single(h => h.City == CityDB.CityID.CustomSafeDock);
        Assert.StartsWith("Ahab", dock.Name);
        Assert.Contains("text SafeDockName: " + dock.Name, built);
        Assert.Equal(10f, db.Ship.Wood);

        string sailedAway = Play.Run(player, output, "click SafeDockSlot0", "wait 2", "click MapPopupOption3", "wait 0.5", "show");
        Assert.DoesNotContain("MapPopupOption0", sailedAway);
        string docked = Play.Run(player, output, "click SafeDock(Clone)", "wait 2", "show");
        Assert.Contains("text Description: Chop wood", docked);
    }

    [Fact]
    public void HuntingWhalesFromTheMapPopupRaisesTheChanceToMeetThem()
    {
        var output = new StringWriter();
        Player player = AtSea(output);
        GameDB db = LevelManager.Instance.gameDB;
        // The new game's whale areas south of Red Bay cover the map cell of the second safe dock
        // site: the mating area and the route's first piece, where whales pass in early March.
        ShipNavigation ship = Object.FindObjectOfType<ShipNavigation>();

        // The areas the ship is in are counted at the turn of the day, which comes while the popup waits.
        string popup = Play.Run(player, output, "click SafeDockSlot1", "wait 12", "show");
        Assert.Equal(2, db.CurrentTime.Day);
        Assert.Contains("text MapPopupOption1Text: Hunt whales", popup);
        Assert.Equal(ShipNavigation.NavigationType.DropAnchor, ship.NavType);
        int anchored = DBUtils.Instance.GetEncounterChance(ModifierInfo.ModifierType.WhaleMigrationRoute);
        Assert.True(anchored > 0);

        string hunting = Play.Run(player, output, "click MapPopupOption1", "wait 0.5", "show");
        Assert.DoesNotContain("MapPopupOption1", hunting);
        Assert.Equal(ShipNavigation.NavigationType.HuntWhales, ship.NavType);
        float bonus = LevelManager.Instance.gameStaticDB.Ships.HuntWhalesBonus;
        Assert.Equal(Mathf.RoundToInt(anchored * (1 + bonus * 0.01f)), DBUtils.Instance.GetEncounterChance(ModifierInfo.ModifierType.WhaleMigrationRoute));
    }

    [Fact]
    public void AWhalingStationOffersItsWorkAndTreatsTheBlubberForCash()
    {
        var output = new StringWriter();
        Player player = Play.Start(output);
        GameDB db = LevelManager.Instance.gameDB;
        db.Ship.Blubber = 6f;
        player = AtSea(output, player);
        int cash = db.Captain.Cash;
        float food = db.Ship.Food;

        string station = Play.Run(player, output, "click RedBay", "wait 8", "show");
        Assert.Contains("text Description: Treat blubber", station);
        Assert.Contains("text Price: 18$", station);
        Assert.Contains("text Description: Hunt food", station);

        // Treating costs 3 a barrel of blubber; hunting needs a hunter aboard, so it does nothing.
        string treated = Play.Run(player, output, "click NonCityHarborOption0", "click NonCityHarborOption1", "wait 0.5", "show");
        Assert.Contains("text Description: Obtained", treated);
        Assert.Equal(0f, db.Ship.Blubber);
        Assert.True(db.Ship.Oil > 0f);
        Assert.Equal(cash - 18, db.Captain.Cash);
        Assert.True(db.Ship.Food <= food);

        string closed = Play.Run(player, output, "click NonCityHarborClose", "wait 0.5", "show");
        Assert.DoesNotContain("NonCityHarborOption0", closed);
    }

    [Fact]
    public void AStationsGatheringWaitsAWeekAfterTheLastNeedsItsSkillAndIsStampedWhenDone()
    {
        var output = new StringWriter();
        Player player = AtSea(output);
        GameDB db = LevelManager.Instance.gameDB;
        db.Captain.ActiveSkills.Add(new AssignedSkill { Skill = SkillsDB.SkillLevelType.Hunter });
        db.Captain.ActiveSkills.Add(new AssignedSkill { Skill = SkillsDB.SkillLevelType.Rhabdomancy });
        NonCityHarbor station = db.NonCityHarbors.Harbors.First(h => h.City == CityDB.CityID.RedBay);
        station.LastHuntFoodActivation = new TimeStamp(27, 2, 1846);
        station.LastFindWaterActivation = new TimeStamp(22, 2, 1846);
        System.Func<int, string> tooltip = i => Object.FindObjectsOfType<NonCityHarborOptionGUIComponent>().First(c => c.UIIndex == i).GetComponent<TooltipComponent>().TooltipText;

        // Hunted three days ago: it waits for the week; water last found a week ago: open again;
        // no lumberjack aboard: no wood.
        Play.Run(player, output, "click RedBay", "wait 8");
        Assert.Equal("Next food hunting will be available 6th March 1846", tooltip(1));
        Assert.Equal("Spend one day to get water", tooltip(2));
        Assert.Equal("You need at least a crew member with <b>Lumberjack</b> skill", tooltip(3));

        // Only the open option works; its day is stamped and its row tells what it obtained.
        string worked = Play.Run(player, output, "click NonCityHarborOption1", "click NonCityHarborOption2", "click NonCityHarborOption3", "wait 0.5", "show");
        Assert.Contains("text Description: Obtained", worked);
        Assert.Equal("You can't find water", tooltip(2));
        Assert.True(station.LastFindWaterActivation.IsSameDate(db.CurrentTime));
        Assert.Equal(new TimeStamp(27, 2, 1846).GetDateTime(), station.LastHuntFoodActivation.GetDateTime());
    }

    [Fact]
    public void APirateComesToTheMapsPirateAreaAtTheTurnOfTheMonthAndChasesTheShipUntilContact()
    {
        var output = new StringWriter();
        UnityEngine.Random.InitState(0);   // a pirate that starts idle, not passive
        Player player = Play.Start(output);
        GameDB db = LevelManager.Instance.gameDB;
        // The turn of the month's roll brings a pirate, and none is captured.
        LevelManager.Instance.gameStaticDB.PirateSpecs.BaseMonthlyApperanceChance = 100;
        LevelManager.Instance.gameStaticDB.PirateSpecs.MonthlyCaptureChance = 0;
        db.CurrentTime = new TimeStamp(31, 3, 1846);
        // The ship carries a cannon (a first level researched at a shipwright).
        db.Ship.UpgradeLevels[(int)ShipsDB.ShipUpgradeType.Cannon] = 1;
        player = AtSea(output, player, "click Tavern", "wait 0.5", "click ForHire0", "click HireButton", "click TavernOK", "wait 0.5");
        Assert.Empty(db.Pirates.Pirates);
        // The member hired in the harbour is dragged to man the cannon, whose crew speeds pirates up.
        System.Func<CrewRoomAssignment> hand = () => db.Ship.Assignments.Single(a => a.CrewIndex == db.HiredCrew[0]);
        Play.Run(player, output, "click ShipExpandButton", "wait 1", "drag " + hand().Compartment + "Slot" + hand().Slot + " CannonSlot0", "wait 1", "click ShipCloseButton", "wait 1");
        Assert.Equal(ShipsDB.ShipCompartmentType.Cannon, hand().Compartment);

        // The first of April places a pirate at sea near the new game's pirate area, south-east of
        // the island. The day's event, if one comes, is answered with its last option.
        string shown = Play.Run(player, output, "wait 10", "show");
        int last = System.Text.RegularExpressions.Regex.Matches(shown, @"text EventOption\dText").Count - 1;
        if (last >= 0)
            Play.Run(player, output, "click EventOption" + last, "wait 0.5", "click EventClose", "wait 0.5", "key Space");
        ActivePirate pirate = db.Pirates.Pirates.Single();
        Assert.Equal(PiratesDB.PirateStatus.Active, pirate.Status);
        Assert.True(Vector2.Distance(pirate.Position, db.Modifiers.Modifiers.Single(m => m.Type == ModifierInfo.ModifierType.Pirates).Position) <= 1.5f);

        // Once the ship sails within its view it gives chase and reaches it.
        Play.Run(player, output, System.FormattableString.Invariant($"click {pirate.Position.x} {pirate.Position.y}"));
        for (int i = 0; i < 1500 && !pirate.CollidedInLastChase; i++)
            player.Frames(1);
        Assert.Empty(UnityEngine.EngineLoop.ScriptErrors);
        Assert.Equal(PirateBehaviour.PirateStatus.Chasing, pirate.CurrentStatus);
        Assert.True(pirate.CollidedInLastChase);
        Assert.True(Vector2.Distance(pirate.Position, DBUtils.Instance.ShipNavigation.transform.position) < 1f);

        // The contact raises the pirates' collision event; fighting them off hands the combat on.
        string contact = Play.Run(player, output, "wait 0.5", "show");
        Assert.Contains("text EventTitle: A pirate ship runs alongside and her crew readies the boarding hooks.", contact);
        Assert.Contains("text EventOption0Text: Fight them off", contact);
        string outcome = Play.Run(player, output, "click EventOption0", "wait 0.5", "show");
        Assert.Contains("text EventOutcome: The pirates board and the crew takes up arms.", outcome);
        Assert.Contains("text EventEffect0Text: Combat with <color=red>Pirate</color>", outcome);
        string combat = Play.Run(player, output, "click EventClose", "wait 1", "show");
        Assert.Contains("text Phase: Deployment", combat);
        Assert.Empty(UnityEngine.EngineLoop.ScriptErrors);
    }

    [Fact]
    public void ArrivalInAHarbourOpensTheNavReportWhoseCloseInstallsTheUpgradeResearchedThere()
    {
        var output = new StringWriter();
        Player player = AtSea(output);
        GameDB db = LevelManager.Instance.gameDB;
        int hold = db.Ship.UpgradeLevels[(int)ShipsDB.ShipUpgradeType.Hold];
        db.Ship.CurrentResearches.Add(new ResearchingUpgrade { Upgrade = ShipsDB.ShipUpgradeType.Hold, City = CityDB.CityID.Peterhead, StartDate = new TimeStamp(1, 1, 1845) });
        // The captain comes in with scurvy and hurt: the harbour visit cures him.
        DBUtils.Instance.SetState(new List<int> { -1 }, CrewStateSpecsDB.CrewStateType.Scurvy, true);
        DBUtils.Instance.AddHP(new List<int> { -1 }, -3);
        float captainHP = db.Captain.HP;

        // Entering the harbour from the sea opens the report on the harbour's news.
        Play.Run(player, output, "click Peterhead", "wait 12");
        string report = Play.Run(player, output, "click Option1", "wait 1", "show");
        Assert.Contains("level: Harbor", report);
        Assert.Contains("text ReportCaptainName: Ahab", report);
        Assert.Contains("text ReportNews0: An upgrade is ready to be installed at the shipwright.", report);
        Assert.Contains("ReportClose", report);
        Assert.False(DBUtils.Instance.HasState(-1, CrewStateSpecsDB.CrewStateType.Scurvy));
        Assert.True(db.Captain.HP > captainHP);

        // Closing it installs the upgrade researched in this harbour.
        string closed = Play.Run(player, output, "click ReportClose", "wait 0.5", "show");
        Assert.DoesNotContain("text ReportCaptainName", closed);
        Assert.Equal(hold + 1, db.Ship.UpgradeLevels[(int)ShipsDB.ShipUpgradeType.Hold]);
        Assert.Empty(db.Ship.CurrentResearches);
    }

    [Fact]
    public void ADamagedShipRaisesANotificationThatARepairRemovesAndAClickMarksSeen()
    {
        var output = new StringWriter();
        Player player = Play.Start(output);
        GameDB db = LevelManager.Instance.gameDB;
        float health = db.Ship.Health;
        db.Ship.Health = 5f;
        player = AtSea(output, player);

        string raised = Play.Run(player, output, "wait 0.5", "show");
        Assert.Contains("NotificationButton0", raised);
        Assert.Equal(ActiveNotification.StatusType.New, db.Notifications.Notifications.Single(n => n.Notification == NotificationsDB.NotificationType.ShipLowHP).Status);

        db.Ship.Health = health;
        string repaired = Play.Run(player, output, "wait 0.5", "show");
        Assert.DoesNotContain(db.Notifications.Notifications, n => n.Notification == NotificationsDB.NotificationType.ShipLowHP);
        // Its button goes; the new game's other notices stay.
        System.Func<string, int> buttons = shown => System.Text.RegularExpressions.Regex.Matches(shown, @"NotificationButton\d").Count;
        Assert.Equal(buttons(raised) - 1, buttons(repaired));

        db.Ship.Health = 5f;
        Play.Run(player, output, "wait 0.5", "click NotificationButton0");
        Assert.Equal(ActiveNotification.StatusType.Standard, db.Notifications.Notifications.Single(n => n.Notification == NotificationsDB.NotificationType.ShipLowHP).Status);
    }

    [Fact]
    public void TheCrewStatesIconsClickMarksTheNewlySickMembersRowSeen()
    {
        var output = new StringWriter();
        Player player = AtSea(output);
        GameDB db = LevelManager.Instance.gameDB;
        Cheats.HireMember("Harpooner");
        Cheats.HireMember("Sailor");
        int first = db.HiredCrew[0], second = db.HiredCrew[1];
        System.Func<int, ActiveNotification> notice = id => db.Notifications.Notifications.Single(n =>
            n.Notification == NotificationsDB.NotificationType.States && (int)n.GetParameters(NotificationsDB.ParameterType.MemberIndex)[0] == id);

        // The second hand falls sick first (the spoiled bread's dysentery); a click on the icon
        // reads his notice and opens his panel, which is closed again.
        DBUtils.Instance.SetState(second, CrewStateSpecsDB.CrewStateType.Dysentery, true);
        Play.Run(player, output, "wait 0.5", "click NotificationButton0", "click ShipCloseButton");
        Assert.Equal(ActiveNotification.StatusType.Standard, notice(second).Status);

        // Then the first: the icon's rows go in hiring order, and the next click takes his new one.
        DBUtils.Instance.SetState(first, CrewStateSpecsDB.CrewStateType.Dysentery, true);
        Play.Run(player, output, "wait 0.5", "click NotificationButton0");
        Assert.Equal(ActiveNotification.StatusType.Standard, notice(first).Status);
        Assert.Empty(EngineLoop.ScriptErrors);
    }

    [Fact]
    public void TheJournalListsTheAcceptedQuestAndOpensItsDetails()
    {
        var output = new StringWriter();
        UnityEngine.Random.InitState(3);   // a month whose roll offers a delivery in Nantucket
        Player player = Play.Start(output);
        // The new game's hold is full: water sold at the merchant makes room for the delivery.
        player = AtSea(output, player, new[] { "click Merchant", "wait 0.5" }.Concat(Enumerable.Repeat("click SellWater", 15))
            .Concat(new[] { "click MerchantOK", "wait 0.5", "click Newspaper", "wait 0.5", "click JobsTab", "wait 0.5", "click Accept0", "wait 0.5", "click JobsClose", "wait 0.5" }).ToArray());
        GameDB db = LevelManager.Instance.gameDB;
        Quest quest = db.ActiveQuests.Quests.Single(q => q.City == CityDB.CityID.Nantucket && q.Type == QuestsSpecsDB.QuestType.Delivery);
        Assert.Equal(QuestsSpecsDB.QuestStatusType.Going, quest.Status);
        // The March newspaper read in the harbour discovered the whaling station of Red Bay.
        Assert.True(db.NonCityHarbors.Harbors.Single(h => h.City == CityDB.CityID.RedBay).Discovered);

        // The widget opens the journal: the delivery stands first among the minor quests, in bold
        // while unread.
        string journal = Play.Run(player, output, "click JournalWidget", "wait 0.5", "show");
        Assert.Contains("JournalClose", journal);
        Assert.Contains("text JournalQuestTitle4: <b>" + quest.Title + "</b>", journal);
        Assert.DoesNotContain("text JournalPopupTitle", journal);

        // Its row opens the popup with its description and rewards; the close button shuts the journal.
        string details = Play.Run(player, output, "click JournalQuest4", "wait 0.5", "show");
        Assert.Contains("text JournalPopupTitle: " + quest.Title, details);
        Assert.Contains("text JournalQuestTitle4: " + quest.Title, details);
        Assert.Equal(QuestsSpecsDB.QuestReadType.Read, quest.ReadStatus);
        Assert.Contains("text JournalQuestDescription: ", details);
        Assert.Contains("JournalPopupClose", details);
        string closed = Play.Run(player, output, "click JournalClose", "wait 0.5", "show");
        Assert.DoesNotContain("JournalQuest4", closed);
        // None of the journal's clicks was a map click.
        Assert.Empty(DBUtils.Instance.ShipNavigation.GetSubPaths());
        Assert.Empty(EngineLoop.ScriptErrors);
    }

    /// <summary>
    /// A whaling area job taken at Nantucket's jobs board stands in the journal and sends the ship
    /// to the waters the rumour names; the new game's whale areas are charted already, so the
    /// rumour is a false lead. The ship anchored on the spot, the next day's search there is the
    /// event that ends the job.
    /// </summary>
    [Fact]
    public void AWhalingAreaJobSucceedsWhenTheShipSearchesTheReportedWaters()
    {
        var output = new StringWriter();
        UnityEngine.Random.InitState(8);   // a month whose roll offers a whaling area in Nantucket
        Player player = Play.Start(output);
        player = AtSea(output, player, "click Newspaper", "wait 0.5", "click JobsTab", "wait 0.5", "click Accept0", "wait 0.5", "click JobsClose", "wait 0.5");
        GameDB db = LevelManager.Instance.gameDB;
        Quest quest = db.ActiveQuests.Quests.Single(q => q.City == CityDB.CityID.Nantucket && q.Type == QuestsSpecsDB.QuestType.WhalingArea);
        Assert.Equal(QuestsSpecsDB.QuestStatusType.Going, quest.Status);
        // The journal lists it among the minor quests.
        string journal = Play.Run(player, output, "click JournalWidget", "wait 0.5", "show", "click JournalClose", "wait 0.5");
        Assert.Contains("text JournalQuestTitle4: <b>" + quest.Title + "</b>", journal);
        WhalingAreaDiscovery discovery = db.ActiveQuests.WhalingAreas.Single(a => a.ID == quest.IDRef);
        NonWhalingArea area = db.Modifiers.NonWhalingAreas.Single(a => a.ID == discovery.IDRef);

        // The player clicks the sea at the spot, drops anchor there and lets the day turn.
        string search = Play.Run(player, output, System.FormattableString.Invariant($"click {area.Position.x} {area.Position.y}"), "wait 6", "click MapPopupOption0", "wait 0.5", "key Space", "wait 6", "show");
        Assert.Contains("text EventTitle: The lookouts search the waters where whales were reported.", search);
        string closed = Play.Run(player, output, "click EventOption0", "wait 0.5", "click EventClose", "wait 0.5");
        // Done at sea on a false lead: the job's text tells that no whales were found there.
        Assert.Equal(QuestsSpecsDB.QuestStatusType.Success, quest.Status);
        Assert.Contains("No whales were found " + area.NewsPostfix, quest.Description);
        Assert.Empty(EngineLoop.ScriptErrors);
    }
}
