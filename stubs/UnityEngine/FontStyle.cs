// Stand-in for the Unity engine (UnityEngine.FontStyle): normal, bold, italic or both.
namespace UnityEngine
{
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
}
