// Stand-in for the Unity engine (UnityEngine.GUIContent): the text and tooltip a GUI control shows.
namespace UnityEngine
{
    public class GUIContent
    {
        public string text { get; set; }
        public string tooltip { get; set; }

        public GUIContent(string text) : this(text, "") { }

        public GUIContent(string text, string tooltip)
        {
            this.text = text ?? "";
            this.tooltip = tooltip ?? "";
        }
    }
}
