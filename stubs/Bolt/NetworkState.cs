// Stand-in for Bolt's state base (Photon Bolt): the base of the generated state classes (one per state interface). Bolt creates
// one for an entity when it attaches; it keeps the property callbacks, the animator and fires the triggers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Bolt
{
    public abstract class NetworkState : NetworkObject, IState
    {
        private readonly Dictionary<string, List<Action>> callbacks = new Dictionary<string, List<Action>>();
        internal BoltEntity entity;
        internal Animator animator;

        protected NetworkState()
        {
            root = this;
        }

        public void AddCallback(string path, Action callback)
        {
            if (!callbacks.TryGetValue(path, out List<Action> list)) callbacks[path] = list = new List<Action>();
            list.Add(callback);
        }

        public void SetTransforms(NetworkTransform transform, Transform simulate)
        {
            transform.Bind(simulate);
        }

        public void SetAnimator(Animator animator)
        {
            this.animator = animator;
        }

        // A trigger: Bolt calls its On... callback (here and, through a transport, on the other peers).
        protected void Trigger(string name, Action callback)
        {
            BoltRuntime.TriggerFired(this, name, callback);
        }

        internal void InvokeCallbacks(string path)
        {
            if (!callbacks.TryGetValue(path, out List<Action> list)) return;
            foreach (Action callback in list.ToArray())
            {
                try
                {
                    callback();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
