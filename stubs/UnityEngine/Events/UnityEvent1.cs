// Stand-in for the Unity engine (UnityEngine.Events.UnityEvent<T0>): an event with 1 argument(s) (persistent calls + runtime listeners).
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        protected override Type[] EventArgumentTypes { get { return new[] { typeof(T0) }; } }

        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }
        public void Invoke(T0 arg0) { InvokeAll(new object[] { arg0 }); }
    }
}
