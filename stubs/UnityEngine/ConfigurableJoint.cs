// Stand-in for UnityEngine.ConfigurableJoint (Unity engine): a joint whose drives pull its body towards a target
// position, rotation and velocity. The physics step has no joints, so the targets are kept as set.
namespace UnityEngine
{
    public class ConfigurableJoint : Component
    {
        public Vector3 targetPosition { get; set; }
        public Quaternion targetRotation { get; set; } = Quaternion.identity;
        public Vector3 targetVelocity { get; set; }
    }
}
