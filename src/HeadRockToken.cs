using Bolt;
using UdpKit;
using UnityEngine;

/// <summary>
/// Attach token of a head rock or hazard: the player it belongs to and its scale.
/// </summary>
public class HeadRockToken : IProtocolToken
{
    public int onlineIndex;
    public Vector3 scale;

    public void Write(UdpPacket packet)
    {
        packet.WriteInt(onlineIndex);
        packet.WriteVector3(scale);
    }

    public void Read(UdpPacket packet)
    {
        onlineIndex = packet.ReadInt();
        scale = packet.ReadVector3();
    }
}
