using Bolt;

/// <summary>
/// Bolt state of the shared player roster and game settings, generated from the project's Bolt assets.
/// </summary>
public interface INetworkedPlayerManager : IState
{
    NetworkArray_Objects<NetworkedPlayerData> playerData { get; }
    int totalPlayers { get; set; }
    int allPlayers { get; set; }
    bool everyoneReadyServer { get; set; }
    int gameMode { get; set; }
    int numRounds { get; set; }
    int bots { get; set; }
    int drinkingGame { get; set; }
    int nextGame { get; set; }
    int mapNum { get; set; }
    int boardNumTurns { get; set; }
    int boardTurn { get; set; }
    int boardPlayerTurn { get; set; }
    NetworkArray_Integer scores { get; }
    NetworkArray_Integer gameScores { get; }
    NetworkArray_Integer boardPlayerTrophies { get; }
}
