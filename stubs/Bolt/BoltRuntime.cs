// Stand-in for Photon Bolt's core (Photon Bolt): the one place where this process's Bolt session lives. Start and shutdown,
// the listeners and their callbacks, the [BoltGlobalBehaviour] scripts, event delivery, entity attach and detach, state
// changes, triggers and Bolt scene loads all go through here; BoltNetwork, BoltLauncher, BoltEntity, the states and the
// events only call in. The transport between game instances (BoltTransport) feeds the same methods: Deliver for an
// incoming event, Attach for an entity another peer created, LoadLocal for the server's scene, ReceiveConnectRequest for a
// client knocking, Dropped for a peer gone. Without it, Bolt is a lone peer: a server with no connections, or a client
// nobody answers.
using System;
using System.Collections.Generic;
using System.Reflection;
using Bolt.Matchmaking;
using UdpKit;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Bolt
{
    internal static class BoltRuntime
    {
        // Bolt simulates 60 frames a second; it sets Unity's fixed step to match, since it simulates in FixedUpdate.
        internal const int FramesPerSecond = 60;
        internal const float FrameDeltaTime = 1f / FramesPerSecond;

        internal static bool running;
        internal static bool isServer;
        internal static UdpPlatform platform;
        internal static BoltConfig config;
        internal static UdpEndPoint localEndPoint;
        internal static int frame;
        internal static BoltConnection serverConnection;
        internal static readonly List<BoltConnection> connections = new List<BoltConnection>();
        internal static readonly List<Type> tokenClasses = new List<Type>();

        private static readonly List<GlobalEventListenerBase> listeners = new List<GlobalEventListenerBase>();
        private static readonly List<BoltEntity> entities = new List<BoltEntity>();
        private static readonly Dictionary<PrefabId, GameObject> templates = new Dictionary<PrefabId, GameObject>();
        private static readonly List<Event> queuedEvents = new List<Event>();
        internal static readonly Dictionary<UdpEndPoint, IProtocolToken> connectRequests = new Dictionary<UdpEndPoint, IProtocolToken>();
        private static readonly List<(UdpEndPoint endpoint, IProtocolToken token)> unansweredConnects = new List<(UdpEndPoint, IProtocolToken)>();
        private static readonly Dictionary<Type, MonoBehaviour> globalBehaviours = new Dictionary<Type, MonoBehaviour>();
        private static readonly Dictionary<Type, Type> stateClasses = new Dictionary<Type, Type>();
        private static List<Type> globalBehaviourTypes;
        private static GameObject behaviourObject;
        internal static string loadingScene;
        // The Bolt scene this peer is in (the one a connecting client loads).
        internal static string currentScene;
        private static ulong lastNetworkId;
        private static uint lastConnectionId;
        private static bool sceneHooked;
        private static int raising;
        private static bool shutdownAsked;
        private static bool stopping;

        // ---- start and shutdown ----

        internal static void Start(bool asServer, UdpEndPoint endpoint, BoltConfig startConfig)
        {
            if (running)
            {
                Debug.LogError("Bolt is already running; shut it down before starting it again.");
                return;
            }
            running = true;
            isServer = asServer;
            localEndPoint = endpoint;
            config = startConfig ?? BoltRuntimeSettings.instance.GetConfigCopy();
            frame = 0;
            currentScene = null;
            Time.fixedDeltaTime = FrameDeltaTime;
            if (platform is PhotonPlatform || startConfig != null) BoltTransport.Start(endpoint);
            if (BoltTransport.Open) localEndPoint = BoltTransport.LocalEndPoint();

            behaviourObject = new GameObject("BoltBehaviours");
            Object.DontDestroyOnLoad(behaviourObject);
            behaviourObject.AddComponent<BoltPoll>();
            if (!sceneHooked)
            {
                SceneManager.sceneLoaded += SceneLoaded;
                // Bolt loads a scene over several frames and polls meanwhile, so the events sent before a load reach
                // the scene they were sent in.
                SceneManager.unloading += DeliverQueuedEvents;
                sceneHooked = true;
            }
            UpdateGlobalBehaviours(SceneManager.GetActiveScene().name);

            Raise(l => l.BoltStartBegin());
            if (platform is PhotonPlatform photon) PhotonPoller.Connect(photon);
            Raise(l => l.BoltStartDone());
        }

        // A shutdown asked for inside a Bolt callback begins once the callbacks being raised have returned.
        internal static void Shutdown()
        {
            if (!running || stopping) return;
            if (raising > 0)
            {
                shutdownAsked = true;
                return;
            }
            shutdownAsked = false;
            stopping = true;
            var doneCallbacks = new List<Action>();
            Raise(l => l.BoltShutdownBegin(callback => doneCallbacks.Add(callback)));

            foreach (BoltEntity entity in entities.ToArray())
            {
                Detach(entity);
                if (entity) Object.Destroy(entity.gameObject);
            }
            queuedEvents.Clear();
            connectRequests.Clear();
            unansweredConnects.Clear();
            BoltTransport.Stop();
            connections.Clear();
            serverConnection = null;
            loadingScene = null;
            PhotonPoller.Disconnect();
            BoltMatchmaking.Clear();

            running = false;
            stopping = false;
            foreach (MonoBehaviour behaviour in globalBehaviours.Values)
                if (behaviour) behaviour.enabled = false;
            globalBehaviours.Clear();
            Object.Destroy(behaviourObject);
            behaviourObject = null;

            foreach (Action callback in doneCallbacks) Invoke(callback);
        }

        // Bolt's object went away without a shutdown, as when the whole world is torn down (PlayerLoop.Reset): the session
        // is forgotten, with no callbacks, so that Bolt can start again.
        internal static void PollDestroyed(GameObject destroyed)
        {
            if (!running || !ReferenceEquals(destroyed, behaviourObject)) return;
            running = false;
            shutdownAsked = stopping = false;
            BoltTransport.Stop();
            entities.Clear();
            queuedEvents.Clear();
            connectRequests.Clear();
            unansweredConnects.Clear();
            connections.Clear();
            serverConnection = null;
            loadingScene = null;
            globalBehaviours.Clear();
            behaviourObject = null;
            PhotonPoller.Disconnect();
            BoltMatchmaking.Clear();
        }

        // ---- listeners and callbacks ----

        internal static void AddListener(GlobalEventListenerBase listener)
        {
            if (!listeners.Contains(listener)) listeners.Add(listener);
        }

        internal static void RemoveListener(GlobalEventListenerBase listener)
        {
            listeners.Remove(listener);
        }

        // Calls every enabled listener, in the order they registered; an exception is logged and the next listener goes on.
        internal static void Raise(Action<GlobalEventListenerBase> callback)
        {
            raising++;
            try
            {
                foreach (GlobalEventListenerBase listener in listeners.ToArray())
                    if (listener && listeners.Contains(listener)) Invoke(() => callback(listener));
            }
            finally
            {
                raising--;
            }
            if (raising == 0 && shutdownAsked) Shutdown();
        }

        private static void Invoke(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // Adds the [BoltGlobalBehaviour] scripts that match this peer and scene to Bolt's object, and removes those that no longer do.
        private static void UpdateGlobalBehaviours(string scene)
        {
            if (globalBehaviourTypes == null) globalBehaviourTypes = FindGlobalBehaviourTypes();
            foreach (Type type in globalBehaviourTypes)
            {
                bool wanted = type.GetCustomAttribute<BoltGlobalBehaviourAttribute>(false).Matches(isServer, scene);
                globalBehaviours.TryGetValue(type, out MonoBehaviour existing);
                if (wanted && !existing)
                {
                    var added = (MonoBehaviour)behaviourObject.AddComponent(type);
                    globalBehaviours[type] = added;
                    if (added is GlobalEventListenerBase listener) AddListener(listener);
                }
                else if (!wanted && existing)
                {
                    existing.enabled = false;
                    Object.Destroy(existing);
                    globalBehaviours.Remove(type);
                }
            }
        }

        private static List<Type> FindGlobalBehaviourTypes()
        {
            var found = new List<Type>();
            Assembly stubs = typeof(BoltRuntime).Assembly;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly != stubs && Array.TrueForAll(assembly.GetReferencedAssemblies(), n => n.Name != stubs.GetName().Name)) continue;
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type type in types)
                    if (type != null && !type.IsAbstract && typeof(MonoBehaviour).IsAssignableFrom(type) && type.IsDefined(typeof(BoltGlobalBehaviourAttribute), false))
                        found.Add(type);
            }
            return found;
        }

        // ---- frames ----

        // One Bolt frame, run from FixedUpdate.
        internal static void FixedStep()
        {
            if (!running) return;
            DeliverQueuedEvents();
            frame++;
            foreach (BoltEntity entity in entities.ToArray())
            {
                if (!entity || !entity.attached || !entity.owner) continue;
                foreach (EntityBehaviour behaviour in entity.behaviours)
                    if (behaviour && behaviour.isActiveAndEnabled && entity.attached) Invoke(behaviour.SimulateOwner);
            }
            BoltTransport.Sync(entities.ToArray());
        }

        // Run from Update.
        internal static void Poll()
        {
            if (!running) return;
            DeliverQueuedEvents();
            BoltTransport.Poll();
            PhotonPoller.Poll();
            var unanswered = unansweredConnects.ToArray();
            unansweredConnects.Clear();
            foreach (var attempt in unanswered) Raise(l => l.ConnectFailed(attempt.endpoint, attempt.token));
        }

        // ---- events ----

        internal static void Send(Event evnt)
        {
            if (!running)
            {
                Debug.LogError("Bolt is not running, so " + evnt.GetType().Name + " can't be sent.");
                return;
            }
            bool raisedHere = evnt.targets == GlobalTargets.Everyone
                || (evnt.targets == GlobalTargets.OnlyServer && isServer)
                || (evnt.targets == GlobalTargets.AllClients && !isServer);
            if (raisedHere) queuedEvents.Add(evnt);
            BoltTransport.SendEvent(evnt, null);
        }

        private static void DeliverQueuedEvents()
        {
            while (queuedEvents.Count > 0)
            {
                Event evnt = queuedEvents[0];
                queuedEvents.RemoveAt(0);
                Deliver(evnt, null);
            }
        }

        // Raises the event on this peer's listeners; raisedBy is the connection it came in on (null when raised here).
        internal static void Deliver(Event evnt, BoltConnection raisedBy)
        {
            evnt.RaisedBy = raisedBy;
            Raise(listener => evnt.DispatchTo(listener));
        }

        // ---- states ----

        internal static void StateChanged(NetworkState state, string path)
        {
            state.InvokeCallbacks(path);
        }

        internal static void TriggerFired(NetworkState state, string name, Action callback)
        {
            if (callback != null) Invoke(callback);
            if (state.entity != null && state.entity.owner) BoltTransport.SendTrigger(state, name);
        }

        private static NetworkState CreateState(List<EntityBehaviour> behaviours)
        {
            foreach (EntityBehaviour behaviour in behaviours)
                for (Type t = behaviour.GetType(); t != null; t = t.BaseType)
                    if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(EntityBehaviour<>))
                    {
                        Type stateClass = StateClassFor(t.GetGenericArguments()[0]);
                        return stateClass == null ? null : (NetworkState)Activator.CreateInstance(stateClass);
                    }
            return null;
        }

        // The generated class that implements a state interface.
        private static Type StateClassFor(Type stateInterface)
        {
            if (!stateClasses.TryGetValue(stateInterface, out Type found))
            {
                foreach (Type type in stateInterface.Assembly.GetTypes())
                    if (!type.IsAbstract && typeof(NetworkState).IsAssignableFrom(type) && stateInterface.IsAssignableFrom(type)) found = type;
                if (found == null) Debug.LogError("No generated state class implements " + stateInterface.Name);
                stateClasses[stateInterface] = found;
            }
            return found;
        }

        // ---- entities ----

        // A template is an asset, not part of a scene: scene loads leave it alone.
        internal static void RegisterPrefab(PrefabId prefabId, GameObject template)
        {
            templates[prefabId] = template;
            Object.DontDestroyOnLoad(template);
        }

        internal static GameObject Template(PrefabId prefabId)
        {
            if (templates.TryGetValue(prefabId, out GameObject template) && template) return template;
            Debug.LogError("No prefab is registered for " + prefabId);
            return null;
        }

        internal static PrefabId PrefabIdOf(GameObject prefab)
        {
            foreach (var pair in templates)
                if (pair.Value == prefab) return pair.Key;
            return default(PrefabId);
        }

        internal static GameObject Instantiate(GameObject prefab, PrefabId prefabId, IProtocolToken token, Vector3 position, Quaternion rotation)
        {
            if (!running)
            {
                Debug.LogError("Bolt is not running, so it can't instantiate " + (prefab ? prefab.name : "a missing prefab"));
                return null;
            }
            if (!prefab)
            {
                Debug.LogError("BoltNetwork.Instantiate was given no prefab");
                return null;
            }
            GameObject clone = Object.Instantiate(prefab, position, rotation);
            BoltEntity entity = clone.GetComponent<BoltEntity>();
            if (!entity) entity = clone.AddComponent<BoltEntity>();
            if (!clone.activeSelf) clone.SetActive(true);
            Attach(entity, prefabId, token, true);
            return clone;
        }

        // Gives the entity its id, token, owner and state, then calls Attached on its behaviours.
        // An entity from another peer comes with its id, and its state values are filled in before Attached.
        internal static void Attach(BoltEntity entity, PrefabId prefabId, IProtocolToken token, bool owner, NetworkId? id = null, Action<NetworkState> fill = null)
        {
            if (entities.Contains(entity)) return;
            entity.prefabId = prefabId;
            entity.token = token;
            entity.owner = owner;
            entity.controlled = false;
            // Ids carry the peer that made the entity, so that they are the same on every peer.
            entity.id = id ?? new NetworkId(((ulong)BoltTransport.localPeer << 40) | ++lastNetworkId);
            entity.behaviours = new List<EntityBehaviour>();
            foreach (EntityBehaviour behaviour in entity.GetComponentsInChildren<EntityBehaviour>(true))
                if (behaviour.GetComponentInParent<BoltEntity>() == entity)
                {
                    behaviour.boundEntity = entity;
                    entity.behaviours.Add(behaviour);
                }
            entity.state = CreateState(entity.behaviours);
            if (entity.state != null) entity.state.entity = entity;
            if (entity.state != null && fill != null) fill(entity.state);
            entity.attached = true;
            entities.Add(entity);
            if (entity.persistThroughSceneLoads) Object.DontDestroyOnLoad(entity.gameObject);
            foreach (EntityBehaviour behaviour in entity.behaviours.ToArray())
                if (entity.attached) Invoke(behaviour.Attached);
        }

        internal static void Detach(BoltEntity entity)
        {
            if (!entities.Remove(entity)) return;
            entity.attached = false;
            BoltTransport.Detached(entity);
            foreach (EntityBehaviour behaviour in entity.behaviours.ToArray()) Invoke(behaviour.Detached);
        }

        internal static void Destroy(GameObject gameObject)
        {
            if (!gameObject) return;
            BoltEntity entity = gameObject.GetComponent<BoltEntity>();
            if (entity && entity.attached)
            {
                if (!entity.owner)
                {
                    Debug.LogError("Only the owner can destroy the entity " + gameObject.name);
                    return;
                }
                Detach(entity);
            }
            Object.Destroy(gameObject);
        }

        internal static BoltEntity FindEntity(NetworkId id)
        {
            foreach (BoltEntity entity in entities)
                if (entity.id.Equals(id)) return entity;
            return null;
        }

        // ---- scenes ----

        internal static void LoadScene(string scene)
        {
            if (!running)
            {
                Debug.LogError("Bolt is not running, so it can't load scene " + scene);
                return;
            }
            if (!isServer)
            {
                Debug.LogError("Only the server loads scenes through Bolt; clients follow it.");
                return;
            }
            BoltTransport.SendScene(scene);
            LoadLocal(scene);
        }

        // This peer's part of a Bolt scene load (a client's when the server loads a scene).
        internal static void LoadLocal(string scene)
        {
            // The scene's global behaviours come (and the others go) as its load begins, so that they have started by the
            // time it is done (BoltSetup.Start clears the old roster before its SceneLoadLocalDone makes the new one).
            UpdateGlobalBehaviours(scene);
            Raise(l => l.SceneLoadLocalBegin(scene));
            // Entities go with the scene they were made in, unless they persist through scene loads.
            foreach (BoltEntity entity in entities.ToArray())
                if (!entity.persistThroughSceneLoads) Detach(entity);
            loadingScene = currentScene = scene;
            SceneManager.LoadScene(scene);
        }

        private static void SceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (!running || mode != LoadSceneMode.Single || scene.name != loadingScene) return;
            loadingScene = null;
            // On the server the scene's own networked objects are attached, owned by the server.
            if (isServer)
                foreach (GameObject root in scene.GetRootGameObjects())
                    foreach (BoltEntity entity in root.GetComponentsInChildren<BoltEntity>())
                        if (!entity.attached) Attach(entity, default(PrefabId), null, true);
            Raise(l => l.SceneLoadLocalDone(scene.name));
            BoltTransport.SceneLoaded();
        }

        // ---- connections ----

        internal static void RegisterTokenClass(Type tokenClass)
        {
            if (!tokenClasses.Contains(tokenClass)) tokenClasses.Add(tokenClass);
        }

        internal static void Connect(UdpEndPoint endpoint, IProtocolToken token)
        {
            if (!running || isServer)
            {
                Debug.LogError("Only a running Bolt client can connect to a server.");
                return;
            }
            Raise(l => l.ConnectAttempt(endpoint, token));
            if (BoltTransport.Open) BoltTransport.Connect(endpoint, token);
            // Without a transport nobody answers: the attempt fails at the next update.
            else unansweredConnects.Add((endpoint, token));
        }

        // A client asks this server to connect; a ConnectRequest listener answers with Accept or Refuse.
        internal static void ReceiveConnectRequest(UdpEndPoint endpoint, IProtocolToken token)
        {
            connectRequests[endpoint] = token;
            Raise(l => l.ConnectRequest(endpoint, token));
        }

        internal static void Accept(UdpEndPoint endpoint, IProtocolToken acceptToken)
        {
            if (!isServer || !connectRequests.TryGetValue(endpoint, out IProtocolToken connectToken))
            {
                Debug.LogWarning("No connect request from " + endpoint + " is waiting for an answer.");
                return;
            }
            connectRequests.Remove(endpoint);
            var connection = new BoltConnection(++lastConnectionId, endpoint, connectToken, acceptToken);
            connections.Add(connection);
            BoltTransport.Accept(endpoint, connection);
            Raise(l => l.Connected(connection));
        }

        internal static void Refuse(UdpEndPoint endpoint, IProtocolToken refuseToken)
        {
            if (!connectRequests.Remove(endpoint)) Debug.LogWarning("No connect request from " + endpoint + " is waiting for an answer.");
            else BoltTransport.Refuse(endpoint, refuseToken);
        }

        // A peer went away: the server forgets the client and its entities; a client loses its server. Then Disconnected.
        internal static void Dropped(BoltConnection connection)
        {
            connections.Remove(connection);
            foreach (BoltEntity entity in entities.ToArray())
                if (entity.source == connection)
                {
                    Detach(entity);
                    if (entity) Object.Destroy(entity.gameObject);
                }
            Raise(l => l.Disconnected(connection));
            if (serverConnection == connection) serverConnection = null;
        }
    }
}
