using System.Linq;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The events part, from the start as a player goes: a new game from the main menu, Nantucket,
/// sailing away, then days pass at sea. An event of src/Data/Events fires (Events2Manager, its
/// prerequisite and chance handlers), a choice applies its effects and the popup closes, the
/// help button opens the events help and the hotkeys force an event. The debug settings' hotkeys
/// force (Alpha1) 14002, (Alpha2) 14001, (Alpha3) 14003, (Alpha4 to Alpha8) 14012 to 14016,
/// (Alpha9) 14010 and (Alpha0) 14011. 14001 has three options: one needing 50$ (Money -50, crew
/// morale +5), one needing 100000$, one with no prerequisite.
/// </summary>
public class EventsTests
{
    static readonly string[] NewGameAtSea =
        Play.ToMenu.Concat(Play.NewGame).Concat(new[] { "click SailAway", "wait 1" }).ToArray();

    static Player StartAtSea(StringWriter output)
    {
        Player player = Play.Start(output);
        foreach (string c in NewGameAtSea)
            player.Execute(c);
        output.GetStringBuilder().Clear();
        return player;
    }

    [Fact]
    public void AnEventFiresAsDaysPassAndItsPopupShowsTitleAndOptions()
    {
        var output = new StringWriter();
        Player player = StartAtSea(output);
        player.Execute("key Alpha2");
        player.Execute("wait 11");
        player.Execute("show");

        string shown = output.ToString();
        Assert.Contains("text EventTitle: A merchant brig hails you and offers to trade.", shown);
        Assert.Contains("text EventOption0Text: Buy their spare provisions", shown);
        Assert.Contains("text EventOption1Text: Buy their whole cargo", shown);
        Assert.Contains("text EventOption2Text: Sail on", shown);
    }

    [Fact]
    public void AChoiceAppliesItsEffectsShowsThemAndClosesWithItsButton()
    {
        var output = new StringWriter();
        Player player = StartAtSea(output);
        player.Execute("key Alpha2");
        player.Execute("wait 11");
        // The option whose prerequisite fails (100000$) takes no click: popup 1 stays.
        player.Execute("click EventOption1");
        player.Execute("show");
        Assert.DoesNotContain("text EventOutcome:", output.ToString());

        player.Execute("click EventOption0");
        player.Execute("show");
        string shown = output.ToString();
        Assert.Contains("text EventOutcome: You buy fresh food and the crew cheers.", shown);
        Assert.Contains("text EventEffect0Text: -50$", shown);
        Assert.Contains("text EventEffect1Text: Crew morale +5", shown);

        // The close button hides popup 2.
        output.GetStringBuilder().Clear();
        player.Execute("click EventClose");
        player.Execute("show");
        Assert.DoesNotContain("text EventOutcome:", output.ToString());
        Assert.DoesNotContain("text EventTitle:", output.ToString());
    }

    [Fact]
    public void AHotkeyForcesItsEventForTheNextDay()
    {
        var output = new StringWriter();
        Player player = StartAtSea(output);
        player.Execute("key Alpha1");
        player.Execute("wait 11");
        player.Execute("show");

        // 14002 is only ever forced (OnlyInChains): the hotkey's event, not the day's random one.
        Assert.Contains("text EventTitle: A bottle drifts by with a message inside.", output.ToString());
        Assert.Contains("text EventOption0Text: Read it", output.ToString());

        // The popup's help button opens the events help at its first page.
        output.GetStringBuilder().Clear();
        player.Execute("click EventHelp");
        player.Execute("wait 0.3");
        player.Execute("show");
        Assert.Contains("text HelpSubtitle: Events (1 of 2)", output.ToString());
    }

    [Fact]
    public void OtherEventsApplyTheirOwnEffectsAndAChainedEventFollowsOnClose()
    {
        var output = new StringWriter();
        Player player = StartAtSea(output);
        // 14011 (Alpha0): money and an event fired in chain, 14002, whose popup follows the close.
        string news = Play.Run(player, output, "key Alpha0", "wait 11", "click EventOption0", "wait 0.5", "show");
        Assert.Contains("text EventEffect0Text: +20$", news);
        Assert.Contains("text EventEffect1Text: Something else happens", news);
        string chained = Play.Run(player, output, "click EventClose", "wait 0.5", "show");
        Assert.Contains("text EventTitle: A bottle drifts by with a message inside.", chained);
    }

    [Fact]
    public void AWeatherEventDamagesTheHullAndChangesTheWind()
    {
        var output = new StringWriter();
        Player player = StartAtSea(output);
        float hull = LevelManager.Instance.gameDB.Ship.Health;
        string squall = Play.Run(player, output, "key Alpha3", "wait 11", "click EventOption0", "wait 0.5", "show");
        Assert.Contains("text EventOutcome: The ship rides out the squall with torn canvas.", squall);
        Assert.Contains("text EventEffect0Text: Ship hull -5", squall);
        Assert.Contains("text EventEffect1Text: The wind changes", squall);
        Assert.True(LevelManager.Instance.gameDB.Ship.Health < hull);
        Assert.Empty(EngineLoop.ScriptErrors);
    }

    [Fact]
    public void NoEventFiresOverAMapPopupThatOpensWhileTheDaysChoiceRuns()
    {
        var output = new StringWriter();
        Player player = StartAtSea(output);
        var sim = Object.FindObjectOfType<SimulationEventManager>();
        var events = Object.FindObjectOfType<Events2Manager>();
        EventInfo2 before = events.ActiveEvent;
        // The day turns (its choice runs on a job) and, in the same frame, the ship stops and its
        // map popup opens: the choice's result must not fire over the popup. Ten days, as the
        // day's roll fires an event six times in ten.
        for (int day = 0; day < 10; day++)
        {
            sim.Fire((int)BaseSimulationEventManager.Slot.DateChanged);
            sim.ShowPopup(SimulationEventManager.PopupType.Explore);
            player.Frames(3);
            Assert.True(events.ActiveEvent == before || sim.CurrentPopup != SimulationEventManager.PopupType.Explore, "day " + day);
            sim.HidePopup();
        }
    }

    static string OptionTooltip(int index)
    {
        return Object.FindObjectsOfType<EventOptionGUIComponent>().First(o => o.UIIndex == index && o.gameObject.activeInHierarchy).GetComponent<TooltipComponent>().TooltipText;
    }

    [Fact]
    public void FlotsamNeedsASailorAndBringsRandomBarrelsAboard()
    {
        var output = new StringWriter();
        Player player = StartAtSea(output);
        GameDB db = LevelManager.Instance.gameDB;
        System.Func<float> stores = () => new[] { ShipDB.ResourceType.Water, ShipDB.ResourceType.Food, ShipDB.ResourceType.Grog,
            ShipDB.ResourceType.Wood, ShipDB.ResourceType.Blubber }.Sum(r => db.Ship.GetResource(r));
        float oil = db.Ship.GetResource(ShipDB.ResourceType.Oil);
        // 14012 (Alpha4): the option needs a hand with Sailing 1 (the captain has it) and its
        // tooltip tells of the random barrels, all but oil.
        Play.Run(player, output, "key Alpha4", "wait 11");
        Assert.Contains("Some barrels of stores but no Oil", OptionTooltip(0));
        float before = stores();
        string hauled = Play.Run(player, output, "click EventOption0", "wait 0.5", "show");
        Assert.Contains("text EventOutcome: Barrels are hauled aboard.", hauled);
        Assert.Contains("text EventEffect0Resource0: +", hauled);
        Assert.True(stores() > before);
        Assert.Equal(oil, db.Ship.GetResource(ShipDB.ResourceType.Oil));
        Assert.Empty(EngineLoop.ScriptErrors);
    }

    [Fact]
    public void ACastawayJoinsMarksLandThatIsStruckFromTheChartAndIsLostAtSea()
    {
        var output = new StringWriter();
        Player player = StartAtSea(output);
        GameDB db = LevelManager.Instance.gameDB;
        // 14015 (Alpha7): the castaway is a unique character whom the option hires.
        string hired = Play.Run(player, output, "key Alpha7", "wait 11", "click EventOption0", "wait 0.5", "show");
        Assert.Contains("text EventEffect0Text: Ellwood joins the crew", hired);
        Assert.Single(db.HiredCrew);
        // 14010 (Alpha9): he swears he saw land, a trivial quest; 14016 (Alpha8), which needs that
        // quest, strikes it from the chart (its status goes to Completed and the quest goes).
        Play.Run(player, output, "click EventClose", "wait 0.5", "key Space", "key Alpha9", "wait 11", "click EventOption0", "wait 0.5", "click EventClose", "wait 0.5", "key Space");
        Assert.Contains(db.ActiveQuests.Quests, q => q.Type == QuestsSpecsDB.QuestType.Trivial);
        string struck = Play.Run(player, output, "key Alpha8", "wait 11", "click EventOption0", "wait 0.5", "show", "click EventClose", "wait 0.5", "key Space", "wait 0.5");
        Assert.Contains("text EventEffect0Text: The chart is changed", struck);
        Assert.DoesNotContain(db.ActiveQuests.Quests, q => q.Type == QuestsSpecsDB.QuestType.Trivial);
        // 14014 (Alpha6): sailing on leaves him to the sea; he was the captain's favourite, so
        // his death ends the voyage.
        string lost = Play.Run(player, output, "key Alpha6", "wait 11", "click EventOption0", "wait 0.5", "show");
        Assert.Contains("text EventEffect0Text: Lost at sea", lost);
        Assert.Contains("text EventEffect0Crew: Ellwood", lost);
        Assert.Empty(db.HiredCrew);
        Assert.Contains("text GameOverDescription: The voyage ends: VIPDies", Play.Run(player, output, "click EventClose", "wait 1", "show"));
        Assert.Empty(EngineLoop.ScriptErrors);
    }

    [Fact]
    public void RefusingTheNavyEndsTheVoyageInIrons()
    {
        var output = new StringWriter();
        Player player = StartAtSea(output);
        // 14013 (Alpha5): of its three options, refusing and running is the game over.
        string refused = Play.Run(player, output, "key Alpha5", "wait 11", "click EventOption1", "wait 0.5", "show");
        Assert.Contains("text EventEffect0Text: The voyage is over", refused);
        Assert.Contains("text GameOverDescription: The voyage ends: Imprisoned", Play.Run(player, output, "click EventClose", "wait 1", "show"));
        Assert.Empty(EngineLoop.ScriptErrors);
    }

    [Fact]
    public void DiabolitoAtContactStartsTheBattleOfMainQuest3()
    {
        var output = new StringWriter();
        Player player = StartAtSea(output);
        GameDB db = LevelManager.Instance.gameDB;
        // The cheats panel skips to main quest 3, whose special pirate patrols at its mark; the ship sails at him.
        Play.Run(player, output, "key F1", "button SkipToQuest", "field 0 Main", "field 1 3", "button Call SkipToQuest", "key F1", "wait 0.5");
        Quest quest = db.ActiveQuests.Quests.Single(q => q.Type == QuestsSpecsDB.QuestType.Main && q.Number == 3);
        ActivePirate diabolito = db.Pirates.Pirates.Single(p => p.Special);
        Play.Run(player, output, System.FormattableString.Invariant($"click {diabolito.PositionX} {diabolito.PositionY}"));
        for (int i = 0; i < 3000 && !diabolito.CollidedInLastChase; i++)
            player.Frames(1);
        Assert.Contains("text EventTitle: Diabolito's ship bears down on you under full sail.", Play.Run(player, output, "wait 0.5", "show"));
        Assert.Contains("text EventEffect0Text: Battle of the quest", Play.Run(player, output, "click EventOption0", "wait 0.5", "show"));
        // The quest's own battle (QuestCombats.csv), against pirates, tied to the quest.
        Assert.Contains("text Phase: Deployment", Play.Run(player, output, "click EventClose", "wait 1", "show"));
        Assert.Equal(quest.ID, Object.FindObjectOfType<NavigationCombatManager>().IDQuest);
        Assert.Contains(Object.FindObjectOfType<NewCombatManager>().Actors, a => a.Side == NewCombatManager.CombatSide.Enemy);
        Assert.Empty(EngineLoop.ScriptErrors);
    }

    [Fact]
    public void ARogueWhaleQueuesAFightOnItsOwnTerms()
    {
        var output = new StringWriter();
        Player player = StartAtSea(output);
        // 14018, forced through the cheats panel: its fight (CombatSpecial) is queued for the popup's close.
        Play.Run(player, output, "key F1", "button ForceEvent", "field 0 14018", "button Call ForceEvent", "key F1", "wait 11");
        Assert.Contains("text EventEffect0Text: A fight with the whale", Play.Run(player, output, "click EventOption0", "wait 0.5", "show"));
        Assert.True(Object.FindObjectOfType<NavigationCombatManager>().IsCombatStarting());
        // The popup's close opens the screen on a sperm whale, to be fought to its defeat.
        Assert.Contains("text Phase: Deployment", Play.Run(player, output, "click EventClose", "wait 1", "show"));
        NewCombatManager manager = Object.FindObjectOfType<NewCombatManager>();
        Assert.Equal(NewCombatOutcomeSpec.VictoryType.DefeatAll, manager.Victory);
        Assert.Contains(manager.Actors, a => a.Actor == NewCombatActorSpec.ActorType.SpermWhale);
        Assert.Empty(EngineLoop.ScriptErrors);
    }

    [Fact]
    public void RunningOutOfFoodBringsItsEventFirst()
    {
        var output = new StringWriter();
        Player player = StartAtSea(output);
        // The food set to nothing through the cheats panel: 14019 (Out category) comes before the day's roll.
        Play.Run(player, output, "key F1", "button SetResource", "field 0 Food", "field 1 0", "button Call SetResource", "key F1");
        Assert.Contains("text EventTitle: The last of the food is gone.", Play.Run(player, output, "wait 11", "show"));
        string fished = Play.Run(player, output, "wait 0.5", "click EventOption0", "wait 0.5", "show");
        Assert.Contains("text EventEffect0Text: Crew health -1", fished);
        Assert.Contains("text EventEffect1Text: Crew morale -5", fished);
        Assert.Empty(EngineLoop.ScriptErrors);
    }

    [Fact]
    public void TheSpotAManSworeToIsSearchedWhenTheShipGetsThere()
    {
        var output = new StringWriter();
        Player player = StartAtSea(output);
        GameDB db = LevelManager.Instance.gameDB;
        UnityEngine.Random.InitState(3);   // no other event comes on the way
        // A hand (hired through the cheats panel) swears he saw land (14010, Alpha9): a trivial quest at a sea spot.
        Play.Run(player, output, "key F1", "button HireMember", "field 0 Sailor", "button Call HireMember", "key F1",
            "key Alpha9", "wait 11", "click EventOption0", "wait 0.5", "click EventClose", "wait 0.5", "key Space");
        Vector2 spot = db.ActiveQuests.TrivialQuests.Single().Position;
        // The ship sails there and drops anchor (its map popup's first option); there 14021, a quest
        // event that comes before the day's roll, searches the spot and strikes the quest off.
        Play.Run(player, output, System.FormattableString.Invariant($"click {spot.x} {spot.y}"), "wait 6", "click MapPopupOption0", "wait 0.5", "key Space");
        string shown = "";
        for (int day = 0; day < 6 && !shown.Contains("text EventTitle: The lookout sights the spot"); day++)
            shown = Play.Run(player, output, "wait 5", "show");
        Assert.Contains("text EventEffect0Text: The mark is struck off", Play.Run(player, output, "wait 0.5", "click EventOption0", "wait 0.5", "show"));
        Play.Run(player, output, "click EventClose", "wait 0.5");
        Assert.DoesNotContain(db.ActiveQuests.Quests, q => q.Type == QuestsSpecsDB.QuestType.Trivial);
        Assert.Empty(EngineLoop.ScriptErrors);
    }

    [Fact]
    public void DaysAtSeaBringSeveralDifferentEventsByTheRolls()
    {
        var output = new StringWriter();
        Player player = StartAtSea(output);
        UnityEngine.Random.InitState(7);
        var titles = new System.Collections.Generic.HashSet<string>();
        var effects = new System.Collections.Generic.HashSet<string>();
        // Up to three weeks' sail, until three events have shown three different effects.
        for (int day = 0; day < 21 && (titles.Count < 3 || effects.Count < 3); day++)
        {
            string shown = Play.Run(player, output, "wait 10", "show");
            Assert.Empty(EngineLoop.ScriptErrors);
            var title = System.Text.RegularExpressions.Regex.Match(shown, "text EventTitle: (.*)");
            if (!title.Success)
                continue;
            titles.Add(title.Groups[1].Value);
            // Each is answered with its last option, as one that asks for nothing.
            int last = System.Text.RegularExpressions.Regex.Matches(shown, @"text EventOption\dText").Count - 1;
            string outcome = Play.Run(player, output, "wait 0.5", "click EventOption" + last, "wait 0.5", "show");
            foreach (System.Text.RegularExpressions.Match effect in System.Text.RegularExpressions.Regex.Matches(outcome, @"text EventEffect\dText: (.+)"))
                effects.Add(effect.Groups[1].Value);
            Play.Run(player, output, "click EventClose", "wait 0.5", "key Space");
        }
        Assert.True(titles.Count >= 3, string.Join(" | ", titles));
        Assert.True(effects.Count >= 3, string.Join(" | ", effects));
    }

    [Fact]
    public void PayingOffAPirateAtContactLeavesItPassive()
    {
        var output = new StringWriter();
        UnityEngine.Random.InitState(0);   // as the navigation tests: a pirate that starts idle, not passive
        Player player = Play.Start(output);
        GameDB db = LevelManager.Instance.gameDB;
        // The turn of the month's roll brings a pirate, and none is captured.
        LevelManager.Instance.gameStaticDB.PirateSpecs.BaseMonthlyApperanceChance = 100;
        LevelManager.Instance.gameStaticDB.PirateSpecs.MonthlyCaptureChance = 0;
        db.CurrentTime = new TimeStamp(31, 3, 1846);
        foreach (string c in NewGameAtSea)
            player.Execute(c);
        string shown = Play.Run(player, output, "wait 10", "show");
        int last = System.Text.RegularExpressions.Regex.Matches(shown, @"text EventOption\dText").Count - 1;
        if (last >= 0)
            Play.Run(player, output, "click EventOption" + last, "wait 0.5", "click EventClose", "wait 0.5", "key Space");
        ActivePirate pirate = db.Pirates.Pirates.Single();
        Play.Run(player, output, System.FormattableString.Invariant($"click {pirate.Position.x} {pirate.Position.y}"));
        for (int i = 0; i < 1500 && !pirate.CollidedInLastChase; i++)
            player.Frames(1);
        // The contact's event (PirateCollision): paying them off costs 100$ and the pirate turns passive.
        string paid = Play.Run(player, output, "wait 0.5", "click EventOption1", "wait 0.5", "show");
        Assert.Contains("text EventEffect0Text: -100$", paid);
        Assert.Contains("text EventEffect1Text: The pirates leave you be", paid);
        Assert.Equal(PirateBehaviour.PirateStatus.Passive, pirate.CurrentStatus);
        Assert.Empty(EngineLoop.ScriptErrors);
    }
}
