// Stand-in for RootMotion.Dynamics.PuppetMaster (PuppetMaster): a physical ragdoll (the muscles, each a joint with a
// rigidbody) that follows an animated character (targetRoot). Kinematic: the muscles copy their targets. Active: they
// are physical bodies pulled onto their targets by pinWeight (0 = limp ragdoll, 1 = pinned). Disabled: the ragdoll is off.
using UnityEngine;

namespace RootMotion.Dynamics
{
    public class PuppetMaster : MonoBehaviour
    {
        public enum Mode
        {
            Active,
            Kinematic,
            Disabled
        }

        // The animated character's root; each muscle's target is a bone under it.
        public Transform targetRoot;
        // Built in Awake from the ConfigurableJoints under this object (in hierarchy order) when left empty, each muscle's
        // target being the bone of the same name under targetRoot.
        public Muscle[] muscles = new Muscle[0];
        public float pinWeight = 1f;
        public float muscleWeight = 1f;
        public float muscleSpring = 100f;

        // Serialized, as the component's settings are: a copy starts in the template's mode.
        [SerializeField] private Mode modeValue = Mode.Active;
        [SerializeField] private bool internalCollisionsValue;

        public Mode mode
        {
            get { return modeValue; }
            set
            {
                modeValue = value;
                foreach (Muscle m in muscles)
                {
                    if (m.joint == null) continue;
                    m.joint.gameObject.SetActive(value != Mode.Disabled);
                    Rigidbody rb = m.joint.GetComponent<Rigidbody>();
                    if (rb != null) rb.isKinematic = value == Mode.Kinematic;
                }
            }
        }

        // Whether the muscles collide with each other.
        public bool internalCollisions
        {
            get { return internalCollisionsValue; }
            set
            {
                internalCollisionsValue = value;
                IgnoreInternalCollisions(!value);
            }
        }

        private void Awake()
        {
            if (muscles.Length == 0)
            {
                ConfigurableJoint[] joints = GetComponentsInChildren<ConfigurableJoint>(true);
                muscles = new Muscle[joints.Length];
                for (int i = 0; i < joints.Length; i++) muscles[i] = new Muscle { joint = joints[i] };
            }
            FindTargets();
        }

        // targetRoot may be set after Awake by code that builds the character, so missing targets are looked up again.
        private void Start()
        {
            FindTargets();
            mode = modeValue;
            IgnoreInternalCollisions(!internalCollisionsValue);
        }

        private void FixedUpdate()
        {
            if (modeValue == Mode.Disabled) return;
            Pin(modeValue == Mode.Kinematic ? 1f : Mathf.Clamp01(pinWeight));
        }

        // Moves every muscle onto its target at once and stops it.
        public void FixMusclePositions()
        {
            Pin(1f);
        }

        // Pulls each muscle the weight's share of the way onto its target and takes that share off its velocity.
        private void Pin(float weight)
        {
            if (weight <= 0f) return;
            foreach (Muscle m in muscles)
            {
                if (m.joint == null || m.target == null) continue;
                Transform t = m.joint.transform;
                t.position = Vector3.Lerp(t.position, m.target.position, weight);
                t.rotation = Quaternion.Slerp(t.rotation, m.target.rotation, weight);
                Rigidbody rb = m.joint.GetComponent<Rigidbody>();
                if (rb != null) rb.velocity *= 1f - weight;
            }
        }

        private void IgnoreInternalCollisions(bool ignore)
        {
            for (int i = 0; i < muscles.Length; i++)
                for (int j = i + 1; j < muscles.Length; j++)
                {
                    if (muscles[i].joint == null || muscles[j].joint == null) continue;
                    foreach (Collider a in muscles[i].joint.GetComponents<Collider>())
                        foreach (Collider b in muscles[j].joint.GetComponents<Collider>())
                            Physics.IgnoreCollision(a, b, ignore);
                }
        }

        private void FindTargets()
        {
            if (targetRoot == null) return;
            foreach (Muscle m in muscles)
                if (m.target == null && m.joint != null) m.target = FindBone(targetRoot, m.joint.name);
        }

        private static Transform FindBone(Transform root, string boneName)
        {
            if (root.name == boneName) return root;
            for (int i = 0; i < root.childCount; i++)
            {
                Transform found = FindBone(root.GetChild(i), boneName);
                if (found != null) return found;
            }
            return null;
        }
    }
}
