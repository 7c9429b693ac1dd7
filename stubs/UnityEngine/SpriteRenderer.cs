// Stand-in for the Unity engine (UnityEngine.SpriteRenderer): holds the sprite, tint and flips; bounds come from the sprite.
namespace UnityEngine
{
    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = new Color(1f, 1f, 1f, 1f);
        [SerializeField] bool m_FlipX;
        [SerializeField] bool m_FlipY;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public bool flipX { get { return m_FlipX; } set { m_FlipX = value; } }
        public bool flipY { get { return m_FlipY; } set { m_FlipY = value; } }

        protected override bool GetLocalBounds(out Bounds local)
        {
            if (m_Sprite == null) { local = new Bounds(Vector3.zero, Vector3.zero); return false; }
            local = m_Sprite.bounds;
            Vector3 c = local.center;
            if (m_FlipX) c.x = -c.x;
            if (m_FlipY) c.y = -c.y;
            local.center = c;
            return true;
        }
    }
}
