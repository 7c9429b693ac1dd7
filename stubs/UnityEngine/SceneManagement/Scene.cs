// Stand-in for the Unity engine (UnityEngine.SceneManagement.Scene): a handle to a scene registered with EngineLoop by build index.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly int index;

        internal Scene(int buildIndex) { index = buildIndex; }

        public int buildIndex { get { return index; } }
        public string name { get { return EngineLoop.SceneName(index); } }
        /// <summary>
        /// Gives the scene name, whereas Unity gives the asset path. The handle below is simply the
        /// build index.
        /// </summary>
        public string path { get { return name; } }
        public bool isLoaded { get { return EngineLoop.IsSceneLoaded(index); } }
        public int handle { get { return index; } }
        public int rootCount { get { return EngineLoop.RootObjects(index).Count; } }

        public bool IsValid() { return index >= 0 && isLoaded; }

        public GameObject[] GetRootGameObjects() { return EngineLoop.RootObjects(index).ToArray(); }

        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            rootGameObjects.AddRange(EngineLoop.RootObjects(index));
        }

        public static bool operator ==(Scene a, Scene b) { return a.index == b.index; }
        public static bool operator !=(Scene a, Scene b) { return a.index != b.index; }
        public override bool Equals(object other) { return other is Scene && ((Scene)other).index == index; }
        public override int GetHashCode() { return index; }
    }
}
