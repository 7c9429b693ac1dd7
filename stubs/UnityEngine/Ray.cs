// Stand-in for the Unity engine (UnityEngine.Ray): 3D half-line with origin and unit direction.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Ray
    {
        public Vector3 origin;
        /// <summary>
        /// Set directly, this stays unnormalized; Unity's direction property normalizes assigned
        /// values.
        /// </summary>
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }

        public Vector3 GetPoint(float distance) { return origin + direction * distance; }

        public override string ToString() { return "Origin: " + origin.ToString() + ", Dir: " + direction.ToString(); }
        public string ToString(string format) { return "Origin: " + origin.ToString(format) + ", Dir: " + direction.ToString(format); }
    }
}
