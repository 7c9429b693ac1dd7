// Stand-in for the Unity engine (UnityEngine.Ray2D): 2D half-line with origin and unit direction.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Ray2D
    {
        public Vector2 origin;
        /// <summary>
        /// Set directly, this stays unnormalized; Unity's direction property normalizes assigned
        /// values.
        /// </summary>
        public Vector2 direction;

        public Ray2D(Vector2 origin, Vector2 direction) { this.origin = origin; this.direction = direction.normalized; }

        public Vector2 GetPoint(float distance) { return origin + direction * distance; }

        public override string ToString() { return "Origin: " + origin.ToString() + ", Dir: " + direction.ToString(); }
        public string ToString(string format) { return "Origin: " + origin.ToString(format) + ", Dir: " + direction.ToString(format); }
    }
}
