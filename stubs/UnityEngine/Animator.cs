// Stand-in for the Unity engine (UnityEngine.Animator): keeps parameters and triggers, plays states of its controller
// (Play or a trigger transition) and reports state time from game time; nothing is animated, but the clips'
// animation events are called when the state's time passes them.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        sealed class LayerState
        {
            public string name = "";
            public AnimationClip clip;
            public string tag = "";
            public float enteredAt;
            public float startNormalized;
            public float eventsFiredUpTo;
            public bool firedStart;
        }

        // Every animator made, so that the clips' animation events can be fired each frame.
        static readonly List<Animator> all = new List<Animator>();

        static Animator()
        {
            EngineLoop.BeforeUpdate += FireAnimationEvents;
        }

        public Animator()
        {
            lock (all) all.Add(this);
        }

        // Calls each animation event whose time the playing clip has passed since the last frame, as the engine does.
        static void FireAnimationEvents()
        {
            Animator[] current;
            lock (all)
            {
                all.RemoveAll(a => a.isDestroyed);
                current = all.ToArray();
            }
            foreach (Animator a in current)
            {
                if (a.isDestroyed || !a.enabled || a.gameObject == null || !a.gameObject.activeInHierarchy) continue;
                foreach (LayerState s in new List<LayerState>(a.layers.Values))
                {
                    if (s.clip == null) continue;
                    AnimationEvent[] evts = s.clip.events;
                    if (evts.Length == 0) continue;
                    // Time is recomputed from the entry time multiplied by the current speed, so a
                    // speed change mid-state rescales all time already spent. Also, t is never
                    // wrapped by the clip length, so on a looping clip each event fires only on
                    // the first pass, while Unity fires it again every loop.
                    float t = s.startNormalized * s.clip.length + (Time.time - s.enteredAt) * a.m_Speed;
                    float from = s.eventsFiredUpTo;
                    s.eventsFiredUpTo = t;
                    foreach (AnimationEvent e in evts)
                    {
                        if (e.time > from && e.time <= t || (from == 0f && e.time == 0f && t >= 0f && !s.firedStart))
                        {
                            // Only the string parameter is ever passed, and DontRequireReceiver
                            // keeps a missing method silent. Unity can also pass the event's
                            // float, int or object parameter, and logs an error when no receiver
                            // exists.
                            if (string.IsNullOrEmpty(e.stringParameter)) a.gameObject.SendMessage(e.functionName, SendMessageOptions.DontRequireReceiver);
                            else a.gameObject.SendMessage(e.functionName, e.stringParameter, SendMessageOptions.DontRequireReceiver);
                        }
                    }
                    s.firedStart = true;
                }
            }
        }

        static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();

        [SerializeField] RuntimeAnimatorController m_Controller;
        [SerializeField] float m_Speed = 1f;

        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        readonly HashSet<int> triggers = new HashSet<int>();
        readonly Dictionary<int, LayerState> layers = new Dictionary<int, LayerState>();

        // A 32-bit FNV-1a hash of the UTF-16 text; the name is remembered so hashes can be reported.
        public static int StringToHash(string name)
        {
            if (name == null) name = "";
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name) { h ^= c; h *= 16777619; }
                int result = (int)h;
                lock (hashNames) hashNames[result] = name;
                return result;
            }
        }

        static string NameOf(int hash)
        {
            string n;
            lock (hashNames) return hashNames.TryGetValue(hash, out n) ? n : null;
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; Rebind(); }
        }

        public float speed { get { return m_Speed; } set { m_Speed = value; } }

        public bool isInitialized { get { return m_Controller != null; } }

        public int layerCount { get { return m_Controller != null ? m_Controller.layerCount : 1; } }

        // Back to the controller's default states, parameters and triggers cleared.
        public void Rebind()
        {
            layers.Clear();
            triggers.Clear();
            floats.Clear();
            ints.Clear();
            bools.Clear();
        }

        LayerState Layer(int layer)
        {
            LayerState s;
            if (!layers.TryGetValue(layer, out s))
            {
                s = new LayerState { enteredAt = Time.time };
                string def = m_Controller != null ? m_Controller.DefaultState(layer) : null;
                if (def != null) Enter(s, layer, m_Controller.FindState(layer, def), def, 0f);
                layers[layer] = s;
            }
            return s;
        }

        void Enter(LayerState s, int layer, RuntimeAnimatorController.State state, string name, float normalizedTime)
        {
            s.name = name ?? "";
            s.clip = state != null ? state.clip : null;
            s.tag = state != null ? state.tag : "";
            s.enteredAt = Time.time;
            s.startNormalized = normalizedTime;
            s.eventsFiredUpTo = 0f;
            s.firedStart = false;
        }

        // ---- parameters ----

        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { floats[id] = value; }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        /// <summary>
        /// An unknown parameter silently reads as 0 here (false for bools), where Unity logs a
        /// warning that the parameter does not exist.
        /// </summary>
        public float GetFloat(int id) { float v; return floats.TryGetValue(id, out v) ? v : 0f; }

        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value) { ints[id] = value; }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { int v; return ints.TryGetValue(id, out v) ? v : 0; }

        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        /// <summary>
        /// Parameters are only stored. No transition here ever checks a float, integer or bool
        /// value, or an exit time, so setting them never changes the state as it can in Unity.
        /// </summary>
        public void SetBool(int id, bool value) { bools[id] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { bool v; return bools.TryGetValue(id, out v) && v; }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }

        // A trigger stays set until a transition of the controller uses it (then the target state plays) or it is reset.
        public void SetTrigger(int id)
        {
            // A matching transition is taken at once inside this call, while Unity consumes
            // triggers during its next animator update.
            triggers.Add(id);
            if (m_Controller == null) return;
            foreach (var t in m_Controller.transitions)
            {
                if (StringToHash(t.trigger) != id) continue;
                LayerState s = Layer(t.layer);
                if (t.fromState != null && t.fromState != s.name) continue;
                Enter(s, t.layer, m_Controller.FindState(t.layer, t.toState), t.toState, 0f);
                triggers.Remove(id);
                return;
            }
        }

        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { triggers.Remove(id); }

        // Stand-in for the host/tests: whether a trigger is still waiting to be used.
        public bool HostIsTriggerSet(string name) { return triggers.Contains(StringToHash(name)); }

        // ---- states ----

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            // A negative layer means layer 0 here, while Unity then plays the first state with
            // that name found in any layer. A layer prefix in the name is dropped, so only the
            // short name is looked up.
            int l = layer < 0 ? 0 : layer;
            string shortName = stateName ?? "";
            int dot = shortName.LastIndexOf('.');
            if (dot >= 0) shortName = shortName.Substring(dot + 1);
            var state = m_Controller != null ? m_Controller.FindState(l, shortName) : null;
            Enter(Layer(l), l, state, shortName, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
        }

        public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            int l = layer < 0 ? 0 : layer;
            var state = m_Controller != null ? m_Controller.FindState(l, stateNameHash) : null;
            string name = state != null ? state.name : (NameOf(stateNameHash) ?? "");
            int dot = name.LastIndexOf('.');
            if (dot >= 0) name = name.Substring(dot + 1);
            Enter(Layer(l), l, state, name, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
        }

        string LayerName(int layer)
        {
            if (m_Controller != null) return m_Controller.GetLayerName(layer);
            return layer == 0 ? "Base Layer" : "Layer " + layer;
        }

        // normalizedTime = time in the state * speed / clip length (a state without a clip counts as 1 second long).
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            LayerState s = Layer(layerIndex);
            float length = s.clip != null && s.clip.length > 0f ? s.clip.length : 1f;
            float t = s.startNormalized + (Time.time - s.enteredAt) * m_Speed / length;
            bool loop = s.clip != null && s.clip.isLooping;
            return new AnimatorStateInfo(StringToHash(LayerName(layerIndex) + "." + s.name), StringToHash(s.name),
                t, length, m_Speed, loop, StringToHash(s.tag));
        }

        // Transitions happen at once here, so there is never a next state (Unity then gives an empty info).
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }

        /// <summary>
        /// Always false in this stub, while Unity reports true as long as a transition is blending.
        /// </summary>
        public bool IsInTransition(int layerIndex) { return false; }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            LayerState s = Layer(layerIndex);
            return s.clip != null ? new[] { new AnimatorClipInfo(s.clip, 1f) } : new AnimatorClipInfo[0];
        }

        public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex) { return new AnimatorClipInfo[0]; }
    }
}
