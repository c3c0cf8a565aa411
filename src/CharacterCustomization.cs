using Bolt;
using UdpKit;

/// <summary>
/// Attach token of the goober entities: the online slot the new goober belongs to.
/// </summary>
public class CharacterCustomization : IProtocolToken
{
    public int onlineIndex;

    public void Write(UdpPacket packet)
    {
        packet.WriteInt(onlineIndex);
    }

    public void Read(UdpPacket packet)
    {
        onlineIndex = packet.ReadInt();
    }
}
