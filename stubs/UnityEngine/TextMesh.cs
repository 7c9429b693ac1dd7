// Stand-in for the Unity engine (UnityEngine.TextMesh): holds text and its look; lays the text out with the font's glyph metrics for bounds.
using System.Text.RegularExpressions;

namespace UnityEngine
{
    [RequireComponent(typeof(MeshRenderer))]
    public sealed class TextMesh : Component
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Font m_Font = Font.Default;
        [SerializeField] int m_FontSize;
        [SerializeField] FontStyle m_FontStyle = FontStyle.Normal;
        [SerializeField] float m_OffsetZ;
        [SerializeField] float m_CharacterSize = 1f;
        [SerializeField] float m_LineSpacing = 1f;
        [SerializeField] TextAnchor m_Anchor = TextAnchor.UpperLeft;
        [SerializeField] TextAlignment m_Alignment = TextAlignment.Left;
        [SerializeField] float m_TabSize = 4f;
        [SerializeField] bool m_RichText = true;
        [SerializeField] Color m_Color = new Color(1f, 1f, 1f, 1f);

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public Font font { get { return m_Font; } set { m_Font = value; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public FontStyle fontStyle { get { return m_FontStyle; } set { m_FontStyle = value; } }
        public float offsetZ { get { return m_OffsetZ; } set { m_OffsetZ = value; } }
        public float characterSize { get { return m_CharacterSize; } set { m_CharacterSize = value; } }
        public float lineSpacing { get { return m_LineSpacing; } set { m_LineSpacing = value; } }
        public TextAnchor anchor { get { return m_Anchor; } set { m_Anchor = value; } }
        public TextAlignment alignment { get { return m_Alignment; } set { m_Alignment = value; } }
        public float tabSize { get { return m_TabSize; } set { m_TabSize = value; } }
        public bool richText { get { return m_RichText; } set { m_RichText = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }

        static readonly Regex richTag = new Regex(@"</?(b|i|color|size|material|quad)(=[^>]*)?>", RegexOptions.IgnoreCase);

        // Local box of the laid-out text: glyph advances * characterSize * 0.1 (scaled by fontSize against the
        // font's own size), lines of font.lineHeight spaced by lineSpacing, placed around the anchor.
        internal bool GetLocalBounds(out Bounds local)
        {
            local = new Bounds(Vector3.zero, Vector3.zero);
            if (m_Font == null || string.IsNullOrEmpty(m_Text)) return false;
            string shown = m_RichText ? richTag.Replace(m_Text, "") : m_Text;
            string[] lines = shown.Split('\n');
            float unit = m_CharacterSize * 0.1f * (m_FontSize > 0 ? (float)m_FontSize / m_Font.fontSize : 1f);
            float widest = 0f;
            foreach (string line in lines)
            {
                float w = 0f;
                foreach (char c in line)
                {
                    CharacterInfo info;
                    if (c == '\t')
                    {
                        if (m_Font.GetCharacterInfo(' ', out info, 0, m_FontStyle)) w += info.advance * m_TabSize;
                    }
                    else if (m_Font.GetCharacterInfo(c, out info, 0, m_FontStyle)) w += info.advance;
                }
                widest = Mathf.Max(widest, w);
            }
            float width = widest * unit;
            float lineHeight = m_Font.lineHeight * unit;
            float height = lineHeight + lineHeight * m_LineSpacing * (lines.Length - 1);

            int column = (int)m_Anchor % 3;   // 0 left, 1 centre, 2 right
            int row = (int)m_Anchor / 3;      // 0 upper, 1 middle, 2 lower
            float cx = column == 0 ? width * 0.5f : column == 1 ? 0f : -width * 0.5f;
            float cy = row == 0 ? -height * 0.5f : row == 1 ? 0f : height * 0.5f;
            local = new Bounds(new Vector3(cx, cy, m_OffsetZ), new Vector3(width, height, 0f));
            return true;
        }
    }
}
