using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The side quests, from a new game as a player goes: a side quest chain is found at its mark and
/// followed to the object its last quest unlocks.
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

    /// <summary>
    /// Wins the fight on the combat screen: the crew placed by the auto assign, each round the
    /// captain's die forced to its Hunting side (a Strike) against a living enemy, brought to the
    /// blow's reach first.
    /// </summary>
    static void WinTheFight(Player player, StringWriter output)
    {
        Play.Run(player, output, "click AutoAssign", "click Continue", "wait 1");
        NewCombatManager manager = Object.FindObjectOfType<NewCombatManager>();
        Combat2GUIManager gui = Object.FindObjectOfType<Combat2GUIManager>();
        NewCombatActor captain = manager.Actors.Single(a => a.Actor == NewCombatActorSpec.ActorType.Captain);
        int strike = System.Array.FindIndex(captain.Dices[captain.SelectedDice].Faces, f => f.Face == NewCombatDice.FaceType.Hunting);
        for (int round = 0; round < 6 && manager.Result == NewCombatManager.CombatResult.Going; round++)
        {
            NewCombatActor enemy = manager.Actors.First(a => a.Side == NewCombatManager.CombatSide.Enemy && !manager.HasStatus(NewCombatStatusSpec.StatusType.Dead, a.ID));
            enemy.HP = 1;
            manager.ForcedDiceRolls.Add(new ForcedDiceRoll { ActorIDRef = captain.IDRef, RollIndex = strike });
            CombatScreenTests.PlayRound(player, manager, gui, captain, enemy);
        }
        Assert.Equal(NewCombatManager.CombatResult.Win, manager.Result);
        Play.Run(player, output, "wait 0.5", "click EndPopupClose", "wait 0.5", "click PostCombatClose", "wait 0.5", "click PopupButton1", "wait 0.5");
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
