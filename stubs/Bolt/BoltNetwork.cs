// Stand-in for BoltNetwork (Photon Bolt): the game's view of the running Bolt session; the work is done in Bolt.BoltRuntime.
// Host-facing: RegisterPrefab(PrefabId, GameObject template) names the object Instantiate clones for that id. Make templates
// inactive (like prefabs, they are not part of a scene; Bolt keeps them through scene loads); clones are activated, then attached.
using System;
using System.Collections.Generic;
using Bolt;
using Bolt.Matchmaking;
using UdpKit;
using UnityEngine;

public static class BoltNetwork
{
    public static bool isRunning { get { return BoltRuntime.running; } }
    public static bool isServer { get { return BoltRuntime.running && BoltRuntime.isServer; } }
    public static bool isClient { get { return BoltRuntime.running && !BoltRuntime.isServer; } }
    public static bool isConnected { get { return isServer || (isClient && server != null); } }

    // The connection to the server, on a client; null on the server.
    public static BoltConnection server { get { return BoltRuntime.serverConnection; } }

    public static IEnumerable<BoltConnection> connections { get { return BoltRuntime.connections.ToArray(); } }

    public static int serverFrame { get { return BoltRuntime.frame; } }
    public static float serverTime { get { return BoltRuntime.frame * BoltRuntime.FrameDeltaTime; } }
    public static float frameDeltaTime { get { return BoltRuntime.FrameDeltaTime; } }

    public static Map<Guid, UdpSession> SessionList { get { return BoltMatchmaking.sessions; } }

    // Replaces the session list and raises SessionListUpdated.
    public static void UpdateSessionList(Map<Guid, UdpSession> sessions)
    {
        BoltMatchmaking.UpdateSessionList(sessions);
    }

    // Publishes this server as a session (a room, on the Photon platform) with the token browsing clients read.
    public static void SetHostInfo(string serverName, IProtocolToken token)
    {
        BoltMatchmaking.SetHostInfo(serverName, token);
    }

    public static void Connect(UdpSession session, IProtocolToken token)
    {
        BoltRuntime.Connect(session.HasWan ? session.WanEndPoint : session.LanEndPoint, token);
    }

    public static void Connect(UdpEndPoint endpoint)
    {
        BoltRuntime.Connect(endpoint, null);
    }

    public static void Accept(UdpEndPoint endpoint, IProtocolToken acceptToken)
    {
        BoltRuntime.Accept(endpoint, acceptToken);
    }

    public static void Refuse(UdpEndPoint endpoint, IProtocolToken refuseToken)
    {
        BoltRuntime.Refuse(endpoint, refuseToken);
    }

    public static void RegisterTokenClass<T>() where T : class, IProtocolToken, new()
    {
        BoltRuntime.RegisterTokenClass(typeof(T));
    }

    public static void LoadScene(string scene)
    {
        BoltRuntime.LoadScene(scene);
    }

    public static void RegisterPrefab(PrefabId prefabId, GameObject template)
    {
        BoltRuntime.RegisterPrefab(prefabId, template);
    }

    public static GameObject Instantiate(PrefabId prefabId)
    {
        GameObject template = BoltRuntime.Template(prefabId);
        return template == null ? null : BoltRuntime.Instantiate(template, prefabId, null, template.transform.position, template.transform.rotation);
    }

    public static GameObject Instantiate(PrefabId prefabId, Vector3 position, Quaternion rotation)
    {
        return Instantiate(prefabId, null, position, rotation);
    }

    public static GameObject Instantiate(PrefabId prefabId, IProtocolToken token, Vector3 position, Quaternion rotation)
    {
        GameObject template = BoltRuntime.Template(prefabId);
        return template == null ? null : BoltRuntime.Instantiate(template, prefabId, token, position, rotation);
    }

    public static GameObject Instantiate(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        return Instantiate(prefab, null, position, rotation);
    }

    public static GameObject Instantiate(GameObject prefab, IProtocolToken token, Vector3 position, Quaternion rotation)
    {
        return BoltRuntime.Instantiate(prefab, BoltRuntime.PrefabIdOf(prefab), token, position, rotation);
    }

    public static void Destroy(GameObject gameObject)
    {
        BoltRuntime.Destroy(gameObject);
    }

    public static void Destroy(BoltEntity entity)
    {
        if (entity != null) BoltRuntime.Destroy(entity.gameObject);
    }

    public static BoltEntity FindEntity(NetworkId id)
    {
        return BoltRuntime.FindEntity(id);
    }
}
