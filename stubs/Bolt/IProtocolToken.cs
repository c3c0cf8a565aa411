// Stand-in for Bolt.IProtocolToken (Photon Bolt): a user object that travels with Bolt messages, written to and read from a packet.
using UdpKit;

namespace Bolt
{
    public interface IProtocolToken
    {
        void Read(UdpPacket packet);
        void Write(UdpPacket packet);
    }
}
