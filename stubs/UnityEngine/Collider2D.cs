// Stand-in for the Unity engine (UnityEngine.Collider2D): base of the 2D shapes that Physics2D queries test against (world shape from the transform).
namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        // Serialized fields, so Instantiate copies them as Unity's serializer would.
        [SerializeField] Vector2 m_Offset;
        [SerializeField] bool m_IsTrigger;

        public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

        /// <summary>The Rigidbody2D on this object or its nearest parent, if any.</summary>
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var rb = t.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        /// <summary>World-space axis-aligned box around the shape (z at the object's position, no depth).</summary>
        public Bounds bounds
        {
            get
            {
                Vector2 min, max;
                WorldShape().GetMinMax(out min, out max);
                float z = transform.position.z;
                return new Bounds(new Vector3((min.x + max.x) * 0.5f, (min.y + max.y) * 0.5f, z),
                                  new Vector3(max.x - min.x, max.y - min.y, 0f));
            }
        }

        public bool OverlapPoint(Vector2 point)
        {
            return WorldShape().Contains(point);
        }

        /// <summary>The shape placed in the world through this object's position, rotation and lossy scale.</summary>
        internal abstract Physics2D.Shape2D WorldShape();

        internal Vector2 LocalToWorld(Vector2 p)
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            Vector3 v = t.rotation * new Vector3(p.x * s.x, p.y * s.y, 0f);
            Vector3 pos = t.position;
            return new Vector2(pos.x + v.x, pos.y + v.y);
        }
    }
}
