using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The combat rules part, played from the start as a player does: a new game with a hired
/// harpooner on the sea map, where the Navigation scene's test key (F8) makes
/// NavigationCombatManager start a combat against a sperm whale built from the NewCombat specs
/// (src/Data/Combat/NewCombatSpecs.json) and the ship's whaleboats; the rounds run by the phase
/// table (the whale's AI plans an attack, the crew rolls, the attack resolves in the enemy's turn);
/// a confirmed retreat ends the combat as an escape, which is written to GameDB; auto combat
/// resolves a combat by its risk dice (src/Data/Combat/AutoCombat.json) without the screen.
/// </summary>
public class CombatRulesTests
{
    /// <summary>The start, a harpooner hired as in the tavern, and the sea map.</summary>
    static Player AtSea(StringWriter output)
    {
        Player player = Play.Start(output);
        Cheats.HireMember("Harpooner");
        Assert.True(LevelManager.Instance.LoadSaveManager.SwitchLevel(LevelManager.LevelType.Navigation));
        player.Frames(10);
        return player;
    }

    /// <summary>F8 starts the test combat; the captain goes into the first whaleboat.</summary>
    static Player InCombat(StringWriter output)
    {
        Player player = AtSea(output);
        player.Execute("key F8");
        player.Execute("wait 0.5");
        player.Execute("click DeployActor0");
        player.Execute("click Assign");
        player.Execute("click Continue");
        player.Execute("wait 1");
        return player;
    }

    static string Shown(Player player, StringWriter output)
    {
        output.GetStringBuilder().Clear();
        player.Execute("show");
        return output.ToString();
    }

    [Fact]
    public void ACombatAtSeaBuildsTheEnemiesFromTheSpecsAndTheShipsWhaleboats()
    {
        var output = new StringWriter();
        Player player = AtSea(output);
        player.Execute("key F8");
        player.Execute("wait 0.5");

        string shown = Shown(player, output);
        NewCombatManager manager = Object.FindObjectOfType<NewCombatManager>();
        NewCombatSpecs specs = Object.FindObjectOfType<NewCombatSpecs>();
        Assert.Equal(NewCombatManager.CombatResult.Deployment, manager.Result);
        NewCombatActor whale = Assert.Single(manager.Actors, a => a.Side == NewCombatManager.CombatSide.Enemy);
        Assert.Equal(NewCombatActorSpec.ActorType.SpermWhale, whale.Actor);
        Assert.Equal(specs.GetActorSpec(whale).HPMax, whale.HP);
        ShipTypeDB shipType = LevelManager.Instance.gameStaticDB.Ships.GetShipType(LevelManager.Instance.gameDB.Ship.Ship);
        int whaleboats = LevelManager.Instance.gameStaticDB.Ships.GetShipClass(shipType.Class).Whaleboats;
        Assert.Equal(whaleboats, manager.Actors.Count(a => a.Actor == NewCombatActorSpec.ActorType.Whaleboat));
        Assert.Contains("level: Navigation", shown);
        Assert.Contains("text Phase: Deployment", shown);
        Assert.Contains("text BoatCard0Name: Whaleboat", shown);
        // The hired crew waits to be deployed: the captain and the harpooner.
        Assert.Contains("text DeployName0: Captain", shown);
        Assert.Contains("text DeployName1: ", shown);
    }

    [Fact]
    public void TheWhalesPlannedAttackResolvesInTheEnemysTurnAndDealsDamage()
    {
        var output = new StringWriter();
        Player player = InCombat(output);
        NewCombatManager manager = Object.FindObjectOfType<NewCombatManager>();
        NewCombatActor whale = manager.Actors.Single(a => a.Side == NewCombatManager.CombatSide.Enemy);

        // The whale's AI planned its attack from its deck.
        NewCombatCommand attack = manager.Commands.Single(c => c.IDIssuer == whale.ID);
        Assert.Contains(attack.CommandType, new[] { NewCombatCommandSpec.CommandType.Charge, NewCombatCommandSpec.CommandType.TailSlap });
        Assert.Equal(NewCombatManager.CombatPhase.Unresolved, attack.Phase);

        // Continue until the next round: the enemy's turn resolves the attack on its own.
        for (int i = 0; i < 6 && manager.Turn == 1; i++)
        {
            player.Execute("click Continue");
            player.Execute("wait 1");
        }
        string shown = Shown(player, output);
        Assert.Contains("text Round: Round 2", shown);
        CombatHistoryItem hit = Assert.Single(manager.History.Items, i => i.Item == NewCombatHistory.ItemType.DamageDealt && i.IDIssuer == whale.ID);
        Assert.Equal(attack.IDTargets, hit.IDTargets);
        Assert.DoesNotContain(attack, manager.Commands);
    }

    [Fact]
    public void AnEscapeIsWrittenToTheCombatHistory()
    {
        var output = new StringWriter();
        Player player = InCombat(output);
        NewCombatManager manager = Object.FindObjectOfType<NewCombatManager>();
        GameDB gameDB = LevelManager.Instance.gameDB;
        int combatsBefore = gameDB.CombatHistory.Combats.Count;
        // The listeners of CombatFinished (achievements, pirates, music) read the last combat in
        // the history: the event comes once, after the combat is written there.
        var historyOnFinished = new System.Collections.Generic.List<int>();
        Object.FindObjectOfType<SimulationEventManager>().RegisterTo(() => historyOnFinished.Add(gameDB.CombatHistory.Combats.Count),
            BaseSimulationEventManager.Slot.CombatFinished);

        player.Execute("click Retreat");
        player.Execute("wait 0.5");
        player.Execute("click PopupButton1");
        NewCombatActor captain = manager.Actors.Single(a => a.Actor == NewCombatActorSpec.ActorType.Captain);
        Assert.True(manager.HasStatus(NewCombatStatusSpec.StatusType.Escaping, captain.ID));
        for (int i = 0; i < 5 && manager.Result == NewCombatManager.CombatResult.Going; i++)
        {
            player.Execute("click Continue");
            player.Execute("wait 1");
        }
        Assert.Equal(NewCombatManager.CombatResult.Escape, manager.Result);
        Assert.True(manager.HasStatus(NewCombatStatusSpec.StatusType.Escaped, captain.ID));

        player.Execute("wait 0.5");
        player.Execute("click EndPopupClose");
        player.Execute("wait 0.5");
        player.Execute("click PostCombatClose");
        Assert.Equal(combatsBefore + 1, gameDB.CombatHistory.Combats.Count);
        Assert.Equal(new[] { combatsBefore + 1 }, historyOnFinished);
        CombatItem item = gameDB.CombatHistory.Combats.Last();
        Assert.Equal(NewCombatManager.CombatResult.Escape, item.Outcome2);
        Assert.Empty(item.DeadActors2);
        Assert.Equal(captain.HP, gameDB.Captain.HP);
        Assert.Contains("level: Navigation", Shown(player, output));
    }

    [Fact]
    public void AutoCombatResolvesByItsRiskDiceWithoutTheScreen()
    {
        var output = new StringWriter();
        Player player = AtSea(output);
        GameDB gameDB = LevelManager.Instance.gameDB;
        int combatsBefore = gameDB.CombatHistory.Combats.Count;

        player.Execute("menu NavigationCombatManager AutoCombat Test");

        NewCombatManager manager = Object.FindObjectOfType<NewCombatManager>();
        Assert.True(manager.AutoCombat);
        Assert.Contains(manager.Result, new[] { NewCombatManager.CombatResult.Win, NewCombatManager.CombatResult.Escape, NewCombatManager.CombatResult.Lose });
        Assert.Contains(manager.Actors, a => a.Side == NewCombatManager.CombatSide.Enemy && a.Actor == NewCombatActorSpec.ActorType.Shark);
        // The harpooner was placed into a whaleboat by the auto assign.
        Assert.Contains(manager.Actors, a => a.Actor == NewCombatActorSpec.ActorType.Harpooner && a.IDParentActor != -1);

        // The same outcome path as a played combat: the post-combat screen, then the history.
        string shown = Shown(player, output);
        Assert.DoesNotContain("text Round:", shown);
        Assert.Contains("PostCombatClose", shown);
        player.Execute("wait 0.5");
        player.Execute("click PostCombatClose");
        // The loot left behind is confirmed in the popup.
        player.Execute("wait 0.5");
        player.Execute("click PopupButton1");
        Assert.Equal(combatsBefore + 1, gameDB.CombatHistory.Combats.Count);
        Assert.Equal(manager.Result, gameDB.CombatHistory.Combats.Last().Outcome2);
    }
}
