// Stand-in for the Unity engine (UnityEngine.UI.Text): a uGUI text element; holds its text, font and colour.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Font m_Font;
        [SerializeField] int m_FontSize = 14;
        [SerializeField] Color m_Color = new Color(0.196f, 0.196f, 0.196f, 1f);

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public Font font { get { return m_Font; } set { m_Font = value; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }
}
