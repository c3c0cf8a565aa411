using Bolt;
using UdpKit;
using UnityEngine;

/// <summary>
/// Token that carries four numbers (a slot map when accepting a connection, a scale and player index for packages).
/// </summary>
public class Vector4Token : IProtocolToken
{
    public Vector4 v;

    public void Write(UdpPacket packet)
    {
        packet.WriteFloat(v.x);
        packet.WriteFloat(v.y);
        packet.WriteFloat(v.z);
        packet.WriteFloat(v.w);
    }

    public void Read(UdpPacket packet)
    {
        v.x = packet.ReadFloat();
        v.y = packet.ReadFloat();
        v.z = packet.ReadFloat();
        v.w = packet.ReadFloat();
    }
}
