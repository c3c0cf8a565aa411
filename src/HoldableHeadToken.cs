using Bolt;
using UdpKit;

/// <summary>
/// Attach token of a holdable goober head: its holdable index and the player whose head it is.
/// </summary>
public class HoldableHeadToken : IProtocolToken
{
    public int arrayIndex;
    public int onlineIndex;

    public void Write(UdpPacket packet)
    {
        packet.WriteInt(arrayIndex);
        packet.WriteInt(onlineIndex);
    }

    public void Read(UdpPacket packet)
    {
        arrayIndex = packet.ReadInt();
        onlineIndex = packet.ReadInt();
    }
}
