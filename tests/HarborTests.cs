using System.IO;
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
    static readonly string[] NewGame =
    {
        "wait 4", "click CloseReleaseNotes", "wait 0.5",
        "click NewGame", "wait 0.5", "click CharacterCreation", "type A", "type h",
        "click SelectedTrait", "click Trait0", "click AssignTrait", "click SkillHuntingUp", "click SkillSailingUp",
        "click Tutorial", "click Play", "wait 14",
    };

    static Player InHarbor(StringWriter output)
    {
        Player player = Play.Start(output);
        foreach (string c in NewGame)
            player.Execute(c);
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
    public void TheHarbourOpensItsBuildingsAndSailingAwayReturnsToSea()
    {
        var output = new StringWriter();
        Player player = InHarbor(output);

        string city = Run(player, output, "show");
        Assert.Contains("level: Harbor", city);
        Assert.Contains("clickable: Tavern, Newspaper, Merchant, Shipwright, SailAway", city);
        Assert.Contains("text UITextCity: Nantucket", city);

        // A building opens its screen; while it is open the others do not react.
        string tavern = Run(player, output, "click Tavern", "wait 0.5", "click Merchant", "show");
        Assert.Contains("TavernOK", tavern);
        Assert.DoesNotContain("MerchantOK", tavern);
        Assert.Equal(HarborGameManager.HarborGameState.GUIOpened, HarborGUICoordinator.Instance.HarborManager.gameState);

        // Closing it returns to the city view, and sailing away to the sea map.
        string back = Run(player, output, "click TavernCancel", "wait 0.5", "show");
        Assert.DoesNotContain("TavernOK", back);
        Assert.Equal(HarborGameManager.HarborGameState.Idle, HarborGUICoordinator.Instance.HarborManager.gameState);
        string sea = Run(player, output, "click SailAway", "wait 1", "show");
        Assert.Contains("level: Navigation", sea);
        Assert.Equal(CityDB.CityID.NoCity, LevelManager.Instance.gameDB.CurrentCity);
    }

    [Fact]
    public void TheTavernHiresWithinThePrestigeAndFiresOnConfirm()
    {
        var output = new StringWriter();
        Player player = InHarbor(output);
        GameDB db = LevelManager.Instance.gameDB;

        string tavern = Run(player, output, "click Tavern", "wait 0.5", "show");
        Assert.Contains("text UITextClassName: Harpooner", tavern);
        Assert.Contains("text UITextPrestige: 0/1", tavern);

        // The captain's prestige of 1 pays for one level-1 member: the second hire is refused.
        Run(player, output, "click ForHire0", "click HireButton", "click ForHire0", "click HireButton");
        // Nothing reaches the game until the changes are confirmed.
        Assert.Empty(db.HiredCrew);
        Run(player, output, "click TavernOK", "wait 0.5");
        db = LevelManager.Instance.gameDB;
        Assert.Single(db.HiredCrew);
        string hiredName = db.Crew.GetCrewMemberFromID(db.HiredCrew[0]).Name;

        // The hired member is fired again and leaves the crew when confirmed.
        string again = Run(player, output, "click Tavern", "wait 0.5", "show");
        Assert.Contains("text UITextName: " + hiredName, again);
        Run(player, output, "click Hired0", "click FireButton", "click TavernOK", "wait 0.5");
        Assert.Empty(LevelManager.Instance.gameDB.HiredCrew);
    }

    [Fact]
    public void TheMerchantSellsBarrelsAtTheCityPriceOnConfirm()
    {
        var output = new StringWriter();
        Player player = InHarbor(output);
        GameDB db = LevelManager.Instance.gameDB;
        int cash = db.Captain.Cash;
        float water = db.Ship.GetResource(ShipDB.ResourceType.Water);

        string merchant = Run(player, output, "click Merchant", "wait 0.5", "click BuyWater", "click BuyWater", "show");
        Assert.Contains("text UITextObject: Return", merchant);
        // Cancelling drops the purchase.
        Run(player, output, "click MerchantCancel", "wait 0.5");
        Assert.Equal(cash, db.Captain.Cash);

        Run(player, output, "click Merchant", "wait 0.5", "click BuyWater", "click BuyWater", "click MerchantOK", "wait 0.5");
        Assert.Equal(water + 2, db.Ship.GetResource(ShipDB.ResourceType.Water));
        Assert.True(db.Captain.Cash < cash);
    }

    [Fact]
    public void TheNewspaperPrintsTheIssueOfTheMonthAndLeadsToTheJobs()
    {
        var output = new StringWriter();
        Player player = InHarbor(output);

        string news = Run(player, output, "click Newspaper", "wait 0.5", "show");
        Assert.Contains("text UITextObject: March, 1846", news);
        Assert.Contains("text UITextObject: News of March 1846", news);
        Assert.Equal(3, LevelManager.Instance.gameDB.Newspaper.Month);

        string jobs = Run(player, output, "click JobsTab", "wait 0.5", "show");
        Assert.Contains("JobsClose", jobs);
        Assert.DoesNotContain("NewsClose", jobs);
        Run(player, output, "click JobsClose", "wait 0.5");
        Assert.Equal(HarborGameManager.HarborGameState.Idle, HarborGUICoordinator.Instance.HarborManager.gameState);
    }

    [Fact]
    public void TheShipwrightShowsTheShipAndClosesOnConfirm()
    {
        var output = new StringWriter();
        Player player = InHarbor(output);

        string shipwright = Run(player, output, "click Shipwright", "wait 0.5", "show");
        Assert.Contains("text UITextObject: " + LevelManager.Instance.gameDB.Ship.Name, shipwright);
        Assert.Contains("ShipwrightBuyButton", shipwright);
        Run(player, output, "click ShipwrightConfirmButton", "wait 0.5");
        Assert.Equal(HarborGameManager.HarborGameState.Idle, HarborGUICoordinator.Instance.HarborManager.gameState);
    }
}
