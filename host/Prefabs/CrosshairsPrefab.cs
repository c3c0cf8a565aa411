using UnityEngine;

namespace Host
{
    /// <summary>
    /// Spleef's crosshair (BoltPrefabs.Crosshairs): a blank mark lying on the floor that a downed seat steers
    /// (CrosshairsBehaviour), its position shared through its transform state.
    /// </summary>
    public static class CrosshairsPrefab
    {
        public static GameObject Build()
        {
            var root = new GameObject("Crosshairs");
            root.SetActive(false);
            root.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Crosshairs" };
            root.AddComponent<BoltEntity>();
            root.AddComponent<NetworkedTransformBehaviour>();
            root.AddComponent<CrosshairsBehaviour>();
            return root;
        }
    }
}
