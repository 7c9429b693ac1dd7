// Stand-in for the Unity engine (UnityEngine.RuntimeAnimatorController): a plain description of an animator's
// layers, states (each with a clip) and trigger transitions, which Animator follows.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Unity's RuntimeAnimatorController offers only animationClips for reading. The layer, state
    /// and transition members here have no public counterpart there; they exist so that controllers
    /// can be built in code.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        public sealed class State
        {
            public int layer;
            public string name;
            public string tag = "";
            public AnimationClip clip;
        }

        public sealed class Transition
        {
            public int layer;
            public string fromState;   // null = from any state
            public string trigger;
            public string toState;
        }

        readonly List<string> layerNames = new List<string> { "Base Layer" };
        internal readonly List<State> states = new List<State>();
        internal readonly List<Transition> transitions = new List<Transition>();
        readonly Dictionary<int, string> defaultStates = new Dictionary<int, string>();

        public RuntimeAnimatorController() { }

        public AnimationClip[] animationClips
        {
            get { return states.Where(s => s.clip != null).Select(s => s.clip).Distinct().ToArray(); }
        }

        public int layerCount { get { return layerNames.Count; } }

        public string GetLayerName(int layer)
        {
            while (layerNames.Count <= layer) layerNames.Add("Layer " + layerNames.Count);
            return layerNames[layer];
        }

        public void SetLayerName(int layer, string name)
        {
            GetLayerName(layer);
            layerNames[layer] = name;
        }

        // The first state added to a layer is its default state.
        public State AddState(int layer, string name, AnimationClip clip)
        {
            GetLayerName(layer);
            var s = new State { layer = layer, name = name, clip = clip };
            states.Add(s);
            if (!defaultStates.ContainsKey(layer)) defaultStates[layer] = name;
            return s;
        }

        public void AddTransition(int layer, string fromState, string trigger, string toState)
        {
            transitions.Add(new Transition { layer = layer, fromState = fromState, trigger = trigger, toState = toState });
        }

        internal string DefaultState(int layer)
        {
            string s;
            return defaultStates.TryGetValue(layer, out s) ? s : null;
        }

        internal State FindState(int layer, string name)
        {
            return states.FirstOrDefault(s => s.layer == layer && s.name == name);
        }

        internal State FindState(int layer, int hash)
        {
            string layerName = GetLayerName(layer);
            return states.FirstOrDefault(s => s.layer == layer
                && (Animator.StringToHash(s.name) == hash || Animator.StringToHash(layerName + "." + s.name) == hash));
        }
    }
}
