// Stand-in for the Unity engine (UnityEngine.WaitForEndOfFrame): a coroutine resumes at the end of the current frame (after OnGUI).
namespace UnityEngine
{
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
