// Stand-in for the Unity engine (UnityEngine.AudioSource): play state held in memory; a clip plays for its length of unscaled time.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_Mute;
        [SerializeField] bool m_PlayOnAwake = true;

        bool playing;
        float startsAt;   // unscaled time the clip starts (later than Play time with PlayDelayed)

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }

        // Playing from Play until the clip's length has passed (never ends while looping); muting does not stop it.
        public bool isPlaying
        {
            get
            {
                if (!playing) return false;
                if (m_Clip == null) { playing = false; return false; }
                if (m_Loop) return true;
                float elapsed = (Time.unscaledTime - startsAt) * Mathf.Abs(m_Pitch);
                if (elapsed >= m_Clip.length && Time.unscaledTime >= startsAt) { playing = false; return false; }
                return true;
            }
        }

        // Seconds into the clip.
        public float time
        {
            get { return isPlaying ? Mathf.Max(0f, Time.unscaledTime - startsAt) * Mathf.Abs(m_Pitch) : 0f; }
        }

        public void Play() { PlayDelayed(0f); }

        public void PlayDelayed(float delay)
        {
            if (m_Clip == null || !isActiveAndEnabled) return;
            playing = true;
            startsAt = Time.unscaledTime + Mathf.Max(0f, delay);
        }

        public void Stop() { playing = false; }

        // A one-shot does not change this source's clip or its isPlaying state here.
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
}
