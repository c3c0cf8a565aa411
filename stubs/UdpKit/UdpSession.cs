// Stand-in for UdpKit.UdpSession and UdpSessionSource (UdpKit, Photon Bolt's socket layer): a published game session as
// browsing clients see it, with the protocol token its server published.
using System;
using Bolt;

namespace UdpKit
{
    public class UdpSession
    {
        internal IProtocolToken token;

        internal UdpSession(Guid id, string hostName, UdpSessionSource source, UdpEndPoint endpoint, IProtocolToken token)
        {
            Id = id;
            HostName = hostName;
            Source = source;
            LanEndPoint = endpoint;
            HasLan = true;
            this.token = token;
        }

        public Guid Id { get; }
        public string HostName { get; }
        public UdpSessionSource Source { get; }
        public bool HasWan { get; internal set; }
        public bool HasLan { get; internal set; }
        public UdpEndPoint WanEndPoint { get; internal set; }
        public UdpEndPoint LanEndPoint { get; internal set; }

        public UdpSession Clone()
        {
            return (UdpSession)MemberwiseClone();
        }

        public override string ToString()
        {
            return "[UdpSession " + HostName + " " + Id + "]";
        }
    }

    public enum UdpSessionSource
    {
        Photon,
    }
}
