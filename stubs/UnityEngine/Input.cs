// Stand-in for the Unity engine (UnityEngine.Input): keyboard/mouse state fed by the host through the Host* methods, read per frame by scripts.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public static class Input
    {
        // Keys and mouse buttons share one table: mouse button n is KeyCode.Mouse0 + n.
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> downThisFrame = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> upThisFrame = new HashSet<KeyCode>();
        // Each host change waits in a queue; one change per key is applied per frame, so a
        // press and release given together show as down in one frame and up in the next.
        static readonly Dictionary<KeyCode, Queue<bool>> pending = new Dictionary<KeyCode, Queue<bool>>();
        static readonly StringBuilder pendingText = new StringBuilder();
        static float pendingScroll;
        static float scroll;
        static bool inFrame;

        public static Vector3 mousePosition { get; private set; }
        public static string inputString { get; private set; } = "";
        public static bool anyKey { get { return held.Count > 0; } }
        public static bool anyKeyDown { get { return downThisFrame.Count > 0; } }
        public static bool mousePresent { get { return true; } }

        // ---- host side ----

        /// <summary>Called by the engine loop at the start of each frame.</summary>
        public static void HostBeginFrame()
        {
            downThisFrame.Clear();
            upThisFrame.Clear();
            foreach (var pair in pending)
            {
                if (pair.Value.Count > 0)
                    Apply(pair.Key, pair.Value.Dequeue());
            }
            inputString = pendingText.ToString();
            pendingText.Clear();
            scroll = pendingScroll;
            pendingScroll = 0f;
            inFrame = true;
        }

        /// <summary>Called by the engine loop at the end of each frame.</summary>
        public static void HostEndFrame()
        {
            inFrame = false;
        }

        /// <summary>Forgets all input state (for a fresh run).</summary>
        public static void HostReset()
        {
            held.Clear(); downThisFrame.Clear(); upThisFrame.Clear(); pending.Clear();
            pendingText.Clear(); inputString = ""; scroll = pendingScroll = 0f; inFrame = false;
            mousePosition = Vector3.zero;
        }

        public static void HostSetMousePosition(Vector3 screenPos)
        {
            mousePosition = screenPos;
        }

        public static void HostSetMouseButton(int button, bool down)
        {
            Queue(KeyCode.Mouse0 + button, down);
        }

        /// <summary>The key is down this frame (or the next one, if called between frames) and up the frame after.</summary>
        public static void HostPressKey(KeyCode key)
        {
            // As the engine does, Backspace and Return also come as characters in inputString.
            if (key == KeyCode.Backspace) HostTypeText("\b");
            if (key == KeyCode.Return || key == KeyCode.KeypadEnter) HostTypeText("\n");
            Queue(key, true);
            Queue(key, false);
        }

        public static void HostSetKey(KeyCode key, bool down)
        {
            Queue(key, down);
        }

        public static void HostTypeText(string text)
        {
            if (string.IsNullOrEmpty(text)) return;
            if (inFrame) inputString += text;
            else pendingText.Append(text);
        }

        /// <summary>Mouse wheel movement reported by GetAxis("Mouse ScrollWheel") for one frame.</summary>
        public static void HostScroll(float delta)
        {
            if (inFrame) scroll += delta;
            else pendingScroll += delta;
        }

        static void Queue(KeyCode key, bool down)
        {
            Queue<bool> q;
            if (!pending.TryGetValue(key, out q))
            {
                q = new Queue<bool>();
                pending[key] = q;
            }
            // Inside a frame the change shows at once if nothing else is waiting for that key.
            if (inFrame && q.Count == 0 && !downThisFrame.Contains(key) && !upThisFrame.Contains(key))
                Apply(key, down);
            else
                q.Enqueue(down);
        }

        static void Apply(KeyCode key, bool down)
        {
            if (down && held.Add(key)) downThisFrame.Add(key);
            else if (!down && held.Remove(key)) upThisFrame.Add(key);
        }

        // ---- script side ----

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return downThisFrame.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return upThisFrame.Contains(key); }
        public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }

        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        // Virtual buttons with Unity's default input settings.
        public static bool GetButton(string name) { return AnyOf(ButtonKeys(name), GetKey); }
        public static bool GetButtonDown(string name) { return AnyOf(ButtonKeys(name), GetKeyDown); }
        public static bool GetButtonUp(string name) { return AnyOf(ButtonKeys(name), GetKeyUp); }

        public static float GetAxis(string name)
        {
            switch (name)
            {
                case "Mouse ScrollWheel": return scroll;
                case "Horizontal":
                    return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
                case "Vertical":
                    return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
                default: return 0f;
            }
        }

        public static float GetAxisRaw(string name) { return GetAxis(name); }

        static KeyCode[] ButtonKeys(string name)
        {
            switch (name)
            {
                case "Fire1": return new[] { KeyCode.LeftControl, KeyCode.Mouse0 };
                case "Fire2": return new[] { KeyCode.LeftAlt, KeyCode.Mouse1 };
                case "Fire3": return new[] { KeyCode.LeftShift, KeyCode.Mouse2 };
                case "Jump": return new[] { KeyCode.Space };
                case "Submit": return new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space };
                case "Cancel": return new[] { KeyCode.Escape };
                default: throw new ArgumentException("Input Button " + name + " is not setup.");
            }
        }

        static bool AnyOf(KeyCode[] keys, Func<KeyCode, bool> test)
        {
            foreach (var k in keys) if (test(k)) return true;
            return false;
        }

        /// <summary>Unity's key names: "a", "1", "space", "left shift", "up", "[1]", "f1", "mouse 0"...</summary>
        static KeyCode KeyFromName(string name)
        {
            string n = (name ?? "").Trim().ToLowerInvariant();
            if (n.Length == 1)
            {
                char c = n[0];
                if (c >= 'a' && c <= 'z') return KeyCode.A + (c - 'a');
                if (c >= '0' && c <= '9') return KeyCode.Alpha0 + (c - '0');
                return (KeyCode)c;
            }
            if (n.Length == 3 && n[0] == '[' && n[2] == ']' && char.IsDigit(n[1])) return KeyCode.Keypad0 + (n[1] - '0');
            if (n.StartsWith("mouse ")) return KeyCode.Mouse0 + int.Parse(n.Substring(6));
            switch (n)
            {
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "enter": return KeyCode.KeypadEnter;
                case "page up": return KeyCode.PageUp;
                case "page down": return KeyCode.PageDown;
            }
            KeyCode k;
            if (Enum.TryParse(n.Replace(" ", ""), true, out k)) return k;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }
    }
}
