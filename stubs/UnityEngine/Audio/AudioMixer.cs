// Stand-in for the Unity engine (UnityEngine.Audio.AudioMixer): exposed parameter values and snapshots kept in memory.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        readonly Dictionary<string, AudioMixerSnapshot> snapshots = new Dictionary<string, AudioMixerSnapshot>();

        public AudioMixer() { }

        // The snapshot last transitioned to (null until one is).
        public AudioMixerSnapshot currentSnapshot { get; internal set; }

        // Every name is treated as an exposed parameter.
        public bool SetFloat(string name, float value)
        {
            if (string.IsNullOrEmpty(name)) return false;
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return parameters.TryGetValue(name ?? "", out value);
        }

        public bool ClearFloat(string name) { return parameters.Remove(name ?? ""); }

        public AudioMixerSnapshot FindSnapshot(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            AudioMixerSnapshot s;
            if (!snapshots.TryGetValue(name, out s))
            {
                s = new AudioMixerSnapshot(this);
                s.name = name;
                snapshots[name] = s;
            }
            return s;
        }

        // The snapshot with the largest weight becomes the current one.
        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
        {
            AudioMixerSnapshot best = null;
            float bestWeight = float.MinValue;
            for (int i = 0; i < snapshots.Length && i < weights.Length; i++)
                if (snapshots[i] != null && weights[i] > bestWeight) { best = snapshots[i]; bestWeight = weights[i]; }
            if (best != null) currentSnapshot = best;
        }
    }
}
