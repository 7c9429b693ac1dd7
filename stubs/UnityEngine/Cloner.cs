// Stand-in for the Unity engine's serializer (no Unity class of this name): fills null serialized fields as Unity does,
// and makes the deep copies used by Object.Instantiate (serialized fields copied, references inside the copy remapped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        /// <summary>
        /// Unity stops nesting serialized classes at a depth limit of 10. Both Fill and CopyValue
        /// stop earlier here, at 7.
        /// </summary>
        const int MaxDepth = 7;
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // ---------------- which fields Unity serializes ----------------

        static bool IsEngineBase(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform);
        }

        static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsLiteral || f.IsInitOnly || f.IsNotSerialized) return false;
            if (f.IsPublic) return true;
            foreach (object a in f.GetCustomAttributes(false))
                if (a.GetType().Name == "SerializeField") return true;
            return false;
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Declared))
                    if (IsSerializedField(f)) yield return f;
        }

        static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Declared))
                    if (!f.IsStatic && !f.IsLiteral) yield return f;
        }

        static bool IsSystemType(Type t)
        {
            string ns = t.Namespace ?? "";
            return ns == "System" || ns.StartsWith("System.") || ns == "Microsoft" || ns.StartsWith("Microsoft.");
        }

        static readonly string[] EngineSerializedClasses = { "AnimationCurve", "Gradient", "GUIStyle", "GUIStyleState", "RectOffset", "GUIContent" };

        // An engine class that Unity serializes by value (curves, styles, UnityEvents...), not e.g. Coroutine.
        static bool IsEngineValueClass(Type t)
        {
            string ns = t.Namespace ?? "";
            if (t.IsValueType || typeof(Object).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface) return false;
            if (ns != "UnityEngine" && !ns.StartsWith("UnityEngine.")) return false;
            if (t.IsDefined(typeof(SerializableAttribute), false) || Array.IndexOf(EngineSerializedClasses, t.Name) >= 0) return true;
            for (Type b = t.BaseType; b != null; b = b.BaseType)
                if (b.Name == "UnityEventBase") return true;
            return false;
        }

        // A [Serializable] class of the game (or an engine value class such as AnimationCurve).
        internal static bool IsSerializableClass(Type t)
        {
            if (t.IsValueType || t.IsInterface || t.IsAbstract || t.IsArray || t.IsGenericTypeDefinition) return false;
            if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t) || t == typeof(string)) return false;
            if (IsEngineValueClass(t)) return true;
            if (IsSystemType(t)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static bool IsSerializableElement(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Unity serializes a struct of the game only when it is marked [Serializable], and it
            // does not serialize decimal. Here any struct outside the System and Microsoft
            // namespaces counts, and so does decimal.
            if (t.IsValueType) return !IsSystemType(t) || t == typeof(decimal);
            return IsSerializableClass(t);
        }

        internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
            if (IsList(t)) return IsSerializableElement(t.GetGenericArguments()[0]);
            return IsSerializableElement(t);
        }

        internal static object NewInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        // ---------------- filling nulls, as after Unity deserializes ----------------

        internal static void FillSerializedDefaults(object target) { Fill(target, 0); }

        static void Fill(object target, int depth)
        {
            if (depth > MaxDepth) return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                Type ft = f.FieldType;
                if (!IsSerializableType(ft) || f.GetValue(target) != null) continue;
                object v = null;
                if (ft == typeof(string)) v = "";
                else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                else if (IsList(ft)) v = Activator.CreateInstance(ft);
                else if (IsSerializableClass(ft) && depth < MaxDepth)
                {
                    try { v = NewInstance(ft); } catch (Exception) { v = null; }
                    if (v != null) Fill(v, depth + 1);
                }
                if (v != null) f.SetValue(target, v);
            }
        }

        // ---------------- Instantiate ----------------

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject;
            Component srcComp = original as Component;
            if (srcComp != null) srcGo = srcComp.gameObject;
            if (srcGo != null) return CloneGameObject(original, srcGo, parent, worldSpace, position, rotation);

            ScriptableObject so = original as ScriptableObject;
            if (so != null)
            {
                ScriptableObject copy = (ScriptableObject)NewInstance(so.GetType());
                Dictionary<object, object> map = NewMap();
                map[so] = copy;
                CopyFields(so, copy, map, true, 0);
                Fill(copy, 0);
                copy.name = so.name + "(Clone)";
                EngineLoop.Register(copy);
                copy.RunCreated();
                return copy;
            }

            Object plain = original.ShallowCopy();
            Dictionary<object, object> plainMap = NewMap();
            plainMap[original] = plain;
            CopyFields(original, plain, plainMap, false, 0);
            plain.name = original.name + "(Clone)";
            EngineLoop.RegisterAsset(plain);
            return plain;
        }

        static Dictionary<object, object> NewMap()
        {
            return new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        }

        static Object CloneGameObject(Object original, GameObject src, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            Dictionary<object, object> map = NewMap();
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneTree(src, map, pairs);
            root.name = src.name + "(Clone)";

            // Copy after every object exists, so references inside the copy can be remapped.
            foreach (KeyValuePair<Component, Component> p in pairs)
            {
                bool script = p.Key is MonoBehaviour;
                CopyFields(p.Key, p.Value, map, script, 0);
                Behaviour sb = p.Key as Behaviour;
                if (sb != null) ((Behaviour)p.Value).SetEnabledSilently(sb.enabled);
                if (script) Fill(p.Value, 0);
            }

            Transform rt = root.transform;
            Transform st = src.transform;
            if (position.HasValue)
            {
                rt.SetParentRaw(parent);
                rt.position = position.Value;
                rt.rotation = rotation.Value;
            }
            else if (parent != null)
            {
                rt.SetParentRaw(parent);
                if (worldSpace)
                {
                    rt.position = st.position;
                    rt.rotation = st.rotation;
                }
            }
            else
            {
                rt.localPosition = st.position;
                rt.localRotation = st.rotation;
            }

            EngineLoop.SyncHierarchy(root);
            object result;
            return map.TryGetValue(original, out result) ? (Object)result : root;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject go = new GameObject(src.name, false);
            go.activeSelfFlag = src.activeSelfFlag;
            go.tag = src.tag;
            go.layer = src.layer;
            go.hideFlags = src.hideFlags;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.isDestroyed) continue;
                Component copy = (Component)NewInstance(c.GetType());
                go.AttachClonedComponent(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in src.transform.ChildList)
            {
                if (child.gameObject.isDestroyed) continue;
                GameObject childCopy = CloneTree(child.gameObject, map, pairs);
                childCopy.transform.SetParentRaw(go.transform);
            }
            return go;
        }

        // serializedOnly: game scripts copy only what Unity serializes; engine components copy all their fields.
        static void CopyFields(object src, object dst, Dictionary<object, object> map, bool serializedOnly, int depth)
        {
            IEnumerable<FieldInfo> fields = serializedOnly ? SerializedFields(src.GetType()) : AllFields(src.GetType());
            foreach (FieldInfo f in fields)
            {
                if (f.IsInitOnly && serializedOnly) continue;
                if (serializedOnly && !IsSerializableType(f.FieldType)) continue;
                object copied;
                if (CopyValue(f.GetValue(src), map, serializedOnly, depth, out copied)) f.SetValue(dst, copied);
            }
        }

        static bool CopyValue(object v, Dictionary<object, object> map, bool serializedOnly, int depth, out object copied)
        {
            copied = v;
            if (v == null) return true;
            Type t = v.GetType();
            Object uo = v as Object;
            if (!ReferenceEquals(uo, null))
            {
                object mapped;
                if (map.TryGetValue(uo, out mapped)) copied = mapped;
                return true;
            }
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
            if (depth > MaxDepth) { copied = null; return true; }
            Array arr = v as Array;
            if (arr != null)
            {
                if (arr.Rank != 1) return !serializedOnly;
                Array na = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++)
                {
                    object e;
                    CopyValue(arr.GetValue(i), map, serializedOnly, depth + 1, out e);
                    na.SetValue(e, i);
                }
                copied = na;
                return true;
            }
            if (IsList(t))
            {
                IList src = (IList)v;
                IList nl = (IList)Activator.CreateInstance(t);
                foreach (object item in src)
                {
                    object e;
                    CopyValue(item, map, serializedOnly, depth + 1, out e);
                    nl.Add(e);
                }
                copied = nl;
                return true;
            }
            if (IsSerializableClass(t))
            {
                object n = NewInstance(t);
                CopyFields(v, n, map, !IsEngineValueClass(t), depth + 1);
                copied = n;
                return true;
            }
            return !serializedOnly; // not serialized by Unity: the copy keeps its own default
        }
    }
}
