// Stand-in for the Unity engine (UnityEngine.CircleCollider2D): a circle of radius around offset, scaled by the larger axis of the object's scale.
using System;

namespace UnityEngine
{
    public class CircleCollider2D : Collider2D
    {
        [SerializeField] float m_Radius = 0.5f;

        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        internal override Physics2D.Shape2D WorldShape()
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            return Physics2D.Shape2D.Circle(LocalToWorld(offset), r);
        }
    }
}
