/*
 * Drives the game through text commands and checks the printed screens and the files it leaves
 * behind. Each test makes a fresh temporary folder, and RunIn starts a Player in it, runs every
 * command of the given sequences in order and returns all the player printed. A `show` prints the
 * current screen after a "level: " marker, so tests split the output on that marker and read the
 * entries from the end, or call LastShow. Calling RunIn twice on one folder starts the game again
 * over the saves, settings and reports the first run left there. Tests that point the tracker at a
 * local folder or touch Steam's stats reset them in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using Redmine.Net.Api;
using Xunit;

/// <summary>
/// The meta part, through the start: main menu, new game, load and save screens, options, credits,
/// bug reports, generic popups and the version string.
/// </summary>
public class MetaTests
{
    /// <summary>
    /// Command sequences shared with Play; the ironman tests rely on NewGame holding a "click
    /// Tutorial" step, after which they insert "click Ironman".
    /// </summary>
    static readonly string[] ToMenu = Play.ToMenu;
    static readonly string[] NewGame = Play.NewGame;

    /// <summary>
    /// A new folder under the system temp path with a Guid in its name, so each test starts with no
    /// saves, settings or reports of another test.
    /// </summary>
    static string NewFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "meta-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>
    /// Runs the commands of all the sequences as one stream on a new Player started on dir. The
    /// player is handed back so a test can keep issuing commands, and the returned text holds every
    /// show of the run.
    /// </summary>
    static string RunIn(string dir, out Player player, params string[][] parts)
    {
        var output = new StringWriter();
        player = new Player(output);
        player.Start(dir);
        foreach (string[] part in parts)
            foreach (string c in part)
                player.Execute(c);
        return output.ToString();
    }

    /// <summary>
    /// Same as the other overload, for tests that need only the printed text.
    /// </summary>
    static string RunIn(string dir, params string[][] parts)
    {
        Player player;
        return RunIn(dir, out player, parts);
    }

    /// <summary>The text printed by the last `show`.</summary>
    static string LastShow(string output)
    {
        // Everything from the last marker to the end is kept, including text printed by commands
        // after that show; with no show at all the result is an empty string.
        int i = output.LastIndexOf("level: ", StringComparison.Ordinal);
        return i < 0 ? "" : output.Substring(i);
    }

    // ---- 1. main menu and 10. generic popups

    [Fact]
    public void QuitAsksThroughThePopupAndEndsTheProgram()
    {
        Player player;
        string dir = NewFolder();
        // The first pass answers the quit popup with its second button: the popup is in the
        // next-to-last show, gone from the last one, and the game keeps running.
        string output = RunIn(dir, out player, ToMenu, new[] { "click Quit", "wait 0.5", "show", "click PopupButton2", "wait 0.5", "show" });
        // Text printed before the first show lands at index 0, so shows[Length - 1] is the last
        // show and shows[Length - 2] the one before it.
        string[] shows = output.Split(new[] { "level: " }, StringSplitOptions.None);
        // Matching the line break too keeps a longer title that starts with Quit from passing.
        Assert.Contains("PopupTitle: Quit" + Environment.NewLine, shows[shows.Length - 2]);
        Assert.Contains("PopupButton1Text: OK", shows[shows.Length - 2]);
        Assert.DoesNotContain("PopupTitle", shows[shows.Length - 1]);
        Assert.False(player.Quit);

        // The same player goes on, this time confirming with the first button; Quit is read only
        // after a 3-second wait.
        foreach (string c in new[] { "click Quit", "wait 0.5", "click PopupButton1", "wait 3" })
            player.Execute(c);
        Assert.True(player.Quit);
        // Quitting saves the settings of the session: the release notes were seen.
        Assert.Contains(InfoBoxGUIManager.ReleaseNotesSeenKey, File.ReadAllText(Path.Combine(dir, "PlayerPrefs.txt")));
    }

    [Fact]
    public void MenuItemsWaitForTheSplashAndTheReleaseNotes()
    {
        // Clicks New Game at 1 s, during the splash, and again at 4.5 s (1 + 0.5 + 3), while the
        // release notes are up; neither click opens the new-game screen, whose PlayText would
        // appear in the show.
        string output = RunIn(NewFolder(), new[] { "wait 1", "click NewGame", "wait 0.5", "show", "wait 3", "click NewGame", "wait 0.5", "show" });
        string[] shows = output.Split(new[] { "level: " }, StringSplitOptions.None);
        // During the splash, and then behind the release notes, the menu takes no click.
        Assert.DoesNotContain("PlayText", shows[shows.Length - 2]);
        Assert.DoesNotContain("PlayText", shows[shows.Length - 1]);
        Assert.Contains("ReleaseNotes: 1.0XX", shows[shows.Length - 1]);
    }

    [Fact]
    public void HelpShowsItsPagesOneByOne()
    {
        // One show after each click: first help page, second page after HelpNext, then no help at
        // all after HelpClose.
        string output = RunIn(NewFolder(), ToMenu, new[] { "click HelpButton", "wait 0.5", "show", "click HelpNext", "wait 0.3", "show", "click HelpClose", "wait 0.3", "show" });
        string[] shows = output.Split(new[] { "level: " }, StringSplitOptions.None);
        Assert.Contains("HelpSubtitle: Reporting a bug", shows[shows.Length - 3]);
        Assert.Contains("HelpSubtitle: The report window", shows[shows.Length - 2]);
        Assert.DoesNotContain("HelpTitle", shows[shows.Length - 1]);
    }

    [Fact]
    public void DeletingASaveAsksAndCallsTheLoadScreenBack()
    {
        string dir = NewFolder();
        // The first run saves one game into slot 0 from the in-game menu; the second run, a
        // restart in the same folder, deletes it.
        RunIn(dir, ToMenu, NewGame, new[] { "key Escape", "wait 0.5", "click SaveGame", "wait 0.5", "click NewSaveButton", "wait 0.5" });
        // Delete0 is clicked twice: the second popup button cancels and the save stays listed,
        // then the first confirms and both the slot and the Save_000 file must be gone.
        string output = RunIn(dir, new[]
        {
            "wait 4", "click LoadGame", "wait 0.5", "click Delete0", "wait 0.5", "show",
            "click PopupButton2", "wait 0.5", "show", "click Delete0", "wait 0.5", "click PopupButton1", "wait 0.5", "show",
        });
        string[] shows = output.Split(new[] { "level: " }, StringSplitOptions.None);
        Assert.Contains("PopupTitle: Delete the save", shows[shows.Length - 3]);
        Assert.Contains("Slot0Name: Captain Ahab", shows[shows.Length - 2]);
        Assert.DoesNotContain("Slot0Name", shows[shows.Length - 1]);
        Assert.False(File.Exists(Path.Combine(dir, "Save_000.save")));
    }

    // ---- 2. new game

    [Fact]
    public void NewGameStartsInNantucketHarborAfterTheIntro()
    {
        // After the new game the harbor help is opened, closed and opened again; the last show
        // must still carry its title.
        string output = RunIn(NewFolder(), ToMenu, NewGame, new[] { "show", "click HarborHelp", "wait 1", "click HelpClose", "wait 0.5", "click HarborHelp", "wait 1", "show" });
        string[] shows = output.Split(new[] { "level: " }, StringSplitOptions.None);
        // Splitting drops the "level: " marker, so these entries begin with the level name, while
        // LastShow keeps it and is checked against "level: Harbor" elsewhere.
        Assert.StartsWith("Harbor", shows[shows.Length - 2]);
        Assert.Contains("Nantucket", shows[shows.Length - 2]);
        // The harbour's help opens, and opens again once closed.
        Assert.Contains("HelpTitle: The harbor", shows[shows.Length - 1]);
    }

    [Fact]
    public void TheTraitsOfThePopupsLastRowCanBePicked()
    {
        // Trait11 is clicked right after SelectedTrait opens the list, with no wait in between.
        string output = RunIn(NewFolder(), ToMenu, new[] { "click NewGame", "wait 0.5", "click SelectedTrait", "click Trait11", "show" });
        Assert.Contains("TraitTitle: Solitary", LastShow(output));
    }

    [Fact]
    public void PlayIsRefusedWithoutAName()
    {
        // The name gets one letter and loses it to Backspace, so all else for play is set but the
        // name is empty; 11 seconds after Play the game must still be on the main menu with the
        // Play button shown.
        string output = RunIn(NewFolder(), ToMenu, new[]
        {
            "click NewGame", "wait 0.5", "click CharacterCreation", "type A", "key Backspace", "click SelectedTrait", "click Trait0", "click AssignTrait",
            "click SkillHuntingUp", "click SkillSailingUp", "click Tutorial", "click Play", "wait 11", "show",
        });
        string last = LastShow(output);
        Assert.StartsWith("level: MainMenu", last);
        Assert.Contains("PlayText: Play", last);
    }

    // ---- 3. load and save

    [Fact]
    public void SavedGameIsListedWithItsMetaAndLoadsBack()
    {
        string dir = NewFolder();
        // Saves from the in-game menu, then opens the load list in the same run, whose show is
        // read below.
        string output = RunIn(dir, ToMenu, NewGame, new[]
        {
            "key Escape", "wait 0.5", "click SaveGame", "wait 0.5", "click NewSaveButton", "wait 0.5",
            "click LoadGame", "wait 0.5", "show",
        });
        Assert.True(File.Exists(Path.Combine(dir, "Save_000.save")));
        string list = LastShow(output);
        Assert.Contains("Slot0Name: Captain Ahab", list);
        Assert.Contains("Slot0Level: 1", list);
        Assert.Contains("Slot0Place: Nantucket, 01/03/1846", list);
        // The menu's clicks stayed on the menu: the tavern behind Save Game did not open.
        Assert.DoesNotContain("TavernOK", list);

        // A restart in the same folder loads slot 0 and must arrive in the harbor.
        output = RunIn(dir, new[] { "wait 4", "click LoadGame", "wait 0.5", "click Slot0", "click LoadButton", "wait 3", "show" });
        Assert.StartsWith("level: Harbor", LastShow(output));
    }

    [Fact]
    public void ACutOffSaveIsListedByItsNameAndTheLoadScreenKeepsWorking()
    {
        string dir = NewFolder();
        RunIn(dir, ToMenu, NewGame, new[] { "key Escape", "wait 0.5", "click SaveGame", "wait 0.5", "click NewSaveButton", "wait 0.5" });
        string whole = File.ReadAllText(Path.Combine(dir, "Save_000.save"));
        // Slot 9's file is a copy cut to half its length; on restart the whole save must still be
        // listed first and the cut one second, with its own Delete1 button.
        File.WriteAllText(Path.Combine(dir, "Save_009.save"), whole.Substring(0, whole.Length / 2));

        string list = LastShow(RunIn(dir, new[] { "wait 4", "click LoadGame", "wait 0.5", "show" }));
        Assert.Contains("Slot0Name: Captain Ahab", list);
        Assert.Contains("Delete1", list);
        // The screen still updates: the load screen shows no save buttons.
        Assert.DoesNotContain("NewSaveButton: New save", list);
    }

    [Fact]
    public void OverwritingASaveAsksFirst()
    {
        string dir = NewFolder();
        // A second save onto the taken slot 0 must raise the overwrite popup; the run ends with
        // the popup unanswered.
        string output = RunIn(dir, ToMenu, NewGame, new[]
        {
            "key Escape", "wait 0.5", "click SaveGame", "wait 0.5", "click NewSaveButton", "wait 0.5",
            "click SaveGame", "wait 0.5", "click Slot0", "click SaveButton", "wait 0.5", "show",
        });
        Assert.Contains("PopupTitle: Overwrite the save", LastShow(output));
        // The file's write time with the popup left open; the restart must find it unchanged and
        // still only one save listed.
        DateTime before = File.GetLastWriteTime(Path.Combine(dir, "Save_000.save"));

        output = RunIn(dir, new[] { "wait 4", "click LoadGame", "wait 0.5", "show" });
        Assert.DoesNotContain("Slot1Name", LastShow(output));
        Assert.Equal(before, File.GetLastWriteTime(Path.Combine(dir, "Save_000.save")));
    }

    // ---- 4. options

    [Fact]
    public void ConfirmedOptionsAreKeptAcrossARestart()
    {
        string dir = NewFolder();
        // From the default master volume of 7 (see ClosedOptionsAreDropped), one MasterUp gives 8,
        // which ConfirmOptions writes to Config.txt.
        RunIn(dir, ToMenu, new[] { "click Options", "wait 0.5", "click MasterUp", "click VSyncOff", "click ConfirmOptions", "wait 0.5" });
        Assert.Contains("\"MasterVolume\": 8", File.ReadAllText(Path.Combine(dir, "Config.txt")));

        // A restart must read both settings back into the options screen.
        string output = RunIn(dir, new[] { "wait 4", "click Options", "wait 0.5", "show" });
        string last = LastShow(output);
        Assert.Contains("MasterValue: 8", last);
        Assert.Contains("VSyncOffText: [Off]", last);
    }

    [Fact]
    public void ClosedOptionsAreDropped()
    {
        string dir = NewFolder();
        // Confirms the defaults, then lowers the volume and closes without confirming; reopened,
        // the screen must show the confirmed 7 again, not 6.
        string output = RunIn(dir, ToMenu, new[]
        {
            "click Options", "wait 0.5", "click ConfirmOptions", "wait 0.5",
            "click Options", "wait 0.5", "click MasterDown", "click CloseOptions", "wait 0.5",
            "click Options", "wait 0.5", "show",
        });
        Assert.Contains("MasterValue: 7", LastShow(output));
    }

    // ---- 5. credits

    [Fact]
    public void CreditsShowAndGoBackToTheMenu()
    {
        // The back button is shown with the credits and gone once it is clicked.
        string output = RunIn(NewFolder(), ToMenu, new[] { "click Credits", "wait 0.5", "show", "click CreditsBack", "wait 0.5", "show" });
        string[] shows = output.Split(new[] { "level: " }, StringSplitOptions.None);
        Assert.Contains("CreditsBackText: Back", shows[shows.Length - 2]);
        Assert.DoesNotContain("CreditsBack", shows[shows.Length - 1]);
    }

    // ---- 6. game over

    [Fact]
    public void GameOverShowsTheConditionAndTheCaptainThenLeadsToTheMenu()
    {
        // After sailing away, the `menu GameOver ...` command brings up the game-over screen at
        // sea; its show must carry the ending and the captain's texts, and GameOverQuit must lead
        // to the main menu.
        string output = RunIn(NewFolder(), ToMenu, NewGame, new[]
        {
            "click SailAway", "wait 3", "menu GameOver Fire Game Over", "wait 1", "show",
            "click GameOverQuit", "wait 3", "show",
        });
        string[] shows = output.Split(new[] { "level: " }, StringSplitOptions.None);
        string gameOver = shows[shows.Length - 2];
        Assert.StartsWith("Navigation", gameOver);
        Assert.Contains("GameOverDescription: The voyage ends: CaptainDies", gameOver);
        Assert.Contains("GameOverCaptainName: Captain Ahab", gameOver);
        Assert.Contains("GameOverCaptainTitle: The Coward Captain", gameOver);
        Assert.StartsWith("MainMenu", shows[shows.Length - 1]);
    }

    // ---- 7. tutorial

    /// <summary>As NewGame, with the tutorial left checked.</summary>
    static readonly string[] TutorialGame =
    {
        "click NewGame", "wait 0.5", "click CharacterCreation", "type A", "type h", "type a", "type b",
        "click SelectedTrait", "click Trait0", "click AssignTrait", "click SkillHuntingUp", "click SkillSailingUp",
        "click Play", "wait 3",
    };

    [Fact]
    public void TutorialStepsFollowWhatThePlayerDoes()
    {
        // Set before the Player is made, so the whole run starts from this seed.
        UnityEngine.Random.InitState(3);   // the newspaper's job is a delivery, and no other event comes at sea
        // times("click BuyWater", 20) gives an array of twenty identical commands.
        Func<string, int, string[]> times = (c, n) => Enumerable.Repeat(c, n).ToArray();
        // Harbor part of the tutorial, one show per step, from Welcome to Nantucket (index 0)
        // through Setting sail (index 8), with the show after SailAway as index 9.
        string[] harbor = new[]
        {
            "show", "click TutorialNext", "wait 0.5", "show", "click Tavern", "wait 1", "show", "click TabSailor", "wait 0.5", "show",
            "click TabHarpooner", "wait 0.5", "click ForHire0", "click HireButton", "wait 0.5", "click TutorialNext", "wait 0.5", "show",
            "click Shipwright", "wait 1", "show", "click ShipwrightUpgradeTabButton8", "wait 0.5", "click ShipwrightCurrentCompartmentResearchButton", "wait 0.5",
            "click TutorialNext", "wait 0.5", "click Merchant", "wait 1", "show",
        }.Concat(times("click BuyWater", 20)).Concat(times("click BuyFood", 10)).Concat(times("click BuyGrog", 3)).Concat(times("click BuyWood", 5)).Concat(new[]
        {
            "click TutorialNext", "wait 0.5", "click Newspaper", "wait 1", "show", "click JobsTab", "wait 0.5", "click Accept0", "wait 0.5",
            "click TutorialNext", "wait 0.5", "show", "click SailAway", "wait 3", "show",
        }).ToArray();
        // Sea part, indices 10 to 21, from Crew arrangement through Dice; the Harpoons show (index
        // 22) is the last one here.
        string[] sea =
        {
            "click ShipExpandButton", "wait 1", "show", "drag CabooseSlot0 QuarterdeckSlot0", "wait 0.3", "click TutorialNext", "wait 0.3", "show",
            "click WindsFilter", "wait 0.3", "show", "click JournalWidget", "wait 0.3", "click JournalQuest4", "wait 0.3", "click JournalGoToQuest", "wait 0.3",
            "click TutorialNext", "wait 0.3", "show", "click Peterhead", "wait 0.3", "show",
            // Once the player reads on, the whale event forced for the 4th of July comes.
            "click TutorialNext", "wait 9", "show", "click EventOption0", "wait 0.5", "show", "click EventClose", "click TutorialNext", "wait 2", "show",
            "click DeployActor0", "wait 0.5", "show", "click TutorialNext", "wait 0.5", "click DeployActor0", "wait 0.3", "click Assign", "wait 0.5",
            "click Continue", "wait 2", "show", "click TutorialNext", "wait 0.5", "click Continue", "wait 2", "show",
            // George's forced roll shows his Fasten face; then he switches to the cabin boy's die.
            "click Command1Button", "wait 0.5", "click SeaCreatureCard0Button", "wait 0.5", "show",
            "click Continue", "wait 3", "click CrewMemberCard3DiceSwitcher1", "wait 0.5", "click Continue", "wait 3", "show",
        };
        // Run once the loop below has won the combat: the victory popup (The kill), then 30 and 15
        // clicks on two resources, the last steps and 12 seconds for the new game to reach the
        // harbor.
        string[] end = new[] { "show", "click EndPopupClose", "wait 2", "show" }.Concat(times("click TakeResource4", 30)).Concat(times("click TakeResource1", 15)).Concat(new[]
        {
            "click PostCombatClose", "wait 1", "show", "click TutorialNext", "wait 0.5", "show",
            "click WhalesFilter", "wait 0.5", "click TutorialNext", "wait 0.5", "show", "click TutorialNext", "wait 12", "show",
        }).ToArray();
        // Built by hand instead of with RunIn because the combat loop must run between the sea and
        // end parts while reading live game objects.
        var output = new StringWriter();
        var player = new Player(output);
        player.Start(NewFolder());
        foreach (string c in ToMenu.Concat(TutorialGame).Concat(harbor).Concat(sea))
            player.Execute(c);
        // From the Harpoons step only the hired harpooner's (crew 0) commands can be clicked: he
        // strikes the narwhal with his forced Hunting face, then each round with what he rolled,
        // and Continue runs the round, until it dies.
        Combat2GUIManager gui = NavigationGUICoordinator.Instance.CombatGUI;
        NewCombatManager combat = gui.CombatManager;
        // At most 12 rounds, leaving as soon as the result is no longer Going, so a hunt that
        // never ends fails on the shows instead of looping.
        for (int round = 0; round < 12 && combat.Result == NewCombatManager.CombatResult.Going; round++)
        {
            // ToList walks a copy, since the clicks below can change the combat's command list.
            foreach (NewCombatCommand command in combat.Commands.ToList())
            {
                NewCombatActor issuer = combat.Actors.First(a => a.ID == command.IDIssuer);
                UnityEngine.GameObject card = gui.GetCommandGameObjectFromCommand(command);
                // Keeps only strikes issued on the player side by the actor whose IDRef is 0 and
                // that have a card shown.
                if (issuer.IDRef != 0 || issuer.Side != NewCombatManager.CombatSide.Player || command.CommandType != NewCombatCommandSpec.CommandType.Strike || card == null)
                    continue;
                // Clicks the command's card (its object name plus Button), then the sea creature's
                // card as its target.
                foreach (string c in new[] { "click " + card.name + "Button", "wait 0.5", "click SeaCreatureCard0Button", "wait 0.5" })
                    player.Execute(c);
            }
            // Continue plays the round; the commands of the next round are read only after the
            // 3-second wait.
            player.Execute("click Continue");
            player.Execute("wait 3");
        }
        foreach (string c in end)
            player.Execute(c);
        // Skip(1) drops what was printed before the first show, so shows[i] is the i-th show of
        // the run.
        string[] shows = output.ToString().Split(new[] { "level: " }, StringSplitOptions.None).Skip(1).ToArray();
        string[] expected =
        {
            "Welcome to Nantucket", "The harbor", "The tavern", "Your crew", "The shipwright", "Upgrades", "Supplies", "News", "Setting sail",
            "The ship", "Crew arrangement", "The winds", "Quests", "Navigation", "Time", "Events", "Deployment", "Whaleboats", "Whaleboats",
            "The hunt", "Targets", "Dice", "Harpoons", "The kill", "After the hunt", "Whaling areas", "Exploring", "The end of the tutorial",
        };
        // One show per title plus the final harbor show: 28 titles, so 29 shows.
        Assert.Equal(expected.Length + 1, shows.Length);
        for (int i = 0; i < expected.Length; i++)
            Assert.Contains("TutorialTitle: " + expected[i], shows[i]);
        Assert.StartsWith("Harbor", shows[0]);
        Assert.StartsWith("Navigation", shows[9]);
        Assert.Contains("TutorialGoal0: Open the tavern", shows[1]);
        Assert.Contains("TutorialGoal0: Hire a crew member", shows[3]);
        Assert.Contains("EventTitle: Whales spout on the horizon.", shows[15]);
        Assert.Contains("SeaCreatureCard0Name: Narwhal", shows[19]);
        Assert.Contains("EndPopupTitle: Victory", shows[23]);
        // Next on the last step ends the tutorial: the new game starts in Nantucket's harbour.
        Assert.StartsWith("Harbor", shows[expected.Length]);
        Assert.DoesNotContain("TutorialTitle", shows[expected.Length]);
        Assert.Empty(UnityEngine.EngineLoop.ScriptErrors);
    }

    [Fact]
    public void TheTutorialsShipwrightShowsItsCloseButtonsWithTheForcedLevel()
    {
        // The tutorial shows the shipwright's screen of level 4; Nantucket's is of level 3.
        string output = RunIn(NewFolder(), ToMenu, TutorialGame, new[]
        {
            "click TutorialNext", "wait 0.5", "click Tavern", "wait 1", "click TabSailor", "wait 0.5", "click TabHarpooner", "wait 0.5",
            "click ForHire0", "click HireButton", "wait 0.5", "click TutorialNext", "wait 0.5", "click Shipwright", "wait 1", "show",
        });
        Assert.Contains("TutorialTitle: Upgrades", LastShow(output));
        // The buttons go under the shown level's anchor, not under the city level's hidden one.
        foreach (string back in new[] { "ShipwrightConfirmButtonBack", "ShipwrightCancelButtonBack" })
            Assert.True(UnityEngine.EngineLoop.AllGameObjects.Single(g => g.name == back).activeInHierarchy, back + " is hidden");
        Assert.Empty(UnityEngine.EngineLoop.ScriptErrors);
    }

    [Fact]
    public void ABuildingTheTutorialDisablesOpensNothingWhenThePointerComesFromTheOpenOne()
    {
        // The step "The harbor" leaves only the tavern open; the pointer rests on it (a right
        // click does nothing in the harbour), then the newspaper is clicked.
        string output = RunIn(NewFolder(), ToMenu, TutorialGame, new[] { "click TutorialNext", "wait 0.5", "rclick Tavern", "click Newspaper", "wait 1", "show" });
        string shown = LastShow(output);
        // The newspaper click must not have opened the tavern the pointer rested on, and the
        // tutorial must stay on its step.
        Assert.DoesNotContain("TavernOK", shown);
        Assert.Contains("TutorialTitle: The harbor", shown);
        // The harbor manager must still be Idle, not in any building's state.
        Assert.Equal(HarborGameManager.HarborGameState.Idle, HarborGUICoordinator.Instance.HarborManager.gameState);
        Assert.Empty(UnityEngine.EngineLoop.ScriptErrors);
    }

    [Fact]
    public void EndingTheTutorialAsksThenStartsTheNewGame()
    {
        string dir = NewFolder();
        // Cancel on the first end-tutorial popup keeps the first step; the second popup is
        // confirmed, and 12 seconds later the game must be in the harbor with no tutorial and
        // NewGame.dat written.
        string output = RunIn(dir, ToMenu, TutorialGame, new[]
        {
            "click TutorialEnd", "wait 0.5", "click PopupButton2", "wait 0.5", "show",
            "click TutorialEnd", "wait 0.5", "show", "click PopupButton1", "wait 12", "show",
        });
        string[] shows = output.Split(new[] { "level: " }, StringSplitOptions.None);
        // Cancel keeps the tutorial going.
        Assert.Contains("TutorialTitle: Welcome to Nantucket", shows[shows.Length - 3]);
        Assert.DoesNotContain("PopupTitle", shows[shows.Length - 3]);
        Assert.Contains("PopupTitle: End the tutorial", shows[shows.Length - 2]);
        string last = shows[shows.Length - 1];
        Assert.StartsWith("Harbor", last);
        Assert.DoesNotContain("TutorialTitle", last);
        Assert.True(File.Exists(Path.Combine(dir, "NewGame.dat")));
    }

    // ---- 8. bug report

    [Fact]
    public void BugReportIsZippedAndSentToTheTracker()
    {
        // Points the tracker client at a local folder, whose issues and uploads subfolders the
        // asserts read; it is set back to null in finally so later tests do not inherit it.
        string store = NewFolder();
        RedmineManager.StoreFolder = store;
        try
        {
            Player player;
            // Types Sinx, erases the x, adds k, then Return and A, so the description reads Sink,
            // a line break, A.
            RunIn(NewFolder(), out player, ToMenu, new[]
            {
                "click BugReportButton", "wait 0.5", "click Description", "type S", "type i", "type n", "type x", "key Backspace", "type k", "key Return", "type A",
                "click SendReport", "wait 0.5",
            });
            // The report leaves the reporter's list once it is zipped and sent (on background threads).
            BackgroundBugReportManager reporter = UnityEngine.Object.FindObjectOfType<BackgroundBugReportManager>();
            // Keeps the player running until the reporter's list is empty, that is until the
            // background work has finished.
            Play.WaitUntil(player, () => reporter.Issues.Count == 0);
            // Single fails unless exactly one issue file was written.
            string issue = File.ReadAllText(Directory.GetFiles(Path.Combine(store, "issues")).Single());
            Assert.Contains("[BUG] Player", issue);
            // Matches Sink, an optional carriage return, a line feed and A, so either line ending
            // passes.
            Assert.Matches("Sink\\r?\nA", issue);
            Assert.Single(Directory.GetFiles(Path.Combine(store, "uploads")));
        }
        finally
        {
            RedmineManager.StoreFolder = null;
        }
    }

    [Fact]
    public void ReportLeftPendingIsSentWhenTheMenuLoads()
    {
        string store = NewFolder();
        string dir = NewFolder();
        // What a report cut off before its zip leaves: both folders (made when it began) and its log.
        Directory.CreateDirectory(Path.Combine(dir, "Reports"));
        Directory.CreateDirectory(Path.Combine(dir, "ReportsTemp_20240101_120000"));
        File.WriteAllText(Path.Combine(dir, "ReportsTemp_20240101_120000", "LogFile.txt"), "log");
        RedmineManager.StoreFolder = store;
        try
        {
            Player player;
            // A run whose only command is a two-second wait: loading the menu alone must find and
            // send the pending report.
            RunIn(dir, out player, new[] { "wait 2" });
            BackgroundBugReportManager reporter = UnityEngine.Object.FindObjectOfType<BackgroundBugReportManager>();
            Play.WaitUntil(player, () => reporter.Issues.Count == 0);
            string issue = File.ReadAllText(Directory.GetFiles(Path.Combine(store, "issues")).Single());
            // The pending report is filed as Anonymous, unlike the Player of a report sent from
            // the window.
            Assert.Contains("[BUG] Anonymous", issue);
            // The temp folder is removed once its report is sent.
            Assert.False(Directory.Exists(Path.Combine(dir, "ReportsTemp_20240101_120000")));
        }
        finally
        {
            RedmineManager.StoreFolder = null;
        }
    }

    // ---- 9. stats and version

    [Fact]
    public void PlayingTimeCountsInTheHarborButNotInTheMenu()
    {
        // Three seconds on the menu must add nothing to PlayingSeconds.
        RunIn(NewFolder(), ToMenu, new[] { "wait 3" });
        Assert.Equal(0, UnityEngine.Object.FindObjectOfType<LevelManager>().gameDB.Stats.PlayingSeconds);

        RunIn(NewFolder(), ToMenu, NewGame, new[] { "wait 5" });
        // Five seconds waited in the harbor after a new game must count at least 5 and at most 12
        // seconds.
        Assert.InRange(UnityEngine.Object.FindObjectOfType<LevelManager>().gameDB.Stats.PlayingSeconds, 5, 12);
    }


    static string[] Unlocked()
    {
        // Every AchievementType name that Steam reports as unlocked; a false return from
        // GetAchievement counts as locked.
        return Enum.GetNames(typeof(AchievementsManager.AchievementType))
            .Where(a => { bool done; return Steamworks.SteamUserStats.GetAchievement(a, out done) && done; }).ToArray();
    }

    /// <summary>
    /// A day at sea fires DateChanged, whose MasterOfMigrations rule (no whale area left hidden)
    /// holds in the shipped new game; in ironman the unlock goes to Steam and its store comes back
    /// as UserAchievementStored_t, which AchievementsManager logs. Outside ironman nothing unlocks.
    /// </summary>
    [Fact]
    public void AnIronmanDayAtSeaUnlocksAndStoresAnAchievementThroughSteam()
    {
        // NewGame with "click Ironman" inserted right after "click Tutorial", so the game is
        // created in ironman mode.
        string[] ironman = NewGame.SelectMany(c => c == "click Tutorial" ? new[] { c, "click Ironman" } : new[] { c }).ToArray();
        var stored = new System.Collections.Generic.List<string>();
        // Captures every log line that starts with "Achievement '", the only trace the test reads
        // of AchievementsManager's store callback.
        UnityEngine.Application.LogCallback onLog = (text, trace, type) => { if (text.StartsWith("Achievement '")) stored.Add(text); };
        UnityEngine.Application.logMessageReceived += onLog;
        int stores = 0;
        // Counts the stores Steam completes; disposed in finally together with the log handler.
        var onStored = Steamworks.Callback<Steamworks.UserStatsStored_t>.Create(r => stores++);
        // Clears stats and achievements first, since Steam's state outlives each test.
        Steamworks.SteamUserStats.ResetAllStats(true);
        try
        {
            Player player;
            // Without ironman: SailAway, then 12 more seconds, which bring day 2; nothing may
            // unlock and nothing may be logged.
            RunIn(NewFolder(), out player, ToMenu, NewGame, new[] { "click SailAway", "wait 3", "wait 12" });
            Assert.Equal(2, LevelManager.Instance.gameDB.CurrentTime.Day);
            Assert.Empty(Unlocked());
            Assert.Empty(stored);

            // Ironman run, stopped on day 1 at sea: nothing unlocked yet, and no whaling-area
            // modifier is hidden, which is the condition the unlock needs.
            RunIn(NewFolder(), out player, ToMenu, ironman, new[] { "click SailAway", "wait 3" });
            GameDB db = LevelManager.Instance.gameDB;
            Assert.Equal(LevelManager.LevelType.Navigation, LevelManager.Instance.CurrentLevelType);
            Assert.Equal(1, db.CurrentTime.Day);
            Assert.Empty(Unlocked());
            Assert.DoesNotContain(db.Modifiers.Modifiers, m => !m.Visible && ModifierInfo.IsWhalingArea(m.Type));

            // Twelve more seconds reach day 2, and MasterOfMigrations must be the only unlock.
            player.Execute("wait 12");
            Assert.Equal(2, db.CurrentTime.Day);
            Assert.Equal(new[] { "MasterOfMigrations" }, Unlocked());
            // Every AchievementsManager of the process's earlier runs still holds its Steam callback.
            Assert.Equal(new[] { "Achievement 'MasterOfMigrations' unlocked!" }, stored.Distinct());
            // The unlock is stored once, not again on every frame that follows.
            player.Execute("wait 2");
            Assert.Equal(1, stores);
        }
        finally
        {
            onStored.Dispose();
            UnityEngine.Application.logMessageReceived -= onLog;
            Steamworks.SteamUserStats.ResetAllStats(true);
        }
    }

    /// <summary>
    /// Sailing towards Peterhead posts ShipMoved at each physics step, whose miles the day's
    /// DateChanged adds to Steam's MilesNavigated stat; the StatChanged that follows unlocks
    /// Circumnavigation once the stat (kept on Steam from earlier voyages) reaches MilesForWorldTour.
    /// </summary>
    [Fact]
    public void SailingADayAddsItsMilesOnSteamAndCompletesTheWorldTour()
    {
        string[] ironman = NewGame.SelectMany(c => c == "click Tutorial" ? new[] { c, "click Ironman" } : new[] { c }).ToArray();
        try
        {
            Player player;
            // Only the menu runs first, so the stat is set before the ironman game starts.
            RunIn(NewFolder(), out player, ToMenu);
            Steamworks.SteamUserStats.ResetAllStats(true);
            // Starting at 21599, a single mile sailed takes the stat to at least 21600.
            Steamworks.SteamUserStats.SetStat("MilesNavigated", 21599);

            foreach (string c in ironman.Concat(new[] { "click SailAway", "wait 3" }))
                player.Execute(c);
            Assert.Equal(1, LevelManager.Instance.gameDB.CurrentTime.Day);
            Assert.DoesNotContain("Circumnavigation", Unlocked());

            // The ship sails towards Peterhead, so the following day adds miles.
            player.Execute("click Peterhead");
            player.Execute("wait 12");
            Assert.Equal(2, LevelManager.Instance.gameDB.CurrentTime.Day);
            int miles;
            Steamworks.SteamUserStats.GetStat("MilesNavigated", out miles);
            // At least one mile added and at most 24 * 20 = 480 over the start.
            Assert.InRange(miles, 21600, 21599 + 24 * 20);
            Assert.Contains("Circumnavigation", Unlocked());
        }
        finally
        {
            Steamworks.SteamUserStats.ResetAllStats(true);
        }
    }

    [Fact]
    public void VersionStringShowsInTheMenu()
    {
        string output = RunIn(NewFolder(), ToMenu, new[] { "show" });
        Assert.Contains("VersionText: Nantucket 1.0XX", LastShow(output));
    }
}
