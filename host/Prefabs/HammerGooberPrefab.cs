using UnityEngine;

namespace Host
{
    /// <summary>
    /// BoltPrefabs.Goober_Hammer (PlayerType.GooberTotem): the goober of Totem Tower with NetworkedGooberTotemController
    /// in place of the walking controller and a blank hammer in its right hand. It stands at its spawn; each jump press
    /// is a swing at its totem stack.
    /// </summary>
    public static class HammerGooberPrefab
    {
        public static GameObject Build()
        {
            GameObject root = GooberPrefab.WithController<NetworkedGooberTotemController>("Goober Hammer");
            SceneParts.Child(root.GetComponent<CharacterModel>().weaponAttachPosition.gameObject, "Hammer", Vector3.zero);
            return root;
        }
    }
}
