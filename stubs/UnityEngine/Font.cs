// Stand-in for the Unity engine (UnityEngine.Font): a font with made-up but consistent glyph metrics (no font files are read).
namespace UnityEngine
{
    public sealed class Font : Object
    {
        static Font builtin;

        public Font() { name = "Arial"; }
        public Font(string name) { this.name = name; }

        // The default font a new TextMesh uses (Unity's editor assigns its built-in Arial).
        internal static Font Default
        {
            get
            {
                if (ReferenceEquals(builtin, null)) builtin = new Font("Arial");
                return builtin;
            }
        }

        // Size in pixels the glyph metrics are given at (Unity's dynamic fonts default to 16).
        public int fontSize { get; set; } = 16;
        public bool dynamic { get; set; } = true;
        public int lineHeight { get { return Mathf.RoundToInt(fontSize * 1.15f); } }
        public int ascent { get { return Mathf.RoundToInt(fontSize * 0.8f); } }
        public Material material { get; set; }

        // Dynamic fonts render glyphs on request; the metrics here need no texture.
        public void RequestCharactersInTexture(string characters) { }
        public void RequestCharactersInTexture(string characters, int size) { }
        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }

        public bool HasCharacter(char c) { return c >= ' '; }

        public bool GetCharacterInfo(char ch, out CharacterInfo info) { return GetCharacterInfo(ch, out info, 0, FontStyle.Normal); }

        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size) { return GetCharacterInfo(ch, out info, size, FontStyle.Normal); }

        // Width classes: narrow punctuation and thin letters, wide m/w, capitals, everything else; bold is 10% wider.
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
        {
            info = new CharacterInfo();
            if (ch < ' ') return false;
            int px = size > 0 ? size : fontSize;
            float factor;
            if (ch == ' ') factor = 0.28f;
            else if ("il.,:;'!|`jI1()[]{}".IndexOf(ch) >= 0) factor = 0.3f;
            else if ("mwMW@".IndexOf(ch) >= 0) factor = 0.85f;
            else if (char.IsUpper(ch)) factor = 0.65f;
            else factor = 0.55f;
            if (style == FontStyle.Bold || style == FontStyle.BoldAndItalic) factor *= 1.1f;
            info.index = ch;
            info.size = size;
            info.style = style;
            info.advance = Mathf.Max(1, Mathf.RoundToInt(px * factor));
            info.bearing = 0;
            info.minX = 0;
            info.maxX = ch == ' ' ? 0 : info.advance;
            info.minY = -Mathf.RoundToInt(px * 0.2f);
            info.maxY = Mathf.RoundToInt(px * 0.75f);
            return true;
        }
    }
}
