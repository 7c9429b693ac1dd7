// Stand-in for the Unity engine (UnityEngine.Gizmos): editor scene-view drawing; here only the colour is held, lines are not drawn.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}
