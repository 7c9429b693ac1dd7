// Stand-in for the Unity engine (UnityEngine.DistanceJoint2D): keeps this object's dynamic body at a distance from the connected body (or a world point).
namespace UnityEngine
{
    public class DistanceJoint2D : Behaviour
    {
        [SerializeField] Rigidbody2D m_ConnectedBody;
        [SerializeField] Vector2 m_Anchor;
        [SerializeField] Vector2 m_ConnectedAnchor;
        [SerializeField] float m_Distance = 1f;
        [SerializeField] bool m_AutoConfigureDistance = true;
        [SerializeField] bool m_MaxDistanceOnly;

        public Vector2 anchor { get { return m_Anchor; } set { m_Anchor = value; } }
        /// <summary>Local to the connected body, or a world point when there is none.</summary>
        public Vector2 connectedAnchor { get { return m_ConnectedAnchor; } set { m_ConnectedAnchor = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }
        public bool autoConfigureDistance { get { return m_AutoConfigureDistance; } set { m_AutoConfigureDistance = value; } }
        public bool maxDistanceOnly { get { return m_MaxDistanceOnly; } set { m_MaxDistanceOnly = value; } }

        /// <summary>With autoConfigureDistance on, connecting takes the current separation as the joint length.</summary>
        public Rigidbody2D connectedBody
        {
            get { return m_ConnectedBody; }
            set
            {
                m_ConnectedBody = value;
                if (m_AutoConfigureDistance && value != null)
                    m_Distance = (OtherPoint() - OwnPoint()).magnitude;
            }
        }

        Vector2 OwnPoint() { return (Vector2)transform.position + m_Anchor; }

        Vector2 OtherPoint()
        {
            if (m_ConnectedBody == null) return m_ConnectedAnchor;
            return (Vector2)m_ConnectedBody.transform.position + m_ConnectedAnchor;
        }

        /// <summary>Moves this object's dynamic body onto the joint length and drops its velocity away from the anchor.</summary>
        internal void Solve()
        {
            var body = GetComponent<Rigidbody2D>();
            if (body == null || body.isKinematic) return;
            Vector2 own = OwnPoint(), other = OtherPoint();
            Vector2 d = own - other;
            float len = d.magnitude;
            if (len < 1e-6f) return;
            if (m_MaxDistanceOnly && len <= m_Distance) return;
            Vector2 n = d / len;
            Vector2 fix = n * (m_Distance - len);
            Vector3 p = transform.position;
            transform.position = new Vector3(p.x + fix.x, p.y + fix.y, p.z);
            Vector2 v = body.velocity;
            float radial = v.x * n.x + v.y * n.y;
            if (len > m_Distance && radial > 0f) body.velocity = v - n * radial;
        }
    }
}
