// Stand-in for UnityEngine.LayerMask (Unity engine): the project's layer names and their numbers.
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        // Unity's built-in layers; the project's own layers follow from 8.
        internal static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "CharacterPhysics", "IgnoreEverything" };

        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
    }
}
