// Stand-in for the Unity engine (UnityEngine.Shader): a named shader; Find gives one shader per name (no shader code exists here).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> byName = new Dictionary<string, Shader>();

        // Property names the shader declares; empty means "not known", and then a material accepts any name.
        public readonly HashSet<string> declaredProperties = new HashSet<string>();

        public Shader() { }

        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            Shader s;
            if (!byName.TryGetValue(name, out s) || s == null)
            {
                s = new Shader();
                s.name = name;
                byName[name] = s;
            }
            return s;
        }

        public static int PropertyToID(string name) { return Animator.StringToHash(name); }

        public bool isSupported { get { return true; } }
    }
}
