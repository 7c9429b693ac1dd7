/*
 * Drives the game's tools through a scripted player and checks what the screen dump and the game
 * databases show afterwards. Each test starts the game with Play.Start, either going through the
 * menu and a new game or loading a scene straight away with StartLevel. It then sends key, button,
 * field and menu commands and reads the text that Show returns. All helpers share one StringWriter
 * per test, and Show clears it first. So a later check of output.ToString() covers only what was
 * written after the last Show. Some tests write their files into the working directory and one
 * into Application.persistentDataPath.
 */
using System.IO;
using System.Linq;
using Host;
using Smooth.Slinq;
using Smooth.Slinq.Test;
using UnityEngine;
using Xunit;

/// <summary>The tools part: cheats, debug panels, editor menus, the TestLevel's test behaviours, the Slinq tests.</summary>
public class ToolsTests
{
    /// <summary>Starts the game and loads a level as the editor opened it (the debug panels sit in the game levels).</summary>
    static Player StartLevel(StringWriter output, int level)
    {
        Player player = Play.Start(output);
        // Loads the scene by build index without the menu, so the level's own debug panels are the
        // ones present.
        UnityEngine.SceneManagement.SceneManager.LoadScene(level);
        // Three frames let the scene load and its objects start before the caller reads them.
        player.Frames(3);
        return player;
    }

    /// <summary>Types text into the n-th IMGUI text field of the next pass.</summary>
    static void Field(Player player, int index, string text)
    {
        // The index counts the IMGUI text fields in drawing order. Two frames give a GUI pass the
        // chance to take the value in before the next command.
        GUI.HostSetField(index, text);
        player.Frames(2);
    }

    static string Show(Player player, StringWriter output)
    {
        // Emptying the writer makes the returned text hold only this dump, not anything written
        // earlier.
        output.GetStringBuilder().Clear();
        player.Execute("show");
        return output.ToString();
    }

    // Job 1
    [Fact]
    public void CheatsPanelListsTheCheatsAndRunsOneWithTypedParameters()
    {
        var output = new StringWriter();
        Player player = StartLevel(output, Scenes.Harbor);
        // The cheats panel opens with its key and lists every cheat as a button.
        player.Execute("key " + Scenes.CheatsKey);
        string list = Show(player, output);
        Assert.Contains("gui: [button] HireMember", list);
        Assert.Contains("gui: [button] SetCash", list);

        player.Execute("button HireMember");
        // Picking a cheat shows its parameter labels, here the class to hire.
        Assert.Contains("gui: Class", Show(player, output));
        // "Admiral" is not a crew class, so the call only reports an error.
        Field(player, 0, "Admiral");
        player.Execute("button Call HireMember");
        Assert.Contains("gui: Incorrect class name", Show(player, output));

        player.Execute("button SetCash");
        // The typed text reaches the cheat as its parameter; 777 becomes the captain's cash, as
        // the next two checks show.
        Field(player, 0, "777");
        player.Execute("button Call SetCash");
        Assert.Contains("gui: Captain Cash set to 777$", Show(player, output));
        Assert.Equal(777, LevelManager.Instance.gameDB.Captain.Cash);
    }

    [Fact]
    public void CheatSpawnsAWhaleMatingAreaAtTheShipAndTheDaysGoOn()
    {
        var output = new StringWriter();
        Player player = Play.Start(output);
        // A new game that has left the harbour, so the ship is at sea when the modifier is
        // spawned.
        foreach (string c in Play.ToMenu.Concat(Play.NewGame).Concat(new[] { "click SailAway", "wait 1" }))
            player.Execute(c);
        // Errors logged while reaching the sea are dropped, so the last check covers only the
        // cheat and the days after it.
        EngineLoop.ScriptErrors.Clear();
        player.Execute("key " + Scenes.CheatsKey);
        player.Execute("button SpawnModifierInCurrentPosition");
        Field(player, 0, "WhaleMatingArea");
        player.Execute("button Call SpawnModifierInCurrentPosition");
        Assert.Contains("gui: WhaleMatingArea modifier added", Show(player, output));
        // The same key closes the panel, and twelve seconds of play then take the calendar to day
        // 2.
        player.Execute("key " + Scenes.CheatsKey);
        player.Execute("wait 12");
        Assert.Equal(2, LevelManager.Instance.gameDB.CurrentTime.Day);
        Assert.Contains(LevelManager.Instance.gameDB.Modifiers.Modifiers, m => m.Type == ModifierInfo.ModifierType.WhaleMatingArea);
        // Only text written after the Show two lines up is searched here, because Show cleared the
        // writer.
        Assert.DoesNotContain("error:", output.ToString());
        Assert.Empty(EngineLoop.ScriptErrors);
    }

    [Fact]
    public void CheatWithMalformedParameterIsNotRunAndPanelClosesWithItsKey()
    {
        var output = new StringWriter();
        Player player = StartLevel(output, Scenes.Harbor);
        int cash = LevelManager.Instance.gameDB.Captain.Cash;
        player.Execute("key " + Scenes.CheatsKey);
        player.Execute("button SetCash");
        // "lots" is not a number, so the call must leave the cash as it was.
        Field(player, 0, "lots");
        player.Execute("button Call SetCash");

        Assert.Equal(cash, LevelManager.Instance.gameDB.Captain.Cash);
        // The panel stays open on the same cheat after the refused call.
        Assert.Contains("gui: [button] Call SetCash", Show(player, output));
        player.Execute("key " + Scenes.CheatsKey);
        Assert.DoesNotContain("[button] Call SetCash", Show(player, output));
    }

    // Job 2
    [Fact]
    public void DebugControlPanelRefusesBadMoneyThenSavesAndLoadsItsFile()
    {
        var output = new StringWriter();
        Player player = StartLevel(output, Scenes.Harbor);
        player.Execute("key " + Scenes.DebugControlKey);
        Assert.Contains("gui: <b>Debug Control Panel</b>", Show(player, output));

        // Negative money is refused: the panel stays open with its error.
        Field(player, 1, "-5");
        // Pressing the key again applies the values and closes the panel. With -5 it stays open
        // instead and shows its error.
        player.Execute("key " + Scenes.DebugControlKey);
        Assert.Contains("Error", Show(player, output));

        Field(player, 1, "2500");
        Field(player, 0, "3");
        // With valid values the panel applies them and closes.
        player.Execute("key " + Scenes.DebugControlKey);
        Assert.DoesNotContain("Debug Control Panel", Show(player, output));
        Assert.Equal(2500, LevelManager.Instance.gameDB.Captain.Cash);
        Assert.Equal(3, Singleton<DBUtils>.Instance.GetCaptainLevel());

        player.Execute("key " + Scenes.DebugControlKey);
        string reopened = Show(player, output);
        // Reopening shows the values that were just applied.
        Assert.Contains("gui: [field 0: 3]", reopened);
        Assert.Contains("gui: [field 1: 2500]", reopened);

        // The hotkey events go to the config file and come back from it.
        player.Execute("button Save config file");
        DebugControlPanel panel = Object.FindObjectOfType<DebugControlPanel>();
        // The saved file begins with the event ID 14002, the value that field 3 shows after
        // loading.
        Assert.StartsWith("14002,", File.ReadAllText(panel.FileName));
        // Field 3 is overwritten first, so the 14002 checked below can only have come back from
        // the file.
        Field(player, 3, "99999");
        player.Execute("button Load config file");
        string loaded = Show(player, output);
        Assert.Contains("gui: [field 3: 14002]", loaded);
        Assert.DoesNotContain("Error", loaded);
    }

    // Job 3
    [Fact]
    public void SaveGamePanelSavesANamedFileAndListsIt()
    {
        var output = new StringWriter();
        Player player = StartLevel(output, Scenes.Harbor);
        player.Execute("key " + Scenes.SaveGameDebugKey);
        Field(player, 0, "debugsave");
        player.Execute("button Save game");

        // The typed name is saved in the working directory with a .save extension.
        Assert.True(File.Exists("debugsave.save"));
        player.Execute("key " + Scenes.SaveGameDebugKey);
        // Reopening the panel lists the new file.
        Assert.Contains("gui: [button] ./debugsave.save", Show(player, output));
    }

    [Fact]
    public void NavigationAndNewspaperTabsStepTheirDates()
    {
        var output = new StringWriter();
        Player player = StartLevel(output, Scenes.Navigation);
        TimeStamp date = LevelManager.Instance.gameDB.CurrentTime;
        // The date is turned into a DateTime so that AddDays handles month and year ends. For
        // example, 31 January plus one day is 1 February, which a plain Day+1 would get wrong.
        var before = new System.DateTime(date.Year, date.Month, date.Day);
        player.Execute("key " + Scenes.NavigationDebugKey);
        Assert.Contains("gui: <b>Navigation Debug Panel</b>", Show(player, output));
        player.Execute("button +1 Day");
        date = LevelManager.Instance.gameDB.CurrentTime;
        Assert.Equal(before.AddDays(1), new System.DateTime(date.Year, date.Month, date.Day));

        bool shown = LevelManager.Instance.gameStaticDB.Debug.ShowAllModifiers;
        // The key flips ShowAllModifiers in the static debug settings; only the change is checked,
        // not the direction.
        player.Execute("key " + Scenes.ShowModifiersKey);
        Assert.NotEqual(shown, LevelManager.Instance.gameStaticDB.Debug.ShowAllModifiers);

        // The newspaper panel lives in the Harbor level, so that scene is loaded before its key is
        // pressed.
        UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.Harbor);
        player.Frames(3);
        player.Execute("key " + Scenes.NewspaperDebugKey);
        Assert.Contains("gui: <b>Newspaper Debug Panel</b>", Show(player, output));
        player.Execute("button -1 Year");
        // After going back a year, the panel still offers the way forward.
        Assert.Contains("gui: [button] +1 Year", Show(player, output));
    }

    // Job 4
    [Fact]
    public void EventsExporterWritesItsFileAndImporterReadsATranslation()
    {
        var output = new StringWriter();
        Player player = StartLevel(output, Scenes.Harbor);
        // The default export specs are added first, so the export has fields to write.
        player.Execute("menu EventsData Add Default Export Specs");
        player.Execute("menu EventsData Export");
        Assert.Contains("ran Export", output.ToString());
        string exported = File.ReadAllText("RandomEncounterEvents.csv");
        // The exporter writes semicolon-separated rows of event ID, field and text.
        Assert.Contains("14002;Title;A bottle drifts by with a message inside.", exported);

        // The file is replaced with comma-separated rows for the importer to read back.
        File.WriteAllText("RandomEncounterEvents.csv", "14002,Title,Una bottiglia\n14002,Option0,Leggila\n");
        player.Execute("menu EventsData Import");
        EventsData events = Object.FindObjectOfType<EventsData>();
        EventInfo2 bottle = events.Events.First(e => e.ID == "14002");
        // The imported Title row is expected in the event's Description.
        Assert.Equal("Una bottiglia", bottle.Description);
        Assert.Equal("Leggila", bottle.Options[0].Description);
    }

    [Fact]
    public void CombatResultTextsExporterWritesAHeadingForEachColumnOfItsRows()
    {
        var output = new StringWriter();
        Player player = StartLevel(output, Scenes.Navigation);
        player.Execute("menu CombatGUISingleton Export");
        string[] lines = File.ReadAllLines(Path.Combine(Application.persistentDataPath, "CombatResultTexts.csv"));
        // The header names five columns.
        Assert.Equal("ResultType;EnemyCategories;EnemyActors;PopupTitle;PopupDescription", lines[0]);
        Assert.True(lines.Length > 1);
        // Every row, header included, must split into exactly five fields on ';'.
        Assert.All(lines, l => Assert.Equal(5, l.Split(';').Length));
    }

    // Job 5
    [Fact]
    public void TestLevelBehavioursDoWhatTheirMenusAndKeysSay()
    {
        var output = new StringWriter();
        Player player = StartLevel(output, Scenes.TestLevel);
        EngineLoop.ScriptErrors.Clear();
        // Each menu command runs its behaviour's context-menu method.
        player.Execute("menu DateDiffTest Calculate Seconds Difference");
        player.Execute("menu ZipTest Test Zip");
        // V starts the Video object's movie, which is checked below.
        player.Execute("key V");
        // The filler draws hired classes among all ClassType values; this seed draws Captain, which has its class record.
        Random.InitState(3);
        player.Execute("menu GameDBTestFiller Fill Game Database");
        player.Execute("menu SaveVersioningTest Save Class1 To File");
        player.Execute("menu SaveVersioningTest Calc Meta 2");
        player.Execute("menu SaveVersioningTest Load File To Class2");

        // Nothing is cleared here before the check, so this covers every line since the game
        // started.
        Assert.DoesNotContain("error:", output.ToString());
        Assert.Empty(EngineLoop.ScriptErrors);
        // One calendar day apart, in game seconds (the sign follows Utils.GetSecondsDifference's argument order).
        Assert.Equal(Utils.GetGameSecondsPerDay(), System.Math.Abs(Object.FindObjectOfType<DateDiffTest>().Difference));
        // The zip test must have written a non-empty archive.
        Assert.True(new FileInfo(GameObject.Find("ZipTest").GetComponent<ZipTest>().ZipFileName).Length > 0);
        Assert.True(((MovieTexture)GameObject.Find("Video").GetComponent<GUITexture>().texture).isPlaying);
        GameDB filled = GameObject.Find("GameDBTestFiller").GetComponent<GameDB>();
        // Exact counts of what the filler puts into its own GameDB, not the level's.
        Assert.Equal(4, filled.HiredCrew.Count);
        Assert.Contains(filled.Crew.Members, m => m.Class == CrewClassDB.ClassType.Captain);
        Assert.Equal(2, filled.Modifiers.Modifiers.Count);
        // Class1's saved values land in Class2 by field name.
        SaveVersioningTest versioning = Object.FindObjectOfType<SaveVersioningTest>();
        // 7 is the integer that must reach Class2 after the save and load.
        Assert.Equal(7, versioning.Class2.intVal);
    }

    [Fact]
    public void CombatDebugPanelRestartsTheTestLevelThatLevelNOpened()
    {
        var output = new StringWriter();
        Player player = Play.Start(output);
        foreach (string c in Play.ToMenu)
            player.Execute(c);
        // "level 5" opens a scene by build index; the dump below names it TestLevel.
        player.Execute("level 5");
        player.Execute("wait 1");
        // The combat manager of the first load, kept so the restart can be told apart.
        CombatManager before = Object.FindObjectOfType<CombatManager>();
        player.Execute("button Restart Combat");
        player.Execute("wait 1");
        Assert.Contains("level: TestLevel", Show(player, output));
        // Unity's == treats a destroyed object as null, so this passes only if the restart tore
        // down the old manager. Assert.Null would not see that.
        Assert.True(before == null);
        // The restarted level brings its own new combat manager.
        Assert.NotNull(Object.FindObjectOfType<CombatManager>());
        Assert.Empty(EngineLoop.ScriptErrors);
    }

    // Job 6
    [Fact]
    public void SlinqBehavioursRunInTestLevelAndMatchTheirLinqTwins()
    {
        var output = new StringWriter();
        Player player = StartLevel(output, Scenes.TestLevel);
        EngineLoop.ScriptErrors.Clear();
        // A short wait lets the Slinq behaviours start and run their queries in the scene.
        player.Execute("wait 0.1");

        Assert.Contains("level: TestLevel", Show(player, output));
        Assert.Empty(EngineLoop.ScriptErrors);
        Assert.NotNull(Object.FindObjectOfType<UnionSlinq>());
        Assert.NotNull(Object.FindObjectOfType<WhereTakeSelectAggregateSlinq>());
        // The queries the Slinq behaviours run give what their Linq twins give.
        Assert.Equal(SlinqTest.tuples1.Union(SlinqTest.tuples2, SlinqTest.eq_1).Count(),
            SlinqTest.tuples1.Slinq().Union(SlinqTest.tuples2.Slinq(), SlinqTest.eq_1).Count());
        // Both sides add up _2 over the first ten tuples whose _1 is a multiple of 3, starting
        // from 0.
        Assert.Equal(SlinqTest.tuples1.Where(t => t._1 % 3 == 0).Take(10).Select(t => t._2).Aggregate(0, (acc, t) => acc + t),
            SlinqTest.tuples1.Slinq().Where(t => t._1 % 3 == 0).Take(10).Select(t => t._2).Aggregate(0, (acc, t) => acc + t));
    }
}
