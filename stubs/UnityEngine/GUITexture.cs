// Stand-in for the Unity engine (UnityEngine.GUITexture): a flat screen image; holds its texture and colour.
namespace UnityEngine
{
    public sealed class GUITexture : Behaviour
    {
        [SerializeField] Texture m_Texture;
        [SerializeField] Color m_Color = new Color(0.5f, 0.5f, 0.5f, 0.5f);

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }
}
