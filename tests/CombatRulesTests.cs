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
/// a confirmed retreat ends the combat as an escape, which is written to GameDB; a whale met while
/// hunting in a whale area (src/Data/Events) offers the auto combat, which resolves the fight by its
/// risk dice (src/Data/Combat/AutoCombat.json) without the screen.
/// The older real-time combat (CombatManager) starts when the TestLevel loads, with the whale that
/// the level holds and the whaleboats, crew and ship of the game's DB: a whaleboat is clicked, a
/// command icon dragged onto the whale, the play button runs the turn (the whale's AI picks its
/// own command), and the whale's death wins the combat.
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
    public void ACrewMemberKilledByTheWhaleRollsNoMore()
    {
        var output = new StringWriter();
        Player player = AtSea(output);
        player.Execute("key F8");
        player.Execute("wait 0.5");
        player.Execute("click AutoAssign");
        player.Execute("click Continue");
        player.Execute("wait 1");
        NewCombatManager manager = Object.FindObjectOfType<NewCombatManager>();
        NewCombatActor captain = manager.Actors.Single(a => a.Actor == NewCombatActorSpec.ActorType.Captain);
        NewCombatActor harpooner = manager.Actors.Single(a => a.Actor == NewCombatActorSpec.ActorType.Harpooner);
        NewCombatActor whale = manager.Actors.Single(a => a.Side == NewCombatManager.CombatSide.Enemy);
        // The captain's roll gives him a Strike each round, which waits for its target.
        manager.ForcedDiceRolls.Add(new ForcedDiceRoll { ActorIDRef = -1, RollIndex = 0 });
        NewCombatCommand attack = manager.Commands.Single(c => c.IDIssuer == whale.ID);
        attack.IDTargets = new System.Collections.Generic.List<int> { harpooner.ID };
        harpooner.HP = 1;

        // The whale's blow kills the harpooner; the next round's roll passes him by.
        for (int i = 0; i < 6 && manager.Turn == 1; i++)
        {
            player.Execute("click Continue");
            player.Execute("wait 1");
        }
        Assert.True(manager.HasStatus(NewCombatStatusSpec.StatusType.Dead, harpooner.ID));
        for (int i = 0; i < 3 && !manager.Commands.Any(c => c.IDIssuer == captain.ID); i++)
        {
            player.Execute("click Continue");
            player.Execute("wait 1");
        }
        Assert.Contains(manager.Commands, c => c.IDIssuer == captain.ID);
        Assert.Equal(-1, harpooner.RollIndex);
        Assert.DoesNotContain(manager.Commands, c => c.IDIssuer == harpooner.ID);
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

    /// <summary>
    /// A legendary creature may be of any whale kind (DBUtils.IsWhale); the encounter generator
    /// weighs every age of that kind from its specs and builds a fight with the legendary one in it.
    /// </summary>
    [Fact]
    public void TheLegendaryEncounterIsBuiltForEveryKindACreatureCanTake()
    {
        AtSea(new StringWriter());
        CombatEncountersGenerator generator = Object.FindObjectOfType<CombatEncountersGenerator>();
        foreach (EnemiesDB.EnemyCategory kind in System.Enum.GetValues(typeof(EnemiesDB.EnemyCategory)).Cast<EnemiesDB.EnemyCategory>().Where(c => DBUtils.Instance.IsWhale(c)))
        {
            Assert.True(EnemiesDB.ToCombatActor(kind, out NewCombatActorSpec.ActorType actor));
            float ccr = float.MaxValue;
            var encounter = generator.GetSeaCreaturesEncounter(actor, new System.Collections.Generic.List<EnemiesDB.EnemyAge> { EnemiesDB.EnemyAge.Legendary },
                new System.Collections.Generic.List<EnemiesDB.EnemyAge> { EnemiesDB.EnemyAge.Unique }, ref ccr);
            Assert.Single(encounter, a => a.Actor == actor && a.Level == (int)EnemiesDB.EnemyAge.Legendary);
        }
    }

    /// <summary>
    /// A new game, a harpooner hired in the tavern, and the ship out at the site south of the
    /// island, in the whales' mating area, where their migration route passes in early March;
    /// there the crew hunts (the map popup's second option) and the other events are answered with
    /// their last option, until a whale event comes.
    /// </summary>
    internal static Player HuntingUntilAWhale(StringWriter output)
    {
        Player player = Play.Start(output);
        // The captain's points go to hunting and science: his science die rolls the First Aid side.
        foreach (string c in Play.ToMenu.Concat(Play.NewGame))
            player.Execute(c == "click SkillSailingUp" ? "click SkillScienceUp" : c);
        Play.Run(player, output, "click Tavern", "wait 0.5", "click ForHire0", "click HireButton", "click TavernOK", "wait 0.5",
            "click SailAway", "wait 1", "click SafeDockSlot1", "wait 12", "click MapPopupOption1", "wait 0.5");
        Assert.Single(LevelManager.Instance.gameDB.HiredCrew);
        Random.InitState(2);
        for (int hour = 0; hour < 400; hour++)
        {
            string shown = Play.Run(player, output, "wait 1", "show");
            if (shown.Contains("text EventTitle: A whale spouts off the bow."))
                return player;
            int last = System.Text.RegularExpressions.Regex.Matches(shown, @"text EventOption\dText").Count - 1;
            // Another event is answered; its close leaves the time paused.
            if (last >= 0)
                Play.Run(player, output, "wait 1", "click EventOption" + last, "wait 0.5", "click EventClose", "wait 0.5", "key Space");
        }
        Assert.Fail("No whale event came.");
        return null;
    }

    [Fact]
    public void AWhaleMetWhileHuntingOffersTheAutoCombatThatResolvesItByItsRiskDice()
    {
        var output = new StringWriter();
        Player player = HuntingUntilAWhale(output);
        GameDB gameDB = LevelManager.Instance.gameDB;
        int combatsBefore = gameDB.CombatHistory.Combats.Count;

        string shown = Play.Run(player, output, "show");
        Assert.Contains("text EventOption1Text: Let the mates lead the hunt", shown);
        Play.Run(player, output, "wait 1", "click EventOption1", "wait 0.5", "click EventClose", "wait 1");

        NewCombatManager manager = Object.FindObjectOfType<NewCombatManager>();
        Assert.True(manager.AutoCombat);
        Assert.Contains(manager.Result, new[] { NewCombatManager.CombatResult.Win, NewCombatManager.CombatResult.Escape, NewCombatManager.CombatResult.Lose });
        Assert.Contains(manager.Actors, a => a.Side == NewCombatManager.CombatSide.Enemy && a.Actor == NewCombatActorSpec.ActorType.SpermWhale);
        // The harpooner was placed into a whaleboat by the auto assign.
        Assert.Contains(manager.Actors, a => a.Actor == NewCombatActorSpec.ActorType.Harpooner && a.IDParentActor != -1);

        // The same outcome path as a played combat: the post-combat screen, then the history.
        shown = Shown(player, output);
        Assert.DoesNotContain("text Round:", shown);
        Assert.Contains("PostCombatClose", shown);
        player.Execute("wait 0.5");
        player.Execute("click PostCombatClose");
        // The loot left behind is confirmed in the popup.
        player.Execute("wait 0.5");
        player.Execute("click PopupButton1");
        Assert.Equal(combatsBefore + 1, gameDB.CombatHistory.Combats.Count);
        Assert.Equal(manager.Result, gameDB.CombatHistory.Combats.Last().Outcome2);
        Assert.Empty(EngineLoop.ScriptErrors);
    }

    /// <summary>
    /// The mates' hunt with no crew hired and the harpoons improved once (as the shipwright sells
    /// them), started by NavigationCombatManager's "AutoCombat Test" item as the whale event's
    /// option starts it: a hunting value of 0, which the lowest risk dice holds; the fight ends on
    /// its post-combat screen.
    /// </summary>
    [Fact]
    public void TheMatesHuntWithNoCrewEndsOnThePostCombatScreen()
    {
        var output = new StringWriter();
        Player player = Play.Start(output);
        foreach (string c in Play.ToMenu.Concat(Play.NewGame))
            player.Execute(c);
        GameDB gameDB = LevelManager.Instance.gameDB;
        gameDB.Ship.UpgradeLevels[(int)ShipsDB.ShipUpgradeType.Harpoons] = 1;
        int combatsBefore = gameDB.CombatHistory.Combats.Count;
        Play.Run(player, output, "click SailAway", "wait 1", "menu NavigationCombatManager AutoCombat Test", "wait 1");

        Assert.Empty(gameDB.HiredCrew);
        Assert.Contains("PostCombatClose", Shown(player, output));
        string popup = Play.Run(player, output, "click PostCombatClose", "wait 0.5", "show", "click PopupButton1");
        Assert.Contains("text PopupTitle: Loot left behind", popup);
        Assert.Equal(combatsBefore + 1, gameDB.CombatHistory.Combats.Count);
        Assert.Equal(NewCombatManager.CombatResult.Win, gameDB.CombatHistory.Combats.Last().Outcome2);
        Assert.Empty(EngineLoop.ScriptErrors);
    }

    /// <summary>
    /// The new game's sloop holds its whaleboat with the captain at the bow; nothing seats hired
    /// crew (DBUtils.SetDefaultWhaleboatArrangement has no caller), so the test seats them as the
    /// test game did: the captain (with his hunting skill) at the bow and the hired crew at the oars
    /// and helm; then the TestLevel loads and its combat starts.
    /// </summary>
    static Player InRealTimeCombat(StringWriter output, int captainHunting)
    {
        Player player = Play.Start(output);
        foreach (string c in Play.ToMenu)
            player.Execute(c);
        GameDB gameDB = LevelManager.Instance.gameDB;
        gameDB.Captain.Hunting = captainHunting;
        Cheats.HireMember("Sailor");
        DBUtils.Instance.SetDefaultWhaleboatArrangement();
        player.Execute("level 5");
        player.Execute("wait 1");
        return player;
    }

    static T Single<T>(CombatManager manager, CombatManager.Entity type) where T : CombatEntity
    {
        return (T)Assert.Single(manager.GetEntities(type));
    }

    [Fact]
    public void ARealTimeTurnResolvesTheCrewsHarpoonAndTheWhalesOwnCommand()
    {
        var output = new StringWriter();
        Player player = InRealTimeCombat(output, 3);
        CombatManager manager = Object.FindObjectOfType<CombatManager>();
        var boat = Single<WhaleboatCombatEntity>(manager, CombatManager.Entity.WhaleBoat);
        var whale = Single<WhaleCombatEntity>(manager, CombatManager.Entity.Whale);
        Single<ShipCombatEntity>(manager, CombatManager.Entity.Ship);
        Assert.Equal(-1, boat.GetManAtPosition(ManOnBoardCombatEntity.CrewType.Harpooner).IDDB);

        // Selecting the boat shows the icons of the commands its crew can play.
        player.Execute("click Whaleboat(Clone)");
        string icons = Shown(player, output);
        Assert.Contains("Harpoon(Clone)", icons);
        Assert.Contains("Move(Clone)", icons);
        player.Execute("drag Harpoon(Clone) Whale");
        Assert.Equal(CombatManager.Command.Harpoon, boat.CurrentCommand.GetCommand());

        Random.InitState(1);
        player.Execute("click PlayButton");
        Assert.True(manager.Running);
        // The whale's AI chose its command as the turn started; the throw is an effect on the boat.
        CombatCommand whaleCommand = whale.CurrentCommand;
        Assert.True(whaleCommand.GetCommand() >= CombatManager.Command.AI_Move && whaleCommand.GetCommand() <= CombatManager.Command.AI_TailSlap);
        Assert.True(boat.HasEffect(CombatManager.Effect.ThrowHarpoon));

        player.Execute("wait 3.5");
        Assert.False(manager.Running);
        Assert.Equal(2, manager.CurrentTurn);
        Assert.False(boat.HasEffect(CombatManager.Effect.ThrowHarpoon));
        // A hit deals the base damage plus the harpooner's hunting level, and angers the whale.
        Assert.Equal(30 - (10 + 3), whale.Health);
        Assert.True(whale.Aggressive);
        player.Execute("key L");
        string log = Shown(player, output);
        Assert.Contains("Whaleboat 0</color> uses <color=#ffcc00ff>Throw Harpoon</color> on <color=#66ccffff>Sperm Whale</color>", log);
        Assert.Contains("Whaleboat 0</color> has an hit chance of ", log);
        Assert.Contains("Sperm Whale</color> uses <color=#ffcc00ff>" + whaleCommand.GetCommandName() + "</color>", log);
    }

    [Fact]
    public void AHarpoonAimsOnlyAtTheWhaleAndItsRopeTiesTheBoatThatThenBleedsTheWhale()
    {
        var output = new StringWriter();
        Player player = InRealTimeCombat(output, 3);
        CombatManager manager = Object.FindObjectOfType<CombatManager>();
        var boat = Single<WhaleboatCombatEntity>(manager, CombatManager.Entity.WhaleBoat);
        var whale = Single<WhaleCombatEntity>(manager, CombatManager.Entity.Whale);

        // Dropped on the ship, the harpoon finds no target and the boat keeps no command.
        player.Execute("click Whaleboat(Clone)");
        player.Execute("drag Harpoon(Clone) Ship(Clone)");
        Assert.Null(boat.CurrentCommand);

        player.Execute("drag HarpoonWithRope(Clone) Whale");
        Random.InitState(1);
        player.Execute("click PlayButton");
        player.Execute("wait 3.5");
        Assert.True(boat.HasEffect(CombatManager.Effect.Tied));
        Assert.Equal(17, whale.Health);
        // Tied, the boat can neither row nor throw another rope; it can cut this one.
        Assert.Equal(new[] { CombatManager.Command.Harpoon, CombatManager.Command.CutRope, CombatManager.Command.AbandonWhaleboat }, boat.GetAvailableCommands());
        player.Execute("click Whaleboat(Clone)");
        string icons = Shown(player, output);
        Assert.Contains("CutRope(Clone)", icons);
        Assert.DoesNotContain("Move(Clone)", icons);

        // Each turn on the rope bleeds the whale by half the harpoon's base damage.
        player.Execute("click PlayButton");
        player.Execute("wait 3.5");
        Assert.Equal(3, manager.CurrentTurn);
        Assert.Equal(12, whale.Health);
        Assert.True(boat.HasEffect(CombatManager.Effect.Tied));

        // The cut-rope icon is given by a click, not a drag; the harpooner's cut frees the boat.
        player.Execute("click Whaleboat(Clone)");
        player.Execute("click CutRope(Clone)");
        Assert.Equal(CombatManager.Command.CutRope, boat.CurrentCommand.GetCommand());
        player.Execute("click PlayButton");
        player.Execute("wait 3.5");
        Assert.False(boat.HasEffect(CombatManager.Effect.Tied));
    }

    [Fact]
    public void TheWhalesDeathWinsTheRealTimeCombatAndNoTurnPlaysAfterIt()
    {
        var output = new StringWriter();
        Player player = InRealTimeCombat(output, 3);
        CombatManager manager = Object.FindObjectOfType<CombatManager>();
        var whale = Single<WhaleCombatEntity>(manager, CombatManager.Entity.Whale);
        whale.Health = 10;
        var boat = Single<WhaleboatCombatEntity>(manager, CombatManager.Entity.WhaleBoat);
        boat.Health = 7;

        player.Execute("click Whaleboat(Clone)");
        player.Execute("drag Harpoon(Clone) Whale");
        Random.InitState(1);
        player.Execute("click PlayButton");
        // The dying whale plays its death under its own effect until the turn ends.
        for (int i = 0; i < 35 && whale.IsAlive; i++)
            player.Execute("wait 0.1");
        player.Execute("wait 0.1");
        Assert.True(whale.HasEffect(CombatManager.Effect.Death));
        player.Execute("wait 3.5");
        Assert.False(whale.IsAlive);
        Assert.False(whale.HasEffect(CombatManager.Effect.Death));
        Assert.Equal(CombatManager.CombatResult.Win, manager.Result);
        // The outcome is written back: the boat keeps the damage it had in the fight.
        Assert.Equal((int)boat.Health, LevelManager.Instance.gameDB.Ship.GetWhaleboat(boat.IDDB).HP);

        // The combat is over: the play button starts nothing and the debug panel is gone.
        player.Execute("click PlayButton");
        Assert.False(manager.Running);
        Assert.DoesNotContain("Restart Combat", Shown(player, output));
    }
}
