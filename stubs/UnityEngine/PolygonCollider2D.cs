// Stand-in for the Unity engine (UnityEngine.PolygonCollider2D): one or more closed paths of local points (even-odd rule, so inner paths are holes).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Paths are stored and returned as copies, and a null path is stored as empty; WorldShape
    /// moves each non-empty path by offset into world space for Physics2D.
    /// </summary>
    public class PolygonCollider2D : Collider2D
    {
        [SerializeField] List<Vector2[]> paths = new List<Vector2[]>();

        public int pathCount
        {
            get { return paths.Count; }
            set
            {
                if (value < 0) value = 0;
                while (paths.Count < value) paths.Add(new Vector2[0]);
                while (paths.Count > value) paths.RemoveAt(paths.Count - 1);
            }
        }

        /// <summary>Path 0.</summary>
        public Vector2[] points
        {
            get { return paths.Count > 0 ? (Vector2[])paths[0].Clone() : new Vector2[0]; }
            set { if (paths.Count == 0) paths.Add(null); paths[0] = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
        }

        public int GetTotalPointCount()
        {
            int n = 0;
            foreach (var p in paths) n += p.Length;
            return n;
        }

        public Vector2[] GetPath(int index)
        {
            return (Vector2[])paths[index].Clone();
        }

        public void SetPath(int index, Vector2[] points)
        {
            if (index >= paths.Count) pathCount = index + 1;
            paths[index] = points != null ? (Vector2[])points.Clone() : new Vector2[0];
        }

        internal override Physics2D.Shape2D WorldShape()
        {
            var loops = new List<Vector2[]>();
            foreach (var path in paths)
            {
                if (path.Length == 0) continue;
                var w = new Vector2[path.Length];
                for (int i = 0; i < path.Length; i++) w[i] = LocalToWorld(path[i] + offset);
                loops.Add(w);
            }
            return Physics2D.Shape2D.Polygons(loops);
        }
    }
}
