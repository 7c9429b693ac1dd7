// Stand-in for the Unity engine (UnityEngine.GUILayoutOption): a fixed width/height request passed to GUILayout controls (held, not laid out).
namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal enum Kind { Width, Height }

        internal readonly Kind kind;
        internal readonly float value;

        internal GUILayoutOption(Kind kind, float value)
        {
            this.kind = kind;
            this.value = value;
        }
    }
}
