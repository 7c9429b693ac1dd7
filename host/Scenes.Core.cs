using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Core: the Start scene's objects. One object that lives through every level holds the level
    /// manager, the game's state (GameDB), the static tables (GameStaticDB, filled from src/Data as the
    /// editor's "Fill Game Static Database" menu did), the combat specs, the save manager, DBUtils,
    /// the sound manager and the hotkeys. LevelManager.Awake then loads the default level.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>The new-game state that the scene's GameDB held, as a save in the data folder.</summary>
        public const string NewGameData = "Saves/NewGame.dat";
        /// <summary>The tutorial's starting state (TutorialSaveFilePath), in the data folder.</summary>
        public const string TutorialData = "Saves/Tutorial.dat";

        // Combat rules: fills the CombatSpecs (and its descriptor) on the Start object.
        static partial void FillCombatSpecs(GameObject holder);

        static partial void BuildStartObjects()
        {
            // The player runs with the save folder as its working folder: the game writes and lists
            // its saves (SwitchPhaseManager, LoadSaveGUIManager) in ".".
            Directory.SetCurrentDirectory(Application.persistentDataPath);

            // Built inactive so that every field is set before the Awakes run, as the scene did.
            var holder = new GameObject("LevelManager");
            holder.SetActive(false);

            GameDB gameDB = holder.AddComponent<GameDB>();
            Utils.LoadObjectFromFileWithMeta(ref gameDB, Path.Combine(Application.dataPath, NewGameData));

            GameStaticDB gameStaticDB = holder.AddComponent<GameStaticDB>();
            GameStaticDBDescriptor descriptor = holder.AddComponent<GameStaticDBDescriptor>();
            // The story's marks on the sea map, which the editor's fill puts among the quest specs.
            holder.AddComponent<QuestMarkDBFiller>().marks = new List<QuestMark>
            {
                new QuestMark { QuestType = QuestsSpecsDB.QuestType.Main, QuestNumber = 3, MarkNumber = 0, Position = new Vector2(3f, -3f) },
                new QuestMark { QuestType = QuestsSpecsDB.QuestType.Main, QuestNumber = 7, MarkNumber = 0, Position = new Vector2(3f, 3f) },
                new QuestMark { QuestType = QuestsSpecsDB.QuestType.Main, QuestNumber = 9, MarkNumber = 0, Position = new Vector2(-3f, -3f) },
                new QuestMark { QuestType = QuestsSpecsDB.QuestType.Main, QuestNumber = 9, MarkNumber = 1, Position = new Vector2(2.5f, -1f) },
                new QuestMark { QuestType = QuestsSpecsDB.QuestType.Main, QuestNumber = 9, MarkNumber = 2, Position = new Vector2(-3f, 3f) },
                new QuestMark { QuestType = QuestsSpecsDB.QuestType.Main, QuestNumber = 0, MarkNumber = 0, Position = new Vector2(-3f, -1f) },
                new QuestMark { QuestType = QuestsSpecsDB.QuestType.Main, QuestNumber = 5, MarkNumber = 0, Position = new Vector2(-2.5f, -2f) },
                new QuestMark { QuestType = QuestsSpecsDB.QuestType.Main, QuestNumber = 10, MarkNumber = 0, Position = new Vector2(4f, 4f) },
                // The side quests' marks: each chain's four quests a short way apart, off the harbours' routes.
                new QuestMark { QuestType = QuestsSpecsDB.QuestType.Hunting, QuestNumber = 1, MarkNumber = 0, Position = new Vector2(-1.3f, -4.5f) },
                new QuestMark { QuestType = QuestsSpecsDB.QuestType.Hunting, QuestNumber = 2, MarkNumber = 0, Position = new Vector2(-0.9f, -4.5f) },
                new QuestMark { QuestType = QuestsSpecsDB.QuestType.Hunting, QuestNumber = 3, MarkNumber = 0, Position = new Vector2(-0.5f, -4.5f) },
                new QuestMark { QuestType = QuestsSpecsDB.QuestType.Hunting, QuestNumber = 4, MarkNumber = 0, Position = new Vector2(-0.1f, -4.5f) },
                new QuestMark { QuestType = QuestsSpecsDB.QuestType.Sailing, QuestNumber = 1, MarkNumber = 0, Position = new Vector2(-0.2f, 4.5f) },
                new QuestMark { QuestType = QuestsSpecsDB.QuestType.Sailing, QuestNumber = 2, MarkNumber = 0, Position = new Vector2(0.2f, 4.5f) },
                new QuestMark { QuestType = QuestsSpecsDB.QuestType.Sailing, QuestNumber = 3, MarkNumber = 0, Position = new Vector2(0.6f, 4.5f) },
                new QuestMark { QuestType = QuestsSpecsDB.QuestType.Sailing, QuestNumber = 4, MarkNumber = 0, Position = new Vector2(1f, 4.5f) },
                new QuestMark { QuestType = QuestsSpecsDB.QuestType.Science, QuestNumber = 1, MarkNumber = 0, Position = new Vector2(2f, -4.5f) },
                new QuestMark { QuestType = QuestsSpecsDB.QuestType.Science, QuestNumber = 2, MarkNumber = 0, Position = new Vector2(2.4f, -4.5f) },
                new QuestMark { QuestType = QuestsSpecsDB.QuestType.Science, QuestNumber = 3, MarkNumber = 0, Position = new Vector2(2.8f, -4.5f) },
                new QuestMark { QuestType = QuestsSpecsDB.QuestType.Science, QuestNumber = 4, MarkNumber = 0, Position = new Vector2(3.2f, -4.5f) },
                new QuestMark { QuestType = QuestsSpecsDB.QuestType.Crafting, QuestNumber = 1, MarkNumber = 0, Position = new Vector2(-4.5f, -4.5f) },
                new QuestMark { QuestType = QuestsSpecsDB.QuestType.Crafting, QuestNumber = 2, MarkNumber = 0, Position = new Vector2(-4.1f, -4.5f) },
                new QuestMark { QuestType = QuestsSpecsDB.QuestType.Crafting, QuestNumber = 3, MarkNumber = 0, Position = new Vector2(-3.7f, -4.5f) },
                new QuestMark { QuestType = QuestsSpecsDB.QuestType.Crafting, QuestNumber = 4, MarkNumber = 0, Position = new Vector2(-3.3f, -4.5f) },
            };
            FillStaticDB(descriptor);

            FillCombatSpecs(holder);

            SwitchPhaseManager saveManager = holder.AddComponent<SwitchPhaseManager>();
            saveManager.gameDB = gameDB;

            holder.AddComponent<DBUtils>();
            holder.AddComponent<SoundManager>();
            holder.AddComponent<HotkeyManager>();
            holder.AddComponent<DontDestroyOnLoad>();

            LevelManager levelManager = holder.AddComponent<LevelManager>();
            levelManager.Levels.Add(new LevelManager.Level { Type = LevelManager.LevelType.MainMenu, Index = MainMenu });
            levelManager.Levels.Add(new LevelManager.Level { Type = LevelManager.LevelType.Navigation, Index = Navigation });
            levelManager.Levels.Add(new LevelManager.Level { Type = LevelManager.LevelType.Harbor, Index = Harbor });
            levelManager.Levels.Add(new LevelManager.Level { Type = LevelManager.LevelType.Loading, Index = Loading });
            levelManager.Levels.Add(new LevelManager.Level { Type = LevelManager.LevelType.TestLevel, Index = TestLevel });
            levelManager.DefaultLevel = LevelManager.LevelType.MainMenu;
            levelManager.gameDB = gameDB;
            levelManager.gameStaticDB = gameStaticDB;
            levelManager.CombatSpecs = holder.GetComponent<CombatSpecs>();
            levelManager.LoadSaveManager = saveManager;
            // GameDB mends its loaded data on each level load.
            levelManager.RegisteredToLevelLoaded.Add(holder);
            // The tutorial keeps the player's new game here while it runs (in the save folder).
            levelManager.NewGameSaveFilePath = "NewGame.dat";
            levelManager.TutorialSaveFilePath = Path.Combine(Application.dataPath, TutorialData);

            // Awakes in the order added: GameStaticDB.Init on the filled tables, LevelManager last.
            holder.SetActive(true);
        }

        /// <summary>
        /// The main story's handlers under the quest manager, one per quest number (0 to 10): a
        /// state handler per status and step, whose callbacks call Main{n}[_{step}]_{status}_Start,
        /// _Update, _End, and on the simulation's combat and event ends their OnCombatFinished and
        /// OnEventHappened (a status's handler named without a step serves each step of it); each
        /// quest's position and visibility from Main{n}_Position and Main{n}_Visible where the quest
        /// has them, else its mark (QuestMark_Position) where the marks hold one.
        /// </summary>
        static void AddMainQuestHandlers(GameObject quests)
        {
            for (int number = 0; number <= 10; number++)
            {
                var h = new GameObject("QuestMain" + number);
                h.transform.SetParent(quests.transform, false);
                QuestHandler handler = h.AddComponent<QuestHandler>();
                handler.QuestType = QuestsSpecsDB.QuestType.Main;
                handler.QuestNumber = number;
                bool marked = System.Array.Exists(LevelManager.Instance.gameStaticDB.QuestSpecs.Marks, m => m.QuestType == QuestsSpecsDB.QuestType.Main && m.QuestNumber == number);
                Wire(handler.PositionCallback, handler, typeof(QuestHandler).GetMethod("Main" + number + "_Position") != null ? "Main" + number + "_Position" : marked ? "QuestMark_Position" : "NoPosition");
                Wire(handler.VisibleCallback, handler, typeof(QuestHandler).GetMethod("Main" + number + "_Visible") != null ? "Main" + number + "_Visible" : "AlwaysVisible");
                foreach (QuestsSpecsDB.QuestStatusType status in System.Enum.GetValues(typeof(QuestsSpecsDB.QuestStatusType)))
                    for (int step = 0; step <= 2; step++)
                        AddStateHandler(h, "Main" + number + (step > 0 ? "_" + step : "") + "_" + status, status, step, "Main" + number + "_" + status);
            }
        }

        /// <summary>
        /// A state handler for one status and step, whose callbacks call {prefix}_Start, _Update,
        /// _End and, on the simulation's combat and event ends, its OnCombatFinished and OnEventHappened.
        /// </summary>
        static void AddStateHandler(GameObject quest, string prefix, QuestsSpecsDB.QuestStatusType status, int step, string statusPrefix = null)
        {
            var st = new GameObject(prefix);
            st.transform.SetParent(quest.transform, false);
            QuestStateHandler state = st.AddComponent<QuestStateHandler>();
            state.Status = status;
            state.Step = step;
            Wire(state.OnStart, state, prefix + "_Start");
            Wire(state.OnUpdate, state, prefix + "_Update");
            Wire(state.OnEnd, state, prefix + "_End");
            state.EventCallbacks = QuestEventCallbacks(state, prefix, statusPrefix);
        }

        /// <summary>The state's {prefix}_OnCombatFinished and _OnEventHappened handlers, on their simulation events.</summary>
        static EventCallback[] QuestEventCallbacks(QuestStateHandler state, string prefix, string statusPrefix = null)
        {
            var callbacks = new List<EventCallback>();
            foreach (var ev in new[] { SimulationEventManager.SimulationEvent.CombatFinished, SimulationEventManager.SimulationEvent.EventHappened })
            {
                string suffix = ev == SimulationEventManager.SimulationEvent.CombatFinished ? "_OnCombatFinished" : "_OnEventHappened";
                string method = prefix + suffix;
                if (typeof(QuestStateHandler).GetMethod(method) == null && statusPrefix != null)
                    method = statusPrefix + suffix;
                if (typeof(QuestStateHandler).GetMethod(method) == null)
                    continue;
                var callback = new EventCallback { Event = ev, Callback = new UnityEngine.Events.UnityEvent() };
                Wire(callback.Callback, state, method);
                callbacks.Add(callback);
            }
            return callbacks.ToArray();
        }

        /// <summary>The objects of the list that handle the message, as the scenes registered them for it.</summary>
        static List<GameObject> ReceiversOf(List<GameObject> objects, string message)
        {
            return objects.FindAll(go =>
            {
                foreach (MonoBehaviour c in go.GetComponents<MonoBehaviour>())
                    for (System.Type t = c.GetType(); t != null; t = t.BaseType)
                        if (t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) != null)
                            return true;
                return false;
            });
        }

        /// <summary>
        /// What the editor held on the descriptor: each table field names its CSV under
        /// src/Data/StaticDB; then its "Fill Game Static Database" menu fills the GameStaticDB.
        /// </summary>
        static void FillStaticDB(GameStaticDBDescriptor descriptor)
        {
            foreach (FieldInfo field in typeof(GameStaticDBDescriptor).GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (field.FieldType == typeof(TextAsset))
                    field.SetValue(descriptor, Resources.Load<TextAsset>("StaticDB/" + field.Name));
            }
            descriptor.MilesToUnits = 0.1f;
            string[] sprites = { "issue_image", "news_NewPirate", "news_DefeatedPirate", "news_CapturedPirate", "news_GenericPirate", "news_WhalingStations" };
            descriptor.SpriteAssets = new SpriteDBAsset[sprites.Length];
            for (int i = 0; i < sprites.Length; i++)
                descriptor.SpriteAssets[i] = new SpriteDBAsset { ID = sprites[i], sprite = Resources.Load<Sprite>(sprites[i]) };
            typeof(GameStaticDBDescriptor).GetMethod("FillDB", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .Invoke(descriptor, null);
        }
    }
}
