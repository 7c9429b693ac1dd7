// Stand-in for the Unity engine (UnityEngine.CharacterInfo): metrics of one glyph of a font, in pixels.
namespace UnityEngine
{
    public struct CharacterInfo
    {
        public int index;
        public int size;
        public FontStyle style;
        public int advance;
        public int bearing;
        public int minX;
        public int maxX;
        public int minY;
        public int maxY;

        public int glyphWidth { get { return maxX - minX; } }
        public int glyphHeight { get { return maxY - minY; } }
    }
}
