// Stand-in for UnityEngine.MonoBehaviour (Unity engine): the base of every script: coroutines and Invoke, run by PlayerLoop.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // Start has run (it runs once, before the first Update, FixedUpdate or LateUpdate).
        internal bool started;

        // Runs the routine up to its first yield now, then each frame as its yields say.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return PlayerLoop.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this) routine.finished = true;
        }

        public void StopCoroutine(IEnumerator routine) { PlayerLoop.StopCoroutines(this, routine); }

        public void StopAllCoroutines() { PlayerLoop.StopCoroutines(this, null); }

        // Calls the named method, private ones included, after time seconds of scaled time.
        public void Invoke(string methodName, float time) { PlayerLoop.AddInvoke(this, methodName, time, 0f); }

        public void InvokeRepeating(string methodName, float time, float repeatRate) { PlayerLoop.AddInvoke(this, methodName, time, repeatRate); }

        public void CancelInvoke() { PlayerLoop.CancelInvokes(this, null); }

        public void CancelInvoke(string methodName) { PlayerLoop.CancelInvokes(this, methodName); }

        public bool IsInvoking(string methodName) { return PlayerLoop.IsInvoking(this, methodName); }
    }
}
