// Stand-in for UnityEngine.YieldInstruction, WaitForSeconds, WaitForEndOfFrame and WaitForFixedUpdate (Unity engine): what a coroutine yields to wait.
namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    // Waits that many seconds of scaled time.
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // Resumes at the end of the frame, after LateUpdate.
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    // Resumes after the next fixed step's physics.
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }
}
