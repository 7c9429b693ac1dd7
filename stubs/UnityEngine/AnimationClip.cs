// Stand-in for the Unity engine (UnityEngine.AnimationClip): a named clip with a length in seconds (no curves are held).
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        float clipLength;

        public AnimationClip() { }

        // Stand-in constructor for the host/tests that describe an animator's states.
        public AnimationClip(string name, float length)
        {
            this.name = name;
            clipLength = length;
        }

        public float length { get { return clipLength; } }
        public float frameRate { get; set; } = 60f;
        public bool isLooping { get; set; }
    }
}
