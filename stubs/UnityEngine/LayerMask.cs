// Stand-in for UnityEngine.LayerMask (Unity engine): a set of layers as bits (bit n = layer n), and the project's layer names and their numbers.
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        // Unity's built-in layers; the project's own layers follow from 8.
        internal static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "CharacterPhysics", "IgnoreEverything", "CharacterRagdoll" };

        public int value { get; set; }

        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int bits) { return new LayerMask { value = bits }; }
    }
}
