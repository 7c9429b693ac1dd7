// Stand-in for the Unity engine (UnityEngine.Physics2D): point/area/circle/box overlap and ray/line/box casts against the world shapes of enabled 2D colliders on active objects, plus a simple velocity step.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = -1;

        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesStartInColliders { get; set; } = true;
        public static bool autoSimulation { get; set; } = true;

        // Rays "of infinite length" are cut here so the arithmetic stays finite.
        const float MaxCast = 1e7f;

        // ---------------- overlap queries (results in increasing Z, as Unity documents) ----------------

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            return OverlapPointAll(point, layerMask).FirstOrDefault();
        }

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            return ByZ(Candidates(layerMask).Where(c => c.WorldShape().Contains(point)));
        }

        public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers)
        {
            return OverlapAreaAll(pointA, pointB, layerMask).FirstOrDefault();
        }

        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers)
        {
            Vector2 min = new Vector2(Math.Min(pointA.x, pointB.x), Math.Min(pointA.y, pointB.y));
            Vector2 max = new Vector2(Math.Max(pointA.x, pointB.x), Math.Max(pointA.y, pointB.y));
            var area = Shape2D.Polygon(new[] { min, new Vector2(max.x, min.y), max, new Vector2(min.x, max.y) });
            return OverlapShape(area, layerMask);
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            return OverlapCircleAll(point, radius, layerMask).FirstOrDefault();
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            return OverlapShape(Shape2D.Circle(point, radius), layerMask);
        }

        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers)
        {
            return OverlapBoxAll(point, size, angle, layerMask).FirstOrDefault();
        }

        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers)
        {
            return OverlapShape(Shape2D.Polygon(BoxCorners(point, size, angle)), layerMask);
        }

        static Collider2D[] OverlapShape(Shape2D query, int layerMask)
        {
            return ByZ(Candidates(layerMask).Where(c => Shape2D.Overlaps(c.WorldShape(), query)));
        }

        // ---------------- casts (results in increasing distance) ----------------

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Vector2 dir = direction.normalized;
            float len = float.IsInfinity(distance) || distance > MaxCast ? MaxCast : Math.Max(0f, distance);
            return SegmentCast(origin, origin + dir * len, distance, layerMask);
        }

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
        {
            return LinecastAll(start, end, layerMask).FirstOrDefault();
        }

        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
        {
            return SegmentCast(start, end, (end - start).magnitude, layerMask);
        }

        /// <summary>Ray in 3D against the 2D colliders: each collider is taken in the z = its transform z plane; sorted by distance along the ray.</summary>
        public static RaycastHit2D GetRayIntersection(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return GetRayIntersectionAll(ray, distance, layerMask).FirstOrDefault();
        }

        public static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit2D>();
            Vector3 o = ray.origin, d = ray.direction;
            foreach (var c in Candidates(layerMask))
            {
                float z = c.transform.position.z;
                float t;
                if (Math.Abs(d.z) < 1e-9f)
                {
                    if (Math.Abs(o.z - z) > 1e-6f) continue;
                    t = 0f;
                }
                else t = (z - o.z) / d.z;
                if (t < 0f || t > distance) continue;
                Vector2 p = new Vector2(o.x + d.x * t, o.y + d.y * t);
                if (!c.WorldShape().Contains(p)) continue;
                hits.Add(new RaycastHit2D { collider = c, point = p, centroid = p, normal = new Vector2(-d.x, -d.y).normalized, distance = t,
                                            fraction = float.IsInfinity(distance) ? 0f : (distance > 0f ? t / distance : 0f) });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return BoxCastAll(origin, size, angle, direction, distance, layerMask).FirstOrDefault();
        }

        /// <summary>Sweeps the box along direction: hits are colliders touching the swept area; the distance is where the box first touches each one.</summary>
        public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Vector2 dir = direction.normalized;
            float len = float.IsInfinity(distance) || distance > MaxCast ? MaxCast : Math.Max(0f, distance);
            var start = BoxCorners(origin, size, angle);
            var all = new List<Vector2>(start);
            foreach (var p in start) all.Add(p + dir * len);
            var swept = Shape2D.Polygon(ConvexHull(all));

            // Unity computes the box cast exactly; here the box is stepped forward a quarter of
            // its smaller side at a time (never less than a 2000th of the cast length), then 24
            // halvings between the last miss and the first touch give the distance, so it is
            // approximate, and a collider in the swept area that no step touches is still
            // reported, at the full cast length.
            float step = Math.Max(Math.Min(Math.Abs(size.x), Math.Abs(size.y)) * 0.25f, len / 2000f);
            if (step <= 0f) step = Math.Max(len / 2000f, 1e-4f);
            var hits = new List<RaycastHit2D>();
            foreach (var c in Candidates(layerMask))
            {
                var shape = c.WorldShape();
                if (!Shape2D.Overlaps(shape, swept)) continue;
                Func<float, bool> touches = s => Shape2D.Overlaps(shape, Shape2D.Polygon(BoxCorners(origin + dir * s, size, angle)));
                float hitAt = len;
                // Unlike Unity, queriesStartInColliders is never checked in box casts, so a
                // collider the box already overlaps at the origin is always reported at distance
                // 0.
                if (touches(0f)) hitAt = 0f;
                else
                {
                    float prev = 0f;
                    for (float s = step; ; s += step)
                    {
                        if (s > len) s = len;
                        if (touches(s))
                        {
                            float lo = prev, hi = s;
                            for (int i = 0; i < 24; i++) { float mid = (lo + hi) * 0.5f; if (touches(mid)) hi = mid; else lo = mid; }
                            hitAt = hi;
                            break;
                        }
                        prev = s;
                        if (s >= len) break;
                    }
                }
                Vector2 centroid = origin + dir * hitAt;
                // The normal is always the reverse of the cast direction, where Unity gives the
                // normal of the surface hit, and point is the collider point nearest the box
                // centre at the hit rather than the contact point between box and collider.
                hits.Add(new RaycastHit2D { collider = c, centroid = centroid, point = shape.ClosestPoint(centroid), normal = -dir, distance = hitAt,
                                            fraction = len > 0f ? hitAt / len : 0f });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        static RaycastHit2D[] SegmentCast(Vector2 a, Vector2 b, float requested, int layerMask)
        {
            var hits = new List<RaycastHit2D>();
            float len = (b - a).magnitude;
            foreach (var c in Candidates(layerMask))
            {
                var shape = c.WorldShape();
                if (!queriesStartInColliders && shape.Contains(a)) continue;
                float t;
                Vector2 normal;
                if (!shape.SegmentEntry(a, b, out t, out normal)) continue;
                Vector2 p = a + (b - a) * t;
                float dist = t * len;
                hits.Add(new RaycastHit2D { collider = c, point = p, centroid = p, normal = normal, distance = dist,
                                            fraction = float.IsInfinity(requested) ? t : (requested > 0f ? dist / requested : 0f) });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        // ---------------- simulation ----------------

        static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>
        /// One physics step: bodies move by their velocity (no gravity, no collision response),
        /// distance joints pull their body back to the joint length, and trigger contacts send
        /// OnTriggerEnter2D / OnTriggerExit2D. The engine loop calls it each frame while autoSimulation is on.
        /// </summary>
        public static bool Simulate(float step)
        {
            var bodies = new List<Rigidbody2D>();
            foreach (var go in EngineLoop.AllGameObjects.ToList())
            {
                if (go == null || !go.activeInHierarchy) continue;
                var rb = go.GetComponent<Rigidbody2D>();
                if (rb != null && rb.simulated) bodies.Add(rb);
            }
            foreach (var rb in bodies) rb.Step(step);
            foreach (var rb in bodies)
                foreach (var j in rb.GetComponents<DistanceJoint2D>())
                    if (j.enabled) j.Solve();
            UpdateTriggers(bodies);
            return true;
        }

        static void UpdateTriggers(List<Rigidbody2D> bodies)
        {
            var now = new HashSet<(Collider2D, Collider2D)>();
            if (bodies.Count > 0)
            {
                // Trigger detection reuses the query filter, so turning queriesHitTriggers off
                // drops trigger colliders here too, and with AllLayers the layer collision matrix
                // is never consulted; in Unity queriesHitTriggers affects only queries, and the
                // matrix decides which layers interact.
                var all = Candidates(AllLayers);
                foreach (var rb in bodies)
                {
                    foreach (var mine in rb.GetComponents<Collider2D>())
                    {
                        if (mine == null || !mine.enabled) continue;
                        var myShape = mine.WorldShape();
                        foreach (var other in all)
                        {
                            if (other == mine || other.gameObject == mine.gameObject) continue;
                            // Pairs where neither collider is a trigger are skipped, so
                            // OnCollisionEnter2D, OnCollisionStay2D and OnCollisionExit2D are
                            // never sent by this stub, unlike Unity.
                            if (!mine.isTrigger && !other.isTrigger) continue;
                            if (!Shape2D.Overlaps(myShape, other.WorldShape())) continue;
                            var key = Order(mine, other);
                            now.Add(key);
                        }
                    }
                }
            }
            // Only enter and exit messages are sent; Unity also sends OnTriggerStay2D on every
            // step while a pair keeps touching, which this stub never does.
            foreach (var pair in now)
                if (!touching.Contains(pair)) SendPair(pair, "OnTriggerEnter2D");
            foreach (var pair in touching)
                if (!now.Contains(pair)) SendPair(pair, "OnTriggerExit2D");
            touching.Clear();
            touching.UnionWith(now);
        }

        static (Collider2D, Collider2D) Order(Collider2D a, Collider2D b)
        {
            return a.GetHashCode() <= b.GetHashCode() ? (a, b) : (b, a);
        }

        static void SendPair((Collider2D, Collider2D) pair, string message)
        {
            if (pair.Item1 != null && pair.Item2 != null && pair.Item1.gameObject.activeInHierarchy)
                pair.Item1.gameObject.SendMessage(message, pair.Item2, SendMessageOptions.DontRequireReceiver);
            if (pair.Item1 != null && pair.Item2 != null && pair.Item2.gameObject.activeInHierarchy)
                pair.Item2.gameObject.SendMessage(message, pair.Item1, SendMessageOptions.DontRequireReceiver);
        }

        // ---------------- helpers ----------------

        /// <summary>Enabled colliders on active objects whose layer is in the mask.</summary>
        static List<Collider2D> Candidates(int layerMask)
        {
            var list = new List<Collider2D>();
            foreach (var c in EngineLoop.SceneColliders2D())
            {
                GameObject go = c.gameObject;
                if ((layerMask & (1 << go.layer)) == 0 || !c.enabled) continue;
                if (c.isTrigger && !queriesHitTriggers) continue;
                if (!go.activeInHierarchy) continue;
                list.Add(c);
            }
            return list;
        }

        static Collider2D[] ByZ(IEnumerable<Collider2D> cols)
        {
            return cols.OrderBy(c => c.transform.position.z).ToArray();
        }

        static Vector2[] BoxCorners(Vector2 center, Vector2 size, float angleDeg)
        {
            float rad = angleDeg * (float)Math.PI / 180f;
            float cos = (float)Math.Cos(rad), sin = (float)Math.Sin(rad);
            float hx = size.x * 0.5f, hy = size.y * 0.5f;
            var local = new[] { new Vector2(-hx, -hy), new Vector2(hx, -hy), new Vector2(hx, hy), new Vector2(-hx, hy) };
            var res = new Vector2[4];
            for (int i = 0; i < 4; i++)
                res[i] = new Vector2(center.x + local[i].x * cos - local[i].y * sin, center.y + local[i].x * sin + local[i].y * cos);
            return res;
        }

        static Vector2[] ConvexHull(List<Vector2> pts)
        {
            var p = pts.OrderBy(v => v.x).ThenBy(v => v.y).ToList();
            if (p.Count < 3) return p.ToArray();
            var hull = new List<Vector2>();
            for (int pass = 0; pass < 2; pass++)
            {
                int start = hull.Count;
                foreach (var v in p)
                {
                    while (hull.Count >= start + 2 && Cross(hull[hull.Count - 2], hull[hull.Count - 1], v) <= 0f) hull.RemoveAt(hull.Count - 1);
                    hull.Add(v);
                }
                hull.RemoveAt(hull.Count - 1);
                p.Reverse();
            }
            return hull.Count >= 3 ? hull.ToArray() : pts.ToArray();
        }

        static float Cross(Vector2 o, Vector2 a, Vector2 b)
        {
            return (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x);
        }

        /// <summary>A collider's shape in world space: closed polygon loops (even-odd) or a circle.</summary>
        internal sealed class Shape2D
        {
            const float Eps = 1e-5f;
            readonly List<Vector2[]> loops;
            readonly bool isCircle;
            readonly Vector2 center;
            readonly float radius;

            Shape2D(List<Vector2[]> loops, bool isCircle, Vector2 center, float radius)
            {
                this.loops = loops; this.isCircle = isCircle; this.center = center; this.radius = radius;
            }

            public static Shape2D Polygon(Vector2[] points) { return new Shape2D(new List<Vector2[]> { points }, false, default(Vector2), 0f); }
            public static Shape2D Polygons(List<Vector2[]> loops) { return new Shape2D(loops, false, default(Vector2), 0f); }
            public static Shape2D Circle(Vector2 c, float r) { return new Shape2D(null, true, c, r); }

            public void GetMinMax(out Vector2 min, out Vector2 max)
            {
                if (isCircle)
                {
                    min = new Vector2(center.x - radius, center.y - radius);
                    max = new Vector2(center.x + radius, center.y + radius);
                    return;
                }
                float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
                foreach (var l in loops)
                    foreach (var p in l) { x0 = Math.Min(x0, p.x); y0 = Math.Min(y0, p.y); x1 = Math.Max(x1, p.x); y1 = Math.Max(y1, p.y); }
                if (x0 > x1) { Vector2 c = default(Vector2); min = c; max = c; return; }
                min = new Vector2(x0, y0);
                max = new Vector2(x1, y1);
            }

            IEnumerable<(Vector2, Vector2)> Edges()
            {
                foreach (var l in loops)
                    for (int i = 0; i < l.Length; i++)
                        yield return (l[i], l[(i + 1) % l.Length]);
            }

            /// <summary>Inside or on the edge.</summary>
            public bool Contains(Vector2 p)
            {
                if (isCircle) return (p - center).sqrMagnitude <= radius * radius + Eps;
                bool inside = false;
                foreach (var (a, b) in Edges())
                {
                    if (DistToSegment(p, a, b) <= Eps) return true;
                    if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
                }
                return inside;
            }

            public Vector2 ClosestPoint(Vector2 p)
            {
                if (Contains(p)) return p;
                if (isCircle) return center + (p - center).normalized * radius;
                Vector2 best = p; float bd = float.MaxValue;
                foreach (var (a, b) in Edges())
                {
                    Vector2 q = ClosestOnSegment(p, a, b);
                    float d = (q - p).sqrMagnitude;
                    if (d < bd) { bd = d; best = q; }
                }
                return best;
            }

            public static bool Overlaps(Shape2D s, Shape2D q)
            {
                if (s.isCircle && q.isCircle) return (s.center - q.center).magnitude <= s.radius + q.radius + Eps;
                if (s.isCircle) return CirclePolygon(s, q);
                if (q.isCircle) return CirclePolygon(q, s);
                foreach (var l in s.loops) foreach (var p in l) if (q.Contains(p)) return true;
                foreach (var l in q.loops) foreach (var p in l) if (s.Contains(p)) return true;
                foreach (var (a, b) in s.Edges())
                    foreach (var (c, d) in q.Edges())
                        if (SegmentsCross(a, b, c, d)) return true;
                return false;
            }

            static bool CirclePolygon(Shape2D circle, Shape2D poly)
            {
                if (poly.Contains(circle.center)) return true;
                foreach (var (a, b) in poly.Edges())
                    if (DistToSegment(circle.center, a, b) <= circle.radius + Eps) return true;
                return false;
            }

            /// <summary>First point where segment a→b enters the shape, as a fraction t of the segment; t = 0 if a is inside.</summary>
            public bool SegmentEntry(Vector2 a, Vector2 b, out float t, out Vector2 normal)
            {
                Vector2 d = b - a;
                Vector2 back = new Vector2(-d.x, -d.y).normalized;
                t = 0f; normal = back;
                if (Contains(a)) return true;
                if (isCircle)
                {
                    Vector2 f = a - center;
                    float A = d.sqrMagnitude, B = 2f * (f.x * d.x + f.y * d.y), C = f.sqrMagnitude - radius * radius;
                    float disc = B * B - 4f * A * C;
                    if (A <= 0f || disc < 0f) return false;
                    float t0 = (-B - (float)Math.Sqrt(disc)) / (2f * A);
                    if (t0 < 0f || t0 > 1f) return false;
                    t = t0;
                    normal = (a + d * t0 - center).normalized;
                    return true;
                }
                float best = float.MaxValue;
                foreach (var (p, q) in Edges())
                {
                    Vector2 e = q - p;
                    float den = d.x * e.y - d.y * e.x;
                    if (Math.Abs(den) < 1e-12f) continue;
                    Vector2 w = p - a;
                    float s = (w.x * e.y - w.y * e.x) / den;   // along a→b
                    float u = (w.x * d.y - w.y * d.x) / den;   // along the edge
                    if (s < 0f || s > 1f || u < -Eps || u > 1f + Eps) continue;
                    if (s < best)
                    {
                        best = s;
                        Vector2 n = new Vector2(-e.y, e.x).normalized;
                        if (n.x * d.x + n.y * d.y > 0f) n = new Vector2(-n.x, -n.y);
                        normal = n;
                    }
                }
                if (best == float.MaxValue) return false;
                t = best;
                return true;
            }

            static Vector2 ClosestOnSegment(Vector2 p, Vector2 a, Vector2 b)
            {
                Vector2 ab = b - a;
                float l2 = ab.sqrMagnitude;
                if (l2 <= 0f) return a;
                float t = ((p.x - a.x) * ab.x + (p.y - a.y) * ab.y) / l2;
                t = Math.Max(0f, Math.Min(1f, t));
                return a + ab * t;
            }

            static float DistToSegment(Vector2 p, Vector2 a, Vector2 b)
            {
                return (ClosestOnSegment(p, a, b) - p).magnitude;
            }

            static bool SegmentsCross(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
            {
                float d1 = Cross(c, d, a), d2 = Cross(c, d, b), d3 = Cross(a, b, c), d4 = Cross(a, b, d);
                if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0))) return true;
                return (Math.Abs(d1) < Eps && DistToSegment(a, c, d) <= Eps) || (Math.Abs(d2) < Eps && DistToSegment(b, c, d) <= Eps)
                    || (Math.Abs(d3) < Eps && DistToSegment(c, a, b) <= Eps) || (Math.Abs(d4) < Eps && DistToSegment(d, a, b) <= Eps);
            }
        }
    }
}
