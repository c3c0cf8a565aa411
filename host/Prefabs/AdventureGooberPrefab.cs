using System.Reflection;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// BoltPrefabs.Goober_Adventure (PlayerType.GooberAdventure): the goober of the adventure, GooberPrefab's goober (model,
    /// ragdoll, action volume, animator and its stand-in controller) with NetworkedGooberAdventureController in place of
    /// NetworkedGooberController, tuned alike; the adventure sets its speeds as each seat comes in.
    /// </summary>
    public static class AdventureGooberPrefab
    {
        public static GameObject Build()
        {
            GameObject root = GooberPrefab.Build();
            root.name = "Goober Adventure";
            NetworkedGooberController goober = root.GetComponent<NetworkedGooberController>();
            NetworkedGooberAdventureController adventurer = root.AddComponent<NetworkedGooberAdventureController>();
            foreach (FieldInfo f in typeof(NetworkedGooberAdventureController).GetFields())
            {
                FieldInfo same = typeof(NetworkedGooberController).GetField(f.Name);
                if (same != null && same.FieldType == f.FieldType) f.SetValue(adventurer, same.GetValue(goober));
            }
            Object.DestroyImmediate(goober);
            return root;
        }
    }
}
