using Bolt;
using UdpKit;
using UnityEngine;

/// <summary>
/// Attach token that carries the scale a spawned object gets.
/// </summary>
public class ObjectScaleToken : IProtocolToken
{
    public Vector3 scale;

    public void Write(UdpPacket packet)
    {
        packet.WriteVector3(scale);
    }

    public void Read(UdpPacket packet)
    {
        scale = packet.ReadVector3();
    }
}
