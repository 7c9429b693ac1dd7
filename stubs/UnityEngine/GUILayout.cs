// Stand-in for the Unity engine (UnityEngine.GUILayout): auto-layout controls; they record and answer like GUI's (no rects are computed, so only host presses reach them).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUILayout
    {
        // Open areas/groups of the current pass, to report unbalanced Begin/End calls as Unity does.
        static readonly Stack<string> groups = new Stack<string>();

        internal static void HostReset() { groups.Clear(); }

        internal static void HostCheckBalanced()
        {
            if (groups.Count > 0)
                Debug.LogError("GUILayout: " + groups.Count + " Begin call(s) without a matching End in this OnGUI pass (innermost: " + groups.Peek() + ")");
            groups.Clear();
        }

        static void End(string kind)
        {
            if (groups.Count == 0 || groups.Peek() != kind)
            {
                Debug.LogError("GUILayout: End" + kind + " called without a matching Begin" + kind);
                return;
            }
            groups.Pop();
        }

        public static void BeginArea(Rect screenRect) { groups.Push("Area"); }
        public static void EndArea() { End("Area"); }
        public static void BeginHorizontal(params GUILayoutOption[] options) { groups.Push("Horizontal"); }
        public static void EndHorizontal() { End("Horizontal"); }
        public static void BeginVertical(params GUILayoutOption[] options) { groups.Push("Vertical"); }
        public static void EndVertical() { End("Vertical"); }

        /// <summary>
        /// Space and FlexibleSpace are empty in this stub, since it computes no layout, unlike
        /// Unity, which inserts gaps between controls.
        /// </summary>
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }

        public static GUILayoutOption Width(float width) { return new GUILayoutOption(GUILayoutOption.Kind.Width, width); }

        public static void Label(string text, params GUILayoutOption[] options) { GUI.Record(text); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Record(text); }
        public static void Label(GUIContent content, params GUILayoutOption[] options) { GUI.Record(content?.text); }
        public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { GUI.Record(content?.text); }

        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.ButtonPressed(text ?? "", false); }
        public static bool Button(GUIContent content, params GUILayoutOption[] options) { return GUI.ButtonPressed(content?.text ?? "", false); }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.ToggleValue(value, text ?? "", false); }
        public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] options) { return GUI.ToggleValue(value, content?.text ?? "", false); }

        public static string TextField(string text, params GUILayoutOption[] options) { return GUI.Field(text, -1); }

        /// <summary>Cells laid out xCount per row; returns the selected index.</summary>
        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
        {
            // xCount and options are ignored in this stub, unlike Unity, which lays the cells out
            // xCount per row.
            return GUI.Choice(selected, texts, -1);
        }
    }
}
