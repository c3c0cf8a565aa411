using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the session across scene loads: the table of minigames, boards and islands, the mode and
/// its score target, the choice of the next minigame and the scene loads between menu, minigames,
/// score screen, boards, gauntlet and adventure. It also holds the board-game state that must
/// survive the reloads of the board scene, and the server's room info.
/// </summary>
public class GamesManager : MonoBehaviour
{
    /// <summary>
    /// One minigame: its index (gameIndex equals its position in games), its scene, whether it is in
    /// the rotation, whether it can be played online, and the rules panel and screenshot menus show.
    /// </summary>
    [Serializable]
    public class GameInfo
    {
        public int gameIndex;
        public string sceneName;
        public bool enabled = true;
        public bool localOnly;
        public GameObject gameRulesUI;
        public Sprite gameScreenshot;

        public GameInfo(int gameIndex, string sceneName, bool localOnly = false)
        {
            this.gameIndex = gameIndex;
            this.sceneName = sceneName;
            this.localOnly = localOnly;
        }
    }

    /// <summary>
    /// A board game (index = state.mapNum) or an adventure island (index = numGames in adventure).
    /// </summary>
    [Serializable]
    public class MapInfo
    {
        public string localizedName;
        public string sceneName;
        public GameObject gameRulesUI;

        public MapInfo(string localizedName, string sceneName)
        {
            this.localizedName = localizedName;
            this.sceneName = sceneName;
        }
    }

    public static GamesManager instance;

    // Values of state.gameMode as the setup menus name them.
    public const int GAMEMODE_ARCADE = 0;
    public const int GAMEMODE_PARTY = 1;
    public const int GAMEMODE_ADVENTURE = 2;
    public const int GAMEMODE_ISLANDCRUISE = 3;
    public const int GAMEMODE_BOARDGAME = 4;

    // The games table. Positions 5, 6, 7, 8 and 26 are the local-only games that the game picker
    // switches off online (GameSelectPopup).
    public List<GameInfo> games = new List<GameInfo>()
    {
        new GameInfo(0, "GooberGrab"),
        new GameInfo(1, "Jumpman"),
        new GameInfo(2, "HotHurdles"),
        new GameInfo(3, "PaintBalls"),
        new GameInfo(4, "Paperboy"),
        new GameInfo(5, "HoleBlocker", true),
        new GameInfo(6, "PinataPanic", true),
        new GameInfo(7, "Speedforce", true),
        new GameInfo(8, "TargetThwack", true),
        new GameInfo(9, "PlatformPeril"),
        new GameInfo(10, "QualityControl"),
        new GameInfo(11, "RollingRacers"),
        new GameInfo(12, "RupeeRuckus"),
        new GameInfo(13, "SlipperySprint"),
        new GameInfo(14, "Spleef"),
        new GameInfo(15, "Sumoballs"),
        new GameInfo(16, "SwimmingRace"),
        new GameInfo(17, "TargetBrawl"),
        new GameInfo(18, "TotemTower"),
        new GameInfo(19, "WhaleWashers"),
        new GameInfo(20, "ZombieBrawl"),
        new GameInfo(21, "Avalanche"),
        new GameInfo(22, "Booksquirm"),
        new GameInfo(23, "BoulderDash"),
        new GameInfo(24, "BrawlKing"),
        new GameInfo(25, "Bumpercars"),
        new GameInfo(26, "DerpyDerby", true),
        new GameInfo(27, "ChasingGhosts"),
        new GameInfo(28, "ChickenChase"),
        new GameInfo(29, "Faceball"),
        new GameInfo(30, "FishyTreasure"),
        new GameInfo(31, "FoodRace"),
        new GameInfo(32, "BubbleBumper"),
        new GameInfo(33, "CandyBrawl"),
        new GameInfo(34, "Fingerguns"),
        new GameInfo(35, "LavaFalls"),
        new GameInfo(36, "RollCall"),
        new GameInfo(37, "TileDriver"),
        new GameInfo(38, "TwistedSystem")
    };

    public List<MapInfo> boards = new List<MapInfo>()
    {
        new MapInfo("BOARD_TEMPLE", "TempleOfGoobers"),
        new MapInfo("BOARD_PIZZA", "WillysPizzaParty")
    };

    public List<MapInfo> islands = new List<MapInfo>()
    {
        new MapInfo("ISLAND_HOUSE", "Adventure")
    };

    public string menuScene = "CharacterSetupScene";
    public string onlineSetupScene = "OnlineCharacterSetup";
    public string scoreScene = "OnlineScoreScene";
    public List<string> gauntletScenes = new List<string>() { "Gauntlet" };

    public GameObject gauntletUI;
    public GameObject adventureUI;

    // Which modes the setup menus offer beyond the first three.
    public bool adventureEnabled = true;
    public bool boardGameEnabled = true;

    // Session
    public GameMode gameMode;
    public bool online;
    public bool gameStarted;
    public int numGames;
    public int numGamesPlayed;
    public int scoreNeeded = 3000;
    public float gameTime = 300f;
    public float elapsedGameTime;
    public int randomSeed;

    // Board game, kept across reloads of the board scene
    public bool playingBoardGame;
    public int playingBoardNum;
    public bool boardGameFirstLoad;
    public int boardGameTurn;
    public List<int> boardGameTurnOrder = new List<int>();
    public List<int> boardGameLastTileIndex = new List<int>() { -1, -1, -1, -1 };
    public List<int> boardGameHasItem = new List<int>() { -1, -1, -1, -1 };
    public List<bool> boardGameHasObject = new List<bool>() { false, false, false, false };
    public List<int> boardGameTrophies = new List<int>() { 0, 0, 0, 0 };
    public Dictionary<int, int> boardGameTileItems = new Dictionary<int, int>();
    public Dictionary<int, TrapData> boardGameTrapData = new Dictionary<int, TrapData>();
    public Dictionary<int, int> boardGameTileChanges = new Dictionary<int, int>();
    public bool boardGamePlayingBattleGame;
    public int boardGameBattleGamePot;
    public int boardGameRandomSeed;
    public System.Random boardGameRandom = new System.Random();

    // Board game stats per seat; the bonus trophies are awarded on them.
    public List<int> bgsBoardLaps = new List<int>() { 0, 0, 0, 0 };
    public List<int> bgsTilesMoved = new List<int>() { 0, 0, 0, 0 };
    public List<int> bgsGamesWon = new List<int>() { 0, 0, 0, 0 };
    public List<int> bgsMinigamePoints = new List<int>() { 0, 0, 0, 0 };
    public List<int> bgsItemsBought = new List<int>() { 0, 0, 0, 0 };
    public List<int> bgsCoinsStolen = new List<int>() { 0, 0, 0, 0 };
    public List<int> bgsTimesHit = new List<int>() { 0, 0, 0, 0 };
    public List<int> bgsTimesPunched = new List<int>() { 0, 0, 0, 0 };

    // Bonus trophy category (t1id..t3id of BG_BonusTrophyData) to the localization id of its title.
    public Dictionary<int, string> bonusTrophyLocalizationStrings = new Dictionary<int, string>()
    {
        { 0, "BONUS_LAPS" },
        { 1, "BONUS_TILES" },
        { 2, "BONUS_WINS" },
        { 3, "BONUS_POINTS" },
        { 4, "BONUS_SHOPPER" },
        { 5, "BONUS_THIEF" },
        { 6, "BONUS_HIT" },
        { 7, "BONUS_PUNCHER" }
    };

    private static readonly string[] gameModeStrings = { "MODE_ARCADE", "MODE_PARTY", "MODE_PICK", "MODE_ISLANDCRUISE", "MODE_BOARDGAME" };
    private static readonly string[] botsStrings = { "BOTS_NONE", "BOTS_EASY", "BOTS_MEDIUM", "BOTS_HARD" };
    private static readonly string[] drinkingStrings = { "DRINK_OFF", "DRINK_ON" };

    // Games played since the rotation was last reset; ChooseNextGame prefers the others.
    private readonly List<int> playedGames = new List<int>();
    private ServerInfoToken serverInfo = new ServerInfoToken();

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private bool StateAttached
    {
        get { return PlayerManager.instance != null && PlayerManager.instance.networkData != null && PlayerManager.instance.networkData.entity.isAttached; }
    }

    private bool Playable(GameInfo game)
    {
        return game.enabled && !(online && game.localOnly);
    }

    /// <summary>
    /// Starts a fresh rotation: every enabled game may come up again.
    /// </summary>
    public void ResetGames()
    {
        playedGames.Clear();
    }

    /// <summary>
    /// The server picks a random playable game not yet played in this rotation (any playable one
    /// when all have been played, avoiding the last one) and publishes its position as
    /// state.nextGame, which every peer's rules panel and LoadNextGame read.
    /// </summary>
    public void ChooseNextGame()
    {
        if (!BoltNetwork.isServer || !StateAttached)
        {
            return;
        }

        List<int> candidates = new List<int>();
        for (int i = 0; i < games.Count; i++)
        {
            if (Playable(games[i]) && !playedGames.Contains(i))
            {
                candidates.Add(i);
            }
        }
        if (candidates.Count == 0)
        {
            int last = playedGames.Count > 0 ? playedGames[playedGames.Count - 1] : -1;
            playedGames.Clear();
            for (int i = 0; i < games.Count; i++)
            {
                if (Playable(games[i]) && i != last)
                {
                    candidates.Add(i);
                }
            }
            if (candidates.Count == 0 && last != -1 && Playable(games[last]))
            {
                candidates.Add(last);
            }
        }
        if (candidates.Count == 0)
        {
            DLog.Log("GamesManager::ChooseNextGame no game is enabled");
            return;
        }

        int next = candidates[UnityEngine.Random.Range(0, candidates.Count)];
        PlayerManager.instance.networkData.state.nextGame = next;
        DLog.Log("GamesManager::ChooseNextGame " + next + " (" + games[next].sceneName + ")");
    }

    public void ToggleAllOn()
    {
        foreach (GameInfo game in games)
        {
            game.enabled = !(online && game.localOnly);
        }
    }

    public void ToggleAllOff()
    {
        foreach (GameInfo game in games)
        {
            game.enabled = false;
        }
    }

    public int NumGamesEnabled()
    {
        int n = 0;
        foreach (GameInfo game in games)
        {
            if (Playable(game)) n++;
        }
        return n;
    }

    /// <summary>
    /// Draws a new seed for the session (gauntlet setup).
    /// </summary>
    public void GetNewRandomSeed()
    {
        randomSeed = UnityEngine.Random.Range(0, 10000);
    }

    // Scene loads. Only the server loads (the scene follows to clients through Bolt); a request
    // made while a load runs is dropped.

    private void Load(string sceneName)
    {
        if (!BoltNetwork.isServer || TransitionManager.instance.isLoadingLevel)
        {
            return;
        }
        DLog.Log("GamesManager::Load " + sceneName);
        TransitionManager.instance.LoadSceneRequest(sceneName);
    }

    /// <summary>
    /// Loads the minigame in state.nextGame and counts it as played in this rotation.
    /// </summary>
    public void LoadNextGame()
    {
        if (!BoltNetwork.isServer || TransitionManager.instance.isLoadingLevel || !StateAttached)
        {
            return;
        }
        int next = PlayerManager.instance.networkData.state.nextGame;
        if (next < 0 || next >= games.Count)
        {
            DLog.Log("GamesManager::LoadNextGame no next game chosen: " + next);
            return;
        }
        playedGames.Add(next);
        Load(games[next].sceneName);
    }

    public void LoadScoreScreen()
    {
        Load(scoreScene);
    }

    public void LoadMenuScreen()
    {
        Load(menuScene);
    }

    public void LoadOnlineCharacterSetup()
    {
        Load(onlineSetupScene);
    }

    /// <summary>
    /// Loads the board chosen in setup (state.mapNum).
    /// </summary>
    public void LoadBoardGame()
    {
        int board = StateAttached ? PlayerManager.instance.networkData.state.mapNum : playingBoardNum;
        Load(boards[Mathf.Clamp(board, 0, boards.Count - 1)].sceneName);
    }

    /// <summary>
    /// Loads the island chosen in setup (numGames holds its index in adventure).
    /// </summary>
    public void LoadAdventure()
    {
        Load(islands[Mathf.Clamp(numGames, 0, islands.Count - 1)].sceneName);
    }

    public void LoadGauntlet(int level)
    {
        Load(gauntletScenes[Mathf.Clamp(level, 0, gauntletScenes.Count - 1)]);
    }

    // Setup texts

    public string GetGameModeString(int mode)
    {
        return mode >= 0 && mode < gameModeStrings.Length ? OptionsManager.instance.GetLocalizedString(gameModeStrings[mode]) : string.Empty;
    }

    public string GetGameModeStringFromInt(int mode)
    {
        return GetGameModeString(mode);
    }

    public string GetBotsString(int bots)
    {
        return bots >= 0 && bots < botsStrings.Length ? OptionsManager.instance.GetLocalizedString(botsStrings[bots]) : string.Empty;
    }

    public string GetDrinkingModeString(int drinking)
    {
        return OptionsManager.instance.GetLocalizedString(drinkingStrings[drinking != 0 ? 1 : 0]);
    }

    /// <summary>
    /// A summary of the current setup (mode, its target, bots, drinking game) for the lobby and
    /// score screens.
    /// </summary>
    public string GetGameSetupInfo()
    {
        if (!StateAttached)
        {
            return GetGameModeString((int)gameMode);
        }
        INetworkedPlayerManager state = PlayerManager.instance.networkData.state;
        OptionsManager options = OptionsManager.instance;
        int mode = state.gameMode;
        string info = options.GetLocalizedString("TIT14") + ": " + GetGameModeString(mode) + "\n";
        if (mode == GAMEMODE_ARCADE || mode == GAMEMODE_ADVENTURE)
        {
            info += string.Format(options.GetLocalizedString("TIT5"), scoreNeeded) + "\n";
        }
        else if (mode == GAMEMODE_PARTY)
        {
            info += string.Format(options.GetLocalizedString("TIT12"), "") + ": " + state.numRounds + "\n";
        }
        else if (mode == GAMEMODE_ISLANDCRUISE && islands.WithinRange(numGames))
        {
            info += options.GetLocalizedString(islands[numGames].localizedName) + "\n";
        }
        else if (mode == GAMEMODE_BOARDGAME && boards.WithinRange(state.mapNum))
        {
            info += options.GetLocalizedString(boards[state.mapNum].localizedName) + ": " + state.boardNumTurns + "\n";
        }
        info += options.GetLocalizedString("TIT15") + ": " + GetBotsString(state.bots);
        if (mode != GAMEMODE_BOARDGAME)
        {
            info += "\n" + options.GetLocalizedString("OPT10") + ": " + GetDrinkingModeString(state.drinkingGame);
        }
        return info;
    }

    // Board game

    /// <summary>
    /// Clears everything a board game keeps between its scene loads; the setup that follows turns
    /// the board mode back on when chosen.
    /// </summary>
    public void ResetBoardGameSettings()
    {
        playingBoardGame = false;
        boardGameFirstLoad = false;
        boardGameTurn = 0;
        boardGameTurnOrder = new List<int>();
        boardGameLastTileIndex = new List<int>() { -1, -1, -1, -1 };
        boardGameHasItem = new List<int>() { -1, -1, -1, -1 };
        boardGameHasObject = new List<bool>() { false, false, false, false };
        boardGameTrophies = new List<int>() { 0, 0, 0, 0 };
        boardGameTileItems = new Dictionary<int, int>();
        boardGameTrapData = new Dictionary<int, TrapData>();
        boardGameTileChanges = new Dictionary<int, int>();
        boardGamePlayingBattleGame = false;
        boardGameBattleGamePot = 0;
        ResetBoardGameStats();
    }

    public void ResetBoardGameStats()
    {
        bgsBoardLaps = new List<int>() { 0, 0, 0, 0 };
        bgsTilesMoved = new List<int>() { 0, 0, 0, 0 };
        bgsGamesWon = new List<int>() { 0, 0, 0, 0 };
        bgsMinigamePoints = new List<int>() { 0, 0, 0, 0 };
        bgsItemsBought = new List<int>() { 0, 0, 0, 0 };
        bgsCoinsStolen = new List<int>() { 0, 0, 0, 0 };
        bgsTimesHit = new List<int>() { 0, 0, 0, 0 };
        bgsTimesPunched = new List<int>() { 0, 0, 0, 0 };
    }

    private List<int> GetBoardGameStat(int category)
    {
        switch (category)
        {
            case 0: return bgsBoardLaps;
            case 1: return bgsTilesMoved;
            case 2: return bgsGamesWon;
            case 3: return bgsMinigamePoints;
            case 4: return bgsItemsBought;
            case 5: return bgsCoinsStolen;
            case 6: return bgsTimesHit;
            default: return bgsTimesPunched;
        }
    }

    /// <summary>
    /// Server, at the end of a board game: draws three different stat categories and sends every
    /// seat's value in each to all peers.
    /// </summary>
    public void SendBoardGameBonusTrophyData()
    {
        if (!BoltNetwork.isServer)
        {
            return;
        }
        List<int> categories = new List<int>();
        for (int i = 0; i < bonusTrophyLocalizationStrings.Count; i++)
        {
            categories.Add(i);
        }
        categories.Shuffle(new System.Random(UnityEngine.Random.Range(0, int.MaxValue)));

        List<int> s1 = GetBoardGameStat(categories[0]);
        List<int> s2 = GetBoardGameStat(categories[1]);
        List<int> s3 = GetBoardGameStat(categories[2]);
        BG_BonusTrophyData evnt = BG_BonusTrophyData.Create();
        evnt.t1id = categories[0];
        evnt.t1d0 = s1[0];
        evnt.t1d1 = s1[1];
        evnt.t1d2 = s1[2];
        evnt.t1d3 = s1[3];
        evnt.t2id = categories[1];
        evnt.t2d0 = s2[0];
        evnt.t2d1 = s2[1];
        evnt.t2d2 = s2[2];
        evnt.t2d3 = s2[3];
        evnt.t3id = categories[2];
        evnt.t3d0 = s3[0];
        evnt.t3d1 = s3[1];
        evnt.t3d2 = s3[2];
        evnt.t3d3 = s3[3];
        evnt.Send();
    }

    /// <summary>
    /// Bonus trophies per seat: in each of the three categories every enabled seat with the
    /// highest value gets one (ties all get one); nobody gets one for a category where the best
    /// value is 0.
    /// </summary>
    public List<int> ComputeBonusTrophies(BG_BonusTrophyData evnt)
    {
        List<int> trophies = new List<int>() { 0, 0, 0, 0 };
        int[][] rows =
        {
            new int[] { evnt.t1d0, evnt.t1d1, evnt.t1d2, evnt.t1d3 },
            new int[] { evnt.t2d0, evnt.t2d1, evnt.t2d2, evnt.t2d3 },
            new int[] { evnt.t3d0, evnt.t3d1, evnt.t3d2, evnt.t3d3 }
        };
        foreach (int[] row in rows)
        {
            int best = 0;
            for (int i = 0; i < 4; i++)
            {
                if (PlayerManager.instance.players[i].isEnabled) best = Mathf.Max(best, row[i]);
            }
            if (best <= 0) continue;
            for (int i = 0; i < 4; i++)
            {
                if (PlayerManager.instance.players[i].isEnabled && row[i] == best) trophies[i]++;
            }
        }
        return trophies;
    }

    // Online room info

    /// <summary>
    /// A fresh room description for a new hosted session.
    /// </summary>
    public void ResetServerInfo()
    {
        serverInfo = new ServerInfoToken();
        elapsedGameTime = 0f;
        gameStarted = false;
    }

    /// <summary>
    /// The room description the host publishes, brought up to date: name, mode, seats taken,
    /// minutes open, whether it has started, privacy and version. Callers add the password.
    /// </summary>
    public ServerInfoToken GetServerInfoToken()
    {
        serverInfo.gameName = NetworkManager.instance.steamUsername;
        serverInfo.numPlayers = PlayerManager.instance.GetTotalAssigned();
        serverInfo.gameMode = StateAttached ? PlayerManager.instance.networkData.state.gameMode : (int)gameMode;
        serverInfo.gameTime = (int)(elapsedGameTime / 60f);
        serverInfo.gameStarted = gameStarted;
        serverInfo.privateRoom = !string.IsNullOrEmpty(NetworkManager.instance.serverPassword);
        serverInfo.version = OptionsManager.instance.version;
        return serverInfo;
    }
}
