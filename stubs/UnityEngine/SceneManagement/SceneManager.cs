// Stand-in for UnityEngine.SceneManagement.SceneManager (Unity engine): loads scenes that the host builds in code.
// The host registers a builder per scene name with SceneManager.RegisterScene(string name, System.Action build); the builder
// creates the scene's GameObjects. A load asked for during a frame completes at the start of the next PlayerLoop.RunFrame:
// on a Single load every object not kept by DontDestroyOnLoad is destroyed, then the builder runs with waking held back,
// then the new objects wake (Awake, OnEnable) in the order they were made, then sceneLoaded fires.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<(string name, LoadSceneMode mode, AsyncOperation operation)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();
        // The scene each object was built in; objects made at run time belong to the active scene.
        private static readonly Dictionary<GameObject, int> sceneOf = new Dictionary<GameObject, int>(ReferenceEqualityComparer.Instance);
        private static Scene activeScene = new Scene(0, "");
        private static int nextHandle = 1;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        // Raised as a Single load begins, while the old scene's objects still stand (Bolt's queued events reach them).
        internal static event Action unloading;

        // Host entry: the builder that creates the scene of that name.
        public static void RegisterScene(string name, Action build) { builders[name] = build; }

        public static Scene GetActiveScene() { return activeScene; }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { Queue(sceneName, mode); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { return Queue(sceneName, mode); }

        private static AsyncOperation Queue(string sceneName, LoadSceneMode mode)
        {
            if (sceneName == null || !builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var operation = new AsyncOperation();
            pending.Add((sceneName, mode, operation));
            return operation;
        }

        // Carries out the loads asked for before this frame (loads asked for while these run wait for the next frame).
        internal static void CompleteLoads()
        {
            var batch = pending.ToArray();
            pending.Clear();
            foreach (var load in batch)
            {
                if (load.mode == LoadSceneMode.Single)
                {
                    unloading?.Invoke();
                    foreach (GameObject go in GameObject.all.ToArray())
                        if (go && go.transform.parent == null && !go.keptOnLoad) go.DestroyNow();
                    sceneOf.Clear();
                }
                var scene = new Scene(nextHandle++, load.name);
                if (load.mode == LoadSceneMode.Single) activeScene = scene;
                var before = new HashSet<GameObject>(GameObject.all, ReferenceEqualityComparer.Instance);
                Lifecycle.BuildDeferred(() =>
                {
                    try
                    {
                        builders[load.name]();
                    }
                    finally
                    {
                        foreach (GameObject go in GameObject.all)
                            if (!before.Contains(go)) sceneOf[go] = scene.handle;
                    }
                });
                load.operation.isDone = true;
                if (sceneLoaded != null)
                    foreach (UnityAction<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
                    {
                        try
                        {
                            handler(scene, load.mode);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
            }
        }

        internal static GameObject[] RootsOf(int handle)
        {
            var roots = new List<GameObject>();
            foreach (GameObject go in GameObject.all)
                if (go.transform.parent == null && !go.keptOnLoad && (sceneOf.TryGetValue(go, out int h) ? h : activeScene.handle) == handle) roots.Add(go);
            return roots.ToArray();
        }

        internal static void ResetScenes()
        {
            pending.Clear();
            sceneOf.Clear();
            activeScene = new Scene(0, "");
        }
    }
}
