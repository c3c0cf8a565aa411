/*
 * Runs the board-game scene as a per-frame state machine in Update: each turn passes through
 * pre-start, start, movement and turn end, then minigame selection, ready-up, loading and the
 * post-minigame results, while cutscene elements drive the intro and the ending. Send methods such
 * as SendDiceRollEvent, EndTurn and PlayerUseItem only raise Bolt events; the matching Receive
 * overrides apply the change on every peer. Per-player lists are indexed by online index, while
 * icons and result panels are indexed by turn slot, and GamesManager.boardGameTurnOrder maps slot
 * to online index. Awake picks a fresh start, a return from a minigame or the ending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bolt;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Board-game manager built on GameManagerBase; spawns, characters, condition, bonusTrophies and
/// bonusTrophyData are declared in the base class. The four-element lists assume at most four
/// players. Loops bounded by numPlayers treat online indices 0 to numPlayers-1 as the players in
/// the game, while loops bounded by 4 touch every slot whether or not it is used.
/// </summary>
public class TempleOfGoobers : GameManagerBase
{
    public TMPro.TextMeshProUGUI ping;
    public AudioSource menuMusic;
    private BoardGameState _lastState;

    /// <summary>
    /// Set in Awake only when GamesManager reported a first load; while true, WaitingCondition
    /// returns true without waiting for score confirmations, and currentBoardPlayerTurn is reset to
    /// -1.
    /// </summary>
    private bool firstBoardLoad = false;

    /// <summary>
    /// Player GameObjects by online index, filled in SetupPlayer; a null entry means that slot has
    /// no spawned player, and most per-frame loops skip it.
    /// </summary>
    [SerializeField] public List<GameObject> controllers = new List<GameObject>(4) { null, null, null, null };

    /// <summary>
    /// Index into GamesManager.boardGameTurnOrder (a turn slot, not an online index), set by
    /// ReceiveStartTurn; -1 means no turn has started. Because it is static it outlives this
    /// instance across scene loads, and Awake resets it only on a first board load, so a return
    /// from a minigame still sees the slot that was playing before.
    /// </summary>
    [HideInInspector] public static int currentBoardPlayerTurn = -1;
    private bool showDice = false;
    public float waitTimer = 3f;

    public Animator willyAnimator;
    public GameObject diceImpactVFX;
    public GameObject diceRollUI;
    public bool introLoadedDice = false;
    /// <summary>
    /// Minigame scores by online index, copied in ReceivedScoreConfirmations either from the
    /// confirmed score table or from each player's gameScore when the confirmation timer has run
    /// out.
    /// </summary>
    [SerializeField] public List<int> gameScores = new List<int>(4) { 0, 0, 0, 0 };
    /// <summary>
    /// Once this is zero or below, ReceivedScoreConfirmations stops waiting for confirmations and
    /// falls back to each player's local gameScore.
    /// </summary>
    public float scoresConfirmationTimer = 5f;
    public bool firstLoad = true;

    public AudioManagerClip diceSfx;
    public bool introDoneLoadedScene = false;

    private int numPlayers;
    public BoardGameState state = BoardGameState.POST_MINIGAME;

    /// <summary>
    /// Per-player hold time on A in WaitingForMinigameReady; a ready toggle needs a fresh press
    /// (canToggle) and more than readyThreshold seconds of holding.
    /// </summary>
    [SerializeField] private List<float> holdTimers = new List<float>(4) { 0f, 0f, 0f, 0f };
    [SerializeField] private List<bool> canToggle = new List<bool>(4) { false, false, false, false };
    private float readyThreshold = 0.5f;

    /// <summary>
    /// Rolled value per online index; -1 means nothing received yet. ActivateTile counts it down by
    /// one per tile, 0 ends the turn, and a value below -1 starts the error end-turn countdown in
    /// Update.
    /// </summary>
    [SerializeField] public List<int> diceRolls = new List<int>(4) { -1, -1, -1, -1 };
    /// <summary>
    /// Ensures each player sends at most one BG_DiceRoll per scene instance, so repeated collisions
    /// with the die do not reroll.
    /// </summary>
    [SerializeField] public List<bool> sentDiceRoll = new List<bool>(4) { false, false, false, false };
    /// <summary>
    /// Marks that a received roll has already been shown with impact VFX and a number popup, so the
    /// display is created once.
    /// </summary>
    [SerializeField] public List<bool> usedDiceRoll = new List<bool>(4) { false, false, false, false };
    [SerializeField] public List<GameObject> introDice = new List<GameObject>(4) { null, null, null, null };
    /// <summary>
    /// Random 0–2 second delays before the server makes each AI jump into its intro die, so AI
    /// rolls do not all land on the same frame.
    /// </summary>
    [SerializeField] public List<float> introDiceAiTimers = new List<float>(4) { 0f, 0f, 0f, 0f };
    /// <summary>
    /// sentIntroDone stops a local player from sending BG_IntroDone twice; recIntroDone records
    /// which players' BG_IntroDone has arrived, and the "Intro Waiting" element finishes when all
    /// are true.
    /// </summary>
    [SerializeField] public List<bool> sentIntroDone = new List<bool>(4) { false, false, false, false };
    [SerializeField] public List<bool> recIntroDone = new List<bool>(4) { false, false, false, false };

    /// <summary>
    /// Indexed by turn slot, not online index; use GetCamIndex to go from an online index to the
    /// matching icon or camera.
    /// </summary>
    [SerializeField] public List<BG_PlayerUI> playerIcons = new List<BG_PlayerUI>(4) { null, null, null, null };
    [SerializeField] public List<Camera> playerIconCameras = new List<Camera>(4) { null, null, null, null };
    public Vector3 iconCameraOffset = new Vector3(0f, 0f, 0f);

    [SerializeField] public List<int> playerOrder = new List<int>(4) { -1, -1, -1, -1 };
    /// <summary>
    /// Guards PlayerDisconnected so a dropped player's turn is ended only once.
    /// </summary>
    [SerializeField] public List<bool> sendEndTurn = new List<bool>(4) { false, false, false, false };

    [SerializeField] public List<bool> createdTurnDice = new List<bool>(4) { false, false, false, false };
    [SerializeField] public List<GameObject> turnDice = new List<GameObject>(4) { null, null, null, null };
    [SerializeField] public List<TMPro.TextMeshProUGUI> turnDiceUI = new List<TMPro.TextMeshProUGUI>(4) { null, null, null, null };

    /// <summary>
    /// AI wait before it starts acting in PLAYER_TURN, randomized to 0.3–0.8 seconds in Awake;
    /// RunAI counts it down and the AI only jumps into its die after it goes negative.
    /// </summary>
    [SerializeField] public List<float> hitDiceTimer = new List<float>(4) { 0f, 0f, 0f, 0f };

    /// <summary>
    /// Counts down with the global clock; when it reaches zero the turn banner texts are hidden.
    /// PLAYER_TURN_START sets it to 1.2 seconds.
    /// </summary>
    public float disableTurnTextTimer = 2f;

    /// <summary>
    /// Height above a player at which turn dice, the roll number UI and score popups are placed.
    /// </summary>
    public float diceSpawnOffset = 1f;
    /// <summary>
    /// Last nextGame value read from network state; Update compares it each frame and refreshes the
    /// rules UI when the server changes it.
    /// </summary>
    int nextGame = -1;

    /// <summary>
    /// currentTile is the tile a player last activated; lastTile is the one before it. ActivateTile
    /// shifts current into last on every step.
    /// </summary>
    [SerializeField] public List<BG_Tile> currentTile = new List<BG_Tile>(4) { null, null, null, null };
    [SerializeField] public List<BG_Tile> lastTile = new List<BG_Tile>(4) { null, null, null, null };
    /// <summary>
    /// Per-player time that PLAYER_TURN_END must spend before advancing to the next turn or to
    /// minigame selection.
    /// </summary>
    [SerializeField] public List<float> turnEndTimer = new List<float>(4) { 1.5f, 1.5f, 1.5f, 1.5f };
    /// <summary>
    /// Order matters: Awake sets each tile's tileIndex to its position here, and those indices are
    /// what GamesManager stores in boardGameLastTileIndex and as boardGameTileItems keys, so
    /// reordering this list changes which tile saved data refers to.
    /// </summary>
    [SerializeField] public List<BG_Tile> allTiles = new List<BG_Tile>();

    /// <summary>
    /// Ensures an AI player's path is computed only once per scene instance, on its first
    /// PLAYER_TURN_START.
    /// </summary>
    [SerializeField] public List<bool> computedPaths = new List<bool>(4) { false, false, false, false };

    public float tileWaypointThreshold = 1.5f;

    [SerializeField] public List<GameObject> pizzas = new List<GameObject>(4) { null, null, null, null };
    public List<BG_PostGameUI> gameScoresUI = new List<BG_PostGameUI>(4) { null, null, null, null };
    /// <summary>
    /// Minigame score multiplier by 0-based placement. Example: a score of 800 in second place
    /// (index 1) adds 800 × 0.5 = 400 board points.
    /// </summary>
    public List<float> placementScaling = new List<float>(4) { 1f, 0.5f, 0.25f, 0f };
    public float postMinigameTimer = 5f;

    int nextDiceRoll = -1;

    public float trophyParticlesLerpSpeed = 1f;
    public float trophyParticlesLerpTime = 3f;
    public AnimationCurve trophyParticleLerpCurve = new AnimationCurve();
    public GameObject tilePopupVFXPrefab;

    public GameObject pizzaPrefab;
    public GameObject spawnVFX;
    public GameObject explosionVFX;

    /// <summary>
    /// Tile index each player stood on when the scene loaded; ProcessTriggerStay ignores that tile
    /// so standing on the start tile does not count as a step, then clears the entry to -1 after
    /// the first real step.
    /// </summary>
    [SerializeField] public List<int> lastTurnTileIndex = new List<int>(4) { -1, -1, -1, -1 };
    /// <summary>
    /// Item id applied to the turn die (0 powerup, 1 powerdown); the DiceTurn collision reads it to
    /// pick the roll range.
    /// </summary>
    [SerializeField] public List<int> usingItem = new List<int>(4) { -1, -1, -1, -1 };

    public bool forceShowMinigame = false;
    public bool sentForceShowMinigame = false;

    public GameObject minigameResults;
    /// <summary>
    /// Set when Awake shows the minigame results panel on a return from a minigame, and cleared
    /// again if that return turns out to be the end of the game.
    /// </summary>
    public bool setupMinigameResults = false;

    public GameObject trophyPrefab;
    public ParticleSystem trophyParticles;
    public ParticleSystem trophyParticles2;
    public float _trophyParticlesLerpTime = 0f;
    public Vector3 trophyParticleLerpTarget = new Vector3();
    public Camera uiParticlesCamera;

    /// <summary>
    /// True when this scene load follows a battle minigame; it changes the payout in
    /// ReceivedScoreConfirmations, keeps the turn counter from advancing, and makes EndScoreScreen
    /// resume the round instead of starting a new one.
    /// </summary>
    bool justPlayedBattle = false;
    /// <summary>
    /// Set on a first load so the server sends each slot its starting score once every player is
    /// attached.
    /// </summary>
    private bool sendInitialScores = false;

    /// <summary>
    /// Online index of the overall winner, chosen in RecieveBonusTrophyData by trophies then score.
    /// </summary>
    public int winner = -1;

    public List<GameObject> globalLights = new List<GameObject>();
    public List<GameObject> playerLights = new List<GameObject>();

    public List<Transform> winnerCamPos = new List<Transform>(4) { null, null, null, null };
    /// <summary>
    /// Ending score boards created in RecieveBonusTrophyData for enabled players only, so entries
    /// for unused slots stay null and every loop checks for null.
    /// </summary>
    public List<GameObject> winnerScoreUIs = new List<GameObject>(4) { null, null, null, null };
    public GameObject showMapUI;
    public GameObject useItemUI;

    public float winnerTrophySpawnDelay = 0.2f;
    public float _winnerTrophySpawnDelay = 0.2f;

    public Material doubleDiceMat;
    public Material halfDiceMat;

    public GameObject winnerCanvas;
    public TMPro.TextMeshProUGUI winnerName;
    public GameObject confetti;
    public GameObject winnerScoreUIPrefab;
    public Vector3 winnerScoreUIsOffset;
    /// <summary>
    /// Counts trophies dropped over the winner during End_4; spawning continues while it is 20 or
    /// less, so 21 trophies fall in total.
    /// </summary>
    public int winnerTrophiesSpawned = 0;

    public float musicFadeSpeed = 1f;

    public bool playedVictoryMusic = false;
    public bool playedBattleMusic = false;
    public List<float> playerTargetScaleTime = new List<float> { 1f, 1f, 1f, 1f };
    [SerializeField] public List<int> playerTargetScaleState = new List<int>(4) { 0, 0, 0, 0 };  // -1: out, 0: nothing, 1: in
    /// <summary>
    /// Previous frame's copy of playerTargetScaleState; when the two differ, Update restarts the
    /// scale curve time for that player.
    /// </summary>
    [SerializeField] public List<int> _playerTargetScaleState = new List<int>(4) { 0, 0, 0, 0 };  // -1: out, 0: nothing, 1: in
    public AnimationCurve playerTargetScaleCurveIn = new AnimationCurve();
    public AnimationCurve playerTargerScaleCurveOut = new AnimationCurve();
    /// <summary>
    /// Marks a player whose coins were already stolen this turn so OnHit takes from each player at
    /// most once; cleared for all in PLAYER_TURN_END.
    /// </summary>
    public List<bool> item_stolenCoins = new List<bool>(4) { false, false, false, false };
    /// <summary>
    /// Value 4 marks the fire item; it makes ActivateTile hit other players on the tile being
    /// entered and lets OnHit steal coins.
    /// </summary>
    public List<int> usingItemThisTurn = new List<int>(4) { -1, -1, -1, -1 };

    public GameObject fireParticlesPrefab;

    [SerializeField] public List<GameObject> fireParticles = new List<GameObject>(4) { null, null, null, null };

    /// <summary>
    /// Indices of tiles whose dialog is a PIZZA dialog, built in Awake and used to seed
    /// boardGameTileItems.
    /// </summary>
    [SerializeField] public List<int> pizzaTiles = new List<int>();

    public float scoreSFXTimer = 1f;
    /// <summary>
    /// Shared cooldown for score gain and loss sounds so many score changes in one moment play only
    /// one sound.
    /// </summary>
    private float _scoreSFXTimer = 1f;
    public float getScoreSFXMod = 1f;

    public float aiJumpTimer = 8f;
    /// <summary>
    /// Per-player countdown for the AI's periodic jump during its move; ActivateTile resets it on
    /// every step.
    /// </summary>
    [SerializeField] public List<float> aiJumpTimers = new List<float> { 8f, 8f, 8f, 8f };
    public float showMinigameTimer = 2.5f;

    /// <summary>
    /// Per turn slot, ensures the server sends BG_TurnStart once while PLAYER_TURN_PRE_START is
    /// active.
    /// </summary>
    public List<bool> sentTurnStarts = new List<bool>(4) { false, false, false, false };

    /// <summary>
    /// endTurnOnTileTime is how long PLAYER_TURN_END waits for other players to return to their
    /// tiles before teleporting them; checkedIsOnTile is written by CheckPlayerPositions and marks
    /// who must be moved.
    /// </summary>
    public List<float> endTurnOnTileTime = new List<float>(4) { 5f, 5f, 5f, 5f };
    public List<bool> checkedIsOnTile = new List<bool>(4) { true, true, true, true };

    /// <summary>
    /// Spawn positions captured before Awake may move the spawns to saved character positions; the
    /// ending restores them from here.
    /// </summary>
    List<Vector3> cacheSpawnPos = new List<Vector3>();

    bool sentWinnerEvent = false;
    /// <summary>
    /// Grace time before a player stuck with a roll below -1 is exploded and forced to end the
    /// turn; ReceiveEndTurn resets it to 5 seconds.
    /// </summary>
    public float errorEndTurnTimer = 5f;

    public bool boardGameOver = false;

    /// <summary>
    /// When set, SetupPlayer snaps the camera to the first player in turn order as that player is
    /// spawned.
    /// </summary>
    private bool snapCameraToPlayerInSetup = false;
    /// <summary>
    /// Makes ReceivedScoreConfirmations pay out board points only once per scene load, even though
    /// the condition is polled repeatedly.
    /// </summary>
    private bool processedRecScores = false;

    public GameObject dicePrefab;
    public BG_Tile firstTile;

    public BG_CameraFollower cameraFollower;

    public TMPro.TextMeshProUGUI turnText;

    public TMPro.TextMeshProUGUI playerTurnText;

    public bool firstTurn = false;


    public override void Awake()
    {
        base.Awake();
        // Hands WaitingCondition to the base class as its condition delegate.
        condition = WaitingCondition;
        
        Debug.Log("WPP::Awake ----------------------------------");

        //for bg quick pathing to other tiles, assign some values...
        for (var i = 0; i < allTiles.Count; i++)
        {
            // Tile indices are positions in allTiles; they must match the values stored in
            // GamesManager between scene loads.
            allTiles[i].tileIndex = i;

            if (allTiles[i].dialog != null)
            {
                if (allTiles[i].dialog.dType == DialogType.PIZZA)
                {
                    pizzaTiles.Add(i);
                }
            }
        }

        // Pizza tiles are registered with a count of 0 only when missing, so counts carried over
        // from earlier loads are kept.
        for (var i = 0; i < pizzaTiles.Count; i++)
        {
            if (!GamesManager.instance.boardGameTileItems.ContainsKey(pizzaTiles[i]))
            {
                GamesManager.instance.boardGameTileItems.Add(pizzaTiles[i], 0);
            }
        }

        if (NetworkManager.instance.isSinglePlayer)
        {
            ChatManager.instance.ToggleOffOn();
            ChatManager.instance.Deactivate();
        }
        else
        {
            ChatManager.instance.ToggleOffOn();
        }

        DLog.Log("WillysPizzaParty::Awake");
        DLog.Log("first load: " + GamesManager.instance.boardGameFirstLoad);

        PlayerManager.instance.ResetPlayers();
        minigameResults.gameObject.SetActive(false);

        // Spawn positions are cached before the return-from-minigame branch below overwrites them
        // with saved character positions; one hidden fire effect is created per slot for the fire
        // item.
        for (int i = 0; i < 4; i++)
        {
            cacheSpawnPos.Add(spawns[i].transform.position);
            fireParticles[i] = Instantiate(fireParticlesPrefab, Vector3.zero, Quaternion.identity);
            fireParticles[i].gameObject.SetActive(false);
        }
        // A load that is not the first one: either the board right after the intro (turn 0), a
        // return from a minigame, or the end of the game.
        if (!GamesManager.instance.boardGameFirstLoad)
        {
            //Load from games
            if (GamesManager.instance.boardGameTurn == 0)
            {
                firstTurn = true;
                state = BoardGameState.PLAYER_TURN_PRE_START;
                snapCameraToPlayerInSetup = true;
            }
            else
            {
                minigameResults.gameObject.SetActive(true);
                setupMinigameResults = true;
                snapCameraToPlayerInSetup = true;

                state = BoardGameState.POST_MINIGAME;
                // A battle minigame interrupts a round, so boardPlayerTurn keeps its value and the
                // round resumes; after a regular minigame it is reset to 0 so the new round starts
                // with the first player in order.
                if (GamesManager.instance.boardGamePlayingBattleGame)
                {
                    justPlayedBattle = true;
                    GamesManager.instance.boardGamePlayingBattleGame = false;
                }
                else
                {
                    PlayerManager.instance.networkData.state.boardPlayerTurn = 0;

                }

                // Only local, enabled players are moved back to the positions Update saved before
                // the minigame.
                for (int u = 0; u < 4; u++)
                {
                    if (PlayerManager.instance.players[u].isLocal && PlayerManager.instance.players[u].isEnabled)
                    {
                        spawns[u].transform.position = PlayerManager.instance.players[u].lastCharacterPosition;
                    }
                }
            }

            // The round counter only advances after a regular minigame; a battle game inside a
            // round leaves it unchanged. Example: turn 3 followed by a battle game stays at turn
            // 3.
            if (!justPlayedBattle)
            {
                GamesManager.instance.boardGameTurn++;
            }

            // ReceivedScoreConfirmations looks up confirmations under numGamesPlayed - 1, so this
            // increment must happen before the condition is polled.
            GamesManager.instance.numGamesPlayed++;
            DLog.Log(string.Format("Turn {0}/{1}", GamesManager.instance.boardGameTurn, PlayerManager.instance.networkData.state.boardNumTurns));
            // The game ends once the counter passes the configured number of turns. Example: with
            // 10 turns, the load after the tenth round's minigame raises the counter to 11 and
            // takes this branch.
            if (GamesManager.instance.boardGameTurn > PlayerManager.instance.networkData.state.boardNumTurns)
            {
                DLog.Log("Game is over! We should be showing other stuff!!");
                BG_CutsceneManager.instance.cutscenesDone = false;
                for (int u = 0; u < 4; u++)
                {
                    spawns[u].transform.position = cacheSpawnPos[u];
                }
                boardGameOver = true;
                setupMinigameResults = false;
                minigameResults.gameObject.SetActive(false);

                snapCameraToPlayerInSetup = false;

                BG_CutsceneManager.instance.AddCutscene(0); //Dialog_First
                BG_CutsceneManager.instance.AddCutscene(9); //End_1
                BG_CutsceneManager.instance.AddCutscene(10);//End_2
                BG_CutsceneManager.instance.AddCutscene(13); //End_5 - trophy1Data
                BG_CutsceneManager.instance.AddCutscene(14); //End_6 - trophy2Bonus
                BG_CutsceneManager.instance.AddCutscene(15); //End_7 - trophy3Bonus
                BG_CutsceneManager.instance.AddCutscene(11); //End_3
                BG_CutsceneManager.instance.AddCutscene(12); //End_4
            }
            else
            {
                SetupUI();
                BG_CutsceneManager.instance.cutscenesDone = true;
            }

        }
        else
        {
            // Fresh start: logs an analytics event, resets game history and creates an empty score
            // confirmation table.
            NetworkManager.instance.LogGoogleEvent("BG0 FL", NetworkManager.instance.isSinglePlayer.ToString(), PlayerManager.instance.totalPlayers.ToString());

            GamesManager.instance.ResetGames();
            PlayerManager.scoreConfirmations = new Dictionary<int, List<int>>();

            //Start new
            sendInitialScores = true;
            //reset all tile items
            var tileKeys = new List<int>();
            foreach (var tile in GamesManager.instance.boardGameTileItems)
            {
                tileKeys.Add(tile.Key);
            }

            for (var i = 0; i < tileKeys.Count; i++)
            {
                GamesManager.instance.boardGameTileItems[tileKeys[i]] = 1;
            }

            GamesManager.instance.ResetBoardGameStats();

            BG_CutsceneManager.instance.AddCutscene(0); //Dialog_First
            BG_CutsceneManager.instance.AddCutscene(1); //Dialog_Second
            BG_CutsceneManager.instance.AddCutscene(2); //Dialog_Third
            BG_CutsceneManager.instance.AddCutscene(3); //Dialog_Fourth
            BG_CutsceneManager.instance.AddCutscene(4); //Dialog_Fifth1
            BG_CutsceneManager.instance.AddCutscene(5); //Dialog_Fifth2
            BG_CutsceneManager.instance.AddCutscene(6); //Intro_Waiting
            BG_CutsceneManager.instance.AddCutscene(7); //Intro_Dice
            BG_CutsceneManager.instance.AddCutscene(8); //Intro6


            for (var i = 0; i < 4; i++)
            {
                introDiceAiTimers[i] = UnityEngine.Random.Range(0f, 2f);
            }

            // Only the server picks and broadcasts the shared random seed.
            if (BoltNetwork.isServer)
            {
                Game_SendRandomSeed evnt = Game_SendRandomSeed.Create();
                evnt.seed = UnityEngine.Random.Range(0, 10000);
                evnt.Send();
            }
        }

        // Ready flags are cleared so the minigame ready-up later starts with nobody ready.
        if (BoltNetwork.isServer)
        {
            for (var i = 0; i < 4; i++)
            {
                PlayerManager.instance.networkData.state.playerData[i].ready = false;
            }
        }

        // The first-load flag is consumed here so the next scene load of the board takes the
        // non-first-load branch.
        if (GamesManager.instance.boardGameFirstLoad)
        {
            GamesManager.instance.boardGameFirstLoad = false;
            DLog.Log("WillysPizzaParty::WaitingCondition");
            firstBoardLoad = true;
        }

        if (firstBoardLoad)
        {
            currentBoardPlayerTurn = -1;
        }

        // numPlayers bounds most per-player loops; online indices 0 to numPlayers-1 are treated as
        // the players in the game.
        numPlayers = PlayerManager.instance.allPlayers;

        for (var i = 0; i < 4; i++)
        {
            hitDiceTimer[i] = UnityEngine.Random.Range(0.3f, 0.8f);
        }

        // Rebuilds prevTiles from nextTiles; ComputePath walks these reverse links outward from
        // the goal tile.
        PrecomputePrevTiles();

        // Each AI path list starts empty; ComputePath replaces the list for a player on that
        // player's first turn.
        AI.instance.tilePaths = new List<List<BG_Tile>> { null, null, null, null };
        AI.instance.tilePaths[0] = new List<BG_Tile>();
        AI.instance.tilePaths[1] = new List<BG_Tile>();
        AI.instance.tilePaths[2] = new List<BG_Tile>();
        AI.instance.tilePaths[3] = new List<BG_Tile>();

        // Copies the saved tile per player so ProcessTriggerStay can ignore the tile a player is
        // already standing on.
        for (var i = 0; i < lastTurnTileIndex.Count; i++)
        {
            lastTurnTileIndex[i] = GamesManager.instance.boardGameLastTileIndex[i];
        }
    }

    /// <summary>
    /// Clears every prevTiles list before rebuilding it, so running this again from the context
    /// menu does not add duplicates; a tile is added once to a neighbour's prevTiles for each time
    /// that neighbour appears in its nextTiles.
    /// </summary>
    [ContextMenu("Precompute Prev Tiles")]
    public void PrecomputePrevTiles()
    {
        foreach (var i in allTiles)
        {
            i.prevTiles.Clear();
        }
        foreach (var i in allTiles)
        {
            for (var j = 0; j < i.nextTiles.Count; j++)
            {
                i.nextTiles[j].prevTiles.Add(i);
            }
        }
    }

    /// <summary>
    /// Iterates backwards so RemoveAt does not shift unvisited entries and skip a null.
    /// </summary>
    [ContextMenu("Remove Null Connections Tiles")]
    public void RemoveNullTileConnections()
    {
        foreach (var i in allTiles)
        {
            for (var j = i.nextTiles.Count - 1; j >= 0; j--)
            {
                if (i.nextTiles[j] == null)
                {
                    i.nextTiles.RemoveAt(j);
                }
            }
        }
    }

    /// <summary>
    /// Handles the end-of-game bonus trophy event: restores spawn positions, builds a score board
    /// for each enabled player, picks the winner and fills the bonus trophy cutscene texts.
    /// </summary>
    public override void RecieveBonusTrophyData(BG_BonusTrophyData evnt)
    {
        base.RecieveBonusTrophyData(evnt);
        DLog.Log("Game is over! RecievedBonusTrophyData");

        boardGameOver = true;
        BG_CutsceneManager.instance.cutscenesDone = false;
        for (int u = 0; u < 4; u++)
        {
            spawns[u].transform.position = cacheSpawnPos[u];
        }

        var allScores = new List<BG_PlayerScoreData>();
        for (var i = 0; i < 4; i++)
        {
            if (PlayerManager.instance.players[i].isEnabled)
            {
                var playerScore = new BG_PlayerScoreData();
                playerScore.onlineIndex = i;
                playerScore.score = GetPlayerBGScore(i);
                // Ranking uses board trophies plus bonus trophies, while the board shows trophies
                // without the bonus. Example: 3 board trophies and 1 bonus rank as 4 but display
                // 3.
                playerScore.trophies = GamesManager.instance.boardGameTrophies[i] + bonusTrophies[i];
                allScores.Add(playerScore);

                winnerScoreUIs[i] = Instantiate(winnerScoreUIPrefab, cacheSpawnPos[i] + winnerScoreUIsOffset, Quaternion.identity);
                winnerScoreUIs[i].GetComponent<BG_EndingScores>().trophies.text = (playerScore.trophies - bonusTrophies[i]).ToString();
                winnerScoreUIs[i].GetComponent<BG_EndingScores>().score.text = playerScore.score.ToString();
                winnerScoreUIs[i].gameObject.SetActive(false);
            }
        }

        // Sorted by trophies then score, both descending; LINQ ordering is stable, so on a full
        // tie the lower online index, added first, wins.
        var orderedScores = from s in allScores
                            orderby s.trophies descending, s.score descending
                            select s;

        winner = orderedScores.First().onlineIndex;

        for (var i = 0; i < orderedScores.Count(); i++)
        {
            DLog.Log(string.Format("{0}: player{1}", i, orderedScores.ElementAt(i).onlineIndex));
        }
        winnerName.text = PlayerManager.instance.players[winner].playerName;
        winnerName.color = PlayerManager.instance.colors[PlayerManager.instance.players[winner].PlayerColorIndex].color;

        // Cutscene elements 13–15 are the bonus trophy texts queued in Awake's ending branch; each
        // gets its localization id from the event and Start is called again to refresh the shown
        // text.
        var bonus1tmp = BG_CutsceneManager.instance.elements[13].textObject.GetComponent<TextReveal>().tmp.GetComponent<SetLocalizedText>();
        bonus1tmp.id = GamesManager.instance.bonusTrophyLocalizationStrings[evnt.t1id];
        bonus1tmp.Start();
        var bonus2tmp = BG_CutsceneManager.instance.elements[14].textObject.GetComponent<TextReveal>().tmp.GetComponent<SetLocalizedText>();
        bonus2tmp.id = GamesManager.instance.bonusTrophyLocalizationStrings[evnt.t2id];
        bonus2tmp.Start();
        var bonus3tmp = BG_CutsceneManager.instance.elements[15].textObject.GetComponent<TextReveal>().tmp.GetComponent<SetLocalizedText>();
        bonus3tmp.id = GamesManager.instance.bonusTrophyLocalizationStrings[evnt.t3id];
        bonus3tmp.Start();

        // The cutscene element queued last in the ending shows the winner, so its camera target is
        // set to the winner's camera position.
        BG_CutsceneManager.instance.elements[12].cameraTarget = winnerCamPos[winner];
    }

    /// <summary>
    /// While this returns false the board waits for score confirmations; a first load or the first
    /// turn needs no scores, so it passes at once.
    /// </summary>
    public bool WaitingCondition()
    {
        if (firstBoardLoad)
        {
            return true;
        }
        else if (firstTurn)
        {
            return true;
        }
        else
        {
            return ReceivedScoreConfirmations();
        }
    }

    /// <summary>
    /// Returns true once scores for the last minigame are available and, the first time, pays out
    /// board points. Confirmations are keyed by numGamesPlayed - 1, the game just finished. When
    /// the timer has run out, only local gameScores are copied and nothing is paid, and
    /// processedRecScores is set, so a confirmation arriving later only refreshes gameScores.
    /// </summary>
    public bool ReceivedScoreConfirmations()
    {
        if (scoresConfirmationTimer <= 0f)
        {
            gameScores[0] = PlayerManager.instance.players[0].gameScore;
            gameScores[1] = PlayerManager.instance.players[1].gameScore;
            gameScores[2] = PlayerManager.instance.players[2].gameScore;
            gameScores[3] = PlayerManager.instance.players[3].gameScore;

            processedRecScores = true;

            return true;
        }
        else
        {
            if (PlayerManager.scoreConfirmations.ContainsKey(GamesManager.instance.numGamesPlayed - 1))
            {
                gameScores[0] = PlayerManager.scoreConfirmations[GamesManager.instance.numGamesPlayed - 1][0];
                gameScores[1] = PlayerManager.scoreConfirmations[GamesManager.instance.numGamesPlayed - 1][1];
                gameScores[2] = PlayerManager.scoreConfirmations[GamesManager.instance.numGamesPlayed - 1][2];
                gameScores[3] = PlayerManager.scoreConfirmations[GamesManager.instance.numGamesPlayed - 1][3];
                if (!processedRecScores)
                {
                    processedRecScores = true;
                    // Battle payout splits the pot by placement weights 4, 2, 1 and 0. Example:
                    // pot 1000 with four distinct places gives base 1/7, so 1st gets 571, 2nd 285,
                    // 3rd 142 and 4th 0; with scores 50, 50, 30, 10 the places are 0, 0, 2, 3,
                    // base is 1/9, each first gets 444 and third gets 111.
                    if (justPlayedBattle)
                    {
                        var placement = new List<int>(4) { -1, -1, -1, -1 };
                        for (var i = 0; i < numPlayers; i++)
                        {
                            placement[i] = GetPlacement(i, gameScores);
                        }

                        var placementCount = new List<int>(4) { 0, 0, 0, 0 };
                        for (var i = 0; i < numPlayers; i++)
                        {
                            // placementCount counts players per place; because tied players share
                            // a place, a place can hold several players and the following place
                            // can be empty.
                            placementCount[placement[i]]++;
                        }

                        var baseBattleAmount = 1f / (4 * placementCount[0] + 2 * placementCount[1] + 1 * placementCount[2]);


                        var amountWon = new List<int>(4) { 0, 0, 0, 0 };
                        for (var i = 0; i < numPlayers; i++)
                        {
                            var placementAmount = 0f;
                            if (placement[i] == 0)
                            {
                                //1st
                                placementAmount = 4f;
                            }
                            else if (placement[i] == 1)
                            {
                                placementAmount = 2f;
                            }
                            else if (placement[i] == 2)
                            {
                                placementAmount = 1f;
                            }
                            else
                            {
                                placementAmount = 0f;
                            }

                            // The cast to int truncates, so the shares can add up to slightly less
                            // than the pot.
                            var amount = (int)(GamesManager.instance.boardGameBattleGamePot * placementAmount * baseBattleAmount);
                            amountWon[i] = amount;
                            AddBGScore(i, amount);
                        }

                        //Second pass
                        placement = new List<int>(4) { -1, -1, -1, -1 };
                        for (var i = 0; i < numPlayers; i++)
                        {
                            placement[i] = GetPlacement(i, gameScores);
                            float placementAmount = 0f;
                            if (placement[i] == 0)
                            {
                                //1st
                                placementAmount = 4f;
                            }
                            else if (placement[i] == 1)
                            {
                                placementAmount = 2f;
                            }
                            else if (placement[i] == 2)
                            {
                                placementAmount = 1f;
                            }
                            else
                            {
                                placementAmount = 0f;
                            }

                            DLog.Log(string.Format("Player[{0}] came in {1} place", i, placement[i]));

                            var index = GetCamIndex(i);
                            var col = PlayerManager.instance.colors[PlayerManager.instance.players[i].PlayerColorIndex].color;
                            col.a = 0.5f;
                            gameScoresUI[index].backgroundPanel.color = col;
                            if (PlayerManager.instance.players[i].isEnabled)
                            {
                                gameScoresUI[index].gameObject.SetActive(true);
                            }
                            gameScoresUI[index].playerPlace.text = GetPlacementString(placement[i] + 1);
                            // The shown percentage is the truncated share, for example 57% for
                            // first of four distinct places.
                            gameScoresUI[index].playerScoreEquation.text = string.Format("{0} x {1}% = ", GamesManager.instance.boardGameBattleGamePot, (int)(placementAmount * baseBattleAmount * 100));
                            gameScoresUI[index].playerScoreTotal.text = amountWon[i].ToString();

                            if (PlayerManager.instance.players[i].isLocal && !PlayerManager.instance.players[i].isAI && PlayerManager.instance.players[i].isEnabled)
                            {
                                ProgressionManager.instance.AddExp(amountWon[i]);
                            }

                            if (BoltNetwork.isServer)
                            {
                                if (placement[i] == 0)
                                {
                                    GamesManager.instance.bgsGamesWon[i]++;
                                }
                                // Server-side minigame stats use placementScaling × gameScores
                                // even for battle games, not the pot share.
                                GamesManager.instance.bgsMinigamePoints[i] += (int)(placementScaling[placement[i]] * gameScores[i]);
                            }
                        }
                        // On the game-over load the server follows the final payout with the bonus
                        // trophy data, which every peer then handles in RecieveBonusTrophyData.
                        if (BoltNetwork.isServer)
                        {
                            if (boardGameOver)
                            {
                                GamesManager.instance.SendBoardGameBonusTrophyData();
                            }
                        }
                    }
                    else
                    {
                        DLog.Log("WPP:RSC - Added game scores to scoreChanges");
                        // Regular minigames scale each raw score by placement over all four slots.
                        // Example: scores 900, 600, 300, 100 add 900, 300, 75 and 0.
                        for (var i = 0; i < 4; i++)
                        {
                            var scoreAdd = (int)(gameScores[i] * (placementScaling[GetPlacement(i, gameScores)]));
                            AddBGScore(i, scoreAdd);
                        }

                        var placement = new List<int>(4) { -1, -1, -1, -1 };
                        for (var i = 0; i < numPlayers; i++)
                        {
                            placement[i] = GetPlacement(i, gameScores);
                            DLog.Log(string.Format("Player[{0}] came in {1} place", i, placement[i]));

                            var index = GetCamIndex(i);
                            var col = PlayerManager.instance.colors[PlayerManager.instance.players[i].PlayerColorIndex].color;
                            col.a = 0.5f;
                            gameScoresUI[index].backgroundPanel.color = col;
                            if (PlayerManager.instance.players[i].isEnabled)
                            {
                                gameScoresUI[index].gameObject.SetActive(true);
                            }
                            gameScoresUI[index].playerPlace.text = GetPlacementString(placement[i] + 1);
                            gameScoresUI[index].playerScoreEquation.text = string.Format("{0} x {1}% = ", gameScores[i], placementScaling[placement[i]] * 100);
                            gameScoresUI[index].playerScoreTotal.text = ((int)(placementScaling[placement[i]] * gameScores[i])).ToString();

                            if (PlayerManager.instance.players[i].isLocal && !PlayerManager.instance.players[i].isAI && PlayerManager.instance.players[i].isEnabled)
                            {
                                ProgressionManager.instance.AddExp((int)(placementScaling[placement[i]] * gameScores[i]));
                            }

                            if (BoltNetwork.isServer)
                            {
                                if (placement[i] == 0)
                                {
                                    GamesManager.instance.bgsGamesWon[i]++;
                                }
                                GamesManager.instance.bgsMinigamePoints[i] += (int)(placementScaling[placement[i]] * gameScores[i]);
                            }
                        }

                        if (BoltNetwork.isServer)
                        {
                            if (boardGameOver)
                            {
                                GamesManager.instance.SendBoardGameBonusTrophyData();
                            }
                        }
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Called every frame while End_4 is active; it swaps the global lights for the winner's light
    /// and logs the win event only once.
    /// </summary>
    private void ShowWinner()
    {
        winnerCanvas.SetActive(true);
        confetti.gameObject.SetActive(true);

        for (var i = 0; i < globalLights.Count; i++)
        {
            globalLights[i].SetActive(false);
        }

        playerLights[winner].gameObject.SetActive(true);

        if (!sentWinnerEvent)
        {
            NetworkManager.instance.LogGoogleEvent("BG0 Win", NetworkManager.instance.isSinglePlayer.ToString(), PlayerManager.instance.totalPlayers.ToString());
            sentWinnerEvent = true;
        }
    }

    /// <summary>
    /// Returns a 0-based place equal to the number of enabled players with a strictly higher score,
    /// so tied players share a place. Example: scores 50, 50, 30, 10 give places 0, 0, 2, 3.
    /// </summary>
    public int GetPlacement(int player, List<int> scores)
    {
        var c = 0;
        for (var i = 0; i < 4; i++)
        {
            if (!PlayerManager.instance.players[i].isEnabled) continue;
            if (scores[player] < scores[i])
            {
                c++;
            }
        }
        return c;
    }

    /// <summary>
    /// The server chooses the next minigame; clients read the choice from network state and show
    /// its rules.
    /// </summary>
    public override void Start()
    {
        QuitGameMenu.instance.Setup(!NetworkManager.instance.isSinglePlayer);
        base.Start();

        if (BoltNetwork.isServer)
        {
            GamesManager.instance.ChooseNextGame();
        }
        else
        {
            nextGame = PlayerManager.instance.networkData.state.nextGame;
            if (BG_GameRules.instance != null) BG_GameRules.instance.ChangeRulesUI(PlayerManager.instance.networkData.state.nextGame);
        }
    }

    /// <summary>
    /// Spawns a player's board piece with input, movement, jumping and punch force off, schedules
    /// icon camera renders, and restores the player's saved tile or carried pizza.
    /// </summary>
    public override void SetupPlayer(int onlineIndex)
    {
        DLog.Log("WillysPizzaParty::SetupPlayer: onlineIndex:" + onlineIndex);
        base.SetupPlayer(onlineIndex);

        var goober = PlayerManager.instance.players[onlineIndex].player;
        var gooberController = goober.GetComponent<NetworkedGooberController>();

        controllers[gooberController.onlineIndex] = goober;

        gooberController.doSpinRagdoll = true;
        gooberController.ragdollingGetUpDelay = 2f;


        gooberController.controller.enableInput = false;
        gooberController.controller.enableMovement = false;
        gooberController.controller.enableJump = false;
        gooberController.punchForce = Vector2.zero;

        // Finds the player's turn slot; -1 when the player is not in the turn order yet (for
        // example during the intro), in which case no icon renders are scheduled.
        int t = -1;
        for (int i = 0; i < GamesManager.instance.boardGameTurnOrder.Count; i++)
        {
            if (GamesManager.instance.boardGameTurnOrder[i] == onlineIndex)
            {
                t = i;
            }
        }
        // Invoke takes a method name with no arguments, which is why one wrapper per camera
        // exists; several delays give the icon more than one chance to render once the character
        // has settled.
        switch (t)
        {
            case 0:
                Invoke("RenderCamera0", 1f);
                Invoke("RenderCamera0", 2f);
                Invoke("RenderCamera0", 4f);
                Invoke("RenderCamera0", 8f);
                break;
            case 1:
                Invoke("RenderCamera1", 1f);
                Invoke("RenderCamera1", 2f);
                Invoke("RenderCamera1", 4f);
                Invoke("RenderCamera1", 8f);
                break;
            case 2:
                Invoke("RenderCamera2", 1f);
                Invoke("RenderCamera2", 2f);
                Invoke("RenderCamera2", 4f);
                Invoke("RenderCamera2", 8f);
                break;
            case 3:
                Invoke("RenderCamera3", 1f);
                Invoke("RenderCamera3", 2f);
                Invoke("RenderCamera3", 4f);
                Invoke("RenderCamera3", 8f);
                break;
        }


        if (snapCameraToPlayerInSetup && GamesManager.instance.boardGameTurnOrder[0] == onlineIndex)
        {
            cameraFollower.target = GamesManager.instance.boardGameTurnOrder[0];
            cameraFollower.Snap();
        }

        // A saved tile puts the player back on it; without one, collisions with the first tile are
        // set up through IgnoreCollisions.
        var tileIndex = GamesManager.instance.boardGameLastTileIndex[onlineIndex];
        if (tileIndex != -1)
        {
            currentTile[onlineIndex] = allTiles[tileIndex];
            currentTile[onlineIndex].StartTurnActivation(onlineIndex);
            DLog.Log(string.Format("Placing player{0} at tile {1} to start", onlineIndex, allTiles[tileIndex].gameObject.name));
        }
        else
        {
            firstTile.IgnoreCollisions(onlineIndex, true, false);
        }

        // A player who still holds a pizza from earlier loads gets it spawned again, silently,
        // unless it already exists.
        if (GamesManager.instance.boardGameHasObject[onlineIndex] && pizzas[onlineIndex] == null)
        {
            SpawnPizza(onlineIndex, true);
        }
    }
    public void RenderCamera0()
    {
        RenderCamera(0);
    }
    public void RenderCamera1()
    {
        RenderCamera(1);
    }
    public void RenderCamera2()
    {
        RenderCamera(2);
    }
    public void RenderCamera3()
    {
        RenderCamera(3);
    }

    /// <summary>
    /// Renders the icon camera once on demand instead of every frame.
    /// </summary>
    public void RenderCamera(int camIndex)
    {
        playerIconCameras[camIndex].GetComponent<Camera>().Render();
    }

    /// <summary>
    /// Reverse lookup from online index to turn slot; returns -1 when the player is not in the turn
    /// order, and callers that index lists with it must allow for that.
    /// </summary>
    public int GetCamIndex(int onlineIndex)
    {
        int t = -1;
        for (int i = 0; i < GamesManager.instance.boardGameTurnOrder.Count; i++)
        {
            if (GamesManager.instance.boardGameTurnOrder[i] == onlineIndex)
            {
                t = i;
            }
        }
        return t;
    }

    /// <summary>
    /// Keeps one looping dice sound alive while any intro die is active. After Destroy, Unity's
    /// null check on the destroyed clip returns true, so a new sound can be created if dice appear
    /// again.
    /// </summary>
    public void HandleDiceSFX()
    {
        bool l = false;
        for (int i = 0; i < 4; i++)
        {
            if (introDice[i].gameObject.activeInHierarchy)
            {
                l = true;
                break;
            }
        }

        if (l)
        {
            if (diceSfx == null)
            {
                diceSfx = AudioManager.instance.PlayDiceRoll(Camera.main.transform).GetComponent<AudioManagerClip>();
            }
        }
        else
        {
            if (diceSfx != null)
            {
                Destroy(diceSfx.gameObject);
            }
        }
    }

    public void ResetAllTiles()
    {
        for (var i = 0; i < allTiles.Count; i++)
        {
            allTiles[i].done = false;
            allTiles[i].activated = false;
        }
    }

    /// <summary>
    /// Drives the AI whose turn it is: after its hitDiceTimer it jumps into its die, then follows
    /// its precomputed tile path and jumps on a timer. Nothing runs before the cutscenes finish,
    /// before a turn has started or for an AI whose turn it is not.
    /// </summary>
    public override void RunAI(GameObject ai)
    {
        base.RunAI(ai);
        if (!BG_CutsceneManager.instance.cutscenesDone) return;

        var onlineIndex = ai.GetComponent<NetworkedGooberController>().onlineIndex;

        ControllerLogicBase logic = controllers[onlineIndex].GetComponent<ControllerLogicBase>();


        if (currentBoardPlayerTurn == -1) return;

        var onlinePlayerIndex = GamesManager.instance.boardGameTurnOrder[currentBoardPlayerTurn];
        if (onlineIndex != onlinePlayerIndex) return;

        switch (state)
        {
            case BoardGameState.PLAYER_TURN_START:
                ResetAllTiles();
                break;
            case BoardGameState.PLAYER_TURN:
                if (PlayerManager.instance.players[onlineIndex].isAI && PlayerManager.instance.players[onlineIndex].isEnabled && hitDiceTimer[onlineIndex] >= 0f)
                {
                    hitDiceTimer[onlineIndex] -= Time.deltaTime;
                    return;
                }
                if (turnDice[onlineIndex] != null)
                {
                    logic._jump = true;
                }
                // The AI steers toward the next path tile only before its first tile or once its
                // current tile is done, so a tile dialog in progress holds it in place.
                if (currentTile[onlinePlayerIndex] == null && lastTile[onlinePlayerIndex] == null)
                {
                    logic._movement = AI.instance.MoveTowardsTarget(ai.transform, AI.instance.tilePaths[onlinePlayerIndex][0].transform);
                }
                else if (currentTile[onlinePlayerIndex].done)
                {
                    logic._movement = AI.instance.MoveTowardsTarget(ai.transform, AI.instance.tilePaths[onlinePlayerIndex][0].transform);
                }

                // Reaching within tileWaypointThreshold of the next waypoint pops it, so element 0
                // is always the next target; ComputePath gives at least 26 entries.
                var distToTile = Vector3.Distance(ai.transform.position, AI.instance.tilePaths[onlinePlayerIndex][0].transform.position);
                if (distToTile < tileWaypointThreshold)
                {
                    AI.instance.tilePaths[onlinePlayerIndex].RemoveAt(0);
                }

                aiJumpTimers[onlinePlayerIndex] -= Time.deltaTime;
                if (aiJumpTimers[onlinePlayerIndex] <= 0f)
                {
                    aiJumpTimers[onlinePlayerIndex] = aiJumpTimer;
                    logic._jump = true;
                }
                break;
            case BoardGameState.PLAYER_TURN_END:
                break;
            case BoardGameState.CHOOSING_MINIGAME:
                break;
            case BoardGameState.WAITING_FOR_MINIGAME_READY:
                break;
            case BoardGameState.LOADING_MINIGAME:
                GamesManager.instance.LoadNextGame();
                break;
            case BoardGameState.POST_MINIGAME:
                break;
        }
    }

    /// <summary>
    /// Converts a 1-based place to a label; any other value gives an empty string.
    /// </summary>
    public string GetPlacementString(int place)
    {
        switch (place)
        {
            case 1:
                return "1st";
            case 2:
                return "2nd";
            case 3:
                return "3rd";
            case 4:
                return "4th";
        }

        return string.Empty;
    }

    /// <summary>
    /// Eases each roll number toward a point above its player, moving 25% of the remaining distance
    /// per frame. Scaled players raise it by (scale - 1) × 2; example: scale 1.5 raises it by 1
    /// unit.
    /// </summary>
    public void LateUpdate()
    {
        for (var i = 0; i < numPlayers; i++)
        {
            if (GamesManager.instance.boardGameTurnOrder.Count == 0) continue;
            var oi = GamesManager.instance.boardGameTurnOrder[i];
            if (controllers[oi] != null)
            {
                if (turnDiceUI[oi] != null)
                {
                    Vector3 offset = Vector3.zero;
                    var scale = controllers[oi].transform.localScale.y;
                    if (scale != 1f)
                    {
                        var scaleOffset = ((scale - 1f) * 2f);
                        offset = new Vector3(0f, scaleOffset, 0f);
                    }
                    turnDiceUI[oi].transform.position = Vector3.Lerp(turnDiceUI[oi].transform.position, controllers[oi].transform.position + (Vector3.up * diceSpawnOffset) + offset, 0.25f);
                }
            }
        }
    }

    /// <summary>
    /// Per-frame driver: runs shared upkeep first, then, once loading is over and the game has
    /// started, the cutscene elements, and after the cutscenes the turn state machine.
    /// </summary>
    public override void Update()
    {
        // Nothing runs until the networked player data entity is attached.
        if (!PlayerManager.instance.networkData.entity.isAttached) return;
        base.Update();
        // The global Chronos clock drives input delay, banner and minigame timers; other timers
        // use Time.deltaTime.
        var dt = Chronos.Timekeeper.instance.Clock("Global Time").deltaTime;
        inputDelay -= dt;

        _scoreSFXTimer -= Time.deltaTime;
        HandleDiceSFX();

        // On a fresh start the server gives each of the four slots 1000 starting points once all
        // players are attached. isGameScore is true, so BG_PlayerScoreChanged shows no tile popup.
        if (BoltNetwork.isServer && numAttached == numPlayers && sendInitialScores)
        {
            sendInitialScores = false;
            for (var i = 0; i < 4; i++)
            {
                if (BoltNetwork.isServer)
                {
                    BG_ScoreChange evnt = BG_ScoreChange.Create();
                    evnt.onlineIndex = i;
                    evnt.scoreDelta = 1000;
                    evnt.isGameScore = true;
                    evnt.playSFX = true;
                    evnt.Send();
                }
            }

        }

        // Ending score boards follow the spawn points and face the main camera.
        for (int i = 0; i < winnerScoreUIs.Count; i++)
        {
            if (winnerScoreUIs[i] != null)
            {
                winnerScoreUIs[i].transform.position = spawns[i].transform.position + winnerScoreUIsOffset;
                winnerScoreUIs[i].transform.rotation = Camera.main.transform.rotation;
            }
        }

        // Icon camera for turn slot i follows the player in that slot, placed along the player's
        // forward by iconCameraOffset.z and raised by iconCameraOffset.y; roll numbers hide while
        // a dialog is open. Fire effects follow players by online index.
        for (var i = 0; i < numPlayers; i++)
        {
            if (GamesManager.instance.boardGameTurnOrder.Count == 0) continue;
            var oi = GamesManager.instance.boardGameTurnOrder[i];
            if (controllers[oi] != null)
            {
                playerIconCameras[i].gameObject.transform.position = controllers[oi].transform.position + (controllers[oi].transform.forward * iconCameraOffset.z) + Vector3.up * iconCameraOffset.y;
                playerIconCameras[i].gameObject.transform.LookAt(controllers[oi].transform.position + (Vector3.up * iconCameraOffset.y));

                if (turnDiceUI[oi] != null)
                {
                    Vector3 offset = Vector3.zero;
                    var scale = controllers[oi].transform.localScale.y;
                    if (scale != 1f)
                    {
                        var scaleOffset = ((scale - 1f) * 2f);
                        offset = new Vector3(0f, scaleOffset, 0f);
                    }

                    if (dialogOpen)
                    {
                        turnDiceUI[oi].gameObject.SetActive(false);
                    }
                    else
                    {
                        turnDiceUI[oi].gameObject.SetActive(true);
                    }
                }
            }

            if (controllers[i] != null)
            {
                fireParticles[i].transform.position = controllers[i].transform.position;
            }
        }

        // Applies the fire item's grow and shrink curves to the body and costume pieces; a change
        // of state restarts the curve time. The ragdoll is disabled whenever the scale is not
        // exactly 1.
        for (var i = 0; i < 4; i++)
        {
            if (controllers[i] != null)
            {
                if (_playerTargetScaleState[i] != playerTargetScaleState[i])
                {
                    playerTargetScaleTime[i] = 0f;
                }

                Vector3 targetScale = Vector3.one;
                if (playerTargetScaleState[i] == 1)
                {
                    playerTargetScaleTime[i] += Time.deltaTime;
                    var scale = playerTargetScaleCurveIn.Evaluate(playerTargetScaleTime[i]);
                    targetScale = new Vector3(scale, scale, scale);
                }
                else if (playerTargetScaleState[i] == -1)
                {
                    playerTargetScaleTime[i] += Time.deltaTime;
                    var scale = playerTargerScaleCurveOut.Evaluate(playerTargetScaleTime[i]);
                    targetScale = new Vector3(scale, scale, scale);
                }
                else
                {
                    targetScale = Vector3.one;
                }

                controllers[i].transform.localScale = targetScale;
                CharacterModel cm = controllers[i].GetComponent<CharacterModel>();
                for (int j = 0; j < cm.currentCostume.Count; j++)
                {
                    if (cm.currentCostume[j].costume != null)
                    {
                        cm.currentCostume[j].costume.transform.localScale = targetScale;
                    }
                }

                if (targetScale.x == 1f)
                    controllers[i].GetComponent<NetworkedGooberController>().ragdoll.mode = RootMotion.Dynamics.PuppetMaster.Mode.Active;
                else
                    controllers[i].GetComponent<NetworkedGooberController>().ragdoll.mode = RootMotion.Dynamics.PuppetMaster.Mode.Disabled;
                _playerTargetScaleState[i] = playerTargetScaleState[i];
            }
        }

        // Keeps the rules panel in step with the server's choice of next minigame.
        if (nextGame != PlayerManager.instance.networkData.state.nextGame)
        {
            nextGame = PlayerManager.instance.networkData.state.nextGame;
            if (BG_GameRules.instance != null) BG_GameRules.instance.ChangeRulesUI(nextGame);
        }

        var serverPing = 0f;
        // Clients show the round trip to the server converted to milliseconds; the host has no
        // server connection and shows 0 ms with a host tag.
        if (BoltNetwork.isClient && BoltNetwork.server != null)
        {
            serverPing = (float)(BoltNetwork.server.PingNetwork * 1000.0f);
        }
        ping.text = "Ping: " + Mathf.RoundToInt(serverPing) + "ms";
        if (BoltNetwork.isServer)
        {
            ping.text += " (host)";
        }

        if (TransitionManager.instance.isLoadingLevel)
        {
            return;
        }

        if (!gameStarted)
        {
            return;
        }

        // Elements with id "Empty" are completed on the frame they become active.
        if (BG_CutsceneManager.instance.activeElement != null && BG_CutsceneManager.instance.activeElement.id == "Empty")
        {
            BG_CutsceneManager.instance.activeElement.isDone = true;
        }
        BG_CutsceneManager.instance.DoUpdate();
        if (BG_CutsceneManager.instance.activeElement != null)
        {
            // Intro dice element: on the first frame, dice are shown for players without a roll
            // and rolls that already arrived are displayed at once. Players can jump but not move,
            // and the server makes AI players jump after their random delay. When every player's
            // roll has arrived, the element ends and the turn order is built from the rolls.
            if (BG_CutsceneManager.instance.activeElement.id == "Dice")
            {
                if (!introLoadedDice)
                {
                    introLoadedDice = true;

                    for (var i = 0; i < numPlayers; i++)
                    {
                        if (diceRolls[i] == -1)
                        {
                            introDice[i].gameObject.SetActive(true);
                        }
                        else
                        {
                            usedDiceRoll[i] = true;
                            GameObject t = Instantiate(diceImpactVFX, introDice[i].transform.position, Quaternion.identity);
                            var ui = Instantiate(diceRollUI, introDice[i].transform.position, Quaternion.identity);
                            ui.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = diceRolls[i].ToString();
                            introDice[i].gameObject.SetActive(false);
                            ui.GetComponent<RectTransform>().position = introDice[i].transform.position;
                            DLog.Log("introDiceRot: " + introDice[i].transform.rotation.eulerAngles.ToString());

                            // The number faces the die's rotation turned 90 degrees about the
                            // vertical axis.
                            ui.GetComponentInChildren<TMPro.TextMeshProUGUI>().gameObject.transform.rotation = introDice[i].transform.rotation * Quaternion.AngleAxis(90f, Vector3.up);


                        }
                    }
                }

                for (var i = 0; i < numPlayers; i++)
                {
                    if (controllers[i] != null)
                    {
                        controllers[i].GetComponent<ControllerLogicBase>().enableInput = true;
                        controllers[i].GetComponent<ControllerLogicBase>().enableMovement = false;
                        controllers[i].GetComponent<ControllerLogicBase>().enableJump = true;
                    }

                    if (BoltNetwork.isServer && PlayerManager.instance.players[i].isAI && PlayerManager.instance.players[i].isEnabled && diceRolls[i] == -1)
                    {
                        introDiceAiTimers[i] -= Time.deltaTime;
                        if (introDiceAiTimers[i] <= 0)
                        {
                            controllers[i].GetComponent<ControllerLogicBase>()._jump = true;
                        }
                    }
                }

                var numRec = 0;
                for (var i = 0; i < numPlayers; i++)
                {
                    if (diceRolls[i] != -1)
                    {
                        numRec++;
                        if (!usedDiceRoll[i])
                        {
                            usedDiceRoll[i] = true;
                            GameObject t = Instantiate(diceImpactVFX, introDice[i].transform.position, Quaternion.identity);
                            var ui = Instantiate(diceRollUI, introDice[i].transform.position, Quaternion.identity);
                            ui.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = diceRolls[i].ToString();
                            introDice[i].gameObject.SetActive(false);
                            ui.GetComponent<RectTransform>().position = introDice[i].transform.position;
                            ui.GetComponentInChildren<TMPro.TextMeshProUGUI>().gameObject.transform.rotation = introDice[i].transform.rotation * Quaternion.AngleAxis(90f, Vector3.up);
                        }
                    }
                }

                DLog.Log(string.Format("numRec {0} - num players {1}", numRec, numPlayers));
                if (numRec == numPlayers)
                {
                    BG_CutsceneManager.instance.activeElement.isDone = true;
                    BG_CutsceneManager.instance.activeElement.forceNext = true;

                    DecideOrderAndSetupUI();
                }
            }
            else if (BG_CutsceneManager.instance.activeElement.id == "Intro Waiting")
            {
                // Each local enabled player reports once that the intro is done; the element ends
                // when reports from all numPlayers players have arrived.
                bool allRec = true;
                for (var i = 0; i < numPlayers; i++)
                {
                    if (PlayerManager.instance.players[i].isLocal && PlayerManager.instance.players[i].isEnabled && !sentIntroDone[i])
                    {
                        sentIntroDone[i] = true;
                        BG_IntroDone evnt = BG_IntroDone.Create();
                        evnt.onlineIndex = i;
                        evnt.Send();
                    }
                    if (!recIntroDone[i])
                    {
                        allRec = false;
                    }
                }

                if (allRec)
                {
                    BG_CutsceneManager.instance.activeElement.isDone = true;
                    BG_CutsceneManager.instance.activeElement.forceNext = true;
                }
            }
            else if (BG_CutsceneManager.instance.activeElement.id == "Intro6")
            {
                // The server reloads the board scene once; that load takes Awake's non-first-load
                // path with turn 0 and starts play.
                if (BoltNetwork.isServer)
                {
                    if (!introDoneLoadedScene)
                    {
                        if (!TransitionManager.instance.isLoadingLevel)
                        {
                            introDoneLoadedScene = true;
                            GamesManager.instance.LoadBoardGame();
                        }
                    }
                }
            }
            else if (BG_CutsceneManager.instance.activeElement.id == "End_2")
            {
                // Shows the ending score boards and hides the minigame results.
                minigameResults.gameObject.SetActive(false);
                for (int i = 0; i < 4; i++)
                {
                    if (winnerScoreUIs[i] != null)
                    {
                        winnerScoreUIs[i].gameObject.SetActive(true);
                    }
                }
            }
            else if (BG_CutsceneManager.instance.activeElement.id == "End_3")
            {
                for (int i = 0; i < 4; i++)
                {
                    if (winnerScoreUIs[i] != null)
                    {
                        winnerScoreUIs[i].gameObject.SetActive(false);
                    }
                }

                // Fades the board music out at musicFadeSpeed per second, clamped at 0.
                musicClip.source.volume -= Time.deltaTime * musicFadeSpeed;

                if(musicClip.source.volume <= 0f)
                {
                    musicClip.source.volume = 0f;
                }
            }
            else if (BG_CutsceneManager.instance.activeElement.id == "EndBonus_1")
            {
                // EndBonus_1 to EndBonus_3 show each player's value for one bonus category from
                // bonusTrophyData in place of score and trophies. A random TextScaler start time
                // on first show makes the boards animate out of step.
                for (var i = 0; i < 4; i++)
                {
                    if (winnerScoreUIs[i] == null)
                    {
                        continue;
                    }
                    winnerScoreUIs[i].GetComponent<BG_EndingScores>().bonusTrophyData.text = bonusTrophyData[0][i].ToString();
  
                    if (!winnerScoreUIs[i].GetComponent<BG_EndingScores>().bonusTrophyData.gameObject.activeSelf)
                    {
                        winnerScoreUIs[i].GetComponent<BG_EndingScores>().bonusTrophyData.GetComponent<TextScaler>().time = UnityEngine.Random.Range(0f, 2f);
                    }

                    winnerScoreUIs[i].GetComponent<BG_EndingScores>().bonusTrophyData.gameObject.SetActive(true);

                    winnerScoreUIs[i].GetComponent<BG_EndingScores>().score.transform.parent.gameObject.SetActive(false);
                    winnerScoreUIs[i].GetComponent<BG_EndingScores>().trophies.transform.parent.gameObject.SetActive(false);


                }
            }
            else if (BG_CutsceneManager.instance.activeElement.id == "EndBonus_2")
            {
                for (var i = 0; i < 4; i++)
                {
                    if (winnerScoreUIs[i] == null)
                    {
                        continue;
                    }
                    winnerScoreUIs[i].GetComponent<BG_EndingScores>().bonusTrophyData.text = bonusTrophyData[1][i].ToString();

                    if (!winnerScoreUIs[i].GetComponent<BG_EndingScores>().bonusTrophyData.gameObject.activeSelf)
                    {
                        winnerScoreUIs[i].GetComponent<BG_EndingScores>().bonusTrophyData.GetComponent<TextScaler>().time = UnityEngine.Random.Range(0f, 2f);
                    }

                    winnerScoreUIs[i].GetComponent<BG_EndingScores>().bonusTrophyData.gameObject.SetActive(true);

                    winnerScoreUIs[i].GetComponent<BG_EndingScores>().score.transform.parent.gameObject.SetActive(false);
                    winnerScoreUIs[i].GetComponent<BG_EndingScores>().trophies.transform.parent.gameObject.SetActive(false);
                }
            }
            else if (BG_CutsceneManager.instance.activeElement.id == "EndBonus_3")
            {
                for (var i = 0; i < 4; i++)
                {
                    if (winnerScoreUIs[i] == null)
                    {
                        continue;
                    }
                    winnerScoreUIs[i].GetComponent<BG_EndingScores>().bonusTrophyData.text = bonusTrophyData[2][i].ToString();

                    if (!winnerScoreUIs[i].GetComponent<BG_EndingScores>().bonusTrophyData.gameObject.activeSelf)
                    {
                        winnerScoreUIs[i].GetComponent<BG_EndingScores>().bonusTrophyData.GetComponent<TextScaler>().time = UnityEngine.Random.Range(0f, 2f);
                    }

                    winnerScoreUIs[i].GetComponent<BG_EndingScores>().bonusTrophyData.gameObject.SetActive(true);

                    winnerScoreUIs[i].GetComponent<BG_EndingScores>().score.transform.parent.gameObject.SetActive(false);
                    winnerScoreUIs[i].GetComponent<BG_EndingScores>().trophies.transform.parent.gameObject.SetActive(false);
                }
            }
            else if (BG_CutsceneManager.instance.activeElement.id == "End_4")
            {
                // Final winner element: music muted, fanfare played once, then trophies drop from
                // 10 units above and 4 behind the winner every winnerTrophySpawnDelay seconds.
                // DestroyAfterTime is disabled so they stay.
                musicClip.source.volume = 0f;

                if(!playedVictoryMusic)
                {
                    playedVictoryMusic = true;
                    AudioManager.instance.PlayVictoryFanfareSound(PlayerManager.instance.players[winner].player.transform);
                }

                ShowWinner();

                _winnerTrophySpawnDelay -= Time.deltaTime;
                if (_winnerTrophySpawnDelay <= 0f)
                {
                    if (winnerTrophiesSpawned <= 20)
                    {
                        var trophy = GameObject.Instantiate(trophyPrefab, PlayerManager.instance.players[winner].player.transform.position + new Vector3(0f, 10f, 0f) - PlayerManager.instance.players[winner].player.transform.forward * 4f, UnityEngine.Random.rotation);
                        trophy.GetComponent<DestroyAfterTime>().enabled = false;
                        _winnerTrophySpawnDelay = winnerTrophySpawnDelay;
                        winnerTrophiesSpawned++;
                    }
                }

                for (var i = 0; i < 4; i++)
                {
                    // Only the server's A press leaves the ending, to the menu in single player or
                    // to online character setup otherwise.
                    if (BoltNetwork.isServer && ControllerInput.instance.GetButtonDown("A", i))
                    {
                        if (NetworkManager.instance.isSinglePlayer)
                        {
                            GamesManager.instance.LoadMenuScreen();
                        }
                        else
                        {
                            GamesManager.instance.LoadOnlineCharacterSetup();
                        }
                    }
                }
            }
            else
            {
                //Disable cursor
                for (var i = 0; i < numPlayers; i++)
                {
                    if (controllers[i] != null)
                    {
                        controllers[i].GetComponent<ControllerLogicBase>().enableInput = false;
                        controllers[i].GetComponent<ControllerLogicBase>().enableMovement = false;
                        controllers[i].GetComponent<ControllerLogicBase>().enableJump = false;
                    }
                }
            }
        }

        if (!BG_CutsceneManager.instance.cutscenesDone)
        {
            return;
        }

        // Saves positions every frame; Awake uses them to respawn local players after a minigame.
        for (var i = 0; i < numPlayers; i++)
        {
            if (characters[i] != null && PlayerManager.instance.players[i].isEnabled)
            {
                PlayerManager.instance.players[i].lastCharacterPosition = characters[i].transform.position;
            }
        }

        disableTurnTextTimer -= dt;
        if (disableTurnTextTimer <= 0f)
        {
            turnText.gameObject.SetActive(false);
            playerTurnText.gameObject.SetActive(false);
        }

        //Fix if error
        var boardPlayerTurnIndex = PlayerManager.instance.networkData.state.boardPlayerTurn;
        if (PlayerManager.instance.networkData.state.boardPlayerTurn >= numPlayers)
        {
            boardPlayerTurnIndex = numPlayers - 1;
        }
        var playerTurn = GamesManager.instance.boardGameTurnOrder[boardPlayerTurnIndex];
        if (currentBoardPlayerTurn != -1)
        {
            playerTurn = GamesManager.instance.boardGameTurnOrder[currentBoardPlayerTurn];
        }

        // A roll below -1 means the player kept stepping after the count ran out; after
        // errorEndTurnTimer the local owner or the server explodes the player and ends the turn.
        if (diceRolls[playerTurn] < -1)
        {
            DLog.Log("-------------- Dice Roll < -1");
            if ((PlayerManager.instance.players[playerTurn].isLocal || BoltNetwork.isServer))
            {
                errorEndTurnTimer -= Time.deltaTime;
                if (errorEndTurnTimer <= 0f)
                {
                    SpawnExplosionVFX(PlayerManager.instance.players[playerTurn].player.transform.position);
                    EndTurn();
                    return;
                }
            }
        }

        if (Input.GetKeyDown(KeyCode.C))
        {
            DLog.Log(currentBoardPlayerTurn + " - " + playerTurn);
        }

        ControllerLogicBase logic = null;
        if (controllers[playerTurn] != null)
        {
            logic = controllers[playerTurn].GetComponent<ControllerLogicBase>();
        }

        // With a battle game pending, the board music fades slowly, at 0.05 per second, and the
        // arena music is started once.
        if (GamesManager.instance.boardGamePlayingBattleGame)
        {
            musicClip.source.volume -= Time.deltaTime * 0.05f;
            if (musicClip.source.volume <= 0f)
            {
                musicClip.source.volume = 0f;
            }

            if (!playedBattleMusic)
            {
                AudioManager.instance.CreateMusic(AudioManager.instance.arenaMusic, AudioManager.instance.gameMusicVolume, true);
                playedBattleMusic = true;
            }
        }

        switch (state)
        {
            // Waits here until the server's BG_TurnStart arrives; ReceiveStartTurn then moves
            // every peer to PLAYER_TURN_START for the same slot.
            case BoardGameState.PLAYER_TURN_PRE_START:
                if (BoltNetwork.isServer)
                {
                    int t = boardPlayerTurnIndex;
                    if (!sentTurnStarts[t])
                    {
                        sentTurnStarts[t] = true;
                        BG_TurnStart evnt = BG_TurnStart.Create();
                        evnt.boardTurnIndex = t;
                        evnt.Send();
                    }
                }
                ResetAllTiles();
                break;

            // Runs once per turn because the state switches to PLAYER_TURN immediately. The saved
            // tile is marked activated and done so standing on it is not a step; all players are
            // locked, then the current player may jump but not move until the roll is in.
            case BoardGameState.PLAYER_TURN_START:
                state = BoardGameState.PLAYER_TURN;
                DLog.Log("State::PLAYER_TURN_START");

                var lastTileIndex = GamesManager.instance.boardGameLastTileIndex[playerTurn];
                if (lastTileIndex != -1)
                {
                    DLog.Log(string.Format("Player turn start{0} apply tile settings tName:{1}", playerTurn, allTiles[lastTileIndex].gameObject.name));
                    currentTile[playerTurn] = allTiles[lastTileIndex];
                    currentTile[playerTurn].activated = true;
                    currentTile[playerTurn].done = true;


                    currentTile[playerTurn].SetTileBorder(playerTurn);
                }

                for (var i = 0; i < numPlayers; i++)
                {
                    if (controllers[i] != null)
                    {
                        ControllerLogicBase lg = controllers[i].GetComponent<ControllerLogicBase>();
                        lg.enableInput = false;
                        lg.enableMovement = false;
                        lg.enableJump = false;
                        lg.enableKick = false;
                        lg.enablePunch = false;
                    }
                }

                cameraFollower.target = playerTurn;
                cameraFollower.Snap();

                if (logic != null)
                {
                    logic.enableInput = true;
                    logic.enableJump = true;
                    logic.enableMovement = false;
                }

                for (int i = 0; i < 4; i++)
                {
                    playerIconCameras[i].gameObject.SetActive(false);
                }
                // Only the current player's icon camera stays active.
                playerIconCameras[GetCamIndex(playerTurn)].gameObject.SetActive(true);

                disableTurnTextTimer = 1.2f;
                turnText.gameObject.SetActive(true);
                playerTurnText.gameObject.SetActive(true);
                playerTurnText.text = PlayerManager.instance.players[playerTurn].playerName;
                playerTurnText.color = PlayerManager.instance.colors[PlayerManager.instance.players[playerTurn].PlayerColorIndex].color;
                turnText.text = string.Format("Turn {0}/{1}", GamesManager.instance.boardGameTurn, PlayerManager.instance.networkData.state.boardNumTurns);

                CreateTurnDice(playerTurn);

                // An AI's path is computed once, on its first turn in this scene.
                if (PlayerManager.instance.players[playerTurn].isAI && !computedPaths[playerTurn])
                {
                    computedPaths[playerTurn] = true;
                    ComputePath(playerTurn);
                }
                break;


            case BoardGameState.PLAYER_TURN:
                // Only the local owner of the turn gets the overview toggle, and only a human sees
                // the map hint.
                if (PlayerManager.instance.players[playerTurn].isLocal && PlayerManager.instance.players[playerTurn].isEnabled)
                {
                    var toggleOverview = ControllerInput.instance.GetButtonDown("Y", PlayerManager.instance.GetLocalFromOnline(playerTurn));
                    if (toggleOverview)
                    {
                        cameraFollower.showOverview = !cameraFollower.showOverview;
                    }

                    if (PlayerManager.instance.players[playerTurn].isAI)
                    {
                        showMapUI.gameObject.SetActive(false);
                    }
                    else
                    {
                        showMapUI.gameObject.SetActive(true);
                    }
                }
                else
                {
                    showMapUI.gameObject.SetActive(false);
                }

                // The floating die keeps its own height but follows the player horizontally.
                if (turnDice[playerTurn] != null)
                {
                    ConstantWaveLocal cwl = turnDice[playerTurn].GetComponent<ConstantWaveLocal>();
                    if (logic != null)
                    {
                        cwl.startPos = new Vector3(logic.transform.position.x, cwl.startPos.y, logic.transform.position.z);
                    }
                }

                // On the first frame with a roll, the impact effect and number are shown and the
                // die is removed; on later frames movement and punching are enabled.
                if (diceRolls[playerTurn] != -1)
                {
                    if (!usedDiceRoll[playerTurn])
                    {
                        usedDiceRoll[playerTurn] = true;
                        Instantiate(diceImpactVFX, turnDice[playerTurn].transform.position, Quaternion.identity);
                        turnDiceUI[playerTurn] = Instantiate(diceRollUI, turnDice[playerTurn].transform.position, Quaternion.identity).GetComponentInChildren<TMPro.TextMeshProUGUI>();
                        turnDiceUI[playerTurn].text = diceRolls[playerTurn].ToString();

                        if (turnDice[playerTurn] != null)
                        {
                            GameObject.Destroy(turnDice[playerTurn].gameObject);
                        }
                    }
                    else
                    {
                        if (logic != null)
                        {
                            logic.enableInput = true;
                            logic.enableJump = true;
                            logic.enableMovement = true;
                            logic.enablePunch = true;
                        }
                    }
                }


                // Items can be used only by the local, enabled owner of the turn who holds an item
                // and has not rolled yet. AI players only use item 0 automatically; humans can use
                // items 2 and 3 only on a tile that can hold a trap and has none.
                var itemUsable = true;
                if (PlayerManager.instance.players[playerTurn].isLocal && PlayerManager.instance.players[playerTurn].isEnabled && GamesManager.instance.boardGameHasItem[playerTurn] != -1 && !sentDiceRoll[playerTurn])
                {
                    if (PlayerManager.instance.players[playerTurn].isAI)
                    {
                        itemUsable = false;
                        if (GamesManager.instance.boardGameHasItem[playerTurn] == 0)
                        {
                            itemUsable = true;
                        }
                    }
                    else
                    {
                        itemUsable = true;
                        if (GamesManager.instance.boardGameHasItem[playerTurn] == 2 || GamesManager.instance.boardGameHasItem[playerTurn] == 3)
                        {
                            if (currentTile[playerTurn].canHaveTrap && !currentTile[playerTurn].hasTrap)
                                itemUsable = true;
                            else
                                itemUsable = false;
                        }
                    }
                }
                else
                {
                    itemUsable = false;
                }

                if (itemUsable)
                {
                    var useItem = ControllerInput.instance.GetButtonDown("B", PlayerManager.instance.GetLocalFromOnline(playerTurn));
                    if (PlayerManager.instance.players[playerTurn].isAI)
                    {
                        useItem = true;
                    }
                    // The event may be sent on several frames before it is applied; ReceiveUseItem
                    // ignores it once the held item is cleared to -1.
                    if (useItem)
                    {
                        PlayerUseItem(playerTurn);
                    }
                    if (!useItemUI.gameObject.activeSelf)
                    {
                        useItemUI.gameObject.SetActive(true);
                    }
                }
                else
                {
                    if (useItemUI.gameObject.activeSelf)
                    {
                        useItemUI.gameObject.SetActive(false);
                    }
                }

                // The current tile is updated with the remaining roll; input is locked while the
                // tile is not done. When it is done and no steps remain, the local owner ends the
                // turn and the tile is reset.
                if (currentTile[playerTurn] != null)
                {
                    currentTile[playerTurn].UpdateTile(playerTurn, diceRolls[playerTurn]);

                    if (!currentTile[playerTurn].done)
                    {
                        if (logic != null)
                        {
                            logic.enableInput = false;
                        }
                    }
                    else
                    {
                        if (logic != null)
                        {
                            logic.enableInput = true;
                        }

                        if (diceRolls[playerTurn] == 0)
                        {
                            if (PlayerManager.instance.players[playerTurn].isLocal)
                            {
                                EndTurn();
                            }
                            currentTile[playerTurn].Reset(playerTurn);
                        }
                    }

                }
                break;
            // Cleans up the finished turn, waits for turnEndTimer and for the other players to be
            // back on their tiles, then advances the network turn index.
            case BoardGameState.PLAYER_TURN_END:
                DLog.Log(string.Format("PLAYER_TURN_END {0}", playerTurn));
                DLog.Log("Pre: " + PlayerManager.instance.networkData.state.boardPlayerTurn);

                for (var i = 0; i < 4; i++)
                {
                    item_stolenCoins[i] = false;
                }

                showMapUI.gameObject.SetActive(false);
                useItemUI.gameObject.SetActive(false);
                cameraFollower.showOverview = false;

                if (logic != null)
                {
                    logic.enableInput = false;
                    logic.enableJump = false;
                    logic.enableMovement = false;
                    logic.enableKick = false;
                    logic.enablePunch = false;
                }
                // Only the local owner tells the tile the turn ended, and only when a roll number
                // exists for this turn.
                if (turnDiceUI[playerTurn] != null)
                {
                    if (PlayerManager.instance.players[playerTurn].isLocal && currentTile[playerTurn] != null)
                    {
                        currentTile[playerTurn].EndTurn(playerTurn);
                    }
                    Destroy(turnDiceUI[playerTurn].gameObject);
                }

                turnEndTimer[playerTurn] -= Time.deltaTime;
                var endTurnOnTileCheck = false;
                endTurnOnTileCheck = CheckPlayerPositions(playerTurn);

                // If someone stays off their tile for endTurnOnTileTime seconds, the flagged
                // player is teleported onto their tile and the ragdoll muscles are realigned to
                // the new position.
                if (!endTurnOnTileCheck)
                {
                    endTurnOnTileTime[playerTurn] -= Time.deltaTime;
                    if (endTurnOnTileTime[playerTurn] <= 0f)
                    {
                        endTurnOnTileCheck = true;

                        for (var i = 0; i < 4; i++)
                        {
                            if (!checkedIsOnTile[i] && controllers[i] != null)
                            {
                                controllers[i].transform.position = currentTile[i].transform.position;
                                controllers[i].GetComponent<NetworkedGooberController>().ragdoll.FixMusclePositions();
                            }
                        }
                    }
                }

                // After the last slot (example: four players, slot 3) a minigame is chosen; a
                // pending battle game also goes to minigame selection mid-round; otherwise the
                // next slot's turn begins.
                if (turnEndTimer[playerTurn] <= 0f && endTurnOnTileCheck)
                {
                    if (currentBoardPlayerTurn >= numPlayers - 1)
                    {
                        PlayerManager.instance.networkData.state.boardPlayerTurn++;
                        state = BoardGameState.CHOOSING_MINIGAME;
                    }
                    else
                    {
                        PlayerManager.instance.networkData.state.boardPlayerTurn++;
                        DLog.Log("BoardPlayerTurn changed");
                        if (GamesManager.instance.boardGamePlayingBattleGame)
                        {
                            state = BoardGameState.CHOOSING_MINIGAME;
                        }
                        else
                        {
                            state = BoardGameState.PLAYER_TURN_PRE_START;
                        }
                    }
                }

                DLog.Log("Post: " + PlayerManager.instance.networkData.state.boardPlayerTurn);
                break;
            // Opens the rules panel once and moves on to waiting, adding the battle pot when a
            // battle game is pending.
            case BoardGameState.CHOOSING_MINIGAME:
                DLog.Log(" -- Choosing minigame: isBattle: " + GamesManager.instance.boardGamePlayingBattleGame);
                state = BoardGameState.WAITING_FOR_MINIGAME_READY;
                BG_GameRules.instance.Enable();
                if (GamesManager.instance.boardGamePlayingBattleGame)
                {
                    BG_GameRules.instance.SetBattle(GamesManager.instance.boardGameBattleGamePot);
                }
                break;
            case BoardGameState.WAITING_FOR_MINIGAME_READY:
                // After showMinigameTimer the server sends one event that forces every peer into
                // the ready-up screen.
                if (BoltNetwork.isServer)
                {
                    showMinigameTimer -= dt;
                    if (showMinigameTimer <= 0f)
                    {
                        if (!sentForceShowMinigame)
                        {
                            sentForceShowMinigame = true;
                            BG_ForceShowMinigame evnt = BG_ForceShowMinigame.Create();
                            evnt.Send();
                            DLog.Log("We are the server, so we're sending a ForceShowMinigameEvent");
                        }
                    }
                }
                WaitingForMinigameReady(dt);


                break;
            // LoadNextGame is called on every frame this state lasts, and also from RunAI.
            case BoardGameState.LOADING_MINIGAME:
                GamesManager.instance.LoadNextGame();
                break;
            // After the results have been shown for postMinigameTimer seconds, play continues, but
            // only if a turn slot survived from before the minigame.
            case BoardGameState.POST_MINIGAME:
                postMinigameTimer -= Time.deltaTime;
                if (postMinigameTimer <= 0f)
                {
                    if (currentBoardPlayerTurn != -1)
                    {
                        EndScoreScreen();
                    }
                }
                break;
        }
        // Outside the results state any player can dismiss the results panel with A, and it closes
        // by itself during a turn.
        if (state != BoardGameState.POST_MINIGAME)
        {
            if (minigameResults.gameObject.activeSelf)
            {
                for (var i = 0; i < 4; i++)
                {
                    if (ControllerInput.instance.GetButtonDown("A", i))
                    {
                        minigameResults.gameObject.SetActive(false);
                    }
                }
            }
        }

        if (state == BoardGameState.PLAYER_TURN)
        {
            if (minigameResults.gameObject.activeSelf)
            {
                minigameResults.gameObject.SetActive(false);
            }
        }

        _lastState = state;

        // Local players who are not taking their turn walk back toward their current tile.
        for (var i = 0; i < 4; i++)
        {
            if (PlayerManager.instance.players[i].isLocal && PlayerManager.instance.players[i].isEnabled)
            {
                if (playerTurn == i) continue;
                if (controllers[i] != null && currentTile[i] != null)
                {
                    var rootMotion = controllers[i].GetComponent<NetworkedGooberController>();
                    rootMotion.movement = AI.instance.MoveTowardsTarget(rootMotion.transform, currentTile[i].transform);
                }
            }
        }
    }

    /// <summary>
    /// Puts the peer into ready-up and opens the rules panel unless it is already active.
    /// </summary>
    public override void ReceiveForceShowMinigameEvent()
    {
        base.ReceiveForceShowMinigameEvent();
        DLog.Log("ReceiveForceShowMinigameEvent -- Choosing minigame: isBattle: " + GamesManager.instance.boardGamePlayingBattleGame);
        state = BoardGameState.WAITING_FOR_MINIGAME_READY;
        if (BG_GameRules.instance.active) return;
        BG_GameRules.instance.Enable();
        if (GamesManager.instance.boardGamePlayingBattleGame)
        {
            BG_GameRules.instance.SetBattle(GamesManager.instance.boardGameBattleGamePot);
        }
    }

    /// <summary>
    /// Records the slot whose turn begins and starts that turn on this peer.
    /// </summary>
    public override void ReceiveStartTurn(BG_TurnStart evnt)
    {
        base.ReceiveStartTurn(evnt);
        currentBoardPlayerTurn = evnt.boardTurnIndex;
        state = BoardGameState.PLAYER_TURN_START;
    }

    /// <summary>
    /// Returns true when every player other than the current one with a tile and a controller is
    /// within 1.5 units of that tile. It stops at the first player found off their tile, so only
    /// that player is flagged false in checkedIsOnTile per call.
    /// </summary>
    public bool CheckPlayerPositions(int playerTurn)
    {
        float thresh = 1.5f;
        bool allOnTile = true;
        checkedIsOnTile[0] = true;
        checkedIsOnTile[1] = true;
        checkedIsOnTile[2] = true;
        checkedIsOnTile[3] = true;

        for (var i = 0; i < numPlayers; i++)
        {
            if (currentTile[i] == null) continue;
            if (controllers[i] == null) continue;

            if (playerTurn == i) continue;

            var dist = Vector3.Distance(currentTile[i].transform.position, controllers[i].transform.position);
            if (dist > thresh)
            {
                DLog.Log("WPP::CheckPlayerPositions false, someone isn't on their tile...: " + i + " d: " + dist);
                allOnTile = false;

                checkedIsOnTile[i] = false;

                break;
            }
        }

        return allOnTile;
    }

    /// <summary>
    /// After a battle game the round resumes at the next turn, or goes to the round's minigame if
    /// the battle came from the last slot; after a regular minigame a new round starts.
    /// </summary>
    public void EndScoreScreen()
    {
        minigameResults.gameObject.SetActive(false);

        if (justPlayedBattle)
        {
            DLog.Log("WPP::EndScoreScreen: " + currentBoardPlayerTurn);
            if (currentBoardPlayerTurn >= numPlayers - 1)
            {
                state = BoardGameState.CHOOSING_MINIGAME;
            }
            else
            {
                state = BoardGameState.PLAYER_TURN_PRE_START;
            }
        }
        else
        {
            state = BoardGameState.PLAYER_TURN_PRE_START;
        }
        DLog.Log(state.ToString());
    }

    /// <summary>
    /// Applies one step onto a tile: with the fire item it hits every other player on that tile,
    /// then shifts the current tile into lastTile and spends one point of the roll. Example: a roll
    /// of 3 over tiles A, B, C leaves 2, 1, then 0. At 0 with a done tile the local owner ends the
    /// turn; below 0 the local owner explodes and ends it.
    /// </summary>
    public void ActivateTile(BG_Tile tile, int onlineIndex)
    {
        DLog.Log("WPP::ActivateTile index: " + tile.tileIndex + " -onlineIndex: " + onlineIndex);
        var atLeastOne = -1;
        var lastIndex = -1;
        var numHit = 0;
        if (usingItemThisTurn[onlineIndex] == 4)
        {
            for (var i = 0; i < numPlayers; i++)
            {
                if (i == onlineIndex) continue;
                if (tile.tileIndex == currentTile[i].tileIndex)
                {
                    OnHit(onlineIndex, i);
                    numHit++;
                }
            }
        }
        if (numHit != 0)
        {
            SpawnExplosionVFX(tile.transform.position);
            AudioManager.instance.PlayExplosionSound(transform);
        }

        lastTile[onlineIndex] = currentTile[onlineIndex];
        currentTile[onlineIndex] = tile;

        if (lastTile[onlineIndex] != null)
        {
            lastTile[onlineIndex].Deactivate(onlineIndex, tile.tileIndex);
            lastIndex = lastTile[onlineIndex].tileIndex;
        }

        diceRolls[onlineIndex] -= 1;

        if (BoltNetwork.isServer)
        {
            GamesManager.instance.bgsTilesMoved[onlineIndex]++;
        }

        if (currentTile[onlineIndex] != null)
        {
            // The new tile receives the remaining steps, and the AI jump timer restarts after each
            // step.
            currentTile[onlineIndex].Activate(onlineIndex, diceRolls[onlineIndex]);
            aiJumpTimers[onlineIndex] = aiJumpTimer;
            atLeastOne = currentTile[onlineIndex].tileIndex;
        }

        if (turnDiceUI[onlineIndex] != null)
        {
            turnDiceUI[onlineIndex].text = diceRolls[onlineIndex].ToString();
        }
        if (diceRolls[onlineIndex] == 0 && currentTile[onlineIndex].done)
        {
            currentTile[onlineIndex].Reset(onlineIndex);
            if (PlayerManager.instance.players[onlineIndex].isLocal)
            {
                EndTurn();
            }
        }
        DLog.Log("WPP::ActivateTile dice roll is now" + diceRolls[onlineIndex]);
        if (diceRolls[onlineIndex] < 0)
        {
            if (PlayerManager.instance.players[onlineIndex].isLocal)
            {
                SpawnExplosionVFX(PlayerManager.instance.players[onlineIndex].player.transform.position);
                EndTurn();
                return;
            }
        }

    }

    /// <summary>
    /// Empty override, so BG_TileEvent has no effect in this scene and the base handler is not
    /// called.
    /// </summary>
    public override void RecieveTileEvent(BG_TileEvent evnt)
    {
    }

    /// <summary>
    /// Picks a random goal tile, floods weights backward from it through prevTiles, then walks
    /// forward greedily to the lowest-weight neighbour until the goal or 26 entries. i2 counts
    /// every tile taken from the queue, so a weight is dequeue position times pathfindingModifier,
    /// not hop count; the goal gets 0 and tiles never reached keep 999999.
    /// </summary>
    public void ComputePath(int onlineIndex)
    {
        for (var i = 0; i < allTiles.Count; i++)
        {
            allTiles[i].pathfindingWeight = 999999f;
        }

        AI.instance.goalTile[onlineIndex] = allTiles[UnityEngine.Random.Range(0, allTiles.Count)];

        var sortQueue = new List<BG_Tile>();
        sortQueue.Add(AI.instance.goalTile[onlineIndex]);

        var i2 = 0f;
        while (sortQueue.Count > 0)
        {
            var count = i2 * sortQueue[0].pathfindingModifier;
            // A tile is expanded again only when it is reached with a lower weight than before.
            if (sortQueue[0].pathfindingWeight > count)
            {
                sortQueue[0].pathfindingWeight = i2 * sortQueue[0].pathfindingModifier;
                for (var j = 0; j < sortQueue[0].prevTiles.Count; j++)
                {
                    sortQueue.Add(sortQueue[0].prevTiles[j]);
                }
            }
            i2++;
            sortQueue.RemoveAt(0);
        }

        BG_Tile tile = null;
        if (currentTile[onlineIndex] != null)
        {
            tile = currentTile[onlineIndex];
        }
        else
        {
            tile = firstTile;
        }

        AI.instance.tilePaths[onlineIndex] = new List<BG_Tile>();
        AI.instance.tilePaths[onlineIndex].Add(tile);

        // The walk stops at 26 entries: the start tile plus up to 25 steps.
        var maxTil = 25;
        var tempTile = tile;
        while (AI.instance.tilePaths[onlineIndex].Count <= maxTil)
        {
            var next = GetNextTile(tempTile);

            AI.instance.tilePaths[onlineIndex].Add(next);

            tempTile = next;
            if (next.pathfindingWeight == 0f)
            {
                break;
            }
        }


        DLog.Log(string.Format("WPP::Pathing complete.  Length: {0}", AI.instance.tilePaths[onlineIndex].Count));

        // A path that reached the goal early is extended with random next tiles until it has 26
        // entries, so the AI always has waypoints left.
        if (AI.instance.tilePaths[onlineIndex].Count < 25)
        {
            while (AI.instance.tilePaths[onlineIndex].Count <= 25)
            {
                var roll = UnityEngine.Random.Range(0, AI.instance.tilePaths[onlineIndex][AI.instance.tilePaths[onlineIndex].Count - 1].nextTiles.Count);

                var extension = AI.instance.tilePaths[onlineIndex][AI.instance.tilePaths[onlineIndex].Count - 1].nextTiles[roll];
                AI.instance.tilePaths[onlineIndex].Add(extension);
            }
        }
    }

    /// <summary>
    /// Returns the neighbour with the lowest pathfindingWeight; a single neighbour is returned
    /// directly, and on equal weights the earlier entry wins.
    /// </summary>
    public BG_Tile GetNextTile(BG_Tile t)
    {
        var lowestIndex = 0;
        if (t.nextTiles.Count == 1) return t.nextTiles[0];
        for (var i = 0; i < t.nextTiles.Count; i++)
        {
            if (i == lowestIndex) continue;
            if (t.nextTiles[i].pathfindingWeight < t.nextTiles[lowestIndex].pathfindingWeight)
            {
                lowestIndex = i;
            }
        }
        return t.nextTiles[lowestIndex];
    }

    /// <summary>
    /// Draws each AI's path in its player colour, raising player j's line by 2 × j units so
    /// overlapping paths stay apart.
    /// </summary>
    public void OnDrawGizmos()
    {
        if (AI.instance != null)
        {
            for (var j = 0; j < 4; j++)
            {
                if (AI.instance.tilePaths != null && AI.instance.tilePaths[j] != null)
                {
                    Gizmos.color = PlayerManager.instance.players[j].playerColor;
                    for (var i = 0; i < AI.instance.tilePaths[j].Count; i++)
                    {
                        var offset = new Vector3(0f, j * 2f, 0f);
                        var currentPos = AI.instance.tilePaths[j][i].transform.position + offset;
                        if (AI.instance.tilePaths[j].WithinRange(i + 1))
                        {
                            Gizmos.DrawLine(currentPos, AI.instance.tilePaths[j][i + 1].transform.position + offset);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The server updates the networked trophy count, while every peer updates its local count,
    /// icon popup and effects, and drops a trophy 5 units above the player.
    /// </summary>
    public override void ReceiveTrophyEvent(int onlineIndex)
    {
        if (BoltNetwork.isServer)
        {
            PlayerManager.instance.networkData.state.boardPlayerTrophies[onlineIndex]++;
        }

        playerIcons[GetCamIndex(onlineIndex)].DoTrophyPopup(1);
        GamesManager.instance.boardGameTrophies[onlineIndex]++;

        var pos = controllers[onlineIndex].transform.position;
        SpawnConfettiVFX(pos, false);
        SpawnSmokeVFX(pos);

        var trophy = GameObject.Instantiate(trophyPrefab, pos + new Vector3(0f, 5f, 0f), Quaternion.identity);
        AudioManager.instance.PlayPlacedTrophy(controllers[onlineIndex].transform);
    }

    /// <summary>
    /// Sends a use request for the held item; items 2 and 3 are sent only on a tile that can hold a
    /// trap and has none. Any other item id sends nothing.
    /// </summary>
    public void PlayerUseItem(int onlineIndex)
    {
        switch (GamesManager.instance.boardGameHasItem[onlineIndex])
        {
            case 0:
                //powerup
                BG_UseItem evnt = BG_UseItem.Create();
                evnt.onlineIndex = onlineIndex;
                evnt.itemID = GamesManager.instance.boardGameHasItem[onlineIndex];
                evnt.Send();
                break;
            case 1:
                //powerdown
                BG_UseItem evnt2 = BG_UseItem.Create();
                evnt2.onlineIndex = onlineIndex;
                evnt2.itemID = GamesManager.instance.boardGameHasItem[onlineIndex];
                evnt2.Send();
                break;
            case 2:
                //bomb
                if (currentTile[onlineIndex].canHaveTrap && !currentTile[onlineIndex].hasTrap)
                {
                    BG_UseItem evnt3 = BG_UseItem.Create();
                    evnt3.onlineIndex = onlineIndex;
                    evnt3.itemID = GamesManager.instance.boardGameHasItem[onlineIndex];
                    evnt3.Send();
                }
                break;
            case 3:
                if (currentTile[onlineIndex].canHaveTrap && !currentTile[onlineIndex].hasTrap)
                {
                    BG_UseItem evnt3 = BG_UseItem.Create();
                    evnt3.onlineIndex = onlineIndex;
                    evnt3.itemID = GamesManager.instance.boardGameHasItem[onlineIndex];
                    evnt3.Send();
                }
                break;
            case 4:
                BG_UseItem fire = BG_UseItem.Create();
                fire.onlineIndex = onlineIndex;
                fire.itemID = GamesManager.instance.boardGameHasItem[onlineIndex];
                fire.Send();
                break;
        }
    }

    /// <summary>
    /// Applies an item on every peer. The held item is cleared before the effect, so later
    /// duplicates are ignored and the item is spent even if the effect's own checks fail. The
    /// powerup and powerdown change the die and set usingItem, which later shapes the roll range.
    /// </summary>
    public override void ReceiveUseItem(BG_UseItem evnt)
    {
        base.ReceiveUseItem(evnt);

        if (!controllers.WithinRange(evnt.onlineIndex)) return;

        if (GamesManager.instance.boardGameHasItem[evnt.onlineIndex] != -1)
        {
            GamesManager.instance.boardGameHasItem[evnt.onlineIndex] = -1;
            switch (evnt.itemID)
            {
                case 0:
                    //powerup
                    if (turnDice[evnt.onlineIndex] != null)
                    {
                        turnDice[evnt.onlineIndex].GetComponent<Renderer>().material = doubleDiceMat;
                        turnDice[evnt.onlineIndex].transform.localScale = turnDice[evnt.onlineIndex].transform.localScale * 1.5f;

                        SpawnConfettiVFX(turnDice[evnt.onlineIndex].transform.position, true);

                        usingItem[evnt.onlineIndex] = evnt.itemID;
                    }
                    break;
                case 1:
                    //powerdown
                    if (turnDice[evnt.onlineIndex] != null)
                    {
                        turnDice[evnt.onlineIndex].GetComponent<Renderer>().material = halfDiceMat;
                        turnDice[evnt.onlineIndex].transform.localScale = turnDice[evnt.onlineIndex].transform.localScale * 0.7f;
                        SpawnConfettiVFX(turnDice[evnt.onlineIndex].transform.position, true);

                        usingItem[evnt.onlineIndex] = evnt.itemID;
                    }
                    break;
                case 2:
                    //bomb
                    if (!currentTile[evnt.onlineIndex].hasTrap && currentTile[evnt.onlineIndex].canHaveTrap)
                    {
                        currentTile[evnt.onlineIndex].PlaceTrap(TrapType.BOMB, evnt.onlineIndex);
                        SpawnSmokeVFX(currentTile[evnt.onlineIndex].transform.position + Vector3.up * 0.5f);
                        SpawnExplosionVFX(currentTile[evnt.onlineIndex].transform.position);
                        AudioManager.instance.PlayExplosionSound(transform);
                    }
                    break;
                case 3:
                    if (!currentTile[evnt.onlineIndex].hasTrap && currentTile[evnt.onlineIndex].canHaveTrap)
                    {
                        currentTile[evnt.onlineIndex].ChangeTileType(TileType.BATTLE);
                        SpawnSmokeVFX(currentTile[evnt.onlineIndex].transform.position + Vector3.up * 0.5f);
                        SpawnConfettiVFX(currentTile[evnt.onlineIndex].transform.position, true);
                    }
                    break;
                // The fire item grows the player, shows flames and marks the turn with 4;
                // ReceiveEndTurn shrinks the player and hides the flames.
                case 4:
                    AudioManager.instance.PlayFWAPAPAPAPOW(currentTile[evnt.onlineIndex].transform);
                    playerTargetScaleState[evnt.onlineIndex] = 1;
                    fireParticles[evnt.onlineIndex].gameObject.SetActive(true);
                    usingItemThisTurn[evnt.onlineIndex] = 4;
                    SpawnSmokeVFX(currentTile[evnt.onlineIndex].transform.position + Vector3.up * 0.5f);
                    break;
            }

        }
    }

    /// <summary>
    /// Plays purchase feedback for the buyer; only the server counts the purchase in the stats.
    /// </summary>
    public override void ReceiveBuyItem(BG_BuyItem evnt)
    {
        base.ReceiveBuyItem(evnt);

        if (!controllers.WithinRange(evnt.onlineIndex)) return;

        SpawnConfettiVFX(controllers[evnt.onlineIndex].transform.position, false);
        AudioManager.instance.PlayBuyItem(controllers[evnt.onlineIndex].transform);
        if (BoltNetwork.isServer)
        {
            GamesManager.instance.bgsItemsBought[evnt.onlineIndex]++;
        }
    }

    /// <summary>
    /// Reuses the dice impact prefab as confetti; disabling its PlaySFX component mutes it.
    /// </summary>
    public override void SpawnConfettiVFX(Vector3 position, bool sound = true)
    {
        var vfx = Instantiate(diceImpactVFX, position, Quaternion.identity);
        if (!sound)
        {
            vfx.GetComponent<PlaySFX>().enabled = false;
        }
    }

    public override void SpawnSmokeVFX(Vector3 position)
    {
        var vfx = Instantiate(spawnVFX, position, Quaternion.identity);
    }

    public override void SpawnExplosionVFX(Vector3 position)
    {
        var vfx = Instantiate(explosionVFX, position, Quaternion.identity);
    }

    /// <summary>
    /// Adds the base score change, then shows a popup on the player's icon when the player has a
    /// valid turn slot.
    /// </summary>
    public override void AddBGScore(int onlineIndex, int score)
    {
        base.AddBGScore(onlineIndex, score);
        var camIndex = GetCamIndex(onlineIndex);
        if (playerIcons.WithinRange(camIndex))
        {
            if (playerIcons[camIndex] != null)
            {
                playerIcons[GetCamIndex(onlineIndex)].DoPointsPopup(score);
            }
        }
    }

    /// <summary>
    /// Tile score changes (isGameScore false) get a floating popup and, at most once per
    /// scoreSFXTimer, a gain or loss sound; game score changes only update the score.
    /// </summary>
    public override void BG_PlayerScoreChanged(BG_ScoreChange evnt)
    {
        AddBGScore(evnt.onlineIndex, evnt.scoreDelta);

        if (!evnt.isGameScore)
        {
            var t = Instantiate(tilePopupVFXPrefab);
            t.transform.position = controllers[evnt.onlineIndex].transform.position + new Vector3(0f, diceSpawnOffset, 0f);
            t.GetComponent<TilePopup>().Setup(evnt.scoreDelta);

            if (evnt.playSFX)
            {
                if (_scoreSFXTimer <= 0f)
                {
                    _scoreSFXTimer = scoreSFXTimer;
                    if (evnt.scoreDelta >= 0)
                    {
                        AudioManager.instance.PlayUIGetPoints2D(transform, getScoreSFXMod);
                    }
                    else
                    {
                        AudioManager.instance.PlayUILosePoints2D(transform, getScoreSFXMod);
                    }
                }
            }
        }
    }

    /// <summary>
    /// One turn die per player per scene instance, placed diceSpawnOffset above the player and
    /// turned -90 degrees about the vertical axis.
    /// </summary>
    private void CreateTurnDice(int onlineIndex)
    {
        if (!createdTurnDice[onlineIndex])
        {
            createdTurnDice[onlineIndex] = true;
            turnDice[onlineIndex] = GameObject.Instantiate(dicePrefab, controllers[onlineIndex].transform.position + new Vector3(0f, diceSpawnOffset, 0f), Quaternion.identity * Quaternion.AngleAxis(-90f, Vector3.up));
        }
    }

    /// <summary>
    /// Sends the end of the current slot's turn with the pending battle flag and the pot from
    /// TileDialog; it reads boardGameTurnOrder[currentBoardPlayerTurn], so a turn must have
    /// started.
    /// </summary>
    public void EndTurn()
    {
        DLog.Log("WPP::EndTurn() - " + PlayerManager.instance.networkData.state.boardPlayerTurn);
        BG_EndTurn evnt = BG_EndTurn.Create();
        evnt.onlineIndex = GamesManager.instance.boardGameTurnOrder[currentBoardPlayerTurn];
        evnt.battleGamePot = TileDialog.battleGamePot;
        evnt.playBattleGame = GamesManager.instance.boardGamePlayingBattleGame;

        evnt.Send();
    }

    /// <summary>
    /// Appends players to the turn order by roll from 10 down to 0, ties going to the lower online
    /// index. Example: rolls 4, 9, 4, 7 give the order 1, 3, 0, 2. Intro rolls come from
    /// Random.Range(1, 11), which is 1 to 10.
    /// </summary>
    public void DecideOrderAndSetupUI()
    {
        DLog.Log("WillysPizzaParty::DecideORderAndSetupUI:: Order: ");
        for (var i = 10; i >= 0; i--)
        {
            for (var o = 0; o < numPlayers; o++)
            {
                if (diceRolls[o] == i)
                {
                    GamesManager.instance.boardGameTurnOrder.Add(o);
                    DLog.Log(string.Format("Player {0}", o));
                }
            }
        }
        SetupUI();
    }

    /// <summary>
    /// Shows one icon per turn slot, then toggles the layout group off and on to force the row to
    /// lay out again.
    /// </summary>
    public void SetupUI()
    {
        for (var i = 0; i < GamesManager.instance.boardGameTurnOrder.Count; i++)
        {
            playerIcons[i].gameObject.transform.parent.gameObject.SetActive(true);
            playerIcons[i].Setup(GamesManager.instance.boardGameTurnOrder[i]);
        }

        var l = playerIcons[0].gameObject.transform.parent.parent.gameObject.GetComponent<HorizontalLayoutGroup>();
        l.enabled = false;
        l.enabled = true;
        for (var i = 0; i < numPlayers; i++)
        {
            playerIconCameras[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// AI players send ready every frame until flagged ready. A local player toggles ready by
    /// pressing A and holding it past readyThreshold; the toggle clears canToggle, so holding on
    /// does not toggle again until A is released and pressed. All numPlayers players ready moves
    /// the state to LOADING_MINIGAME.
    /// </summary>
    public void WaitingForMinigameReady(float dt)
    {
        bool allReady = true;
        for (var i = 0; i < numPlayers; i++)
        {
            if (PlayerManager.instance.players[i].isAI && PlayerManager.instance.players[i].isEnabled && !PlayerManager.instance.players[i].isReady)
            {
                SendAIReadyEvent(i);
            }
            if (PlayerManager.instance.players[i].isLocal)
            {
                var p = ControllerInput.instance.GetButtonDown("A", PlayerManager.instance.players[i].localPlayer);
                if (p)
                {
                    canToggle[i] = true;
                }

                var hold = ControllerInput.instance.GetButton("A", PlayerManager.instance.players[i].localPlayer);
                if (hold)
                {
                    holdTimers[i] += dt;
                }
                else
                {
                    holdTimers[i] = 0f;
                    canToggle[i] = false;
                }

                if (holdTimers[i] > readyThreshold && canToggle[i])
                {
                    holdTimers[i] = 0f;
                    canToggle[i] = false;
                    SendReadyEvent(PlayerManager.instance.players[i].localPlayer);
                }
            }

            if (PlayerManager.instance.networkData.state.playerData[i].ready == false)
            {
                allReady = false;
            }
        }

        if (allReady)
        {
            state = BoardGameState.LOADING_MINIGAME;
        }
    }

    /// <summary>
    /// Maps the local controller to its online index, ignores -1, and sends the opposite of the
    /// player's current ready state.
    /// </summary>
    private void SendReadyEvent(int localIndex)
    {
        var onlineIndex = PlayerManager.instance.localToOnline[localIndex];
        if (onlineIndex == -1) return;

        if (PlayerManager.instance.players[onlineIndex].isReady)
        {
            InitializePlayerDataUnready evnt = InitializePlayerDataUnready.Create();
            evnt.onlineIndex = onlineIndex;
            evnt.Send();
        }
        else
        {
            InitializePlayerDataReady evnt = InitializePlayerDataReady.Create();
            evnt.onlineIndex = onlineIndex;
            evnt.Send();
        }
    }

    /// <summary>
    /// The argument goes straight into onlineIndex; WaitingForMinigameReady passes the player's
    /// online index.
    /// </summary>
    private void SendAIReadyEvent(int localIndex)
    {
        InitializePlayerDataReady evnt = InitializePlayerDataReady.Create();
        evnt.onlineIndex = localIndex;
        evnt.Send();
    }

    public override void ActivateCutscene()
    {
        base.ActivateCutscene();
    }

    /// <summary>
    /// Only a fire-item holder steals, and only once per punchee per turn: up to 2500 points move
    /// from punchee to puncher. Example: a punchee with 1800 loses all 1800. The server alone
    /// receives the steal record.
    /// </summary>
    public void OnHit(int puncher, int punchee)
    {
        DLog.Log(string.Format("OnHit::Puncher{0} - Punchee{1}", puncher, punchee));

        if (usingItemThisTurn[puncher] == 4 && !item_stolenCoins[punchee])
        {
            item_stolenCoins[punchee] = true;
            var score = Mathf.Min(2500, GameManagerBase.instance.GetPlayerBGScore(punchee));
            BG_ScoreChange evnt = BG_ScoreChange.Create();
            evnt.onlineIndex = puncher;
            evnt.scoreDelta = score;
            evnt.isGameScore = true;
            evnt.playSFX = true;
            evnt.Send();

            BG_StealCoins evnt2 = BG_StealCoins.Create(GlobalTargets.OnlyServer);
            evnt2.onlineIndex = puncher;
            evnt2.delta = score;
            evnt2.Send();

            BG_ScoreChange evnt3 = BG_ScoreChange.Create();
            evnt3.onlineIndex = punchee;
            evnt3.scoreDelta = -score;
            evnt3.isGameScore = true;
            evnt3.playSFX = true;
            evnt3.Send();
        }
    }

    public override void ProcessCollisionEnter(GameObject caller, Collision other, string id)
    {
        base.ProcessCollisionEnter(caller, other, id);

        // Intro die hit: the local owner rolls 1 to 10.
        if (id == "Dice")
        {
            DLog.Log(other.gameObject.name);
            var gooberCallbacks = other.gameObject.GetComponent<INetworkedGooberCallbacks>();
            if (gooberCallbacks != null)
            {
                var onlineIndex = gooberCallbacks.GetOnlineIndex();
                if (PlayerManager.instance.players[onlineIndex].isLocal)
                {
                    var nextRoll = UnityEngine.Random.Range(1, 11);
                    SendDiceRollEvent(onlineIndex, nextRoll);
                }
            }
        }

        // Turn die hit: only the local owner of the current slot rolls. Normal is 1–10; the
        // powerup gives 2–20 with 25% chance and otherwise 10–20; the powerdown gives 1–3.
        if (id == "DiceTurn")
        {
            DLog.Log(other.gameObject.name);
            var gooberCallbacks = other.gameObject.GetComponent<INetworkedGooberCallbacks>();
            if (gooberCallbacks != null)
            {
                var onlineIndex = gooberCallbacks.GetOnlineIndex();
                DLog.Log("Hit turn dice collision");
                if (!GamesManager.instance.boardGameTurnOrder.WithinRange(currentBoardPlayerTurn)) return;
                if (PlayerManager.instance.players[onlineIndex].isLocal && GamesManager.instance.boardGameTurnOrder[currentBoardPlayerTurn] == onlineIndex)
                {
                    var nextRoll = UnityEngine.Random.Range(1, 11);
                    if (usingItem[onlineIndex] == 0)
                    {
                        if (UnityEngine.Random.value < 0.25f)
                            nextRoll = UnityEngine.Random.Range(2, 21);
                        else
                            nextRoll = UnityEngine.Random.Range(10, 21);
                    }
                    if (usingItem[onlineIndex] == 1)
                    {
                        nextRoll = UnityEngine.Random.Range(1, 4);
                    }
                    SendDiceRollEvent(onlineIndex, nextRoll);
                }
            }
        }

    }

    public override void ProcessTriggerStay(GameObject caller, Collider other, string id)
    {
        base.ProcessTriggerStay(caller, other, id);

        // A player inside a tile trigger counts as a step only on their own turn, only on a tile
        // other than the current one, and not on the tile they stood on at load time; after the
        // first step that start-tile block is cleared.
        if (id == "BG_Tile")
        {
            var gooberCallbacks = other.gameObject.GetComponent<INetworkedGooberCallbacks>();
            if (gooberCallbacks != null)
            {
                DLog.Log("PTS: cBPT: " + currentBoardPlayerTurn);
                var onlineIndex = gooberCallbacks.GetOnlineIndex();

                if (currentBoardPlayerTurn >= numPlayers)
                {
                    DLog.Log("BGTile Error: 1: " + PlayerManager.instance.networkData.state.boardPlayerTurn + " : " + numPlayers);
                    return;
                }

                if (!GamesManager.instance.boardGameTurnOrder.WithinRange(currentBoardPlayerTurn))
                {
                    DLog.Log("BGTile Error: 2: " + currentBoardPlayerTurn);
                    return;
                }

                if (onlineIndex != GamesManager.instance.boardGameTurnOrder[currentBoardPlayerTurn])
                {
                    DLog.Log("BGTile Error: 3: The player colliding with tile is not his turn " + onlineIndex + " :  + cbpt: " + currentBoardPlayerTurn + " : " + GamesManager.instance.boardGameTurnOrder[currentBoardPlayerTurn]);
                    return;
                }

                if (currentTile[onlineIndex] == null || currentTile[onlineIndex].gameObject != caller)
                {
                    var t = caller.gameObject.GetComponent<BG_Tile>();
                    var tindex = t.tileIndex;
                    if (tindex != lastTurnTileIndex[onlineIndex])
                    {
                        ActivateTile(t, onlineIndex);
                        lastTurnTileIndex[onlineIndex] = -1;
                    }
                }
                else
                {
                    DLog.Log("BGTile Error: 4: currentTile != null or currentTile == caller");
                }
            }
            else
            {
                DLog.Log("BGTile Error: 5: We're colliding with something tagged PlayerController but couldn't find INGC; g == null");
            }
        }
    }

    /// <summary>
    /// Only the first roll per player is sent; later calls are ignored.
    /// </summary>
    public void SendDiceRollEvent(int onlineIndex, int roll)
    {
        if (!sentDiceRoll.WithinRange(onlineIndex)) return;
        if (!sentDiceRoll[onlineIndex])
        {
            sentDiceRoll[onlineIndex] = true;
            BG_DiceRoll evnt = BG_DiceRoll.Create();

            evnt.onlineIndex = onlineIndex;
            evnt.roll = roll;
            evnt.Send();
        }
    }

    /// <summary>
    /// Stores the roll for that player; out-of-range indices are ignored.
    /// </summary>
    public override void ReceiveDiceRoll(BG_DiceRoll evnt)
    {
        DLog.Log("Recieved Dice roll " + evnt.roll + " : oi: " + evnt.onlineIndex);
        if (!diceRolls.WithinRange(evnt.onlineIndex)) return;
        diceRolls[evnt.onlineIndex] = evnt.roll;
    }

    /// <summary>
    /// Ends a turn on every peer: closes tile dialogs, resets tiles, shrinks a fire-item player and
    /// hides the flames. For a battle game each enabled player pays min(score, pot) into the pot.
    /// Example: pot 500 with scores 800, 300, 1200 collects 500 + 300 + 500 = 1300; without a
    /// battle the pot becomes 0.
    /// </summary>
    public override void ReceiveEndTurn(BG_EndTurn evnt)
    {
        if (!fireParticles.WithinRange(evnt.onlineIndex)) return;

        errorEndTurnTimer = 5f;

        for (var i = 0; i < currentTile.Count; i++)
        {
            if (currentTile[i] != null)
            {
                currentTile[i].canShowDialog = false;
                if (currentTile[i].dialog != null)
                {
                    currentTile[i].dialog.gameObject.SetActive(false);
                }
            }
        }
        ResetAllTiles();

        if (playerTargetScaleState[evnt.onlineIndex] == 1)
        {
            playerTargetScaleState[evnt.onlineIndex] = -1;
        }
        fireParticles[evnt.onlineIndex].gameObject.SetActive(false);

        DLog.Log(string.Format("WPP::RecEndTurn: battle {0} pot {1}", evnt.playBattleGame, evnt.battleGamePot));
        GamesManager.instance.boardGamePlayingBattleGame = evnt.playBattleGame;
        GamesManager.instance.boardGameBattleGamePot = evnt.battleGamePot;
        var pot = 0;
        if (evnt.playBattleGame)
        {
            for (var i = 0; i < 4; i++)
            {
                if (PlayerManager.instance.players[i].isEnabled)
                {
                    var s = GetScoreMin(i, evnt.battleGamePot);
                    if (_scoreSFXTimer <= 0f)
                    {
                        _scoreSFXTimer = scoreSFXTimer;
                        AudioManager.instance.PlayUILosePoints2D(transform, getScoreSFXMod);
                    }
                    AddBGScore(i, -s);

                    pot += s;
                }
            }

        }

        GamesManager.instance.boardGameBattleGamePot = pot;
        state = BoardGameState.PLAYER_TURN_END;
    }

    /// <summary>
    /// Caps a charge at the player's current board score so nobody pays more than they have.
    /// </summary>
    public int GetScoreMin(int onlineIndex, int score)
    {
        var total = GetPlayerBGScore(onlineIndex);
        return Mathf.Min(total, score);
    }

    public override void ReceiveIntroDone(BG_IntroDone evnt)
    {
        base.ReceiveIntroDone(evnt);
        if (!recIntroDone.WithinRange(evnt.onlineIndex)) return;
        recIntroDone[evnt.onlineIndex] = true;
    }

    /// <summary>
    /// Sends a random roll for a dropped player, which counts only if no roll was sent yet, so
    /// waiting on rolls can finish. If it was their turn, the turn ends once and their die is
    /// removed.
    /// </summary>
    public override void PlayerDisconnected(int onlineIndex)
    {
        base.PlayerDisconnected(onlineIndex);
        SendDiceRollEvent(onlineIndex, UnityEngine.Random.Range(1, 11));

        if (!GamesManager.instance.boardGameTurnOrder.WithinRange(currentBoardPlayerTurn)) return;
        if (onlineIndex == GamesManager.instance.boardGameTurnOrder[currentBoardPlayerTurn])
        {
            if (!sendEndTurn[onlineIndex])
            {
                sendEndTurn[onlineIndex] = true;
                if (currentTile[onlineIndex] != null)
                {
                    currentTile[onlineIndex].Reset(onlineIndex);
                }
                EndTurn();
            }
            if (turnDice[onlineIndex] != null)
                Destroy(turnDice[onlineIndex]);
        }
    }

    /// <summary>
    /// Gives the buyer a pizza unless they already carry one, then moves one item from this tile's
    /// count to the next tile's count. Example: counts 1 and 0 become 0 and 1. Unknown tile keys or
    /// index are ignored.
    /// </summary>
    public void ReceiveBuyPizza(BG_BuyPizza evnt)
    {
        DLog.Log("Wpp::RecBuyPizza: thisTile: " + evnt.tileIndex + " - nextTile: " + evnt.nextTileIndex);
        if (!controllers.WithinRange(evnt.onlineIndex)) return;
        if (!GamesManager.instance.boardGameTileItems.ContainsKey(evnt.tileIndex) || !GamesManager.instance.boardGameTileItems.ContainsKey(evnt.nextTileIndex)) return;
        if (GamesManager.instance.boardGameHasObject[evnt.onlineIndex])
        {
            return;
        }

        GamesManager.instance.boardGameHasObject[evnt.onlineIndex] = true;
        AudioManager.instance.PlayBuyItem(controllers[evnt.onlineIndex].transform);
        SpawnPizza(evnt.onlineIndex, true);

        GamesManager.instance.boardGameTileItems[evnt.tileIndex]--;
        GamesManager.instance.boardGameTileItems[evnt.nextTileIndex]++;
    }

    /// <summary>
    /// Attaches the pizza to the character model's root bone at its local origin; ignoreSound true
    /// mutes the confetti.
    /// </summary>
    public void SpawnPizza(int onlineIndex, bool ignoreSound = false)
    {
        DLog.Log("WPP::SpawnPizza");
        if (controllers[onlineIndex] != null)
        {
            var vfx = Instantiate(spawnVFX, controllers[onlineIndex].transform.position, Quaternion.identity);
            var pizza = Instantiate(pizzaPrefab, controllers[onlineIndex].GetComponent<NetworkedGooberController>().model.rootBone, false);
            pizza.transform.localPosition = Vector3.zero;
            pizzas[onlineIndex] = pizza;
            SpawnConfettiVFX(controllers[onlineIndex].transform.position, !ignoreSound);
        }
    }
}
