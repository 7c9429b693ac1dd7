// Stand-in for the Unity engine (UnityEngine.Resources): TextAssets from data files under EngineLoop.DataPath; other asset types are blank placeholders named after the path.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] TextExtensions = { ".csv", ".txt", ".json", ".xml", ".bytes", ".yaml", ".html", ".htm" };
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        internal static void ClearCache() { cache.Clear(); }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            string key = systemTypeInstance.FullName + "|" + path;
            Object cached;
            if (cache.TryGetValue(key, out cached) && cached != null) return cached;
            Object result = LoadUncached(path, systemTypeInstance);
            if (result != null) cache[key] = result;
            return result;
        }

        static Object LoadUncached(string path, Type type)
        {
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                string file = FindTextFile(path);
                if (file != null)
                {
                    TextAsset t = TextAsset.FromBytes(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
                    EngineLoop.RegisterAsset(t);
                    return t;
                }
                if (type == typeof(TextAsset) || type == typeof(Object)) return null;
            }
            // Unity gives null for a path with no asset, but here every non-text type gets a blank
            // object named after the last path segment.
            return Placeholder(path, type);
        }

        static string FindTextFile(string path)
        {
            string root = EngineLoop.DataPath;
            if (string.IsNullOrEmpty(root)) return null;
            string baseName = Path.Combine(root, path.Replace('/', Path.DirectorySeparatorChar));
            foreach (string ext in TextExtensions)
                if (File.Exists(baseName + ext)) return baseName + ext;
            if (File.Exists(baseName) && Path.HasExtension(baseName)) return baseName;
            return null;
        }

        // Missing art is a blank placeholder named after the last part of the path.
        static Object Placeholder(string path, Type type)
        {
            string n = path;
            int slash = n.LastIndexOf('/');
            if (slash >= 0) n = n.Substring(slash + 1);
            if (type == typeof(GameObject) || type == typeof(Object))
                return EngineLoop.NewPrefab(n);
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                GameObject go = EngineLoop.NewPrefab(n);
                return go.AddComponent(type);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                if (so != null) so.name = n;
                return so;
            }
            if (type.IsAbstract) return null;
            Object o;
            try
            {
                o = (Object)Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                o = (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            }
            o.name = n;
            EngineLoop.RegisterAsset(o);
            return o;
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            Object[] all = LoadAll(path, typeof(T));
            T[] result = new T[all.Length];
            for (int i = 0; i < all.Length; i++) result[i] = (T)all[i];
            return result;
        }

        /// Every data file in the folder (a TextAsset each) when text is asked for; nothing otherwise.
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            List<Object> list = new List<Object>();
            string root = EngineLoop.DataPath;
            // Unity would return every asset of the requested type in the folder; here any type
            // that a TextAsset cannot be assigned to gives an empty array.
            if (string.IsNullOrEmpty(root) || !systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return list.ToArray();
            string dir = Path.Combine(root, (path ?? "").Replace('/', Path.DirectorySeparatorChar));
            if (!Directory.Exists(dir)) return list.ToArray();
            string[] files = Directory.GetFiles(dir);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string f in files)
            {
                if (Array.IndexOf(TextExtensions, Path.GetExtension(f).ToLowerInvariant()) < 0) continue;
                string rel = (string.IsNullOrEmpty(path) ? "" : path.TrimEnd('/') + "/") + Path.GetFileNameWithoutExtension(f);
                Object o = Load(rel, typeof(TextAsset));
                if (o != null) list.Add(o);
            }
            return list.ToArray();
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            return new List<Object>(EngineLoop.EnumerateObjects(type, true)).ToArray();
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            Object[] all = FindObjectsOfTypeAll(typeof(T));
            T[] result = new T[all.Length];
            for (int i = 0; i < all.Length; i++) result[i] = (T)all[i];
            return result;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Finishes at once without freeing anything, while Unity unloads unused assets in the
            // background.
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        /// <summary>
        /// Empty body, so the asset stays loaded and cached, unlike Unity, which frees it from
        /// memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
    }
}
