using UnityEngine;

namespace Host
{
    /// <summary>
    /// The replicated roster: a Bolt entity that lives through scene loads, with NetworkedPlayerManagerBehaviour.
    /// </summary>
    public static class NetworkedPlayerManagerPrefab
    {
        public static GameObject Build()
        {
            var go = new GameObject("NetworkedPlayerManager");
            go.SetActive(false);
            go.AddComponent<BoltEntity>().persistThroughSceneLoads = true;
            go.AddComponent<NetworkedPlayerManagerBehaviour>();
            return go;
        }
    }
}
