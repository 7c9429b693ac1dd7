/*
 * Drives the engine from a text script. Start resets EngineLoop, picks the data and save folders,
 * registers the scene builders and loads scene 0. Execute then takes one command line at a time
 * and turns it into injected input through the Input and GUI host hooks. Each press and release is
 * followed by Frames, so the game sees them in separate frames. Objects are looked up by name or
 * by slash-joined path over EngineLoop.AllGameObjects, and they are projected through the deepest
 * camera that renders their layer. Failures are written to the output writer instead of thrown,
 * and once Quit is set no more frames are stepped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Runs the game the way the engine's player does: builds the levels through the scene builders,
    /// steps frames and turns typed commands into mouse, keyboard and GUI input.
    /// </summary>
    public class Player
    {
        /// <summary>
        /// Receives every report this class makes: error lines, unknown verbs, missing objects,
        /// menu results and the whole Show listing.
        /// </summary>
        readonly TextWriter output;

        /// <summary>
        /// The writer is kept as given and never checked for null, so a null writer fails only at
        /// the first line written.
        /// </summary>
        public Player(TextWriter output)
        {
            this.output = output;
        }

        /// <summary>True once `quit` was read or the game called Application.Quit.</summary>
        public bool Quit { get; private set; }

        /// <summary>Resets the engine, registers the scene builders and loads the first scene.</summary>
        public void Start(string persistentDataPath = null)
        {
            EngineLoop.Reset();
            EngineLoop.DataPath = FindDataPath();
            // The save folder is chosen in order: the argument, then GAME_SAVE_DIR, then a fixed
            // subfolder of the system temp folder. An empty argument string is not null, so it is
            // used as given.
            EngineLoop.PersistentDataPath = persistentDataPath
                ?? Environment.GetEnvironmentVariable("GAME_SAVE_DIR")
                ?? Path.Combine(Path.GetTempPath(), "whaling-game-saves");
            // CreateDirectory does nothing when the folder already exists, so starting again with
            // the same folder is harmless.
            Directory.CreateDirectory(EngineLoop.PersistentDataPath);
            Scenes.RegisterAll();
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
            // Steps three frames, so the first command runs against a scene that has already been
            // updated.
            Frames(3);
        }

        /// <summary>The data folder: GAME_DATA, else src/Data found upwards from the program.</summary>
        static string FindDataPath()
        {
            // A non-empty GAME_DATA wins outright. An empty value counts as unset.
            string fromEnv = Environment.GetEnvironmentVariable("GAME_DATA");
            if (!string.IsNullOrEmpty(fromEnv))
                return fromEnv;
            // Walks from the program's folder up to the root, taking the first ancestor that has
            // src/Data. For a program in /repo/bin/Debug it tries /repo/bin/Debug/src/Data, then
            // /repo/bin/src/Data, then /repo/src/Data.
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "src", "Data");
                if (Directory.Exists(candidate))
                    return candidate;
            }
            // When no ancestor has one, a Data folder beside the program is returned without
            // checking that it exists.
            return Path.Combine(AppContext.BaseDirectory, "Data");
        }

        /// <summary>
        /// Steps up to count frames and stops early once Quit is set. A quit the game requested
        /// during a frame is copied into Quit, so every later wait, click or key steps no frames.
        /// </summary>
        public void Frames(int count)
        {
            for (int i = 0; i < count && !Quit; i++)
            {
                EngineLoop.Frame();
                if (EngineLoop.QuitRequested)
                    Quit = true;
            }
        }

        /// <summary>Runs one command line; unknown commands and missing objects are reported, not thrown.</summary>
        public void Execute(string line)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are script comments and do nothing.
            if (line.Length == 0 || line.StartsWith("#"))
                return;
            // The verb is everything before the first space, and the rest is the trimmed
            // remainder. "click   Ship" gives the verb click with the argument Ship, and "show"
            // gives an empty argument.
            int space = line.IndexOf(' ');
            string verb = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            try
            {
                switch (verb)
                {
                    case "click": Click(rest, 0); break;
                    case "rclick": Click(rest, 1); break;
                    case "drag": Drag(rest); break;
                    case "key": Key(rest); break;
                    case "type": Type(rest); break;
                    case "button": GUI.HostPress(rest); Frames(2); break;
                    case "field": Field(rest); break;
                    // int.Parse and float.Parse throw on text that is not a number, and the catch
                    // below turns that into an error line.
                    case "level": OpenLevel(int.Parse(rest)); break;
                    case "menu": Menu(rest); break;
                    case "wait": Wait(float.Parse(rest, CultureInfo.InvariantCulture)); break;
                    case "show": Show(); break;
                    // Steps one frame after Application.Quit so the game can react, then sets Quit
                    // whether or not the engine reported the request.
                    case "quit": Application.Quit(); Frames(1); Quit = true; break;
                    default: output.WriteLine("unknown command: " + verb); break;
                }
            }
            catch (Exception e)
            {
                // Methods called through reflection, as Menu does, throw inside a
                // TargetInvocationException. The inner exception is reported, so the line names
                // the game's own error.
                if (e is TargetInvocationException && e.InnerException != null)
                    e = e.InnerException;
                output.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
            }
        }

        /// <summary>Opens level N through LevelManager where it maps that index, so that it knows the level on screen.</summary>
        void OpenLevel(int index)
        {
            // Without a LevelManager, or when none of its Levels has this Index, the scene is
            // loaded directly by build index.
            LevelManager manager = UnityEngine.Object.FindObjectOfType<LevelManager>();
            LevelManager.Level level = manager == null ? null : manager.Levels.Find(l => l.Index == index);
            if (level != null)
                manager.LoadLevel(level.Type, true);
            else
                UnityEngine.SceneManagement.SceneManager.LoadScene(index);
            Frames(3);
        }

        /// <summary>
        /// Uses unscaled time, so a game that sets the time scale to zero still lets the wait
        /// finish. A zero or negative duration steps no frames.
        /// </summary>
        void Wait(float seconds)
        {
            float end = Time.unscaledTime + seconds;
            while (Time.unscaledTime < end && !Quit)
                Frames(1);
        }

        /// <summary>Types the text one character a frame, as a person types.</summary>
        void Type(string text)
        {
            // Each character gets its own HostTypeText call and frame, so "ab" takes two frames
            // and an empty text takes none.
            foreach (char c in text)
            {
                Input.HostTypeText(c.ToString());
                Frames(1);
            }
        }

        /// <summary>Types TEXT into the N-th IMGUI text field of the next pass (counted from 0 as `show` lists them).</summary>
        void Field(string args)
        {
            // The index is the text before the first space, and the rest is typed untrimmed. "2
            // hello world" sets field 2 to "hello world", while a bare "2" sets it to an empty
            // string.
            int space = args.IndexOf(' ');
            string text = space < 0 ? "" : args.Substring(space + 1);
            GUI.HostSetField(int.Parse(space < 0 ? args : args.Substring(0, space)), text);
            Frames(2);
        }

        /// <summary>
        /// The name is matched against KeyCode ignoring case, so "space" and "Space" both work. An
        /// unknown name throws and is reported as an error.
        /// </summary>
        void Key(string name)
        {
            KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
            Input.HostPressKey(key);
            Frames(2);
        }

        /// <summary>Clicks the named object, or the world point "X Y" (the open sea, where no object stands).</summary>
        void Click(string name, int button)
        {
            // Exactly two parts that both parse as invariant floats form a world point on the z=0
            // plane, projected through Camera.main. Any other text, such as "Boat 3x", is looked
            // up as an object name.
            string[] xy = name.Split(' ');
            float x, y;
            if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                Input.HostSetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(x, y, 0f)));
            else
            {
                GameObject target = FindActive(name);
                if (target == null)
                    return;
                Input.HostSetMousePosition(ScreenPointOf(target));
            }
            // The pointer moves one frame before the press, and the release comes one frame after
            // it. The game sees hover, down and up in three separate frames.
            Frames(1);
            Input.HostSetMouseButton(button, true);
            Frames(1);
            Input.HostSetMouseButton(button, false);
            Frames(2);
        }

        void Drag(string args)
        {
            string[] names = SplitTwo(args);
            GameObject from = FindActive(names[0]);
            // The second name is looked up only when the first was found, so a missing first
            // object gives a single report.
            GameObject to = from == null ? null : FindActive(names[1]);
            if (to == null)
                return;
            Vector3 start = ScreenPointOf(from), end = ScreenPointOf(to);
            Input.HostSetMousePosition(start);
            Frames(1);
            Input.HostSetMouseButton(0, true);
            Frames(1);
            // The pointer moves in 30 equal steps, one per frame. It reaches end exactly on the
            // last step, where i/steps is 1.
            const int steps = 30;
            for (int i = 1; i <= steps; i++)
            {
                Input.HostSetMousePosition(Vector3.Lerp(start, end, i / (float)steps));
                Frames(1);
            }
            Input.HostSetMouseButton(0, false);
            Frames(2);
        }

        /// <summary>Calls the [ContextMenu] item of a component on the named object, as the editor does.</summary>
        void Menu(string args)
        {
            string[] parts = SplitTwo(args);
            GameObject target = FindAny(parts[0]);
            if (target == null)
                return;
            // Walks every component and each of its base types. DeclaredOnly makes each method
            // appear once, at the type that declares it. The first method whose ContextMenu text
            // equals the argument exactly runs with no arguments.
            foreach (Component comp in target.GetComponents<Component>())
            {
                for (Type t = comp.GetType(); t != null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var item = m.GetCustomAttribute<ContextMenu>();
                        if (item != null && item.menuItem == parts[1])
                        {
                            m.Invoke(m.IsStatic ? null : comp, null);
                            output.WriteLine("ran " + parts[1]);
                            Frames(1);
                            return;
                        }
                    }
                }
            }
            output.WriteLine("no menu item: " + parts[1]);
        }

        /// <summary>Splits "A B" where either side may be quoted: "a name" "other".</summary>
        static string[] SplitTwo(string args)
        {
            // Examples: "Ship Deck" gives [Ship, Deck]. "Ship Run Test" gives [Ship, Run Test],
            // because an unquoted second part takes the rest of the line. A quote with no closing
            // quote runs to the end, and missing parts become empty strings.
            var parts = new List<string>();
            int i = 0;
            while (i < args.Length && parts.Count < 2)
            {
                while (i < args.Length && args[i] == ' ') i++;
                if (i >= args.Length) break;
                if (args[i] == '"')
                {
                    int close = args.IndexOf('"', i + 1);
                    if (close < 0) close = args.Length;
                    parts.Add(args.Substring(i + 1, close - i - 1));
                    i = close + 1;
                }
                else if (parts.Count == 1)
                {
                    parts.Add(args.Substring(i).Trim());
                    i = args.Length;
                }
                else
                {
                    int end = args.IndexOf(' ', i);
                    if (end < 0) end = args.Length;
                    parts.Add(args.Substring(i, end - i));
                    i = end;
                }
            }
            while (parts.Count < 2) parts.Add("");
            return parts.ToArray();
        }

        GameObject FindActive(string name)
        {
            // Prefers objects with a Collider2D, so among active objects sharing a name the
            // clickable one wins. Otherwise the first active match in AllGameObjects order is
            // taken.
            GameObject found = EngineLoop.AllGameObjects.FirstOrDefault(g => g.activeInHierarchy && Matches(g, name) && g.GetComponent<Collider2D>() != null)
                ?? EngineLoop.AllGameObjects.FirstOrDefault(g => g.activeInHierarchy && Matches(g, name));
            if (found == null)
                output.WriteLine("no active object: " + name);
            return found;
        }

        GameObject FindAny(string name)
        {
            // Inactive objects match too, so menu items can run on hidden objects.
            GameObject found = EngineLoop.AllGameObjects.FirstOrDefault(g => Matches(g, name));
            if (found == null)
                output.WriteLine("no object: " + name);
            return found;
        }

        static bool Matches(GameObject g, string name)
        {
            // A name matches either the object's own name or its full path from the root, such as
            // CombatScreen/ActorCards/BoatCard0 under the Combat2GUIManager root.
            return g.name == name || PathOf(g) == name;
        }

        static string PathOf(GameObject g)
        {
            Transform parent = g.transform.parent;
            return parent == null ? g.name : PathOf(parent.gameObject) + "/" + g.name;
        }

        /// <summary>The object's collider centre (or position) through the camera that renders its layer.</summary>
        static Vector3 ScreenPointOf(GameObject g)
        {
            Collider2D col = g.GetComponent<Collider2D>();
            Vector3 world = col != null ? col.bounds.center : g.transform.position;
            Camera cam = CameraFor(g);
            return cam != null ? cam.WorldToScreenPoint(world) : world;
        }

        /// <summary>
        /// Only active, enabled cameras whose culling mask includes the object's layer qualify. The
        /// highest depth wins, and on equal depth the first one found stays.
        /// </summary>
        static Camera CameraFor(GameObject g)
        {
            Camera best = null;
            foreach (GameObject o in EngineLoop.AllGameObjects)
            {
                if (!o.activeInHierarchy) continue;
                Camera c = o.GetComponent<Camera>();
                if (c == null || !c.enabled || (c.cullingMask & (1 << g.layer)) == 0) continue;
                if (best == null || c.depth > best.depth) best = c;
            }
            // When none qualifies, Camera.main is used. If that is null too, ScreenPointOf returns
            // the world point unchanged.
            return best ?? Camera.main;
        }

        /// <summary>Prints the level, the active clickable objects and the texts on screen.</summary>
        public void Show()
        {
            // Only active objects with an enabled Collider2D are listed. Duplicate names appear
            // once.
            output.WriteLine("level: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            var clickable = EngineLoop.AllGameObjects
                .Where(g => g.activeInHierarchy && g.GetComponent<Collider2D>() != null && g.GetComponent<Collider2D>().enabled)
                .Select(g => g.name).Distinct().ToList();
            output.WriteLine("clickable: " + string.Join(", ", clickable));
            foreach (GameObject g in EngineLoop.AllGameObjects)
            {
                if (!g.activeInHierarchy) continue;
                // Newlines inside a TextMesh are shown as " / ", so each text stays on one output
                // line.
                TextMesh text = g.GetComponent<TextMesh>();
                if (text != null && !string.IsNullOrEmpty(text.text))
                    output.WriteLine("text " + g.name + ": " + text.text.Replace("\n", " / "));
            }
            foreach (string label in GUI.HostTexts)
                output.WriteLine("gui: " + label);
        }
    }
}
