using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The side quests and the jobs board's second slot, from a new game as a player goes: the board
/// of Nantucket offers a job in each slot, a shipwreck job and a legendary creature job are taken
/// from it and ended at sea by their own event or fight, and a side quest chain is found at its
/// mark and followed to the object its last quest unlocks.
/// </summary>
public class SideQuestTests
{
    static readonly string[] NewGame = Play.ToMenu.Concat(Play.NewGame).ToArray();

    /// <summary>A new game in Nantucket's harbour, the month's jobs rolled from the given seed.</summary>
    static Player InHarbor(StringWriter output, int seed)
    {
        UnityEngine.Random.InitState(seed);
        Player player = Play.Start(output);
        foreach (string c in NewGame)
            player.Execute(c);
        return player;
    }

    /// <summary>Sails to the point, drops anchor when the ship stops there and lets the days pass until an event comes.</summary>
    static string AnchorAt(Player player, StringWriter output, Vector2 at)
    {
        Play.Run(player, output, System.FormattableString.Invariant($"click {at.x} {at.y}"), "wait 8", "click MapPopupOption0", "wait 0.5", "key Space");
        return UntilAnEvent(player, output);
    }

    /// <summary>Lets the time run (bounded, a few days) until the day's event shows its popup.</summary>
    static string UntilAnEvent(Player player, StringWriter output)
    {
        string shown = string.Empty;
        for (int i = 0; i < 20 && !shown.Contains("text EventTitle:"); i++)
            shown = Play.Run(player, output, "wait 2", "show");
        return shown;
    }

    [Fact]
    public void AShipwreckJobFromTheBoardEndsWhenTheShipSearchesTheWreck()
    {
        var output = new StringWriter();
        Player player = InHarbor(output, 2);   // a month whose roll offers a shipwreck in Nantucket's second slot
        GameDB db = LevelManager.Instance.gameDB;
        Quest quest = Assert.Single(db.ActiveQuests.Quests, q => q.City == CityDB.CityID.Nantucket);
        Assert.Equal(QuestsSpecsDB.QuestType.Shipwreck, quest.Type);
        string board = Play.Run(player, output, "click Newspaper", "wait 0.5", "click JobsTab", "wait 0.5", "click Accept1", "wait 0.5", "show");
        Assert.Contains("text UITextObject: " + quest.Title, board);
        Assert.Contains(quest.ID, db.ActiveQuests.AcceptedQuests);

        // At sea the job goes on and hides its wreck on the way to the destination; the ship
        // anchored on it, the next day's search is the event that ends the job.
        Play.Run(player, output, "click JobsClose", "wait 0.5", "click SailAway", "wait 1");
        db = LevelManager.Instance.gameDB;
        quest = db.ActiveQuests.Quests.Single(q => q.ID == quest.ID);
        Assert.Equal(QuestsSpecsDB.QuestStatusType.Going, quest.Status);
        ShipwreckOnModifier wreck = db.Modifiers.Shipwrecks.Shipwrecks.Single(s => s.ID == quest.IDRef);
        Modifier mod = db.Modifiers.Modifiers.Single(m => m.ID == wreck.IDModifier);
        Assert.False(mod.Visible);
        string search = AnchorAt(player, output, mod.Position);
        Assert.Contains("text EventTitle: The lookout sights a broken mast above the waves.", search);
        Play.Run(player, output, "wait 1", "click EventOption0", "wait 0.5", "click EventClose", "wait 0.5");
        Assert.Equal(QuestsSpecsDB.QuestStatusType.Success, quest.Status);
        Assert.DoesNotContain(db.Modifiers.Modifiers, m => m.ID == mod.ID);
        // Back in a harbour, the job waits there for its reward.
        Play.Run(player, output, "click Nantucket", "key Space", "wait 20", "click Option1", "wait 4");
        quest = LevelManager.Instance.gameDB.ActiveQuests.Quests.Single(q => q.ID == quest.ID);
        Assert.Equal("The shipwreck quest waits for its reward", quest.Description);
        Assert.Empty(EngineLoop.ScriptErrors);
    }

    /// <summary>
    /// Wins the fight on the combat screen: the crew placed by the auto assign, every boat's man
    /// with his die forced to its Hunting side (a Strike); each round the one whose harpoon hits
    /// hardest strikes the first living enemy (a boat sends one command a round).
    /// </summary>
    static void WinTheFight(Player player, StringWriter output)
    {
        Play.Run(player, output, "click AutoAssign", "click Continue", "wait 1");
        NewCombatManager manager = Object.FindObjectOfType<NewCombatManager>();
        Combat2GUIManager gui = Object.FindObjectOfType<Combat2GUIManager>();
        NewCombatUtils utils = Object.FindObjectOfType<NewCombatUtils>();
        NewCombatActor[] men = manager.Actors.Where(a => a.Side == NewCombatManager.CombatSide.Player && a.Actor != NewCombatActorSpec.ActorType.Whaleboat)
            .OrderByDescending(a => utils.GetHarpoonBaseDamage(a, 1f)).ToArray();
        foreach (NewCombatActor man in men)
            manager.ForcedDiceRolls.Add(new ForcedDiceRoll { ActorIDRef = man.IDRef, RollIndex = System.Array.FindIndex(man.Dices[man.SelectedDice].Faces, f => f.Face == NewCombatDice.FaceType.Hunting) });
        for (int round = 0; round < 12 && manager.Result == NewCombatManager.CombatResult.Going; round++)
        {
            NewCombatActor enemy = manager.Actors.First(a => a.Side == NewCombatManager.CombatSide.Enemy && !manager.HasStatus(NewCombatStatusSpec.StatusType.Dead, a.ID));
            NewCombatActor best = men.First(m => !manager.HasStatus(NewCombatStatusSpec.StatusType.Dead, m.ID));
            CombatScreenTests.PlayRound(player, manager, gui, best, enemy);
        }
        Assert.Equal(NewCombatManager.CombatResult.Win, manager.Result);
        Play.Run(player, output, "wait 0.5", "click EndPopupClose", "wait 0.5", "click PostCombatClose", "wait 0.5", "click PopupButton1", "wait 0.5");
    }

    [Fact]
    public void ALegendaryCreatureJobFromTheBoardEndsWhenTheShipKillsItsCreature()
    {
        var output = new StringWriter();
        Player player = InHarbor(output, 10);   // a month whose roll offers a legendary orca in Nantucket's second slot
        GameDB db = LevelManager.Instance.gameDB;
        Quest quest = Assert.Single(db.ActiveQuests.Quests, q => q.City == CityDB.CityID.Nantucket && q.Type == QuestsSpecsDB.QuestType.LegendaryCreature);
        CreatureOnModifier creature = db.Modifiers.LegendaryCreature.Creatures.Single(c => c.ID == quest.IDRef);
        Assert.Equal(EnemiesDB.EnemyCategory.Orca, creature.CreatureType);

        // The job asks for a captain two levels above the creature's; a new captain has not
        // reached it, so the board refuses it until the cheats panel makes him a veteran: his
        // level, the prestige that hires two harpooners, and upgraded harpoons.
        Play.Run(player, output, "click Newspaper", "wait 0.5", "click JobsTab", "wait 0.5", "click Accept1", "wait 0.5");
        Assert.Empty(db.ActiveQuests.AcceptedQuests);
        Play.Run(player, output, "click JobsClose", "wait 0.5", "key F1", "button SetLevel", "field 0 Ahab", "field 1 5", "button Call SetLevel",
            "button SetPrestige", "field 0 10", "button Call SetPrestige", "button SetUpgradeLevel", "field 0 Harpoons", "field 1 3", "button Call SetUpgradeLevel", "key F1", "wait 0.5",
            "click Newspaper", "wait 0.5", "click JobsTab", "wait 0.5", "click Accept1", "wait 0.5");
        Assert.Contains(quest.ID, db.ActiveQuests.AcceptedQuests);

        // At sea the creature roams its area; the ship anchored there, the next day it breaches
        // and the boats are lowered against it. Its death in a won fight ends the job.
        Play.Run(player, output, "click JobsClose", "wait 0.5", "click Tavern", "wait 0.5", "click ForHire0", "click HireButton", "click ForHire0", "click HireButton",
            "click TavernOK", "wait 0.5", "click SailAway", "wait 1");
        db = LevelManager.Instance.gameDB;
        quest = db.ActiveQuests.Quests.Single(q => q.ID == quest.ID);
        Assert.Equal(QuestsSpecsDB.QuestStatusType.Going, quest.Status);
        Modifier mod = db.Modifiers.Modifiers.Single(m => m.ID == creature.IDModifier);
        string met = AnchorAt(player, output, mod.Position);
        Assert.Contains("text EventTitle: A legendary creature breaches beside the ship.", met);
        Play.Run(player, output, "wait 1", "click EventOption0", "wait 0.5", "click EventClose", "wait 1");
        NewCombatManager manager = Object.FindObjectOfType<NewCombatManager>();
        NewCombatActor legend = Assert.Single(manager.Actors, a => a.IDRef == creature.ID && a.Side == NewCombatManager.CombatSide.Enemy);
        Assert.Equal(creature.Name, legend.Name);
        WinTheFight(player, output);
        Assert.Equal(CombatItem.CombatType.LegendaryCreature, db.CombatHistory.GetLastCombat().Type);
        // The harpooners in the boat are marked as legendary killers (their morale bonus).
        Assert.All(db.HiredCrew, id => Assert.True(db.Crew.GetCrewMemberFromID(id).HasKilledLegendary));
        Play.Run(player, output, "wait 0.5");
        Assert.Equal(QuestsSpecsDB.QuestStatusType.Success, quest.Status);
        Assert.DoesNotContain(db.Modifiers.Modifiers, m => m.ID == mod.ID);
        Assert.Empty(EngineLoop.ScriptErrors);
    }

    /// <summary>
    /// The Hunting chain: its first quest waits until the ship sights its mark (it is not seen from
    /// Nantucket); each quest's event at its mark ends it and sets the next one going, the last
    /// one's is the fight with the great bull, whose win completes the chain and unlocks its
    /// object, Kahekili's spear, shown on the post-quest screen.
    /// </summary>
    [Fact]
    public void TheHuntingChainIsFoundAtItsMarkAndFollowedToItsObject()
    {
        var output = new StringWriter();
        Player player = InHarbor(output, 4);
        Play.Run(player, output, "click SailAway", "wait 1");
        GameDB db = LevelManager.Instance.gameDB;
        Quest[] chain = Enumerable.Range(1, 4).Select(n => db.ActiveQuests.Quests.Single(q => q.Type == QuestsSpecsDB.QuestType.Hunting && q.Number == n)).ToArray();
        Assert.Equal(QuestsSpecsDB.QuestStatusType.Available, chain[0].Status);
        Assert.DoesNotContain(db.Captain.UnlockedObjects, o => o == ObjectsDB.ObjectType.KahekiliSpear);

        string[] titles = { "Harpoon scars mark a drifting carcass.", "A broken harpoon floats among the weed.", "Old whalers on a passing ship tell of the great bull." };
        string shown = AnchorAt(player, output, new Vector2(-0.7f, -4.5f));
        for (int n = 0; n < 3; n++)
        {
            Assert.Contains("text EventTitle: " + titles[n], shown);
            Assert.Equal(QuestsSpecsDB.QuestStatusType.Going, chain[n].Status);
            Play.Run(player, output, "wait 1", "click EventOption0", "wait 0.5", "click EventClose", "wait 0.5");
            Assert.Equal(QuestsSpecsDB.QuestStatusType.Completed, chain[n].Status);
            Assert.Equal(QuestsSpecsDB.QuestStatusType.Going, chain[n + 1].Status);
            Assert.Equal("Hunting " + (n + 2), chain[n + 1].Title);
            // The journal lists the quest that goes on among the side quests (quest 1 stays out of it).
            if (n == 0)
                Assert.Contains("text JournalQuestTitle1: <b>Hunting 2</b>", Play.Run(player, output, "click JournalWidget", "wait 0.5", "show", "click JournalClose", "wait 0.5"));
            player.Execute("key Space");
            shown = UntilAnEvent(player, output);
        }

        Assert.Contains("text EventTitle: The great bull surfaces beside the ship.", shown);
        Play.Run(player, output, "wait 1", "click EventOption0", "wait 0.5", "click EventClose", "wait 1");
        NewCombatManager manager = Object.FindObjectOfType<NewCombatManager>();
        Assert.Contains(manager.Actors, a => a.Side == NewCombatManager.CombatSide.Enemy && a.Actor == NewCombatActorSpec.ActorType.SpermWhale);
        WinTheFight(player, output);
        Assert.Equal(chain[3].ID, db.CombatHistory.GetLastCombat().IDQuest);
        shown = Play.Run(player, output, "wait 1", "show");
        Assert.Equal(QuestsSpecsDB.QuestStatusType.Completed, chain[3].Status);
        Assert.Contains(ObjectsDB.ObjectType.KahekiliSpear, db.Captain.UnlockedObjects);
        Assert.Contains("PostQuestCloseButton", shown);
        Assert.Empty(EngineLoop.ScriptErrors);
    }

    /// <summary>
    /// The board's two slots: the first offers a delivery or a whaling area, the second a
    /// shipwreck or a legendary creature; a month whose rolls fill both shows both jobs, each
    /// with its days to sail.
    /// </summary>
    [Fact]
    public void TheJobsBoardOffersAJobInEachOfItsTwoSlots()
    {
        var output = new StringWriter();
        Player player = InHarbor(output, 3);   // a month whose rolls offer a delivery and a shipwreck in Nantucket
        GameDB db = LevelManager.Instance.gameDB;
        Quest delivery = db.ActiveQuests.Quests.Single(q => q.City == CityDB.CityID.Nantucket && q.Type == QuestsSpecsDB.QuestType.Delivery);
        Quest wreck = db.ActiveQuests.Quests.Single(q => q.City == CityDB.CityID.Nantucket && q.Type == QuestsSpecsDB.QuestType.Shipwreck);
        string board = Play.Run(player, output, "click Newspaper", "wait 0.5", "click JobsTab", "wait 0.5", "show");
        Assert.Contains("text UITextObject: " + delivery.Title, board);
        Assert.Contains("text UITextObject: " + wreck.Title, board);
        Assert.Empty(EngineLoop.ScriptErrors);
    }

    /// <summary>
    /// The Crafting chain's second quest is a fight with raiders aboard: its deck takes the crew
    /// that the auto assign places there (the deck's default rule fills it), and the fight begins.
    /// </summary>
    [Fact]
    public void TheCraftingChainsRaidersAreFoughtOnDeckWithTheAutoAssignedCrew()
    {
        var output = new StringWriter();
        Player player = InHarbor(output, 4);
        Play.Run(player, output, "click SailAway", "wait 1");
        string shown = AnchorAt(player, output, new Vector2(-3.9f, -4.5f));
        Assert.Contains("text EventTitle: Timbers of an old knight's ship drift by.", shown);
        Play.Run(player, output, "wait 1", "click EventOption0", "wait 0.5", "click EventClose", "wait 0.5", "key Space");
        Assert.Contains("text EventTitle: Raiders guard the rest of the wreckage.", UntilAnEvent(player, output));
        Play.Run(player, output, "wait 1", "click EventOption0", "wait 0.5", "click EventClose", "wait 1");
        NewCombatManager manager = Object.FindObjectOfType<NewCombatManager>();
        Assert.Contains(manager.Actors, a => a.Side == NewCombatManager.CombatSide.Enemy && a.Actor == NewCombatActorSpec.ActorType.Pirate);
        Assert.DoesNotContain(manager.Actors, a => a.Side == NewCombatManager.CombatSide.Player);

        shown = Play.Run(player, output, "click AutoAssign", "click Continue", "wait 1", "show");
        Assert.Contains(manager.Actors, a => a.Side == NewCombatManager.CombatSide.Player && a.Actor == NewCombatActorSpec.ActorType.Captain);
        Assert.Equal(NewCombatManager.CombatResult.Going, manager.Result);
        Assert.Contains("text CrewMemberCard0Name: Ahab", shown);
        Assert.Empty(EngineLoop.ScriptErrors);
    }
}
