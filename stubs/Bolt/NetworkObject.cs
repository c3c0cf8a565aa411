// Stand-in for Bolt's property storage (Photon Bolt): the base of the generated states and of the objects in their arrays.
// Setting a property to a new value reports the change to Bolt (BoltRuntime.StateChanged), which calls the callbacks added
// for its path; animator-bound properties also set the animator parameter of the same name.
using System.Collections.Generic;
using UnityEngine;

namespace Bolt
{
    public abstract class NetworkObject
    {
        internal NetworkState root;
        // The path of this object inside its state, e.g. "playerData[]."; empty for the state itself.
        internal string prefix = "";

        protected void Set<T>(ref T field, T value, string name)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            Changed(name);
        }

        protected void SetMecanim(ref float field, float value, string name)
        {
            Set(ref field, value, name);
            Animator animator = Animator();
            if (animator) animator.SetFloat(name, value);
        }

        protected void SetMecanim(ref int field, int value, string name)
        {
            Set(ref field, value, name);
            Animator animator = Animator();
            if (animator) animator.SetInteger(name, value);
        }

        protected void SetMecanim(ref bool field, bool value, string name)
        {
            Set(ref field, value, name);
            Animator animator = Animator();
            if (animator) animator.SetBool(name, value);
        }

        protected NetworkArray_Integer IntegerArray(string name, int length)
        {
            return new NetworkArray_Integer(this, name, length);
        }

        protected NetworkArray_Objects<T> ObjectArray<T>(string name, int length) where T : NetworkObject, new()
        {
            return new NetworkArray_Objects<T>(this, name, length);
        }

        internal void Changed(string name)
        {
            if (root != null) BoltRuntime.StateChanged(root, prefix + name);
        }

        private Animator Animator()
        {
            return root != null ? root.animator : null;
        }
    }
}
