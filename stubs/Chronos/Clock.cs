// Stand-in for Chronos.Clock (Chronos time-control library): a time scale that can be slowed or paused, and the deltas it gives.
using UnityEngine;

namespace Chronos
{
    public abstract class Clock : MonoBehaviour
    {
        public float localTimeScale = 1f;
        public bool paused;

        public float timeScale { get { return paused ? 0f : localTimeScale; } }
        public float deltaTime { get { return Time.deltaTime * timeScale; } }
        public float fixedDeltaTime { get { return Time.fixedDeltaTime * timeScale; } }
    }
}
