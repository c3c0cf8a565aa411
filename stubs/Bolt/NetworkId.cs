// Stand-in for Bolt.NetworkId (Photon Bolt): the id Bolt gives an entity when it attaches, the same on every peer.
using System;

namespace Bolt
{
    public struct NetworkId : IEquatable<NetworkId>
    {
        internal readonly ulong value;

        internal NetworkId(ulong value) { this.value = value; }

        public bool Equals(NetworkId other) { return value == other.value; }
        public override bool Equals(object obj) { return obj is NetworkId other && Equals(other); }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return "[NetworkId " + value + "]"; }
    }
}
