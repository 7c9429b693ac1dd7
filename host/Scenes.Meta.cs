/*
 * Builds in code the objects that a loaded scene would otherwise hold for the menus and services
 * around play. AddMetaStartObjects makes the persistent services once. BuildMainMenu and
 * BuildLoading build whole levels, and AddMetaOverlays adds the shared menus to the Navigation and
 * Harbor levels. Each builder fills a list of objects that must hear when the level loads, hands
 * that list to a LevelBehaviour or to LevelManager, and activates its root only at the end.
 * MetaChild, MetaText, MetaManager, MetaGui and MetaGuiOn are the shared helpers; MetaGui makes
 * one object per GUI element and sets its manager, type and index by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;

namespace Host
{
    /// <summary>
    /// Meta part: the objects that live through every level (splash, options, Steam, version, bug
    /// reports, achievements and stats, tutorial, video player, generic popups), the MainMenu level
    /// (main menu, character creation, load/save, options, credits, bug report, help popups), the
    /// Loading level, and the menus that the other levels held as overlays.
    /// Each level is built under an inactive root and switched on at the end, so that every object's
    /// fields are set before its Awake and OnEnable run, as when the engine loads a scene; the
    /// LevelBehaviour comes last, so the level is announced once everything is in place.
    /// </summary>
    public static partial class Scenes
    {
        // ------------------------------------------------------------ the objects that live through every level

        /// <summary>
        /// The meta objects of the Start scene (DontDestroyOnLoad), registered to LevelManager's level
        /// notices. Made once: later calls find them in place. BuildMainMenu, BuildLoading and
        /// AddMetaOverlays call it, so they are there whichever level comes first.
        /// </summary>
        static partial void AddMetaStartObjects();

        static partial void AddMetaStartObjects()
        {
            // An existing SplashScreenManager stands for the whole set: it means an earlier call
            // already built the services, so nothing is made twice.
            if (UnityEngine.Object.FindObjectOfType<SplashScreenManager>() != null)
                return;
            // LevelManager is looked up before anything is built. If there is none, the services
            // are still made but are never registered for level notices.
            LevelManager levelManager = UnityEngine.Object.FindObjectOfType<LevelManager>();

            // All services hang under this one root. It stays inactive while it is filled and is
            // kept across scene loads, so every child survives level changes.
            var root = new GameObject("MetaServices");
            root.SetActive(false);
            UnityEngine.Object.DontDestroyOnLoad(root);

            // Splash: its animation plays the splash, then calls OnSplashScreenEnd; the final splash
            // calls OnFinalSplashScreenEnd, which quits.
            GameObject splashGo = MetaChild(root, "SplashScreen", 0, 0);
            // The splash object is one of those registered for the level-loaded notice at the end
            // of this method.
            SplashScreenManager splash = splashGo.AddComponent<SplashScreenManager>();
            splash.TriggerName = "Splash";
            splash.FinalTriggerName = "FinalSplash";
            splash.EnableFinalSplashScreen = true;
            // The animator controller is built by hand. Idle has no clip, and each trigger jumps
            // from any state (the null source) to the state of the same name. Each clip fires its
            // end event at its last moment: Splash at 3 s and FinalSplash at 2 s.
            var splashController = new RuntimeAnimatorController();
            splashController.AddState(0, "Idle", null);
            splashController.AddState(0, "Splash", MetaClip("Splash", 3f, "OnSplashScreenEnd"));
            splashController.AddState(0, "FinalSplash", MetaClip("FinalSplash", 2f, "OnFinalSplashScreenEnd"));
            splashController.AddTransition(0, null, "Splash", "Splash");
            splashController.AddTransition(0, null, "FinalSplash", "FinalSplash");
            // The Animator goes on the same object as SplashScreenManager, so the clips' end
            // events reach that component's OnSplashScreenEnd and OnFinalSplashScreenEnd.
            splashGo.AddComponent<Animator>().runtimeAnimatorController = splashController;

            // Options, kept in Config.txt.
            GameObject optionsGo = MetaChild(root, "Options", 0, 0);
            OptionsDB optionsDB = optionsGo.AddComponent<OptionsDB>();
            // The mixer is a new, empty AudioMixer made here rather than one loaded from an asset.
            optionsDB.Mixer = new AudioMixer();
            // There is one default binding per command. Each entry pairs a HotkeyEvent with a key.
            optionsDB.DefaultHotkeys = new[]
            {
                MetaHotkey(OptionsDB.HotkeyEvent.Action, KeyCode.Mouse0),
                MetaHotkey(OptionsDB.HotkeyEvent.CameraPan, KeyCode.Mouse1),
                MetaHotkey(OptionsDB.HotkeyEvent.Pause, KeyCode.Space),
                MetaHotkey(OptionsDB.HotkeyEvent.QuickSave, KeyCode.F5),
                MetaHotkey(OptionsDB.HotkeyEvent.QuickLoad, KeyCode.F9),
                MetaHotkey(OptionsDB.HotkeyEvent.OptionsMenu, KeyCode.Escape),
                MetaHotkey(OptionsDB.HotkeyEvent.Captain, KeyCode.C),
                MetaHotkey(OptionsDB.HotkeyEvent.Ship, KeyCode.S),
                MetaHotkey(OptionsDB.HotkeyEvent.Journal, KeyCode.J),
            };
            // The live options start as a copy of the defaults. MetaHotkey builds a new entry for
            // each, so rebinding a key in Options.Hotkeys leaves DefaultHotkeys as it was.
            optionsDB.Options = new Options();
            optionsDB.Options.Hotkeys = new HotkeyEntry[optionsDB.DefaultHotkeys.Length];
            for (int i = 0; i < optionsDB.DefaultHotkeys.Length; i++)
                optionsDB.Options.Hotkeys[i] = MetaHotkey(optionsDB.DefaultHotkeys[i].Hotkey, optionsDB.DefaultHotkeys[i].Key);
            // These are the keys a command may be bound to. Mouse2 is offered even though no
            // default binding uses it.
            optionsDB.BindableKeys = new[] { KeyCode.Mouse0, KeyCode.Mouse1, KeyCode.Mouse2, KeyCode.Space, KeyCode.Escape, KeyCode.F5, KeyCode.F9, KeyCode.C, KeyCode.S, KeyCode.J };
            // Either Shift key counts as the navigation route-set modifier.
            optionsDB.NavigationRouteSetModifiers = new[] { KeyCode.LeftShift, KeyCode.RightShift };
            // OptionsManager shares the object with OptionsDB, so it sees the data set above once
            // the root wakes.
            optionsGo.AddComponent<OptionsManager>();

            // Steam, the log and the bug reports.
            SteamManager steam = MetaChild(root, "SteamManager", 0, 0).AddComponent<SteamManager>();
            // The flag is set before activation, so SteamManager's Awake already sees it.
            steam.EnableSteamIntegration = true;
            CustomLogger logger = MetaChild(root, "CustomLogger", 0, 0).AddComponent<CustomLogger>();
            // The logger writes to LogFile.txt. The background reporter and the reporter below
            // share this one instance.
            logger.LogFileName = "LogFile.txt";

            GameObject reportsGo = MetaChild(root, "BugReports", 0, 0);
            // The background reporter and the reporter sit on one object, and that object is
            // registered for level loads.
            BackgroundBugReportManager background = reportsGo.AddComponent<BackgroundBugReportManager>();
            background.RedmineHost = "https://redmine.invalid";
            background.RedmineApiKey = "bug-reports";
            background.Logger = logger;
            BugReporter reporter = reportsGo.AddComponent<BugReporter>();
            // Key is KeyCode.None, the value that names no key.
            reporter.Key = KeyCode.None;
            reporter.Logger = logger;
            // This is looked up once, when the services are built. It stays null if no
            // SwitchPhaseManager exists at that moment, because later calls return early.
            reporter.SaveManager = UnityEngine.Object.FindObjectOfType<SwitchPhaseManager>();
            reporter.BackgroundBugReporter = background;
            // Each report type is paired with the prefix that goes before its title.
            reporter.ReportTypes = new List<ReportTypeInfo>
            {
                new ReportTypeInfo { Report = BugReporter.ReportType.Bug, TitlePrefix = "[BUG]" },
                new ReportTypeInfo { Report = BugReporter.ReportType.Feedback, TitlePrefix = "[FEEDBACK]" },
                new ReportTypeInfo { Report = BugReporter.ReportType.GameStarted, TitlePrefix = "[GAME STARTED]" },
                new ReportTypeInfo { Report = BugReporter.ReportType.GameFinished, TitlePrefix = "[GAME FINISHED]" },
            };
            // Adds the two helper components the reporter needs, on the reporter's own object.
            MetaAddBugReporterTools(reporter);

            // Version.
            VersionManager version = MetaChild(root, "VersionManager", 0, 0).AddComponent<VersionManager>();
            version.VersionPattern = "{0}.{1}{2}";
            version.MajorVersion = 1;
            version.MinorVersion = 0;
            version.DefaultGameName = "Nantucket";
            // VersionManager holds direct references to the Steam and reporter components made
            // just above.
            version.Steam = steam;
            version.BugReporterMan = reporter;
            // ReportGameSessions is switched off, even though the reporter lists GameStarted and
            // GameFinished report types.
            version.ReportGameSessions = false;
            // Each package flag gets a one-letter tag: f for Full, d for Demo.
            version.VersionLetters = new List<PackageVersionLetter>
            {
                new PackageVersionLetter { PackageFlag = VersionManager.GamePackage.Full, Letter = "f" },
                new PackageVersionLetter { PackageFlag = VersionManager.GamePackage.Demo, Letter = "d" },
            };
            // Each branch pairs its branch name with the game name used on that branch.
            version.Branches = new List<GameBranchInfo>
            {
                new GameBranchInfo { Branch = VersionManager.GameBranch.Default, BranchName = "public", GameName = "Nantucket" },
                new GameBranchInfo { Branch = VersionManager.GameBranch.Beta, BranchName = "beta", GameName = "Nantucket Beta" },
            };
            // The release notes hold a single entry, for version 1.0.
            version.Notes = new List<ReleaseNotes>
            {
                new ReleaseNotes { MajorVersion = 1, MinorVersion = 0, Notes = new List<string> { "First release." } },
            };

            // The mouse cursors.
            CustomMouseCursor cursor = MetaChild(root, "MouseCursor", 0, 0).AddComponent<CustomMouseCursor>();
            // Each CursorType value gets one placeholder cursor: a single 32 by 32 texture named
            // "Cursor" plus the type's name, with a 0.1 s frame interval.
            foreach (CustomMouseCursor.CursorType type in Enum.GetValues(typeof(CustomMouseCursor.CursorType)))
                cursor.Cursors.Add(new CustomCursor { Type = type, Icons = new List<Texture2D> { new Texture2D(32, 32) { name = "Cursor" + type } }, Interval = 0.1f });

            // Video player, tutorial and generic popups' actions.
            GameObject videoGo = MetaChild(root, "VideoPlayer", 0, 0);
            SimpleVideoPlayer video = videoGo.AddComponent<SimpleVideoPlayer>();
            // The movie's display object starts hidden. MovieObject hands it to the player to
            // switch on.
            GameObject movie = MetaChild(videoGo, "Movie", 0, 0);
            movie.AddComponent<SpriteRenderer>();
            movie.SetActive(false);
            // The movie is a 10 s MovieTexture made in code, not loaded from an asset.
            video.Movie = new MovieTexture { name = "IntroVideo", duration = 10f };
            video.MovieObject = movie;
            // The audio source sits on the player's own object, not on the hidden movie child.
            video.MovieAudioSource = videoGo.AddComponent<AudioSource>();

            GameObject tutorialGo = MetaChild(root, "Tutorial", 0, 0);
            TutorialManager tutorial = tutorialGo.AddComponent<TutorialManager>();
            // The tutorial keeps a reference to the video player made just above, so the player
            // must be built first.
            tutorial.VideoPlayer = video;
            // Fills the tutorial's steps from the TutorialItems table before the root wakes.
            MetaFillTutorial(tutorial);

            GameObject popupsGo = MetaChild(root, "GenericPopups", 0, 0);
            GenericPopupManager popups = popupsGo.AddComponent<GenericPopupManager>();
            // The click handler shares the popups' object, so every popup's persistent calls
            // target this one handler. It needs the tutorial manager for the EndTutorial button.
            GenericPopupOnClickHandler handler = popupsGo.AddComponent<GenericPopupOnClickHandler>();
            handler.tutorialManager = tutorial;
            // Every PopupType value gets exactly one popup, wired by MetaPopup.
            foreach (GenericPopupManager.PopupType type in Enum.GetValues(typeof(GenericPopupManager.PopupType)))
                popups.Popups.Add(MetaPopup(type, handler));

            // The stats and achievements object is returned so it can be registered below.
            GameObject statsGo = MetaAddStatsAndAchievements(root);

            // Switching the root on runs every child's Awake and OnEnable, with all the fields
            // above already set.
            root.SetActive(true);

            if (levelManager != null)
            {
                // Registration happens only after activation. Popups and stats are also told of
                // unloads, and the other three hear only loads.
                foreach (GameObject go in new[] { splashGo, reportsGo, tutorialGo, popupsGo, statsGo })
                    levelManager.RegisteredToLevelLoaded.Add(go);
                levelManager.RegisteredToLevelUnloaded.Add(popupsGo);
                levelManager.RegisteredToLevelUnloaded.Add(statsGo);
            }
        }

        /// <summary>The help popups' pages, each type's title and its pages, from src/Data/Tutorial.</summary>
        static void MetaFillHelp(TutorialPopupManager help)
        {
            // Resources.Load returns null for a missing asset, and reading .text on it would then
            // throw. The grid is indexed [column, row], so the loop walks dimension 1.
            string[,] grid = Resources.Load<TextAsset>("Tutorial/TutorialPopups").text.SplitCsvGrid();
            var titles = new List<TutorialPopupTitle>();
            var items = new List<TutorialPopupItem>();
            // Row 0 is the header, so data starts at row 1.
            for (int i = 1; i < grid.GetUpperBound(1); i++)
            {
                // A row with an empty first cell is a gap and is skipped.
                if (string.IsNullOrEmpty(grid[0, i]))
                    continue;
                // Enum.Parse and int.Parse throw on a name or number that does not parse, so one
                // bad row stops the whole load.
                var type = (TutorialPopupManager.TutorialPopupType)Enum.Parse(typeof(TutorialPopupManager.TutorialPopupType), grid[0, i]);
                int index = int.Parse(grid[1, i]);
                // Page 0 of a type also carries the type's title. Rows (T, 0, …) and (T, 1, …)
                // give one title for T and two pages.
                if (index == 0)
                    titles.Add(new TutorialPopupTitle { PopupType = type, Title = grid[2, i] });
                // Every row, page 0 included, becomes an item holding its type, page index,
                // subtitle and description.
                items.Add(new TutorialPopupItem { PopupType = type, PopupIndex = index, Subtitle = grid[3, i], Description = grid[4, i] });
            }
            // The lists become arrays only after every row is read, replacing whatever the manager
            // held before.
            help.Titles = titles.ToArray();
            help.Items = items.ToArray();
        }

        /// <summary>The test behaviours that the bug reporter's quick report path uses (tools part).</summary>
        static void MetaAddBugReporterTools(BugReporter reporter)
        {
            // Both components go on the reporter's own object and are assigned to the reporter's
            // two fields, so the reporter needs no lookup.
            reporter.Compress = reporter.gameObject.AddComponent<ZipTest>();
            reporter.Redmine = reporter.gameObject.AddComponent<RedmineTest>();
        }

        /// <summary>
        /// StatsManager (DBUtils hands it the game's events) and AchievementsManager, whose event
        /// callbacks pair each of its handlers "Event_Achievement" with that event.
        /// </summary>
        static GameObject MetaAddStatsAndAchievements(GameObject root)
        {
            // Stats and achievements share one object, which the caller registers for both load
            // and unload notices.
            GameObject go = MetaChild(root, "StatsAndAchievements", 0, 0);
            StatsManager stats = go.AddComponent<StatsManager>();
            // The stats component is handed to DBUtils only if a DBUtils exists when the services
            // are built. Later levels do not repeat this.
            DBUtils dbUtils = UnityEngine.Object.FindObjectOfType<DBUtils>();
            if (dbUtils != null)
                dbUtils.Stats = stats;
            AchievementsManager achievements = go.AddComponent<AchievementsManager>();
            var events = new List<AchievementEventCallback>();
            var harborEvents = new List<AchievementHarborEventCallback>();
            var statEvents = new List<StatEventCallback>();
            var statHarborEvents = new List<StatHarborEventCallback>();
            // Only methods declared on AchievementsManager itself, public or not, are scanned.
            // Inherited ones are not.
            foreach (MethodInfo m in typeof(AchievementsManager).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                // A handler's name must split on '_' into exactly two parts, and the method must
                // take no parameters. A name such as A_B_C, or a method with arguments, is passed
                // over.
                string[] parts = m.Name.Split('_');
                if (parts.Length != 2 || m.GetParameters().Length != 0)
                    continue;
                SimulationEventManager.SimulationEvent simEvent;
                HarborEventManager.HarborEvent harborEvent;
                AchievementsManager.AchievementType achievement;
                AchievementsManager.StatType stat;
                // The first part is tried against both event enums. A name valid in both yields a
                // callback in each list, and a name valid in neither yields none.
                bool isSim = Enum.TryParse(parts[0], out simEvent);
                bool isHarbor = Enum.TryParse(parts[0], out harborEvent);
                // The second part is tried as an achievement first, then as a stat. For example, a
                // method E_A, where E is a SimulationEvent and A an AchievementType, adds one
                // AchievementEventCallback pairing A with E.
                if (Enum.TryParse(parts[1], out achievement))
                {
                    if (isSim) events.Add(new AchievementEventCallback { AchievementID = achievement, EventID = simEvent });
                    if (isHarbor) harborEvents.Add(new AchievementHarborEventCallback { AchievementID = achievement, EventID = harborEvent });
                }
                else if (Enum.TryParse(parts[1], out stat))
                {
                    if (isSim) statEvents.Add(new StatEventCallback { AchievementID = stat, EventID = simEvent });
                    if (isHarbor) statHarborEvents.Add(new StatHarborEventCallback { AchievementID = stat, EventID = harborEvent });
                }
            }
            // The four lists become the manager's arrays, each empty if no method matched.
            achievements.EventCallbacks = events.ToArray();
            achievements.HarborEventCallbacks = harborEvents.ToArray();
            achievements.StatEventCallbacks = statEvents.ToArray();
            achievements.StatHarborEventCallbacks = statHarborEvents.ToArray();
            // Every whale kind's kill stat plus SharksKilled counts as a creature kill.
            // SharksKilled alone is also listed as a kill that is not a whale.
            achievements.CreatureKilledStatTypes = new[]
            {
                AchievementsManager.StatType.SpermWhalesKilled, AchievementsManager.StatType.BlueWhalesKilled,
                AchievementsManager.StatType.HumpbackWhalesKilled, AchievementsManager.StatType.GrayWhalesKilled,
                AchievementsManager.StatType.SouthernRightWhalesKilled, AchievementsManager.StatType.BowheadWhalesKilled,
                AchievementsManager.StatType.KillerWhalesKilled, AchievementsManager.StatType.NarwhalsKilled,
                AchievementsManager.StatType.SharksKilled,
            };
            achievements.NonWhalesKilledStatTypes = new[] { AchievementsManager.StatType.SharksKilled };
            return go;
        }

        /// <summary>
        /// The tutorial's steps, in order, as the scene held them: their names (which pick their
        /// handlers in TutorialItem), titles, descriptions and goals, from src/Data/Tutorial.
        /// </summary>
        static void MetaFillTutorial(TutorialManager tutorial)
        {
            // The columns are name, title, description and goals, and row 0 is the header.
            TextAsset table = Resources.Load<TextAsset>("Tutorial/TutorialItems");
            string[,] grid = table.text.SplitCsvGrid();
            var items = new List<TutorialItem>();
            for (int i = 1; i < grid.GetUpperBound(1); i++)
            {
                // A row with an empty name is a gap and adds no step.
                if (string.IsNullOrEmpty(grid[0, i]))
                    continue;
                // A missing goals cell is read as empty. Otherwise goals split on '|', so a cell
                // of two goals joined by '|' gives two goal texts, and an empty cell gives an
                // empty array.
                string goals = grid[3, i] ?? "";
                items.Add(new TutorialItem
                {
                    Name = grid[0, i],
                    Title = grid[1, i],
                    Description = grid[2, i],
                    GoalTexts = goals.Length == 0 ? new string[0] : goals.Split('|'),
                    Manager = tutorial,
                    UIPosition = new Vector2(6f, 2f),
                });
            }
            // Steps keep the table's row order, which is the order the tutorial runs them in.
            tutorial.Items = items.ToArray();
        }

        /// <summary>
        /// Builds a new entry each time, so no two bindings share one object.
        /// </summary>
        static HotkeyEntry MetaHotkey(OptionsDB.HotkeyEvent ev, KeyCode key)
        {
            return new HotkeyEntry { Hotkey = ev, Key = key };
        }

        /// <summary>
        /// The end event sits at the clip's full length, so its method runs only after the clip has
        /// played through. A 3 s clip, for example, calls its method at 3 s.
        /// </summary>
        static AnimationClip MetaClip(string name, float length, string endEvent)
        {
            var clip = new AnimationClip(name, length);
            clip.AddEvent(new AnimationEvent { time = length, functionName = endEvent });
            return clip;
        }

        /// <summary>
        /// A generic popup's two buttons: the first confirms, the second cancels; each closes the
        /// popup and calls back whoever opened it. The level-up popups open the captain's screen.
        /// </summary>
        static GenericPopup MetaPopup(GenericPopupManager.PopupType type, GenericPopupOnClickHandler handler)
        {
            // Each popup gets two fresh events, filled below according to its type. Listeners run
            // in the order they are added, so ClosePopup runs before each follow-up call.
            var popup = new GenericPopup { Type = type, Button1 = new UnityEvent(), Button2 = new UnityEvent() };
            switch (type)
            {
                // For the level-up prompts, confirm opens the captain's screen. Cancel resets the
                // level-up and unpauses.
                case GenericPopupManager.PopupType.CaptainMustLevelUp:
                case GenericPopupManager.PopupType.CaptainMustAssignPoints:
                    popup.Button1.AddPersistentCall(handler, "ClosePopup");
                    popup.Button1.AddPersistentCall(handler, "OpenCaptainGUI");
                    popup.Button2.AddPersistentCall(handler, "ClosePopup");
                    popup.Button2.AddPersistentCall(handler, "ResetCaptainLevelUp");
                    popup.Button2.AddPersistentCall(handler, "Unpause");
                    break;
                // When points are unassigned, confirm only closes. Cancel also resets the level-up
                // and refreshes the captain's screen.
                case GenericPopupManager.PopupType.CaptainLevelUpPointsUnassigned:
                    popup.Button1.AddPersistentCall(handler, "ClosePopup");
                    popup.Button2.AddPersistentCall(handler, "ClosePopup");
                    popup.Button2.AddPersistentCall(handler, "ResetCaptainLevelUp");
                    popup.Button2.AddPersistentCall(handler, "UpdateCaptainGUI");
                    break;
                // Ending the tutorial runs EndTutorial after closing.
                case GenericPopupManager.PopupType.EndTutorial:
                    popup.Button1.AddPersistentCall(handler, "ClosePopup");
                    popup.Button1.AddPersistentCall(handler, "EndTutorial");
                    // The tutorial's end is offered in the harbour too, which has no simulation to unpause.
                    popup.Button2.AddPersistentCall(handler, "ClosePopup");
                    break;
                // Every other type hands the click back to whoever opened the popup, through
                // FireButton1Callback or FireButton2Callback.
                default:
                    popup.Button1.AddPersistentCall(handler, "ClosePopup");
                    popup.Button1.AddPersistentCall(handler, "FireButton1Callback");
                    popup.Button2.AddPersistentCall(handler, "ClosePopup");
                    popup.Button2.AddPersistentCall(handler, "FireButton2Callback");
                    break;
            }
            return popup;
        }

        // ------------------------------------------------------------ MainMenu level

        static partial void BuildMainMenu()
        {
            // The persistent services are made first, if no earlier level made them.
            AddMetaStartObjects();
            var root = new GameObject("MainMenuScene");
            // The level's root stays inactive until every menu and the LevelBehaviour are in
            // place.
            root.SetActive(false);

            var registered = new List<GameObject>();
            // MetaBuildMenus adds to registered each object that must hear OnLevelLoaded.
            MetaBuildMenus(root, Scenes.MainMenu, registered);

            // The Level object is made after the menus, so it is the root's last child.
            GameObject levelGo = MetaChild(root, "Level", 0, 0);
            LevelBehaviour level = levelGo.AddComponent<LevelBehaviour>();
            level.levelType = LevelManager.LevelType.MainMenu;
            // The LevelBehaviour takes over the menus list, so the menus hear of the level through
            // it rather than through LevelManager.
            level.RegisteredToLevelLoaded.AddRange(registered);
            root.SetActive(true);
        }

        /// <summary>
        /// The menus other levels held: the in-game menu (hidden until the options key), load/save,
        /// options, generic popups, bug report, help popups, and game over in Navigation. They are
        /// announced by that level's LevelBehaviour (its builder adds it last), else by LevelManager.
        /// </summary>
        static partial void AddMetaOverlays(int level)
        {
            // Only Navigation and Harbor get overlays here. MainMenu builds the same menus itself
            // in BuildMainMenu.
            if (level != Scenes.Navigation && level != Scenes.Harbor)
                return;
            // The services must exist before the overlays, whichever level loads first.
            AddMetaStartObjects();
            var root = new GameObject("MetaOverlay");
            root.SetActive(false);
            var registered = new List<GameObject>();
            // Menus come first. The tutorial box and the game over screen look up the
            // GUISingletons and LoadSave children that MetaBuildMenus creates.
            MetaBuildMenus(root, level, registered);
            MetaBuildTutorialGUI(root, registered);
            // The game over screen, cutscenes, final credits and autosave are built for Navigation
            // only.
            if (level == Scenes.Navigation)
            {
                MetaBuildGameOver(root, registered);
                MetaBuildNavigationStory(root, registered);
            }
            // Layer and camera are set after every child exists, so none is missed.
            MetaOnGUILayer(root, level);
            root.SetActive(true);

            // This finds the level's active LevelBehaviour. With none, the overlays are left out
            // of every level-loaded list.
            LevelBehaviour levelBehaviour = UnityEngine.Object.FindObjectOfType<LevelBehaviour>();
            if (levelBehaviour != null)
            {
                levelBehaviour.RegisteredToLevelLoaded.AddRange(registered);
                // The level was already announced while its builder ran: these hear it now.
                foreach (GameObject go in registered)
                    if (go.activeInHierarchy) go.SendMessage("OnLevelLoaded", SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>
        /// The overlays stand on the layer of the level's GUI, which its ColliderManager ranks first
        /// and lets block what lies behind; at sea that is in front of the GUI camera.
        /// </summary>
        static void MetaOnGUILayer(GameObject root, int level)
        {
            // The layer depends on the level: NavUILayer at sea, HarborUILayer in the harbour.
            int layer = level == Scenes.Navigation ? NavUILayer : HarborUILayer;
            // The true argument includes inactive children, so hidden panels already carry the
            // layer when they are shown.
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
                t.gameObject.layer = layer;
            if (level != Scenes.Navigation)
                return;
            // The camera must draw exactly that one layer. If NavUILayer were 5, its cullingMask
            // would have to be 32, and a camera that draws that layer among others is not picked.
            Camera guiCamera = UnityEngine.Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.cullingMask == 1 << NavUILayer);
            // With no such camera, the overlays keep their place at the origin and keep looking
            // through Camera.main.
            if (guiCamera == null)
                return;
            // Moving the root carries every overlay child with it, because each child was placed
            // while the root sat at the origin.
            root.transform.position = NavGUIOrigin;
            // Every manager, hidden ones included, now looks through the GUI camera instead of the
            // Camera.main that MetaManager set.
            foreach (GUIManager manager in root.GetComponentsInChildren<GUIManager>(true))
                manager.Cameras = new List<Camera> { guiCamera };
        }

        /// <summary>The menus that the MainMenu level and the in-game overlays share.</summary>
        static void MetaBuildMenus(GameObject root, int level, List<GameObject> registered)
        {
            // The one flag that sets the main menu's items, traits, credits and character creation
            // apart from the in-game overlay.
            bool inMainMenu = level == Scenes.MainMenu;

            // GUI look.
            GameObject looks = MetaChild(root, "GUISingletons", 0, 0);
            MainMenuGUISingleton mainLook = looks.AddComponent<MainMenuGUISingleton>();
            mainLook.BackgroundColorActive = Color.white;
            mainLook.BackgroundColorInactive = Color.gray;
            mainLook.ItemTextColorActive = Color.red;
            mainLook.ItemTextColorInactive = Color.white;
            mainLook.ItemTextColorDisabled = Color.gray;
            mainLook.BugReportDefaultText = "Report a bug";
            mainLook.BugReportReportingText = "Reporting...";
            mainLook.BugReportDefaultTextColor = Color.white;
            mainLook.BugReportReportingTextColor = Color.yellow;
            CharacterCreationGUISingleton ccLook = looks.AddComponent<CharacterCreationGUISingleton>();
            ccLook.CaptainDefaultName = "";
            ccLook.PointsLeft = "Points left: {0}";
            ccLook.SelectedTextColor = Color.red;
            ccLook.UnselectedTextColor = Color.white;
            ccLook.InactiveTextColor = Color.gray;
            LoadSaveGUISingleton lsLook = looks.AddComponent<LoadSaveGUISingleton>();
            lsLook.NamePattern = "Captain {0}";
            lsLook.DatePattern = "Saved {0}";
            lsLook.PlaceTimePattern = "{0}, {1}";
            lsLook.QuickSaveSpecialText = "Quick save";
            lsLook.AutoSaveSpecialText = "Autosave";
            lsLook.IronmanSaveSpecialText = "Ironman";
            lsLook.TextColorIdle = Color.white;
            lsLook.TextColorHighlight = Color.red;
            lsLook.TextColorDisabled = Color.gray;
            GenericPopupGUISingleton popupLook = looks.AddComponent<GenericPopupGUISingleton>();
            popupLook.ButtonTextColorActive = Color.red;
            popupLook.ButtonTextColorInactive = Color.white;
            BugReportGUISingleton bugLook = looks.AddComponent<BugReportGUISingleton>();
            bugLook.EmptyStringDescription = "Click here and describe the problem";
            bugLook.EmptyStringColor = Color.gray;
            bugLook.DefaultStringColor = Color.white;
            bugLook.ActiveButtonTextColor = Color.red;
            bugLook.InactiveButtonTextColor = Color.white;
            looks.AddComponent<TutorialPopupGUISingleton>();
            if (inMainMenu)
            {
                // The trait look gets one entry per trait type, and only in the main menu, where
                // character creation is built.
                TraitGUISingleton traitLook = looks.AddComponent<TraitGUISingleton>();
                foreach (CrewTraitSpecsDB.CrewTraitType trait in Enum.GetValues(typeof(CrewTraitSpecsDB.CrewTraitType)))
                    traitLook.Elements.Add(new TraitGUIElements { Type = trait });
            }
            MainMenuOptionsGUISingleton optLook = looks.AddComponent<MainMenuOptionsGUISingleton>();
            // Active and inactive texts are parallel arrays by choice index (0 Yearly, 1 Monthly,
            // 2 None), in the same order as MetaOptionChoices' autosave buttons.
            optLook.AutosaveActiveTexts = new[] { "[Yearly]", "[Monthly]", "[None]" };
            optLook.AutosaveInactiveTexts = new[] { "Yearly", "Monthly", "None" };
            optLook.OnOffActiveTexts = new[] { "[On]", "[Off]" };
            optLook.OnOffInactiveTexts = new[] { "On", "Off" };
            // A format string with two slots. Filled with 1920 and 1080, it reads "1920 x 1080".
            optLook.ResolutionText = "{0} x {1}";
            optLook.HotkeyActiveTextColor = Color.red;
            optLook.HotkeyInactiveTextColor = Color.white;

            // Keyboard and text editing (captain's name, bug description).
            EditableTextManager editable = EditableTextOn(MetaChild(root, "Keyboard", 0, 0), 10);
            KeyboardInputManager keyboard = editable.KeyboardManager;
            TextSizeHelper sizeHelper = editable.TxtSizeHelper;

            // Generic popup.
            GameObject popupGo = MetaChild(root, "GenericPopup", 0, 0);
            // Every popup part below points at this manager. The parts' indices tell the two
            // buttons apart.
            GenericPopupGUIManager popupGUI = MetaManager<GenericPopupGUIManager>(popupGo);
            GameObject popupBack = MetaChild(popupGo, "PopupBackground", 0, 0);
            popupBack.AddComponent<SpriteRenderer>();
            GameObject popupWin = MetaChild(popupGo, "PopupWindow", 0, 0);
            // Index 0 button and text sit on the left at x -2, and index 1 on the right at x 2.
            // Each button's text is 0.6 below its button.
            MetaGui<GenericPopupTextGUIComponent>(popupWin, "PopupTitle", popupGUI, GenericPopupGUIManager.PopupGUIType.Title, 0, 0, 2.5f, "");
            MetaGui<GenericPopupTextGUIComponent>(popupWin, "PopupDescription", popupGUI, GenericPopupGUIManager.PopupGUIType.Description, 0, 0, 1.5f, "");
            MetaGui<GenericPopupButtonGUIComponent>(popupWin, "PopupButton1", popupGUI, GenericPopupGUIManager.PopupGUIType.Button, 0, -2f, -1f, null);
            MetaGui<GenericPopupTextGUIComponent>(popupWin, "PopupButton1Text", popupGUI, GenericPopupGUIManager.PopupGUIType.ButtonText, 0, -2f, -1.6f, "");
            MetaGui<GenericPopupButtonGUIComponent>(popupWin, "PopupButton2", popupGUI, GenericPopupGUIManager.PopupGUIType.Button, 1, 2f, -1f, null);
            MetaGui<GenericPopupTextGUIComponent>(popupWin, "PopupButton2Text", popupGUI, GenericPopupGUIManager.PopupGUIType.ButtonText, 1, 2f, -1.6f, "");
            // The window and its background start hidden. The manager holds both objects so it can
            // show them when a popup opens.
            popupGUI.GUIObject = popupWin;
            popupGUI.GUIBackgroundObject = popupBack;
            popupWin.SetActive(false);
            popupBack.SetActive(false);
            registered.Add(popupGo);

            // Help popups.
            GameObject helpGo = MetaChild(root, "TutorialPopup", 0, 0);
            TutorialPopupManager help = helpGo.AddComponent<TutorialPopupManager>();
            // The help pages are loaded before the GUI manager is added, so both are ready when
            // the root wakes.
            MetaFillHelp(help);
            TutorialPopupGUIManager helpGUI = MetaManager<TutorialPopupGUIManager>(helpGo);
            GameObject helpWin = MetaChild(helpGo, "HelpWindow", 0, 0);
            MetaGui<TutorialPopupTextGUIComponent>(helpWin, "HelpTitle", helpGUI, TutorialPopupGUIManager.TutorialPopupGUIType.Title, 0, 0, 3f, "");
            MetaGui<TutorialPopupTextGUIComponent>(helpWin, "HelpSubtitle", helpGUI, TutorialPopupGUIManager.TutorialPopupGUIType.Subtitle, 0, 0, 2.4f, "");
            MetaGui<TutorialPopupTextGUIComponent>(helpWin, "HelpDescription", helpGUI, TutorialPopupGUIManager.TutorialPopupGUIType.Description, 0, 0, 1.5f, "");
            // Each of Previous, Next and Close has a button, its sprite 0.6 lower and its text 1
            // lower, at x -3, 3 and 0.
            MetaGui<TutorialPopupButtonGUIComponent>(helpWin, "HelpPrev", helpGUI, TutorialPopupGUIManager.TutorialPopupGUIType.PrevButton, 0, -3f, -2f, null);
            MetaGui<TutorialPopupSpriteGUIComponent>(helpWin, "HelpPrevSprite", helpGUI, TutorialPopupGUIManager.TutorialPopupGUIType.PrevSprite, 0, -3f, -2.6f, null);
            MetaGui<TutorialPopupTextGUIComponent>(helpWin, "HelpPrevText", helpGUI, TutorialPopupGUIManager.TutorialPopupGUIType.PrevText, 0, -3f, -3f, "Previous");
            MetaGui<TutorialPopupButtonGUIComponent>(helpWin, "HelpNext", helpGUI, TutorialPopupGUIManager.TutorialPopupGUIType.NextButton, 0, 3f, -2f, null);
            MetaGui<TutorialPopupSpriteGUIComponent>(helpWin, "HelpNextSprite", helpGUI, TutorialPopupGUIManager.TutorialPopupGUIType.NextSprite, 0, 3f, -2.6f, null);
            MetaGui<TutorialPopupTextGUIComponent>(helpWin, "HelpNextText", helpGUI, TutorialPopupGUIManager.TutorialPopupGUIType.NextText, 0, 3f, -3f, "Next");
            MetaGui<TutorialPopupButtonGUIComponent>(helpWin, "HelpClose", helpGUI, TutorialPopupGUIManager.TutorialPopupGUIType.CloseButton, 0, 0, -2f, null);
            MetaGui<TutorialPopupSpriteGUIComponent>(helpWin, "HelpCloseSprite", helpGUI, TutorialPopupGUIManager.TutorialPopupGUIType.CloseSprite, 0, 0, -2.6f, null);
            MetaGui<TutorialPopupTextGUIComponent>(helpWin, "HelpCloseText", helpGUI, TutorialPopupGUIManager.TutorialPopupGUIType.CloseText, 0, 0, -3f, "Close");
            // The whole help window is the one object the manager shows and hides.
            helpGUI.GuiObjects = new[] { helpWin };
            helpWin.SetActive(false);
            registered.Add(helpGo);

            // Main menu (in other levels the in-game menu, hidden until the options key).
            GameObject menuGo = MetaChild(root, "MainMenu", 0, 0);
            MainMenuGUIManager menu = MetaManager<MainMenuGUIManager>(menuGo);
            GameObject menuPanel = MetaChild(menuGo, "MenuPanel", 0, 0);
            MetaGui<MainMenuSpriteGUIComponent>(menuPanel, "MenuBackground", menu, MainMenuGUIManager.MainMenuGUIType.Background, 0, 0, 0, null);
            GameObject highlight = MetaChild(menuPanel, "ItemHighlight", 0, 0);
            highlight.AddComponent<SpriteRenderer>();
            menu.ItemHighlightObject = highlight;
            // items and handlers are parallel arrays: item i's click calls handlers[i] on the
            // menu. The UI indices mark the items that get tooltips or special handling.
            string[] items;
            string[] handlers;
            if (inMainMenu)
            {
                items = new[] { "New Game", "Load Game", "Options", "Credits", "Quit" };
                handlers = new[] { "OnNewGameClick", "OnLoadGameClick", "OnOptionsClick", "OnCreditsClick", "OnQuitClick" };
                // In the main menu only the load and quit indices are set here. Save and back keep
                // whatever values the manager already holds.
                menu.LoadUIIndex = 1;
                menu.QuitUIIndex = 4;
            }
            else
            {
                items = new[] { "Resume", "Save Game", "Load Game", "Options", "Main Menu", "Quit" };
                handlers = new[] { "OnResumeClick", "OnSaveGameClick", "OnLoadGameClick", "OnOptionsClick", "OnMainMenuClick", "OnQuitClick" };
                menu.SaveUIIndex = 1;
                menu.LoadUIIndex = 2;
                menu.BackUIIndex = 4;
                menu.QuitUIIndex = 5;
            }
            menu.NormalModeMenuItemTitles = items;
            // Clone gives the ironman titles their own array, so renaming index 4 in-game (Main
            // Menu becomes Save and Exit) leaves the normal titles unchanged.
            menu.IronmanModeMenuItemTitles = (string[])items.Clone();
            if (!inMainMenu)
                menu.IronmanModeMenuItemTitles[4] = "Save and Exit";
            menu.ItemFunctions = new UnityEvent[items.Length];
            menu.TooltipFunctions = new UnityEvent[items.Length];
            // Buttons stand at x -6, stepping down 1.1 from y 3, so item 0 is at 3 and item 4 at
            // -1.4. Each item's text is a child at the same spot.
            for (int i = 0; i < items.Length; i++)
            {
                // Spaces are dropped from object names, so Load Game becomes LoadGame.
                string name = items[i].Replace(" ", "");
                GameObject item = MetaGui<MainMenuButtonGUIComponent>(menuPanel, name, menu, MainMenuGUIManager.MainMenuGUIType.MenuItemButton, i, -6f, 3f - i * 1.1f, null).gameObject;
                MetaGui<MainMenuTextGUIComponent>(item, name + "Text", menu, MainMenuGUIManager.MainMenuGUIType.MenuItemText, i, -6f, 3f - i * 1.1f, items[i]);
                menu.ItemFunctions[i] = new UnityEvent();
                menu.ItemFunctions[i].AddPersistentCall(menu, handlers[i]);
                menu.TooltipFunctions[i] = new UnityEvent();
                // Only the save, load and back-to-menu items get a tooltip call. The others keep
                // an empty event.
                if (i == menu.SaveUIIndex) menu.TooltipFunctions[i].AddPersistentCall(menu, "SaveTooltip");
                else if (i == menu.LoadUIIndex) menu.TooltipFunctions[i].AddPersistentCall(menu, "LoadTooltip");
                else if (i == menu.BackUIIndex) menu.TooltipFunctions[i].AddPersistentCall(menu, "BackToMenuTooltip");
            }
            // The bug report and help buttons are built in every level. Each button and its sprite
            // share one spot, with the bug report text 0.5 below.
            MetaGui<MainMenuButtonGUIComponent>(menuPanel, "BugReportButton", menu, MainMenuGUIManager.MainMenuGUIType.BugReportButton, 0, 7f, -4.5f, null);
            MetaGui<MainMenuSpriteGUIComponent>(menuPanel, "BugReportSprite", menu, MainMenuGUIManager.MainMenuGUIType.BugReportSprite, 0, 7f, -4.5f, null);
            MetaGui<MainMenuTextGUIComponent>(menuPanel, "BugReportText", menu, MainMenuGUIManager.MainMenuGUIType.BugReportText, 0, 7f, -5f, "Report a bug");
            MetaGui<MainMenuButtonGUIComponent>(menuPanel, "HelpButton", menu, MainMenuGUIManager.MainMenuGUIType.HelpButton, 0, 8.8f, 4.6f, null);
            MetaGui<MainMenuSpriteGUIComponent>(menuPanel, "HelpSprite", menu, MainMenuGUIManager.MainMenuGUIType.HelpSprite, 0, 8.8f, 4.6f, null);
            // The blink sits at the bug report button's spot and starts hidden. The bug report
            // manager gets the same object further down.
            GameObject bugBlink = MetaChild(menuPanel, "BugFeedbackBlink", 7f, -4.5f);
            bugBlink.AddComponent<SpriteRenderer>();
            bugBlink.SetActive(false);
            menu.BugFeedbackBlink = bugBlink;
            // In-game the panel starts hidden, so the menu appears only when it is opened. In the
            // main menu it is visible at once.
            menu.GUIObjects = new[] { menuPanel };
            if (!inMainMenu)
                menuPanel.SetActive(false);
            // The whole menu object, not just its panel, is registered for the level-loaded
            // notice.
            registered.Add(menuGo);

            // Credits (MainMenu level only): the back button closes them.
            CreditsManager credits = null;
            // Credits exist only in the main menu. In other levels, credits stays null and
            // menu.Credits is left unset.
            if (inMainMenu)
            {
                GameObject creditsGo = MetaChild(root, "Credits", 0, 0);
                credits = creditsGo.AddComponent<CreditsManager>();
                credits.MainMenu = menu;
                credits.StartCreditsTrigger = "StartCredits";
                credits.AnimationEndState = "CreditsEnd";
                // The StartCredits trigger goes from any state to Credits, whose 20 s clip calls
                // OnCreditsFinished at its end. No transition leads into CreditsEnd here; its name
                // is given as the manager's AnimationEndState.
                var creditsController = new RuntimeAnimatorController();
                creditsController.AddState(0, "Idle", null);
                creditsController.AddState(0, "Credits", MetaClip("Credits", 20f, "OnCreditsFinished"));
                creditsController.AddState(0, "CreditsEnd", null);
                creditsController.AddTransition(0, null, "StartCredits", "Credits");
                credits.creditsAnimator = creditsGo.AddComponent<Animator>();
                credits.creditsAnimator.runtimeAnimatorController = creditsController;
                // The trigger component sits beside the Animator, so the clip's OnCreditsFinished
                // event reaches it, and it points back at the credits manager.
                creditsGo.AddComponent<MainMenuCreditsAnimationTriggers>().CreditsMan = credits;
                GameObject creditsPanel = MetaChild(creditsGo, "CreditsPanel", 0, 0);
                MetaText(creditsPanel, "CreditsText", 0, 2f, "Credits");
                // The credits' back button is driven through the main menu's manager, as its
                // BackButton type.
                MetaGui<MainMenuButtonGUIComponent>(creditsPanel, "CreditsBack", menu, MainMenuGUIManager.MainMenuGUIType.BackButton, 0, 0, -4f, null);
                MetaGui<MainMenuSpriteGUIComponent>(creditsPanel, "CreditsBackSprite", menu, MainMenuGUIManager.MainMenuGUIType.BackSprite, 0, 0, -4f, null);
                MetaGui<MainMenuTextGUIComponent>(creditsPanel, "CreditsBackText", menu, MainMenuGUIManager.MainMenuGUIType.BackText, 0, 0, -4.5f, "Back");
                credits.Objects = new[] { creditsPanel };
                creditsPanel.SetActive(false);
                menu.Credits = credits;
            }

            // Load and save.
            GameObject lsGo = MetaChild(root, "LoadSave", 0, 0);
            LoadSaveGUIManager loadSave = MetaManager<LoadSaveGUIManager>(lsGo);
            GameObject lsPanel = MetaChild(lsGo, "LoadSavePanel", 0, 0);
            // There are four slots. Slot i sits at y 3 - 1.5i (3, 1.5, 0, -1.5), with its texts
            // 0.3 above and below and its Delete button at x 3.
            loadSave.MaxSlotsOnScreen = 4;
            for (int i = 0; i < loadSave.MaxSlotsOnScreen; i++)
            {
                float y = 3f - i * 1.5f;
                GameObject slot = MetaGui<LoadSaveButtonGUIComponent>(lsPanel, "Slot" + i, loadSave, LoadSaveGUIManager.LoadSaveGUIType.SlotButton, i, -1f, y, "").gameObject;
                MetaGui<LoadSaveTextGUIComponent>(slot, "Slot" + i + "Name", loadSave, LoadSaveGUIManager.LoadSaveGUIType.Name, i, -3f, y + 0.3f, "");
                MetaGui<LoadSaveTextGUIComponent>(slot, "Slot" + i + "Level", loadSave, LoadSaveGUIManager.LoadSaveGUIType.Level, i, -4.5f, y + 0.3f, "");
                MetaGui<LoadSaveTextGUIComponent>(slot, "Slot" + i + "Date", loadSave, LoadSaveGUIManager.LoadSaveGUIType.SaveDate, i, 0f, y + 0.3f, "");
                MetaGui<LoadSaveTextGUIComponent>(slot, "Slot" + i + "Place", loadSave, LoadSaveGUIManager.LoadSaveGUIType.PlaceTime, i, -3f, y - 0.3f, "");
                MetaGui<LoadSaveTextGUIComponent>(slot, "Slot" + i + "Special", loadSave, LoadSaveGUIManager.LoadSaveGUIType.SpecialSave, i, 0f, y - 0.3f, "");
                MetaGui<LoadSaveButtonGUIComponent>(lsPanel, "Delete" + i, loadSave, LoadSaveGUIManager.LoadSaveGUIType.DeleteButton, i, 3f, y, "Delete");
            }
            // The two scroll buttons share one type: index 0 scrolls up and index 1 scrolls down.
            MetaGui<LoadSaveButtonGUIComponent>(lsPanel, "ScrollUp", loadSave, LoadSaveGUIManager.LoadSaveGUIType.ScrollButton, 0, 5f, 3f, "Up");
            MetaGui<LoadSaveButtonGUIComponent>(lsPanel, "ScrollDown", loadSave, LoadSaveGUIManager.LoadSaveGUIType.ScrollButton, 1, 5f, -2f, "Down");
            MetaGui<LoadSaveButtonGUIComponent>(lsPanel, "LoadButton", loadSave, LoadSaveGUIManager.LoadSaveGUIType.LoadButton, 0, -3f, -4f, "Load");
            MetaGui<LoadSaveButtonGUIComponent>(lsPanel, "SaveButton", loadSave, LoadSaveGUIManager.LoadSaveGUIType.SaveButton, 0, -3f, -4f, "Save");
            MetaGui<LoadSaveButtonGUIComponent>(lsPanel, "NewSaveButton", loadSave, LoadSaveGUIManager.LoadSaveGUIType.NewSaveButton, 0, 0f, -4f, "New save");
            MetaGui<LoadSaveButtonGUIComponent>(lsPanel, "CloseLoadSave", loadSave, LoadSaveGUIManager.LoadSaveGUIType.CloseButton, 0, 3f, -4f, "Close");
            // The saved notice starts hidden. Its handler's Action calls Action_AppearForSeconds
            // with the argument 2.
            GameObject savedText = MetaText(lsGo, "GameSavedText", 0, 4.5f, "Game saved");
            savedText.SetActive(false);
            TextEffectHandler saved = lsGo.AddComponent<TextEffectHandler>();
            saved.TextRoot = savedText;
            saved.Action = new UnityEvent();
            saved.Action.AddPersistentCall(saved, "Action_AppearForSeconds", 2f);
            loadSave.GameSavedHandler = saved;
            loadSave.GUIObjects = new[] { lsPanel };
            // Load/save refers back to the main menu and to the generic popup manager built above,
            // so those must be made first.
            loadSave.MainMenuGUI = menu;
            loadSave.PopupManager = popupGUI;
            lsPanel.SetActive(false);
            registered.Add(lsGo);

            // Options.
            GameObject optGo = MetaChild(root, "OptionsMenu", 0, 0);
            MainMenuOptionsGUIManager options = MetaManager<MainMenuOptionsGUIManager>(optGo);
            GameObject optPanel = MetaChild(optGo, "OptionsPanel", 0, 0);
            // MetaOptionsRows builds every row of the panel: choices, volume rows, hotkeys and the
            // bottom buttons.
            MetaOptionsRows(optPanel, options);
            options.GUIObjects = new[] { optPanel };
            options.MainMenuGUI = menu;
            // Action and CameraPan may be bound only to mouse keys, and the other default commands
            // only to keyboard keys. The two lists together cover every command in the default
            // bindings.
            options.OnlyMouseEvents = new[] { OptionsDB.HotkeyEvent.Action, OptionsDB.HotkeyEvent.CameraPan };
            options.OnlyKeyboardEvents = new[] { OptionsDB.HotkeyEvent.Pause, OptionsDB.HotkeyEvent.QuickSave, OptionsDB.HotkeyEvent.QuickLoad, OptionsDB.HotkeyEvent.OptionsMenu, OptionsDB.HotkeyEvent.Captain, OptionsDB.HotkeyEvent.Ship, OptionsDB.HotkeyEvent.Journal };
            optPanel.SetActive(false);
            registered.Add(optGo);
            // A QuickSaveManager is added only in play levels, and only if none exists yet. It
            // goes on the options object.
            if (UnityEngine.Object.FindObjectOfType<QuickSaveManager>() == null && !inMainMenu)
                MetaQuickSave(optGo);

            // Bug report.
            GameObject bugGo = MetaChild(root, "BugReport", 0, 0);
            BugReportGUIManager bug = MetaManager<BugReportGUIManager>(bugGo);
            GameObject bugPanel = MetaChild(bugGo, "BugReportPanel", 0, 0);
            MetaGui<BugReportButtonGUIComponent>(bugPanel, "BugCheck", bug, BugReportGUIManager.BugReportGUIType.BugFeedbackButton, 0, -3f, 3f, null);
            MetaGui<BugReportSpriteGUIComponent>(bugPanel, "BugCheckBox", bug, BugReportGUIManager.BugReportGUIType.BugFeedbackCheckBox, 0, -3f, 3f, null);
            MetaText(bugPanel, "BugLabel", -2f, 3f, "Bug");
            MetaGui<BugReportButtonGUIComponent>(bugPanel, "FeedbackCheck", bug, BugReportGUIManager.BugReportGUIType.BugFeedbackButton, 1, 1f, 3f, null);
            MetaGui<BugReportSpriteGUIComponent>(bugPanel, "FeedbackCheckBox", bug, BugReportGUIManager.BugReportGUIType.BugFeedbackCheckBox, 1, 1f, 3f, null);
            MetaText(bugPanel, "FeedbackLabel", 2f, 3f, "Feedback");
            // The description's box comes first on its text's object, which is hidden with the panel
            // and passes the typed keys (OnKeyStroke) on to the manager.
            BugReportButtonGUIComponent box = MetaGui<BugReportButtonGUIComponent>(bugPanel, "Description", bug, BugReportGUIManager.BugReportGUIType.DescriptionTextBox, 0, -4.5f, 4.7f, "");
            // The description's collider is widened to 6 by 0.6, so the whole description line can
            // be clicked.
            box.GetComponent<BoxCollider2D>().size = new Vector2(6f, 0.6f);
            // The text component shares the box's object and points at it, so typing and display
            // use one object.
            BugReportTextGUIComponent desc = box.gameObject.AddComponent<BugReportTextGUIComponent>();
            desc.Manager = bug;
            desc.GUIType = BugReportGUIManager.BugReportGUIType.Description;
            desc.UITextObject = box.gameObject;
            MetaGui<BugReportButtonGUIComponent>(bugPanel, "AnonymousCheck", bug, BugReportGUIManager.BugReportGUIType.AnonymousButton, 0, -3f, -2f, null);
            MetaGui<BugReportSpriteGUIComponent>(bugPanel, "AnonymousCheckBox", bug, BugReportGUIManager.BugReportGUIType.AnonymousCheckBox, 0, -3f, -2f, null);
            MetaText(bugPanel, "AnonymousLabel", -2f, -2f, "Anonymous");
            MetaGui<BugReportButtonGUIComponent>(bugPanel, "CancelReport", bug, BugReportGUIManager.BugReportGUIType.CancelButton, 0, -2f, -4f, null);
            MetaGui<BugReportSpriteGUIComponent>(bugPanel, "CancelReportSprite", bug, BugReportGUIManager.BugReportGUIType.CancelSprite, 0, -2f, -4f, null);
            MetaGui<BugReportTextGUIComponent>(bugPanel, "CancelReportText", bug, BugReportGUIManager.BugReportGUIType.CancelText, 0, -2f, -4.5f, "Cancel");
            MetaGui<BugReportButtonGUIComponent>(bugPanel, "SendReport", bug, BugReportGUIManager.BugReportGUIType.ReportButton, 0, 2f, -4f, null);
            MetaGui<BugReportSpriteGUIComponent>(bugPanel, "SendReportSprite", bug, BugReportGUIManager.BugReportGUIType.ReportSprite, 0, 2f, -4f, null);
            MetaGui<BugReportTextGUIComponent>(bugPanel, "SendReportText", bug, BugReportGUIManager.BugReportGUIType.ReportText, 0, 2f, -4.5f, "Report");
            GameObject wait = MetaText(bugGo, "PleaseWait", 0, -5f, "Please wait...");
            wait.SetActive(false);
            bug.GUIObjects = new[] { bugPanel };
            bug.MainMenuGUI = menu;
            bug.TxtSizeHelper = sizeHelper;
            bug.PleaseWaitText = wait;
            // This is the text mesh MetaGui put on the box's object, since it was given the
            // non-null text "".
            bug.DescriptionTextMesh = desc.UITextObject.GetComponent<TextMesh>();
            bug.ToHide = new List<GameObject> { bugPanel };
            bug.EditableText = editable;
            bug.BugFeedbackBlink = bugBlink;
            // Blink objects are assigned by field name. Each name must match a public field of
            // BugReportGUIManager, or GetField returns null and SetValue throws.
            foreach (string blinkName in new[] { "DescriptionBlink", "AnonymousBlink", "ReportBlink" })
            {
                GameObject blink = MetaChild(bugPanel, blinkName, 0, 0);
                blink.SetActive(false);
                typeof(BugReportGUIManager).GetField(blinkName).SetValue(bug, blink);
            }
            bugPanel.SetActive(false);
            // The keyboard object is switched on after the bug report holds its references. It
            // sits under the still inactive root, so it wakes only with the root.
            editable.gameObject.SetActive(true);
            registered.Add(bugGo);

            // The menu's links to the other screens are set only after all of them exist.
            menu.OptionsGUI = options;
            menu.LoadGUI = loadSave;
            menu.PopupManager = popupGUI;
            menu.BugReportGui = bug;

            // Music, the info box and character creation are built in the main menu only. Play
            // levels get MetaSetInGameMenuParts instead.
            if (inMainMenu)
            {
                // Music, the info box and character creation.
                GameObject musicGo = MetaChild(root, "MainMenuMusic", 0, 0);
                MainMenuMusicController music = musicGo.AddComponent<MainMenuMusicController>();
                // The music controller gets one AudioSource, on its own object.
                music.AudioSources.Add(musicGo.AddComponent<AudioSource>());

                GameObject infoGo = MetaChild(root, "InfoBox", 0, 0);
                InfoBoxGUIManager info = MetaManager<InfoBoxGUIManager>(infoGo);
                GameObject infoPanel = MetaChild(infoGo, "InfoBoxPanel", 0, 0);
                // The release notes' text lives in the hidden panel, while the version text sits
                // on the info object itself at the lower right.
                info.ReleaseNotesText = MetaText(infoPanel, "ReleaseNotes", 0, 2f, "").GetComponent<TextMesh>();
                MetaGui<InfoBoxButtonGUIComponent>(infoPanel, "CloseReleaseNotes", info, InfoBoxGUIManager.InfoBoxGUIType.CloseButton, 0, 0f, -2f, "Close");
                info.VersionText = MetaText(infoGo, "VersionText", 7.5f, -5.2f, "").GetComponent<TextMesh>();
                info.GUIObjects = new[] { infoPanel };
                info.MainMenuGUI = menu;
                infoPanel.SetActive(false);
                registered.Add(infoGo);

                GameObject ccGo = MetaChild(root, "CharacterCreation", 0, 0);
                // Character creation refers to the keyboard, main menu, info box, music and
                // editable text, all of which are built above.
                CharacterCreationGUIManager cc = MetaManager<CharacterCreationGUIManager>(ccGo);
                GameObject ccPanel = MetaChild(ccGo, "CharacterCreationPanel", 0, 0);
                MetaCharacterCreation(ccPanel, cc);
                cc.GUIObjects = new[] { ccPanel };
                cc.KeyboardManager = keyboard;
                cc.MainMenuGUI = menu;
                cc.InfoBoxGUI = info;
                cc.MainMenuMusic = music;
                cc.EditableText = editable;
                // The name text is found by child name, so it must match the CaptainName object
                // that MetaCharacterCreation creates.
                cc.CaptainNameTextMesh = ccPanel.transform.Find("CaptainName").GetComponent<TextMesh>();
                ccPanel.SetActive(false);
                menu.CharacterCreationGUI = cc;
                registered.Add(ccGo);
            }
            else
            {
                // Play levels link the in-game menu to the other parts' screens.
                MetaSetInGameMenuParts(menu);
            }
        }

        /// <summary>The other parts' screens that the in-game menu looks at (set where those parts compile).</summary>
        static partial void MetaSetInGameMenuParts(MainMenuGUIManager menu);

        /// <summary>
        /// The save manager is looked up now. It is null if no SwitchPhaseManager exists yet.
        /// </summary>
        static void MetaQuickSave(GameObject go)
        {
            go.AddComponent<QuickSaveManager>().SaveManager = UnityEngine.Object.FindObjectOfType<SwitchPhaseManager>();
        }

        static void MetaCharacterCreation(GameObject panel, CharacterCreationGUIManager cc)
        {
            // The name's button sits on the manager's own object: the keyboard sends the typed keys
            // (OnKeyStroke) to the object being edited.
            MetaGui<CharacterCreationTextGUIComponent>(panel, "CaptainName", cc, CharacterCreationGUIManager.CharacterCreationGUIType.CaptainName, 0, 3f, 4.8f, "");
            // The collider is 4 by 0.6, centred on (3, 4.8) over the name's text, though the
            // component itself sits on cc's object.
            MetaGuiOn<CharacterCreationButtonGUIComponent>(cc.gameObject, cc, CharacterCreationGUIManager.CharacterCreationGUIType.CaptainNameButton, 0, new Vector2(3f, 4.8f), new Vector2(4f, 0.6f));
            // Only the first four skill names get rows. Row i sits at y 2.5 - i: 2.5, 1.5, 0.5 and
            // -0.5.
            string[] skills = Enum.GetNames(typeof(CrewClassDB.WorkingSkillType));
            for (int i = 0; i < skills.Length && i < 4; i++)
            {
                float y = 2.5f - i * 1f;
                MetaText(panel, "Skill" + skills[i] + "Label", -4f, y, skills[i]);
                MetaGui<CharacterCreationTextGUIComponent>(panel, "Skill" + skills[i] + "Value", cc, CharacterCreationGUIManager.CharacterCreationGUIType.WorkingSkillValue, i, -1f, y, "");
                MetaGui<CharacterCreationSpriteGUIComponent>(panel, "Skill" + skills[i] + "UpSprite", cc, CharacterCreationGUIManager.CharacterCreationGUIType.WorkingSkillUp, i, 0.5f, y, null);
                // The up and down buttons get 0.8 square colliders in place of the default 2 by
                // 0.6.
                MetaGui<CharacterCreationButtonGUIComponent>(panel, "Skill" + skills[i] + "Up", cc, CharacterCreationGUIManager.CharacterCreationGUIType.WorkingSkillUpButton, i, 0.5f, y, null)
                    .GetComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
                MetaGui<CharacterCreationSpriteGUIComponent>(panel, "Skill" + skills[i] + "DownSprite", cc, CharacterCreationGUIManager.CharacterCreationGUIType.WorkingSkillDown, i, -2.5f, y, null);
                MetaGui<CharacterCreationButtonGUIComponent>(panel, "Skill" + skills[i] + "Down", cc, CharacterCreationGUIManager.CharacterCreationGUIType.WorkingSkillDownButton, i, -2.5f, y, null)
                    .GetComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
            }
            MetaGui<CharacterCreationTextGUIComponent>(panel, "PointsLeft", cc, CharacterCreationGUIManager.CharacterCreationGUIType.WorkingSkillPointsLeft, 0, -1f, -1.5f, "");

            // The selected trait's icon and its button share one spot, at (5, 3.9).
            MetaGui<CharacterCreationSpriteGUIComponent>(panel, "SelectedTraitIcon", cc, CharacterCreationGUIManager.CharacterCreationGUIType.SelectedTraitIcon, 0, 5f, 3.9f, null);
            MetaGui<CharacterCreationButtonGUIComponent>(panel, "SelectedTrait", cc, CharacterCreationGUIManager.CharacterCreationGUIType.SelectedTraitButton, 0, 5f, 3.9f, null);

            // Each check box is a sprite plus a button at one spot, with its label 1 to the right.
            // Ironman sits 0.8 below Tutorial.
            MetaGui<CharacterCreationSpriteGUIComponent>(panel, "TutorialCheckBox", cc, CharacterCreationGUIManager.CharacterCreationGUIType.TutorialCheckBoxSprite, 0, -5f, -3f, null);
            MetaGui<CharacterCreationButtonGUIComponent>(panel, "Tutorial", cc, CharacterCreationGUIManager.CharacterCreationGUIType.TutorialCheckBoxButton, 0, -5f, -3f, null);
            MetaText(panel, "TutorialLabel", -4f, -3f, "Tutorial");
            MetaGui<CharacterCreationSpriteGUIComponent>(panel, "IronmanCheckBox", cc, CharacterCreationGUIManager.CharacterCreationGUIType.IronmanCheckBoxSprite, 0, -5f, -3.8f, null);
            MetaGui<CharacterCreationButtonGUIComponent>(panel, "Ironman", cc, CharacterCreationGUIManager.CharacterCreationGUIType.IronmanCheckBoxButton, 0, -5f, -3.8f, null);
            MetaText(panel, "IronmanLabel", -4f, -3.8f, "Ironman");

            // Play and the way back to the menu each pair a back sprite with a button. Their texts
            // sit 0.5 lower.
            MetaGui<CharacterCreationSpriteGUIComponent>(panel, "PlayBack", cc, CharacterCreationGUIManager.CharacterCreationGUIType.PlayBack, 0, 5f, -4f, null);
            MetaGui<CharacterCreationButtonGUIComponent>(panel, "Play", cc, CharacterCreationGUIManager.CharacterCreationGUIType.PlayButton, 0, 5f, -4f, null);
            MetaGui<CharacterCreationTextGUIComponent>(panel, "PlayText", cc, CharacterCreationGUIManager.CharacterCreationGUIType.PlayText, 0, 5f, -4.5f, "Play");
            MetaGui<CharacterCreationSpriteGUIComponent>(panel, "MenuBack", cc, CharacterCreationGUIManager.CharacterCreationGUIType.MenuBack, 0, 1f, -4f, null);
            MetaGui<CharacterCreationButtonGUIComponent>(panel, "BackToMenu", cc, CharacterCreationGUIManager.CharacterCreationGUIType.MenuButton, 0, 1f, -4f, null);
            MetaText(panel, "BackToMenuText", 1f, -4.5f, "Menu");

            // The trait popup: one button per trait that character creation offers (TraitsPopup
            // hides the popup's objects while no trait is being picked).
            GameObject traitPopup = MetaGui<CharacterCreationSpriteGUIComponent>(panel, "TraitsPopup", cc, CharacterCreationGUIManager.CharacterCreationGUIType.TraitsPopup, 0, 0, 0, null).gameObject;
            // index counts only offered traits, so their UI indices run 0, 1, 2 without gaps.
            int index = 0;
            foreach (CrewTraitSpecsDB.CrewTraitType trait in Enum.GetValues(typeof(CrewTraitSpecsDB.CrewTraitType)))
            {
                if (!CrewTraitSpecsDB.IsTraitInCharacterCreation(trait))
                    continue;
                // Traits are laid out six to a row, 2.4 apart from x -6, with rows 1 apart from y
                // 3.2. Index 7, for example, sits at x -3.6, y 2.2.
                float x = -6f + (index % 6) * 2.4f, y = 3.2f - (index / 6) * 1f;
                MetaGui<CharacterCreationSpriteGUIComponent>(traitPopup, "TraitIcon" + index, cc, CharacterCreationGUIManager.CharacterCreationGUIType.TraitsPopupTraitIcon, index, x, y, null);
                MetaGui<CharacterCreationButtonGUIComponent>(traitPopup, "Trait" + index, cc, CharacterCreationGUIManager.CharacterCreationGUIType.TraitsPopupTraitButton, index, x, y, null)
                    .GetComponent<BoxCollider2D>().size = new Vector2(2f, 0.8f);
                index++;
            }
            // The title, description and assign/close controls are children of the popup, so they
            // hide along with it.
            MetaGui<CharacterCreationTextGUIComponent>(traitPopup, "TraitTitle", cc, CharacterCreationGUIManager.CharacterCreationGUIType.TraitsPopupTraitTitle, 0, 0, -1.8f, "");
            MetaGui<CharacterCreationTextGUIComponent>(traitPopup, "TraitDescription", cc, CharacterCreationGUIManager.CharacterCreationGUIType.TraitsPopupTraitDescription, 0, 0, -2.4f, "");
            MetaGui<CharacterCreationSpriteGUIComponent>(traitPopup, "AssignTraitBack", cc, CharacterCreationGUIManager.CharacterCreationGUIType.TraitsPopupAssignBack, 0, -2f, -3.2f, null);
            MetaGui<CharacterCreationButtonGUIComponent>(traitPopup, "AssignTrait", cc, CharacterCreationGUIManager.CharacterCreationGUIType.TraitsPopupAssignButton, 0, -2f, -3.2f, null);
            MetaGui<CharacterCreationTextGUIComponent>(traitPopup, "AssignTraitText", cc, CharacterCreationGUIManager.CharacterCreationGUIType.TraitsPopupAssignText, 0, -2f, -3.7f, "Assign");
            MetaGui<CharacterCreationSpriteGUIComponent>(traitPopup, "CloseTraitsBack", cc, CharacterCreationGUIManager.CharacterCreationGUIType.TraitsPopupCloseBack, 0, 2f, -3.2f, null);
            MetaGui<CharacterCreationButtonGUIComponent>(traitPopup, "CloseTraits", cc, CharacterCreationGUIManager.CharacterCreationGUIType.TraitsPopupCloseButton, 0, 2f, -3.2f, null);
        }

        static void MetaOptionsRows(GameObject panel, MainMenuOptionsGUIManager options)
        {
            // A row: its label, and per choice a button, its icon and its text.
            float y = 4f;
            // Rows step 0.9 down from y 4: Autosave 4, Resolution 3.1, Fullscreen 2.2, VSync 1.3,
            // Subtitles 0.4, Master -0.5, FX -1.4, Music -2.3.
            MetaOptionChoices(panel, options, "Autosave", MainMenuOptionsGUIManager.MainMenuOptionsGUIType.AutosaveButton, MainMenuOptionsGUIManager.MainMenuOptionsGUIType.AutosaveButtonIcon, MainMenuOptionsGUIManager.MainMenuOptionsGUIType.AutosaveText, new[] { "Yearly", "Monthly", "None" }, y);
            y -= 0.9f;
            MetaText(panel, "ResolutionLabel", -7f, y, "Resolution");
            // Resolution has no choice buttons, just two arrows: index 0 is Prev at x -3 and index
            // 1 is Next at x 3, with the value between them.
            MetaGui<MainMenuOptionsButtonGUIComponent>(panel, "ResolutionPrev", options, MainMenuOptionsGUIManager.MainMenuOptionsGUIType.ResolutionButton, 0, -3f, y, null);
            MetaGui<MainMenuOptionsSpriteGUIComponent>(panel, "ResolutionPrevIcon", options, MainMenuOptionsGUIManager.MainMenuOptionsGUIType.ResolutionButtonIcon, 0, -3f, y, null);
            MetaGui<MainMenuOptionsTextGUIComponent>(panel, "ResolutionValue", options, MainMenuOptionsGUIManager.MainMenuOptionsGUIType.ResolutionText, 0, 0f, y, "");
            MetaGui<MainMenuOptionsButtonGUIComponent>(panel, "ResolutionNext", options, MainMenuOptionsGUIManager.MainMenuOptionsGUIType.ResolutionButton, 1, 3f, y, null);
            MetaGui<MainMenuOptionsSpriteGUIComponent>(panel, "ResolutionNextIcon", options, MainMenuOptionsGUIManager.MainMenuOptionsGUIType.ResolutionButtonIcon, 1, 3f, y, null);
            y -= 0.9f;
            MetaOptionChoices(panel, options, "Fullscreen", MainMenuOptionsGUIManager.MainMenuOptionsGUIType.FullscreenButton, MainMenuOptionsGUIManager.MainMenuOptionsGUIType.FullscreenButtonIcon, MainMenuOptionsGUIManager.MainMenuOptionsGUIType.FullscreenText, new[] { "On", "Off" }, y);
            y -= 0.9f;
            MetaOptionChoices(panel, options, "VSync", MainMenuOptionsGUIManager.MainMenuOptionsGUIType.VSyncButton, MainMenuOptionsGUIManager.MainMenuOptionsGUIType.VSyncButtonIcon, MainMenuOptionsGUIManager.MainMenuOptionsGUIType.VSyncText, new[] { "On", "Off" }, y);
            y -= 0.9f;
            MetaOptionChoices(panel, options, "Subtitles", MainMenuOptionsGUIManager.MainMenuOptionsGUIType.SubtitlesButton, MainMenuOptionsGUIManager.MainMenuOptionsGUIType.SubtitlesButtonIcon, MainMenuOptionsGUIManager.MainMenuOptionsGUIType.SubtitlesText, new[] { "On", "Off" }, y);
            y -= 0.9f;
            MetaVolumeRow(panel, options, "Master", MainMenuOptionsGUIManager.MainMenuOptionsGUIType.MasterButton, MainMenuOptionsGUIManager.MainMenuOptionsGUIType.MasterButtonIcon, MainMenuOptionsGUIManager.MainMenuOptionsGUIType.MasterText, MainMenuOptionsGUIManager.MainMenuOptionsGUIType.MasterBar, y);
            y -= 0.9f;
            MetaVolumeRow(panel, options, "FX", MainMenuOptionsGUIManager.MainMenuOptionsGUIType.FXButton, MainMenuOptionsGUIManager.MainMenuOptionsGUIType.FXButtonIcon, MainMenuOptionsGUIManager.MainMenuOptionsGUIType.FXText, MainMenuOptionsGUIManager.MainMenuOptionsGUIType.FXBar, y);
            y -= 0.9f;
            MetaVolumeRow(panel, options, "Music", MainMenuOptionsGUIManager.MainMenuOptionsGUIType.MusicButton, MainMenuOptionsGUIManager.MainMenuOptionsGUIType.MusicButtonIcon, MainMenuOptionsGUIManager.MainMenuOptionsGUIType.MusicText, MainMenuOptionsGUIManager.MainMenuOptionsGUIType.MusicBar, y);

            // Hotkeys, one row per command.
            int rows = Enum.GetValues(typeof(OptionsDB.HotkeyEvent)).Length;
            for (int i = 0; i < rows; i++)
            {
                float hy = 4f - i * 0.8f;
                string ev = ((OptionsDB.HotkeyEvent)i).ToString();
                MetaText(panel, "Hotkey" + ev + "Label", 5f, hy, ev);
                MetaGui<MainMenuOptionsButtonGUIComponent>(panel, "Hotkey" + ev, options, MainMenuOptionsGUIManager.MainMenuOptionsGUIType.HotkeyButton, i, 8f, hy, null);
                MetaGui<MainMenuOptionsTextGUIComponent>(panel, "Hotkey" + ev + "Key", options, MainMenuOptionsGUIManager.MainMenuOptionsGUIType.HotkeyText, i, 8f, hy, "");
            }

            // The bottom buttons stand at y -4.5 with their texts at -5: Confirm at x -3, Close at
            // 0 and Reset keys at 3.
            MetaOptionButton(panel, options, "ConfirmOptions", MainMenuOptionsGUIManager.MainMenuOptionsGUIType.ConfirmButton, MainMenuOptionsGUIManager.MainMenuOptionsGUIType.ConfirmSprite, MainMenuOptionsGUIManager.MainMenuOptionsGUIType.ConfirmText, "Confirm", -3f);
            MetaOptionButton(panel, options, "CloseOptions", MainMenuOptionsGUIManager.MainMenuOptionsGUIType.CloseButton, MainMenuOptionsGUIManager.MainMenuOptionsGUIType.CloseSprite, MainMenuOptionsGUIManager.MainMenuOptionsGUIType.CloseText, "Close", 0f);
            MetaOptionButton(panel, options, "ResetHotkeys", MainMenuOptionsGUIManager.MainMenuOptionsGUIType.ResetButton, MainMenuOptionsGUIManager.MainMenuOptionsGUIType.ResetSprite, MainMenuOptionsGUIManager.MainMenuOptionsGUIType.ResetText, "Reset keys", 3f);
        }

        static void MetaOptionChoices(GameObject panel, MainMenuOptionsGUIManager options, string name,
            MainMenuOptionsGUIManager.MainMenuOptionsGUIType button, MainMenuOptionsGUIManager.MainMenuOptionsGUIType icon,
            MainMenuOptionsGUIManager.MainMenuOptionsGUIType text, string[] choices, float y)
        {
            // The label sits at x -7, as on every row.
            MetaText(panel, name + "Label", -7f, y, name);
            for (int i = 0; i < choices.Length; i++)
            {
                // Choice i sits at x -3 + 2.2i, which gives -3, -0.8 and 1.4 for three choices.
                // Its icon is 0.6 to the left, and the choice index is also its UI index.
                float x = -3f + i * 2.2f;
                MetaGui<MainMenuOptionsButtonGUIComponent>(panel, name + choices[i], options, button, i, x, y, null);
                MetaGui<MainMenuOptionsSpriteGUIComponent>(panel, name + choices[i] + "Icon", options, icon, i, x - 0.6f, y, null);
                MetaGui<MainMenuOptionsTextGUIComponent>(panel, name + choices[i] + "Text", options, text, i, x, y, choices[i]);
            }
        }

        static void MetaVolumeRow(GameObject panel, MainMenuOptionsGUIManager options, string name,
            MainMenuOptionsGUIManager.MainMenuOptionsGUIType button, MainMenuOptionsGUIManager.MainMenuOptionsGUIType icon,
            MainMenuOptionsGUIManager.MainMenuOptionsGUIType text, MainMenuOptionsGUIManager.MainMenuOptionsGUIType bar, float y)
        {
            MetaText(panel, name + "Label", -7f, y, name);
            // Index 0 is the Down button and 1 the Up button. The bar sits at x -1 between them,
            // and the value text at 0.
            MetaGui<MainMenuOptionsButtonGUIComponent>(panel, name + "Down", options, button, 0, -3f, y, null);
            MetaGui<MainMenuOptionsSpriteGUIComponent>(panel, name + "DownIcon", options, icon, 0, -3f, y, null);
            MetaGui<MainMenuOptionsTextGUIComponent>(panel, name + "Value", options, text, 0, 0f, y, "");
            MetaGui<MainMenuOptionsBarGUIComponent>(panel, name + "Bar", options, bar, 0, -1f, y, null);
            MetaGui<MainMenuOptionsButtonGUIComponent>(panel, name + "Up", options, button, 1, 3f, y, null);
            MetaGui<MainMenuOptionsSpriteGUIComponent>(panel, name + "UpIcon", options, icon, 1, 3f, y, null);
        }

        static void MetaOptionButton(GameObject panel, MainMenuOptionsGUIManager options, string name,
            MainMenuOptionsGUIManager.MainMenuOptionsGUIType button, MainMenuOptionsGUIManager.MainMenuOptionsGUIType sprite,
            MainMenuOptionsGUIManager.MainMenuOptionsGUIType text, string label, float x)
        {
            // Button and sprite share a spot, with the label text 0.5 lower.
            MetaGui<MainMenuOptionsButtonGUIComponent>(panel, name, options, button, 0, x, -4.5f, null);
            MetaGui<MainMenuOptionsSpriteGUIComponent>(panel, name + "Sprite", options, sprite, 0, x, -4.5f, null);
            MetaGui<MainMenuOptionsTextGUIComponent>(panel, name + "Text", options, text, 0, x, -5f, label);
        }

        /// <summary>The game over screen of the Navigation level.</summary>
        static void MetaBuildGameOver(GameObject root, List<GameObject> registered)
        {
            // The game over object is registered once its window and handlers are set.
            GameObject goGo = MetaChild(root, "GameOver", 0, 0);
            // Find needs the GUISingletons child that MetaBuildMenus created; without it this line
            // throws.
            root.transform.Find("GUISingletons").gameObject.AddComponent<GameOverGUISingleton>().CaptainNamePattern = "Captain {0}";
            GameOverGUIManager gameOver = MetaManager<GameOverGUIManager>(goGo);
            GameObject back = MetaChild(goGo, "GameOverBackground", 0, 0);
            back.AddComponent<SpriteRenderer>();
            GameObject loadBack = MetaChild(goGo, "GameOverLoadBackground", 0, 0);
            loadBack.AddComponent<SpriteRenderer>();
            // The window's parts are placed relative to the origin: image at y 2, captain name at
            // 3.5, title at 3, buttons at y -3.
            GameObject win = MetaChild(goGo, "GameOverWindow", 0, 0);
            MetaGui<GameOverTextGUIComponent>(win, "GameOverDescription", gameOver, GameOverGUIManager.GameOverGUIType.Description, 0, 0, 0f, "");
            MetaGui<GameOverTextGUIComponent>(win, "GameOverCaptainName", gameOver, GameOverGUIManager.GameOverGUIType.CaptainName, 0, 0, 3.5f, "");
            MetaGui<GameOverTextGUIComponent>(win, "GameOverCaptainTitle", gameOver, GameOverGUIManager.GameOverGUIType.CaptainNickName, 0, 0, 3f, "");
            MetaGui<GameOverButtonGUIComponent>(win, "GameOverLoad", gameOver, GameOverGUIManager.GameOverGUIType.LoadButton, 0, -2f, -3f, null);
            MetaGui<GameOverTextGUIComponent>(win, "GameOverLoadText", gameOver, GameOverGUIManager.GameOverGUIType.LoadText, 0, -2f, -3.5f, "Load");
            MetaGui<GameOverButtonGUIComponent>(win, "GameOverQuit", gameOver, GameOverGUIManager.GameOverGUIType.QuitButton, 0, 2f, -3f, null);
            MetaGui<GameOverTextGUIComponent>(win, "GameOverQuitText", gameOver, GameOverGUIManager.GameOverGUIType.QuitText, 0, 2f, -3.5f, "Main Menu");
            MetaGui<GameOverSpriteGUIComponent>(win, "GameOverImage", gameOver, GameOverGUIManager.GameOverGUIType.Image, 0, 0, 2f, null);
            gameOver.GUIObject = win;
            gameOver.GUIBackgroundObject = back;
            gameOver.GUILoadBackgroundObject = loadBack;
            // The strings handler sits on the game over object and gets the combat specs found in
            // the scene, which may be null.
            GameOverStringsHandler strings = goGo.AddComponent<GameOverStringsHandler>();
            strings.CombatSpecs = UnityEngine.Object.FindObjectOfType<NewCombatSpecs>();
            // Each tag, such as %CaptainName%, is resolved by a persistent call to the handler
            // method with the same name. Every tag here must therefore name a method of
            // GameOverStringsHandler.
            foreach (string tag in new[] { "CaptainName", "CurrentDate", "CaptainTitle", "VIPName", "EnemyType", "SeaName" })
            {
                var parameter = new GameOverParameters { Tag = "%" + tag + "%", ResolveTagCallback = new UnityEvent() };
                parameter.ResolveTagCallback.AddPersistentCall(strings, tag);
                strings.Parameters.Add(parameter);
            }
            // Descriptions come from the static game data only if LevelManager, its data and its
            // game over specs are all present. Otherwise the list stays empty.
            LevelManager levelManager = UnityEngine.Object.FindObjectOfType<LevelManager>();
            if (levelManager != null && levelManager.gameStaticDB != null && levelManager.gameStaticDB.GameOverSpecs != null)
                foreach (GameOverType type in levelManager.gameStaticDB.GameOverSpecs.GameOverTypes)
                    strings.Descriptions.Add(new GameOverDescription { Condition = type.Type, Description = type.Description });
            gameOver.StringsHandler = strings;
            GameOverCaptainNameHandler titles = goGo.AddComponent<GameOverCaptainNameHandler>();
            titles.GameOverGui = gameOver;
            // One entry is made per title type except Default. Each entry calls the handler method
            // named after its type.
            foreach (GameOverSpecsDB.GameOverCaptainTitleType title in Enum.GetValues(typeof(GameOverSpecsDB.GameOverCaptainTitleType)))
            {
                if (title == GameOverSpecsDB.GameOverCaptainTitleType.Default)
                    continue;
                var entry = new GameOverCaptainNames { Type = title, ConditionCallback = new UnityEvent() };
                entry.ConditionCallback.AddPersistentCall(titles, title.ToString());
                titles.CaptainNames.Add(entry);
            }
            gameOver.TitlesHandler = titles;
            // LoadSave is found by name, and the two managers are given references to each other.
            gameOver.LoadGUI = root.transform.Find("LoadSave").GetComponent<LoadSaveGUIManager>();
            gameOver.LoadGUI.GameOverGUI = gameOver;
            // The editor's helper that fires a game over from its context menu.
            GameOverTest fire = goGo.AddComponent<GameOverTest>();
            fire.GameOverGUI = gameOver;
            // The helper fires the CaptainDies condition.
            fire.GameOverType = GameOverSpecsDB.GameOverCondition.CaptainDies;
            // The window and both backgrounds start hidden until a game over shows them.
            win.SetActive(false);
            back.SetActive(false);
            loadBack.SetActive(false);
            registered.Add(goGo);
        }

        /// <summary>The tutorial's box: the step's title, text and goals, its Next and End buttons.</summary>
        static void MetaBuildTutorialGUI(GameObject root, List<GameObject> registered)
        {
            // This needs the GUISingletons child that MetaBuildMenus created.
            TutorialGUISingleton look = root.transform.Find("GUISingletons").gameObject.AddComponent<TutorialGUISingleton>();
            look.GoalTextColorActive = Color.white;
            look.GoalTextColorInactive = Color.gray;
            look.ButtonTextColorIdle = Color.white;
            look.ButtonTextColorSelected = Color.red;
            look.ButtonTextColorInactive = Color.gray;

            GameObject tutGo = MetaChild(root, "TutorialBox", 0, 0);
            TutorialGUIManager gui = MetaManager<TutorialGUIManager>(tutGo);
            GameObject panel = MetaChild(tutGo, "TutorialPanel", 0, 0);
            // There are five backgrounds, one for each goal count from 0 to 4, all at (6, 2). The
            // index says which count each one stands for.
            for (int goals = 0; goals <= 4; goals++)
                MetaGui<TutorialSpriteGUIComponent>(panel, "TutorialBackground" + goals, gui, TutorialGUIManager.TutorialGUIType.Background, goals, 6f, 2f, null);
            MetaGui<TutorialTextGUIComponent>(panel, "TutorialTitle", gui, TutorialGUIManager.TutorialGUIType.Title, 0, 6f, 4.2f, "");
            MetaGui<TutorialTextGUIComponent>(panel, "TutorialDescription", gui, TutorialGUIManager.TutorialGUIType.Description, 0, 6f, 3.6f, "");
            // There are four goal rows, at y 2.8, 2.3, 1.8 and 1.3, each with a check box at x 4.5
            // beside its title at x 6.
            for (int goal = 0; goal < 4; goal++)
            {
                MetaGui<TutorialSpriteGUIComponent>(panel, "TutorialGoalCheck" + goal, gui, TutorialGUIManager.TutorialGUIType.GoalCheckBox, goal, 4.5f, 2.8f - goal * 0.5f, null);
                MetaGui<TutorialTextGUIComponent>(panel, "TutorialGoal" + goal, gui, TutorialGUIManager.TutorialGUIType.GoalTitle, goal, 6f, 2.8f - goal * 0.5f, "");
            }
            // Next stands at x 7.5 and End at x 4.5. Each has a button, a back sprite and text 0.4
            // lower, and Next also has an overlay sprite at the same spot.
            MetaGui<TutorialButtonGUIComponent>(panel, "TutorialNext", gui, TutorialGUIManager.TutorialGUIType.NextButton, 0, 7.5f, 0.5f, null);
            MetaGui<TutorialSpriteGUIComponent>(panel, "TutorialNextBack", gui, TutorialGUIManager.TutorialGUIType.NextBack, 0, 7.5f, 0.5f, null);
            MetaGui<TutorialTextGUIComponent>(panel, "TutorialNextText", gui, TutorialGUIManager.TutorialGUIType.NextText, 0, 7.5f, 0.1f, "Next");
            MetaGui<TutorialSpriteGUIComponent>(panel, "TutorialNextOverlay", gui, TutorialGUIManager.TutorialGUIType.NextOverlay, 0, 7.5f, 0.5f, null);
            MetaGui<TutorialButtonGUIComponent>(panel, "TutorialEnd", gui, TutorialGUIManager.TutorialGUIType.EndTutorialButton, 0, 4.5f, 0.5f, null);
            MetaGui<TutorialSpriteGUIComponent>(panel, "TutorialEndBack", gui, TutorialGUIManager.TutorialGUIType.EndTutorialBack, 0, 4.5f, 0.5f, null);
            MetaGui<TutorialTextGUIComponent>(panel, "TutorialEndText", gui, TutorialGUIManager.TutorialGUIType.EndTutorialText, 0, 4.5f, 0.1f, "End tutorial");
            // The panel is the only object the tutorial GUI shows and hides.
            gui.GUIObjects = new[] { panel };
            registered.Add(tutGo);
        }

        /// <summary>
        /// The Navigation level's story pieces: the quest cutscenes, the final credits that follow
        /// the last one, and the autosave on dates.
        /// </summary>
        static void MetaBuildNavigationStory(GameObject root, List<GameObject> registered)
        {
            // Found once and shared by the cutscenes, final credits and autosave. It is null if
            // the scene has no SimulationEventManager.
            SimulationEventManager sim = UnityEngine.Object.FindObjectOfType<SimulationEventManager>();

            GameObject cutGo = MetaChild(root, "Cutscenes", 0, 0);
            CutsceneManager cutscenes = cutGo.AddComponent<CutsceneManager>();
            GameObject movie = MetaChild(cutGo, "CutsceneMovie", 0, 0);
            cutscenes.MovieRenderer = movie.AddComponent<SpriteRenderer>();
            // The renderer gets a new material on the Sprites/Default shader.
            cutscenes.MovieRenderer.material = new Material(Shader.Find("Sprites/Default"));
            movie.SetActive(false);
            cutscenes.MovieObject = movie;
            cutscenes.MovieAudioSource = cutGo.AddComponent<AudioSource>();
            cutscenes.SimEventManager = sim;
            cutscenes.NavCombatManager = UnityEngine.Object.FindObjectOfType<NavigationCombatManager>();
            cutscenes.PostQuestManager = UnityEngine.Object.FindObjectOfType<PostQuestGUIManager>();
            // There are ten story cutscenes, for quest numbers 1 to 10. Each is an 8 s
            // MovieTexture named Story plus its number.
            for (int number = 1; number <= 10; number++)
                cutscenes.Cutscenes.Add(new QuestCutscene { QuestType = QuestsSpecsDB.QuestType.Story, QuestNumber = number, Movie = new MovieTexture { name = "Story" + number, duration = 8f } });
            registered.Add(cutGo);

            GameObject creditsGo = MetaChild(root, "FinalCredits", 0, 0);
            FinalCreditsManager finalCredits = creditsGo.AddComponent<FinalCreditsManager>();
            finalCredits.SimEventManager = sim;
            var controller = new RuntimeAnimatorController();
            controller.AddState(0, "Idle", null);
            controller.AddState(0, "Credits", MetaClip("FinalCredits", 30f, "OnCreditsFinished"));
            // The trigger is StartCredits2, not the main menu's StartCredits. Its 30 s clip calls
            // OnCreditsFinished at its end.
            controller.AddTransition(0, null, "StartCredits2", "Credits");
            finalCredits.CreditsAnimation = creditsGo.AddComponent<Animator>();
            finalCredits.CreditsAnimation.runtimeAnimatorController = controller;
            // The trigger component sits beside the Animator, so the clip's end event reaches it.
            creditsGo.AddComponent<FinalCreditsAnimationTriggers>().CreditsManager = finalCredits;
            GameObject creditsText = MetaText(creditsGo, "FinalCreditsText", 0, 0, "The End");
            creditsText.SetActive(false);
            // The "The End" text starts hidden and is listed among the credits' objects.
            finalCredits.CreditsObjects.Add(creditsText);

            // Cutscenes and autosave go into registered, but the final credits object is not added
            // to it.
            GameObject autosaveGo = MetaChild(root, "Autosave", 0, 0);
            autosaveGo.AddComponent<AutosaveManager>().SimEventManager = sim;
            registered.Add(autosaveGo);
        }

        // ------------------------------------------------------------ Loading level

        static partial void BuildLoading()
        {
            // The services are made first if this is the first level built.
            AddMetaStartObjects();
            var root = new GameObject("LoadingScene");
            root.SetActive(false);
            GameObject screen = MetaChild(root, "LoadingScreen", 0, 0);
            LoadingScreenManager loading = screen.AddComponent<LoadingScreenManager>();
            GameObject back = MetaChild(screen, "LoadingBackground", 0, 0);
            loading.BackRenderer = back.AddComponent<SpriteRenderer>();
            GameObject tip = MetaText(screen, "LoadingTip", 0, -4f, "");
            // The tip text gets a TextMeshExtra with line width 30. Together with MaxLines 2,
            // these shape the tip.
            tip.AddComponent<TextMeshExtra>().lineWidth = 30f;
            loading.TipText = tip.GetComponent<TextMesh>();
            // The font is made in code from the name Arial and shared by FontRef and the tip's
            // text mesh.
            loading.FontRef = new Font("Arial");
            loading.TipText.font = loading.FontRef;
            loading.MaxLines = 2;
            // Each entry lists the level types it belongs to: one tip for Navigation and one for
            // Harbor.
            loading.Screens = new List<TipAndBackground>
            {
                new TipAndBackground { Levels = new List<LevelManager.LevelType> { LevelManager.LevelType.Navigation }, Tip = "Tip: winds carry a ship faster when they blow from astern." },
                new TipAndBackground { Levels = new List<LevelManager.LevelType> { LevelManager.LevelType.Harbor }, Tip = "Tip: the tavern is where new crew members are hired." },
            };
            // The Level object is the root's last child, marked as the Loading level.
            GameObject levelGo = MetaChild(root, "Level", 0, 0);
            levelGo.AddComponent<LevelBehaviour>().levelType = LevelManager.LevelType.Loading;
            root.SetActive(true);
        }

        // ------------------------------------------------------------ helpers

        static GameObject MetaChild(GameObject parent, string name, float x, float y)
        {
            // The object is parented without keeping its world position, then placed at world (x,
            // y, 0). Under a parent at the origin, world and local coordinates are equal, and a
            // parent moved later takes the child along.
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.transform.position = new Vector3(x, y, 0);
            return go;
        }

        /// <summary>
        /// Adds a TextMesh already set to the given text.
        /// </summary>
        static GameObject MetaText(GameObject parent, string name, float x, float y, string text)
        {
            GameObject go = MetaChild(parent, name, x, y);
            go.AddComponent<TextMesh>().text = text;
            return go;
        }

        /// <summary>A GUI manager that looks through the scene's camera at every layer.</summary>
        static T MetaManager<T>(GameObject go) where T : GUIManager
        {
            // Camera.main is the one found at build time; MetaOnGUILayer replaces it at sea. ~0
            // sets every bit, so the GUI layer mask covers every layer.
            T manager = go.AddComponent<T>();
            manager.Cameras = new List<Camera> { Camera.main };
            manager.GUILayer = ~0;
            return manager;
        }

        /// <summary>A GUI component (a button) on an object that already exists, its collider at a point of the screen.</summary>
        static T MetaGuiOn<T>(GameObject go, GUIManager manager, object guiType, int index, Vector2 at, Vector2 size) where T : GUIComponent
        {
            // The offset is the wanted point minus the object's position. On an object at (0, 0),
            // a point of (3, 4.8) gives an offset of (3, 4.8).
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.size = size;
            box.offset = at - (Vector2)go.transform.position;
            T comp = go.AddComponent<T>();
            comp.Manager = manager;
            // GUIType and UIIndex are set by reflection because each component type declares them
            // itself. A type lacking either field makes GetField return null, and the next call
            // throws.
            FieldInfo f = typeof(T).GetField("GUIType");
            f.SetValue(comp, Enum.ToObject(f.FieldType, guiType));
            typeof(T).GetField("UIIndex").SetValue(comp, index);
            return comp;
        }

        /// <summary>
        /// A GUI component on its own object: its manager, type and index, and the text mesh, sprite
        /// or bar it changes on that same object; buttons get a collider to be clicked.
        /// </summary>
        static T MetaGui<T>(GameObject parent, string name, GUIManager manager, object guiType, int index, float x, float y, string text) where T : GUIComponent
        {
            GameObject go = MetaChild(parent, name, x, y);
            Type type = typeof(T);
            // A text mesh is added if the type has a UITextObject field or text is given. A null
            // text on a type with that field still gets an empty mesh.
            if (type.GetField("UITextObject") != null || text != null)
                go.AddComponent<TextMesh>().text = text ?? "";
            // Sprite and bar components get a SpriteRenderer, and bar types also get a
            // HorizScaleSliceController.
            if (type.GetField("UISpriteObject") != null || type.GetField("UIHealthBarObject") != null)
                go.AddComponent<SpriteRenderer>();
            if (type.GetField("UIHealthBarObject") != null)
                go.AddComponent<HorizScaleSliceController>();
            // Any type whose name contains Button gets a 2 by 0.6 collider. Callers resize it
            // where they need another size.
            if (type.Name.Contains("Button"))
                go.AddComponent<BoxCollider2D>().size = new Vector2(2f, 0.6f);
            T comp = go.AddComponent<T>();
            comp.Manager = manager;
            FieldInfo f = type.GetField("GUIType");
            // guiType arrives boxed, and Enum.ToObject turns it into a value of the field's own
            // enum type before it is stored.
            f.SetValue(comp, Enum.ToObject(f.FieldType, guiType));
            type.GetField("UIIndex").SetValue(comp, index);
            // Every UI object field the type has points at the component's own object, so each
            // component changes the mesh or renderer added above.
            foreach (string objField in new[] { "UITextObject", "UISpriteObject", "UIHealthBarObject" })
            {
                FieldInfo of = type.GetField(objField);
                if (of != null) of.SetValue(comp, go);
            }
            return comp;
        }
    }
}
