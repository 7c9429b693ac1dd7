// Stand-in for the Unity engine (UnityEngine.ScriptableObject): a data object outside the scene; CreateInstance fills serialized fields and runs Awake/OnEnable.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            if (type == null || type.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                Debug.LogError("ScriptableObject.CreateInstance: cannot create " + type);
                return null;
            }
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            Cloner.FillSerializedDefaults(so);
            EngineLoop.Register(so);
            so.RunCreated();
            return so;
        }

        public static ScriptableObject CreateInstance(string className)
        {
            foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(className, false);
                if (t != null) return CreateInstance(t);
            }
            Debug.LogError("ScriptableObject.CreateInstance: no class named " + className);
            return null;
        }

        internal void RunCreated()
        {
            EngineLoop.CallMessage(this, "Awake", null, false);
            EngineLoop.CallMessage(this, "OnEnable", null, false);
        }

        public void SetDirty() { }
    }
}
