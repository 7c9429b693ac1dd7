// Stand-in for the Unity engine (UnityEngine.QualitySettings): graphics quality settings held in memory (nothing is rendered).
namespace UnityEngine
{
    public static class QualitySettings
    {
        // Unity's default quality level syncs to every vertical blank.
        public static int vSyncCount { get; set; } = 1;
    }
}
