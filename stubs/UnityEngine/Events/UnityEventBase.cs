// Stand-in for the Unity engine (UnityEngine.Events.UnityEventBase): an event with serialized ("persistent") calls,
// each a target object + method name (+ fixed argument), and runtime listeners; Invoke calls the persistent ones, then the runtime ones.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public enum PersistentListenerMode { EventDefined = 0, Void = 1, Object = 2, Int = 3, Float = 4, String = 5, Bool = 6 }

    public enum UnityEventCallState { Off = 0, EditorAndRuntime = 1, RuntimeOnly = 2 }

    [Serializable]
    public class PersistentCall
    {
        public Object m_Target;
        public string m_MethodName = "";
        public PersistentListenerMode m_Mode = PersistentListenerMode.Void;
        public Object m_ObjectArgument;
        public int m_IntArgument;
        public float m_FloatArgument;
        public string m_StringArgument = "";
        public bool m_BoolArgument;
        public UnityEventCallState m_CallState = UnityEventCallState.RuntimeOnly;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        // Runtime listeners: not serialized, not copied by Instantiate (as in Unity). Kept outside the object,
        // keyed by this instance, so that a field-by-field copy of the event cannot carry them along.
        static readonly ConditionalWeakTable<UnityEventBase, List<Delegate>> runtimeListeners =
            new ConditionalWeakTable<UnityEventBase, List<Delegate>>();

        List<Delegate> Listeners { get { return runtimeListeners.GetValue(this, _ => new List<Delegate>()); } }
        List<PersistentCall> Persistent { get { return m_PersistentCalls ?? (m_PersistentCalls = new List<PersistentCall>()); } }

        // The argument types of this event's Invoke (empty for UnityEvent).
        protected abstract Type[] EventArgumentTypes { get; }

        // ---- persistent calls (what the Inspector would set up; the host's scene builders call these) ----

        public void AddPersistentCall(Object target, string methodName)
        {
            Persistent.Add(new PersistentCall { m_Target = target, m_MethodName = methodName, m_Mode = PersistentListenerMode.Void });
        }

        // The method receives the arguments Invoke is given.
        public void AddPersistentCallWithEventArguments(Object target, string methodName)
        {
            Persistent.Add(new PersistentCall { m_Target = target, m_MethodName = methodName, m_Mode = PersistentListenerMode.EventDefined });
        }

        public void AddPersistentCall(Object target, string methodName, int argument)
        {
            Persistent.Add(new PersistentCall { m_Target = target, m_MethodName = methodName, m_Mode = PersistentListenerMode.Int, m_IntArgument = argument });
        }

        public void AddPersistentCall(Object target, string methodName, float argument)
        {
            Persistent.Add(new PersistentCall { m_Target = target, m_MethodName = methodName, m_Mode = PersistentListenerMode.Float, m_FloatArgument = argument });
        }

        public void AddPersistentCall(Object target, string methodName, string argument)
        {
            Persistent.Add(new PersistentCall { m_Target = target, m_MethodName = methodName, m_Mode = PersistentListenerMode.String, m_StringArgument = argument ?? "" });
        }

        public void AddPersistentCall(Object target, string methodName, bool argument)
        {
            Persistent.Add(new PersistentCall { m_Target = target, m_MethodName = methodName, m_Mode = PersistentListenerMode.Bool, m_BoolArgument = argument });
        }

        public void AddPersistentCall(Object target, string methodName, Object argument)
        {
            Persistent.Add(new PersistentCall { m_Target = target, m_MethodName = methodName, m_Mode = PersistentListenerMode.Object, m_ObjectArgument = argument });
        }

        public int GetPersistentEventCount() { return Persistent.Count; }
        public Object GetPersistentTarget(int index) { return Persistent[index].m_Target; }
        public string GetPersistentMethodName(int index) { return Persistent[index].m_MethodName; }

        public void SetPersistentListenerState(int index, UnityEventCallState state) { Persistent[index].m_CallState = state; }

        // ---- runtime listeners ----

        protected void AddDelegate(Delegate d) { if (d != null) Listeners.Add(d); }

        protected void RemoveDelegate(Delegate d)
        {
            if (d == null) return;
            int i = Listeners.FindIndex(x => x.Equals(d));
            if (i >= 0) Listeners.RemoveAt(i);
        }

        // Removes the runtime listeners only (persistent calls stay), as Unity does.
        public void RemoveAllListeners() { Listeners.Clear(); }

        // ---- invoking ----

        protected void InvokeAll(object[] args)
        {
            foreach (var call in Persistent.ToArray())
            {
                // Only Off is skipped here, so EditorAndRuntime and RuntimeOnly calls both run,
                // unlike Unity, which leaves RuntimeOnly calls out when invoked in the editor
                // outside play mode.
                if (call.m_CallState == UnityEventCallState.Off) continue;
                if (call.m_Target == null || string.IsNullOrEmpty(call.m_MethodName)) continue;
                Type[] types;
                object[] callArgs;
                switch (call.m_Mode)
                {
                    case PersistentListenerMode.EventDefined: types = EventArgumentTypes; callArgs = args; break;
                    case PersistentListenerMode.Object:
                        types = new[] { call.m_ObjectArgument != null ? call.m_ObjectArgument.GetType() : typeof(Object) };
                        callArgs = new object[] { call.m_ObjectArgument }; break;
                    case PersistentListenerMode.Int: types = new[] { typeof(int) }; callArgs = new object[] { call.m_IntArgument }; break;
                    case PersistentListenerMode.Float: types = new[] { typeof(float) }; callArgs = new object[] { call.m_FloatArgument }; break;
                    case PersistentListenerMode.String: types = new[] { typeof(string) }; callArgs = new object[] { call.m_StringArgument }; break;
                    case PersistentListenerMode.Bool: types = new[] { typeof(bool) }; callArgs = new object[] { call.m_BoolArgument }; break;
                    default: types = Type.EmptyTypes; callArgs = new object[0]; break;
                }
                MethodInfo m = GetValidMethodInfo(call.m_Target, call.m_MethodName, types);
                if (m == null)
                {
                    Debug.LogError("UnityEvent: no method " + call.m_MethodName + " on " + call.m_Target.GetType().Name);
                    continue;
                }
                try { m.Invoke(m.IsStatic ? null : call.m_Target, callArgs); }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
            foreach (var d in Listeners.ToArray())
            {
                try { d.DynamicInvoke(args); }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        // The method of that name on obj's class or a base class (any visibility) whose parameters are exactly
        // argumentTypes (or take them, for reference types); null when there is none.
        public static MethodInfo GetValidMethodInfo(object obj, string functionName, Type[] argumentTypes)
        {
            if (obj == null || functionName == null) return null;
            argumentTypes = argumentTypes ?? Type.EmptyTypes;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public
                | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = obj.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name != functionName || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length != argumentTypes.Length) continue;
                    bool ok = true;
                    for (int i = 0; i < ps.Length && ok; i++)
                    {
                        Type p = ps[i].ParameterType;
                        ok = p == argumentTypes[i] || (!p.IsValueType && p.IsAssignableFrom(argumentTypes[i]));
                    }
                    if (ok) return m;
                }
            }
            return null;
        }

        public override string ToString() { return base.ToString() + " " + GetType().FullName; }
    }
}
