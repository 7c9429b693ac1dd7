// Stand-in for the Unity engine (UnityEngine.Rigidbody2D): a body that Physics2D.Simulate moves by its velocity (no gravity or collision response).
namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        [SerializeField] Vector2 m_Velocity;
        [SerializeField] float m_AngularVelocity;
        [SerializeField] bool m_IsKinematic;
        [SerializeField] bool m_Simulated = true;
        [SerializeField] float m_Mass = 1f;

        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        /// <summary>Degrees per second.</summary>
        public float angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }
        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
        public bool simulated { get { return m_Simulated; } set { m_Simulated = value; } }
        public float mass { get { return m_Mass; } set { m_Mass = value; } }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        /// <summary>Degrees about Z.</summary>
        public float rotation
        {
            get { return transform.eulerAngles.z; }
            set { Vector3 e = transform.eulerAngles; transform.eulerAngles = new Vector3(e.x, e.y, value); }
        }

        public void MovePosition(Vector2 position) { this.position = position; }

        /// <summary>Both kinematic and dynamic bodies move by their velocity, as in Unity.</summary>
        internal void Step(float dt)
        {
            if (m_Velocity.x != 0f || m_Velocity.y != 0f)
            {
                Vector3 p = transform.position;
                transform.position = new Vector3(p.x + m_Velocity.x * dt, p.y + m_Velocity.y * dt, p.z);
            }
            if (m_AngularVelocity != 0f) rotation = rotation + m_AngularVelocity * dt;
        }
    }
}
