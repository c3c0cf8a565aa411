using Bolt;
using UdpKit;

/// <summary>
/// Token that carries one string.
/// </summary>
public class StringToken : IProtocolToken
{
    public string value = string.Empty;

    public void Write(UdpPacket packet)
    {
        packet.WriteString(value);
    }

    public void Read(UdpPacket packet)
    {
        value = packet.ReadString();
    }
}
