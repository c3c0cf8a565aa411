/*
 * Runs one networked minigame scene: it sets up shared physics, audio and UI state, creates and
 * positions players with the right controllers, keeps the match clock, and ends the match. Awake
 * and Start prepare the scene and create local players. Update first waits until every player has
 * attached and the cover overlay has faded out. After that it updates the score text, music fade,
 * start transition and respawns, advances gameTime, and runs the game-done and game-over steps.
 * Scores live in the scores list: the server clamps them and publishes them to networked state,
 * while clients copy them back from player records. The many empty virtual methods are hooks that
 * network events and collision relays call for subclasses to fill.
 */
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using Chronos;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = System.Random;

/// <summary>
/// Scene-wide singleton reached through instance, which Awake overwrites, so the most recently
/// awoken manager is the one every static caller sees.
/// </summary>
public class GameManagerBase : MonoBehaviour
{
    // Singleton
    public static GameManagerBase instance;

    // Prefab for the player model
    public PlayerType gamePlayerPrefab;
    /// <summary>
    /// When true, the respawn loop in Update reads CharacterControllerBase from each player's
    /// character to decide when to respawn.
    /// </summary>
    public bool usingCharacterController = true;

    // Controllers
    public ControllerLogicBase playerController;
    /// <summary>
    /// Both controllers are templates: AssignController and AttachController add a component of the
    /// same runtime type to a character, then Copy the template's settings into it.
    /// </summary>
    public ControllerLogicBase aiController;
    public ExternalBehaviorTree behaviourTree;

    // Spawn points
    public Transform[] spawns;

    // Audio
    public AudioClip gameMusic;
    /// <summary>
    /// Created by StartGame and parented to this object; while fadingOut is set, Update lowers its
    /// source volume every frame.
    /// </summary>
    public AudioManagerClip musicClip;
    public bool loopMusic;
    /// <summary>
    /// Volume lost per second of clock time; at 0.25, a source at volume 1 reaches 0 after 4
    /// seconds.
    /// </summary>
    public float fadeOutTransitionSpeed = 0.25f;
    public bool fadingOut;
    /// <summary>
    /// Guard that keeps StartGame, which Update may call every frame, from creating more than one
    /// music clip.
    /// </summary>
    public bool musicPlaying;
    /// <summary>
    /// Extra sources faded together with the music; null entries are skipped.
    /// </summary>
    public List<AudioSource> audio;
    public bool playMusic = true;
    /// <summary>
    /// Multiplies AudioManager's gameMusicVolume when the music clip is created.
    /// </summary>
    public float gameMusicVolumeModifier = 1f;

    // Game Modifiers
    public float respawnTime = 5f;
    /// <summary>
    /// When true and the game is not over, Update respawns a player once that character's
    /// dissolveTime exceeds respawnTime.
    /// </summary>
    public bool respawnPlayers = false;
    public bool gameOver = false;
    public bool enableInputAfterTime = false;
    public bool inputEnabled = false;
    public bool createPlayersOnStart = true;
    public float inputDelay = 1;
    /// <summary>
    /// Set by StartGame.
    /// </summary>
    public bool gameStarted = false;
    /// <summary>
    /// Seconds of clock time before the start overlay begins fading; the fade itself lowers
    /// _Transition from 1 at one unit per second, so the default gives roughly two seconds until
    /// StartGame.
    /// </summary>
    public float gameStartTransitionTime = 1f;
    /// <summary>
    /// When true, Update counts the dead players each frame.
    /// </summary>
    public bool handleGameOverOnDeath = false;
    /// <summary>
    /// Seconds left before FixedUpdate loads _levelToLoad; set by SetTransitionDelay, and only
    /// positive values drive the camera move.
    /// </summary>
    private float _delay;
    private String _levelToLoad;
    private Vector3 cameraStartPosition;
    public Image gameStartTransition;
    public bool gameStartTransitionDone;
    public TextMeshProUGUI gameTimer;
    public Image gameTimerClock;
    /// <summary>
    /// Seconds of "Global Time" elapsed since gameStartTransitionDone became true; compared against
    /// timeLimit to end the match.
    /// </summary>
    public float gameTime;
    /// <summary>
    /// Once gameTime exceeds this, UpdateScores stops changing scores and Update runs the game-done
    /// steps.
    /// </summary>
    public float timeLimit = 45f;
    /// <summary>
    /// Makes sure the five countdown warnings are scheduled only once.
    /// </summary>
    private bool startedTimer = false;
    public bool updateScoreTexts = true;
    public Canvas canvas;
    public GameScores scoresText;
    /// <summary>
    /// One slot per player index. AddScore(player, score) and UpdateScores keep each value between
    /// 0 and 1000.
    /// </summary>
    public List<int> scores = new List<int> { 0, 0, 0, 0 };

    /// <summary>
    /// When false, UpdateGameTimeText never schedules the countdown warnings.
    /// </summary>
    public bool doTimerSounds = true;
    public GameObject countdownPrefab;

    public FaceballBehaviour faceball;
    /// <summary>
    /// Maps a player's aiDifficulty to a value through GetAICurve.
    /// </summary>
    public AnimationCurve aiCurve = new AnimationCurve();

    // Score announcement
    private int _winner;

    /* WaitForPlayersTransition */
    public bool waitForPlayersTransition = false;
    /// <summary>
    /// Incremented by each base SetupPlayer(int) call; Update's waiting gate stays closed until
    /// this reaches PlayerManager.allPlayers.
    /// </summary>
    public int numAttached;
    /// <summary>
    /// Full-screen cover whose material float _Transition runs from 1 (covered) to 0; Awake sets it
    /// to 1 when waiting for players, and Update fades it.
    /// </summary>
    public Image transition;
    /// <summary>
    /// Found among the children in Awake and held paused until the cover has fully faded, then
    /// played from time 0.
    /// </summary>
    public MovementSequencer introText;
    public GameObject loadingIcon;

    /// <summary>
    /// One callback slot per player index; Respawn invokes the slot for that player after
    /// recreating it, and null slots are skipped.
    /// </summary>
    protected List<Action<int>> onRespawn = new List<Action<int>>()
    {
        null, null, null, null
    };

    /* Custom Waiting Condition */
    public bool useCustomWaiting = false;

    /// <summary>
    /// Only read when useCustomWaiting is true, and it is invoked directly then, so it must be
    /// assigned before the players finish attaching.
    /// </summary>
    public Func<bool> condition = null;
    /// <summary>
    /// Becomes true on the first frame that numAttached reaches allPlayers; before it is set, that
    /// frame logs the final count once.
    /// </summary>
    public bool attachedReady = false;

    /* Chronos */
    public Clock clock;

    /// <summary>
    /// When true, Update skips all time-limit and game-over handling.
    /// </summary>
    public bool ignoreGameOvertime;

    /* Network Character lists */
    public List<GameObject> characters = new List<GameObject> {
        null, null, null, null
    };

    public List<GameObject> characterObjects = new List<GameObject> {
        null, null, null, null
    }; // DEPRECATED - Remove CAREFUL, some games may use this still

    public List<NetworkedBubbleControllerBehaviour> networkedBubbles = new List<NetworkedBubbleControllerBehaviour>(){
        null, null, null, null
    };

    /// <summary>
    /// When true, Start plays the intro audio at this object's transform.
    /// </summary>
    public bool playIntro = true;

    public List<Vector2> lastPlayerInputs = new List<Vector2>{
        Vector2.zero, Vector2.zero, Vector2.zero, Vector2.zero
    };

    /// <summary>
    /// Seconds the server waits after gameOver before GameOverUpdate loads the next scene.
    /// </summary>
    public float gameOvertime = 3f;
    /* Reset Game Manager */
    public float cameraHeightOffset;
    /// <summary>
    /// Negative values place the camera behind the winner along the camera's own forward axis. For
    /// example, a face at (0,1,0), a forward of (0,0,1), a height offset of 0 and -4.05 give a
    /// target of (0,1,-4.05).
    /// </summary>
    public float cameraDistance = -4.05f;
    /// <summary>
    /// Euler angles the camera root is slerped toward during GameDoneUpdate.
    /// </summary>
    public Vector3 camRot = new Vector3(2.057f, 0.207f, -0.267f);
    /// <summary>
    /// Fraction of the remaining distance covered per second; at 5 with dt 0.02, the camera closes
    /// 10% of the gap each frame, so it eases in rather than arriving.
    /// </summary>
    public float camLerpSpeed = 5f;
    public float camLerpRotSpeed = 1f;
    public GameObject winnerTextPrefab;
    public GameObject winnerVFXPrefab;
    public bool showWinnerVFX = true;
    /* Reset Game Manager */

    [HideInInspector]
    internal bool dialogOpen = false;

    /// <summary>
    /// GameOver subtracts the frame delta on each call and returns while this stays positive, so
    /// GameOver must be called across several frames before it takes effect.
    /// </summary>
    public float gameOverDelay = .5f;
    /// <summary>
    /// Passed to the victory and tie sounds in GameDoneTrigger.
    /// </summary>
    public GameMusicType musicType = GameMusicType.Random;
    public List<StoreItemData> itemDatabase = new List<StoreItemData>();
    public bool isBoardGame;
    public BG_BonusTrophyData bonusTrophyEvent;
    /// <summary>
    /// Filled by GamesManager.ComputeBonusTrophies when bonus trophy data arrives.
    /// </summary>
    public List<int> bonusTrophies = new List<int>() {0, 0, 0, 0};
    /// <summary>
    /// Three rows of four values, one row per trophy in the received event.
    /// </summary>
    public List<List<int>> bonusTrophyData = new List<List<int>>();
    /// <summary>
    /// Set on the first GameDoneTrigger call so its body runs only once; it is set before the
    /// prefab check, so a missing winnerTextPrefab is never retried.
    /// </summary>
    public bool gameDoneTriggered;

    /**
     * Awake
     *
     * Grab our singleton
     * Set the spawn points
     */
    public virtual void Awake()
    {
        // Restores the running missing-player countdown from its configured start value.
        _fixMissingPlayersTimer = fixMissingPlayersTimer;
        instance = this;
        // The scene's template controllers are disabled so they receive no Update calls on the
        // manager object; only the copies added to characters run.
        playerController.enabled = false;
        aiController.enabled = false;
        AudioManager.instance.Reset();
        
        // Physics.gravity and autoSimulation are global settings, so these values stay in force
        // after this scene until something else changes them.
        Physics.gravity = new Vector3(0f, -25f, 0f);
        Physics.autoSimulation = true;
        // Clears the static holdable-object count and state left over from a previous scene.
        HoldableObject.total = 0;
        HoldableObject.Reset();
        
        // Without a wait for players, the cover and loading icon are hidden at once.
        if (!waitForPlayersTransition)
        {
            if (transition != null)
            {
                transition.gameObject.SetActive(false);
            }

            if (loadingIcon != null)
            {
                loadingIcon.gameObject.SetActive(false);
            }
        }
        else
        {
            if (loadingIcon != null)
            {
                loadingIcon.gameObject.SetActive(true);
            }
            // In this branch, transition must be assigned; the cover starts fully opaque so Update
            // can fade it out once players are ready.
            transition.material.SetFloat("_Transition", 1);
            introText = GetComponentInChildren<MovementSequencer>();
            if (introText != null)
            {
                // Held paused so the intro does not play behind the cover.
                introText.paused = true;
            }
        }

        // Disables only the canvases that exist at Awake time; canvases created later are
        // unaffected.
        if (OptionsManager.instance.disableUI)
        {
            var canvases = FindObjectsOfType<Canvas>();
            foreach (var c in canvases)
            {
                c.enabled = false;
            }
        }

        // Update reads this clock's deltaTime, so fades, music fade and game time follow the
        // Chronos time scale.
        clock = Timekeeper.instance.Clock("Global Time");

        // The chat is toggled in both modes; in single player it is also deactivated.
        if (NetworkManager.instance.isSinglePlayer)
        {
            ChatManager.instance.ToggleOffOn();
            ChatManager.instance.Deactivate();
        }
        else
        {
            ChatManager.instance.ToggleOffOn();
        }
    }

    public void OnDestroy()
    {
       
    }

    /**
     * Start
     *
     * Check we have all our refs set up
     * Used to spawn players, now replaced with OnBoltActivity / OnBoltSceneLoaded
     */
    public virtual void Start()
    {
        DLog.Log("GameManagerBase -- Start");
        AI.instance.Reset();
        
        // HACK FIXES
        if (GameTimeManager.instance.paused)
        {
            // Clears a pause state carried over from a previous scene so this one starts running.
            GameTimeManager.instance.paused = false;
        }

        if (playerController == null || aiController == null)
        {
            Debug.Log(Application.loadedLevelName + " is missing a ref to ControllerLogicBase on GameManager");
        }

        // Indexing assumes spawns has at least four entries; a shorter array throws here rather
        // than only logging.
        if (spawns[0] == null || spawns[1] == null || spawns[2] == null || spawns[3] == null)
        {
            Debug.LogError(Application.loadedLevelName + " is missing a ref to respawn");
        }

        // NOTE: In some games, this is done, in OnBoltActivity()
        if (createPlayersOnStart)
        {
            // Only slots that are both local and enabled are created here; other slots are
            // skipped.
            if (PlayerManager.instance.players[0].isLocal && PlayerManager.instance.players[0].isEnabled)
            {
                CreatePlayer(0, spawns[0]);
            }

            if ( PlayerManager.instance.players[1].isLocal && PlayerManager.instance.players[1].isEnabled)
            {
                CreatePlayer(1, spawns[1]);
            }

            if ( PlayerManager.instance.players[2].isLocal && PlayerManager.instance.players[2].isEnabled)
            {
                CreatePlayer(2, spawns[2]);
            }
            
            if ( PlayerManager.instance.players[3].isLocal && PlayerManager.instance.players[3].isEnabled)
            {
                CreatePlayer(3, spawns[3]);
            }
        }

        // The hook runs whether or not players were created above.
        PostSetupPlayers();

        if (gameStartTransition != null)
        {
            Material m = gameStartTransition.material;
            // The start overlay begins fully covering; Update fades it after
            // gameStartTransitionTime has run out.
            m.SetFloat("_Transition", 1);
        }

        if (playIntro)
        {
            AudioManager.instance.PlayIntro(transform);
        }

        if (canvas != null && scoresText != null)
        {
            scoresText.canvas = canvas;
        }
    }

    /// <summary>
    /// Editor context-menu helper that rebuilds spawns from the children named "Respawn 1" to
    /// "Respawn 4". The loops do not stop at the first match, so when names are duplicated the last
    /// matching child wins, and a missing name leaves that slot null. It then picks up controllers
    /// on this object and calls StartGame.
    /// </summary>
    [ContextMenu("SetupRefs")]
    public void SetupRefs()
    {
        spawns = new Transform[4];
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).name == "Respawn 1")
            {
                spawns[0] = transform.GetChild(i);
            }
        }

        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).name == "Respawn 2")
            {
                spawns[1] = transform.GetChild(i);
            }
        }

        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).name == "Respawn 3")
            {
                spawns[2] = transform.GetChild(i);
            }
        }

        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).name == "Respawn 4")
            {
                spawns[3] = transform.GetChild(i);
            }
        }

        // Controller components on this object, if present, become the templates.
        if (GetComponent<ControllerAI>() != null)
        {
            aiController = GetComponent<ControllerAI>();
        }

        if (GetComponent<ControllerPlayer>() != null)
        {
            playerController = GetComponent<ControllerPlayer>();
        }
        StartGame();
    }

    /**
     * AssignControllers
     *
     * Assigns a character controller to the player object
     * depending if they are an AI or not
     */
    private void AssignControllers()
    {
        // Assigns a controller to every player slot, so each slot must already have its player
        // object.
        for (int i = 0; i < PlayerManager.instance.players.Count; i++)
        {
            AssignController(i);
        }
    }

    /// <summary>
    /// Removes any controller found on the player object. It then adds a fresh component of the AI
    /// or player template's type to the Character's character object, copies the template and binds
    /// it to index i. The Add, Copy, Setup order matters because Copy and Setup act on the
    /// component that was just added.
    /// </summary>
    public void AssignController(int i)
    {
        ControllerLogicBase c = PlayerManager.instance.players[i].player.GetComponent<ControllerLogicBase>();
        if (c != null)
        {
            Destroy(c);
        }

        if (PlayerManager.instance.players[i].isAI)
        {
            PlayerManager.instance.players[i].player.GetComponent<Character>().character.AddComponent(aiController.GetType());
            PlayerManager.instance.players[i].player.GetComponent<Character>().character.GetComponent<ControllerLogicBase>().Copy(aiController);
            PlayerManager.instance.players[i].player.GetComponent<Character>().character.GetComponent<ControllerLogicBase>().Setup(i);
        }
        else
        {
            PlayerManager.instance.players[i].player.GetComponent<Character>().character.AddComponent(playerController.GetType());
            PlayerManager.instance.players[i].player.GetComponent<Character>().character.GetComponent<ControllerLogicBase>().Copy(playerController);
            PlayerManager.instance.players[i].player.GetComponent<Character>().character.GetComponent<ControllerLogicBase>().Setup(i);
        }
    }

    /// <summary>
    /// Empty AI hooks; the base manager runs no AI.
    /// </summary>
    public virtual void RunAI(GameObject ai)
    {
    }

    public virtual void RunFixedUpdateAI(GameObject ai)
    {
    }

    public virtual void RunFixedUpdateAI(GameObject ai, int frame)
    {
        
    }

    /// <summary>
    /// DestroyImmediate removes the old controller at once, so the GetComponent calls that follow
    /// return the newly added component rather than the one being removed, which a deferred Destroy
    /// would still leave in place this frame.
    /// </summary>
    public void AttachController(PhysicalCharacterController pcc, int controllerNum)
    {
        ControllerLogicBase c = pcc.GetComponent<ControllerLogicBase>();
        if (c != null)
        {
            DestroyImmediate(c);
        }

        pcc.gameObject.AddComponent(playerController.GetType());
        pcc.gameObject.GetComponent<ControllerLogicBase>().Copy(playerController);
        pcc.gameObject.GetComponent<ControllerLogicBase>().Setup(controllerNum);
    }

    /// <summary>
    /// Same as AssignController(int), but with the caller choosing the template instead of the AI
    /// or player template.
    /// </summary>
    protected void AssignController(int i, ControllerLogicBase controller)
    {
        ControllerLogicBase c = PlayerManager.instance.players[i].player.GetComponent<ControllerLogicBase>();
        if (c != null)
        {
            Destroy(c);
        }

        PlayerManager.instance.players[i].player.GetComponent<Character>().character.AddComponent(controller.GetType());
        PlayerManager.instance.players[i].player.GetComponent<Character>().character.GetComponent<ControllerLogicBase>().Copy(controller);
        PlayerManager.instance.players[i].player.GetComponent<Character>().character.GetComponent<ControllerLogicBase>().Setup(i);
    }

    /// <summary>
    /// Checks only slots 0 to 3 and returns true only when all four are marked dead, so any enabled
    /// or disabled slot not flagged isDead gives false.
    /// </summary>
    public bool AllPlayersDead()
    {
        bool allDead = true;
        for (int i = 0; i < 4; i++)
        {
            if (!PlayerManager.instance.players[i].isDead)
            {
                allDead = false;
                break;
            }
        }

        return allDead;
    }

    /// <summary>
    /// Repositions every player slot at its spawn, so spawns needs one entry per slot, then runs
    /// the PostSetupPlayers hook.
    /// </summary>
    private void SpawnPlayers()
    {
        for (int i = 0; i < PlayerManager.instance.players.Count; i++)
        {
            SpawnPlayer(i);
        }

        PostSetupPlayers();
    }

    protected virtual void PostSetupPlayers()
    {
        
    }

    /// <summary>
    /// Moves both the player root and its character to the spawn, but applies the spawn rotation to
    /// the character only. It then clears isDead and runs SetupPlayer.
    /// </summary>
    protected void SpawnPlayer(int i)
    {
        PlayerManager.instance.players[i].player.transform.position = spawns[i].position;
        PlayerManager.instance.players[i].player.GetComponent<Character>().character.transform.position = spawns[i].position;
        PlayerManager.instance.players[i].player.GetComponent<Character>().character.transform.rotation = spawns[i].rotation;
        PlayerManager.instance.players[i].isDead = false;
        SetupPlayer(i);
    }

    /// <summary>
    /// The base version only counts attachments; if an override does not call it while
    /// waitForPlayersTransition is set, numAttached never reaches allPlayers and Update stays in
    /// its waiting gate.
    /// </summary>
    public virtual void SetupPlayer(int i)
    {
        numAttached++;
    }

    /// <summary>
    /// Logs an error only; callers should use the index overload.
    /// </summary>
    public virtual void SetupPlayer(GameObject player)
    {
        Debug.LogError("SetupPlayer(gameobject) is depreciated");
    }

    /// <summary>
    /// Only the host or offline game changes scores; network clients return at once. The result is
    /// floored at 0 but has no upper cap, unlike the two-argument overload.
    /// </summary>
    public virtual void AddScore(int player, int target, int score)
    {
        if (BoltNetwork.isClient)
        {
            return;
        }

        scores[player] += score;

        if (scores[player] <= 0)
        {
            scores[player] = 0;
        }
    }

    /// <summary>
    /// Clamps to 0..1000 after adding: 990 plus 25 gives 1000, and 10 minus 30 gives 0. Clients log
    /// the call but leave scores unchanged.
    /// </summary>
    public virtual void AddScore(int player, int score)
    {
        BoltConsole.Write("AddScore(): " + player + " : score: " + score);

        if (BoltNetwork.isClient)
        {
            return;
        }

        scores[player] += score;

        if (scores[player] <= 0)
        {
            scores[player] = 0;
        }

        if (scores[player] > 1000)
        {
            scores[player] = 1000;
        }
    }

    /// <summary>
    /// Scores freeze once gameTime passes timeLimit. The server clamps them and writes them to the
    /// networked state, while clients overwrite their local copy with each player's gameScore.
    /// </summary>
    public void UpdateScores()
    {
        if (gameTime > timeLimit)
        {
            // If we are overtime, do nothing
            return;
        }

        if (BoltNetwork.isServer)
        {
            for (int i = 0; i < 4; i++)
            {
                if (scores[i] < 0)
                {
                    scores[i] = 0;
                }

                if (scores[i] > 1000)
                {
                    scores[i] = 1000;
                }

                PlayerManager.instance.networkData.state.gameScores[i] = scores[i];
            }
        }
        else
        {
            for (int i = 0; i < 4; i++)
            {
                scores[i] = PlayerManager.instance.players[i].gameScore;
            }
        }
    }

    public virtual void ActivateCutscene()
    {
    }

    /// <summary>
    /// Running countdown for respawning missing players; Awake resets it from
    /// fixMissingPlayersTimer.
    /// </summary>
    public float _fixMissingPlayersTimer = 5f;
    public float fixMissingPlayersTimer = 5f;

    public virtual void Update()
    {
        // Chronos-scaled delta, shared by the cover fade and the end-of-game updates below.
        float dt = clock.deltaTime;
        // While waiting, Update returns early until all players are attached, any custom condition
        // holds and the cover has faded. Nothing further down runs during that time, including
        // score text, music and game time.
        if (waitForPlayersTransition)
        {
            if (numAttached < PlayerManager.instance.allPlayers)
            {
                DLog.Log($"numAttached:{numAttached}/{PlayerManager.instance.allPlayers}");
                // coming back from a mobile game we can't guarantee that all the players will respawn in time
                if (BoltNetwork.isServer)
                {
                    for (int i = 0; i < PlayerManager.instance.allPlayers; i++)
                    {
                        if (PlayerManager.instance.players[i].player == null && PlayerManager.instance.players[i].isLocal && PlayerManager.instance.players[i].isEnabled)
                        {
                            DLog.Log(" ---- Player was missing (disconnected during load?) server is spawning him...");
                            // Give it some time to see if the player comes online
                            _fixMissingPlayersTimer -= Time.deltaTime / PlayerManager.instance.allPlayers;
                            if(_fixMissingPlayersTimer <= 0f)
                            {
                                DLog.Log("Timer up!");
                                // Once the timer has run out, the server creates the missing local
                                // player at its own spawn point; the check after it logs if the
                                // attach count has overshot.
                                CreatePlayer(i, spawns[i]);
                                if (numAttached > PlayerManager.instance.allPlayers)
                                {
                                    DLog.Log("we attached too many players!!! " + numAttached);
                                }
                            }
                        }
                    }
                }
                return;
            }

            if (!attachedReady)
            {
                DLog.Log($"numAttached:{numAttached}/{PlayerManager.instance.allPlayers}");
            }
            
            attachedReady = true;

            // The custom condition is checked after all players have attached and before the cover
            // starts fading.
            if (attachedReady && useCustomWaiting && !condition())
            {
                DLog.Log("Waiting on custom condition...");
                return;
            }
            
            if (loadingIcon != null)
            {
                loadingIcon.gameObject.SetActive(false);
            }
            // The cover fades by the clock delta, so from 1 it takes one second at normal time
            // scale. Update keeps returning until it reaches exactly 0, thanks to the clamp.
            float f = transition.material.GetFloat("_Transition");
            
            // use chronos time here since this is the only UI timer
            f -= dt;
            f = Mathf.Clamp01(f);
            transition.material.SetFloat("_Transition", f);
            
            if (f != 0)
            {
                return;
            }

            // Starts the intro from its beginning while it is still paused.
            if (introText != null && introText.paused)
            {
                introText.GotoAndPlay(0f);
            }
        }

        // scoresText.text must have at least as many entries as scores.
        if (updateScoreTexts && scoresText != null)
        {
            for (int i = 0; i < scores.Count; i++)
            {
                scoresText.text[i].text = scores[i].ToString();
            }
        }
        
        // Virtual hook, applied every frame, that sets the music speed.
        SetMusicTimescale();
        
        // The volumes drop a little each frame for as long as fadingOut stays set.
        if (fadingOut)
        {
            if (musicClip != null)
            {
                musicClip.source.volume -= clock.deltaTime * fadeOutTransitionSpeed;
            }
            for (int i = 0; i < audio.Count; i++)
            {
                if (audio[i] != null)
                {
                    audio[i].volume -= clock.deltaTime * fadeOutTransitionSpeed;
                }
            }
        }

        // Once the delay is spent and the overlay has faded to 0, gameStartTransitionDone is set
        // and StartGame runs on every later frame; StartGame's musicPlaying guard keeps the music
        // from being created again.
        if (gameStartTransition != null)
        {
            gameStartTransitionTime -= clock.deltaTime;
            if (gameStartTransitionTime < 0)
            {
                float f = gameStartTransition.material.GetFloat("_Transition");
                f -= clock.deltaTime;
                gameStartTransition.material.SetFloat("_Transition", Mathf.Clamp01(f));
                if (f <= 0)
                {
                    gameStartTransitionDone = true;
                    StartGame();
                }
            }
        }
        else
        {
            // Without a start overlay, StartGame runs every frame, but gameStartTransitionDone is
            // never set in this path, so gameTime stays put unless something else sets that flag.
            StartGame();
        }

        if (respawnPlayers && !gameOver)
        {
            for (int i = 0; i < PlayerManager.instance.players.Count; i++)
            {
                if (PlayerManager.instance.players[i].player != null && usingCharacterController)
                {
                    // Every live player's character must carry a CharacterControllerBase here.
                    // Respawn triggers only after dissolveTime passes respawnTime; until then,
                    // ragdolling or dead characters just log their progress.
                    CharacterControllerBase cc = PlayerManager.instance.players[i].player.GetComponent<Character>().character.GetComponent<CharacterControllerBase>(); 
                    if (cc.dissolveTime > respawnTime)
                    {
                        Respawn(i);
                    }
                    else if (cc.ragdolling || cc.dead)
                    {
                        Debug.Log("WAITING TO RESPAWN: " + PlayerManager.instance.players[i].player.GetComponent<Character>().character.GetComponent<CharacterControllerBase>().dissolveTime + " : " + respawnTime);
                    }
                }
            }
        }

        // Counts the players flagged dead across all slots.
        if (handleGameOverOnDeath)
        {
            // If 3 players are dead, everyone else wins                    
            int deadPlayersCount = 0;
            for (int i = 0; i < PlayerManager.instance.players.Count; i++)
            {
                if (PlayerManager.instance.players[i].isDead)
                {
                    deadPlayersCount++;
                }
            }

            if (deadPlayersCount >= 3)
            {
            }
        }

        if (gameStartTransitionDone)
        {
            // Same "Global Time" clock as the clock field, so game time follows Chronos scaling.
            gameTime += Timekeeper.instance.Clock("Global Time").deltaTime;
        }

        // Runs every frame after the waiting gate, including before the start transition finishes.
        UpdateGameTimeText(gameTime);

        if (!ignoreGameOvertime)
        {
            // Past the time limit, the winner display fires once and the camera moves toward the
            // winner every frame.
            if (gameTime > timeLimit)
            {
                if (!gameDoneTriggered)
                {
                    GameDoneTrigger();
                }
                GameDoneUpdate(dt);
            }
            else if (gameOver)
            {
                GameDoneTrigger();
                GameDoneUpdate(dt);
            }

            if (gameOver)
            {
                GameOverUpdate(dt);
            }
        }
    }

    /// <summary>
    /// Only the server counts down gameOvertime. When it reaches 0, it loads the board game if one
    /// is in progress, otherwise the score screen, and starts the music fade.
    /// </summary>
    public void GameOverUpdate(float dt)
    {
        if (!BoltNetwork.isServer)
        {
            return;
        }

        gameOvertime -= dt;
        if (gameOvertime <= 0)
        {
            if (GamesManager.instance.playingBoardGame)
            {
                GamesManager.instance.LoadBoardGame();
            }
            else
            {
            
                GamesManager.instance.LoadScoreScreen();
            }
            fadingOut = true;
        }
    }

    /// <summary>
    /// Uses each player's networked gameScore, not the local scores list, and skips disabled slots.
    /// Returns the index of the single highest score, or -1 on a tie. For [3,7,7,1], index 1 leads
    /// but index 2 also has 7, giving -1. Because highestScore starts at 0, a game where every
    /// enabled player has 0 and at least two slots are enabled also returns -1, while a lone
    /// enabled player with 0 wins.
    /// </summary>
    public int GetWinner()
    {
        int potentialWinner = 0;
        int highestScore = 0;
        bool tie = false;
        for (int i = 0; i < 4; i++)
        {
            if (!PlayerManager.instance.players[i].isEnabled)
            {
                continue;
            }
            if (PlayerManager.instance.players[i].gameScore > highestScore)
            {
                highestScore = PlayerManager.instance.players[i].gameScore;
                potentialWinner = i;
            }
        }

        for (int i = 0; i < 4; i++)
        {
            if (potentialWinner == i)
            {
                continue;
            }

            if (!PlayerManager.instance.players[i].isEnabled)
            {
                continue;
            }
            if (PlayerManager.instance.players[i].gameScore == highestScore)
            {
                tie = true;
            }
        }

        if (tie)
        {
            potentialWinner = -1;
        }

        DLog.Log("The winner is: " + potentialWinner);
        return potentialWinner;
    }

    /// <summary>
    /// Shows the winner canvas once. On a clear winner, it plays the victory sound at the camera
    /// root, shows the winner's name in their player colour, hides the draw label and may spawn VFX
    /// at the winner's face. On a tie, it plays the tie sound, hides the winner labels and sets the
    /// draw label's alpha to 0.
    /// </summary>
    public virtual void GameDoneTrigger()
    {
        if (gameDoneTriggered)
        {
            return;
        }
        gameDoneTriggered = true;
        

        if (winnerTextPrefab == null)
        {
            return;
        }
        
        WinnerCanvas o = Instantiate(winnerTextPrefab).GetComponent<WinnerCanvas>();
        int winner = GetWinner();
        bool tie = false;
        if (winner == -1)
        {
            tie = true;
        }
        
        if (!tie)
        {
            AudioManager.instance.PlayMinigameVictory(ScreenShake.instance.camera.gameObject.transform.root.transform, musicType);
            o.winnerName.text = PlayerManager.instance.players[winner].playerName.ToString();
            o.winnerName.color = PlayerManager.instance.colors[PlayerManager.instance.players[winner].PlayerColorIndex].color;
            o.draw.enabled = false;

            if (showWinnerVFX)
            {
                // Position wasn't public to override camera - I don't want to break other games so I'm leaving it
                Vector3 spawnPos = GetWinnerFacePos(winner);
                GameObject vfx = Instantiate(winnerVFXPrefab, spawnPos, Quaternion.identity);
            }
        }
        else
        {
            AudioManager.instance.PlayMinigameTie(ScreenShake.instance.camera.gameObject.transform.root.transform, musicType);
            o.theWinnerIs.enabled = false;
            o.winnerName.enabled = false;
            o.draw.alpha = 0f;
        }
    }

    /// <summary>
    /// Reads the face or body position from the component that matches gamePlayerPrefab; the Bubble
    /// and Bumpercar types both use the bubble controller's proxy. Any other type returns
    /// Vector3.zero.
    /// </summary>
    public Vector3 GetWinnerFacePos(int winner)
    {
        Vector3 spawnPos = new Vector3();

        switch (gamePlayerPrefab)
        {
            case PlayerType.GooberController:
                spawnPos = PlayerManager.instance.players[winner].player.GetComponent<NetworkedGooberController>().ragdoll.muscles[11].joint.transform.position;
                break;
            case PlayerType.GooberBubble:
                spawnPos = PlayerManager.instance.players[winner].player.GetComponent<NetworkedBubbleControllerBehaviour>().proxy.transform.position;
                break;
            case PlayerType.GooberEating:
                spawnPos = PlayerManager.instance.players[winner].player.GetComponent<NetworkedGooberEatingController>().model.transform.position;
                break;
            case PlayerType.GooberBumpercar:
                spawnPos = PlayerManager.instance.players[winner].player.GetComponent<NetworkedBubbleControllerBehaviour>().proxy.transform.position;
                break;
            case PlayerType.GooberTotem:
                spawnPos = PlayerManager.instance.players[winner].player.GetComponent<NetworkedGooberTotemController>().model.transform.position;
                break;
            case PlayerType.GooberPaperboy:
                spawnPos = PlayerManager.instance.players[winner].player.GetComponent<NetworkedGooberPaperboyController>().model.transform.position;
                break;
        }

        return spawnPos;
    }

    /// <summary>
    /// Does nothing on a tie or when the winner has no player object. Otherwise it turns the camera
    /// root toward camRot, then reads its forward axis after that rotation step. It uses that axis
    /// to place the target behind and above the winner's face and eases the root toward it.
    /// </summary>
    public virtual void GameDoneUpdate(float dt)
    {
        int winner = GetWinner();
        if (winner == -1)
        {
            return;
        }
        if (PlayerManager.instance.players[winner].player != null)
        {
            ScreenShake.instance.camera.gameObject.transform.root.transform.rotation = Quaternion.Slerp(
                ScreenShake.instance.camera.gameObject.transform.root.transform.rotation, Quaternion.Euler(camRot),
                camLerpRotSpeed * dt);
            
            Vector3 charForward = ScreenShake.instance.camera.gameObject.transform.root.transform.forward;

            Vector3 spawnPos = GetWinnerFacePos(winner);

            // Pick a position behind them / in case it's a minigame, look slightly above as well
            Vector3 desiredPos = spawnPos + Vector3.up * cameraHeightOffset + charForward * cameraDistance;

            ScreenShake.instance.camera.gameObject.transform.root.transform.position = Vector3.Lerp(
                ScreenShake.instance.camera.gameObject.transform.root.transform.position, desiredPos, camLerpSpeed * dt);
        }
    }

    /// <summary>
    /// DestroyImmediate removes the old player object before CreatePlayer runs, so the slot never
    /// holds two player objects in the same frame. No spawn point is passed, and the slot's
    /// onRespawn callback runs afterward.
    /// </summary>
    public virtual void Respawn(int playerNum)
    {
        Debug.Log("GameManagerBase::Respawning player: " + playerNum);
        if (PlayerManager.instance.players[playerNum].player != null)
        {
            DestroyImmediate(PlayerManager.instance.players[playerNum].player);
        }

        CreatePlayer(playerNum, null);

        onRespawn[playerNum]?.Invoke(playerNum);
    }

    /// <summary>
    /// Base behaviour keeps the music at normal speed; subclasses can override to vary it.
    /// </summary>
    public virtual void SetMusicTimescale()
    {
        AudioManager.instance.SetMusicSpeed(1);
    }

    /// <summary>
    /// Below 10 seconds the text shows one decimal place, so 9.46 shows "9.5"; otherwise it is
    /// rounded to a whole number, so 12.7 shows "13". The first call with time at or below 5
    /// schedules the five warnings by method name, one second apart.
    /// </summary>
    public virtual void UpdateGameTimeText(float time)
    {
        if (gameTimer == null)
        {
            return;
        }

        if (time < 10)
        {
            gameTimer.text = time.ToString("0.0");
        }
        else
        {
            gameTimer.text = time.ToString("0");
        }

        if (doTimerSounds && time <= 5f && !startedTimer)
        {
            startedTimer = true;
            Invoke("PlayUIWarning5", 0f);
            Invoke("PlayUIWarning4", 1f);
            Invoke("PlayUIWarning3", 2f);
            Invoke("PlayUIWarning2", 3f);
            Invoke("PlayUIWarning1", 4f);
        }
    }

    /// <summary>
    /// Each warning spawns a countdown number and plays the timer warning sound at the main camera.
    /// </summary>
    private void PlayUIWarning5()
    {
        CreateCountdown("5");
        AudioManager.instance.PlayUITimerWarning(Camera.main.transform);
    }

    private void PlayUIWarning4()
    {
        CreateCountdown("4");
        AudioManager.instance.PlayUITimerWarning(Camera.main.transform);
    }

    private void PlayUIWarning3()
    {
        CreateCountdown("3");
        AudioManager.instance.PlayUITimerWarning(Camera.main.transform);
    }

    private void PlayUIWarning2()
    {
        CreateCountdown("2");
        AudioManager.instance.PlayUITimerWarning(Camera.main.transform);
    }

    private void PlayUIWarning1()
    {
        CreateCountdown("1");
        AudioManager.instance.PlayUITimerWarning(Camera.main.transform);
    }

    /// <summary>
    /// The prefab must contain a TextMeshProUGUI child, because the text is set without a null
    /// check.
    /// </summary>
    private void CreateCountdown(string text)
    {
        if (countdownPrefab == null)
        {
            return;
        }
        GameObject instance = Instantiate(countdownPrefab);
        TextMeshProUGUI cdText = instance.GetComponentInChildren<TextMeshProUGUI>();
        cdText.text = text;
    }

    /**
     * FixedUpdate
     */
    public virtual void FixedUpdate()
    {
        // While _delay is positive, it counts down in fixed steps. The level loads only on the
        // step where it crosses 0, because after that the outer check fails.
        if (_delay > 0)
        {
            _delay -= Time.fixedDeltaTime;
            if (_delay <= 0)
            {
                Debug.Log("GameManagerBase::Post game - Transitioning to new scene now that delay is up");
                TransitionManager.instance.LoadLevel(_levelToLoad, false, false);
            }

            float dt = Time.fixedDeltaTime;

            // The target sits 3 units ahead of and 1 unit above the winner's character. The camera
            // looks at the point 1 unit straight above the character, since the forward offset is
            // subtracted back out.
            Vector3 newDestPos = PlayerManager.instance.players[_winner].player.GetComponent<Character>().character.transform.position + PlayerManager.instance.players[_winner].player.GetComponent<Character>().character.transform.forward.normalized * 3 + Vector3.up * 1;
            Camera.main.GetComponent<CameraContainer>().container.transform.LookAt(
                newDestPos
                - PlayerManager.instance.players[_winner].player.GetComponent<Character>().character.transform.forward.normalized * 3
            );
            // With the default 5-second delay, t goes from 0 to 1 over the first second and then
            // holds. With a 2-second delay, t starts at 3, clamps to 1 and the camera snaps
            // straight to the target.
            Camera.main.GetComponent<CameraContainer>().container.transform.position = Vector3.Lerp(cameraStartPosition, newDestPos, Mathf.Clamp01(5 - _delay));
        }
    }

    /// <summary>
    /// Re-enables input on every call. The music is created only once, using AudioManager's default
    /// track when no gameMusic is set, and is parented to this object so it goes away with the
    /// manager.
    /// </summary>
    public void StartGame()
    {
        EnableInput();

        gameStarted = true;

        if (playMusic)
        {
            if (!musicPlaying)
            {
                musicPlaying = true;
                if (gameMusic == null)
                {
                    musicClip = AudioManager.instance.CreateMusic(AudioManager.instance.defaultGameMusic, AudioManager.instance.gameMusicVolume * gameMusicVolumeModifier, loopMusic);
                    musicClip.gameObject.transform.parent = transform;
                }
                else
                {
                    musicClip = AudioManager.instance.CreateMusic(gameMusic, AudioManager.instance.gameMusicVolume * gameMusicVolumeModifier, loopMusic);
                    musicClip.gameObject.transform.parent = transform;
                }
            }
        }
    }
    
    /// <summary>
    /// Slots without a player object are skipped; the controller may sit on the player or on any
    /// child.
    /// </summary>
    private void EnableInput()
    {
        for (int i = 0; i < PlayerManager.instance.players.Count; i++)
        {
            if (PlayerManager.instance.players[i].player != null)
            {
                PlayerManager.instance.players[i].player.GetComponentInChildren<ControllerLogicBase>().enableInput = true;
            }
        }
    }

    /// <summary>
    /// Turns input off in every slot by clearing enableInput on the controller found on each player
    /// object itself.
    /// </summary>
    private void DisableInput()
    {
        for (int i = 0; i < PlayerManager.instance.players.Count; i++)
        {
            PlayerManager.instance.players[i].player.GetComponent<ControllerLogicBase>().enableInput = false;
        }
    }

    /// <summary>
    /// Lets PlayerManager build the player for slot i from gamePlayerPrefab at the given spawn.
    /// </summary>
    public virtual void CreatePlayer(int i, Transform spawn = null)
    {
        PlayerManager.instance.CreatePlayer(i, gamePlayerPrefab, spawn);
    }

    // ReSharper disable once RedundantAssignment
    public virtual void GameOver(List<int> scores)
    {
        if (gameOver)
        {
            return;
        }

        Debug.Log("GameManagerBase::GameOver() - Scores: " + scores);
        for (int i = 0; i < 4; i++)
        {
            DLog.Log(string.Format("Scores[{0}]: {1}", i, scores[i]));
        }

        gameOverDelay -= Time.deltaTime;
        if (gameOverDelay > 0)
        {
            return;
        }

        // Indexes players by the same position, so players needs at least as many entries as
        // scores.
        for (int i = 0; i < scores.Count; i++)
        {
            if (PlayerManager.instance.players[i].isAI)
            {
                if (OptionsManager.instance.aiSettings == 0)
                {
                    scores[i] = 0;
                }
            }

            if (scores[i] == 999)
            {
                scores[i] = 1000;
            }
        }

        if (BoltNetwork.isServer)
        {
            Game_ScoreConfirmationEvent e = Game_ScoreConfirmationEvent.Create();
            e.gameID = GamesManager.instance.numGamesPlayed;
            e.score1 = scores[0];
            e.score2 = scores[1];
            e.score3 = scores[2];
            e.score4 = scores[3];
            e.Send();
        }
        
        gameOver = true;
        GameDoneTrigger();
        
        fadingOut = true;

        if (BoltNetwork.isServer && GamesManager.instance.playingBoardGame)
        {
            PlayerManager.instance.networkData.state.boardTurn++;
        }
    }

    public virtual void BG_PlayerScoreChanged(BG_ScoreChange evnt)
    {
        
    }

    /// <summary>
    /// The base version only returns early when not on the server.
    /// </summary>
    public virtual void PlayerDisconnected(int onlineIndex)
    {
        if (!BoltNetwork.isServer)
        {
            return;
        }
    }

    public virtual void ReceiveTrophyEvent(int onlineIndex)
    {
    }

    public virtual void ReceiveForceShowMinigameEvent()
    {
        
    }

    /// <summary>
    /// Sums this player's entry from every confirmed game. For example, confirmations of 5 and 7
    /// give 12. Each stored list must have an entry at the player index.
    /// </summary>
    public int GetPlayerScores(int player)
    {
        int playerTotal = 0;
        if (PlayerManager.scoreConfirmations.Count == 0)
        {
            return playerTotal;
        }

        foreach (KeyValuePair<int, List<int>> kvp in PlayerManager.scoreConfirmations)
        {
            playerTotal += kvp.Value[player];
        }

        return playerTotal;
    }

    /// <summary>
    /// Keeps a running total that is floored at 0 after every entry, so the order of entries
    /// matters. [10, -15, 3] goes 10, 0, 3 and ends at 3, not -2; [-5, 10] ends at 10. A missing or
    /// empty record gives 0.
    /// </summary>
    public int GetPlayerBGScore(int player)
    {
        int score = 0;
        if (PlayerManager.bg_scoreChanges == null)
        {
            return 0;
        }
        
        if (PlayerManager.bg_scoreChanges.Count == 0)
        {
            return 0;
        }

        if (!PlayerManager.bg_scoreChanges.ContainsKey(player))
        {
            return 0;
        }

        if (PlayerManager.bg_scoreChanges[player] == null)
        {
            return 0;
        }
        
        List<int> tmp = PlayerManager.bg_scoreChanges[player];
        for (int i = 0; i < tmp.Count; i++)
        {
            score += (int)tmp[i];
            score = (int)Mathf.Max(0, score);
        }

        return (int)Mathf.Max(0, score);
    }

    /// <summary>
    /// A tie (-1) becomes player 0, so FixedUpdate always has a valid player to frame.
    /// </summary>
    public void SetTransitionDelay(String levelToLoad, float time = 5f)
    {
        _delay = time;
        _levelToLoad = levelToLoad;
        _winner = Mathf.Max(0, GetWinner());
    }

    /// <summary>
    /// Evaluates aiCurve at the player's aiDifficulty.
    /// </summary>
    public float GetAICurve(int player)
    {
        return aiCurve.Evaluate(PlayerManager.instance.players[player].aiDifficulty);
    }

    /// <summary>
    /// Forwards the input only when the index is valid, the player object exists and it has a
    /// NetworkedGooberBubbleController; every other case is ignored.
    /// </summary>
    public virtual void ReceiveInputEvent(NInputState e)
    {
        Debug.Log("Received input");

        if (!IsPlayerIndex(e.onlineIndex))
        {
            return;
        }

        // ReSharper disable once UseNullPropagation
        if (PlayerManager.instance.players[e.onlineIndex].player != null)
        {
            if (PlayerManager.instance.players[e.onlineIndex].player.GetComponent<NetworkedGooberBubbleController>() != null)
            {
                NetworkedGooberBubbleController goober = PlayerManager.instance.players[e.onlineIndex].player.GetComponent<NetworkedGooberBubbleController>();
                goober.ReceiveInputEvent(e);
            }
        }
    }

    /// <summary>
    /// Same routing as the full input event, for the empty input state.
    /// </summary>
    public virtual void ReceiveInputEvent(NInputStateEmpty e)
    {
        if (!IsPlayerIndex(e.onlineIndex))
        {
            return;
        }

        // ReSharper disable once UseNullPropagation
        if (PlayerManager.instance.players[e.onlineIndex].player != null)
        {
            if (PlayerManager.instance.players[e.onlineIndex].player.GetComponent<NetworkedGooberBubbleController>() !=
                null)
            {
                NetworkedGooberBubbleController goober = PlayerManager.instance.players[e.onlineIndex].player
                    .GetComponent<NetworkedGooberBubbleController>();
                goober.ReceiveInputEvent(e);
            }
        }
    }

    /// <summary>
    /// Only id 0 (eat) has a sound here; any other id is ignored.
    /// </summary>
    public virtual void ReceiveSFXEvent(Game_PlaySFX e)
    {
        int sfx = e.sfxID;
        switch (sfx)
        {
            case 0: // Eat 
                AudioManager.instance.PlayEatSound(e.position);
                break;
        }
    }

    /// <summary>
    /// Empty base hooks for network and board-game events, for subclasses to override.
    /// </summary>
    public virtual void ReceiveScoreEvent(int onlineIndex, int score)
    {
    }
    
    public virtual void ReceiveFrameEvent(int frame, int eventId)
    {
    }

    public virtual void ReceiveDiceRoll(BG_DiceRoll evnt)
    {
    }

    public virtual void ReceiveIntroDone(BG_IntroDone evnt)
    {
        
    }

    public virtual void ReceiveEndTurn(BG_EndTurn evnt)
    {
    }

    public virtual void ReceiveStartTurn(BG_TurnStart evnt)
    {
    }

    /// <summary>
    /// Stores the seed and starts a new System.Random from it, so every machine given the same seed
    /// draws the same sequence.
    /// </summary>
    public virtual void ReceivedRandomSeedBG(int seed)
    {
        GamesManager.instance.boardGameRandomSeed = seed;
        GamesManager.instance.boardGameRandom = new Random(seed);
    }

    /// <summary>
    /// Creates the shared dictionary and the player's list on first use, then appends the change as
    /// a new entry; GetPlayerBGScore later replays these entries in order.
    /// </summary>
    public virtual void AddBGScore(int onlineIndex, int score)
    {
        if (PlayerManager.bg_scoreChanges == null)
        {
            PlayerManager.bg_scoreChanges = new Dictionary<int, List<int>>();
        }
        if (!PlayerManager.bg_scoreChanges.ContainsKey(onlineIndex))
        {
            PlayerManager.bg_scoreChanges.Add(onlineIndex, new List<int>());
        }

        PlayerManager.bg_scoreChanges[onlineIndex].Add(score);
        DLog.Log(string.Format("Player {0} added score {1} and now has {2} score entries", onlineIndex, score, PlayerManager.bg_scoreChanges[onlineIndex].Count));
    }
    
    /// <summary>
    /// True for indexes inside the players list, which guards the network handlers against
    /// out-of-range slots.
    /// </summary>
    private bool IsPlayerIndex(int index)
    {
        return index >= 0 && index < PlayerManager.instance.players.Count;
    }

    /// <summary>
    /// Ignores invalid indexes and negative costs. It records the item in the player's single item
    /// slot, replacing any previous item, and stores the cost as a negative score change.
    /// </summary>
    public virtual void ReceiveBuyItem(BG_BuyItem evnt)
    {
        if (!IsPlayerIndex(evnt.onlineIndex) || evnt.itemCost < 0)
        {
            return;
        }

        GamesManager.instance.boardGameHasItem[evnt.onlineIndex] = evnt.itemId;
        AddBGScore(evnt.onlineIndex, -evnt.itemCost);
    }

    public virtual void ReceiveUseItem(BG_UseItem evnt)
    {
        
    }

    /// <summary>
    /// Stores the event, lays its twelve values out as three rows of four, logs each row with its
    /// trophy id, then asks GamesManager to compute the per-player bonus trophies.
    /// </summary>
    public virtual void RecieveBonusTrophyData(BG_BonusTrophyData evnt)
    {
        bonusTrophyEvent = evnt;
        bonusTrophyData = new List<List<int>>()
        {
            new List<int>() {evnt.t1d0, evnt.t1d1, evnt.t1d2, evnt.t1d3},
            new List<int>() {evnt.t2d0, evnt.t2d1, evnt.t2d2, evnt.t2d3},
            new List<int>() {evnt.t3d0, evnt.t3d1, evnt.t3d2, evnt.t3d3}
        };

        DLog.Log("Bonus trophy data");
        DLog.Log(string.Format("{0} - {1} - {2} - {3} - {4}", evnt.t1id, evnt.t1d0, evnt.t1d1, evnt.t1d2, evnt.t1d3));
        DLog.Log(string.Format("{0} - {1} - {2} - {3} - {4}", evnt.t2id, evnt.t2d0, evnt.t2d1, evnt.t2d2, evnt.t2d3));
        DLog.Log(string.Format("{0} - {1} - {2} - {3} - {4}", evnt.t3id, evnt.t3d0, evnt.t3d1, evnt.t3d2, evnt.t3d3));
        
        bonusTrophies = GamesManager.instance.ComputeBonusTrophies(evnt);
    }

    public virtual void RecieveTileEvent(BG_TileEvent evnt)
    {
        
    }

    /// <summary>
    /// Empty VFX hooks that subclasses can fill.
    /// </summary>
    public virtual void SpawnConfettiVFX(Vector3 position, bool sound = true)
    {
        
    }
    
    public virtual void SpawnSmokeVFX(Vector3 position)
    {
        
    }
    
    public virtual void SpawnExplosionVFX(Vector3 position)
    {
        
    }

    /// <summary>
    /// Empty trigger and collision relays that receive the calling object, the other collider and
    /// an id string.
    /// </summary>
    public virtual void ProcessTriggerEnter(GameObject caller, Collider other, string id)
    {
        
    }
    
    public virtual void ProcessTriggerStay(GameObject caller, Collider other, string id)
    {
        
    }
    
    public virtual void ProcessTriggerExit(GameObject caller, Collider other, string id)
    {
        
    }
    
    public virtual void ProcessCollisionEnter(GameObject caller, Collision other, string id)
    {
        
    }
    
    public virtual void ProcessCollisionStay(GameObject caller, Collision other, string id)
    {
        
    }
    
    public virtual void ProcessCollisionExit(GameObject caller, Collision other, string id)
    {
        
    }
    
    /// <summary>
    /// Empty relays that receive BProcessCollision pairs from both sides of a contact.
    /// </summary>
    public virtual void BProcessCollisionEnter(BProcessCollision caller, BProcessCollision other, string id)
    {
        
    }
    
    public virtual void BProcessCollisionStay(BProcessCollision caller, BProcessCollision other, string id)
    {
        
    }
    
    public virtual void BProcessCollisionExit(BProcessCollision caller, BProcessCollision other, string id)
    {
        
    }
}
