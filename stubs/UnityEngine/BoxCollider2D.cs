// Stand-in for the Unity engine (UnityEngine.BoxCollider2D): a rectangle of size around offset, in the object's local space.
namespace UnityEngine
{
    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = new Vector2(1f, 1f);

        public Vector2 size { get { return m_Size; } set { m_Size = value; } }

        internal override Physics2D.Shape2D WorldShape()
        {
            Vector2 h = new Vector2(size.x * 0.5f, size.y * 0.5f);
            Vector2 o = offset;
            var corners = new[]
            {
                LocalToWorld(new Vector2(o.x - h.x, o.y - h.y)),
                LocalToWorld(new Vector2(o.x + h.x, o.y - h.y)),
                LocalToWorld(new Vector2(o.x + h.x, o.y + h.y)),
                LocalToWorld(new Vector2(o.x - h.x, o.y + h.y)),
            };
            return Physics2D.Shape2D.Polygon(corners);
        }
    }
}
