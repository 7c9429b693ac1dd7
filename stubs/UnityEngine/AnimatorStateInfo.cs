// Stand-in for the Unity engine (UnityEngine.AnimatorStateInfo): a snapshot of one animator layer's state (names as hashes, time).
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        readonly int m_FullPath;
        readonly int m_ShortName;
        readonly float m_NormalizedTime;
        readonly float m_Length;
        readonly float m_Speed;
        readonly bool m_Loop;
        readonly int m_Tag;

        /// <summary>
        /// Unity gives this struct no public constructor; this stub adds one so a state can be
        /// built directly.
        /// </summary>
        public AnimatorStateInfo(int fullPathHash, int shortNameHash, float normalizedTime, float length, float speed, bool loop, int tagHash)
        {
            m_FullPath = fullPathHash;
            m_ShortName = shortNameHash;
            m_NormalizedTime = normalizedTime;
            m_Length = length;
            m_Speed = speed;
            m_Loop = loop;
            m_Tag = tagHash;
        }

        public int fullPathHash { get { return m_FullPath; } }
        public int shortNameHash { get { return m_ShortName; } }
        public int nameHash { get { return m_FullPath; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
        public float length { get { return m_Length; } }
        public float speed { get { return m_Speed; } }
        public bool loop { get { return m_Loop; } }
        public int tagHash { get { return m_Tag; } }

        // Matches "Layer.State" or the state's short name.
        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return h == m_FullPath || h == m_ShortName;
        }

        public bool IsTag(string tag) { return Animator.StringToHash(tag) == m_Tag; }
    }
}
