/*
 * Runs the local main-menu lobby. Start resets the session-wide managers, spawns four networked
 * characters at the spawn points and starts the menu music. SetupPlayer links each spawned
 * character to a per-player setup UI filled from that player's stored name, color and costume.
 * Each frame, Update blends the look-at IK weight, sends AI or idle characters wandering, and
 * keeps disabled players' colors valid. While everyoneReady is set, Update switches lights and
 * music, counts the ready players and runs readyTimer down; at zero the server loads the level for
 * the current GameMode. UpdateGameRules should run before that so ApplyGameMode can copy this
 * menu's numbers into GamesManager.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using RootMotion.FinalIK;
using Bolt;
using UnityEngine.UI;

public class CharacterSetupGame : GameManagerBase
{
    //constants
    public float fovSpeed = 10f;
    public float fovScale = 10f;
    public Color unselectedColor = new Color(0.2f, 0.2f, 0.2f);
    /// <summary>
    /// ApplyGameMode copies this into scoreNeeded for MINIGAMES and SINGLEGAME, and into
    /// playingBoardNum for BOARD.
    /// </summary>
    public int numGames = 8;
    /// <summary>
    /// Copied into GamesManager.numGames only when the mode is DUNGEONS.
    /// </summary>
    public int numGamesDungeon = 5;
    /// <summary>
    /// Copied into GamesManager.gameTime only when the mode is DEATHMATCH.
    /// </summary>
    public int arenaTime = 300;
    /// <summary>
    /// Copied into GamesManager.numGames only when the mode is GAUNTLET.
    /// </summary>
    public int gauntletLevel = 5;

    //stored object references
    public UnityEngine.GameObject uiPrefab;
    /// <summary>
    /// SetupPlayer assigns this.uis[i] by index, so the list must already hold four entries; a
    /// shorter list throws ArgumentOutOfRangeException.
    /// </summary>
    public List<PlayerSetupUI> uis = new List<PlayerSetupUI>();
    /// <summary>
    /// One walk-to point per slot, used by OverrideMovement and OverrideMovementOnNotReady, so it
    /// needs at least four entries.
    /// </summary>
    public List<Transform> targetPositions = new List<Transform>();
    public List<Transform> uiPositions = new List<Transform>();
    /// <summary>
    /// Wander destinations picked with the integer Random.Range(0, Count), which excludes Count; an
    /// empty list yields index 0 and throws.
    /// </summary>
    public List<Transform> randomPositions = new List<Transform>();

    private float deg = 0f;

    // Menu
    public bool gameModeSelected = false;
    public Canvas gameMode;
    public TextMeshProUGUI onlineGameText;
    public TextMeshProUGUI startGameText;
    public TextMeshProUGUI optionsText;
    public TextMeshProUGUI localGameText;
    public TextMeshProUGUI quitText;
    public TextMeshProUGUI onlineText;

    public GameObject logoImage;
    public int iGameMode = 0;
    /// <summary>
    /// Used as GamesManager.numGames for both ADVENTURE and BOARD.
    /// </summary>
    public int minigameToPlay = 8;
    public Transform outsideTarget;
    private bool everyoneReadyLastFrame = false;
    /// <summary>
    /// TransitionOut skips showing the rules when this is 2 or 3, and BackMenu sets it back to 0.
    /// </summary>
    public int currentMenu = 0;

    //0 = Startup
    //1 = GameRules
    //2 = Local Options
    //3 = Online

    public int lastCurrentMenu = 0;

    public bool enteredMenuOnce = false;

    public bool waitingMusicPlaying = false;
    public bool readyMusicPlaying = false;
    public AudioSource waitingMusic;
    public AudioSource readyMusic;
    public GameRulesController gameRulesCanvas;

    public Image screenFlash;
    public float screenFlashSpeed = 1f;
    public GameObject lights;
    public GameObject partyLights;
    public GameObject optionsLights;
    public GameObject onlineLights;

    public Transform cameraPos;
    public Transform optionsCameraPos;
    public Transform onlineCameraPos;
    public Transform cameraContainer;

    public AnimationCurve lerpCurve;

    public float _cameraLerp = 0;

    public OptionsMenu optionsMenu;
    public GameObject deathmatchWarning;
    public GameObject NotEnoughPlayersWarning;
    public AudioSource menuMusic;

    public float buttonDelay = 0.2f;



    public int lastCameraPos = 0;

    public GameSetupPopupMainMenu gameSetup;

    /// <summary>
    /// Counts down only while everyoneReady is true; the not-ready branch resets it to 5 whatever
    /// the inspector value, and reaching zero triggers the level load.
    /// </summary>
    public float readyTimer = 5f;

    public bool doWander = false;

    private float axisDelay = 0.15f;
    public int menuItem = 4;


    /// <summary>
    /// Seconds left before each slot picks a new random heading and destination; both wander loops
    /// in Update read and write it.
    /// </summary>
    private List<float> wanderTimer = new List<float>() { 0.0f, 0.0f, 0.0f, 0.0f };


    /// <summary>
    /// Clears per-session state in GamesManager, StatsManager, PlayerManager and ProgressionManager
    /// before spawning, so a return to the menu starts a fresh single-player session.
    /// </summary>
    public override void Start()
    {
        GamesManager.instance.numGamesPlayed = 0;
        PlayerManager.scoreConfirmations = new Dictionary<int, List<int>>();
        StatsManager.instance.ResetGameStats();
        GamesManager.instance.online = false;
        NetworkManager.instance.isSinglePlayer = true;
        PlayerManager.instance.ResetPlayers();
        ChatManager.instance.Deactivate();
        GamesManager.instance.ResetBoardGameSettings();
        ProgressionManager.instance.openingLootBox = false;

        for (int i = 0; i < 4; i++)
        {
            // The token carries onlineIndex; the clone is not kept here, and characters[] is
            // filled later in SetupPlayer from that index.
            CharacterCustomization ic = new CharacterCustomization();
            ic.onlineIndex = i;
            BoltEntity clone;
            clone = BoltNetwork.Instantiate(BoltPrefabs.Goober,
                           ic,
                           spawns[i].transform.position,
                           spawns[i].transform.rotation);
        }

        this.menuMusic = AudioManager.instance.CreateMusic(AudioManager.instance.menuMusic,AudioManager.instance.menuMusicVolume, true).source;

        // MusicVolume is attached to the new source, and its Start is called directly so its setup
        // runs now.
        MusicVolume m = this.menuMusic.gameObject.AddComponent<MusicVolume>();
        m.update = true;
        m.Start();

        // waitingMusic is the menu track itself, so Update pauses and resumes the menu music as
        // the ready state changes.
        this.waitingMusic = this.menuMusic;

        ProgressionManager.instance.ShowText();

    }

    /// <summary>
    /// Sets up player client for online lobby setup.
    /// </summary>
    /// <param name="i">Player index.</param>
    public override void SetupPlayer(int i)
    {

        base.SetupPlayer(i);

        BoltConsole.Write("SetupPlayer: " + i);
        //setup goober
        NetworkedGooberController goober = PlayerManager.instance.players[i].player.GetComponent<NetworkedGooberController>();
        // Stored by the goober's own onlineIndex rather than by i, so characters[] follows the
        // network index.
        this.characters[goober.onlineIndex] = goober.gameObject;

        goober.doSpinRagdoll = true;
        goober.footstepsVolume = 0.8f;
        goober.pretendPlayer = true;

        //setup UI
        PlayerSetupUI ui = UnityEngine.Object.Instantiate(this.uiPrefab).GetComponent<PlayerSetupUI>();
        this.uis[i] = ui;
        // Raises the panel 0.28 above the slot anchor and moves it 1 unit toward -Z.
        ui.gameObject.transform.position = this.uiPositions[i].position + new Vector3(0, 0.28f, -1f);

        //if player is local
        bool isLocal = goober.entity.isOwner;

        // Ownership of the Bolt entity decides whether this panel belongs to a local player.
        ui.Setup(i, goober.localIndex, isLocal);


        //setup initial player variables from our network parameters
        this.uis[i].playerName.text = this.uis[i].playerName.ConvertString(PlayerManager.instance.players[i].playerName);
        this.uis[i].playerColor = PlayerManager.instance.players[i].PlayerColorIndex;
        this.uis[i].color.text = PlayerManager.instance.colors[this.uis[i].playerColor].name;

        //set up face
        this.uis[i].playerHat[0] = PlayerManager.instance.players[i].playerCostume[0];
        this.uis[i].playerHat[1] = PlayerManager.instance.players[i].playerCostume[1];
        this.uis[i].playerHat[2] = PlayerManager.instance.players[i].playerCostume[2];
        this.uis[i].head0.text = PlayerManager.instance.costumes[this.uis[i].playerHat[0]].name;


        // Panels stay hidden until ShowUI.
        ui.gameObject.SetActive(false);

    }

    public bool ikWeightsEnabled = true;
    public float ikWeightLerpSpeed = 1.0f;
    /// <summary>
    /// Kept in 0..1 and written to every character's LookAtIK each frame.
    /// </summary>
    public float ikWeight = 1.0f;

    /// <summary>
    /// Set per slot when the ready state starts: AI slots wander, human slots do not.
    /// </summary>
    public List<bool> wander = new List<bool>() { false, false, false, false };
    public List<bool> isSpinning = new List<bool>() { false, false, false, false };
    public List<float> spinningDir = new List<float>() { 0f, 0f, 0f, 0f };
    public float spinSpeed = 10f;

    public float cameraLerpSpeed = 1.0f;
    public float hatLerpSpeed = 1.0f;
    public Transform lootBoxSpawnPos;
    public Transform lootBoxCameraPos;
    public GameObject lootBoxPrefab;
    public GameObject lootBoxSpawned;
    public GameObject spawnVFX;
    public GameObject unlockVFX;
    public Transform hatPosL;
    public Transform hatPosR;
    public float lerpSpeed = 1.0f;
    public float onlineLerpSpeed = 1.0f;

    Ping ping;


    public float _checkBoltTimer = 0.0f;
    public float checkBoltTimer = 1.0f;
    public override void Update()
    {
        _checkBoltTimer -= Time.deltaTime;
        if (_checkBoltTimer <= 0f)
        {
            _checkBoltTimer = checkBoltTimer;
        }

        // Timing follows the Chronos "Global Time" clock, so the menu uses that clock's time scale
        // rather than Time.deltaTime.
        float deltaTime = Chronos.Timekeeper.instance.Clock("Global Time").deltaTime;

        // Moves the weight linearly toward 1 or 0; at speed 1 a full fade takes one second of
        // clock time, after which the clamp holds it at the end value.
        if (ikWeightsEnabled) ikWeight += deltaTime * ikWeightLerpSpeed;
        else ikWeight -= deltaTime * ikWeightLerpSpeed;

        ikWeight = Mathf.Clamp01(ikWeight);


        // Slots can be null until SetupPlayer fills them, hence the check.
        for (int i = 0; i < 4; i++) if (characters[i] != null) characters[i].GetComponent<LookAtIK>().solver.IKPositionWeight = ikWeight;


        // When a slot's timer runs out, it faces a random flat direction, heads to a random point
        // and waits 2 to 8 seconds; this loop only changes the target and does not set
        // overrideMovement.
        if (doWander)
        {
            for (int i = 0; i < 4; i++)
            {
                this.wanderTimer[i] -= deltaTime;
                if (this.wanderTimer[i] <= 0f)
                {
                    isSpinning[i] = false;
                    if (PlayerManager.instance.players[i].player != null)
                    {
                        NetworkedGooberController redGoober = PlayerManager.instance.players[i].player.GetComponent<NetworkedGooberController>();
                        if (redGoober != null)
                        {
                            redGoober.overrideFacingDirection = true;

                            // A random XZ vector normalised to unit length; Unity returns zero if
                            // both components are near zero.
                            Vector3 direction = new Vector3(Random.Range(-1.0f, 1.0f), 0.0f, Random.Range(-1.0f, 1.0f)).normalized;
                            redGoober.facingDirectionOverride = direction;

                            (redGoober.controller as ControllerPlayer).target =this.randomPositions[Random.Range(0,this.randomPositions.Count)];
                            this.wanderTimer[i] = Random.Range(2.0f, 8.0f);
                        }
                    }
                }
            }


        }

        // Refreshed every frame, so changes to the game setup show at once.
        gameInfo.text = GamesManager.instance.GetGameSetupInfo();

        for (int i = 0; i < 4; i++)
        {
            if (!PlayerManager.instance.players[i].isEnabled)
            {

                // A disabled slot whose network color is no longer allowed gets a random usable
                // color, and the result is written to network state, to the player's color and to
                // the panel's index so all three stay in step.
                if (!PlayerManager.instance.CanUseColor(i, PlayerManager.instance.networkData.state.playerData[i].playerColor))
                {
                    PlayerManager.instance.networkData.state.playerData[i].playerColor = PlayerManager.instance.GetRandomColor(i);
                    PlayerManager.instance.players[i].playerColor = PlayerManager.instance.colors[PlayerManager.instance.networkData.state.playerData[i].playerColor].color;
                    uis[i].playerColor = PlayerManager.instance.networkData.state.playerData[i].playerColor;

                }
            }
        }

        if (everyoneReady)
        {

            // Party lights are off only on the first ready frame, because this branch switches
            // them on below, so this block runs once each time everyone becomes ready.
            if (partyLights.gameObject.activeSelf == false)
            {

                this.readyMusic = AudioManager.instance.PlayReadySound(Camera.main.transform.root).GetComponent<AudioSource>();
                waitingMusic.Stop();

                int playerTotal = 0;

                for (int i = 0; i < 4; i++)
                {
                    // Slots not marked ready become AI and stay enabled only when aiSettings is
                    // nonzero; for example, two ready players with aiSettings 0 leave two slots
                    // disabled and totalPlayers at 2.
                    if (!uis[i].ready.isReady)
                    {

                        PlayerManager.instance.players[i].isAI = true;

                        if (OptionsManager.instance.aiSettings != 0)
                        {
                            PlayerManager.instance.players[i].isEnabled = true;
                        }
                        else
                        {
                            PlayerManager.instance.players[i].isEnabled = false;
                        }

                    }
                    else
                    {
                        PlayerManager.instance.players[i].isEnabled = true;
                        PlayerManager.instance.players[i].isAI = false;
                        playerTotal++;
                    }
                }

                // Counts only the human players who readied, not the AI slots.
                PlayerManager.instance.networkData.state.totalPlayers = playerTotal;
                PlayerManager.instance.SetAIDifficulty();

                for (int i = 0; i < 4; i++)
                {
                    // AI slots wander even when disabled, as long as they have a player object.
                    if (PlayerManager.instance.players[i].isAI) wander[i] = true;
                    else wander[i] = false;
                }


            }


            // Shares wanderTimer with the doWander loop; unlike that loop, it also turns on
            // overrideMovement so the character actually walks to the point.
            for (int i = 0; i < 4; i++)
            {
                if (PlayerManager.instance.players[i].player != null && wander[i])
                {
                    this.wanderTimer[i] -= deltaTime;
                    if (this.wanderTimer[i] <= 0f)
                    {
                        PlayerManager.instance.players[i].player.GetComponent<NetworkedGooberController>().overrideFacingDirection = true;

                        Vector3 direction = new Vector3(Random.Range(-1.0f, 1.0f), 0.0f, Random.Range(-1.0f, 1.0f)).normalized;
                        PlayerManager.instance.players[i].player.GetComponent<NetworkedGooberController>().facingDirectionOverride = direction;


                        (PlayerManager.instance.players[i].player.GetComponent<NetworkedGooberController>().controller as ControllerPlayer).overrideMovement = true;
                        (PlayerManager.instance.players[i].player.GetComponent<NetworkedGooberController>().controller as ControllerPlayer).target =this.randomPositions[Random.Range(0,this.randomPositions.Count)];
                        this.wanderTimer[i] = Random.Range(2.0f, 8.0f);
                    }
                }
            }


            partyLights.gameObject.SetActive(true);
            lights.gameObject.SetActive(false);
            this.readyTimer -= deltaTime;
            this.gameStarting = true;


        }
        else
        {
            this.readyTimer = 5.0f;
            this.gameStarting = false;

            // Party lights still on with no loot box open means the ready state has just ended, so
            // the ready sound object is destroyed and the menu track resumes.
            if (!ProgressionManager.instance.openingLootBox && partyLights.gameObject.activeSelf == true)
            {
                DestroyImmediate(readyMusic.gameObject);
                waitingMusic.Play();
            }

            // Party lights are also switched on here, which is why the check above excludes the
            // loot-box case.
            if (ProgressionManager.instance.openingLootBox == true) //this is for opening hats, so this stays in update!
            {
                partyLights.gameObject.SetActive(true);
                lights.gameObject.SetActive(false);

                if (gameRulesCanvas.rulesVisible)
                {
                    gameRulesCanvas.HideRules();
                }

                //lerp camera to new spot
                cameraContainer.transform.position = Vector3.Lerp(cameraContainer.transform.position, lootBoxCameraPos.position, deltaTime * cameraLerpSpeed);
                cameraContainer.transform.rotation = Quaternion.Slerp(cameraContainer.transform.rotation, lootBoxCameraPos.rotation, deltaTime * cameraLerpSpeed);

                //update position of hat
                if (lootBoxSpawned != null)
                {
                    LootBox l = lootBoxSpawned.GetComponent<LootBox>();
                    if (l != null) l.UpdateModelPos(hatPosL, hatPosR, hatLerpSpeed);
                }

                for (int i = 0; i < 4; i++)
                {
                    // Any of the four controllers pressing A attempts the close; the box is
                    // destroyed and the normal lights restored only when CloseLootBox returns
                    // true.
                    if (ControllerInput.instance.GetButton("A", i))
                    {
                        if (ProgressionManager.instance.CloseLootBox(lootBoxSpawned.GetComponent<LootBox>()))
                        {
                            Destroy(lootBoxSpawned.gameObject);
                            partyLights.gameObject.SetActive(false);
                            lights.gameObject.SetActive(true);
                        }
                    }
                }

            }
            else
            {
                partyLights.gameObject.SetActive(false);
                lights.gameObject.SetActive(true);
            }

        }

        // Runs on every frame after the timer expires until isLoadingLevel turns true, and only
        // the Bolt server starts the load.
        if (this.readyTimer <= 0f && !TransitionManager.instance.isLoadingLevel)
        {


            if (BoltNetwork.isServer)
            {

                // MINIGAMES and SINGLEGAME share LoadNextGame; every mode not named here,
                // including DUNGEONS and DEATHMATCH, goes to LoadBoardGame.
                if (GamesManager.instance.gameMode == GameMode.MINIGAMES || GamesManager.instance.gameMode == GameMode.SINGLEGAME)
                {
                    GamesManager.instance.LoadNextGame();

                }
                else if (GamesManager.instance.gameMode == GameMode.GAUNTLET)
                {
                    GamesManager.instance.LoadGauntlet(0);
                }
                else if (GamesManager.instance.gameMode == GameMode.ADVENTURE)
                {
                    GamesManager.instance.LoadAdventure();

                }
                else
                {
                    GamesManager.instance.LoadBoardGame();
                }

            }
        }
    }


    /// <summary>
    /// Spawns the box and its VFX at the spawn point; Update drives the camera, the hat and the
    /// close only while ProgressionManager.openingLootBox is true.
    /// </summary>
    public void OpenLootBox()
    {
        lootBoxSpawned = Instantiate(lootBoxPrefab, lootBoxSpawnPos.position, lootBoxSpawnPos.rotation);
        Instantiate(spawnVFX, lootBoxSpawnPos.position, Quaternion.identity);

    }

    /// <summary>
    /// The mode is read from the networked state first, and the board settings are reset before
    /// ApplyGameMode so the mode values are written after the reset; the game list is then reset
    /// and the next game chosen.
    /// </summary>
    public void UpdateGameRules()
    {
        //set rules up
        GamesManager.instance.gameMode = (GameMode)PlayerManager.instance.networkData.state.gameMode;
        GamesManager.instance.ResetBoardGameSettings();
        this.ApplyGameMode();
        GamesManager.instance.ResetGames();
        GamesManager.instance.ChooseNextGame();
    }

    /// <summary>
    /// Separate ifs, each testing one mode, so only the current mode's fields are written and the
    /// others keep their earlier values.
    /// </summary>
    private void ApplyGameMode()
    {
        if (GamesManager.instance.gameMode == GameMode.MINIGAMES)
        {
            GamesManager.instance.scoreNeeded = this.numGames;

            GamesManager.instance.ToggleAllOn();
        }

        if (GamesManager.instance.gameMode == GameMode.DUNGEONS) GamesManager.instance.numGames = numGamesDungeon;
        if (GamesManager.instance.gameMode == GameMode.DEATHMATCH) GamesManager.instance.gameTime = arenaTime;
        if (GamesManager.instance.gameMode == GameMode.SINGLEGAME) GamesManager.instance.scoreNeeded = this.numGames;
        if (GamesManager.instance.gameMode == GameMode.GAUNTLET)
        {
            GamesManager.instance.GetNewRandomSeed();
            GamesManager.instance.numGames = gauntletLevel;

        }
        if (GamesManager.instance.gameMode == GameMode.ADVENTURE)
        {
            GamesManager.instance.numGames = minigameToPlay;

        }
        if (GamesManager.instance.gameMode == GameMode.BOARD)
        {

            GamesManager.instance.numGames = minigameToPlay;
            GamesManager.instance.playingBoardGame = true;
            GamesManager.instance.boardGameFirstLoad = true;
            GamesManager.instance.playingBoardNum = this.numGames;

            // New dictionaries for tracking board-game score and trophy changes.
            PlayerManager.bg_scoreChanges = new Dictionary<int, List<int>>();
PlayerManager.bg_trophyChanges = new Dictionary<int, List<int>>();
        }
    }


    /// <summary>
    /// All four slots walk to their targetPositions entry and face -Z; there is no null check, so
    /// every characters[] entry must exist.
    /// </summary>
    public void OverrideMovement()
    {
        enteredMenuOnce = true;

        for (int i = 0; i < 4; i++)
        {
            (characters[i].GetComponent<NetworkedGooberController>().controller as ControllerPlayer).overrideMovement = true;
            (characters[i].GetComponent<NetworkedGooberController>().controller as ControllerPlayer).target = this.targetPositions[i];


            characters[i].GetComponent<NetworkedGooberController>().overrideFacingDirection = true;
            characters[i].GetComponent<NetworkedGooberController>().facingDirectionOverride = -Vector3.forward;


        }

    }

    /// <summary>
    /// Same as OverrideMovement but only for slots not marked ready, so ready players keep control
    /// of their characters.
    /// </summary>
    public void OverrideMovementOnNotReady()
    {
        enteredMenuOnce = true;

        for (int i = 0; i < 4; i++)
        {
            if (!uis[i].ready.isReady)
            {
                (characters[i].GetComponent<NetworkedGooberController>().controller as ControllerPlayer).overrideMovement = true;
                (characters[i].GetComponent<NetworkedGooberController>().controller as ControllerPlayer).target = this.targetPositions[i];

                characters[i].GetComponent<NetworkedGooberController>().overrideFacingDirection = true;
                characters[i].GetComponent<NetworkedGooberController>().facingDirectionOverride = -Vector3.forward;
            }


        }

    }

    /// <summary>
    /// Reads ControllerLogicBase and ControllerPlayer straight from each character, turns input
    /// back on and stops the movement and facing overrides.
    /// </summary>
    public void StopOverrideMovement()
    {

        for (int i = 0; i < 4; i++)
        {
            characters[i].GetComponent<ControllerLogicBase>().enableInput = true;
            characters[i].GetComponent<ControllerPlayer>().overrideMovement = false;

            characters[i].GetComponent<NetworkedGooberController>().overrideFacingDirection = false;
        }

    }

    /// <summary>
    /// Only clears the flag; Update fades the IK weight to 0.
    /// </summary>
    public void DisableIK()
    {
        ikWeightsEnabled = false;
    }

    /// <summary>
    /// Only sets the flag; Update fades the IK weight back up to 1.
    /// </summary>
    public void EnableIK()
    {
        ikWeightsEnabled = true;
    }

    /// <summary>
    /// Shows the four panels that SetupPlayer created inactive.
    /// </summary>
    public void ShowUI()
    {

        for (int i = 0; i < 4; i++)
        {
            this.uis[i].gameObject.SetActive(true);
        }

    }

    public void HideUI()
    {

        for (int i = 0; i < 4; i++)
        {
            this.uis[i].gameObject.SetActive(false);

        }

    }

    /// <summary>
    /// Raised by Ready and Unready with the player's online index; both methods do nothing when no
    /// handler is attached.
    /// </summary>
    public System.Action<int> onReady;
    public System.Action<int> onUnready;

    public void Ready(int onlineIndex)
    {
        if (this.onReady != null) this.onReady.Invoke(onlineIndex);
    }

    public void Unready(int onlineIndex)
    {
        if (this.onUnready != null) this.onUnready.Invoke(onlineIndex);
    }

    /// <summary>
    /// Update reads this every frame to choose between the ready branch and the not-ready branch.
    /// </summary>
    public bool everyoneReady = false;
    public bool gameStarting = false;
    public TextMeshProUGUI gameInfo;
    public Image gauntletFader;
    public bool completedFullTransition = false;

    /// <summary>
    /// Replays each menu element's sequence from time 0; the rules canvas opens only offline and
    /// outside menus 2 and 3, and the next game is chosen before the rules are shown.
    /// </summary>
    public void TransitionOut()
    {

        logoImage.GetComponent<MovementSequencer>().GotoAndPlay(0);
        startGameText.GetComponent<MovementSequencer>().GotoAndPlay(0);
        optionsText.GetComponent<MovementSequencer>().GotoAndPlay(0);
        onlineGameText.GetComponent<MovementSequencer>().GotoAndPlay(0);
        localGameText.GetComponent<MovementSequencer>().GotoAndPlay(0);
        quitText.GetComponent<MovementSequencer>().GotoAndPlay(0);
        onlineText.GetComponent<MovementSequencer>().GotoAndPlay(0);


        AudioManager.instance.PlayUIWoosh(this.gameObject.transform);

        if (currentMenu != 2 && currentMenu != 3 && !GamesManager.instance.online)
        {
            AudioManager.instance.PlayFWAPAPAPAPOW(this.transform);
            gameRulesCanvas.Enable();
            GamesManager.instance.ChooseNextGame();
            gameRulesCanvas.ShowRules();

        }

    }

    /// <summary>
    /// Sequences start at staggered times between 0.75 and 1.4 so the items arrive one after
    /// another; onlineText is not replayed here.
    /// </summary>
    public void TransitionIn()
    {

        AudioManager.instance.PlayUIWoosh(this.gameObject.transform);
        logoImage.GetComponent<MovementSequencer>().GotoAndPlay(0.75f);
        startGameText.GetComponent<MovementSequencer>().GotoAndPlay(1.2f);
        optionsText.GetComponent<MovementSequencer>().GotoAndPlay(1.2f);
        onlineGameText.GetComponent<MovementSequencer>().GotoAndPlay(1.3f);
        localGameText.GetComponent<MovementSequencer>().GotoAndPlay(1.4f);
        quitText.GetComponent<MovementSequencer>().GotoAndPlay(1.1f);

        gameRulesCanvas.Disable();
        GamesManager.instance.ResetGames();
    }

    public void UpdateGooberColours()
    {

        // Each model is tinted with the palette entry at that player's color index.
        for (int i = 0; i < 4; i++) characters[i].GetComponent<NetworkedGooberController>().model.SetColor(PlayerManager.instance.colors[PlayerManager.instance.players[i].PlayerColorIndex].color);

    }

    /// <summary>
    /// Unjoins all four panels and returns to the startup menu.
    /// </summary>
    public void BackMenu()
    {
        for (int i = 0; i < 4; i++) uis[i].Unjoin();
        deathmatchWarning.SetActive(false);
        currentMenu = 0;
    }

    /// <summary>
    /// Goes through each character's controller, so all four slots must be filled.
    /// </summary>
    public void DisableInputs()
    {
        for (int i = 0; i < 4; i++)
        {
            this.characters[i].GetComponent<NetworkedGooberController>().controller.enableInput = false;

        }
    }

    public void EnableInputs()
    {
        for (int i = 0; i < 4; i++)
        {
            this.characters[i].GetComponent<NetworkedGooberController>().controller.enableInput = true;

        }
    }

    /// <summary>
    /// Packs the player's current color, three costume slots and name into a Bolt event so other
    /// peers can apply the same customization.
    /// </summary>
    public void CharacterChanged(int onlineIndex)
    {
        // create event with player index, character index, player idx
        var ev = InitializePlayerDataCustomization.Create();
        ev.onlineIndex = onlineIndex;
        ev.playerColor = PlayerManager.instance.players[onlineIndex].PlayerColorIndex;
        ev.playerCostume0 = PlayerManager.instance.players[onlineIndex].playerCostume[0];
        ev.playerCostume1 = PlayerManager.instance.players[onlineIndex].playerCostume[1];
        ev.playerCostume2 = PlayerManager.instance.players[onlineIndex].playerCostume[2];
        ev.playerName = PlayerManager.instance.players[onlineIndex].playerName;

        DLog.Log(string.Format("Sending customization event with costumes:{0}-{1}-{2} ", PlayerManager.instance.players[onlineIndex].playerCostume[0], PlayerManager.instance.players[onlineIndex].playerCostume[1], PlayerManager.instance.players[onlineIndex].playerCostume[2]));
        // and fire the event
        ev.Send();
    }

    /// <summary>
    /// The base handling runs first; the spring-cleaning stat is set and stored only when the
    /// "CouchAchievement" trigger is entered by an object whose StringID is "Couch".
    /// </summary>
    public override void ProcessTriggerEnter(GameObject caller, Collider other, string id)
    {
        base.ProcessTriggerEnter(caller, other, id);

        if (id == "CouchAchievement")
        {
            StringID sid = other.gameObject.transform.GetComponent<StringID>();

            if (sid != null)
            {
                if (sid.id == "Couch")
                {
                    DLog.Log("Spring cleaning!");
                    StatsManager.instance.SpringCleaning = true;
                    StatsManager.instance.StoreStats();
                }
            }
        }
    }
}
