using UnityEngine;

namespace Host
{
    /// <summary>
    /// Chasing Ghosts' ghost (BoltPrefabs.Ghost): a blank floating body that a downed seat's peer spawns with the seat in
    /// its token and moves (GameManager_ChasingGhosts), its position shared through its transform state, with the trigger
    /// whose ProcessTrigger ("Ghost") tells the game manager which goober it touched. The scene's AI ghost is built from
    /// the same parts (Parts) without the entity.
    /// </summary>
    public static class GhostPrefab
    {
        public static GameObject Build()
        {
            var root = new GameObject("Ghost");
            root.SetActive(false);
            root.AddComponent<BoltEntity>();
            root.AddComponent<NetworkedTransformBehaviour>();
            Parts(root);
            return root;
        }

        internal static void Parts(GameObject ghost)
        {
            ghost.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Ghost" };
            SphereCollider reach = ghost.AddComponent<SphereCollider>();
            reach.radius = 1f;
            reach.isTrigger = true;
            ghost.AddComponent<ProcessTrigger>().id = "Ghost";
            ghost.AddComponent<GhostLayers>();
        }
    }

    /// <summary>
    /// The physics layers' part for a ghost: it touches goobers' bodies on the CharacterPhysics layer only, not their
    /// action volumes, nor the body of a downed goober, which its controller moves to the IgnoreEverything layer. Set
    /// before each physics step, as goobers change layer when they go down.
    /// </summary>
    public sealed class GhostLayers : MonoBehaviour
    {
        private void FixedUpdate()
        {
            int bodies = LayerMask.NameToLayer("CharacterPhysics");
            Collider[] mine = GetComponents<Collider>();
            foreach (NetworkedGooberController goober in FindObjectsOfType<NetworkedGooberController>())
                foreach (Collider theirs in goober.GetComponentsInChildren<Collider>())
                    foreach (Collider c in mine)
                        Physics.IgnoreCollision(c, theirs, theirs.gameObject.layer != bodies);
        }
    }
}
