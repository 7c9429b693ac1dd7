using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The combat screen part: on the sea map the combat screen's test key (F8, CombatGUITest on the
/// Combat2GUIManager) starts a combat against the static data's custom enemy (a sperm whale); the
/// screen shows the actors' cards with their names, health and dice, the player deploys the
/// captain into a whaleboat and plays the rounds with the command cards, the target cards and the
/// Continue button; the end popup hands the outcome to the post-combat screen, whose button returns
/// to the map.
/// </summary>
public class CombatScreenTests
{
    static Player StartCombatAtSea(StringWriter output, params string[] atSea)
    {
        Player player = Play.Start(output);
        Assert.True(LevelManager.Instance.LoadSaveManager.SwitchLevel(LevelManager.LevelType.Navigation));
        player.Frames(10);
        foreach (string c in atSea)
            player.Execute(c);
        player.Execute("key F8");
        // The screen takes clicks a moment after it opens.
        player.Execute("wait 0.5");
        return player;
    }

    /// <summary>Puts the captain into the first whaleboat and ends the deployment.</summary>
    static void DeployCaptain(Player player)
    {
        player.Execute("click DeployActor0");
        player.Execute("click Assign");
        player.Execute("click Continue");
        player.Execute("wait 1");
    }

    static string Shown(Player player, StringWriter output)
    {
        output.GetStringBuilder().Clear();
        player.Execute("show");
        return output.ToString();
    }

    [Fact]
    public void TheScreenOpensOnTheActorsWithTheirHealthAndDice()
    {
        var output = new StringWriter();
        // The ship stops at open sea, where the map popup opens; the combat closes it.
        Player player = StartCombatAtSea(output, "click SafeDockSlot1", "wait 12", "show");
        Assert.Contains("text MapPopupOption0Text: Drop anchor", output.ToString());
        NewCombatManager manager = Object.FindObjectOfType<NewCombatManager>();

        // Deployment: the hired crew waits to be placed into the ship's whaleboats.
        string shown = Shown(player, output);
        Assert.DoesNotContain("MapPopupOption", shown);
        Assert.Contains("text Phase: Deployment", shown);
        Assert.Contains("text DeployName0: Captain", shown);
        Assert.Contains("text BoatCard0Name: Whaleboat", shown);
        Assert.Contains("AutoAssign", shown);

        DeployCaptain(player);
        shown = Shown(player, output);
        NewCombatActor whale = manager.Actors.Single(a => a.Side == NewCombatManager.CombatSide.Enemy);
        NewCombatActor captain = manager.Actors.Single(a => a.Actor == NewCombatActorSpec.ActorType.Captain);
        Assert.Contains("text SeaCreatureCard0Name: Sperm Whale", shown);
        Assert.Contains("text SeaCreatureCard0Health: " + Mathf.CeilToInt(whale.HP), shown);
        Assert.Contains("text CrewMemberCard0Name: Captain", shown);
        Assert.Contains("text CrewMemberCard0Health: " + Mathf.CeilToInt(captain.HP), shown);
        Assert.Contains("text Round: Round 1", shown);
        // A crew member's card shows his die, a button per side; the whale rolls none.
        Assert.Contains("CrewMemberCard0DiceSide5", shown);
        Assert.DoesNotContain("SeaCreatureCard0DiceSide0", shown);
        // Cards without an actor are hidden; a whaleboat's card shows the boat's health.
        Assert.DoesNotContain("SeaCreatureCard1Button", shown);
        Assert.Contains("text BoatCard0Health: 10", shown);
    }

    [Fact]
    public void TheCrewPanelAtSeaShowsTheDiceWithTheCombatScreensLooks()
    {
        var output = new StringWriter();
        Player player = Play.Start(output);
        Cheats.HireMember("Harpooner");
        Assert.True(LevelManager.Instance.LoadSaveManager.SwitchLevel(LevelManager.LevelType.Navigation));
        player.Frames(10);
        EngineLoop.ScriptErrors.Clear();

        // The captain's and the crew member's dice buttons take the dice switchers of each face.
        player.Execute("click CaptainWidgetButton");
        player.Execute("wait 0.5");
        player.Execute("click CaptainDiceSwitcherButton0");
        player.Execute("click CaptainSwitchUI");
        player.Execute("wait 0.5");
        player.Execute("click CrewMember0");
        player.Execute("wait 0.5");
        player.Execute("click CrewDiceButton");
        player.Execute("wait 0.5");
        Assert.Contains("CrewDiceButton", Shown(player, output));
        Assert.DoesNotContain(EngineLoop.ScriptErrors, e => e.StackTrace.Contains("UpdateDiceButton") || e.StackTrace.Contains("UpdateDiceSwitcher"));
    }

    [Fact]
    public void ARoundSetsTheCommandsTargetResolvesItAndShowsTheResults()
    {
        var output = new StringWriter();
        Player player = StartCombatAtSea(output);
        NewCombatManager manager = Object.FindObjectOfType<NewCombatManager>();
        Combat2GUIManager gui = Object.FindObjectOfType<Combat2GUIManager>();
        // The captain's roll lands on his die's first side, as the tutorial forces it.
        manager.ForcedDiceRolls.Add(new ForcedDiceRoll { ActorIDRef = -1, RollIndex = 0 });
        DeployCaptain(player);
        NewCombatActor whale = manager.Actors.Single(a => a.Side == NewCombatManager.CombatSide.Enemy);
        NewCombatActor captain = manager.Actors.Single(a => a.Actor == NewCombatActorSpec.ActorType.Captain);

        // The whale planned its attack; its card is not the player's to aim.
        NewCombatCommand attack = manager.Commands.Single(c => c.IDIssuer == whale.ID);
        player.Execute("click Continue");
        player.Execute("wait 1");
        Assert.Equal(NewCombatManager.CombatRound.PlayerTurn, manager.Round);
        NewCombatCommand own = manager.Commands.Single(c => c.IDIssuer == captain.ID);
        Assert.Equal(NewCombatManager.CombatPhase.Inactive, own.Phase);

        // The command card, then a target: the captain's own card (clicked on its die, which hands
        // the click to the card) is refused, the whale's taken.
        player.Execute("click " + gui.GetCommandGameObjectFromCommand(own).name + "Button");
        Assert.Same(own, gui.CommandBeingAssigned);
        player.Execute("click CrewMemberCard0DiceSide0");
        Assert.Empty(own.IDTargets);
        Assert.Same(own, gui.CommandBeingAssigned);
        player.Execute("click SeaCreatureCard0Button");
        player.Execute("wait 1");
        Assert.Contains(whale.ID, own.IDTargets);
        Assert.Null(gui.CommandBeingAssigned);

        // Ending the round resolves the commands through the rules; the screen shows the results.
        while (manager.Turn == 1)
        {
            player.Execute("click Continue");
            player.Execute("wait 1");
        }
        string shown = Shown(player, output);
        Assert.Contains("text Round: Round 2", shown);
        Assert.Contains("text SeaCreatureCard0Health: " + Mathf.CeilToInt(whale.HP), shown);
        Assert.Contains("text CrewMemberCard0Health: " + Mathf.CeilToInt(captain.HP), shown);
        Assert.Contains(manager.History.Items, i => i.Item == NewCombatHistory.ItemType.CommandAssigned && i.IDIssuer == captain.ID);
        Assert.Contains(manager.History.Items, i => i.Item == NewCombatHistory.ItemType.DamageDealt && i.IDIssuer == whale.ID);
        // Every animation the round started has reached its end.
        Assert.False(gui.IsAnimationBusy());
        Assert.DoesNotContain(attack, manager.Commands);
        Assert.Empty(EngineLoop.ScriptErrors);
    }

    [Fact]
    public void ThePostCombatScreenShowsTheOutcomeAndItsButtonReturnsToTheMap()
    {
        var output = new StringWriter();
        Player player = StartCombatAtSea(output);
        NewCombatManager manager = Object.FindObjectOfType<NewCombatManager>();
        DeployCaptain(player);

        // The crew retreats (confirmed in the popup) and gets away at the end of the turn.
        player.Execute("click Retreat");
        player.Execute("wait 0.5");
        player.Execute("click PopupButton1");
        for (int i = 0; i < 5 && manager.Result == NewCombatManager.CombatResult.Going; i++)
        {
            player.Execute("click Continue");
            player.Execute("wait 1");
        }
        Assert.Equal(NewCombatManager.CombatResult.Escape, manager.Result);
        string shown = Shown(player, output);
        Assert.Contains("text EndPopupName: Escape", shown);
        Assert.Contains("text EndPopupTitle: Escaped", shown);

        player.Execute("wait 0.5");
        player.Execute("click EndPopupClose");
        player.Execute("wait 0.5");
        shown = Shown(player, output);
        GameDB gameDB = LevelManager.Instance.gameDB;
        Assert.Contains("text CaptainLevel: " + DBUtils.Instance.GetCaptainLevel(), shown);
        Assert.Contains("text Hold: ", shown);
        Assert.Contains("text ResourceYours" + (int)ShipDB.ResourceType.Oil + ": " + Mathf.CeilToInt(gameDB.Ship.GetResource(ShipDB.ResourceType.Oil)), shown);
        Assert.Contains("PostCombatClose", shown);
        PostCombatHealthGUIComponent captainHealth = Object.FindObjectsOfType<PostCombatHealthGUIComponent>()
            .Single(h => h.GUIType == PostCombatGUIManager.PostCombatGUIType.CaptainHealth);
        // The bar shows the captain's health after the combat; GameDB takes it when the screen closes.
        NewCombatActor captain = manager.Actors.Single(a => a.Actor == NewCombatActorSpec.ActorType.Captain);
        Assert.Equal((float)captain.HP / DBUtils.Instance.GetCaptainMaxHealth(),
            captainHealth.UIHealthBarObject.GetComponent<HorizScaleSliceController>().SliceFactor, 3);

        int combats = gameDB.CombatHistory.Combats.Count;
        player.Execute("click PostCombatClose");
        shown = Shown(player, output);
        Assert.Contains("level: Navigation", shown);
        Assert.DoesNotContain("PostCombatClose", shown);
        Assert.DoesNotContain("text Round:", shown);
        Assert.Equal(combats + 1, gameDB.CombatHistory.Combats.Count);
        Assert.Equal(NewCombatManager.CombatResult.Escape, gameDB.CombatHistory.Combats.Last().Outcome2);
        Assert.Equal(captain.HP, gameDB.Captain.HP);
    }

    /// <summary>
    /// Clicks the index-th button of the given type on the card of the given actor (a card has one
    /// card button, indexed by its slot, and a dice switcher for each die).
    /// </summary>
    internal static void ClickOnCard(Player player, Combat2GUIManager gui, NewCombatActor actor, Combat2GUIManager.CombatGUIType type, int index)
    {
        CombatButtonGUIComponent button = Object.FindObjectsOfType<CombatButtonGUIComponent>()
            .Where(b => b.GUIType == type && gui.GetActorFromComponent(b) == actor).OrderBy(b => b.UIIndex).ElementAt(index);
        player.Execute("click " + button.name);
    }

    /// <summary>
    /// Gives each issuer's rolled command to its target, then plays the round to the next one;
    /// returns the commands' types.
    /// </summary>
    internal static NewCombatCommandSpec.CommandType[] PlayRound(Player player, NewCombatManager manager, Combat2GUIManager gui, params NewCombatActor[] issuerAndTarget)
    {
        int turn = manager.Turn;
        player.Execute("click Continue");
        player.Execute("wait 1");
        var types = new NewCombatCommandSpec.CommandType[issuerAndTarget.Length / 2];
        for (int i = 0; i < issuerAndTarget.Length; i += 2)
        {
            NewCombatCommand own = manager.Commands.Single(c => c.IDIssuer == issuerAndTarget[i].ID);
            types[i / 2] = own.CommandType;
            player.Execute("click " + gui.GetCommandGameObjectFromCommand(own).name + "Button");
            ClickOnCard(player, gui, issuerAndTarget[i + 1], Combat2GUIManager.CombatGUIType.ActorButton, 0);
            player.Execute("wait 1");
        }
        for (int i = 0; i < 6 && manager.Turn == turn && manager.Result == NewCombatManager.CombatResult.Going; i++)
        {
            player.Execute("click Continue");
            player.Execute("wait 1");
        }
        return types;
    }

    /// <summary>
    /// A whale met while hunting (see CombatRulesTests.HuntingUntilAWhale): lowering the boats
    /// opens the screen on it, with the map popup closed. The harpooner's Strike (his first die's
    /// Hunting side) hurts the whale; the captain's First Aid (his science die's Science side,
    /// chosen with the card's dice switcher) heals a hurt friend; the harpooner's Clumsy
    /// Strike (his cabin boy's die) deals the last blow. The won fight's blubber taken on the
    /// post-combat screen goes into the blubber barrels; closing it with blubber left asks first.
    /// </summary>
    [Fact]
    public void AWhaleMetWhileHuntingIsFoughtOnTheScreenAndItsBlubberGoesIntoTheBlubberBarrels()
    {
        var output = new StringWriter();
        Player player = CombatRulesTests.HuntingUntilAWhale(output);
        GameDB gameDB = LevelManager.Instance.gameDB;
        string shown = Play.Run(player, output, "wait 1", "click EventOption0", "wait 0.5", "click EventClose", "wait 1", "show");
        NewCombatManager manager = Object.FindObjectOfType<NewCombatManager>();
        Combat2GUIManager gui = Object.FindObjectOfType<Combat2GUIManager>();
        Assert.Contains("text Phase: Deployment", shown);
        Assert.DoesNotContain("MapPopupOption", shown);
        NewCombatActor whale = Assert.Single(manager.Actors, a => a.Side == NewCombatManager.CombatSide.Enemy);
        Assert.Equal(NewCombatActorSpec.ActorType.SpermWhale, whale.Actor);

        Play.Run(player, output, "click AutoAssign", "click Continue", "wait 1");
        NewCombatActor captain = manager.Actors.Single(a => a.Actor == NewCombatActorSpec.ActorType.Captain);
        NewCombatActor harpooner = manager.Actors.Single(a => a.Actor == NewCombatActorSpec.ActorType.Harpooner);
        var harpoonerRoll = new ForcedDiceRoll { ActorIDRef = harpooner.IDRef, RollIndex = 0 };
        manager.ForcedDiceRolls.Add(harpoonerRoll);
        int whaleHP = whale.HP;
        NewCombatCommand attack = manager.Commands.Single(c => c.IDIssuer == whale.ID);
        Assert.Equal(new[] { NewCombatCommandSpec.CommandType.Strike }, PlayRound(player, manager, gui, harpooner, whale));
        Assert.True(whale.HP < whaleHP);

        // The whale hit a friend, or the boat, which no First Aid mends; then the friend is the
        // captain, whom a new game starts below his full health. Before the roll the harpooner takes
        // his cabin boy's die and the captain his science die; one command a round goes from their
        // boat: the captain's First Aid.
        NewCombatActor hurt = manager.Actors.First(a => attack.IDTargets.Contains(a.ID));
        if (hurt.Actor == NewCombatActorSpec.ActorType.Whaleboat)
            hurt = captain;
        Assert.True(hurt.HP < Object.FindObjectOfType<NewCombatUtils>().GetMaxHealth(hurt));
        ClickOnCard(player, gui, harpooner, Combat2GUIManager.CombatGUIType.ActorDiceButton, 1);
        ClickOnCard(player, gui, captain, Combat2GUIManager.CombatGUIType.ActorDiceButton, 1);
        Assert.Equal(1, harpooner.SelectedDice);
        Assert.Equal(1, captain.SelectedDice);
        harpoonerRoll.RollIndex = System.Array.FindIndex(harpooner.Dices[1].Faces, f => f.Face == NewCombatDice.FaceType.CabinBoy);
        int science = System.Array.FindIndex(captain.Dices[1].Faces, f => f.Face == NewCombatDice.FaceType.Science);
        manager.ForcedDiceRolls.Add(new ForcedDiceRoll { ActorIDRef = captain.IDRef, RollIndex = science });
        Assert.Equal(new[] { NewCombatCommandSpec.CommandType.FirstAid }, PlayRound(player, manager, gui, captain, hurt));
        Assert.Contains(manager.History.Items, i => i.Item == NewCombatHistory.ItemType.Healed && i.IDIssuer == captain.ID && i.IDTargets.Contains(hurt.ID));

        // The harpooner's Clumsy Strike, round(harpoons × 0.5 + hunting) = 2 with the starting
        // harpoons, deals the last blow and wins the fight.
        whale.HP = 2;
        Assert.Equal(new[] { NewCombatCommandSpec.CommandType.ClumsyStrike }, PlayRound(player, manager, gui, harpooner, whale));
        Assert.Equal(NewCombatManager.CombatResult.Win, manager.Result);
        Play.Run(player, output, "wait 0.5", "click EndPopupClose", "wait 0.5");
        float blubber = gameDB.Ship.Blubber, water = gameDB.Ship.Water;
        int blubberIndex = (int)ShipDB.ResourceType.Blubber, foodIndex = (int)ShipDB.ResourceType.Food;
        // All the meat taken, but blubber left on the whale and room in the hold: closing asks first.
        for (int i = 0; i < 10; i++)
            player.Execute("click TakeResource" + foodIndex);
        shown = Play.Run(player, output, "click TakeResource" + blubberIndex, "click TakeResource" + blubberIndex, "click PostCombatClose", "wait 0.5", "show");
        Assert.Contains("text PopupTitle: Loot left behind", shown);
        Assert.Contains("text ResourceEnemy" + foodIndex + ": 0", shown);
        Play.Run(player, output, "click PopupButton1", "wait 0.5");
        Assert.Equal(blubber + 2, gameDB.Ship.Blubber);
        Assert.Equal(water, gameDB.Ship.Water);
        Assert.Empty(EngineLoop.ScriptErrors);
    }
}
