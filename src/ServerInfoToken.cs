using Bolt;
using UdpKit;

/// <summary>
/// Token a host publishes its room with: what the room browser shows and filters on.
/// </summary>
public class ServerInfoToken : IProtocolToken
{
    public string gameName = string.Empty;
    public int gameMode;
    /// <summary>
    /// Minutes the game has been running.
    /// </summary>
    public int gameTime;
    public bool privateRoom;
    public bool gameStarted;
    public int numPlayers;
    public string password = string.Empty;
    public string version = string.Empty;

    public void Write(UdpPacket packet)
    {
        packet.WriteString(gameName);
        packet.WriteInt(gameMode);
        packet.WriteInt(gameTime);
        packet.WriteBool(privateRoom);
        packet.WriteBool(gameStarted);
        packet.WriteInt(numPlayers);
        packet.WriteString(password);
        packet.WriteString(version);
    }

    public void Read(UdpPacket packet)
    {
        gameName = packet.ReadString();
        gameMode = packet.ReadInt();
        gameTime = packet.ReadInt();
        privateRoom = packet.ReadBool();
        gameStarted = packet.ReadBool();
        numPlayers = packet.ReadInt();
        password = packet.ReadString();
        version = packet.ReadString();
    }
}
