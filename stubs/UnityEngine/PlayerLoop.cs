// Stand-in for the Unity engine's player loop: runs the scripts frame by frame as Unity does. The host drives it:
//   PlayerLoop.RunFrame(float unscaledDeltaTime)  runs one whole frame, in this order:
//     1. Time advances (deltaTime = unscaledDeltaTime * Time.timeScale, frameCount + 1); scene loads asked for earlier
//        complete (SceneManager): old objects destroyed, the builder runs, the new objects wake, sceneLoaded fires.
//     2. Start for scripts not yet started, then as many fixed steps as the scaled time needs, each: FixedUpdate, the physics
//        step (when Physics.autoSimulation: motion, trigger and collision messages), coroutines waiting on WaitForFixedUpdate.
//     3. Start, Update; Invoke calls that are due; coroutines (yield null, WaitForSeconds, a Coroutine, an AsyncOperation).
//     4. Animators advance; Start, LateUpdate; rendering: the scripts on each enabled camera's object get OnRenderImage (their
//        post effects blit through their materials), then every script's OnGUI (the IMGUI stand-in keeps what it draws).
//     5. End of frame: WaitForEndOfFrame coroutines, then every Destroy that is due.
//   PlayerLoop.Reset()  destroys every object and clears the queues, the clock, physics settings and the scene state,
//     so that a test can start over (the scene builders registered with SceneManager.RegisterScene stay).
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        private sealed class Invocation
        {
            internal MonoBehaviour owner;
            internal string method;
            internal double time;
            internal float repeatRate;
            internal bool cancelled;
        }

        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Animator> animators = new List<Animator>();
        private static readonly List<Camera> cameras = new List<Camera>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Invocation> invocations = new List<Invocation>();
        private static readonly List<(Object target, double time)> pendingDestroys = new List<(Object, double)>();
        private static double frameClock, fixedClock;
        internal static bool inFixedStep;

        public static void RunFrame(float unscaledDeltaTime)
        {
            Time.frameCount++;
            float delta = unscaledDeltaTime * Time.timeScale;
            frameClock += delta;
            Time.deltaTime = delta;
            Time.unscaledDeltaTime = unscaledDeltaTime;
            Time.time = (float)frameClock;
            SceneManager.CompleteLoads();

            RunStarts();
            float step = Time.fixedDeltaTime;
            inFixedStep = true;
            while (step > 0f && fixedClock + step <= frameClock + 1e-6)
            {
                fixedClock += step;
                Time.time = (float)fixedClock;
                Time.deltaTime = step;
                RunStarts();
                Call("FixedUpdate");
                if (Physics.autoSimulation) Physics.Simulate(step);
                ResumeCoroutines(Coroutine.Wait.FixedStep);
            }
            inFixedStep = false;
            Time.time = (float)frameClock;
            Time.deltaTime = delta;

            RunStarts();
            Call("Update");
            RunInvokes();
            ResumeCoroutines(Coroutine.Wait.Frame);

            for (int i = 0; i < animators.Count; i++)
                if (animators[i] && animators[i].isActiveAndEnabled) animators[i].Advance(delta);
            RunStarts();
            Call("LateUpdate");
            Render();

            ResumeCoroutines(Coroutine.Wait.EndOfFrame);
            EndOfFrame();
        }

        public static void Reset()
        {
            foreach (GameObject go in GameObject.all.ToArray())
                if (go && go.transform.parent == null) go.DestroyNow();
            foreach (GameObject go in GameObject.all.ToArray()) go.DestroyNow();
            behaviours.Clear();
            animators.Clear();
            cameras.Clear();
            coroutines.Clear();
            invocations.Clear();
            pendingDestroys.Clear();
            frameClock = fixedClock = 0.0;
            inFixedStep = false;
            Time.time = Time.deltaTime = Time.unscaledDeltaTime = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            Physics.ResetWorld();
            SceneManager.ResetScenes();
        }

        // Called once per component, when it first wakes.
        internal static void Register(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                mb.started = false;
                behaviours.Add(mb);
            }
            else if (c is Animator a)
            {
                a.OwnBehaviours();
                animators.Add(a);
            }
            else if (c is Camera camera) cameras.Add(camera);
            else if (c is Rigidbody || c is Collider) Physics.Register(c);
        }

        private static bool Runs(MonoBehaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

        // Start runs once, for enabled scripts on active objects; an IEnumerator Start runs as a coroutine.
        private static void RunStarts()
        {
            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (b.started || !Runs(b)) continue;
                b.started = true;
                if (Lifecycle.Send(b, "Start") is IEnumerator routine && Runs(b)) StartCoroutine(b, routine);
            }
        }

        private static void Call(string message)
        {
            for (int i = 0, n = behaviours.Count; i < n; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (b.started && Runs(b) && Lifecycle.Find(b.GetType(), message, 0) != null) Lifecycle.Send(b, message);
            }
        }

        private static void Render()
        {
            Graphics.blits.Clear();
            GUI.labels.Clear();
            for (int i = 0; i < cameras.Count; i++)
                if (cameras[i] && cameras[i].isActiveAndEnabled)
                    foreach (MonoBehaviour b in cameras[i].GetComponents<MonoBehaviour>())
                        if (b.started && Runs(b)) Lifecycle.Send(b, "OnRenderImage", null, null);
            Call("OnGUI");
            GUILayout.clicked = null;
            // What a click made (Bolt's start, its global listeners) starts before the next frame's scene load.
            RunStarts();
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        // Ends the owner's coroutines (only those running that routine, when one is given).
        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in coroutines)
                if (ReferenceEquals(c.owner, owner) && (routine == null || c.routine == routine)) c.finished = true;
        }

        // Steps the coroutines whose wait is of that kind and is over (Frame also covers seconds, coroutines and operations).
        private static void ResumeCoroutines(Coroutine.Wait kind)
        {
            bool stepped = true;
            for (int pass = 0; stepped && pass < 16; pass++)
            {
                stepped = false;
                for (int i = 0, n = coroutines.Count; i < n; i++)
                {
                    Coroutine c = coroutines[i];
                    if (c.finished) continue;
                    if (c.owner.destroyed)
                    {
                        c.finished = true;
                        continue;
                    }
                    bool match = kind == Coroutine.Wait.Frame
                        ? (pass == 0 ? c.wait <= Coroutine.Wait.Seconds || c.wait == Coroutine.Wait.Other : c.wait == Coroutine.Wait.Other)
                        : c.wait == kind && pass == 0;
                    if (match && c.Ready)
                    {
                        c.Step();
                        stepped = kind == Coroutine.Wait.Frame;
                    }
                }
            }
            coroutines.RemoveAll(c => c.finished);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeatRate)
        {
            invocations.Add(new Invocation { owner = owner, method = method, time = Time.time + delay, repeatRate = repeatRate });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            foreach (Invocation v in invocations)
                if (ReferenceEquals(v.owner, owner) && (method == null || v.method == method)) v.cancelled = true;
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            foreach (Invocation v in invocations)
                if (!v.cancelled && ReferenceEquals(v.owner, owner) && v.method == method) return true;
            return false;
        }

        private static void RunInvokes()
        {
            for (int i = 0, n = invocations.Count; i < n; i++)
            {
                Invocation v = invocations[i];
                if (v.cancelled || v.time > Time.time) continue;
                if (!v.owner)
                {
                    v.cancelled = true;
                    continue;
                }
                if (v.repeatRate > 0f) v.time += v.repeatRate;
                else v.cancelled = true;
                if (Lifecycle.Find(v.owner.GetType(), v.method, 0) == null)
                    Debug.LogError("Trying to Invoke method: " + v.owner.GetType().Name + "." + v.method + " couldn't be called.");
                else Lifecycle.Send(v.owner, v.method);
            }
            invocations.RemoveAll(v => v.cancelled);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroys.Add((obj, frameClock + delay));
        }

        // Carries out every Destroy whose time has come, then forgets what was destroyed.
        internal static void EndOfFrame()
        {
            var due = pendingDestroys.FindAll(p => p.time <= frameClock);
            pendingDestroys.RemoveAll(p => p.time <= frameClock);
            foreach (var p in due) if (p.target) p.target.DestroyNow();
            behaviours.RemoveAll(b => b.destroyed);
            animators.RemoveAll(a => a.destroyed);
            cameras.RemoveAll(c => c.destroyed);
        }
    }
}
