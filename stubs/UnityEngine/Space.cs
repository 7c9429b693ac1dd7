// Stand-in for the Unity engine (UnityEngine.Space): local or world coordinates for Transform moves.
namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1
    }
}
