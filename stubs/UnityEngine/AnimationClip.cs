// Stand-in for the Unity engine (UnityEngine.AnimationClip): a named clip with a length in seconds and its animation
// events (no curves are held).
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

        readonly System.Collections.Generic.List<AnimationEvent> clipEvents = new System.Collections.Generic.List<AnimationEvent>();

        public AnimationEvent[] events { get { return clipEvents.ToArray(); } set { clipEvents.Clear(); if (value != null) clipEvents.AddRange(value); } }

        public void AddEvent(AnimationEvent evt) { clipEvents.Add(evt); }

        public float length { get { return clipLength; } }
        public float frameRate { get; set; } = 60f;
        public bool isLooping { get; set; }
    }
}
