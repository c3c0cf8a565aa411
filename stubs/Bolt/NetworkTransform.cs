// Stand-in for Bolt.NetworkTransform (Photon Bolt): a transform property of a state, bound to a Unity transform by SetTransforms.
using UnityEngine;

namespace Bolt
{
    public sealed class NetworkTransform
    {
        public Transform Transform { get; private set; }

        internal void Bind(Transform simulate)
        {
            Transform = simulate;
        }
    }
}
