// Stand-in for the Unity engine (UnityEngine.Events.UnityEvent<T0, T1, T2, T3>): an event with 4 argument(s) (persistent calls + runtime listeners).
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        protected override Type[] EventArgumentTypes { get { return new[] { typeof(T0), typeof(T1), typeof(T2), typeof(T3) }; } }

        public void AddListener(UnityAction<T0, T1, T2, T3> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) { RemoveDelegate(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3) { InvokeAll(new object[] { arg0, arg1, arg2, arg3 }); }
    }
}
