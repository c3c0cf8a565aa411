using Bolt;
using UdpKit;

/// <summary>
/// Token that carries one number (a refusal reason, a player or face index).
/// </summary>
public class IntToken : IProtocolToken
{
    public int value;

    public void Write(UdpPacket packet)
    {
        packet.WriteInt(value);
    }

    public void Read(UdpPacket packet)
    {
        value = packet.ReadInt();
    }
}
