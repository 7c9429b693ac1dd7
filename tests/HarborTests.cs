using System.IO;
using Host;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

/// <summary>
/// The harbour part: the city view of the current city with its buildings, each building's screen
/// (tavern, merchant, newspaper and jobs, shipwright), sailing away, and the tooltips.
/// </summary>
public class HarborTests
{
    readonly ITestOutputHelper log;
    public HarborTests(ITestOutputHelper log) { this.log = log; }

    /// <summary>The start, then the game in the harbour of its current city (Nantucket in a new game).</summary>
    static Player InHarbor(StringWriter output)
    {
        Player player = Play.Start(output);
        LevelManager.Instance.gameDB.CurrentCity = CityDB.CityID.Nantucket;
        LevelManager.Instance.LoadSaveManager.SwitchLevel(LevelManager.LevelType.Harbor);
        player.Frames(10);
        return player;
    }

    [Fact]
    public void Debug()
    {
        var output = new StringWriter();
        Player player = InHarbor(output);
        player.Execute("show");
        player.Execute("click Tavern");
        player.Execute("wait 0.5");
        player.Execute("show");
        foreach (var c in new[] { "click TabSailor", "click ForHire0", "click HireButton", "show", "click TavernOK", "wait 0.5", "show", "click SailAway", "wait 1", "show" })
        { output.WriteLine("> " + c); player.Execute(c); }
        log.WriteLine(output.ToString());
    }
}
