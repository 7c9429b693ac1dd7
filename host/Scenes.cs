using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// One builder per level index: each creates the objects of its level as the scene held them,
    /// with the public fields that the scene set. LevelManager.Levels maps the levels to these
    /// indices. Each part builds its level, or its objects inside another level, in a file of its own.
    /// </summary>
    public static partial class Scenes
    {
        public const int Start = 0;
        public const int MainMenu = 1;
        public const int Navigation = 2;
        public const int Harbor = 3;
        public const int Loading = 4;
        public const int TestLevel = 5;

        public static void RegisterAll()
        {
            EngineLoop.RegisterScene(Start, "Start", BuildStart);
            EngineLoop.RegisterScene(MainMenu, "MainMenu", () => { BuildCamera(); BuildMainMenu(); AddOverlays(MainMenu); });
            EngineLoop.RegisterScene(Navigation, "Navigation", () => { BuildCamera(); BuildNavigation(); AddOverlays(Navigation); });
            EngineLoop.RegisterScene(Harbor, "Harbor", () => { BuildCamera(); BuildHarbor(); AddOverlays(Harbor); });
            EngineLoop.RegisterScene(Loading, "Loading", () => { BuildCamera(); BuildLoading(); });
            EngineLoop.RegisterScene(TestLevel, "TestLevel", () => { BuildCamera(); BuildTestLevel(); });
        }

        /// <summary>The first scene: the objects that live through every level, then the default level.</summary>
        static void BuildStart()
        {
            BuildCamera();
            BuildStartObjects();
        }

        /// <summary>Each part's objects in the level; a fault in one part's builder is logged and the others are still built.</summary>
        static void AddOverlays(int level)
        {
            Part(() => AddMetaOverlays(level));
            Part(() => AddCrewScreens(level));
            Part(() => AddEventsOverlay(level));
            Part(() => AddCombatRules(level));
            Part(() => AddCombatScreen(level));
            Part(() => AddTools(level));
        }

        static void Part(System.Action build)
        {
            try { build(); }
            catch (System.Exception e) { Debug.LogException(e); }
        }

        /// <summary>The camera that each scene holds.</summary>
        public static Camera BuildCamera()
        {
            var cam = new GameObject("Main Camera");
            cam.tag = "MainCamera";
            Camera camera = cam.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 5.4f;
            cam.transform.position = new Vector3(0, 0, -10);
            return camera;
        }

        /// <summary>
        /// A text editor on go, as the levels held it: the keyboard reader with the keys that move in
        /// the text, the text measurer, and the editor of up to maxLines lines.
        /// </summary>
        static EditableTextManager EditableTextOn(GameObject go, int maxLines)
        {
            KeyboardInputManager keyboard = go.AddComponent<KeyboardInputManager>();
            keyboard.SpecialKeys = new List<KeyCode> { KeyCode.Backspace, KeyCode.Delete, KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.Return, KeyCode.KeypadEnter };
            keyboard.SpecialKeysPause = 0.1f;
            TextSizeHelper sizeHelper = go.AddComponent<TextSizeHelper>();
            sizeHelper.Font = new Font("Arial");
            sizeHelper.LineWidth = 1000f;
            sizeHelper.Scale = Vector3.one;
            EditableTextManager editable = go.AddComponent<EditableTextManager>();
            editable.KeyboardManager = keyboard;
            editable.TxtSizeHelper = sizeHelper;
            editable.BlinkTime = 0.5f;
            editable.MaxLines = maxLines;
            editable.LineHeight = 0.3f;
            return editable;
        }

        // Each part implements its own in host/Scenes.<Part>.cs.
        static partial void BuildStartObjects();          // core: LevelManager, GameDB, GameStaticDB, ...
        static partial void BuildMainMenu();              // meta
        static partial void BuildLoading();               // meta
        static partial void BuildNavigation();            // navigation
        static partial void BuildHarbor();                // harbor
        static partial void BuildTestLevel();             // tools
        static partial void AddMetaOverlays(int level);   // meta: popups, options, load/save, tutorial ...
        static partial void AddCrewScreens(int level);    // harbour: crew, captain, skills, inventory, ship panels
        static partial void AddEventsOverlay(int level);  // events
        static partial void AddCombatRules(int level);    // combat rules
        static partial void AddCombatScreen(int level);   // combat screen
        static partial void AddTools(int level);          // tools: debug panels
    }
}
