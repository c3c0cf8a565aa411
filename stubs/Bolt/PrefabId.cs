// Stand-in for Bolt.PrefabId (Photon Bolt): the id of a networked prefab, as listed in the generated BoltPrefabs table.
using System;

namespace Bolt
{
    public struct PrefabId : IEquatable<PrefabId>
    {
        public readonly int Value;

        public PrefabId(int value) { Value = value; }

        public bool Equals(PrefabId other) { return Value == other.Value; }
        public override bool Equals(object obj) { return obj is PrefabId other && Equals(other); }
        public override int GetHashCode() { return Value; }
        public override string ToString() { return "[PrefabId " + Value + "]"; }
    }
}
