// Stand-in for the Unity engine (UnityEngine.AsyncOperation): progress of a scene load; done once EngineLoop has run the load.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        bool done;

        public bool isDone { get { return done; } }
        public float progress { get { return done ? 1f : 0f; } }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }

        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            if (done) return;
            done = true;
            Action<AsyncOperation> c = completed;
            if (c != null) c(this);
        }
    }
}
