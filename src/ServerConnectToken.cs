using Bolt;
using UdpKit;

/// <summary>
/// Token a client connects with: how many local players it brings and the room password. The host answers with the online
/// slot of each (player1 to player4, -1 for none).
/// </summary>
public class ServerConnectToken : IProtocolToken
{
    public int player1 = -1;
    public int player2 = -1;
    public int player3 = -1;
    public int player4 = -1;
    public int numPlayers;
    public string password = string.Empty;
    /// <summary>
    /// True when the connection goes straight to the host rather than through the relay.
    /// </summary>
    public bool direct;

    public ServerConnectToken()
    {
    }

    public ServerConnectToken(int player1, int player2, int player3, int player4, int numPlayers, string password)
    {
        this.player1 = player1;
        this.player2 = player2;
        this.player3 = player3;
        this.player4 = player4;
        this.numPlayers = numPlayers;
        this.password = password;
    }

    public void Write(UdpPacket packet)
    {
        packet.WriteInt(player1);
        packet.WriteInt(player2);
        packet.WriteInt(player3);
        packet.WriteInt(player4);
        packet.WriteInt(numPlayers);
        packet.WriteString(password);
        packet.WriteBool(direct);
    }

    public void Read(UdpPacket packet)
    {
        player1 = packet.ReadInt();
        player2 = packet.ReadInt();
        player3 = packet.ReadInt();
        player4 = packet.ReadInt();
        numPlayers = packet.ReadInt();
        password = packet.ReadString();
        direct = packet.ReadBool();
    }
}
