using System.Collections.Generic;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The core part: the Start scene (LevelManager, GameDB from the shipped new-game data, GameStaticDB
/// filled from src/Data), level switching through SwitchPhaseManager and LevelManager, save and load
/// of GameDB under the save folder, and GUIManager's mouse input on GUIComponents.
/// </summary>
public class CoreTests
{
    /// <summary>Counts the level messages that LevelManager sends to its registered objects.</summary>
    public class LevelProbe : MonoBehaviour
    {
        public int Loaded, Unloaded;
        void OnLevelLoaded() { Loaded++; }
        void OnLevelUnloaded() { Unloaded++; }
    }

    /// <summary>A GUI of two overlapping buttons; records what GUIManager calls on them.</summary>
    public class ProbeGUIManager : GUIManager
    {
        public List<string> Calls = new List<string>();
        protected override void UpdateAllGUIComponents() { }
        protected override void UpdateGUIComponent(TaggedGUIComponent comp) { }
        protected override void Init() { }
    }

    public class ProbeButton : GUIComponent
    {
        public int ID;
        ProbeGUIManager Probe { get { return (ProbeGUIManager)Manager; } }
        public override int GetGuiID() { return ID; }
        public override int GetGuiIndex() { return 0; }
        public override bool OnClick(bool mainAction) { Probe.Calls.Add(name + ".OnClick"); return true; }
        public override bool OnClickConfirmed(bool mainAction) { Probe.Calls.Add(name + ".OnClickConfirmed"); return true; }
        public override bool OnDoubleClick(bool mainAction) { Probe.Calls.Add(name + ".OnDoubleClick"); return true; }
        public override bool OnHover() { if (!Probe.Calls.Contains(name + ".OnHover")) Probe.Calls.Add(name + ".OnHover"); return true; }
    }

    static Player Start(StringWriter output)
    {
        return Play.Start(output);
    }

    [Fact]
    public void StartFillsTheDatabasesAndLoadsTheMainMenu()
    {
        var output = new StringWriter();
        Player player = Start(output);
        player.Execute("show");

        Assert.Contains("level: MainMenu", output.ToString());
        LevelManager levelManager = LevelManager.Instance;
        Assert.Equal(LevelManager.LevelType.MainMenu, levelManager.CurrentLevelType);
        // GameStaticDB was filled from src/Data/StaticDB, GameDB from the shipped new game.
        Assert.Equal(CityDB.CityID.Nantucket, levelManager.gameStaticDB.Cities[0].City);
        Assert.Equal(10f, levelManager.gameStaticDB.CalendarInfo.GameSecondsPerDay);
        Assert.Equal("01/03/1846", levelManager.gameDB.CurrentTime.ToString());
        Assert.True(levelManager.gameDB.NewGame);
    }

    [Fact]
    public void SwitchLevelGoesThroughLoadingAndNotifiesRegisteredObjects()
    {
        var output = new StringWriter();
        Player player = Start(output);
        LevelManager levelManager = LevelManager.Instance;
        var probe = new GameObject("Probe").AddComponent<LevelProbe>();
        Object.DontDestroyOnLoad(probe.gameObject);
        levelManager.RegisteredToLevelLoaded.Add(probe.gameObject);
        levelManager.RegisteredToLevelUnloaded.Add(probe.gameObject);

        Assert.True(levelManager.LoadSaveManager.SwitchLevel(LevelManager.LevelType.Harbor));
        // A second switch while one runs is refused.
        Assert.False(levelManager.LoadSaveManager.SwitchLevel(LevelManager.LevelType.Navigation));
        player.Frames(10);
        player.Execute("show");

        Assert.Contains("level: Harbor", output.ToString());
        Assert.Equal(LevelManager.LevelType.Harbor, levelManager.CurrentLevelType);
        Assert.True(probe.Unloaded >= 1);
        Assert.True(probe.Loaded >= 1);
        // The switch is over: a new one is accepted.
        Assert.True(levelManager.LoadSaveManager.SwitchLevel(LevelManager.LevelType.Navigation));

        // Only objects that handle the level's unloading and the saving are sent them.
        var unheard = new List<string>();
        Application.LogCallback listen = (text, trace, type) => { if (text.Contains("has no receiver")) unheard.Add(text); };
        Application.logMessageReceived += listen;
        player.Frames(10);
        levelManager.LoadSaveManager.SaveGameToFile("Probe.save");
        Assert.True(levelManager.LoadSaveManager.SwitchLevel(LevelManager.LevelType.Harbor));
        player.Frames(10);
        Application.logMessageReceived -= listen;
        Assert.Empty(unheard);
    }

    [Fact]
    public void ASavedGameComesBackAndAMissingOrCorruptFileLeavesTheGame()
    {
        var output = new StringWriter();
        Player player = Start(output);
        SwitchPhaseManager saves = LevelManager.Instance.LoadSaveManager;
        GameDB db = LevelManager.Instance.gameDB;
        db.Crew.Members.Add(new CrewMember { ID = 900, Name = "Queequeg" });
        db.CurrentTime = new TimeStamp(12, 5, 1847);
        db.CurrentCity = CityDB.CityID.NoCity;

        saves.SaveGameToFile("Test.save");
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Test.save")));

        db.Crew.Members.Clear();
        db.CurrentTime = new TimeStamp(1, 1, 1850);
        db.CurrentCity = CityDB.CityID.Nantucket;
        Assert.True(saves.LoadGameFromFile("Test.save"));
        player.Frames(10);
        player.Execute("show");

        db = LevelManager.Instance.gameDB;
        Assert.Equal("Queequeg", db.Crew.Members.Find(m => m.ID == 900).Name);
        Assert.Equal("12/05/1847", db.CurrentTime.ToString());
        Assert.Equal(CityDB.CityID.NoCity, db.CurrentCity);
        Assert.True(db.FromSaveGame);
        // No city in the save: the game goes to sea.
        Assert.Contains("level: Navigation", output.ToString());

        // A missing file is refused; a corrupt one leaves the running game as it was.
        Assert.False(saves.LoadGameFromFile("Missing.save"));
        File.WriteAllText("Corrupt.save", "{ not json");
        Assert.True(saves.LoadGameFromFile("Corrupt.save"));
        player.Frames(10);
        Assert.Equal("Queequeg", LevelManager.Instance.gameDB.Crew.Members.Find(m => m.ID == 900).Name);
    }

    [Fact]
    public void AClickReachesTheButtonWithTheLowestIdUnderTheMouse()
    {
        var output = new StringWriter();
        Player player = Start(output);
        Camera camera = Camera.main;
        var gui = new GameObject("ProbeGUI");
        gui.SetActive(false);
        ProbeGUIManager manager = gui.AddComponent<ProbeGUIManager>();
        manager.Cameras.Add(camera);
        manager.GUILayer = ~0;
        foreach (int id in new[] { 5, 2 })
        {
            var button = new GameObject("Button" + id);
            button.transform.SetParent(gui.transform);
            button.AddComponent<BoxCollider2D>().size = new Vector2(2, 1);
            ProbeButton comp = button.AddComponent<ProbeButton>();
            comp.ID = id;
            comp.Manager = manager;
        }
        gui.SetActive(true);

        player.Execute("click Button5");
        Assert.Equal(new[] { "Button2.OnHover", "Button2.OnClick", "Button2.OnClickConfirmed" }, manager.Calls);

        // A second click soon after on the same object is a double click.
        manager.Calls.Clear();
        player.Execute("click Button5");
        Assert.Contains("Button2.OnDoubleClick", manager.Calls);
        Assert.DoesNotContain("Button5.OnClick", manager.Calls);
    }
}
