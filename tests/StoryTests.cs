using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The main story in play: from a new game, each main quest moves on through its own event
/// (src/Data/Events 16001 to 16018, the Story sub-category, and Diabolito's contact) or its own
/// combat (QuestCombats.csv, tied to the quest); each ends with its cutscene and post-quest
/// screen, and the last one with the final credits. The cheats panel's skip reaches each quest.
/// </summary>
public class StoryTests
{
    /// <summary>A player at sea, who answers what the days bring.</summary>
    class Voyage
    {
        public Player Player;
        public StringWriter Output;
        public GameDB DB;
        public List<string> StoryEvents = new List<string>();
        public int Cutscenes, PostQuests;
        public string Credits = "";

        public string Show()
        {
            return Play.Run(Player, Output, "show");
        }

        public Quest Main(int number)
        {
            return DB.ActiveQuests.Quests.Single(q => q.Type == QuestsSpecsDB.QuestType.Main && q.Number == number);
        }

        public bool Is(int number, QuestsSpecsDB.QuestStatusType status, int step = 0)
        {
            return Main(number).Status == status && Main(number).Step == step;
        }

        /// <summary>Plays on, half a second at a time, until the condition holds (at most the given game seconds).</summary>
        public void Until(Func<bool> condition, int seconds, bool kill = false)
        {
            for (int i = 0; i < seconds * 2 && !condition(); i++)
                Step(kill);
            Assert.True(condition(), string.Join(" ", DB.ActiveQuests.Quests.Select(q => q.Number + ":" + q.Status + ":" + q.Step)));
        }

        /// <summary>
        /// Half a second at sea: the day's event is answered (the story's with its first option,
        /// any other with its last), a quest's combat is fought, a cutscene runs to its end, the
        /// post-quest screen is closed, the ship drops anchor where it stops, and the game resumes.
        /// </summary>
        public void Step(bool kill)
        {
            CutsceneManager cutscenes = UnityEngine.Object.FindObjectOfType<CutsceneManager>();
            if (cutscenes.IsVideoPlaying())
            {
                Cutscenes++;
                while (cutscenes.IsVideoPlaying())
                    Player.Execute("wait 0.5");
            }
            Player.Execute("wait 0.5");
            string shown = Show();
            if (shown.Contains("text EventTitle:"))
            {
                EventInfo2 ev = UnityEngine.Object.FindObjectOfType<Events2Manager>().ActiveEvent;
                bool story = ev.SubCategory == EventSubCategory.SubCategoryType.Story || ev.ID == "DiabolitoCollision";
                if (story)
                    StoryEvents.Add(ev.ID);
                int last = Regex.Matches(shown, @"text EventOption\dText").Count - 1;
                shown = Play.Run(Player, Output, "wait 0.5", "click EventOption" + (story ? 0 : last), "wait 0.5", "click EventClose", "wait 1", "show");
            }
            if (shown.Contains("text Phase: Deployment"))
                shown = Fight(kill);
            if (shown.Contains("PostQuestCloseButton"))
            {
                PostQuests++;
                shown = Play.Run(Player, Output, "click PostQuestCloseButton", "wait 0.5", "show");
            }
            if (shown.Contains("FinalCreditsText"))
                Credits = shown;
            else if (shown.Contains("MapPopupOption0"))
                shown = Play.Run(Player, Output, "click MapPopupOption0", "wait 0.5", "show");
            if (shown.Contains("text PausedText: Time paused") && !cutscenes.IsVideoPlaying())
                Play.Run(Player, Output, "key Space");
        }

        /// <summary>
        /// The crew goes into the whaleboat and plays the rounds: each own command on the enemy (the
        /// unique one first); in a fight to the death the captain's and the harpooner's dice land on their first side.
        /// </summary>
        string Fight(bool kill)
        {
            NewCombatManager manager = UnityEngine.Object.FindObjectOfType<NewCombatManager>();
            Combat2GUIManager gui = UnityEngine.Object.FindObjectOfType<Combat2GUIManager>();
            for (int i = 0; i < 10 && manager.Result == NewCombatManager.CombatResult.Deployment; i++)
                Play.Run(Player, Output, "wait 0.5", "click DeployActor0", "click Assign", "wait 0.3", "click DeployActor0", "click Assign", "wait 0.3", "click Continue", "wait 1");
            if (kill)
                foreach (NewCombatActor crew in manager.Actors.Where(a => a.Actor == NewCombatActorSpec.ActorType.Harpooner || a.Actor == NewCombatActorSpec.ActorType.Captain))
                    manager.ForcedDiceRolls.Add(new ForcedDiceRoll { ActorIDRef = crew.IDRef, RollIndex = 0 });
            for (int round = 0; round < 20 && manager.Result == NewCombatManager.CombatResult.Going; round++)
            {
                int turn = manager.Turn;
                Play.Run(Player, Output, "click Continue", "wait 1");
                NewCombatActor target = manager.Actors.Where(a => a.Side == NewCombatManager.CombatSide.Enemy && !manager.HasStatus(NewCombatStatusSpec.StatusType.Dead, a.ID))
                    .OrderByDescending(a => a.IDUniqueCharacter).FirstOrDefault();
                foreach (NewCombatCommand own in manager.Commands.Where(c => manager.Actors.Any(a => a.ID == c.IDIssuer && a.Side == NewCombatManager.CombatSide.Player)).ToList())
                {
                    GameObject card = gui.GetCommandGameObjectFromCommand(own);
                    CombatButtonGUIComponent button = UnityEngine.Object.FindObjectsOfType<CombatButtonGUIComponent>()
                        .Where(b => b.GUIType == Combat2GUIManager.CombatGUIType.ActorButton && gui.GetActorFromComponent(b) == target).OrderBy(b => b.UIIndex).FirstOrDefault();
                    if (card != null && button != null)
                        Play.Run(Player, Output, "click " + card.name + "Button", "click " + button.name, "wait 1");
                }
                for (int i = 0; i < 6 && manager.Turn == turn && manager.Result == NewCombatManager.CombatResult.Going; i++)
                    Play.Run(Player, Output, "click Continue", "wait 1");
            }
            Assert.Equal(NewCombatManager.CombatResult.Win, manager.Result);
            string shown = Play.Run(Player, Output, "wait 0.5", "click EndPopupClose", "wait 0.5", "click PostCombatClose", "wait 0.5", "show");
            return shown.Contains("PopupButton1") ? Play.Run(Player, Output, "click PopupButton1", "wait 0.5", "show") : shown;
        }

        /// <summary>Clicks the spot (or the harbour) on the map until the ship has its route there.</summary>
        public void SailTo(Vector2 at, string harbour = null)
        {
            ShipNavigation ship = DBUtils.Instance.ShipNavigation;
            Func<bool> routed = () => ship.GetSubPaths().Count > 0 && Vector2.Distance(ship.GetSubPaths().Last().GetEndPosition(), at) < 0.5f;
            for (int i = 0; i < 20 && !routed(); i++)
            {
                Step(false);
                Play.Run(Player, Output, harbour != null ? "click " + harbour : FormattableString.Invariant($"click {at.x} {at.y}"), "wait 0.5");
            }
            Assert.True(routed());
        }

        /// <summary>
        /// Into Nantucket, whose visit heals the crew: food and water from the merchant, a
        /// harpooner from the tavern when the crew has none, and out to sea again.
        /// </summary>
        public void Resupply()
        {
            SailTo(DBUtils.Instance.GetCityPosition(CityDB.CityID.Nantucket), "Nantucket");
            Until(() => Show().Contains("Option1: Enter the harbor"), 60);
            Play.Run(Player, Output, "click Option1", "wait 3", "click ReportClose", "wait 1", "click Merchant", "wait 1");
            for (int i = 0; i < 10; i++)
                Play.Run(Player, Output, "click BuyFood", "click BuyWater");
            Play.Run(Player, Output, "click MerchantOK", "wait 0.5");
            if (DB.HiredCrew.Count == 0)
                Play.Run(Player, Output, "click Tavern", "wait 0.5", "click TabHarpooner", "wait 0.5", "click ForHire0", "click HireButton", "click TavernOK", "wait 0.5");
            Assert.Equal(DBUtils.Instance.GetCaptainMaxHealth(), DB.Captain.HP);
            Play.Run(Player, Output, "click SailAway", "wait 1");
        }
    }

    [Fact]
    public void TheStoryIsPlayedFromANewGameToTheFinalCredits()
    {
        var output = new StringWriter();
        UnityEngine.Random.InitState(1);
        var v = new Voyage { Output = output, Player = Play.Start(output) };
        foreach (string c in Play.ToMenu.Concat(Play.NewGame))
            v.Player.Execute(c);
        v.DB = LevelManager.Instance.gameDB;
        // A harpooner hired in Nantucket's tavern sails with the captain.
        Play.Run(v.Player, output, "click Tavern", "wait 0.5", "click TabHarpooner", "wait 0.5", "click ForHire0", "click HireButton", "click TavernOK", "wait 0.5",
            "click SailAway", "wait 1");
        QuestsSpecsDB specs = LevelManager.Instance.gameStaticDB.QuestSpecs;
        Func<int, int, Vector2> mark = (q, n) => specs.Marks.Single(m => m.QuestType == QuestsSpecsDB.QuestType.Main && m.QuestNumber == q && m.MarkNumber == n).Position;

        // 0: the owners' letter at its mark starts the search for the Rachel, whose wreck lies on
        // the route to Honolulu; 1 and 2: the wreck's fight, the log, the pirates' fight.
        v.SailTo(mark(0, 0));
        v.Until(() => v.Is(1, QuestsSpecsDB.QuestStatusType.Going), 60);
        Modifier wreck = v.DB.Modifiers.Modifiers.Single(m => m.ID == v.DB.Modifiers.Shipwrecks.Shipwrecks.Single(s => s.Name == specs.RachelShipwreckName).IDModifier);
        v.SailTo(wreck.Position);
        v.Until(() => v.Is(3, QuestsSpecsDB.QuestStatusType.Going), 120);
        // 3: Diabolito patrols around his mark; the ship sails at him until he is met.
        ActivePirate diabolito = v.DB.Pirates.Pirates.Single(p => p.Special);
        for (int i = 0; i < 30 && v.Is(3, QuestsSpecsDB.QuestStatusType.Going); i++)
        {
            Play.Run(v.Player, output, FormattableString.Invariant($"click {diabolito.Position.x} {diabolito.Position.y}"));
            v.Step(false);
            v.Step(false);
        }
        // 4 and 5: his papers, the Haida canoe's island and its carving; 6: the carving's fight.
        v.Until(() => v.Is(5, QuestsSpecsDB.QuestStatusType.Going, 1), 60);
        v.SailTo(mark(5, 0));
        // 7: the Wasco trader's tale and the pirates' anchorage; 8: the necklace's raven.
        v.Until(() => v.Is(7, QuestsSpecsDB.QuestStatusType.Going, 2), 60);
        v.SailTo(mark(7, 0));
        v.Until(() => v.Is(9, QuestsSpecsDB.QuestStatusType.Going), 60);
        // 9: Chief Koyah's camps: at two of them his trail is found, at the third he is fought.
        v.Resupply();
        foreach (int n in new[] { 2, 1, 0 })
        {
            v.SailTo(mark(9, n));
            v.Until(() => v.DB.ActiveQuests.ExploredChiefKoyahPositions.Contains(n), 60, true);
        }
        v.Until(() => v.Is(10, QuestsSpecsDB.QuestStatusType.Going), 60, true);
        // 10: Moby Dick at his mark; his death ends the story.
        v.Resupply();
        v.SailTo(mark(10, 0));
        v.Until(() => v.Credits != "", 60, true);

        Assert.Equal(new[] { "16001", "16002", "16003", "16004", "16005", "DiabolitoCollision", "16006", "16007", "16008", "16009",
            "16010", "16011", "16012", "16013", "16014", "16015", "16016", "16016", "16017", "16018" }, v.StoryEvents);
        Assert.All(v.DB.ActiveQuests.Quests.Where(q => q.Type == QuestsSpecsDB.QuestType.Main), q => Assert.Equal(QuestsSpecsDB.QuestStatusType.Completed, q.Status));
        // The quests' fights, each won and tied to its quest; Koyah and Moby Dick die in theirs.
        List<CombatItem> fights = v.DB.CombatHistory.Combats.Where(c => c.IDQuest >= 0).ToList();
        Assert.Equal(new[] { 1, 2, 3, 6, 7, 9, 10 }, fights.Select(c => v.DB.ActiveQuests.Quests.Single(q => q.ID == c.IDQuest).Number));
        Assert.All(fights, c => Assert.Equal(NewCombatManager.CombatResult.Win, c.Outcome2));
        UniqueCharactersDB unique = LevelManager.Instance.gameStaticDB.UniqueCharacters;
        Assert.Contains(fights[5].DeadActors2, a => a.IDUniqueCharacter == unique.Characters.Single(c => c.CharID == UniqueCharactersDB.CharacterID.ChiefKoyah).ID);
        Assert.Contains(fights[6].DeadActors2, a => a.IDUniqueCharacter == unique.Characters.Single(c => c.CharID == UniqueCharactersDB.CharacterID.MobyDick).ID);
        // Quests 1 to 10 each showed their cutscene, 1 to 9 their post-quest screen and its object.
        Assert.Equal(10, v.Cutscenes);
        Assert.Equal(9, v.PostQuests);
        Assert.Contains(ObjectsDB.ObjectType.RachelBlueprint, v.DB.Captain.UnlockedObjects);
        Assert.Contains(ObjectsDB.ObjectType.RavenSpear, v.DB.Captain.UnlockedObjects);
        Assert.Contains("FinalCreditsText: The End", v.Credits);

        // Escape ends the credits after their first second, back to the main menu.
        foreach (string c in new[] { "wait 1.5", "key Escape", "wait 1" })
            v.Player.Execute(c);
        Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Empty(UnityEngine.EngineLoop.ScriptErrors);
    }

    [Fact]
    public void TheCheatsSkipToEachMainQuestInTurn()
    {
        var output = new StringWriter();
        Player player = Play.Start(output);
        foreach (string c in Play.ToMenu.Concat(Play.NewGame).Concat(new[] { "click SailAway", "wait 1" }))
            player.Execute(c);
        GameDB db = LevelManager.Instance.gameDB;
        for (int n = 0; n <= 10; n++)
        {
            Play.Run(player, output, "key F1", "button SkipToQuest", "field 0 Main", "field 1 " + n, "button Call SkipToQuest", "key F1", "wait 0.5");
            Assert.Equal(QuestsSpecsDB.QuestStatusType.Going, db.ActiveQuests.Quests.Single(q => q.Type == QuestsSpecsDB.QuestType.Main && q.Number == n).Status);
            // Quest 1's start lays the Rachel's wreck on the route from Nantucket to Honolulu (the
            // board's wreck job may lay another).
            if (n == 1)
                Assert.Single(db.Modifiers.Shipwrecks.Shipwrecks, s => s.Name == LevelManager.Instance.gameStaticDB.QuestSpecs.RachelShipwreckName && s.Destination == CityDB.CityID.Honolulu);
        }
        Assert.All(db.ActiveQuests.Quests.Where(q => q.Type == QuestsSpecsDB.QuestType.Main && q.Number < 10), q => Assert.Equal(QuestsSpecsDB.QuestStatusType.Completed, q.Status));
        Assert.Empty(UnityEngine.EngineLoop.ScriptErrors);
    }
}
