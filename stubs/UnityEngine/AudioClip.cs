// Stand-in for the Unity engine (UnityEngine.AudioClip): a sound held by name and length only (no samples are played).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        // A blank placeholder (missing sound): no samples, so a length of 0 seconds.
        public AudioClip() { }

        public int samples { get; private set; }
        public int frequency { get; private set; }
        public int channels { get; private set; }

        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            var clip = new AudioClip();
            clip.name = name;
            clip.samples = lengthSamples;
            clip.channels = channels;
            clip.frequency = frequency;
            return clip;
        }
    }
}
