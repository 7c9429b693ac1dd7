// Stand-in for the Unity engine (UnityEngine.Events.UnityEvent): an event without arguments (persistent calls + runtime listeners).
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public UnityEvent() { }

        protected override Type[] EventArgumentTypes { get { return Type.EmptyTypes; } }

        public void AddListener(UnityAction call) { AddDelegate(call); }
        public void RemoveListener(UnityAction call) { RemoveDelegate(call); }
        public void Invoke() { InvokeAll(new object[0]); }
    }
}
