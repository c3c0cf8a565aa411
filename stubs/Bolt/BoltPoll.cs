// Stand-in for Bolt's update script (Photon Bolt): sits on Bolt's persistent object and runs Bolt each frame (events, lobby)
// and each fixed step (one Bolt frame: SimulateOwner on owned entities). The host needs no extra call: its player loop runs it.
// If the object is destroyed without a shutdown (as PlayerLoop.Reset does), Bolt forgets its session.
using UnityEngine;

namespace Bolt
{
    internal sealed class BoltPoll : MonoBehaviour
    {
        private void FixedUpdate()
        {
            BoltRuntime.FixedStep();
        }

        private void Update()
        {
            BoltRuntime.Poll();
        }

        private void OnDestroy()
        {
            BoltRuntime.PollDestroyed(gameObject);
        }
    }
}
