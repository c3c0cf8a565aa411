// Stand-in for Bolt.Utils (Photon Bolt): the extension that reads the protocol token a session was published with.
using UdpKit;

namespace Bolt.Utils
{
    public static class UdpSessionExtensions
    {
        public static IProtocolToken GetProtocolToken(this UdpSession session)
        {
            return session.token;
        }
    }
}
