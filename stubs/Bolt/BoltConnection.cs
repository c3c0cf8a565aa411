// Stand-in for BoltConnection (Photon Bolt): a link to another peer (on a client, BoltNetwork.server; on the server, one per
// client), with the tokens of its handshake. Ping and bandwidth are measured by the transport that carries it.
using Bolt;
using UdpKit;

public class BoltConnection
{
    internal readonly UdpEndPoint remoteEndPoint;

    internal BoltConnection(uint connectionId, UdpEndPoint remoteEndPoint, IProtocolToken connectToken, IProtocolToken acceptToken)
    {
        ConnectionId = connectionId;
        this.remoteEndPoint = remoteEndPoint;
        ConnectToken = connectToken;
        AcceptToken = acceptToken;
    }

    public uint ConnectionId { get; }
    public IProtocolToken ConnectToken { get; }
    public IProtocolToken AcceptToken { get; }

    // Round-trip time in seconds.
    public float PingNetwork { get; internal set; }
    public int BitsPerSecondIn { get; internal set; }
    public int BitsPerSecondOut { get; internal set; }

    public override string ToString()
    {
        return "[Connection " + ConnectionId + " " + remoteEndPoint + "]";
    }
}
