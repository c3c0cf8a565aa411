// Stand-in for UnityEngine.Animator (Unity engine): parameters, the current state of each layer and its normalized time.
// There is no controller asset here. The host moves an animator between states with Play (a path within the layer, e.g.
// "Punch" or "SwingWeapon.Swing1", or the full path "Base Layer.Punch"; layer n > 0 is named "Layer n"), sets a state's
// length with SetStateLength (1 s by default), attaches state behaviours with AddBehaviour, and reads the state with
// GetCurrentStateName (e.g. to fire the game's animation events). PlayerLoop advances the time after Update by
// Time.deltaTime * speed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private sealed class LayerState
        {
            internal string path = "";
            internal float time;
        }

        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        private readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        private readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        private readonly Dictionary<int, LayerState> layers = new Dictionary<int, LayerState>();
        // The controller's part: Instantiate gives a copy the same state lengths and its own copies of the behaviours;
        // parameters and states (readonly fields) start afresh, as in Unity.
        private Dictionary<string, float> stateLengths = new Dictionary<string, float>();
        private List<(string path, StateMachineBehaviour behaviour)> behaviours = new List<(string, StateMachineBehaviour)>();

        public float speed { get; set; } = 1f;

        // A stable hash of the name (FNV-1a), the same for the same string.
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name ?? "") h = (h ^ c) * 16777619;
                return (int)h;
            }
        }

        public void SetFloat(string name, float value) { floats[StringToHash(name)] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(StringToHash(name), out float v) ? v : 0f; }
        public void SetInteger(string name, int value) { ints[StringToHash(name)] = value; }
        public int GetInteger(string name) { return ints.TryGetValue(StringToHash(name), out int v) ? v : 0; }
        public void SetBool(string name, bool value) { bools[StringToHash(name)] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(StringToHash(name), out bool v) && v; }
        // A trigger stays set until whoever takes the transition (the host) resets it.
        public void SetTrigger(string name) { bools[StringToHash(name)] = true; }
        public void ResetTrigger(string name) { bools[StringToHash(name)] = false; }

        public void SetLayerWeight(int layerIndex, float weight) { layerWeights[layerIndex] = weight; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            LayerState s = Layer(layerIndex);
            return new AnimatorStateInfo(StringToHash(s.path), s.time / StateLength(s.path));
        }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            var found = new List<T>();
            foreach (var b in behaviours) if (b.behaviour is T t) found.Add(t);
            return found.ToArray();
        }

        // Host entry: enters the state at once (behaviours of the old state get OnStateExit, of the new one OnStateEnter).
        public void Play(string stateName, int layer = 0, float normalizedTime = 0f)
        {
            LayerState s = Layer(layer);
            string layerName = layer == 0 ? "Base Layer." : "Layer " + layer + ".";
            string path = stateName.StartsWith(layerName, StringComparison.Ordinal) ? stateName : layerName + stateName;
            AnimatorStateInfo oldInfo = GetCurrentAnimatorStateInfo(layer);
            string oldPath = s.path;
            s.path = path;
            s.time = normalizedTime * StateLength(path);
            AnimatorStateInfo newInfo = GetCurrentAnimatorStateInfo(layer);
            foreach (var b in behaviours.ToArray())
                if (Within(oldPath, b.path)) Call(() => b.behaviour.OnStateExit(this, oldInfo, layer));
            foreach (var b in behaviours.ToArray())
                if (Within(path, b.path)) Call(() => b.behaviour.OnStateEnter(this, newInfo, layer));
        }

        // Host entry: the full path of the layer's current state ("" before any Play).
        public string GetCurrentStateName(int layer) { return Layer(layer).path; }

        // Host entry: how many seconds one play-through of the state lasts (at speed 1).
        public void SetStateLength(string statePath, float seconds) { stateLengths[statePath] = seconds; }

        // Host entry: attaches a behaviour to a state or a state machine by full path (a machine covers every state under it).
        public void AddBehaviour(string statePath, StateMachineBehaviour behaviour)
        {
            behaviour.animator = this;
            behaviours.Add((statePath, behaviour));
        }

        // On waking: behaviours still belonging to the animator this one was copied from are copied for this one.
        internal void OwnBehaviours()
        {
            for (int i = 0; i < behaviours.Count; i++)
            {
                if (ReferenceEquals(behaviours[i].behaviour.animator, this)) continue;
                StateMachineBehaviour copy = Instantiate(behaviours[i].behaviour);
                copy.animator = this;
                behaviours[i] = (behaviours[i].path, copy);
            }
        }

        internal void Advance(float deltaTime)
        {
            foreach (LayerState s in layers.Values) s.time += deltaTime * speed;
        }

        private LayerState Layer(int index)
        {
            if (!layers.TryGetValue(index, out LayerState s)) layers[index] = s = new LayerState();
            return s;
        }

        private float StateLength(string path) { return stateLengths.TryGetValue(path, out float l) && l > 0f ? l : 1f; }

        private static bool Within(string statePath, string owner)
        {
            return statePath.Length > 0 && (statePath == owner || statePath.StartsWith(owner + ".", StringComparison.Ordinal));
        }

        private static void Call(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
