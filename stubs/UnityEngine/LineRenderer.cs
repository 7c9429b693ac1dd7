// Stand-in for the Unity engine (UnityEngine.LineRenderer): holds the line's points, widths and colours (nothing is drawn).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Holds the points in an array that positionCount reallocates, keeping the first points and
    /// filling new slots with Vector3.zero; widths, colours, loop and useWorldSpace are only stored
    /// and change nothing, whereas Unity's LineRenderer draws the line from them.
    /// </summary>
    public sealed class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = new Vector3[0];
        [SerializeField] bool m_UseWorldSpace = true;
        [SerializeField] bool m_Loop;
        [SerializeField] float m_StartWidth = 1f;
        [SerializeField] float m_EndWidth = 1f;
        [SerializeField] Color m_StartColor = new Color(1f, 1f, 1f, 1f);
        [SerializeField] Color m_EndColor = new Color(1f, 1f, 1f, 1f);

        public int positionCount
        {
            get { return m_Positions.Length; }
            set
            {
                if (value < 0) value = 0;
                var resized = new Vector3[value];
                Array.Copy(m_Positions, resized, Math.Min(value, m_Positions.Length));
                m_Positions = resized;
            }
        }

        [Obsolete("Use positionCount")]
        public void SetVertexCount(int count) { positionCount = count; }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length)
                throw new IndexOutOfRangeException("LineRenderer.SetPosition index out of bounds");
            m_Positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= m_Positions.Length)
                throw new IndexOutOfRangeException("LineRenderer.GetPosition index out of bounds");
            return m_Positions[index];
        }

        // Sets as many points as given, up to positionCount (as Unity does).
        public void SetPositions(Vector3[] positions)
        {
            if (positions == null) return;
            Array.Copy(positions, m_Positions, Math.Min(positions.Length, m_Positions.Length));
        }

        public int GetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, m_Positions.Length);
            Array.Copy(m_Positions, positions, n);
            return n;
        }

        public bool useWorldSpace { get { return m_UseWorldSpace; } set { m_UseWorldSpace = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public float startWidth { get { return m_StartWidth; } set { m_StartWidth = value; } }
        public float endWidth { get { return m_EndWidth; } set { m_EndWidth = value; } }
        public Color startColor { get { return m_StartColor; } set { m_StartColor = value; } }
        public Color endColor { get { return m_EndColor; } set { m_EndColor = value; } }

        [Obsolete("Use startWidth and endWidth")]
        public void SetWidth(float start, float end) { m_StartWidth = start; m_EndWidth = end; }

        [Obsolete("Use startColor and endColor")]
        public void SetColors(Color start, Color end) { m_StartColor = start; m_EndColor = end; }
    }
}
