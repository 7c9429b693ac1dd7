/*
 * Builds the test level and the per-level debug and editor tooling in code, creating GameObjects
 * and filling each behaviour's inspector fields directly. BuildTestLevel makes one object per test
 * behaviour and then hands on to BuildRealTimeCombat. AddTools takes a level number and adds the
 * key-toggled panels by level. Each panel gets a hidden overlay from Overlay. Panels that need a
 * scene manager are created only when FindObjectOfType finds that manager. AddTools then calls
 * AddEditorTools, which attaches exporter and importer pairs to the objects that hold their data
 * and skips any object that already carries the exporter.
 */
using System.IO;
using System.Linq;
using Smooth.Slinq.Test;
using UnityEngine;
using UnityEngine.Audio;

namespace Host
{
    /// <summary>
    /// Tools part: the TestLevel with the in-game test behaviours, and the debug panels and editor
    /// tools that the levels held.
    /// </summary>
    public static partial class Scenes
    {
        // The keys the debug panels were opened with.
        public const KeyCode CheatsKey = KeyCode.F1;
        /// <summary>
        /// The six panel keys are F1 to F6 in order. None clashes with the F12, M and V keys that
        /// the test level hands to its screenshot, music and video behaviours.
        /// </summary>
        public const KeyCode DebugControlKey = KeyCode.F2;
        public const KeyCode SaveGameDebugKey = KeyCode.F3;
        public const KeyCode NavigationDebugKey = KeyCode.F4;
        public const KeyCode NewspaperDebugKey = KeyCode.F5;
        public const KeyCode ShowModifiersKey = KeyCode.F6;

        /// <summary>LevelManager.LevelType.TestLevel: the test behaviours, each on its object.</summary>
        static partial void BuildTestLevel()
        {
            // The Slinq comparison behaviours, each running its query on the shared SlinqTest data.
            new GameObject("UnionLinq").AddComponent<UnionLinq>();
            new GameObject("UnionSlinq").AddComponent<UnionSlinq>();
            new GameObject("WhereTakeSelectAggregateLinq").AddComponent<WhereTakeSelectAggregateLinq>();
            new GameObject("WhereTakeSelectAggregateSlinq").AddComponent<WhereTakeSelectAggregateSlinq>();

            // A box to cast against and a second one overlapping it.
            var boxA = new GameObject("BoxA");
            // BoxA sits at the origin with a 1 by 1 collider, spanning -0.5 to 0.5 on both axes.
            // BoxB is the same size at (0.5, 0.5), spanning 0 to 1, so the two squares overlap in
            // a 0.5 by 0.5 region.
            boxA.AddComponent<BoxCollider2D>().size = new Vector2(1, 1);
            var boxB = new GameObject("BoxB");
            boxB.transform.position = new Vector3(0.5f, 0.5f, 0);
            boxB.AddComponent<BoxCollider2D>().size = new Vector2(1, 1);
            boxB.AddComponent<LineRenderer>().SetVertexCount(5);
            // The overlap test lives on BoxB and is pointed at BoxA, the other half of the
            // overlapping pair.
            boxB.AddComponent<OverlapBoxTest>().other = boxA;

            // The cast starts at (-3, 0) and sweeps a 0.5 box 5 units right, ending at x = 2. Its
            // band from y = -0.25 to 0.25 crosses BoxA's span of -0.5 to 0.5, and BoxB's from 0 to
            // 0.25.
            BoxCastTest boxCast = new GameObject("BoxCastTest").AddComponent<BoxCastTest>();
            boxCast.origin = new Vector2(-3, 0);
            boxCast.size = new Vector2(0.5f, 0.5f);
            boxCast.direction = Vector2.right;
            boxCast.distance = 5;

            // ColliderManager and its test share one object. When AddTools runs in the same scene,
            // it attaches ColliderManagerDebug to this manager as well.
            var colliders = new GameObject("ColliderManager");
            colliders.AddComponent<ColliderManager>();
            colliders.AddComponent<ColliderManagerTest>();

            CSVTest csv = new GameObject("CSVTest").AddComponent<CSVTest>();
            // Resources.Load takes a path under a Resources folder with no file extension and
            // returns null when nothing is found there.
            csv.input = Resources.Load<TextAsset>("StaticDB/CalendarInfo");

            DateDiffTest dateDiff = new GameObject("DateDiffTest").AddComponent<DateDiffTest>();
            // The two dates differ only by the day, 1 then 2 of the same month and year, so the
            // span under test is a single day.
            dateDiff.fromDay = 1; dateDiff.fromMonth = 1; dateDiff.fromYear = 1840;
            dateDiff.toDay = 2; dateDiff.toMonth = 1; dateDiff.toYear = 1840;

            var music = new GameObject("MusicTest");
            MusicTest musicTest = music.AddComponent<MusicTest>();
            musicTest.Hotkey = KeyCode.M;
            musicTest.Clip = Resources.Load<AudioClip>("Music/Test");
            musicTest.FadeLength = 1;
            // The AudioSource is added to the same object as MusicTest, and the snapshots are
            // constructed directly rather than taken from an AudioMixer asset.
            musicTest.Source = music.AddComponent<AudioSource>();
            musicTest.Loop1Active = new AudioMixerSnapshot();
            musicTest.Loop2Active = new AudioMixerSnapshot();

            var video = new GameObject("Video");
            video.AddComponent<GUITexture>().texture = new MovieTexture { name = "TestVideo", duration = 5 };
            video.AddComponent<AudioSource>();
            // The video object starts inactive, so its GUITexture and AudioSource stay off until
            // it is activated. TestVideo receives it as VideoObject along with the V key.
            video.SetActive(false);
            TestVideo testVideo = new GameObject("TestVideo").AddComponent<TestVideo>();
            testVideo.Key = KeyCode.V;
            testVideo.VideoObject = video;

            new GameObject("TakeScreenshot").AddComponent<TakeScreenshot>().Key = KeyCode.F12;
            new GameObject("SteamTest").AddComponent<SteamTest>();
            new GameObject("TooltipTest").AddComponent<TooltipTest>();
            new GameObject("RedmineTest").AddComponent<RedmineTest>();
            new GameObject("IUnifiedTest").AddComponent<IUnifiedTest>();

            ZipTest zip = new GameObject("ZipTest").AddComponent<ZipTest>();
            // The file to zip is read from EngineLoop.DataPath, while the archive is written to
            // persistentDataPath, the same writable folder the debug and editor tools use.
            zip.FilesToZip = new[] { Path.Combine(EngineLoop.DataPath, "StaticDB", "CalendarInfo.csv") };
            zip.ZipFileName = Path.Combine(Application.persistentDataPath, "ZipTest.zip");

            SaveVersioningTest versioning = new GameObject("SaveVersioningTest").AddComponent<SaveVersioningTest>();
            // The two test classes get distinct values, 7 with a one-entry list against 3, so each
            // can be told apart after a round trip through FileName.
            versioning.Class1.intVal = 7;
            versioning.Class1.intList.Add(1);
            versioning.Class2.intVal = 3;
            versioning.FileName = "Class1.test";

            // A test game of its own: the filler fills the GameDB beside it from the static data.
            var testDB = new GameObject("GameDBTestFiller");
            // GameDB is added before the filler on the same object. Unity runs Awake during
            // AddComponent on an active object, so the GameDB has already woken when the filler's
            // Awake runs.
            testDB.AddComponent<GameDB>();
            GameDBTestFiller filler = testDB.AddComponent<GameDBTestFiller>();
            filler.City = CityDB.CityID.Nantucket;
            // Four crew are hired at the start, out of a cap of 12.
            filler.HiredCrewNumber = 4;
            filler.MaxHiredCrew = 12;
            // Two start modifiers are placed one unit apart along x: a storm at (1, 1) and pirates
            // at (2, 1).
            filler.StartModifiers.Add(new ModifierEntry { Type = ModifierInfo.ModifierType.Storm, Position = new Vector2(1, 1) });
            filler.StartModifiers.Add(new ModifierEntry { Type = ModifierInfo.ModifierType.Pirates, Position = new Vector2(2, 1) });
            // BuildRealTimeCombat runs last, after every test object above exists.
            BuildRealTimeCombat();
        }

        /// <summary>The debug panels and editor tools that each level held.</summary>
        static partial void AddTools(int level)
        {
            // The cheats panel, debug control panel and save panel go into both Navigation and
            // Harbor. The blocks after this one add the parts that belong to one level only.
            if (level == Navigation || level == Harbor)
            {
                var cheats = new GameObject("CheatsDebugPanel");
                CheatsDebugPanel cheatsPanel = cheats.AddComponent<CheatsDebugPanel>();
                // 16 rows by 5 columns gives the cheats panel 80 cells.
                cheatsPanel.Rows = 16;
                cheatsPanel.Columns = 5;
                cheatsPanel.OpenCloseKey = CheatsKey;
                // Each panel gets its own overlay object from Overlay, inactive at creation.
                cheatsPanel.Overlay = Overlay("CheatsOverlay");

                var debug = new GameObject("DebugControlPanel");
                DebugControlPanel debugPanel = debug.AddComponent<DebugControlPanel>();
                debugPanel.OpenCloseKey = DebugControlKey;
                debugPanel.Overlay = Overlay("DebugControlOverlay");
                // The debug config file sits in persistentDataPath beside the CSVs written by the
                // editor tools.
                debugPanel.FileName = Path.Combine(Application.persistentDataPath, "DebugConfig.csv");

                // The save panel needs a SwitchPhaseManager as its SaveManager. When the scene has
                // none, the level gets no F3 panel at all.
                SwitchPhaseManager saves = Object.FindObjectOfType<SwitchPhaseManager>();
                if (saves != null)
                {
                    SaveGameDebugPanel savePanel = new GameObject("SaveGameDebugPanel").AddComponent<SaveGameDebugPanel>();
                    savePanel.SaveManager = saves;
                    savePanel.OpenCloseKey = SaveGameDebugKey;
                    savePanel.Overlay = Overlay("SaveGameOverlay");
                }
            }

            if (level == Navigation)
            {
                // These two Navigation-only views toggle on F4 and F6.
                new GameObject("NavigationDebugTab").AddComponent<NavigationDebugTab>().ShowHideKey = NavigationDebugKey;
                new GameObject("DebugShowModifiers").AddComponent<DebugShowModifiers>().ShowHideKey = ShowModifiersKey;

                // The city pathfinding test finds the level's pathfinder and cities when its menu runs.
                CityPathfindingTest cityPath = new GameObject("CityPathfindingTest").AddComponent<CityPathfindingTest>();
                cityPath.SrcCity = CityDB.CityID.Nantucket;
                cityPath.DestCity = CityDB.CityID.Horta;

                // Unity's FindObjectOfType returns only active objects, so a game over manager on
                // an inactive object is not found and GameOverTest is skipped.
                GameOverGUIManager gameOver = Object.FindObjectOfType<GameOverGUIManager>();
                if (gameOver != null)
                    new GameObject("GameOverTest").AddComponent<GameOverTest>().GameOverGUI = gameOver;

                VisibilityGraphPathfinding pathfinding = Object.FindObjectOfType<VisibilityGraphPathfinding>();
                if (pathfinding != null)
                {
                    // The graph debug view goes onto the pathfinder's own object and is given both
                    // the pathfinder and its GraphData.
                    VisibilityGraphDebug graphDebug = pathfinding.gameObject.AddComponent<VisibilityGraphDebug>();
                    graphDebug.Pathfinding = pathfinding;
                    graphDebug.GraphData = pathfinding.GraphData;
                }
            }

            if (level == Harbor)
            {
                NewspaperHarborManager newspaper = Object.FindObjectOfType<NewspaperHarborManager>();
                NewspaperGUIManager newspaperGUI = Object.FindObjectOfType<NewspaperGUIManager>();
                // The newspaper tab needs both managers. If only one of them is found, no tab is
                // created.
                if (newspaper != null && newspaperGUI != null)
                {
                    NewspaperDebugTab tab = new GameObject("NewspaperDebugTab").AddComponent<NewspaperDebugTab>();
                    tab.ShowHideKey = NewspaperDebugKey;
                    tab.NewspaperManager = newspaper;
                    tab.NewspaperGUI = newspaperGUI;
                }
            }

            // The debug views that sit on the managers they watch.
            foreach (ColliderManager manager in Object.FindObjectsOfType<ColliderManager>())
            {
                // This check keeps a second ColliderManagerDebug off a manager that already has
                // one, for example when AddTools runs again. The AI and combat loops below add
                // their components without such a check.
                if (manager.GetComponent<ColliderManagerDebug>() == null)
                    manager.gameObject.AddComponent<ColliderManagerDebug>();
            }
            foreach (WhaleCombatAIController ai in Object.FindObjectsOfType<WhaleCombatAIController>())
                ai.gameObject.AddComponent<CombatAIDebugController>();
            foreach (CombatManager combat in Object.FindObjectsOfType<CombatManager>())
            {
                CombatDebugGUI combatDebug = combat.gameObject.AddComponent<CombatDebugGUI>();
                // Camera.main finds a camera by its MainCamera tag and is null when no enabled
                // camera carries that tag. In that case CombatDebugGUI gets a null MainCamera.
                combatDebug.MainCamera = Camera.main != null ? Camera.main.gameObject : null;
                var collisionDebug = new GameObject("CombatCollisionDebug");
                // Parenting the collision debug object under the combat manager makes it follow
                // that transform and be destroyed along with it.
                collisionDebug.transform.SetParent(combat.transform);
                collisionDebug.AddComponent<GameObjectFactory>();
                collisionDebug.AddComponent<CombatCollisionDebug>();
            }

            // The editor tools are added for every level, after the level-specific panels.
            AddEditorTools();
        }

        /// <summary>The editor's exporters and importers, beside the data they read and write.</summary>
        static void AddEditorTools()
        {
            // Every editor CSV path below is built under persistentDataPath, except the events
            // importer's file names.
            string folder = Application.persistentDataPath;

            EventsData events = Object.FindObjectOfType<EventsData>();
            // Testing for an existing EventsExporter keeps the whole exporter, importer and sync
            // set from being added twice to the same object.
            if (events != null && events.GetComponent<EventsExporter>() == null)
            {
                EventsExporter exporter = events.gameObject.AddComponent<EventsExporter>();
                exporter.Manager = events;
                // The patterns use {0} for an option index and {1} for an effect index. Formatted
                // with string.Format, "Option{0}Effect{1}" with option 2 and effect 1 gives
                // "Option2Effect1".
                exporter.StringTypeSpecs = new[]
                {
                    new EventsStringTypeSpec { StringType = EventsExporter.EventsStringType.EventTitle, TextPattern = "Title" },
                    new EventsStringTypeSpec { StringType = EventsExporter.EventsStringType.EventOptionText, TextPattern = "Option{0}" },
                    new EventsStringTypeSpec { StringType = EventsExporter.EventsStringType.EventOptionTooltipActive, TextPattern = "Option{0}TooltipActive" },
                    new EventsStringTypeSpec { StringType = EventsExporter.EventsStringType.EventOptionTooltipInactive, TextPattern = "Option{0}TooltipInactive" },
                    new EventsStringTypeSpec { StringType = EventsExporter.EventsStringType.EventOptionEffect, TextPattern = "Option{0}Effect{1}" },
                };
                EventsImporter importer = events.gameObject.AddComponent<EventsImporter>();
                importer.Manager = events;
                // It reads back the files that the exporter's default specs write.
                importer.CsvFiles = events.Events.Select(e => e.SubCategory + "Events.csv").Distinct().ToArray();
                // Each regex mirrors a pattern above, with its placeholders turned into capture
                // groups. "Option2Effect1" matches the effect regex with "2" in group 1 and "1" in
                // group 2, which EventsRegex binds to Option and Effect in the order given.
                importer.RegexSpecs = new[]
                {
                    EventsRegex(EventsExporter.EventsStringType.EventTitle, "^Title$"),
                    EventsRegex(EventsExporter.EventsStringType.EventOptionText, "^Option(\\d+)$", EventsStringRegexSpec.EventStringParamType.Option),
                    EventsRegex(EventsExporter.EventsStringType.EventOptionTooltipActive, "^Option(\\d+)TooltipActive$", EventsStringRegexSpec.EventStringParamType.Option),
                    EventsRegex(EventsExporter.EventsStringType.EventOptionTooltipInactive, "^Option(\\d+)TooltipInactive$", EventsStringRegexSpec.EventStringParamType.Option),
                    EventsRegex(EventsExporter.EventsStringType.EventOptionEffect, "^Option(\\d+)Effect(\\d+)$", EventsStringRegexSpec.EventStringParamType.Option, EventsStringRegexSpec.EventStringParamType.Effect),
                };
                // Each processor is bound to a method on this same importer, one per string type,
                // listed in the same order as the specs.
                importer.Processor = new[]
                {
                    EventsProcessor(EventsExporter.EventsStringType.EventTitle, importer.Process_EventTitle),
                    EventsProcessor(EventsExporter.EventsStringType.EventOptionText, importer.Process_EventOptionText),
                    EventsProcessor(EventsExporter.EventsStringType.EventOptionTooltipActive, importer.Process_EventOptionTooltipActive),
                    EventsProcessor(EventsExporter.EventsStringType.EventOptionTooltipInactive, importer.Process_EventOptionTooltipInactive),
                    EventsProcessor(EventsExporter.EventsStringType.EventOptionEffect, importer.Process_EventOptionEffect),
                };
                // The sync component is added only after the exporter and importer are fully
                // configured.
                events.gameObject.AddComponent<EventsCSVSync>();
            }

            TutorialManager tutorial = Object.FindObjectOfType<TutorialManager>();
            if (tutorial != null && tutorial.GetComponent<TutorialExporter>() == null)
            {
                TutorialExporter exporter = tutorial.gameObject.AddComponent<TutorialExporter>();
                exporter.Tutorial = tutorial;
                exporter.CsvFileName = Path.Combine(folder, "Tutorial.csv");
                TutorialImporter importer = tutorial.gameObject.AddComponent<TutorialImporter>();
                importer.Tutorial = tutorial;
                // The importer copies the exporter's path, so it reads back exactly the file the
                // exporter writes. The popup pair below follows the same rule.
                importer.CsvFileName = exporter.CsvFileName;
            }

            TutorialPopupManager popups = Object.FindObjectOfType<TutorialPopupManager>();
            if (popups != null && popups.GetComponent<TutorialPopupExporter>() == null)
            {
                TutorialPopupExporter exporter = popups.gameObject.AddComponent<TutorialPopupExporter>();
                exporter.TutorialManager = popups;
                exporter.CsvFileName = Path.Combine(folder, "TutorialPopups.csv");
                TutorialPopupImporter importer = popups.gameObject.AddComponent<TutorialPopupImporter>();
                importer.TutorialManager = popups;
                importer.CsvFileName = exporter.CsvFileName;
            }

            CombatGUISingleton combatGUI = Object.FindObjectOfType<CombatGUISingleton>();
            // The combat result texts exporter is the only tool added to the combat GUI object.
            if (combatGUI != null && combatGUI.GetComponent<CombatResultTextsExporter>() == null)
                combatGUI.gameObject.AddComponent<CombatResultTextsExporter>().CsvFileName = Path.Combine(folder, "CombatResultTexts.csv");

            // The victory conditions exporter destroys its object in Awake (editor only), so it is
            // held on an inactive object.
            NewCombatSpecs combatSpecs = Object.FindObjectOfType<NewCombatSpecs>();
            if (combatSpecs != null && Object.FindObjectOfType<CombatVictoryConditionExporter>() == null)
            {
                var victory = new GameObject("CombatVictoryConditionExporter");
                // Deactivating the object before AddComponent is what defers the exporter's Awake.
                // Adding the component first would run Awake at once.
                victory.SetActive(false);
                CombatVictoryConditionExporter exporter = victory.AddComponent<CombatVictoryConditionExporter>();
                exporter.CsvFileName = Path.Combine(folder, "CombatVictoryConditions.csv");
                exporter.CombatSpecs = combatSpecs;
            }

            // The scene-wide editor helpers.
            if (Object.FindObjectOfType<BatchChangeFontStyle>() == null)
            {
                var editorTools = new GameObject("EditorTools");
                BatchChangeFontStyle fontStyle = editorTools.AddComponent<BatchChangeFontStyle>();
                // The font tool is set to turn Normal text into Bold.
                fontStyle.StyleToChange = FontStyle.Normal;
                fontStyle.StyleToApply = FontStyle.Bold;
                editorTools.AddComponent<ChangeSpriteSettingsEditor>();
                editorTools.AddComponent<ExtractCurveTool>();
            }
        }

        static EventsStringRegexSpec EventsRegex(EventsExporter.EventsStringType type, string regex, params EventsStringRegexSpec.EventStringParamType[] groups)
        {
            // Parameters gets one entry per group in the order passed, numbered from 1 because
            // group 0 of a .NET regex match is the whole match. Passing Option and Effect gives
            // [{Option, 1}, {Effect, 2}], and passing no groups, as for the title, gives an empty
            // array rather than null.
            var spec = new EventsStringRegexSpec { StringType = type, Regex = regex, Parameters = new EventStringRegexParam[groups.Length] };
            for (int i = 0; i < groups.Length; i++)
                spec.Parameters[i] = new EventStringRegexParam { ParamType = groups[i], RegexGroup = i + 1 };
            return spec;
        }

        static EventStringTypeProcessor EventsProcessor(EventsExporter.EventsStringType type, UnityEngine.Events.UnityAction process)
        {
            // Each processor gets its own new UnityEvent carrying a single listener. Listeners
            // added through AddListener at runtime are not saved with the component.
            var processor = new EventStringTypeProcessor { StringType = type, Processor = new UnityEngine.Events.UnityEvent() };
            processor.Processor.AddListener(process);
            return processor;
        }

        /// <summary>The panel's overlay: a screen-wide blocker, shown while the panel is open.</summary>
        static GameObject Overlay(string name)
        {
            var overlay = new GameObject(name);
            // The 40 by 20 collider is the blocking area. The overlay is created inactive, so it
            // blocks nothing until it is activated, and each call makes a separate object, so no
            // two panels share one.
            overlay.AddComponent<BoxCollider2D>().size = new Vector2(40, 20);
            overlay.SetActive(false);
            return overlay;
        }
    }
}
