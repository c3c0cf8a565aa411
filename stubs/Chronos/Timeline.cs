// Stand-in for Chronos.Timeline (Chronos time-control library): an object's own time, which runs at the rate of the
// global clock it follows (globalClockKey), so slowing or pausing that clock slows or stops this object.
using UnityEngine;

namespace Chronos
{
    public class Timeline : MonoBehaviour
    {
        public string globalClockKey = "Global Time";

        public float timeScale { get { return Timekeeper.instance.Clock(globalClockKey).timeScale; } }
        public float deltaTime { get { return Time.deltaTime * timeScale; } }
        public float fixedDeltaTime { get { return Time.fixedDeltaTime * timeScale; } }

        // The object's body; Chronos wraps it to scale its motion, here the callers get the Rigidbody itself.
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
    }
}
