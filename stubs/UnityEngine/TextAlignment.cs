// Stand-in for the Unity engine (UnityEngine.TextAlignment): how lines of a TextMesh line up with each other.
namespace UnityEngine
{
    public enum TextAlignment { Left = 0, Center = 1, Right = 2 }
}
