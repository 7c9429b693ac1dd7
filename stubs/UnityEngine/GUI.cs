// Stand-in for the Unity engine (UnityEngine.GUI): fixed-rect immediate-mode controls; each OnGUI pass records what it draws and answers host presses and mouse clicks.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        // Texts drawn during the last (or current) OnGUI pass, in drawing order.
        static readonly List<string> texts = new List<string>();
        static string pendingPress, activePress;
        static readonly Dictionary<int, string> pendingFields = new Dictionary<int, string>();
        static readonly Dictionary<int, string> activeFields = new Dictionary<int, string>();
        static int fieldCount;

        public static Color color { get; set; } = Color.white;
        public static bool changed { get; set; }
        public static string tooltip { get; set; } = "";

        // ---- host side ----

        /// <summary>Labels, boxes and controls recorded during the last OnGUI pass:
        /// labels/boxes as their text, "[button] t", "[x] t" / "[ ] t" for toggles,
        /// "[selected] t" for the chosen cell of a toolbar/selection grid, "[field n: value]".</summary>
        public static IReadOnlyList<string> HostTexts => texts;

        /// <summary>True when the press given to HostPress was taken by a control in the last pass.</summary>
        public static bool HostPressUsed { get; private set; }

        /// <summary>In the next pass the first Button/Toggle/toolbar cell whose text equals label is pressed once.
        /// A prefix copied from HostTexts ("[button] ", "[x] ", "[ ] ", "[selected] ") is ignored.</summary>
        public static void HostPress(string label)
        {
            label = label ?? "";
            foreach (string prefix in new[] { "[button] ", "[x] ", "[ ] ", "[selected] " })
                if (label.StartsWith(prefix, System.StringComparison.Ordinal))
                {
                    label = label.Substring(prefix.Length);
                    break;
                }
            pendingPress = label;
        }

        /// <summary>In the next pass the n-th text field (0-based, in drawing order) returns text once.</summary>
        public static void HostSetField(int fieldIndexInPass, string text) { pendingFields[fieldIndexInPass] = text; }

        public static void HostBeginOnGUI()
        {
            texts.Clear();
            fieldCount = 0;
            changed = false;
            tooltip = "";
            activePress = pendingPress;
            pendingPress = null;
            HostPressUsed = false;
            activeFields.Clear();
            foreach (var kv in pendingFields)
                activeFields[kv.Key] = kv.Value;
            pendingFields.Clear();
            Vector3 mouse = Input.mousePosition;
            Event.current = new Event(EventType.Repaint, new Vector2(mouse.x, Screen.height - mouse.y));
            GUILayout.HostReset();
        }

        public static void HostEndOnGUI()
        {
            GUILayout.HostCheckBalanced();
            activePress = null;
            activeFields.Clear();
            Event.current = null;
        }

        // ---- shared by GUI and GUILayout ----

        internal static void Record(string text)
        {
            if (!string.IsNullOrEmpty(text))
                texts.Add(text);
        }

        internal static void RecordControl(string text) { texts.Add(text); }

        // True once if the host pressed this text in this pass.
        internal static bool TakePress(string text)
        {
            if (activePress == null || activePress != (text ?? ""))
                return false;
            activePress = null;
            HostPressUsed = true;
            return true;
        }

        // Unity's button fires when the left mouse button is released over it.
        internal static bool Clicked(Rect position)
        {
            return Event.current != null && Input.GetMouseButtonUp(0) && position.Contains(Event.current.mousePosition);
        }

        internal static void Hover(Rect position, GUIContent content)
        {
            if (content != null && !string.IsNullOrEmpty(content.tooltip) && Event.current != null
                && position.Contains(Event.current.mousePosition))
                tooltip = content.tooltip;
        }

        internal static string Field(string text, int maxLength)
        {
            int index = fieldCount++;
            string value = text ?? "";
            if (activeFields.TryGetValue(index, out string typed))
            {
                activeFields.Remove(index);
                typed = typed ?? "";
                if (maxLength >= 0 && typed.Length > maxLength)
                    typed = typed.Substring(0, maxLength);
                if (typed != value)
                    changed = true;
                value = typed;
            }
            RecordControl("[field " + index + ": " + value + "]");
            return value;
        }

        internal static bool ToggleValue(bool value, string text, bool clicked)
        {
            bool pressed = TakePress(text) || clicked;
            if (pressed)
            {
                value = !value;
                changed = true;
            }
            RecordControl((value ? "[x] " : "[ ] ") + text);
            return value;
        }

        internal static int Choice(int selected, string[] labels, int clickedIndex)
        {
            int result = selected;
            if (labels == null)
                return result;
            for (int i = 0; i < labels.Length; i++)
                if (TakePress(labels[i]))
                {
                    result = i;
                    break;
                }
            if (clickedIndex >= 0 && clickedIndex < labels.Length)
                result = clickedIndex;
            if (result != selected)
                changed = true;
            for (int i = 0; i < labels.Length; i++)
                RecordControl((i == result ? "[selected] " : "[button] ") + labels[i]);
            return result;
        }

        internal static bool ButtonPressed(string text, bool clicked)
        {
            bool pressed = TakePress(text) || clicked;
            if (pressed)
                changed = true;
            RecordControl("[button] " + text);
            return pressed;
        }

        // ---- Unity API ----

        public static void Label(Rect position, string text) { Label(position, new GUIContent(text), null); }
        public static void Label(Rect position, string text, GUIStyle style) { Label(position, new GUIContent(text), style); }
        public static void Label(Rect position, GUIContent content) { Label(position, content, null); }
        public static void Label(Rect position, GUIContent content, GUIStyle style)
        {
            Hover(position, content);
            Record(content?.text);
        }

        public static void Box(Rect position, string text) { Box(position, new GUIContent(text), null); }
        public static void Box(Rect position, string text, GUIStyle style) { Box(position, new GUIContent(text), style); }
        public static void Box(Rect position, GUIContent content) { Box(position, content, null); }
        public static void Box(Rect position, GUIContent content, GUIStyle style)
        {
            Hover(position, content);
            Record(content?.text);
        }

        public static bool Button(Rect position, string text) { return Button(position, new GUIContent(text), null); }
        public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, new GUIContent(text), style); }
        public static bool Button(Rect position, GUIContent content) { return Button(position, content, null); }
        public static bool Button(Rect position, GUIContent content, GUIStyle style)
        {
            Hover(position, content);
            return ButtonPressed(content?.text ?? "", Clicked(position));
        }

        public static bool Toggle(Rect position, bool value, string text) { return Toggle(position, value, new GUIContent(text)); }
        public static bool Toggle(Rect position, bool value, GUIContent content)
        {
            Hover(position, content);
            return ToggleValue(value, content?.text ?? "", Clicked(position));
        }

        public static string TextField(Rect position, string text) { return Field(text, -1); }
        public static string TextField(Rect position, string text, int maxLength) { return Field(text, maxLength); }

        /// <summary>A row of cells across the rect; returns the selected index.</summary>
        public static int Toolbar(Rect position, int selected, string[] texts)
        {
            int clicked = -1;
            if (texts != null && texts.Length > 0 && Clicked(position))
            {
                float cell = position.width / texts.Length;
                clicked = Mathf.Clamp((int)((Event.current.mousePosition.x - position.x) / cell), 0, texts.Length - 1);
            }
            return Choice(selected, texts, clicked);
        }
    }
}
