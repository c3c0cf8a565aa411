/*
 * Replicated match-wide state: the roster of seats, player counts, a ready flag, mode and round
 * settings, board turn counters, and three score tables. Each scalar setter passes its backing
 * field and property name to Set. All four arrays have 4 slots and are built in the constructor.
 */
using Bolt;

/// <summary>
/// The state object Bolt makes for an entity with INetworkedPlayerManager, generated from the project's Bolt assets.
/// </summary>
public class NetworkedPlayerManagerState : NetworkState, INetworkedPlayerManager
{
    private int _totalPlayers;
    private int _allPlayers;
    private bool _everyoneReadyServer;
    private int _gameMode;
    private int _numRounds;
    private int _bots;
    private int _drinkingGame;
    private int _nextGame;
    private int _mapNum;
    private int _boardNumTurns;
    private int _boardTurn;
    private int _boardPlayerTurn;

    public NetworkedPlayerManagerState()
    {
        // These four arrays cannot be assigned anywhere else because their properties have no
        // setters. Each has 4 entries, so any index from 4 up is out of range.
        playerData = ObjectArray<NetworkedPlayerData>("playerData", 4);
        scores = IntegerArray("scores", 4);
        gameScores = IntegerArray("gameScores", 4);
        boardPlayerTrophies = IntegerArray("boardPlayerTrophies", 4);
    }

    /// <summary>
    /// Each entry is a NetworkedPlayerData object, so a seat's fields are changed through that
    /// object rather than by replacing the entry.
    /// </summary>
    public NetworkArray_Objects<NetworkedPlayerData> playerData { get; }

    public int totalPlayers
    {
        get { return _totalPlayers; }
        set { Set(ref _totalPlayers, value, "totalPlayers"); }
    }

    public int allPlayers
    {
        get { return _allPlayers; }
        set { Set(ref _allPlayers, value, "allPlayers"); }
    }

    public bool everyoneReadyServer
    {
        get { return _everyoneReadyServer; }
        set { Set(ref _everyoneReadyServer, value, "everyoneReadyServer"); }
    }

    public int gameMode
    {
        get { return _gameMode; }
        set { Set(ref _gameMode, value, "gameMode"); }
    }

    public int numRounds
    {
        get { return _numRounds; }
        set { Set(ref _numRounds, value, "numRounds"); }
    }

    public int bots
    {
        get { return _bots; }
        set { Set(ref _bots, value, "bots"); }
    }

    public int drinkingGame
    {
        get { return _drinkingGame; }
        set { Set(ref _drinkingGame, value, "drinkingGame"); }
    }

    public int nextGame
    {
        get { return _nextGame; }
        set { Set(ref _nextGame, value, "nextGame"); }
    }

    public int mapNum
    {
        get { return _mapNum; }
        set { Set(ref _mapNum, value, "mapNum"); }
    }

    public int boardNumTurns
    {
        get { return _boardNumTurns; }
        set { Set(ref _boardNumTurns, value, "boardNumTurns"); }
    }

    public int boardTurn
    {
        get { return _boardTurn; }
        set { Set(ref _boardTurn, value, "boardTurn"); }
    }

    public int boardPlayerTurn
    {
        get { return _boardPlayerTurn; }
        set { Set(ref _boardPlayerTurn, value, "boardPlayerTurn"); }
    }

    /// <summary>
    /// The three score arrays have the same length as playerData.
    /// </summary>
    public NetworkArray_Integer scores { get; }

    public NetworkArray_Integer gameScores { get; }

    public NetworkArray_Integer boardPlayerTrophies { get; }
}
