// Stand-in for the Unity engine (UnityEngine.GUIStyle): how a GUI control looks; CalcSize estimates text size from the font size.
using System;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    [Serializable]
    public class GUIStyle
    {
        // Unity's built-in font size when a style leaves fontSize at 0.
        const int DefaultFontSize = 13;

        [SerializeField] GUIStyleState m_Normal = new GUIStyleState();
        [SerializeField] int m_FontSize;
        [SerializeField] bool m_RichText = true;

        public GUIStyleState normal { get => m_Normal; set => m_Normal = value; }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
        public bool richText { get => m_RichText; set => m_RichText = value; }

        static readonly Regex Tags = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>");

        /// <summary>Width and height of the content on one line per text line: about 0.6 of the
        /// font size per character and 1.2 of it per line (rich-text tags take no room).</summary>
        public Vector2 CalcSize(GUIContent content)
        {
            int size = m_FontSize > 0 ? m_FontSize : DefaultFontSize;
            string text = content?.text ?? "";
            if (m_RichText)
                text = Tags.Replace(text, "");
            string[] lines = text.Split('\n');
            int longest = 0;
            foreach (string line in lines)
                longest = Math.Max(longest, line.Length);
            return new Vector2(longest * size * 0.6f, lines.Length * size * 1.2f);
        }
    }
}
