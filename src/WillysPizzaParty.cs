/*
 * Runs a networked board game scene for up to four seats. Awake picks one of four paths: the
 * opening intro, a first turn, a return from a minigame with score tallying, or the end-of-game
 * sequence, and queues the matching cutscenes. Update then drives a BoardGameState machine. The
 * server starts each turn; the turn player hits a floating die, walks tiles that count the roll
 * down, and ends the turn. After the last turn a minigame is chosen and loaded once everyone is
 * ready. Most shared changes are made by sending Bolt events and applying them in the matching
 * Receive handlers, rather than by editing state in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Bolt;
using TMPro;
using RootMotion.Dynamics;

/// <summary>
/// Per-player data lives in parallel four-entry lists indexed by online index. Icon cameras, player
/// icons and score panels are indexed instead by position in GamesManager.boardGameTurnOrder, which
/// GetCamIndex converts to.
/// </summary>
public class WillysPizzaParty : GameManagerBase {

    /// <summary>
    /// Per-online-index score from the minigame just played. ReceivedScoreConfirmations fills it
    /// from the confirmed scores, or from each player's own gameScore once the confirmation timer
    /// is used up.
    /// </summary>
    public List<int> gameScores = new List<int>() { 0, 0, 0, 0 };
    /// <summary>
    /// At or below zero, ReceivedScoreConfirmations stops waiting for confirmed scores and takes
    /// the local ones.
    /// </summary>
    public float scoresConfirmationTimer = 5f;

    public bool firstLoad = true;

    /// <summary>
    /// Only an initial value; Awake sets the real starting state from the load path it takes.
    /// </summary>
    public BoardGameState state = BoardGameState.POST_MINIGAME;
    public TextMeshProUGUI ping;

    public AudioSource menuMusic;

    /// <summary>
    /// Seconds the A button has been held, per player, while waiting for minigame readiness;
    /// compared with readyThreshold.
    /// </summary>
    private List<float> holdTimers = new List<float> { 0, 0, 0, 0 };
    /// <summary>
    /// Set by a fresh A press and cleared on release or after a toggle. Holding A therefore toggles
    /// readiness once, not repeatedly.
    /// </summary>
    private List<bool> canToggle = new List<bool> { false, false, false, false };
    private float readyThreshold = 0.5f;

    private BoardGameState _lastState;

    public List<GameObject> controllers = new List<GameObject>() { null, null, null, null };

    /// <summary>
    /// -1 means no roll has arrived yet. ReceiveDiceRoll sets the value and ActivateTile lowers it
    /// by one per tile entered. A value below -1 starts the error end-turn timer in Update.
    /// </summary>
    public List<int> diceRolls = new List<int>() { -1, -1, -1, -1 };
    /// <summary>
    /// Once true for a player, SendDiceRollEvent sends no further roll for them, so a die touched
    /// several times still yields one roll.
    /// </summary>
    public List<bool> sentDiceRoll = new List<bool> { false, false, false, false };
    /// <summary>
    /// Marks a received roll whose impact effect and number popup have already been spawned, so
    /// they appear only once.
    /// </summary>
    public List<bool> usedDiceRoll = new List<bool> { false, false, false, false };
    public float waitTimer = 3f;
    public Animator willyAnimator;

    bool firstBoardLoad = false;

    public GameObject diceImpactVFX;
    public GameObject diceRollUI;

    /// <summary>
    /// Dice shown during the "Dice" intro cutscene, one per online index. HandleDiceSFX reads all
    /// four entries, so each must be assigned.
    /// </summary>
    public List<GameObject> introDice = new List<GameObject> { null, null, null, null };
    /// <summary>
    /// Random 0–2 s delay before an AI player jumps at its intro die, set on first load.
    /// </summary>
    public List<float> introDiceAiTimers = new List<float> { 0, 0, 0, 0 };

    public bool introLoadedDice = false;
    public AudioManagerClip diceSfx;
    public bool introDoneLoadedScene = false;
    private bool showDice = false;

    /// <summary>
    /// Guards so each local player sends BG_IntroDone once.
    /// </summary>
    public List<bool> sentIntroDone = new List<bool> { false, false, false, false };
    /// <summary>
    /// Set by ReceiveIntroDone; the "Intro Waiting" cutscene finishes when every index below
    /// numPlayers is true.
    /// </summary>
    public List<bool> recIntroDone = new List<bool>() { false, false, false, false };

    /// <summary>
    /// Taken from PlayerManager.allPlayers. Loops bounded by it treat online indices
    /// 0..numPlayers-1 as the seated players.
    /// </summary>
    private int numPlayers = 0;

    /// <summary>
    /// Indexed by turn-order position, not online index.
    /// </summary>
    public List<BG_PlayerUI> playerIcons = new List<BG_PlayerUI>() { null, null, null, null };
    public List<Camera> playerIconCameras = new List<Camera> { null, null, null, null };

    public bool firstTurn = false;

    public BG_CameraFollower cameraFollower;
    public TextMeshProUGUI turnText;
    public TextMeshProUGUI playerTurnText;
    public GameObject dicePrefab;

    public List<int> playerOrder = new List<int> { -1, -1, -1, -1 };
    /// <summary>
    /// Guards PlayerDisconnected so a leaving turn player causes at most one EndTurn from this
    /// peer.
    /// </summary>
    public List<bool> sendEndTurn = new List<bool>() { false, false, false, false };

    /// <summary>
    /// Ensures CreateTurnDice spawns at most one turn die per player in this scene.
    /// </summary>
    public List<bool> createdTurnDice = new List<bool> { false, false, false, false };
    public List<GameObject> turnDice = new List<GameObject> { null, null, null, null };
    /// <summary>
    /// Roll number label spawned when the turn roll lands. LateUpdate eases it above the player,
    /// and ActivateTile writes the remaining moves into it.
    /// </summary>
    public List<TextMeshProUGUI> turnDiceUI = new List<TextMeshProUGUI> { null, null, null, null };

    public Vector3 iconCameraOffset = new Vector3(0, 0, 0);

    public Animator narratorAnimator;

    /// <summary>
    /// Random 0.3–0.8 s delay before an AI turn player starts acting in PLAYER_TURN.
    /// </summary>
    public List<float> hitDiceTimer = new List<float> { 0, 0, 0, 0 };

	/// <summary>
	/// Counts down with the global clock; at zero the turn banner texts are hidden.
	/// PLAYER_TURN_START sets it to 1.2 s.
	/// </summary>
	public float disableTurnTextTimer = 2f;
    public float diceSpawnOffset = 1f;

    /// <summary>
    /// Last seen networked nextGame value; Update compares the two to refresh the rules UI only
    /// when it changes.
    /// </summary>
    int nextGame = -1;

    /// <summary>
    /// Tile each player stands on, and the one before it. ActivateTile shifts the current tile into
    /// lastTile before replacing it.
    /// </summary>
    public List<BG_Tile> currentTile = new List<BG_Tile> { null, null, null, null };

    public List<BG_Tile> lastTile = new List<BG_Tile> { null, null, null, null };

    public BG_Tile firstTile;

    /// <summary>
    /// Grace time per player in PLAYER_TURN_END before the board may move on to the next turn.
    /// </summary>
    public List<float> turnEndTimer = new List<float> { 1.5f, 1.5f, 1.5f, 1.5f };

    public List<BG_Tile> allTiles = new List<BG_Tile>();
    /// <summary>
    /// Makes ComputePath run at most once per AI player in this scene.
    /// </summary>
    public List<bool> computedPaths = new List<bool> { false, false, false, false };
    
	/// <summary>
	/// Distance at which RunAI treats a path waypoint as reached and drops it.
	/// </summary>
	public float tileWaypointThreshold = 1.5f;

    public List<GameObject> pizzas = new List<GameObject> { null, null, null, null };
    public List<BG_PostGameUI> gameScoresUI = new List<BG_PostGameUI>() { null, null, null, null };
    /// <summary>
    /// Share of the minigame score kept per zero-based placement: 1st keeps 100%, 2nd 50%, 3rd 25%,
    /// 4th nothing. A 2nd place with 800 points therefore adds 400.
    /// </summary>
    public List<float> placementScaling = new List<float> { 1, 0.5f, 0.25f, 0 };
    /// <summary>
    /// Seconds the results panel stays up in POST_MINIGAME before EndScoreScreen runs.
    /// </summary>
    public float postMinigameTimer = 5f;

    /// <summary>
    /// When true, SetupPlayer snaps the board camera to the first player in turn order as that
    /// player spawns.
    /// </summary>
    private bool snapCameraToPlayerInSetup = false;

    /// <summary>
    /// Ensures the minigame tally runs once, even though ReceivedScoreConfirmations is polled
    /// repeatedly.
    /// </summary>
    bool processedRecScores = false;

    int nextDiceRoll = -1;

    public GameObject tilePopupVFXPrefab;

    public GameObject pizzaPrefab;
    public GameObject spawnVFX;
    public GameObject explosionVFX;

    public GameObject minigameResults;
    public bool setupMinigameResults;

    public GameObject trophyPrefab;
    public ParticleSystem trophyParticles;
    public ParticleSystem trophyParticles2;
    public float trophyParticlesLerpSpeed = 1;
    public float _trophyParticlesLerpTime = 0;
    public float trophyParticlesLerpTime = 3f;
    public Vector3 trophyParticleLerpTarget;
    public AnimationCurve trophyParticleLerpCurve = new AnimationCurve();
    public Camera uiParticlesCamera;

    /// <summary>
    /// Copied in Awake from GamesManager.boardGameLastTileIndex. ProcessTriggerStay will not
    /// reactivate this tile until some other tile has been activated, which resets it to -1.
    /// </summary>
    public List<int> lastTurnTileIndex = new List<int>() { -1, -1, -1, -1 };
    /// <summary>
    /// Item 0 or 1 applied to this turn's die. It changes the roll range in ProcessCollisionEnter.
    /// </summary>
    public List<int> usingItem = new List<int> { -1, -1, -1, -1 };
    /// <summary>
    /// Set in Awake when the scene reloads after a battle minigame. It changes both the scoring
    /// formula and where EndScoreScreen sends the state.
    /// </summary>
    bool justPlayedBattle = false;

    /// <summary>
    /// Online index of the winner, chosen in RecieveBonusTrophyData.
    /// </summary>
    public int winner = -1;
    /// <summary>
    /// Makes the server send the 1000-point starting score once, after all players are attached, on
    /// the first board load.
    /// </summary>
    bool sendInitialScores = false;

    public GameObject showMapUI;
    public GameObject useItemUI;

    public Material doubleDiceMat;
    public Material halfDiceMat;

    public GameObject winnerCanvas;
    public TextMeshProUGUI winnerName;

    public GameObject confetti;

    public List<GameObject> globalLights = new List<GameObject>();
    public List<GameObject> playerLights = new List<GameObject>();
    public List<Transform> winnerCamPos = new List<Transform> { null, null, null, null };

    public GameObject winnerScoreUIPrefab;
    public Vector3 winnerScoreUIsOffset = new Vector3(0, 0, 0);
    public List<GameObject> winnerScoreUIs = new List<GameObject> { null, null, null, null };

    /// <summary>
    /// Count of trophies dropped on the winner during "End_4". The check allows counts 0 through
    /// 20, so 21 trophies fall in all.
    /// </summary>
    public int winnerTrophiesSpawned = 0;

    public float winnerTrophySpawnDelay = 0.2f;
    public float _winnerTrophySpawnDelay = 0.2f;

    public bool playedVictoryMusic = false;
    public bool playedBattleMusic = false;

    public float musicFadeSpeed = 1f;

    /// <summary>
    /// Scale animation per player. State 1 plays the grow curve, -1 the shrink curve, and 0 holds
    /// normal size. The underscored copy holds the previous frame's state, so a change restarts the
    /// curve time at 0.
    /// </summary>
    public List<float> playerTargetScaleTime = new List<float> { 1, 1, 1, 1 };
    public List<int> playerTargetScaleState = new List<int> { 0, 0, 0, 0 };
    public List<int> _playerTargetScaleState = new List<int> { 0, 0, 0, 0 };

    public AnimationCurve playerTargetScaleCurveIn = new AnimationCurve();
    public AnimationCurve playerTargerScaleCurveOut = new AnimationCurve();

    /// <summary>
    /// Marks a player already robbed by the fire item this turn; cleared in PLAYER_TURN_END.
    /// </summary>
    public List<bool> item_stolenCoins = new List<bool> { false, false, false, false };
    /// <summary>
    /// A value of 4 means the fire item is active for that player, which makes ActivateTile hit
    /// others sharing the entered tile.
    /// </summary>
    public List<int> usingItemThisTurn = new List<int> { -1, -1, -1, -1 };

    public List<GameObject> fireParticles = new List<GameObject> { null, null, null, null };
    public GameObject fireParticlesPrefab;

    /// <summary>
    /// Indices of tiles whose dialog is a pizza dialog, collected in Awake.
    /// </summary>
    public List<int> pizzaTiles = new List<int>();

    public float scoreSFXTimer = 1f;
    /// <summary>
    /// Throttle for score sounds: after one plays, others are skipped until this has counted down
    /// from scoreSFXTimer.
    /// </summary>
    float _scoreSFXTimer = 1f;

    public float getScoreSFXMod = 1f;

    public bool forceShowMinigame = false;
    public bool sentForceShowMinigame = false;

    public float aiJumpTimer = 8f;
    /// <summary>
    /// Per-player countdown; when it ends, RunAI makes the AI jump and restarts it from
    /// aiJumpTimer. ActivateTile also restarts it whenever a tile is entered.
    /// </summary>
    public List<float> aiJumpTimers = new List<float> { 8, 8, 8, 8 };

    /// <summary>
    /// Time the server waits in WAITING_FOR_MINIGAME_READY before sending BG_ForceShowMinigame.
    /// </summary>
    public float showMinigameTimer = 2.5f;

    bool sentWinnerEvent = false;
    public bool boardGameOver = false;
	
    public GameObject tileHighlight;
	
	public List<bool> sentTurnStarts = new List<bool> { false, false, false, false };

	/// <summary>
	/// If another player is still off their tile at turn end, this many seconds pass before they
	/// are teleported onto it.
	/// </summary>
	public List<float> endTurnOnTileTime = new List<float> { 5f, 5f, 5f, 5f };
	/// <summary>
	/// Written by CheckPlayerPositions; false marks the player found off their tile.
	/// </summary>
	public List<bool> checkedIsOnTile = new List<bool> { true, true, true, true };

	/// <summary>
	/// Spawn positions saved before Awake may overwrite them with players' last board positions.
	/// The ending restores them.
	/// </summary>
	List<Vector3> cacheSpawnPos = new List<Vector3>();

    /// <summary>
    /// While a player's roll sits below -1, the local owner or the server ends that turn after this
    /// many seconds. ReceiveEndTurn resets it to 5.
    /// </summary>
    public float errorEndTurnTimer = 5f;

    /// <summary>
    /// Index into boardGameTurnOrder of whose turn it is; -1 until a BG_TurnStart arrives. Being
    /// static, it keeps its value across instances. Awake resets it to -1 only on the first board
    /// load, so after a minigame it still holds the last turn index.
    /// </summary>
    public static int currentBoardPlayerTurn = -1;

    public override void Awake() {
        base.Awake();

        // Hands WaitingCondition to the base class as its condition delegate.
        this.condition = WaitingCondition;
		
        Debug.Log("WPP::Awake ----------------------------------");
        // Tile indices come from list order. Saved positions, item counts and tile events all use
        // these indices, so reordering allTiles moves them.
        for (int i = 0; i < allTiles.Count; i++) {
            allTiles[i].tileIndex = i;
            if (allTiles[i].dialog != null && allTiles[i].dialog.dType == DialogType.PIZZA) {
                pizzaTiles.Add(i);
            }
        }
        // Adds a zero item count for each pizza tile not yet in the dictionary. Counts already
        // stored from earlier loads are kept.
        for (int i = 0; i < pizzaTiles.Count; i++) {
            if (!GamesManager.instance.boardGameTileItems.ContainsKey(pizzaTiles[i])) {
                GamesManager.instance.boardGameTileItems.Add(pizzaTiles[i], 0);
            }
        }
        if (NetworkManager.instance.isSinglePlayer) {
            ChatManager.instance.ToggleOffOn();
            ChatManager.instance.Deactivate();
        }
        else {
            ChatManager.instance.ToggleOffOn();
        }

        DLog.Log("WillysPizzaParty::Awake");
        DLog.Log("first load: " + GamesManager.instance.boardGameFirstLoad);
        
        PlayerManager.instance.ResetPlayers();
        minigameResults.gameObject.SetActive(false);

        // Reads spawns[0..3], so at least four spawn points must exist. Fire particles are created
        // hidden and follow their player in Update.
        for (int i = 0; i < 4; i++) {
            cacheSpawnPos.Add(spawns[i].transform.position);
            fireParticles[i] = Instantiate(fireParticlesPrefab, Vector3.zero, Quaternion.identity);
            fireParticles[i].gameObject.SetActive(false);
        }

        if (!GamesManager.instance.boardGameFirstLoad) {
            // Turn 0 means the intro has just finished and the scene reloaded, so play starts at
            // the first turn's pre-start.
            if (GamesManager.instance.boardGameTurn == 0) {
                firstTurn = true;
                state = BoardGameState.PLAYER_TURN_PRE_START;
                snapCameraToPlayerInSetup = true;
            }
            else {
                // Any later turn means this load follows a minigame, so the results panel is shown
                // first.
                minigameResults.gameObject.SetActive(true);
                setupMinigameResults = true;
                snapCameraToPlayerInSetup = true;

                state = BoardGameState.POST_MINIGAME;

                // A battle minigame is fought within a round. The board turn counter is not
                // advanced (see below) and boardPlayerTurn is left as is, so the remaining players
                // still move. After a normal minigame the round restarts at turn-order position 0.
                if (GamesManager.instance.boardGamePlayingBattleGame) {
                    justPlayedBattle = true;
                    GamesManager.instance.boardGamePlayingBattleGame = false;
                }
                else {
                    PlayerManager.instance.networkData.state.boardPlayerTurn = 0;
                }

                // Puts local players back where they stood on the board before the minigame.
                for (int i = 0; i < 4; i++) {
                    if (PlayerManager.instance.players[i].isLocal && PlayerManager.instance.players[i].isEnabled) { 
                        spawns[i].transform.position = PlayerManager.instance.players[i].lastCharacterPosition;
                    }
                }
            }
            
            if (!justPlayedBattle) {
                GamesManager.instance.boardGameTurn++;
            }
            // Counts minigames; ReceivedScoreConfirmations looks up the confirmed scores under
            // numGamesPlayed - 1.
            GamesManager.instance.numGamesPlayed++;
            DLog.Log(string.Format("Turn {0}/{1}", GamesManager.instance.boardGameTurn, PlayerManager.instance.networkData.state.boardNumTurns));
            
            // With boardNumTurns 10, the minigame after turn 10 raises the counter to 11, which
            // exceeds 10 and ends the game here.
            if (GamesManager.instance.boardGameTurn > PlayerManager.instance.networkData.state.boardNumTurns) {
                DLog.Log("Game is over! We should be showing other stuff!!");
                boardGameOver = true;
                BG_CutsceneManager.instance.cutscenesDone = false;
                // The ending uses the original spawn spots, not the restored board positions.
                for (int i = 0; i < 4; i++) {
                    spawns[i].transform.position = cacheSpawnPos[i];
                }

                setupMinigameResults = false;
                minigameResults.gameObject.SetActive(false);
                snapCameraToPlayerInSetup = false;
                // Ending cutscene ids, played in the order added.
                BG_CutsceneManager.instance.AddCutscene(0);
                BG_CutsceneManager.instance.AddCutscene(9);
                BG_CutsceneManager.instance.AddCutscene(10);
                BG_CutsceneManager.instance.AddCutscene(13);
                BG_CutsceneManager.instance.AddCutscene(14);
                BG_CutsceneManager.instance.AddCutscene(15);
                BG_CutsceneManager.instance.AddCutscene(11);
                BG_CutsceneManager.instance.AddCutscene(12);
            }
            else {
                SetupUI();
                BG_CutsceneManager.instance.cutscenesDone = true;
            }
        }
        else {
            NetworkManager.instance.LogGoogleEvent("BG1 FL", NetworkManager.instance.isSinglePlayer.ToString(), PlayerManager.instance.totalPlayers.ToString());
			
            // First load: resets game records, clears confirmations, and gives every tile already
            // in boardGameTileItems one item.
            GamesManager.instance.ResetGames();
            PlayerManager.scoreConfirmations = new Dictionary<int, List<int>>();
            sendInitialScores = true;
            // Keys are copied first, so values are not written while the dictionary is being
            // enumerated.
            List<int> tempCache = new List<int>();
            foreach (KeyValuePair<int, int> pair in GamesManager.instance.boardGameTileItems) {
                tempCache.Add(pair.Key);
            }
            for (int i = 0; i < tempCache.Count; i++) {
                GamesManager.instance.boardGameTileItems[tempCache[i]] = 1;
            }

            GamesManager.instance.ResetBoardGameStats();

			// Intro cutscene ids 0 to 8, in order.
			BG_CutsceneManager.instance.AddCutscene(0);
			BG_CutsceneManager.instance.AddCutscene(1);
			BG_CutsceneManager.instance.AddCutscene(2);
			BG_CutsceneManager.instance.AddCutscene(3);
			BG_CutsceneManager.instance.AddCutscene(4);
			BG_CutsceneManager.instance.AddCutscene(5);
			BG_CutsceneManager.instance.AddCutscene(6);
			BG_CutsceneManager.instance.AddCutscene(7);
			BG_CutsceneManager.instance.AddCutscene(8);

            for (int i = 0; i < 4; i++) {
                introDiceAiTimers[i] = UnityEngine.Random.Range(0f, 2f);
            }

            // Only the server picks and sends the shared random seed, a value from 0 to 9999.
            if (BoltNetwork.isServer) {
                var evnt = Game_SendRandomSeed.Create();
                evnt.seed = UnityEngine.Random.Range(0, 10000);
                evnt.Send();
            }
        }
		
		// The server clears readiness, so the next minigame waits for fresh ready events.
		if (BoltNetwork.isServer) {
			for (int i = 0; i < 4; i++) {
				PlayerManager.instance.networkData.state.playerData[i].ready = false;
			}
		}

		// Clearing the global flag makes later loads take the non-first-load path. The local
		// firstBoardLoad flag keeps this instance in intro mode.
		if(GamesManager.instance.boardGameFirstLoad) 
		{
			GamesManager.instance.boardGameFirstLoad = false;
			DLog.Log("WillysPizzaParty::WaitingCondition");
			firstBoardLoad = true;
		}

		if (firstBoardLoad) {
			currentBoardPlayerTurn = -1;
		}

		// Picks each turn's random AI delay before touching the die.
		numPlayers = PlayerManager.instance.allPlayers;
		for (int i = 0; i < 4; i++) {
			hitDiceTimer[i] = UnityEngine.Random.Range(0.3f, 0.8f);
		}

		// Must run before ComputePath, which walks the prevTiles links built here.
		PrecomputePrevTiles();

		// Gives each seat an empty path, so indexing AI.instance.tilePaths is valid before any
		// path is computed.
		AI.instance.tilePaths = new List<List<BG_Tile>> { null, null, null, null };
		AI.instance.tilePaths[0] = new List<BG_Tile>();
		AI.instance.tilePaths[1] = new List<BG_Tile>();
		AI.instance.tilePaths[2] = new List<BG_Tile>();
		AI.instance.tilePaths[3] = new List<BG_Tile>();

		// Loads each player's previous-turn tile index for the reactivation guard in
		// ProcessTriggerStay.
		for (int i = 0; i < lastTurnTileIndex.Count; i++) {
			lastTurnTileIndex[i] = GamesManager.instance.boardGameLastTileIndex[i];
		}
	}

	[ContextMenu("Precompute Prev Tiles")]
	public void PrecomputePrevTiles() {
		foreach (var tile in allTiles) {
			tile.prevTiles.Clear();
		}

		foreach (var tile in allTiles) {
			for (int i = 0; i < tile.nextTiles.Count; i++) {
				tile.nextTiles[i].prevTiles.Add(tile);
			}
		}
	}

	[ContextMenu("Remove Null Connections Tiles")]
	public void RemoveNullTileConnections() {
		foreach (var tile in allTiles) {
			for (int i = tile.nextTiles.Count - 1; i >= 0; i--) {
				if (tile.nextTiles[i] == null) {
					tile.nextTiles.RemoveAt(i);
				}
			}
		}
	}

	/// <summary>
	/// Sets up the ending once the bonus trophies are known. Enabled players are ranked by total
	/// trophies (board plus bonus), with ties broken by score. For example, 3 trophies and 5000
	/// points loses to 3 trophies and 7000 points. The score cards show trophies without the bonus,
	/// because the bonus is revealed later in the EndBonus cutscenes.
	/// </summary>
	public override void RecieveBonusTrophyData(BG_BonusTrophyData evnt) {
		base.RecieveBonusTrophyData(evnt);

		// Do End Game Stuff
		DLog.Log("Game is over! RecievedBonusTrophyData");
		boardGameOver = true;
		BG_CutsceneManager.instance.cutscenesDone = false;
		for (int i = 0; i < 4; i++) {
			spawns[i].transform.position = cacheSpawnPos[i];
		}

		List<BG_PlayerScoreData> tempScoreData = new List<BG_PlayerScoreData>();
		for (int i = 0; i < 4; i++) {
			if (PlayerManager.instance.players[i].isEnabled) {
				BG_PlayerScoreData data = new BG_PlayerScoreData();
				data.onlineIndex = i;
				data.score = GetPlayerBGScore(i);
				data.trophies = GamesManager.instance.boardGameTrophies[i] + bonusTrophies[i];
                tempScoreData.Add(data);

				winnerScoreUIs[i] = Instantiate(winnerScoreUIPrefab, cacheSpawnPos[i] + winnerScoreUIsOffset, Quaternion.identity);
				winnerScoreUIs[i].GetComponent<BG_EndingScores>().trophies.text = (data.trophies - bonusTrophies[i]).ToString();
				winnerScoreUIs[i].GetComponent<BG_EndingScores>().score.text = data.score.ToString();
				winnerScoreUIs[i].gameObject.SetActive(false);
			}
		}

		// A sort that is descending on trophies, then descending on score; the first entry is the
		// winner.
		var sortedList = tempScoreData.OrderByDescending(y => y.trophies).ThenByDescending(z => z.score);
		winner = sortedList.First().onlineIndex;
		for(int i = 0; i < sortedList.Count(); i++)
		{
			DLog.Log(string.Format("{0}: player{1}", i, sortedList.ElementAt(i).onlineIndex));
		}
		winnerName.text = PlayerManager.instance.players[winner].playerName;
		winnerName.color = PlayerManager.instance.colors[PlayerManager.instance.players[winner].PlayerColorIndex].color;

        // Cutscene elements 13, 14 and 15 get the localization ids of the three bonus trophies
        // named in the event. Start is called again so the new id is applied.
        var textID = BG_CutsceneManager.instance.elements[13].textObject.GetComponent<TextReveal>().tmp.GetComponent<SetLocalizedText>();
        textID.id = GamesManager.instance.bonusTrophyLocalizationStrings[evnt.t1id];
        textID.Start();

        textID = BG_CutsceneManager.instance.elements[14].textObject.GetComponent<TextReveal>().tmp.GetComponent<SetLocalizedText>();
        textID.id = GamesManager.instance.bonusTrophyLocalizationStrings[evnt.t2id];
        textID.Start();

        textID = BG_CutsceneManager.instance.elements[15].textObject.GetComponent<TextReveal>().tmp.GetComponent<SetLocalizedText>();
        textID.id = GamesManager.instance.bonusTrophyLocalizationStrings[evnt.t3id];
        textID.Start();

        // Points the winner cutscene camera at the winner's camera spot.
        BG_CutsceneManager.instance.elements[12].cameraTarget = winnerCamPos[winner];
	}

    /// <summary>
    /// Lets loading continue at once on the first board load or on the first turn; otherwise it
    /// waits until the minigame scores are settled.
    /// </summary>
    public bool WaitingCondition() {
        if (firstBoardLoad) {
            return true;
        }
        if (firstTurn) {
            return true;
        }
        return ReceivedScoreConfirmations();
    }

    /// <summary>
    /// Polled until it returns true. It takes scores from the confirmations stored under
    /// numGamesPlayed - 1, or from each player's own gameScore once the timer runs out. The first
    /// time confirmations are found, it awards board points, fills the results panel, adds
    /// experience for local humans and, on the server, records stats. Later calls only reload
    /// gameScores and return true.
    /// </summary>
    public bool ReceivedScoreConfirmations() {
        if (scoresConfirmationTimer <= 0f) {
            gameScores[0] = PlayerManager.instance.players[0].gameScore;
            gameScores[1] = PlayerManager.instance.players[1].gameScore;
            gameScores[2] = PlayerManager.instance.players[2].gameScore;
            gameScores[3] = PlayerManager.instance.players[3].gameScore;
            processedRecScores = true;
            return true;
        }

        if (PlayerManager.scoreConfirmations.ContainsKey(GamesManager.instance.numGamesPlayed - 1)) {
            gameScores[0] = PlayerManager.scoreConfirmations[GamesManager.instance.numGamesPlayed - 1][0];
            gameScores[1] = PlayerManager.scoreConfirmations[GamesManager.instance.numGamesPlayed - 1][1];
            gameScores[2] = PlayerManager.scoreConfirmations[GamesManager.instance.numGamesPlayed - 1][2];
            gameScores[3] = PlayerManager.scoreConfirmations[GamesManager.instance.numGamesPlayed - 1][3];
            if (!processedRecScores) {
                processedRecScores = true;
                // Battle scoring splits the pot by placement weights: 4 for 1st, 2 for 2nd, 1 for
                // 3rd, 0 for 4th. Each weight is divided by the sum of all players' weights.
                if (justPlayedBattle) {
                    List<float> placementScaleCache = new List<float> { 0f, 0f, 0f, 0f };
                    //get placements
                    List<int> playerPlacements = new List<int> { -1, -1, -1, -1 };
                    for (int i = 0; i < numPlayers; i++) {
                        playerPlacements[i] = this.GetPlacement(i, gameScores);
                    }

                    //place counts
                    List<int> placeCounts = new List<int> { 0, 0, 0, 0 };
                    for (int i = 0; i < numPlayers; i++) {
                        placeCounts[playerPlacements[i]]++;
                    }

                    // Pot 3000 with four distinct places: the divisor is 4+2+1 = 7, giving 1714,
                    // 857, 428 and 0. If two tie for 1st, the next player is placed 3rd, so counts
                    // are [2,0,1,1] and the divisor is 9. Each winner gets 1333 and the 3rd gets
                    // 333. Truncation can leave part of the pot unpaid.
                    float scaleMod = 1.0f / ((4.0f * placeCounts[0]) + (2.0f * placeCounts[1]) + (1.0f * placeCounts[2]));
                    List<int> placeScoreCache = new List<int> { 0, 0, 0, 0 };

                    for (int i = 0; i < numPlayers; i++) {
                        float realPlacement = 0f;
                        if (playerPlacements[i] == 0) {
                            realPlacement = 4f;
                        }
                        else if (playerPlacements[i] == 1) {
                            realPlacement = 2f;
                        }
                        else if (playerPlacements[i] == 2) {
                            realPlacement = 1f;
                        }
                        else {
                            realPlacement = 0f;
                        }
                        int pScore = (int)(GamesManager.instance.boardGameBattleGamePot * realPlacement * scaleMod);
                        placeScoreCache[i] = pScore;
                        AddBGScore(i, pScore);
                    }

                    List<int> actualPlacements = new List<int> { -1, -1, -1, -1 };
                    for (int i = 0; i < numPlayers; i++) {
                        actualPlacements[i] = GetPlacement(i, gameScores);
                        float realPlacement = 0;
                        if (playerPlacements[i] == 0) {
                            realPlacement = 4f;
                        }
                        else if (playerPlacements[i] == 1) {
                            realPlacement = 2f;
                        }
                        else if (playerPlacements[i] == 2) {
                            realPlacement = 1f;
                        }
                        else {
                            realPlacement = 0f;
                        }
                        DLog.Log(string.Format("Player[{0}] came in {1} place", i, actualPlacements[i]));

                        int camIndex = GetCamIndex(i);
                        Color finalPlacementColor = PlayerManager.instance.colors[PlayerManager.instance.players[i].PlayerColorIndex].color;
                        finalPlacementColor.a = 0.5f;
                        gameScoresUI[camIndex].backgroundPanel.color = finalPlacementColor;

                        if (PlayerManager.instance.players[i].isEnabled) {
                            gameScoresUI[camIndex].gameObject.SetActive(true);
                        }
                        gameScoresUI[camIndex].playerPlace.text = GetPlacementString(actualPlacements[i] + 1);
                        // Shows the player's share as a whole percentage, e.g. 4/7 becomes 57%.
                        gameScoresUI[camIndex].playerScoreEquation.text = GamesManager.instance.boardGameBattleGamePot + " x " + ((int)(realPlacement * scaleMod * 100)) + "% = ";
                        gameScoresUI[camIndex].playerScoreTotal.text = placeScoreCache[i].ToString();

                        if (PlayerManager.instance.players[i].isLocal && !PlayerManager.instance.players[i].isAI && PlayerManager.instance.players[i].isEnabled) {
                            ProgressionManager.instance.AddExp(placeScoreCache[i]);
                        }
                        if (BoltNetwork.isServer) {
                            if (actualPlacements[i] == 0) {
                                GamesManager.instance.bgsGamesWon[i]++;
                            }
                            // Server-only statistics. They count the raw minigame score scaled by
                            // placement, even after a battle.
                            GamesManager.instance.bgsMinigamePoints[i] += (int)(placementScaling[actualPlacements[i]] * gameScores[i]);
                        }
                    }

                    // When this minigame was the last one, the server now sends the bonus trophy
                    // data that starts the ending.
                    if (BoltNetwork.isServer && boardGameOver) {
                        GamesManager.instance.SendBoardGameBonusTrophyData();
                    }
                }
                else {
                    List<float> placementScaleCache = new List<float> { 0f, 0f, 0f, 0f };
                    DLog.Log("WPP:RSC - Added game scores to scoreChanges");
                    // A normal minigame adds the minigame score times placementScaling to each of
                    // the four seats. Seats with a zero score add nothing.
                    for (int i = 0; i < 4; i++) {
                        placementScaleCache[i] = placementScaling[GetPlacement(i, gameScores)];
                        AddBGScore(i, (int)(gameScores[i] * placementScaleCache[i]));
                    }

                    List<int> actualPlacements = new List<int> { -1, -1, -1, -1 };
                    for (int i = 0; i < numPlayers; i++) {
                        actualPlacements[i] = GetPlacement(i, gameScores);
                        DLog.Log(string.Format("Player[{0}] came in {1} place", i, actualPlacements[i]));

                        int camIndex = GetCamIndex(i);
                        Color finalPlacementColor = PlayerManager.instance.colors[PlayerManager.instance.players[i].PlayerColorIndex].color;
                        finalPlacementColor.a = 0.5f;
                        gameScoresUI[camIndex].backgroundPanel.color = finalPlacementColor;
                        if (PlayerManager.instance.players[i].isEnabled) {
                            gameScoresUI[camIndex].gameObject.SetActive(true);
                        }
                        gameScoresUI[camIndex].playerPlace.text = GetPlacementString(actualPlacements[i] + 1);
                        gameScoresUI[camIndex].playerScoreEquation.text = gameScores[i] + " x " + placementScaling[actualPlacements[i]] * 100 + "% = ";
                        gameScoresUI[camIndex].playerScoreTotal.text = ((int)(placementScaling[actualPlacements[i]] * gameScores[i])).ToString();
                        if (PlayerManager.instance.players[i].isLocal && !PlayerManager.instance.players[i].isAI && PlayerManager.instance.players[i].isEnabled) {
                            ProgressionManager.instance.AddExp((int)(placementScaling[actualPlacements[i]] * gameScores[i]));
                        }
                        
                        if (BoltNetwork.isServer) {
                            if (actualPlacements[i] == 0) {
                                GamesManager.instance.bgsGamesWon[i]++;
                            }
                            GamesManager.instance.bgsMinigamePoints[i] += (int)(placementScaling[actualPlacements[i]] * gameScores[i]);
                        }
                    }

                    if (BoltNetwork.isServer && boardGameOver) {
                        GamesManager.instance.SendBoardGameBonusTrophyData();
                    }
                }
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Called every frame while "End_4" is active. Only the analytics event is guarded to fire
    /// once.
    /// </summary>
    void ShowWinner() {
        winnerCanvas.SetActive(true);
        confetti.gameObject.SetActive(true);

        //disable lights
        for (int i = 0; i < globalLights.Count; i++) {
            globalLights[i].SetActive(false);
        }

        playerLights[winner].gameObject.SetActive(true);

        if (!sentWinnerEvent) {
            NetworkManager.instance.LogGoogleEvent("BG1 Win", NetworkManager.instance.isSinglePlayer.ToString(), PlayerManager.instance.totalPlayers.ToString());
            sentWinnerEvent = true;
        }
    }

    /// <summary>
    /// Zero-based placement: the number of enabled players with a strictly higher score, so tied
    /// players share a place. With scores 50, 80, 80, 20, players 1 and 2 are placed 0, player 0 is
    /// placed 2 and player 3 is placed 3.
    /// </summary>
    public int GetPlacement(int player, List<int> scores) {
        int placement = 0;
        for (int i = 0; i < 4; i++) {
            if (!PlayerManager.instance.players[i].isEnabled) {
                continue;
            }
            if (scores[player] < scores[i]) {
                placement++;
            }
        }
        return placement;
    }

    public override void Start() {
        QuitGameMenu.instance.Setup(!NetworkManager.instance.isSinglePlayer);
        base.Start();

        // The server picks the next minigame. Clients read the networked choice and update the
        // rules panel.
        if (BoltNetwork.isServer) {
            GamesManager.instance.ChooseNextGame();
        }
        else {
            nextGame = PlayerManager.instance.networkData.state.nextGame;
            if (BG_GameRules.instance != null) {
                BG_GameRules.instance.ChangeRulesUI(PlayerManager.instance.networkData.state.nextGame);
            }
        }
    }

	/// <summary>
	/// Sets up a spawned player for the board. Movement, jumping and punch force are turned off,
	/// and the tile flow enables them later. The player's icon camera is rendered at 1, 2, 4 and 8
	/// seconds. The player is placed back on their saved tile, or kept out of collisions with the
	/// first tile if they have none. A carried pizza is spawned again.
	/// </summary>
	public override void SetupPlayer(int onlineIndex)
	{
		DLog.Log("WillysPizzaParty::SetupPlayer: onlineIndex:" + onlineIndex);
		base.SetupPlayer(onlineIndex);
		GameObject clone = PlayerManager.instance.players[onlineIndex].player;
		NetworkedGooberController controller = clone.GetComponent<NetworkedGooberController>();
		controllers[controller.onlineIndex] = clone;

        controller.doSpinRagdoll = true;
        controller.ragdollingGetUpDelay = 2f;
        controller.controller.enableInput = false;
        controller.controller.enableMovement = false;
        controller.controller.enableJump = false;
        controller.punchForce = Vector2.zero;

        //set up cameras
        int camIndex = -1;
        // Takes the last match in turn order; the result stays -1 when the player is not in the
        // order, so no renders are scheduled.
        for (int i = 0; i < GamesManager.instance.boardGameTurnOrder.Count; i++) {
            if (GamesManager.instance.boardGameTurnOrder[i] == onlineIndex) {
                camIndex = i;
            }
        }
        // Invoke needs a parameterless method name, which is why each slot has its own
        // RenderCameraN wrapper.
        switch (camIndex) {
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

        if (snapCameraToPlayerInSetup && GamesManager.instance.boardGameTurnOrder[0] == onlineIndex) {
            cameraFollower.target = GamesManager.instance.boardGameTurnOrder[0];
            cameraFollower.Snap();
        }

        int lastTile = GamesManager.instance.boardGameLastTileIndex[onlineIndex];
        // A saved tile index of -1 means the player has not stepped on any tile yet.
        if (lastTile != -1) {
            currentTile[onlineIndex] = allTiles[lastTile];
            currentTile[onlineIndex].StartTurnActivation(onlineIndex);

            DLog.Log(string.Format("Placing player{0} at tile {1} to start", onlineIndex, currentTile[onlineIndex].gameObject.name));
        }
        else {
            firstTile.IgnoreCollisions(onlineIndex, true);
        }

        if (GamesManager.instance.boardGameHasObject[onlineIndex] && pizzas[onlineIndex] == null) {
            SpawnPizza(onlineIndex, true);
        }
    }

    public void RenderCamera0() {
        RenderCamera(0);
    }
    public void RenderCamera1() {
        RenderCamera(1);
    }
    public void RenderCamera2() {
        RenderCamera(2);
    }
    public void RenderCamera3() {
        RenderCamera(3);
    }
    /// <summary>
    /// Triggers a one-off render of the icon camera in that turn-order slot.
    /// </summary>
    public void RenderCamera(int camIndex) {
        playerIconCameras[camIndex].GetComponent<Camera>().Render();
    }

    /// <summary>
    /// Turn-order position of an online index, or -1 when it is absent.
    /// </summary>
    public int GetCamIndex(int onlineIndex) {
        int camIndex = -1;
        for (int i = 0; i < GamesManager.instance.boardGameTurnOrder.Count; i++) {
            if (GamesManager.instance.boardGameTurnOrder[i] == onlineIndex) {
                camIndex = i;
            }
        }
        return camIndex;
    }

    /// <summary>
    /// Keeps one dice-roll sound alive while any intro die is active, and destroys it once none
    /// are.
    /// </summary>
    public void HandleDiceSFX() {
        bool showSFX = false;
        for (int i = 0; i < 4; i++) {
            if (introDice[i].gameObject.activeInHierarchy) {
                showSFX = true;
                break;
            }
        }

        if (showSFX) {
            if (diceSfx == null) {
                diceSfx = AudioManager.instance.PlayDiceRoll(UnityEngine.Camera.main.transform).GetComponent<AudioManagerClip>();
            }
        }
        else {
            if (diceSfx != null) {
                Destroy(diceSfx.gameObject);
            }
        }
    }

    /// <summary>
    /// Clears done and activated on every tile so they can trigger again.
    /// </summary>
    public void ResetAllTiles() {
        for (int i = 0; i < allTiles.Count; i++) {
            allTiles[i].done = false;
            allTiles[i].activated = false;
        }
    }

    /// <summary>
    /// Drives the AI only after cutscenes end, only once a turn index is known, and only for the
    /// player whose turn it is.
    /// </summary>
    public override void RunAI(GameObject ai) {
        base.RunAI(ai);
        if (!BG_CutsceneManager.instance.cutscenesDone) {
            return;
        }

        int onlineIndex = ai.GetComponent<NetworkedGooberController>().onlineIndex;
        ControllerLogicBase aiController = controllers[onlineIndex].GetComponent<ControllerLogicBase>();
        if (currentBoardPlayerTurn == -1) {
            return;
        }
        int pTurn = GamesManager.instance.boardGameTurnOrder[currentBoardPlayerTurn];
        
        if (onlineIndex != pTurn) {
            return;
        }
        switch (state) {
            case BoardGameState.PLAYER_TURN_START:
                ResetAllTiles();
                break;
            case BoardGameState.PLAYER_TURN:
                if (PlayerManager.instance.players[onlineIndex].isAI && PlayerManager.instance.players[onlineIndex].isEnabled) {
                    // The AI waits out its random delay before acting on its turn.
                    if (hitDiceTimer[onlineIndex] >= 0) {
                        hitDiceTimer[onlineIndex] -= Time.deltaTime;
                        return;
                    }
                }
				
                // While its turn die exists, the AI keeps jumping until it hits the die.
                if (turnDice[onlineIndex] != null) {
                    aiController._jump = true;
                }
                // The AI walks toward the first waypoint when it has no tile history or its
                // current tile's event is done.
                if (currentTile[pTurn] == null && lastTile[pTurn] == null) {
                    aiController._movement = AI.instance.MoveTowardsTarget(ai.transform, AI.instance.tilePaths[pTurn][0].transform);
                }
                else if (currentTile[pTurn].done) {
                    aiController._movement = AI.instance.MoveTowardsTarget(ai.transform, AI.instance.tilePaths[pTurn][0].transform);
                }
                float distToNextTile = Vector3.Distance(ai.transform.position, AI.instance.tilePaths[pTurn][0].transform.position);
                // A waypoint counts as reached within tileWaypointThreshold, and is then removed
                // so the next one becomes the target.
                if (distToNextTile < tileWaypointThreshold) {
                    AI.instance.tilePaths[pTurn].RemoveAt(0);
                }
                // Makes the AI jump every aiJumpTimer seconds while walking.
                aiJumpTimers[pTurn] -= Time.deltaTime;
                if (aiJumpTimers[pTurn] <= 0f) {
                    aiJumpTimers[pTurn] = aiJumpTimer;
                    aiController._jump = true;
                }
				break;
            case BoardGameState.PLAYER_TURN_END:
				break;
			case BoardGameState.CHOOSING_MINIGAME:
				break;
			case BoardGameState.WAITING_FOR_MINIGAME_READY:
				break;
			case BoardGameState.LOADING_MINIGAME:
				// Called every frame in this state, as Update also does.
				GamesManager.instance.LoadNextGame();
				break;
            case BoardGameState.POST_MINIGAME:
                break;
        }
    }

	/// <summary>
	/// Takes a one-based place; any other value gives an empty string.
	/// </summary>
	public string GetPlacementString(int place) {
		switch (place) {
			case 1:
				return "1st";
			case 2:
				return "2nd";
			case 3:
				return "3rd";
			case 4:
				return "4th";
			default:
				return "";
		}
	}

	/// <summary>
	/// Eases each roll label a quarter of the remaining distance per frame toward a point
	/// diceSpawnOffset above its player. Scaled players move the point: a scale of 2 raises it by
	/// (2-1)*2 = 2 units, and a scale of 0.5 lowers it by 1.
	/// </summary>
	public void LateUpdate() {
		for (int i = 0; i < numPlayers; i++) {
			if (GamesManager.instance.boardGameTurnOrder.Count != 0) {
				int onlineIndex = GamesManager.instance.boardGameTurnOrder[i];
				if (controllers[onlineIndex] != null && turnDiceUI[onlineIndex] != null) {
					var heightModForDice = Vector3.zero;
					float playerScale = controllers[onlineIndex].transform.localScale.y;
					if (playerScale != 1f) {
						float e = (playerScale - 1) * 2f;
						heightModForDice = new Vector3(0, e, 0);
					}
					turnDiceUI[onlineIndex].transform.position = Vector3.Lerp(turnDiceUI[onlineIndex].transform.position, controllers[onlineIndex].transform.position + Vector3.up * diceSpawnOffset + heightModForDice, 0.25f);
				}
			}
		}
    }

    public override void Update() {
        // Does nothing until the shared network state entity is attached.
        if (!PlayerManager.instance.networkData.entity.isAttached) { return; }

        base.Update();
        float dt = Chronos.Timekeeper.instance.Clock("Global Time").deltaTime;
        inputDelay -= dt;
        _scoreSFXTimer -= Time.deltaTime;

        HandleDiceSFX();

        // Once every player is attached, the server gives each of the four seats 1000 starting
        // points, marked as a game-score change so no popup is spawned.
        if (BoltNetwork.isServer && numAttached == numPlayers && sendInitialScores) {
            sendInitialScores = false;
            for (int i = 0; i < 4; i++) {
                if (BoltNetwork.isServer) {
                    var evnt = BG_ScoreChange.Create();
                    evnt.onlineIndex = i;
                    evnt.scoreDelta = 1000;
                    evnt.isGameScore = true;
                    evnt.Send();
				}
			}
		}

        // Ending score cards follow the spawn points and face the main camera.
        for (int i = 0; i < winnerScoreUIs.Count; i++) {
            if (winnerScoreUIs[i] != null) {
                winnerScoreUIs[i].transform.position = spawns[i].transform.position + winnerScoreUIsOffset;
                winnerScoreUIs[i].transform.rotation = Camera.main.transform.rotation;
            }
        }
		
		for (int i = 0; i < numPlayers; i++) {
            if (GamesManager.instance.boardGameTurnOrder.Count != 0) {
                
                int onlineIndex = GamesManager.instance.boardGameTurnOrder[i];
                if (controllers[onlineIndex] != null) {
                    //update camera position
                    playerIconCameras[i].gameObject.transform.position = controllers[onlineIndex].transform.position + controllers[onlineIndex].transform.forward * iconCameraOffset.z + Vector3.up * iconCameraOffset.y;
                    playerIconCameras[i].gameObject.transform.LookAt(controllers[onlineIndex].transform.position + Vector3.up * iconCameraOffset.y);

                    if (turnDiceUI[onlineIndex] != null) {
                        var heightModForDice = Vector3.zero;
                        float playerScale = controllers[onlineIndex].transform.localScale.y;
                        if (playerScale != 1f) {
                            float e = (playerScale - 1) * 2f;
                            heightModForDice = new Vector3(0, e, 0);
                        }

						// Roll labels are hidden while a tile dialog is open.
						if (dialogOpen) {
							turnDiceUI[onlineIndex].gameObject.SetActive(false);
						}
						else {
							turnDiceUI[onlineIndex].gameObject.SetActive(true);
						}
					}
                }
            }
            // Fire particles follow controllers[i] by online index, for indices below numPlayers.
            if (controllers[i] != null) {
                fireParticles[i].transform.position = controllers[i].transform.position;
            }
        }

        for (int i = 0; i < 4; i++) {
            if (controllers[i] != null) {
                // A changed scale state restarts that player's curve from time 0.
                if (_playerTargetScaleState[i] != playerTargetScaleState[i]) {
                    playerTargetScaleTime[i] = 0;
                }
                var actualScale = Vector3.one;
                if (playerTargetScaleState[i] == 1) {
                    playerTargetScaleTime[i] += Time.deltaTime;
                    var scale = playerTargetScaleCurveIn.Evaluate(playerTargetScaleTime[i]);
                    actualScale = new Vector3(scale, scale, scale);
                }
                else if (playerTargetScaleState[i] == -1) {
                    playerTargetScaleTime[i] += Time.deltaTime;
                    var scale = playerTargerScaleCurveOut.Evaluate(playerTargetScaleTime[i]);
                    actualScale = new Vector3(scale, scale, scale);
                }
                else {
                    actualScale = Vector3.one;
                }

                controllers[i].transform.localScale = actualScale;
                // Costume pieces receive the same scale as the body.
                CharacterModel characterModel = controllers[i].GetComponent<CharacterModel>();
                for (int j = 0; j < characterModel.currentCostume.Count; j++) {
                    if (characterModel.currentCostume[j].costume != null) {
                        characterModel.currentCostume[j].costume.transform.localScale = actualScale;
                    }
                }
                // The puppet ragdoll stays active only at exactly normal size and is turned off
                // while grown or shrunk.
                if (actualScale.x == 1f) {
                    controllers[i].GetComponent<NetworkedGooberController>().ragdoll.mode = PuppetMaster.Mode.Active;
                }
                else {
                    controllers[i].GetComponent<NetworkedGooberController>().ragdoll.mode = PuppetMaster.Mode.Disabled;
                }

                _playerTargetScaleState[i] = playerTargetScaleState[i];
            }
        }

        // Refreshes the rules panel when the networked next minigame changes.
        if (nextGame != PlayerManager.instance.networkData.state.nextGame) {
            nextGame = PlayerManager.instance.networkData.state.nextGame;
            if (BG_GameRules.instance != null) {
                BG_GameRules.instance.ChangeRulesUI(nextGame);
            }
        }
        // PingNetwork is treated as seconds and shown in milliseconds. The host has no server to
        // ping, so it shows 0 with a host tag.
        var twoWay = 0f;
        if (BoltNetwork.isClient && BoltNetwork.server != null) {
            twoWay = BoltNetwork.server.PingNetwork * 1000;
        }
        ping.text = "Ping: " + Mathf.RoundToInt(twoWay) + "ms";
        if (BoltNetwork.isServer) {
            ping.text += " (host)";
        }

        if (TransitionManager.instance.isLoadingLevel) {
            return;
        }
        if (!gameStarted) {
            return;
        }

        // An "Empty" cutscene element finishes as soon as it becomes active.
        if (BG_CutsceneManager.instance.activeElement != null && BG_CutsceneManager.instance.activeElement.id == "Empty") {
            BG_CutsceneManager.instance.activeElement.isDone = true;
        }

        BG_CutsceneManager.instance.DoUpdate();

        // Cutscene-specific behaviour, chosen by the active element's id. Elements without their
        // own branch lock all player input.
        if(BG_CutsceneManager.instance.activeElement != null) {
            // Intro dice: on the first frame, dice are shown for players without a roll, and rolls
            // that have already arrived are displayed. Players may jump but not move. The server
            // makes AI players jump after their timers. When every seat below numPlayers has a
            // roll, the element ends and the turn order is decided.
            if (BG_CutsceneManager.instance.activeElement.id == "Dice") {
                if (!introLoadedDice) {
                    introLoadedDice = true;
                    for (int i = 0; i < numPlayers; i++) {
                        if (diceRolls[i] == -1) {
                            introDice[i].gameObject.SetActive(true);
                        }
                        else {
                            usedDiceRoll[i] = true;
                            Instantiate(diceImpactVFX, introDice[i].transform.position, Quaternion.identity);
                            GameObject uiItem = Instantiate(diceRollUI, introDice[i].transform.position, Quaternion.identity);
                            uiItem.GetComponentInChildren<TextMeshProUGUI>().text = diceRolls[i].ToString();
                            introDice[i].gameObject.SetActive(false);
                            uiItem.GetComponent<RectTransform>().position = introDice[i].transform.position;
                        }
                    }
                }
                for (int i = 0; i < numPlayers; i++) {
                    if (controllers[i] != null) {
                        controllers[i].GetComponent<ControllerLogicBase>().enableInput = true;
                        controllers[i].GetComponent<ControllerLogicBase>().enableMovement = false;
                        controllers[i].GetComponent<ControllerLogicBase>().enableJump = true;
                    }
                    // The server makes each enabled AI jump into its intro die once its random
                    // delay has passed.
                    if (BoltNetwork.isServer && PlayerManager.instance.players[i].isAI && PlayerManager.instance.players[i].isEnabled) {
                        if (diceRolls[i] == -1) {
                            introDiceAiTimers[i] -= Time.deltaTime;
                            if (introDiceAiTimers[i] <= 0f) {
                                controllers[i].GetComponent<ControllerLogicBase>()._jump = true;
                            }
                        }
                    }
                }
                int numRec = 0;
                for (int i = 0; i < numPlayers; i++) {
                    if (diceRolls[i] != -1) {
                        numRec++;
                        if (!usedDiceRoll[i]) {
                            usedDiceRoll[i] = true;
                            Instantiate(diceImpactVFX, introDice[i].transform.position, Quaternion.identity);
                            GameObject uiItem = Instantiate(diceRollUI, introDice[i].transform.position, Quaternion.identity);
                            uiItem.GetComponentInChildren<TextMeshProUGUI>().text = diceRolls[i].ToString();
                            introDice[i].gameObject.SetActive(false);
                            uiItem.GetComponent<RectTransform>().position = introDice[i].transform.position;
                        }
                    }
                }
                DLog.Log(string.Format("numRec {0} - num players {1}", numRec, numPlayers));

                if (numRec == numPlayers) {
                    BG_CutsceneManager.instance.activeElement.isDone = true;
                    BG_CutsceneManager.instance.activeElement.forceNext = true;

                    DecideOrderAndSetupUI();
                }
            }
            else if (BG_CutsceneManager.instance.activeElement.id == "Intro Waiting") {
                // Each local enabled player announces the intro is done once. The element ends
                // only when done flags have arrived for every index below numPlayers.
                bool waitingDone = true;
                for (int i = 0; i < numPlayers; i++) {
                    if (PlayerManager.instance.players[i].isLocal && PlayerManager.instance.players[i].isEnabled && !sentIntroDone[i]) {
                        sentIntroDone[i] = true;
                        var evnt = BG_IntroDone.Create();
                        evnt.onlineIndex = i;
                        evnt.Send();
                    }
                    if (!recIntroDone[i]) {
                        waitingDone = false;
                    }
                }
                if (waitingDone) {
                    BG_CutsceneManager.instance.activeElement.isDone = true;
                    BG_CutsceneManager.instance.activeElement.forceNext = true;
                }
            }
            else if (BG_CutsceneManager.instance.activeElement.id == "Intro6") {
                // The server reloads the board scene once, which ends the intro.
                if (BoltNetwork.isServer && !introDoneLoadedScene && !TransitionManager.instance.isLoadingLevel) {
                    introDoneLoadedScene = true;
                    GamesManager.instance.LoadBoardGame();
                }
            }
            else if (BG_CutsceneManager.instance.activeElement.id == "End_2") {
                minigameResults.gameObject.SetActive(false);
                for(int i = 0; i < 4; i++) {
                    if (winnerScoreUIs[i] == null) { continue; }
                    winnerScoreUIs[i].gameObject.SetActive(true);
                }
            }
            else if (BG_CutsceneManager.instance.activeElement.id == "End_3") {
                //fade out music
                for (int i = 0; i < 4; i++) {
                    if (winnerScoreUIs[i] == null) { continue; }
                    winnerScoreUIs[i].gameObject.SetActive(false);
                }
                // Fades the board music at musicFadeSpeed volume per second and clamps it at zero.
                musicClip.source.volume -= Time.deltaTime * musicFadeSpeed;
                if (musicClip.source.volume <= 0f) {
                    musicClip.source.volume = 0;
                }
            }
            else if (BG_CutsceneManager.instance.activeElement.id == "EndBonus_1") {
                for (int i = 0; i < 4; i++) {
                    if (winnerScoreUIs[i] == null) { continue; }
                    winnerScoreUIs[i].GetComponent<BG_EndingScores>().bonusTrophyData.text = bonusTrophyData[0][i].ToString();
                    if(!winnerScoreUIs[i].GetComponent<BG_EndingScores>().bonusTrophyData.gameObject.activeSelf) {
                        winnerScoreUIs[i].GetComponent<BG_EndingScores>().bonusTrophyData.GetComponent<TextScaler>().time = UnityEngine.Random.Range(0f, 2f);
                    }
                    winnerScoreUIs[i].GetComponent<BG_EndingScores>().bonusTrophyData.gameObject.SetActive(true);
                    winnerScoreUIs[i].GetComponent<BG_EndingScores>().score.transform.parent.gameObject.SetActive(false);
                    winnerScoreUIs[i].GetComponent<BG_EndingScores>().trophies.transform.parent.gameObject.SetActive(false);
                }
            }
            else if (BG_CutsceneManager.instance.activeElement.id == "EndBonus_2") {
                for (int i = 0; i < 4; i++) {
                    if (winnerScoreUIs[i] == null) { continue; }
                    winnerScoreUIs[i].GetComponent<BG_EndingScores>().bonusTrophyData.text = bonusTrophyData[1][i].ToString();
                    if (!winnerScoreUIs[i].GetComponent<BG_EndingScores>().bonusTrophyData.gameObject.activeSelf) {
                        winnerScoreUIs[i].GetComponent<BG_EndingScores>().bonusTrophyData.GetComponent<TextScaler>().time = UnityEngine.Random.Range(0f, 2f);
                    }
                    winnerScoreUIs[i].GetComponent<BG_EndingScores>().bonusTrophyData.gameObject.SetActive(true);
                    winnerScoreUIs[i].GetComponent<BG_EndingScores>().score.transform.parent.gameObject.SetActive(false);
                    winnerScoreUIs[i].GetComponent<BG_EndingScores>().trophies.transform.parent.gameObject.SetActive(false);
                }
            }
            else if (BG_CutsceneManager.instance.activeElement.id == "EndBonus_3") {
                for (int i = 0; i < 4; i++) {
                    if (winnerScoreUIs[i] == null) { continue; }
                    winnerScoreUIs[i].GetComponent<BG_EndingScores>().bonusTrophyData.text = bonusTrophyData[2][i].ToString();
                    if (!winnerScoreUIs[i].GetComponent<BG_EndingScores>().bonusTrophyData.gameObject.activeSelf) {
                        winnerScoreUIs[i].GetComponent<BG_EndingScores>().bonusTrophyData.GetComponent<TextScaler>().time = UnityEngine.Random.Range(0f, 2f);
                    }
                    winnerScoreUIs[i].GetComponent<BG_EndingScores>().bonusTrophyData.gameObject.SetActive(true);
                    winnerScoreUIs[i].GetComponent<BG_EndingScores>().score.transform.parent.gameObject.SetActive(false);
                    winnerScoreUIs[i].GetComponent<BG_EndingScores>().trophies.transform.parent.gameObject.SetActive(false);
                }
            }
            else if (BG_CutsceneManager.instance.activeElement.id == "End_4") {
                //Show victory
                musicClip.source.volume = 0;
                if (!playedVictoryMusic) {
                    playedVictoryMusic = true;
                    AudioManager.instance.PlayVictoryFanfareSound(PlayerManager.instance.players[winner].player.transform);
                }
                ShowWinner();
                _winnerTrophySpawnDelay -= Time.deltaTime;
                if (_winnerTrophySpawnDelay <= 0f && winnerTrophiesSpawned <= 20) {
                    GameObject otToy = Instantiate(trophyPrefab, PlayerManager.instance.players[winner].player.transform.position + (Vector3.up * 10) - (Vector3.back * 4), UnityEngine.Random.rotation);
                    otToy.GetComponent<DestroyAfterTime>().enabled = false;
                    _winnerTrophySpawnDelay = winnerTrophySpawnDelay;
                    winnerTrophiesSpawned++;
                }

                for (int i = 0; i < 4; i++) {
                    // On the server, any A press leaves the board for the menu (single player) or
                    // the online character setup.
                    if (BoltNetwork.isServer && ControllerInput.instance.GetButtonDown("A", i)) {
                        if (NetworkManager.instance.isSinglePlayer) {
                            GamesManager.instance.LoadMenuScreen();
                        }
                        else {
                            GamesManager.instance.LoadOnlineCharacterSetup();
                        }
                    }
                }
            }
            else {
                for (int i = 0; i < numPlayers; i++) {
                    if (controllers[i] != null) {
                        controllers[i].GetComponent<ControllerLogicBase>().enableInput = false;
                        controllers[i].GetComponent<ControllerLogicBase>().enableMovement = false;
                        controllers[i].GetComponent<ControllerLogicBase>().enableJump = false;
                    }
                }
            }
        }

        if (!BG_CutsceneManager.instance.cutscenesDone) {
            return;
        }

        // Records board positions, so they can be restored after a minigame.
        for (int i = 0; i < numPlayers; i++) {
            if (characters[i] != null && PlayerManager.instance.players[i].isEnabled ) {
                PlayerManager.instance.players[i].lastCharacterPosition = characters[i].transform.position;
            }
        }

		disableTurnTextTimer -= dt;
		if(disableTurnTextTimer <= 0f) {
			turnText.gameObject.SetActive(false);
			playerTurnText.gameObject.SetActive(false);
	}

        // Clamps the networked turn index, which can reach numPlayers after the last turn. With 3
        // players and boardPlayerTurn 3, position 2 is used so the turn-order lookup stays valid.
        int boardPlayerTurnToUse = PlayerManager.instance.networkData.state.boardPlayerTurn;
        if(PlayerManager.instance.networkData.state.boardPlayerTurn >= numPlayers) {
            boardPlayerTurnToUse = numPlayers - 1;
        }
        int pTurn = GamesManager.instance.boardGameTurnOrder[boardPlayerTurnToUse];

        // Once a BG_TurnStart has arrived, its index takes priority.
        if (currentBoardPlayerTurn != -1) {
            pTurn = GamesManager.instance.boardGameTurnOrder[currentBoardPlayerTurn];
        }

        // A roll below -1 means the player has gone past their moves. The local owner or the
        // server ends the turn after errorEndTurnTimer.
        if(diceRolls[pTurn] < -1) {
            if(PlayerManager.instance.players[pTurn].isLocal || BoltNetwork.isServer) {
                //end turn after X seconds
                errorEndTurnTimer -= Time.deltaTime;
                if(errorEndTurnTimer <= 0f) {
                    SpawnExplosionVFX(PlayerManager.instance.players[pTurn].player.transform.position);
					EndTurn();
                    return;
                }
            }
        }

		ControllerLogicBase turnPlayerController = null;
		if (controllers[pTurn] != null) {
			turnPlayerController = controllers[pTurn].GetComponent<ControllerLogicBase>();
		}

		// During a battle round, board music fades at 0.05 per second and arena music starts once.
		if(GamesManager.instance.boardGamePlayingBattleGame) {
			musicClip.source.volume -= Time.deltaTime * 0.05f;
			if(musicClip.source.volume <= 0f) {
				musicClip.source.volume = 0f;
			}
			if (!playedBattleMusic) {
				AudioManager.instance.CreateMusic(AudioManager.instance.arenaMusic, AudioManager.instance.gameMusicVolume, true);
                playedBattleMusic = true;
			}
		}

        switch (state) {
        case BoardGameState.PLAYER_TURN_PRE_START:
            // The server announces each turn index once; ReceiveStartTurn then moves peers into
            // PLAYER_TURN_START.
            if (BoltNetwork.isServer) {
                int tempTurn = boardPlayerTurnToUse;
                if (!sentTurnStarts[tempTurn]) {
                    sentTurnStarts[tempTurn] = true;
                    var evnt = BG_TurnStart.Create();
                    evnt.boardTurnIndex = tempTurn;
                    evnt.Send();
                }
            }

            ResetAllTiles();
            break;
        // Runs for a single frame before switching to PLAYER_TURN.
        case BoardGameState.PLAYER_TURN_START:
            state = BoardGameState.PLAYER_TURN;

            DLog.Log("State::PLAYER_TURN_START");
            int lastTileIndex = GamesManager.instance.boardGameLastTileIndex[pTurn];
            // The saved tile is marked activated and done so standing on it does not trigger it
            // again.
            if (lastTileIndex != -1) {
                DLog.Log(string.Format("Player turn start{0} apply tile settings tName:{1}", pTurn, allTiles[lastTileIndex].gameObject.name));
                currentTile[pTurn] = allTiles[lastTileIndex];
                currentTile[pTurn].activated = true;
                currentTile[pTurn].done = true;
            }

			//Disable all input
			for (int i = 0; i < numPlayers; i++) {
                if (controllers[i] != null) {
					var cont = controllers[i].GetComponent<ControllerLogicBase>();
					cont.enableInput = false;
					cont.enableMovement = false;
					cont.enableJump = false;
					cont.enableKick = false;
					cont.enablePunch = false;
				}
			}

			//Enable input
			cameraFollower.target = pTurn;
            cameraFollower.Snap();

            // The turn player may jump to hit the die but cannot walk until the roll lands.
            if (turnPlayerController != null) { 
                turnPlayerController.enableInput = true;
                turnPlayerController.enableJump = true;
                turnPlayerController.enableMovement = false;
            }

            // Only the turn player's icon camera is left active.
            for(int i = 0; i < 4; i++) {
                playerIconCameras[i].gameObject.SetActive(false);
			}
            playerIconCameras[GetCamIndex(pTurn)].gameObject.SetActive(true);

			disableTurnTextTimer = 1.2f;
			turnText.gameObject.SetActive(true);
			playerTurnText.gameObject.SetActive(true);
			playerTurnText.text = PlayerManager.instance.players[pTurn].playerName;
			playerTurnText.color = PlayerManager.instance.colors[PlayerManager.instance.players[pTurn].PlayerColorIndex].color;
			turnText.text = string.Format("Turn {0}/{1}",GamesManager.instance.boardGameTurn, PlayerManager.instance.networkData.state.boardNumTurns);
			CreateTurnDice(pTurn);
			// AI paths are computed once, on the AI's first turn start in this scene.
			if (PlayerManager.instance.players[pTurn].isAI && !computedPaths[pTurn]) {
				computedPaths[pTurn] = true;
				ComputePath(pTurn);
			}
			break;
		case BoardGameState.PLAYER_TURN:
            // Y toggles the map overview for a local turn player. The map hint is shown only to
            // humans.
            if (PlayerManager.instance.players[pTurn].isLocal && PlayerManager.instance.players[pTurn].isEnabled) {
                bool switchCam = ControllerInput.instance.GetButtonDown("Y", PlayerManager.instance.GetLocalFromOnline(pTurn));
				if (switchCam) {
					cameraFollower.showOverview = !cameraFollower.showOverview;
				}
				if (PlayerManager.instance.players[pTurn].isAI) {
                    showMapUI.gameObject.SetActive(false);
				}
				else {
					showMapUI.gameObject.SetActive(true);
				}
			}
			else {
				showMapUI.gameObject.SetActive(false);
			}

			// The turn die bobs above the player's current x and z.
			if (turnDice[pTurn] != null) {
				var wave = turnDice[pTurn].GetComponent<ConstantWaveLocal>();
				if (turnPlayerController != null) {
					wave.startPos = new Vector3(turnPlayerController.transform.position.x, wave.startPos.y, turnPlayerController.transform.position.z);
				}
			}

			// On the first frame with a roll, the impact effect and number label are spawned and
			// the die is destroyed. On later frames the player may walk, jump and punch.
			if (diceRolls[pTurn] != -1) {
				if (!usedDiceRoll[pTurn]) {
					usedDiceRoll[pTurn] = true;

					Instantiate(diceImpactVFX, turnDice[pTurn].transform.position, Quaternion.identity);
					GameObject uiItem = Instantiate(diceRollUI, turnDice[pTurn].transform.position, Quaternion.identity);
					turnDiceUI[pTurn] = uiItem.GetComponentInChildren<TextMeshProUGUI>();
					turnDiceUI[pTurn].text = diceRolls[pTurn].ToString();
					if (turnDice[pTurn] != null) {
						Destroy(turnDice[pTurn].gameObject);
					}
				}
				else {
                    if (turnPlayerController != null) {
                        turnPlayerController.enableInput = true;
                        turnPlayerController.enableJump = true;
                        turnPlayerController.enableMovement = true;
                        turnPlayerController.enablePunch = true;
                    }
					
				}
			}


			bool showUI = true;
			// The item prompt appears only for a local turn player who holds an item and has not
			// rolled yet. AI players use only item 0, immediately. Humans see items 2 and 3 only
			// when the current tile can take a trap and has none.
			if (PlayerManager.instance.players[pTurn].isLocal && PlayerManager.instance.players[pTurn].isEnabled && GamesManager.instance.boardGameHasItem[pTurn] != -1 && !sentDiceRoll[pTurn]) {
				if (PlayerManager.instance.players[pTurn].isAI) {
					showUI = false;
					if (GamesManager.instance.boardGameHasItem[pTurn] == 0) {
						showUI = true;
					}
				}
				else {
					showUI = true;
					if (GamesManager.instance.boardGameHasItem[pTurn] == 2 || GamesManager.instance.boardGameHasItem[pTurn] == 3) {
						if (currentTile[pTurn].canHaveTrap && !currentTile[pTurn].hasTrap) {
							showUI = true;
						}
						else {
							showUI = false;
						}
					}
				}
			}
			else {
				showUI = false;
			}
            
			if(showUI) { 
				//Show Item icons
				bool fireItem = ControllerInput.instance.GetButtonDown("B", PlayerManager.instance.GetLocalFromOnline(pTurn));
				if (PlayerManager.instance.players[pTurn].isAI) {
					fireItem = true;
				}
				if (fireItem) {
					PlayerUseItem(pTurn);
				}

				if (!useItemUI.gameObject.activeSelf) {
					useItemUI.gameObject.SetActive(true);
				}
			}
			else {
				useItemUI.gameObject.SetActive(false);
			}

            // Each frame the tile runs its logic with the remaining roll. Input stays off while
            // the tile's event is unfinished. When the event is done with no moves left, the local
            // owner ends the turn and the tile resets.
            if (currentTile[pTurn] != null) {
                currentTile[pTurn].UpdateTile(pTurn, diceRolls[pTurn]);

                if (!currentTile[pTurn].done) {
                    if (turnPlayerController != null) {
                        turnPlayerController.enableInput = false;
                    }
                }
                else {
                    if (turnPlayerController != null) {
                        turnPlayerController.enableInput = true;
                    }

                    if (diceRolls[pTurn] == 0) {
                        if (PlayerManager.instance.players[pTurn].isLocal) {
                            EndTurn();
                        }
                        currentTile[pTurn].Reset(pTurn);
                    }
                }
            }
            break;
		case BoardGameState.PLAYER_TURN_END:
			// Stolen-coin flags clear for everyone, so the fire item can rob each player again
			// next turn.
			for (int i = 0; i < 4; i++) {
				item_stolenCoins[i] = false;
			}
            showMapUI.gameObject.SetActive(false);
            useItemUI.gameObject.SetActive(false);
            cameraFollower.showOverview = false;
                if (turnPlayerController != null) {
					turnPlayerController.enableInput = false;
					turnPlayerController.enableJump = false;
					turnPlayerController.enableMovement = false;
					turnPlayerController.enableKick = false;
					turnPlayerController.enablePunch = false;
				}
			// The roll label's destruction makes this block run once. The local owner first lets
			// its tile finish the turn.
			if (turnDiceUI[pTurn] != null) {
                if (PlayerManager.instance.players[pTurn].isLocal && currentTile[pTurn] != null) {
					currentTile[pTurn].EndTurn(pTurn);
                }
				Destroy(turnDiceUI[pTurn].gameObject);
			}
			//Move to next player's turn
			turnEndTimer[pTurn] -= Time.deltaTime;

			// The board waits until other players are back on their tiles. After endTurnOnTileTime
			// it gives up and teleports the one found off-tile, fixing its ragdoll muscles.
			bool isPlayerOnNodes = false;
			isPlayerOnNodes = CheckPlayerPositions(pTurn);
			if (!isPlayerOnNodes) {
				endTurnOnTileTime[pTurn] -= Time.deltaTime;
				if (endTurnOnTileTime[pTurn] <= 0f) {
					isPlayerOnNodes = true;
					for (int i = 0; i < 4; i++) {
						if (!checkedIsOnTile[i] && controllers[i] != null) {
							controllers[i].transform.position = currentTile[i].transform.position;
							controllers[i].GetComponent<NetworkedGooberController>().ragdoll.FixMusclePositions();
						}
					}
				}
			}

			// After the grace time, the turn index advances. The last player's turn, or a battle
			// triggered mid-round, leads to choosing a minigame; otherwise the next turn begins.
			if (turnEndTimer[pTurn] <= 0f && isPlayerOnNodes) {
				if (currentBoardPlayerTurn + 1 >= numPlayers) {
					PlayerManager.instance.networkData.state.boardPlayerTurn++;
					state = BoardGameState.CHOOSING_MINIGAME;
				}
				else {
					PlayerManager.instance.networkData.state.boardPlayerTurn++;
					if (GamesManager.instance.boardGamePlayingBattleGame) {
						state = BoardGameState.CHOOSING_MINIGAME;
					}
					else {
						state = BoardGameState.PLAYER_TURN_PRE_START;
					}
				}
            }
			break;
		// Runs for one frame: it opens the rules panel and, for battles, shows the pot.
		case BoardGameState.CHOOSING_MINIGAME:
			DLog.Log(" -- Choosing minigame: isBattle: " + GamesManager.instance.boardGamePlayingBattleGame);
			state = BoardGameState.WAITING_FOR_MINIGAME_READY;
			BG_GameRules.instance.Enable();
			if(GamesManager.instance.boardGamePlayingBattleGame) {
				BG_GameRules.instance.SetBattle(GamesManager.instance.boardGameBattleGamePot);
			}
			break;
		case BoardGameState.WAITING_FOR_MINIGAME_READY:
			// If clients have not opened the panel after showMinigameTimer, the server sends a
			// force-show event once.
			if (BoltNetwork.isServer) {
				showMinigameTimer -= dt;
				if (showMinigameTimer <= 0f && !sentForceShowMinigame) {
					sentForceShowMinigame = true;
					var evnt = BG_ForceShowMinigame.Create();
					evnt.Send();
					DLog.Log("We are the server, so we're sending a ForceShowMinigameEvent");
				}
			}
			WaitingForMinigameReady(dt);
			break;
		case BoardGameState.LOADING_MINIGAME:
			GamesManager.instance.LoadNextGame();
			break;
		case BoardGameState.POST_MINIGAME:
			postMinigameTimer -= Time.deltaTime;
			// Requires a known turn index, so the score screen is not left before the turn flow
			// exists.
			if (postMinigameTimer <= 0f && currentBoardPlayerTurn != -1) {
				EndScoreScreen();
			}
			break;
		}

        // Any A press dismisses a results panel still showing outside POST_MINIGAME; in
        // PLAYER_TURN it is closed outright.
        if (state != BoardGameState.POST_MINIGAME && minigameResults.gameObject.activeSelf) {
            for (int i = 0; i < 4; i++) {
                if (ControllerInput.instance.GetButtonDown("A", i)) {
					minigameResults.gameObject.SetActive(false);
				}
			}
        }
        if(state == BoardGameState.PLAYER_TURN && minigameResults.gameObject.activeSelf) {
            minigameResults.gameObject.SetActive(false);
        }

        _lastState = state;

        //AI navigation code
        for (int i = 0; i < 4; i++) {
            if (PlayerManager.instance.players[i].isLocal && PlayerManager.instance.players[i].isEnabled) {
                if (pTurn == i) {
                    continue;
                }
                if (controllers[i] != null && currentTile[i] != null) {
                    var controller = controllers[i].GetComponent<NetworkedGooberController>();
                    controller.movement = AI.instance.MoveTowardsTarget(controller.transform, currentTile[i].transform);
                }
            }
        }
    }

	/// <summary>
	/// Brings a peer into the waiting state even if it missed CHOOSING_MINIGAME. The rules panel is
	/// set up only if it is not active already.
	/// </summary>
	public override void ReceiveForceShowMinigameEvent() {
		base.ReceiveForceShowMinigameEvent();
		DLog.Log("ReceiveForceShowMinigameEvent -- Choosing minigame: isBattle: " + GamesManager.instance.boardGamePlayingBattleGame);
		state = BoardGameState.WAITING_FOR_MINIGAME_READY;

        if (BG_GameRules.instance.active) {
            return;
        }
        BG_GameRules.instance.Enable();
		if (GamesManager.instance.boardGamePlayingBattleGame) {
			BG_GameRules.instance.SetBattle(GamesManager.instance.boardGameBattleGamePot);
		}
	}

    /// <summary>
    /// Applies the server's turn start: stores the turn-order index and begins the turn on the next
    /// Update.
    /// </summary>
    public override void ReceiveStartTurn(BG_TurnStart evnt) {
        base.ReceiveStartTurn(evnt);
        currentBoardPlayerTurn = evnt.boardTurnIndex;
        state = BoardGameState.PLAYER_TURN_START;
    }

    /// <summary>
    /// Returns false when a player other than the turn player is more than 1.5 units from their
    /// current tile. The loop stops at the first such player, so only that one is flagged. Players
    /// without a tile or controller are skipped.
    /// </summary>
    public bool CheckPlayerPositions(int playerTurn) {
		float threshold = 1.5f;

		bool isGoodToEndTurn = true;

		//can't be too strict here... needs a timer for fail safe...
		checkedIsOnTile[0] = true;
		checkedIsOnTile[1] = true;
		checkedIsOnTile[2] = true;
		checkedIsOnTile[3] = true;
		for (int i = 0; i < numPlayers; i++) {
            if (currentTile[i] == null) {
                continue;
            }
            if (controllers[i] == null) {
                continue;
            }
            if (playerTurn == i) {
				continue;
			}
            float d = Vector3.Distance(currentTile[i].transform.position, controllers[i].transform.position);
            if (d > threshold) {
				DLog.Log("WPP::CheckPlayerPositions false, someone isn't on their tile...: " + i + " d: " + d);
				isGoodToEndTurn = false;
				checkedIsOnTile[i] = false;
                break;
            }
		}	

        return isGoodToEndTurn;
	}

    /// <summary>
    /// After a battle, play goes to a regular minigame if the battle came from the last turn of the
    /// round; otherwise the next player's turn begins. After a regular minigame a new round begins.
    /// </summary>
    public void EndScoreScreen() {
		minigameResults.gameObject.SetActive(false);
        if (justPlayedBattle) {
            DLog.Log("WPP::EndScoreScreen: " + PlayerManager.instance.networkData.state.boardPlayerTurn);
            if (currentBoardPlayerTurn >=  numPlayers - 1) {
                state = BoardGameState.CHOOSING_MINIGAME;
            }
            else {
                state = BoardGameState.PLAYER_TURN_PRE_START;
            }
        }
        else {
            state = BoardGameState.PLAYER_TURN_PRE_START;
        }
        DLog.Log(state.ToString());
    }

    /// <summary>
    /// Moves a player onto an entered tile and spends one move.
    /// </summary>
    public void ActivateTile(BG_Tile tile, int onlineIndex) {

        if(tile.activated) {
            DLog.Log("We're trying to activate a tile that has already been activated???");
        }

        DLog.Log("WPP::ActivateTile index: " + tile.tileIndex + " -onlineIndex: " + onlineIndex);

		int didHit = 0;
		// With the fire item active, every other player on the entered tile is hit and robbed.
		if (usingItemThisTurn[onlineIndex] == 4) {
			//Explode other players on this tile
			for (int i = 0; i < numPlayers; i++) {
				if (i == onlineIndex) {
					continue;
				}
				if (tile.tileIndex == currentTile[i].tileIndex) {
					OnHit(onlineIndex, i);
					didHit++;
				}
			}
		}
		if (didHit != 0) {
			SpawnExplosionVFX(tile.gameObject.transform.position);
			AudioManager.instance.PlayExplosionSound(transform);
		}
		// The previous tile is told which tile the player moved to before the new one activates
		// with the remaining moves.
		lastTile[onlineIndex] = currentTile[onlineIndex];
        currentTile[onlineIndex] = tile;
        if(lastTile[onlineIndex] != null) {
            lastTile[onlineIndex].Deactivate(onlineIndex, tile.tileIndex);
        }
        // A roll of 3 drops to 2, 1 and 0 over three tiles.
        diceRolls[onlineIndex]--;

        if(BoltNetwork.isServer) {
            GamesManager.instance.bgsTilesMoved[onlineIndex]++;
        }

        if(currentTile[onlineIndex] != null) {
            currentTile[onlineIndex].Activate(onlineIndex, diceRolls[onlineIndex]);
            aiJumpTimers[onlineIndex] = aiJumpTimer;
        }

        turnDiceUI[onlineIndex].text = diceRolls[onlineIndex].ToString();

        // On the last move, once the tile's event is done, the tile resets and the local owner
        // ends the turn.
        if (diceRolls[onlineIndex] == 0 && currentTile[onlineIndex].done) {
            currentTile[onlineIndex].Reset(onlineIndex);
            if (PlayerManager.instance.players[onlineIndex].isLocal) {
				EndTurn();
			}
        }

        DLog.Log("WPP::ActivateTile dice roll is now" +diceRolls[onlineIndex]);
        
		// Entering a tile with no moves left pushes the roll below zero. The local owner then gets
		// an explosion and the turn ends.
		if(diceRolls[onlineIndex] < 0 && PlayerManager.instance.players[onlineIndex].isLocal) {
			SpawnExplosionVFX(PlayerManager.instance.players[onlineIndex].player.transform.position);
			EndTurn();
			return;
        }
    }

    /// <summary>
    /// Chooses a random goal tile and spreads weights backward from it along prevTiles. The weight
    /// is a single counter raised on each tile taken from the frontier, not graph distance,
    /// multiplied by that tile's pathfindingModifier. A tile is expanded again only when the new
    /// product is below its stored weight.
    /// </summary>
    public void ComputePath(int onlineIndex) {
		for (int i = 0; i < allTiles.Count; i++) {
			allTiles[i].pathfindingWeight = 999999f;
		}
		AI.instance.goalTile[onlineIndex] = allTiles[UnityEngine.Random.Range(0, allTiles.Count)];

		var frontier = new List<BG_Tile>();
		frontier.Add(AI.instance.goalTile[onlineIndex]);
		float weight = 0f;
		while (frontier.Count > 0) {
			float potWeight = weight * frontier[0].pathfindingModifier;
			if (frontier[0].pathfindingWeight > potWeight) {
				frontier[0].pathfindingWeight = weight * frontier[0].pathfindingModifier;
				for (int j = 0; j < frontier[0].prevTiles.Count; j++) {
					frontier.Add(frontier[0].prevTiles[j]);
				}
			}
			weight += 1;
			frontier.RemoveAt(0);
		}

		// The walk starts at the current tile, or at firstTile when the player has not reached
		// one.
		BG_Tile startTile = null;
		if(currentTile[onlineIndex] != null) {
			startTile = currentTile[onlineIndex];
		}
		else {
			startTile = firstTile;
		}

		AI.instance.tilePaths[onlineIndex] = new List<BG_Tile>();
		AI.instance.tilePaths[onlineIndex].Add(startTile);

		int breakMat = 25;
		BG_Tile lastTile = startTile;

		// Greedy walk: it steps to the first next tile with the lowest weight, stopping at weight
		// 0 (the goal always has 0) or after 26 entries.
		while (AI.instance.tilePaths[onlineIndex].Count <= breakMat) {
			BG_Tile tempTile = lastTile.nextTiles.First(c =>
				c.pathfindingWeight == lastTile.nextTiles.Min(c2 => c2.pathfindingWeight)
			);

			AI.instance.tilePaths[onlineIndex].Add(tempTile);
			lastTile = tempTile;
			if (tempTile.pathfindingWeight == 0) {
				break;
			}
		}

		// A path shorter than 25 entries is padded with random next tiles until it holds 26.
		if (AI.instance.tilePaths[onlineIndex].Count < 25) {
			while (AI.instance.tilePaths[onlineIndex].Count <= 25) {
				int rand = UnityEngine.Random.Range(0, AI.instance.tilePaths[onlineIndex][AI.instance.tilePaths[onlineIndex].Count - 1].nextTiles.Count);
				var nextTile = AI.instance.tilePaths[onlineIndex][AI.instance.tilePaths[onlineIndex].Count - 1].nextTiles[rand];
				AI.instance.tilePaths[onlineIndex].Add(nextTile);
			}
		}
	}

	/// <summary>
	/// Editor view of each AI path, lifted 2 units per online index so the lines do not overlap.
	/// </summary>
	public void OnDrawGizmos() {
		if (AI.instance != null) {
			for (int i = 0; i < 4; i++) {
				if (AI.instance.tilePaths != null && AI.instance.tilePaths[i] != null) {
					Gizmos.color = PlayerManager.instance.players[i].playerColor;
					for (int j = 0; j < AI.instance.tilePaths[i].Count; j++) {
						var offset = new Vector3(0, i * 2, 0);
						Vector3 dot = AI.instance.tilePaths[i][j].transform.position + offset;
						if (AI.instance.tilePaths[i].WithinRange(j + 1)) {
							Gizmos.DrawLine(dot, AI.instance.tilePaths[i][j + 1].transform.position + offset);
						}
					}
				}
			}
		}
	}

    /// <summary>
    /// Every peer counts the trophy locally, and the server also increments the networked count.
    /// Delivering a carried pizza destroys it, plays effects and drops a trophy 5 units above the
    /// player.
    /// </summary>
    public override void ReceiveTrophyEvent(int onlineIndex) {
        if (BoltNetwork.isServer) {
            PlayerManager.instance.networkData.state.boardPlayerTrophies[onlineIndex]++;
        }

        playerIcons[GetCamIndex(onlineIndex)].DoTrophyPopup(1);

        GamesManager.instance.boardGameTrophies[onlineIndex]++;
        if (pizzas[onlineIndex] != null) {
            Destroy(pizzas[onlineIndex]);
            GamesManager.instance.boardGameHasObject[onlineIndex] = false;

            Vector3 pos = controllers[onlineIndex].transform.position;

            SpawnConfettiVFX(pos, false);
            SpawnSmokeVFX(pos);
            willyAnimator.SetTrigger("Open");

            GameObject trophy = Instantiate(trophyPrefab, pos + Vector3.up * 5f, Quaternion.identity);
            AudioManager.instance.PlayPlacedTrophy(controllers[onlineIndex].transform);
        }
    }

	/// <summary>
	/// Items 0, 1 and 4 are sent as BG_UseItem unconditionally. Items 2 and 3 are sent only if the
	/// current tile can take a trap and has none. Other values send nothing.
	/// </summary>
	public void PlayerUseItem(int onlineIndex) {
        switch(GamesManager.instance.boardGameHasItem[onlineIndex]) {
		case 0:
			var evnt = BG_UseItem.Create();
			evnt.onlineIndex = onlineIndex;
			evnt.itemID = GamesManager.instance.boardGameHasItem[onlineIndex];
			evnt.Send();
			break;
		case 1:
			var evnt2 = BG_UseItem.Create();
			evnt2.onlineIndex = onlineIndex;
			evnt2.itemID = GamesManager.instance.boardGameHasItem[onlineIndex];
			evnt2.Send();
			break;
		case 2:
			if (currentTile[onlineIndex].canHaveTrap && !currentTile[onlineIndex].hasTrap) {
				var evnt3 = BG_UseItem.Create();
				evnt3.onlineIndex = onlineIndex;
				evnt3.itemID = GamesManager.instance.boardGameHasItem[onlineIndex];
				evnt3.Send();
			}
			break;
		case 3:
			if (currentTile[onlineIndex].canHaveTrap && !currentTile[onlineIndex].hasTrap) {
				var evnt4 = BG_UseItem.Create();
				evnt4.onlineIndex = onlineIndex;
				evnt4.itemID = GamesManager.instance.boardGameHasItem[onlineIndex];
				evnt4.Send();
			}
			break;
		case 4:
			var evnt5 = BG_UseItem.Create();
			evnt5.onlineIndex = onlineIndex;
			evnt5.itemID = GamesManager.instance.boardGameHasItem[onlineIndex];
			evnt5.Send();
			break;
		}
	}

    public override void ReceiveUseItem(BG_UseItem evnt) {
        base.ReceiveUseItem(evnt);

        // The item is cleared before its effect is applied, so a repeated event for the same
        // player does nothing. An effect whose conditions fail still uses up the item.
        if (GamesManager.instance.boardGameHasItem[evnt.onlineIndex] != -1) {
            GamesManager.instance.boardGameHasItem[evnt.onlineIndex] = -1;
			switch (evnt.itemID) {
			case 0:
				//DoubleDice
				if (turnDice[evnt.onlineIndex] != null) {
					turnDice[evnt.onlineIndex].GetComponent<Renderer>().material = doubleDiceMat;
					// Double dice: the die grows to 1.5 times its size, and rolls become 2–20 (see
					// ProcessCollisionEnter).
					turnDice[evnt.onlineIndex].transform.localScale = turnDice[evnt.onlineIndex].transform.localScale * 1.5f;
					SpawnConfettiVFX(turnDice[evnt.onlineIndex].transform.position, true);
					usingItem[evnt.onlineIndex] = evnt.itemID;
				}
				break;
			case 1:
				//HalfDice
				if (turnDice[evnt.onlineIndex] != null) {
					turnDice[evnt.onlineIndex].GetComponent<Renderer>().material = halfDiceMat;
					// Half dice: the die shrinks to 0.7 times its size, and rolls become 1–3.
					turnDice[evnt.onlineIndex].transform.localScale = turnDice[evnt.onlineIndex].transform.localScale * 0.7f;
					SpawnConfettiVFX(turnDice[evnt.onlineIndex].transform.position, true);
					usingItem[evnt.onlineIndex] = evnt.itemID;
				}
				break;
			case 2:
				//DropBomb
				if (!currentTile[evnt.onlineIndex].hasTrap && currentTile[evnt.onlineIndex].canHaveTrap) {
					currentTile[evnt.onlineIndex].PlaceTrap(TrapType.BOMB, evnt.onlineIndex);
					SpawnSmokeVFX(currentTile[evnt.onlineIndex].transform.position + Vector3.up * 0.5f);
					SpawnExplosionVFX(currentTile[evnt.onlineIndex].transform.position);
					AudioManager.instance.PlayExplosionSound(transform);
				}
				break;
			case 3:
				//Battle Tile
				if (!currentTile[evnt.onlineIndex].hasTrap && currentTile[evnt.onlineIndex].canHaveTrap) {
					currentTile[evnt.onlineIndex].ChangeTileType(TileType.BATTLE);
					SpawnSmokeVFX(currentTile[evnt.onlineIndex].transform.position + Vector3.up * 0.5f);
					SpawnConfettiVFX(currentTile[evnt.onlineIndex].transform.position, true);
				}
				break;
			case 4:
				//Fire
				AudioManager.instance.PlayFWAPAPAPAPOW(currentTile[evnt.onlineIndex].transform);
				playerTargetScaleState[evnt.onlineIndex] = 1;
				fireParticles[evnt.onlineIndex].gameObject.SetActive(true);
				usingItemThisTurn[evnt.onlineIndex] = 4;
                SpawnSmokeVFX(currentTile[evnt.onlineIndex].transform.position + Vector3.up * 0.5f);
				break;
			}
		}

	}

	public override void ReceiveBuyItem(BG_BuyItem evnt) {
		base.ReceiveBuyItem(evnt);
		SpawnConfettiVFX(controllers[evnt.onlineIndex].transform.position, false);
		AudioManager.instance.PlayBuyItem(controllers[evnt.onlineIndex].transform);
		if (BoltNetwork.isServer) {
			GamesManager.instance.bgsItemsBought[evnt.onlineIndex]++;
		}
	}

    public override void SpawnConfettiVFX(Vector3 position, bool sound = true) {
        // Confetti reuses the dice impact effect; its sound can be turned off.
        GameObject cvfx = Instantiate(diceImpactVFX, position, Quaternion.identity);
        if (!sound) {
            cvfx.GetComponent<PlaySFX>().enabled = false;
        }
    }
    public override void SpawnSmokeVFX(Vector3 position) {
        GameObject svfx = Instantiate(spawnVFX, position, Quaternion.identity);
    }
    public override void SpawnExplosionVFX(Vector3 position) {
        GameObject evfx = Instantiate(explosionVFX, position, Quaternion.identity);
    }

    /// <summary>
    /// Besides the base score update, shows a points popup on the player's icon when they have a
    /// turn-order slot.
    /// </summary>
    public override void AddBGScore(int onlineIndex, int score) {
        base.AddBGScore(onlineIndex, score);

		int camIndex = GetCamIndex(onlineIndex);

		if (playerIcons.WithinRange(camIndex)) {
			if (playerIcons[camIndex] != null) {
				playerIcons[GetCamIndex(onlineIndex)].DoPointsPopup(score);
			}
		}
    }

	/// <summary>
	/// Changes flagged as game score only update the total. Other changes also spawn a floating
	/// popup, and a gain or loss sound plays if requested and the throttle has expired.
	/// </summary>
	public override void BG_PlayerScoreChanged(BG_ScoreChange evnt) {
        AddBGScore(evnt.onlineIndex, evnt.scoreDelta);

        if (evnt.isGameScore) {
        }
        else {
            GameObject popup = Instantiate(tilePopupVFXPrefab);
            popup.transform.position = controllers[evnt.onlineIndex].transform.position + Vector3.up * (diceSpawnOffset);
            popup.GetComponent<TilePopup>().Setup(evnt.scoreDelta);
            if (evnt.playSFX && _scoreSFXTimer <= 0f) {
                _scoreSFXTimer = scoreSFXTimer;
                if (evnt.scoreDelta >= 0) {
                    AudioManager.instance.PlayUIGetPoints2D(transform, getScoreSFXMod);
                }
                else {
                    AudioManager.instance.PlayUILosePoints2D(transform, getScoreSFXMod);
                }
            }
        }
    }

	/// <summary>
	/// Spawns the turn die once per player, diceSpawnOffset above them, turned -90° about Y.
	/// </summary>
	void CreateTurnDice(int onlineIndex) {
		if (!createdTurnDice[onlineIndex]) {
			createdTurnDice[onlineIndex] = true;
			turnDice[onlineIndex] = Instantiate(dicePrefab, controllers[onlineIndex].transform.position + Vector3.up * diceSpawnOffset, Quaternion.identity*Quaternion.AngleAxis(-90, Vector3.up));
		}
	}

    /// <summary>
    /// Announces the end of the current turn-order player's turn, with the battle pot and battle
    /// flag. The effects happen in ReceiveEndTurn.
    /// </summary>
    public void EndTurn() {
        DLog.Log("WPP::EndTurn() - " + PlayerManager.instance.networkData.state.boardPlayerTurn);
        var evnt = BG_EndTurn.Create();
        evnt.onlineIndex = GamesManager.instance.boardGameTurnOrder[currentBoardPlayerTurn];
		evnt.battleGamePot = TileDialog.battleGamePot;
		evnt.playBattleGame = GamesManager.instance.boardGamePlayingBattleGame;
        evnt.Send();
    }

    /// <summary>
    /// Builds the turn order from intro rolls, from 10 down to 0. Equal rolls keep online-index
    /// order, so rolls 7, 3, 7, 10 give the order 3, 0, 2, 1.
    /// </summary>
    public void DecideOrderAndSetupUI() {
        DLog.Log("WillysPizzaParty::DecideORderAndSetupUI:: Order: ");
        for (int i = 10; i >= 0; i--) {
            for (int j = 0; j < numPlayers; j++) {
                if (diceRolls[j] == i) {
                    GamesManager.instance.boardGameTurnOrder.Add(j);
                    DLog.Log(string.Format("Player {0}", j));
                }
            }
        }
        SetupUI();
    }

	/// <summary>
	/// Shows and sets up one icon per turn-order entry. Disabling and re-enabling the layout group
	/// forces it to rearrange.
	/// </summary>
	public void SetupUI() {
		for (int i = 0; i < GamesManager.instance.boardGameTurnOrder.Count; i++) {
			playerIcons[i].gameObject.transform.parent.gameObject.SetActive(true);

			playerIcons[i].Setup(GamesManager.instance.boardGameTurnOrder[i]);
		}

		var lg = playerIcons[0].gameObject.transform.parent.parent.gameObject.GetComponent<HorizontalLayoutGroup>();
		lg.enabled = false;
		lg.enabled = true;
        for (int i = 0; i < numPlayers; i++) {
            playerIconCameras[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Enabled AI players that are not ready get ready events every frame until the flag updates.
    /// Local players toggle readiness by holding A past readyThreshold after a fresh press. Loading
    /// starts once the networked ready flag is set for every index below numPlayers.
    /// </summary>
    public void WaitingForMinigameReady(float dt)
    {
        bool ready = true;
        for (int i = 0; i < numPlayers; i++) {
			if (PlayerManager.instance.players[i].isAI && PlayerManager.instance.players[i].isEnabled && !PlayerManager.instance.players[i].isReady) {
				SendAIReadyEvent(i);
			}
            if (PlayerManager.instance.players[i].isLocal) {
                bool rtDown;
                rtDown = ControllerInput.instance.GetButtonDown("A", PlayerManager.instance.players[i].localPlayer);
                if (rtDown) {
                    canToggle[i] = true;
                }
                bool rtHold;
                rtHold = ControllerInput.instance.GetButton("A", PlayerManager.instance.players[i].localPlayer);
                if (rtHold) {
                    holdTimers[i] += dt;
                }
                else {
                    holdTimers[i] = 0;
                    canToggle[i] = false;
                }
                if (holdTimers[i] > readyThreshold && canToggle[i]) {
                    holdTimers[i] = 0;
                    canToggle[i] = false;
                    SendReadyEvent(PlayerManager.instance.players[i].localPlayer);
                }
            }
            if (!(PlayerManager.instance.networkData.state.playerData[i].ready))
            {
                ready = false;
            }
        }
        if (ready) {
            state = BoardGameState.LOADING_MINIGAME;
        }
    }

    /// <summary>
    /// Sends unready if the player is already ready, otherwise ready. An unmapped local index
    /// returns without sending.
    /// </summary>
    void SendReadyEvent(int localIndex) {
        int onlineIndex = PlayerManager.instance.localToOnline[localIndex];

        if (onlineIndex == -1) {
            return;
        }

        if (PlayerManager.instance.players[onlineIndex].isReady) {
            var evnt = InitializePlayerDataUnready.Create();
            evnt.onlineIndex = onlineIndex;
            evnt.Send();
        }
        else {
            var evnt = InitializePlayerDataReady.Create();
            evnt.onlineIndex = onlineIndex;
            evnt.Send();
        }
    }

	/// <summary>
	/// The index passed in is sent as the online index.
	/// </summary>
	void SendAIReadyEvent(int localIndex) {
		var evnt = InitializePlayerDataReady.Create();
		evnt.onlineIndex = localIndex;
		evnt.Send();
	}

    public override void ActivateCutscene() {
        base.ActivateCutscene();
        willyAnimator.SetTrigger("Open");
        DLog.Log("Open willy");
    }

	/// <summary>
	/// Works only while the puncher's fire item is active, and robs each punchee once per turn. It
	/// takes the smaller of 2500 and the punchee's score, so a punchee with 1800 points loses all
	/// 1800 to the puncher.
	/// </summary>
	public void OnHit(int puncher, int punchee) {
		DLog.Log(string.Format("OnHit::Puncher{0} - Punchee{1}", puncher, punchee));
		if (usingItemThisTurn[puncher] == 4 && !item_stolenCoins[punchee]) {
			item_stolenCoins[punchee] = true;

			int takeAmount = Mathf.Min(2500, GameManagerBase.instance.GetPlayerBGScore(punchee));

			var scoreEvnt0 = BG_ScoreChange.Create();
			scoreEvnt0.onlineIndex = puncher;
			scoreEvnt0.scoreDelta = takeAmount;
			scoreEvnt0.isGameScore = true;
			scoreEvnt0.playSFX = true;
			scoreEvnt0.Send();

			var scoreEvnt = BG_ScoreChange.Create();
			scoreEvnt.onlineIndex = punchee;
			scoreEvnt.scoreDelta = -takeAmount;
			scoreEvnt.isGameScore = true;
			scoreEvnt.playSFX = true;
			scoreEvnt.Send();

			var stealCoinsEvent = BG_StealCoins.Create(Bolt.GlobalTargets.OnlyServer);
			stealCoinsEvent.onlineIndex = puncher;
			stealCoinsEvent.delta = takeAmount;
			stealCoinsEvent.Send();
		}

	}

	public override void ProcessCollisionEnter(GameObject caller, Collision other, string id) {
		base.ProcessCollisionEnter(caller, other, id);
		// An intro die touched by a local player sends a roll of 1–10, since the int Range
		// excludes 11.
		if (id == "Dice") {
			//collision between dice and players
			DLog.Log(other.gameObject.name);
			var comp = other.gameObject.GetComponent<INetworkedGooberCallbacks>();
			if (comp != null) {
				int onlineIndex = comp.GetOnlineIndex();
				if (PlayerManager.instance.players[onlineIndex].isLocal) {
					int rand = UnityEngine.Random.Range(1, 11);
					SendDiceRollEvent(onlineIndex, rand);
				}
			}
		}
		if (id == "DiceTurn") {
			//collision between dice and players
			DLog.Log(other.gameObject.name);
			var comp = other.gameObject.GetComponent<INetworkedGooberCallbacks>();
			if (comp != null) {
				int onlineIndex = comp.GetOnlineIndex();

				DLog.Log("Hit turn dice collision");
				if (!GamesManager.instance.boardGameTurnOrder.WithinRange(currentBoardPlayerTurn)) {
					return;
				}
                // A turn die counts only for a local player whose turn it is. Item 0 widens the
                // roll to 2–20 and item 1 narrows it to 1–3.
                if (PlayerManager.instance.players[onlineIndex].isLocal && GamesManager.instance.boardGameTurnOrder[currentBoardPlayerTurn] == onlineIndex) {
                    int rand = UnityEngine.Random.Range(1, 11);
					if (usingItem[onlineIndex] == 0) {
						rand = UnityEngine.Random.Range(2, 21);
					}
					if (usingItem[onlineIndex] == 1) {
						rand = UnityEngine.Random.Range(1, 4);
					}
					SendDiceRollEvent(onlineIndex, rand);
					
				}
			}
		}
	}

	/// <summary>
	/// Editor menu commands that set or step the networked turn index directly.
	/// </summary>
	[ContextMenu("ChangeBoardPlayerTurn0")]
	public void ChangeBPT0() {
		PlayerManager.instance.networkData.state.boardPlayerTurn = 0;
	}
	[ContextMenu("ChangeBoardPlayerTurn1")]
	public void ChangeBPT1() {
		PlayerManager.instance.networkData.state.boardPlayerTurn = 1;
    }
    [ContextMenu("ChangeBoardPlayerTurn2")]
    public void ChangeBPT2() {
        PlayerManager.instance.networkData.state.boardPlayerTurn = 2;
    }
    [ContextMenu("ChangeBoardPlayerTurn3")]
    public void ChangeBPT3() {
        PlayerManager.instance.networkData.state.boardPlayerTurn = 3;
    }

    [ContextMenu("ChangeBoardPlayerTurn++")]
	public void ChangeBPT4() {
		PlayerManager.instance.networkData.state.boardPlayerTurn++;
	}

	/// <summary>
	/// Runs on every stay contact between a tile trigger and a player. It acts only for the current
	/// turn player, when the tile differs from the one they are on. The tile remembered from the
	/// previous turn is skipped until another tile activates.
	/// </summary>
	public override void ProcessTriggerStay(GameObject caller, Collider other, string id) {
		base.ProcessTriggerStay(caller, other, id);
		if (id == "BG_Tile") {
			var comp = other.gameObject.GetComponent<INetworkedGooberCallbacks>();
			if (comp != null) {
                DLog.Log("PTS: cBPT: " + currentBoardPlayerTurn);
                int onlineIndex = comp.GetOnlineIndex();
                if (currentBoardPlayerTurn >= numPlayers) {
                    DLog.Log("BGTile Error: 1: " + PlayerManager.instance.networkData.state.boardPlayerTurn + " : " + numPlayers);
                    return;
                }
                if (!GamesManager.instance.boardGameTurnOrder.WithinRange(currentBoardPlayerTurn)) {
                    DLog.Log("BGTile Error: 2: " + currentBoardPlayerTurn);
                    return;
                }
				if(onlineIndex != GamesManager.instance.boardGameTurnOrder[currentBoardPlayerTurn] ) {
					DLog.Log("BGTile Error: 3: The player colliding with tile is not his turn " + onlineIndex + " :  + cbpt: " + currentBoardPlayerTurn + " : " + GamesManager.instance.boardGameTurnOrder[currentBoardPlayerTurn]);
					return;
				}
				if (currentTile[onlineIndex] == null || currentTile[onlineIndex].gameObject != caller) {
					BG_Tile tile = caller.gameObject.GetComponent<BG_Tile>();
                    var tileIndex = tile.tileIndex;
                    if(tileIndex != lastTurnTileIndex[onlineIndex]) { //kind of a circular activation bug where we can go back and repress it...
                        ActivateTile(tile, onlineIndex);
                        lastTurnTileIndex[onlineIndex] = -1;
                    }
				}
                else {
                    DLog.Log("BGTile Error: 4: currentTile != null or currentTile == caller");
                }
			}
            else {
                DLog.Log("BGTile Error: 5: We're colliding with something tagged PlayerController but couldn't find INGC; g == null");
            }
		}
	}

    /// <summary>
    /// Ignores indices outside 0–3 and sends at most one roll per player.
    /// </summary>
    public void SendDiceRollEvent(int onlineIndex, int roll) {
        if (!sentDiceRoll.WithinRange(onlineIndex)) {
            return;
        }

        if (!sentDiceRoll[onlineIndex]) {
			sentDiceRoll[onlineIndex] = true;
			var evnt = BG_DiceRoll.Create();
			evnt.onlineIndex = onlineIndex;
			evnt.roll = roll;
			evnt.Send();
		}
	}

	/// <summary>
	/// Stores the roll; Update and the intro logic react to it on later frames.
	/// </summary>
	public override void ReceiveDiceRoll(BG_DiceRoll evnt) {
		diceRolls[evnt.onlineIndex] = evnt.roll;

        DLog.Log("Dice roll: " + evnt.roll + " : player" + evnt.onlineIndex);
	}

    /// <summary>
    /// Resets tiles and dialogs, ends the fire effect and stores the battle flag. For a battle,
    /// each enabled player pays the lesser of the pot and their score. With pot 1000 and scores
    /// 1500, 400 and 2000, the payments are 1000, 400 and 1000, so the real pot becomes 2400.
    /// </summary>
    public override void ReceiveEndTurn(BG_EndTurn evnt) {
        errorEndTurnTimer = 5f;
        for (int i = 0; i < currentTile.Count; i++) {
            if (currentTile[i] != null) {
                currentTile[i].canShowDialog = false;
                if (currentTile[i].dialog != null) {
                    currentTile[i].dialog.gameObject.SetActive(false);
                }
            }
        }
        ResetAllTiles();
        if(playerTargetScaleState[evnt.onlineIndex] == 1) {
            playerTargetScaleState[evnt.onlineIndex] = -1;
		}

        fireParticles[evnt.onlineIndex].gameObject.SetActive(false);

		DLog.Log(string.Format("WPP::RecEndTurn: battle {0} pot {1}", evnt.playBattleGame, evnt.battleGamePot));
		GamesManager.instance.boardGamePlayingBattleGame = evnt.playBattleGame;
		GamesManager.instance.boardGameBattleGamePot = evnt.battleGamePot;

		int actualBattlePot = 0;
		if (evnt.playBattleGame) {
			for (int i = 0; i < 4; i++) {
				if (PlayerManager.instance.players[i].isEnabled) {
					int min = GetScoreMin(i, evnt.battleGamePot);
					AddBGScore(i, -min);
					actualBattlePot += min;
				}
			}
		}
		GamesManager.instance.boardGameBattleGamePot = actualBattlePot;

		state = BoardGameState.PLAYER_TURN_END;
	}

    /// <summary>
    /// Caps an amount at the player's current board score.
    /// </summary>
    public int GetScoreMin(int onlineIndex, int score) {
		int actualScore = GetPlayerBGScore(onlineIndex);
		return Mathf.Min(actualScore, score);
	}

	public override void ReceiveIntroDone(BG_IntroDone evnt) {
		base.ReceiveIntroDone(evnt);
        recIntroDone[evnt.onlineIndex] = true;
    }

	/// <summary>
	/// Sends a random 1–10 roll for the leaving player, unless one was already sent. If it was
	/// their turn, their tile is reset, the turn ends once and the turn die is removed.
	/// </summary>
	public override void PlayerDisconnected(int onlineIndex) {
		base.PlayerDisconnected(onlineIndex);

        SendDiceRollEvent(onlineIndex, UnityEngine.Random.Range(1, 11));

        if (!GamesManager.instance.boardGameTurnOrder.WithinRange(currentBoardPlayerTurn)) {
            return;
        }
        
        if (onlineIndex == GamesManager.instance.boardGameTurnOrder[currentBoardPlayerTurn]) {
            if (!sendEndTurn[onlineIndex]) {
                sendEndTurn[onlineIndex] = true;

                if (currentTile[onlineIndex] != null) {
                    //Reset to this tile
                    currentTile[onlineIndex].Reset(onlineIndex);
                }
                EndTurn();
            }
            if (turnDice[onlineIndex] != null) {
                Destroy(turnDice[onlineIndex]);
            }
        }
	}

	/// <summary>
	/// Ignored when the player already carries a pizza. Otherwise one item moves from the bought
	/// tile's count to the next tile's count; tile 5 with 1 and tile 9 with 0 become 0 and 1. Both
	/// keys must already exist in the dictionary.
	/// </summary>
	public void ReceiveBuyPizza(BG_BuyPizza evnt) {
        DLog.Log("Wpp::RecBuyPizza: thisTile: " + evnt.tileIndex + " - nextTile: " + evnt.nextTileIndex);
		
		if(GamesManager.instance.boardGameHasObject[evnt.onlineIndex]) {
			return;
		}

        GamesManager.instance.boardGameHasObject[evnt.onlineIndex] = true;

        AudioManager.instance.PlayBuyItem(controllers[evnt.onlineIndex].transform);

		SpawnPizza(evnt.onlineIndex, true);

		GamesManager.instance.boardGameTileItems[evnt.tileIndex]--;
        GamesManager.instance.boardGameTileItems[evnt.nextTileIndex]++;
    }

	/// <summary>
	/// Attaches the pizza to the character model's root bone at zero local offset. Confetti sound
	/// is skipped when ignoreSound is set.
	/// </summary>
	public void SpawnPizza(int onlineIndex, bool ignoreSound = false) {
        DLog.Log("WPP::SpawnPizza");
        if (controllers[onlineIndex] != null) {
			GameObject sV = Instantiate(spawnVFX, controllers[onlineIndex].transform.position, Quaternion.identity);
			GameObject piz = Instantiate(pizzaPrefab, controllers[onlineIndex].GetComponent<NetworkedGooberController>().model.rootBone, false);
			piz.transform.localPosition = Vector3.zero;
			pizzas[onlineIndex] = piz;
			SpawnConfettiVFX(controllers[onlineIndex].transform.position, !ignoreSound);
		}
	}

}
