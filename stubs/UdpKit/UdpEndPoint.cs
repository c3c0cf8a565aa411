// Stand-in for UdpKit.UdpEndPoint (UdpKit, Photon Bolt's socket layer): an IPv4 address and port.
using System;
using System.Net;

namespace UdpKit
{
    /// <summary>
    /// Parse goes through IPEndPoint.Parse; equality compares address and port, and ToString shows
    /// a null address as 0.0.0.0.
    /// </summary>
    public struct UdpEndPoint : IEquatable<UdpEndPoint>
    {
        internal readonly IPAddress address;
        internal readonly int port;

        internal UdpEndPoint(IPAddress address, int port)
        {
            this.address = address;
            this.port = port;
        }

        // "a.b.c.d:port"
        public static UdpEndPoint Parse(string text)
        {
            IPEndPoint endpoint = IPEndPoint.Parse(text);
            return new UdpEndPoint(endpoint.Address, endpoint.Port);
        }

        public bool Equals(UdpEndPoint other) { return Equals(address, other.address) && port == other.port; }
        public override bool Equals(object obj) { return obj is UdpEndPoint other && Equals(other); }
        public override int GetHashCode() { return (address == null ? 0 : address.GetHashCode()) * 31 + port; }
        public override string ToString() { return (address ?? IPAddress.Any) + ":" + port; }
    }
}
