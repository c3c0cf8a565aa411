// Stand-in for UnityEngine.Coroutine (Unity engine): a running coroutine of a MonoBehaviour, stepped by PlayerLoop; yielding it waits for it to end.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, FixedStep, EndOfFrame, Other }

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        // Nested IEnumerators run on top of the one that yielded them.
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool finished;
        internal Wait wait;
        private int frameYielded;
        private float resumeTime;
        private Coroutine awaitedCoroutine;
        private AsyncOperation awaitedOperation;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }

        // Whether the thing it yielded lets it go on now (the frame kinds are checked in their own phase).
        internal bool Ready
        {
            get
            {
                switch (wait)
                {
                    case Wait.Frame: return Time.frameCount > frameYielded;
                    case Wait.Seconds: return Time.frameCount > frameYielded && Time.time >= resumeTime;
                    case Wait.Other: return awaitedCoroutine != null ? awaitedCoroutine.finished : awaitedOperation.isDone;
                    default: return true;
                }
            }
        }

        // Runs the routine up to its next yield.
        internal void Step()
        {
            while (!finished)
            {
                if (stack.Count == 0 || !owner || !owner.gameObject.activeInHierarchy)
                {
                    finished = true;
                    return;
                }
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    finished = true;
                    return;
                }
                if (finished) return;
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                Await(yielded);
                return;
            }
        }

        private void Await(object yielded)
        {
            // A yield made during the fixed steps may resume after this same frame's Update.
            frameYielded = PlayerLoop.inFixedStep ? Time.frameCount - 1 : Time.frameCount;
            awaitedCoroutine = null;
            awaitedOperation = null;
            if (yielded is WaitForSeconds w)
            {
                wait = Wait.Seconds;
                resumeTime = Time.time + w.seconds;
            }
            else if (yielded is WaitForFixedUpdate) wait = Wait.FixedStep;
            else if (yielded is WaitForEndOfFrame) wait = Wait.EndOfFrame;
            else if (yielded is Coroutine c)
            {
                wait = Wait.Other;
                awaitedCoroutine = c;
            }
            else if (yielded is AsyncOperation op)
            {
                wait = Wait.Other;
                awaitedOperation = op;
            }
            else wait = Wait.Frame;
        }
    }
}
