using UnityEngine;

namespace Host
{
    /// <summary>
    /// The collectable of Goober Grab and Jumpman (BoltPrefabs.Candy_1): a small body that falls where the server drops it
    /// and lands, sized by its token (Collectable), with a trigger around it whose ProcessTrigger ("Collectable") tells the
    /// game manager who touched it.
    /// </summary>
    public static class CollectablePrefab
    {
        // The template registered for the id: the managers' collectablePrefab field points at it, as at the prefab asset.
        public static GameObject Template { get; private set; }

        public static GameObject Build()
        {
            var root = new GameObject("Collectable");
            root.SetActive(false);
            root.AddComponent<BoltEntity>();
            Rigidbody rb = root.AddComponent<Rigidbody>();
            rb.mass = 0.3f;
            root.AddComponent<SphereCollider>().radius = 0.25f;
            SphereCollider reach = root.AddComponent<SphereCollider>();
            reach.radius = 0.6f;
            reach.isTrigger = true;
            root.AddComponent<ProcessTrigger>().id = "Collectable";
            root.AddComponent<Collectable>();
            root.AddComponent<CollectableLayers>();
            Template = root;
            return root;
        }

        // A collectable lying in the scene from its start: a copy of the template, which Bolt attaches with the scene's
        // other networked objects on the server.
        internal static GameObject Place(Vector3 position)
        {
            GameObject go = Object.Instantiate(Template, position, Quaternion.identity);
            go.SetActive(true);
            return go;
        }
    }

    /// <summary>
    /// The physics layers' part for a collectable: it is touched by goobers' bodies, not by their action volumes (the
    /// reach of punches and pickups).
    /// </summary>
    public sealed class CollectableLayers : MonoBehaviour
    {
        private void Start()
        {
            Collider[] mine = GetComponents<Collider>();
            foreach (OverlappingTrigger volume in FindObjectsOfType<OverlappingTrigger>())
                foreach (Collider theirs in volume.GetComponents<Collider>())
                    foreach (Collider c in mine)
                        Physics.IgnoreCollision(c, theirs);
        }
    }
}
