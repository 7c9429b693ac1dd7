// Stand-in for the Unity engine (UnityEngine.WaitForSecondsRealtime): a coroutine waits this many seconds of unscaled time.
namespace UnityEngine
{
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly double until;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
            until = Time.RealtimeNow + time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting { get { return Time.RealtimeNow + 1e-6 < until; } }
    }
}
