/*
 * Shows one matchmaking room in six text fields, either filled from the ServerInfoToken attached
 * to a session or emptied by Clear; cleared records which of the two happened last.
 */
using UnityEngine;
using TMPro;
using Bolt;
using Bolt.Matchmaking;
using UdpKit;
using UdpKit.Platform.Photon;

public class ServerBrowserRoomUI : MonoBehaviour
{
    public TextMeshProUGUI gameName;
    public TextMeshProUGUI numPlayers;
    public TextMeshProUGUI currentGameMode;
    public TextMeshProUGUI serverAge;
    public TextMeshProUGUI roomType;
    public TextMeshProUGUI roomStatus;

    public bool cleared;

    public void Awake()
    {
        Clear();
    }

    public void Clear()
    {
        gameName.text    = string.Empty;
        numPlayers.text  = string.Empty;
        currentGameMode.text = string.Empty;
        serverAge.text = string.Empty;
        roomType.text = string.Empty;
        roomStatus.text = string.Empty;

        cleared = true;
    }

    public void SetColor(Color c)
    {
        // Leaves roomStatus alone, because SetFromSession gives it its own colour.
        gameName.color = c;
        numPlayers.color = c;
        currentGameMode.color = c;
        serverAge.color = c;
        roomType.color = c;
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetFromSession(UdpSession value)
    {
        // The cast throws if the session carries a different token type.
        ServerInfoToken token = (ServerInfoToken)BoltUtils.GetProtocolToken(value);

        gameName.text = token.gameName;
        // Room capacity is always shown as 4.
        numPlayers.text = token.numPlayers + "/4";
        currentGameMode.text = GamesManager.instance.GetGameModeStringFromInt( token.gameMode );

        serverAge.text = token.gameTime + "m";
        roomType.text = token.privateRoom ? "Private" : "Public";
        roomStatus.text = token.gameStarted ? "Started" : "Open";

        if( token.gameStarted )
        {
            // Moving 70% toward white softens the colour: red becomes (1, 0.7, 0.7) and green
            // becomes (0.7, 1, 0.7).
            roomStatus.color = Color.Lerp(Color.red, Color.white, 0.7f);
        }
        else
        {
            roomStatus.color = Color.Lerp(Color.green, Color.white, 0.7f);
        }

        cleared = false;
    }
}
