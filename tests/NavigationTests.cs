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
    /// The start, then the ship at sea off Nantucket (where the sea map puts that harbour) with
    /// the captain at the quarterdeck, and the Navigation level.
    /// </summary>
    static Player AtSea(StringWriter output)
    {
        Player player = Play.Start(output);
        GameDB db = LevelManager.Instance.gameDB;
        // The state a voyage keeps of the harbours and the winds, one entry each.
        foreach (CityDB.CityID c in System.Enum.GetValues(typeof(CityDB.CityID)))
        {
            if (c == CityDB.CityID.NoCity || c == CityDB.CityID.CustomSafeDock) continue;
            if (!db.CityHarbors.Cities.Exists(h => h.City == c)) db.CityHarbors.Cities.Add(new CityHarbor { City = c });
            if (!db.NonCityHarbors.Harbors.Exists(h => h.City == c)) db.NonCityHarbors.Harbors.Add(new NonCityHarbor { City = c, Name = c.ToString() });
        }
        if (db.Winds.Winds.Count == 0)
        {
            db.Winds.Winds.Add(new Wind { IDWind = 0, Direction = WindsManager.Direction.E, Intensity = WindsManager.Intensity.NormalWind });
            db.Winds.Winds.Add(new Wind { IDWind = 1, Direction = WindsManager.Direction.N, Intensity = WindsManager.Intensity.NormalWind });
        }
        db.Ship.MapPosition = new Vector2(-4f, 1f);
        db.Ship.Assignments.Add(new CrewRoomAssignment { Compartment = ShipsDB.ShipCompartmentType.Quarterdeck, CrewIndex = -1, Slot = 0 });
        db.CurrentCity = CityDB.CityID.NoCity;
        LevelManager.Instance.LoadSaveManager.SwitchLevel(LevelManager.LevelType.Navigation);
        player.Frames(10);
        return player;
    }

    static string Run(Player player, StringWriter output, params string[] commands)
    {
        output.GetStringBuilder().Clear();
        foreach (string c in commands)
            player.Execute(c);
        return output.ToString();
    }

    [Fact]
    public void TheMapOpensWithTheShipTheHarboursAndTheCalendar()
    {
        var output = new StringWriter();
        Player player = AtSea(output);

        string map = Run(player, output, "show");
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
        string sailing = Run(player, output, "click Peterhead", "wait 1", "show");
        Assert.Contains("RouteTarget", sailing);
        Assert.Contains("text SeaArea: North Atlantic", sailing);
        ShipSubPath leg = DBUtils.Instance.ShipNavigation.GetSubPaths()[0];
        Assert.True(leg.GetStepsCount() > 1);

        string arrived = Run(player, output, "wait 11", "show");
        Assert.Contains("text Date: March 2nd, 1846", arrived);
        Assert.Contains("text Option1: Enter the harbor", arrived);
        Assert.True(db.Ship.Water < water);

        string harbor = Run(player, output, "click Option1", "wait 1", "show");
        Assert.Contains("level: Harbor", harbor);
        Assert.Contains("text UITextCity: Peterhead", harbor);
        Assert.Equal(CityDB.CityID.Peterhead, db.CurrentCity);
    }

    [Fact]
    public void ATargetOnLandIsRefused()
    {
        var output = new StringWriter();
        Player player = AtSea(output);

        string map = Run(player, output, "click Land1", "wait 1", "show");
        Assert.DoesNotContain("RouteTarget", map);
        Assert.Empty(DBUtils.Instance.ShipNavigation.GetSubPaths());
    }

    [Fact]
    public void TheSpeedButtonsAndTheWatchChangeHowTimePasses()
    {
        var output = new StringWriter();
        Player player = AtSea(output);
        GameStaticDB staticDB = LevelManager.Instance.gameStaticDB;

        // Twice as fast: a day lasts half the seconds.
        Run(player, output, "click GameSpeedx2");
        Assert.Equal(5, staticDB.CalendarInfo.GameSecondsPerDay);
        string fast = Run(player, output, "click Peterhead", "wait 5.5", "show");
        Assert.Contains("text Date: March 2nd, 1846", fast);

        // The watch stops the time, and the date with it.
        string paused = Run(player, output, "click Watch", "wait 6", "show");
        Assert.Contains("text PausedText: Time paused", paused);
        Assert.Contains("text Date: March 2nd, 1846", paused);
    }
}
