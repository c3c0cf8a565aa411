// Stand-in for UnityEngine.ForceMode (Unity engine): how Rigidbody.AddForce applies its vector at the next physics step.
namespace UnityEngine
{
    public enum ForceMode
    {
        Force,          // mass-scaled, over the step's time
        Acceleration,   // over the step's time
        Impulse,        // mass-scaled, at once
        VelocityChange  // at once
    }
}
