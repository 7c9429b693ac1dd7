// Stand-in for the Unity engine (UnityEngine.Events.UnityEvent<T0, T1, T2>): an event with 3 argument(s) (persistent calls + runtime listeners).
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        protected override Type[] EventArgumentTypes { get { return new[] { typeof(T0), typeof(T1), typeof(T2) }; } }

        public void AddListener(UnityAction<T0, T1, T2> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveDelegate(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { InvokeAll(new object[] { arg0, arg1, arg2 }); }
    }
}
