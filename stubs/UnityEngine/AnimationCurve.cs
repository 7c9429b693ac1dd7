// Stand-in for the Unity engine (UnityEngine.AnimationCurve): keyed curve evaluated by cubic Hermite interpolation.
using System;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        // Keys sorted by time.
        public Keyframe[] keys = new Keyframe[0];

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = (Keyframe[])(keys ?? new Keyframe[0]).Clone();
            Array.Sort(this.keys, (p, q) => p.time.CompareTo(q.time));
        }

        public int length { get { return keys == null ? 0 : keys.Length; } }
        public Keyframe this[int index] { get { return keys[index]; } }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        // Adds a key; returns its index, or -1 when a key already sits at that time.
        public int AddKey(Keyframe key)
        {
            Keyframe[] old = keys ?? new Keyframe[0];
            int at = 0;
            while (at < old.Length && old[at].time < key.time) at++;
            if (at < old.Length && old[at].time == key.time) return -1;
            Keyframe[] next = new Keyframe[old.Length + 1];
            Array.Copy(old, 0, next, 0, at);
            next[at] = key;
            Array.Copy(old, at, next, at + 1, old.Length - at);
            keys = next;
            return at;
        }

        // Adds a key whose tangents are made smooth from its neighbours.
        public int AddKey(float time, float value)
        {
            int at = AddKey(new Keyframe(time, value));
            if (at >= 0) SmoothTangents(at, 0f);
            return at;
        }

        public void RemoveKey(int index)
        {
            Keyframe[] next = new Keyframe[keys.Length - 1];
            Array.Copy(keys, 0, next, 0, index);
            Array.Copy(keys, index + 1, next, index, keys.Length - index - 1);
            keys = next;
        }

        // Sets both tangents of a key to the slope through its neighbours (one-sided at the ends),
        // blended towards flat by weight.
        public void SmoothTangents(int index, float weight)
        {
            Keyframe k = keys[index];
            float slope = 0f;
            if (keys.Length > 1)
            {
                Keyframe prev = keys[Math.Max(0, index - 1)];
                Keyframe next = keys[Math.Min(keys.Length - 1, index + 1)];
                if (next.time != prev.time) slope = (next.value - prev.value) / (next.time - prev.time);
            }
            slope *= 1f - weight;
            k.inTangent = slope;
            k.outTangent = slope;
            keys[index] = k;
        }

        // Value at time: clamped to the first/last key outside the keyed range; between keys the
        // Hermite cubic from the left key's outTangent and the right key's inTangent (an infinite
        // tangent makes the segment a step holding the left value).
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0f;
            if (time <= keys[0].time || keys.Length == 1) return keys[0].value;
            int last = keys.Length - 1;
            if (time >= keys[last].time) return keys[last].value;
            int lo = 0, hi = last;
            while (hi - lo > 1)
            {
                int mid = (lo + hi) / 2;
                if (keys[mid].time <= time) lo = mid; else hi = mid;
            }
            Keyframe a = keys[lo], b = keys[hi];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float s = (time - a.time) / dt;
            float s2 = s * s, s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
        }
    }
}
