// Stand-in for BoltUtils (Photon Bolt): helpers; the protocol token a session was published with.
using Bolt;
using UdpKit;

public static class BoltUtils
{
    public static IProtocolToken GetProtocolToken(UdpSession session)
    {
        return session.token;
    }
}
