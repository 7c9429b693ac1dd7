// Stand-in for the Unity engine (UnityEngine.GUIStyleState): background texture and text colour of one state of a GUIStyle (held).
using System;

namespace UnityEngine
{
    [Serializable]
    public class GUIStyleState
    {
        [SerializeField] Texture2D m_Background;
        [SerializeField] Color m_TextColor = Color.black;

        public Texture2D background { get => m_Background; set => m_Background = value; }
        public Color textColor { get => m_TextColor; set => m_TextColor = value; }
    }
}
