// Stand-in for the Unity engine (UnityEngine.AnimationEvent): a function called by name on the animated object when
// its state's clip reaches `time` seconds (see Animator).
namespace UnityEngine
{
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName = "";
        public string stringParameter = "";

        public AnimationEvent() { }
    }
}
