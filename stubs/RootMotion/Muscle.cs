// Stand-in for RootMotion.Dynamics.Muscle (PuppetMaster): one ragdoll part, its joint (with the part's rigidbody and
// colliders on the same object) and the animated bone it follows.
using UnityEngine;

namespace RootMotion.Dynamics
{
    [System.Serializable]
    public class Muscle
    {
        public ConfigurableJoint joint;
        public Transform target;

        public Transform transform { get { return joint.transform; } }
    }
}
