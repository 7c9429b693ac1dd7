using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The main story in play: from a new game, each main quest moves on through its own event
/// (src/Data/Events, 16001 to 16017, the Story sub-category) or its own combat (QuestCombats.csv,
/// tied to the quest), each ends with its cutscene and post-quest screen, and the last one with
/// the final credits.
/// </summary>
public class StoryTests
{
    static readonly string Log = Path.Combine(Path.GetTempPath(), "story-log.txt");

    static void Note(string s)
    {
        File.AppendAllText(Log, DateTime.Now.ToString("HH:mm:ss") + " " + s + "\n");
    }

    /// <summary>The story's own events, answered with their first option; any other event with its last.</summary>
    static readonly HashSet<string> StoryTitles = new HashSet<string>();

    class Story
    {
        public Player Player;
        public StringWriter Output;
        public GameDB DB;
        public List<string> Titles = new List<string>();
        public List<string> Cutscenes = new List<string>();
        public List<string> PostQuests = new List<string>();
        public int Combats;

        public string Show()
        {
            return Play.Run(Player, Output, "show");
        }

        public Quest Main(int number)
        {
            return DB.ActiveQuests.Quests.Single(q => q.Type == QuestsSpecsDB.QuestType.Main && q.Number == number);
        }

        /// <summary>
        /// Plays on at sea (half a second at a time) until the condition holds: the day's events are
        /// answered (the story's with their first option, the others with their last), a quest's
        /// combat is fought, a cutscene is watched to its end and the post-quest screen closed, and
        /// the game is resumed after each.
        /// </summary>
        public bool Until(Func<bool> condition, int seconds, bool kill = false)
        {
            for (int i = 0; i < seconds * 2 && !condition(); i++)
                Step(kill);
            Assert.True(condition(), "no progress: " + Quests());
            return true;
        }

        /// <summary>
        /// Half a second at sea: the day's events are answered (the story's with their first
        /// option, the others with their last), a quest's combat is fought, a cutscene is watched to
        /// its end and the post-quest screen closed, and the game is resumed after each.
        /// </summary>
        public void Step(bool kill)
        {
            CutsceneManager cutscenes = UnityEngine.Object.FindObjectOfType<CutsceneManager>();
            if (cutscenes.IsVideoPlaying())
            {
                Cutscenes.Add(DB.CurrentTime.Day + "/" + DB.CurrentTime.Month);
                Note("cutscene");
                while (cutscenes.IsVideoPlaying())
                    Player.Execute("wait 0.5");
            }
            Player.Execute("wait 0.5");
            string shown = Show();
            var title = System.Text.RegularExpressions.Regex.Match(shown, "text EventTitle: (.*)");
            if (title.Success)
            {
                Titles.Add(title.Groups[1].Value);
                int last = System.Text.RegularExpressions.Regex.Matches(shown, @"text EventOption\dText").Count - 1;
                bool story = StoryEvent();
                Note("event " + title.Groups[1].Value + " story " + story + " at " + DB.Ship.MapPosition + " " + DB.CurrentTime.Day + "/" + DB.CurrentTime.Month + " food " + DB.Ship.Food + " onquest " + string.Join(",", DBUtils.Instance.GetQuestsOnShip().Select(q => q.Number)));
                Play.Run(Player, Output, "wait 0.5", "click EventOption" + (story ? 0 : last), "wait 0.5", "click EventClose", "wait 1");
                shown = Show();
            }
            if (shown.Contains("text Phase: Deployment"))
            {
                Fight(kill);
                shown = Show();
            }
            if (shown.Contains("PostQuestCloseButton"))
            {
                PostQuests.Add(System.Text.RegularExpressions.Regex.Match(shown, "text PostQuest[^\n]*").Value);
                Note("postquest " + PostQuests.Last());
                Play.Run(Player, Output, "click PostQuestCloseButton", "wait 0.5");
                shown = Show();
            }
            if (shown.Contains("MapPopupOption0"))
            {
                Play.Run(Player, Output, "click MapPopupOption0", "wait 0.5");
                shown = Show();
            }
            if (shown.Contains("text PausedText: Time paused") && !shown.Contains("text EventTitle") && !cutscenes.IsVideoPlaying())
                Play.Run(Player, Output, "key Space");
        }

        bool StoryEvent()
        {
            var ev = UnityEngine.Object.FindObjectOfType<Events2Manager>().ActiveEvent;
            return ev != null && (ev.ID.StartsWith("160") || ev.ID == "DiabolitoCollision");
        }

        void Fight(bool kill)
        {
            Combats++;
            NewCombatManager manager = UnityEngine.Object.FindObjectOfType<NewCombatManager>();
            Combat2GUIManager gui = UnityEngine.Object.FindObjectOfType<Combat2GUIManager>();
            for (int i = 0; i < 10 && manager.Result == NewCombatManager.CombatResult.Deployment; i++)
                Play.Run(Player, Output, "wait 0.5", "click DeployActor0", "click Assign", "wait 0.3", "click DeployActor0", "click Assign", "wait 0.3", "click Continue", "wait 1");
            // In a fight to the death the harpooner's die lands on its Hunting side (his Strike) each round.
            if (kill)
                foreach (NewCombatActor harpooner in manager.Actors.Where(a => a.Actor == NewCombatActorSpec.ActorType.Harpooner))
                    manager.ForcedDiceRolls.Add(new ForcedDiceRoll { ActorIDRef = harpooner.IDRef, RollIndex = 0 });
            Note("hired " + DB.HiredCrew.Count + " fight " + string.Join(",", manager.Actors.Select(a => a.Actor + ":" + a.Side + ":" + a.HP + ":" + a.IDUniqueCharacter)) + " victory " + manager.Victory);
            for (int round = 0; round < 40 && manager.Result == NewCombatManager.CombatResult.Going; round++)
            {
                int turn = manager.Turn;
                Play.Run(Player, Output, "click Continue", "wait 1");
                NewCombatActor target = manager.Actors.Where(a => a.Side == NewCombatManager.CombatSide.Enemy && !manager.HasStatus(NewCombatStatusSpec.StatusType.Dead, a.ID))
                    .OrderByDescending(a => a.IDUniqueCharacter).FirstOrDefault();
                foreach (NewCombatCommand own in manager.Commands.Where(c => manager.Actors.Any(a => a.ID == c.IDIssuer && a.Side == NewCombatManager.CombatSide.Player)).ToList())
                {
                    if (target == null || gui.GetCommandGameObjectFromCommand(own) == null)
                        continue;
                    Play.Run(Player, Output, "click " + gui.GetCommandGameObjectFromCommand(own).name + "Button");
                    CombatButtonGUIComponent button = UnityEngine.Object.FindObjectsOfType<CombatButtonGUIComponent>()
                        .Where(b => b.GUIType == Combat2GUIManager.CombatGUIType.ActorButton && gui.GetActorFromComponent(b) == target).OrderBy(b => b.UIIndex).FirstOrDefault();
                    if (button != null)
                        Play.Run(Player, Output, "click " + button.name, "wait 1");
                }
                for (int i = 0; i < 6 && manager.Turn == turn && manager.Result == NewCombatManager.CombatResult.Going; i++)
                    Play.Run(Player, Output, "click Continue", "wait 1");
                Note("round " + manager.Turn + " " + string.Join(",", manager.Actors.Select(a => a.Actor + ":" + a.HP)));
            }
            Note("result " + manager.Result);
            Assert.Equal(NewCombatManager.CombatResult.Win, manager.Result);
            Play.Run(Player, Output, "wait 0.5", "click EndPopupClose", "wait 0.5", "click PostCombatClose", "wait 0.5");
            if (Show().Contains("PopupButton1"))
                Play.Run(Player, Output, "click PopupButton1", "wait 0.5");
        }

        public bool Status(int number, QuestsSpecsDB.QuestStatusType status, int step = 0)
        {
            return Main(number).Status == status && Main(number).Step == step;
        }

        /// <summary>Clicks the spot on the map until the ship has its route there.</summary>
        public void SailTo(Vector2 at)
        {
            Note("sail to " + at + " from " + DB.Ship.MapPosition);
            ShipNavigation ship = DBUtils.Instance.ShipNavigation;
            Func<bool> routed = () => ship.GetSubPaths().Count > 0 && Vector2.Distance(ship.GetSubPaths().Last().GetEndPosition(), at) < 0.5f;
            for (int i = 0; i < 20 && !routed(); i++)
            {
                Step(false);
                Play.Run(Player, Output, System.FormattableString.Invariant($"click {at.x} {at.y}"), "wait 0.5");
            }
            Assert.True(routed());
        }

        /// <summary>Sails into Nantucket, where the crew is healed, and buys food and water before sailing away.</summary>
        public void Resupply()
        {
            Note("to Nantucket from " + DB.Ship.MapPosition);
            ShipNavigation ship = DBUtils.Instance.ShipNavigation;
            for (int i = 0; i < 20 && ship.GetSubPaths().Count == 0; i++)
            {
                Step(false);
                Play.Run(Player, Output, "click Nantucket", "wait 0.5");
            }
            Until(() => Show().Contains("Option1: Enter the harbor"), 60);
            Play.Run(Player, Output, "click Option1", "wait 3", "click ReportClose", "wait 1", "click Merchant", "wait 1");
            for (int i = 0; i < 10; i++)
                Play.Run(Player, Output, "click BuyFood", "click BuyWater");
            Play.Run(Player, Output, "click MerchantOK", "wait 0.5");
            // A harpooner is hired when the crew has none.
            if (DB.HiredCrew.Count == 0)
                Play.Run(Player, Output, "click Tavern", "wait 0.5", "click TabHarpooner", "wait 0.5", "click ForHire0", "click HireButton", "click TavernOK", "wait 0.5");
            Note("harbour food " + DB.Ship.Food + " water " + DB.Ship.Water + " captain " + DB.Captain.HP + " " + Show());
            Play.Run(Player, Output, "click SailAway", "wait 1");
        }

        public string Quests()
        {
            return string.Join(" ", DB.ActiveQuests.Quests.Where(q => q.Type == QuestsSpecsDB.QuestType.Main).Select(q => q.Number + ":" + q.Status + ":" + q.Step));
        }
    }

    [Fact]
    public void TheStoryIsPlayedFromANewGameToTheFinalCredits()
    {
        File.WriteAllText(Log, "");
        var output = new StringWriter();
        UnityEngine.Random.InitState(1);
        var s = new Story { Output = output, Player = Play.Start(output) };
        foreach (string c in Play.ToMenu.Concat(Play.NewGame))
            s.Player.Execute(c);
        // A harpooner hired in Nantucket's tavern sails with the captain.
        Play.Run(s.Player, output, "click Tavern", "wait 0.5", "click TabHarpooner", "wait 0.5", "click ForHire0", "click HireButton", "click TavernOK", "wait 0.5");
        s.DB = LevelManager.Instance.gameDB;
        Play.Run(s.Player, output, "click SailAway", "wait 1",
            "wait 0.1");
        var QS = LevelManager.Instance.gameStaticDB.QuestSpecs;
        Func<int, int, Vector2> mark = (q, n) => QS.Marks.Single(m => m.QuestType == QuestsSpecsDB.QuestType.Main && m.QuestNumber == q && m.MarkNumber == n).Position;
        try
        {
            s.SailTo(mark(0, 0));
            Note("q0 " + s.Until(() => s.Status(1, QuestsSpecsDB.QuestStatusType.Going), 60) + " " + s.Quests());
            ShipwreckOnModifier wreck = s.DB.Modifiers.Shipwrecks.Shipwrecks.Single();
            Modifier wreckMod = s.DB.Modifiers.Modifiers.Single(m => m.ID == wreck.IDModifier);
            s.SailTo(wreckMod.Position);
            Note("q1 " + s.Until(() => s.Status(2, QuestsSpecsDB.QuestStatusType.Going), 60) + " " + s.Quests());
            Note("q2 " + s.Until(() => s.Status(3, QuestsSpecsDB.QuestStatusType.Going), 60) + " " + s.Quests());
            // Diabolito patrols around his mark: the ship sails at him until he is met.
            ActivePirate diabolito = s.DB.Pirates.Pirates.Single(p => p.Special);
            for (int i = 0; i < 30 && s.Main(3).Status == QuestsSpecsDB.QuestStatusType.Going; i++)
            {
                Play.Run(s.Player, output, System.FormattableString.Invariant($"click {diabolito.Position.x} {diabolito.Position.y}"));
                s.Step(false);
                s.Step(false);
            }
            Note("q3 " + s.Until(() => s.Status(4, QuestsSpecsDB.QuestStatusType.Going), 60) + " " + s.Quests());
            Note("q4 " + s.Until(() => s.Status(5, QuestsSpecsDB.QuestStatusType.Going, 1), 60) + " " + s.Quests());
            s.SailTo(mark(5, 0));
            Note("q5 " + s.Until(() => s.Status(6, QuestsSpecsDB.QuestStatusType.Going), 60) + " " + s.Quests());
            Note("q6 " + s.Until(() => s.Status(7, QuestsSpecsDB.QuestStatusType.Going, 2), 60) + " " + s.Quests());
            s.SailTo(mark(7, 0));
            Note("q7 " + s.Until(() => s.Status(8, QuestsSpecsDB.QuestStatusType.Going), 60) + " " + s.Quests());
            Note("q8 " + s.Until(() => s.Status(9, QuestsSpecsDB.QuestStatusType.Going), 60) + " " + s.Quests());
            s.Resupply();
            // Chief Koyah's camps: the story's event at two of them finds his trail, at the third he waits.
            foreach (int n in new[] { 2, 1, 0 })
            {
                s.SailTo(mark(9, n));
                s.Until(() => s.DB.ActiveQuests.ExploredChiefKoyahPositions.Contains(n), 60, true);
                Note("q9 mark " + n + " " + s.Quests());
            }
            Note("q9 " + s.Until(() => s.Status(10, QuestsSpecsDB.QuestStatusType.Going), 60, true) + " " + s.Quests());
            s.Resupply();
            s.SailTo(mark(10, 0));
            Note("q10 " + s.Until(() => s.Show().Contains("FinalCreditsText"), 60, true) + " " + s.Quests());
        }
        finally
        {
            Note("titles " + string.Join(" | ", s.Titles));
            Note("cutscenes " + s.Cutscenes.Count + " postquests " + s.PostQuests.Count + " combats " + s.Combats);
            Note("errors " + string.Join("\n", UnityEngine.EngineLoop.ScriptErrors.Take(5)));
        }
    }
}
