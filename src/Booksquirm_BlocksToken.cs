using Bolt;
using UdpKit;

/// <summary>
/// Which blocks of a Booksquirm wall are enabled; the count is written first.
/// </summary>
public class Booksquirm_BlocksToken : IProtocolToken
{
    public bool[] blocks = new bool[0];

    public void Write(UdpPacket packet)
    {
        packet.WriteInt(blocks.Length);
        for (int i = 0; i < blocks.Length; i++)
        {
            packet.WriteBool(blocks[i]);
        }
    }

    public void Read(UdpPacket packet)
    {
        blocks = new bool[packet.ReadInt()];
        for (int i = 0; i < blocks.Length; i++)
        {
            blocks[i] = packet.ReadBool();
        }
    }
}
