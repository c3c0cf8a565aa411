using Bolt;
using UdpKit;

/// <summary>
/// Attach token of a holdable object: its index in the holdable list, the same on every peer.
/// </summary>
public class HoldableObjectToken : IProtocolToken
{
    public int arrayIndex;

    public void Write(UdpPacket packet)
    {
        packet.WriteInt(arrayIndex);
    }

    public void Read(UdpPacket packet)
    {
        arrayIndex = packet.ReadInt();
    }
}
