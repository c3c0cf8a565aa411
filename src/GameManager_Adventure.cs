/*
 * Runs the adventure level for up to four networked players on top of GameManagerBase. Start sets
 * up split-screen cameras, audio and music, and SpawnTrophies places the server-owned trophies
 * either in the hall or out in the level, depending on the stored unlock flags. Update runs each
 * frame: it ticks timers, spawns rocks and ghost waves on the server, checks the chicken, gem,
 * car, race and whale challenges and creates each one's trophy, crossfades music toward the track
 * chosen by ChangeMusic, and plays the winner sequence once gameDone is set. The Process*
 * overrides receive collision and trigger callbacks tagged with a string id and branch on it to
 * knock players over, kill them, move checkpoints, mark car goals and race gates, and lock
 * trophies into the hall. Server-only work is gated on BoltNetwork.isServer, effects on a player
 * are applied on the peer that owns or hosts that player, and the four-entry lists are indexed by
 * a player's online index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using RootMotion.Dynamics;
using Bolt;

/// <summary>
/// Uses spawns, clock, scores, scoresText, gameTimerClock, introText, gameStarted, gameOver and
/// fadingOut without declaring them, so they come from GameManagerBase or its ancestors.
/// </summary>
public class GameManager_Adventure : GameManagerBase
{
    /// <summary>
    /// One slot per online index 0 to 3. SetupPlayer fills a slot and absent players stay null,
    /// which is why most loops below null-check before use.
    /// </summary>
    [HideInInspector]public List<NetworkedGooberAdventureController> controllers = new List<NetworkedGooberAdventureController>{null, null, null, null};
    /// <summary>
    /// Pool of follower cameras addressed by fixed indices 0 to 6 in CalculatePlayerCamera.
    /// cameras[0] serves as the single-player view and is reused as the winner camera at game over.
    /// </summary>
    public List<CameraFollower_Adventure> cameras = new List<CameraFollower_Adventure>();
    /// <summary>
    /// Filled by SetupPlayerCamera for local players only, so remote players' slots stay null and
    /// ReceiveRespawnEvent skips them.
    /// </summary>
    [HideInInspector]public List<CameraFollower_Adventure> playerCameras = new List<CameraFollower_Adventure>{null, null, null, null};
    public float gameOverFadeSpeed = 1;
    public float timeSinceStart;
    public GameObject gameCamera;
    public Image clockTop;
    public GameScores scoresTop;
    public Transform audioListener;
    /// <summary>
    /// Becomes true when the end-of-game colour overlay reaches 1, and gates the one-time winner
    /// setup in Update.
    /// </summary>
    public bool transDone;
    public bool doneGameOverSetup;
    public Transform spawnStartPosition;
    public List<GauntletChunk> chunkPrefabs = new List<GauntletChunk>();
    public List<GauntletChunk> spawnedChunks = new List<GauntletChunk>();
    public GauntletChunk startRoomPrefab, finishRoomPrefab;
    public List<int> currentChunk = new List<int>{-1, -1, -1, -1};
    public List<int> highestChunk = new List<int>{-1, -1, -1, -1};
    public List<bool> playerDone = new List<bool>{false, false, false, false};
    public List<Slider> progressMarkers = new List<Slider>{null, null, null, null};
    public List<CharacterModel> playerHeads = new List<CharacterModel>();
    [HideInInspector] public System.Random rnd;
    public int numRooms;
    public GameObject start, end;
    public RectTransform topPos, clockMidPos;
    public GameObject winnerCanvas;
    public TextMeshProUGUI winnerText;
    public Image fader;
    public float distanceFromFace;
    public bool doDance;
    public Transform winnerPos;
    public bool movedWinner;
    public Vector3 winnerCameraOffset;
    /// <summary>
    /// Ramps from 0 to 1 at one unit per second of clock time after gameDone is set; at 60 frames
    /// per second that takes 60 frames.
    /// </summary>
    float colorOverlayPercent = 0;
    public AudioListener listener;
    //Splash stuff
    public GameObject splashVFX;
    /// <summary>
    /// Per-player splash cooldown in seconds. A splash sets it to 4, and Update lowers it by dt
    /// every gameplay frame, so idle values drift below zero, which still reads as ready.
    /// </summary>
    public List<float> splashTimers = new List<float>{0, 0, 0, 0};
    public bool generationDone;
    public bool serverSentSeed;
    //SERVER SYNCING
    [HideInInspector] public int seed = -1;
    public List<bool> waitingForResponse = new List<bool>{true, true, true, true};
    GauntletChunk startRoom;
    public bool gameDone = false;
    public bool sentWinner = false;
    public GameScores activeScores;
    /// <summary>
    /// Number of enabled local players, counted once in Start. A value of 1 selects the single-view
    /// layout and anything else selects the shared-screen layout.
    /// </summary>
    public int totalLocal = 0;
    public float hammerForceScale = 5;
    public List<int> deaths = new List<int>();
    public int lastChunk = -1;
    public GameObject bombExplosion;
    public float bombExplodeForce = 1;
    public float bombExplodeRange = 1;
    public GameObject poofVFX;
    public OverlappingTrigger whaleTrigger;
    public Animator whale;
    public OverlappingTrigger mountainRocks;
    public Transform rockSpawnPos, rockSpawnPos2;
    public Vector2 rockSpawnTimerRange = new Vector2(2, 3);
    public Vector2 rockSpawnScaleRange = new Vector2(1, 3);
    public OverlappingTrigger whalePizza;
    public PlatformMovement whalePlatform;
    /// <summary>
    /// Seconds until the next rock. With the default of 0, the first rock appears on the first
    /// server frame in which mountainRocks has an occupant.
    /// </summary>
    public float rockSpawnTimer;
    public List<float> swordSwingTimers = new List<float>{0, 0, 0, 0};
    public List<bool> swordSwingTriggers = new List<bool>{false, false, false, false};
    public List<DisappearingBlock> disappearingBlocks = new List<DisappearingBlock>();
    public List<OverlappingTrigger> arenaKillzones = new List<OverlappingTrigger>();
    public GameObject rockPrefab;
    /// <summary>
    /// Created in Start. GetMusicTrack maps these clips to track numbers 0 to 9 in the order they
    /// are listed here.
    /// </summary>
    public AudioManagerClip houseMusic, hallMusic, caveMusic, mountainMusic, forestMusic, arenaMusic, mountainTopMusic, cityMusic, ghostMusic, whaleMusic;
    public float musicFadeSpeed = 1;
    /// <summary>
    /// currentMusic is the track whose fade has finished, or -1 while a crossfade is running;
    /// _currentMusic is the target set by ChangeMusic. Update keeps fading for as long as the two
    /// differ.
    /// </summary>
    public int currentMusic;
    public int _currentMusic;
    public GameObject mazeTrophyPrefab, mazeTrophyHallPos;
    public Transform mazeTrophySpawn;
    public GameObject arenaTrophyPrefab, arenaTrophyHallPos;
    public Transform arenaTrophySpawn;
    public OverlappingTrigger chickenCoop;
    public GameObject chickenTrophyPrefab;
    public GameObject chickenTrophy;
    public GameObject chickenTrophyHallPos;
    public Transform chickenTrophySpawn;
    public GameObject gooberTrophyPrefab, gooberTrophyHallPos;
    public Transform gooberTrophySpawn;
    public GameObject jungleTrophyPrefab, jungleTrophyHallPos;
    public Transform jungleTrophySpawn;
    public GameObject caveTrophyPrefab, caveTrophyHallPos;
    public Transform caveTrophySpawn;
    public GameObject mountainTrophyPrefab, mountainTrophyHallPos;
    public Transform mountainTrophySpawn;
    public GameObject pizzaTrophyPrefab, pizzaTrophyHallPos;
    public Transform pizzaTrophySpawn;
    public GameObject pizzaTrophy;
    public GameObject bombTrophy;
    public GameObject bombTrophyPrefab, bombTrophyHallPos;
    public Transform bombTrophySpawn;
    public List<Transform> gemSpawns = new List<Transform>();
    public GameObject gemPrefab;
    public List<GameObject> gems = new List<GameObject>();
    public GameObject gemTrophyPrefab, gemTrophyHallPos;
    public Transform gemTrophySpawn;
    public GameObject gemTrophy;
    public GameObject carTrophyPrefab, carTrophyHallPos;
    public Transform carTrophySpawn;
    public GameObject carTrophy;
    /// <summary>
    /// One flag per trigger CarGoal_0 to CarGoal_8. When all nine are true, the server spawns the
    /// car trophy in Update.
    /// </summary>
    public List<bool> cargoals = new List<bool>{false, false, false, false, false, false, false, false, false};
    /// <summary>
    /// Per-goal sound cooldown. Starting at 1 means a goal stays silent until Update has counted
    /// down about one second of gameplay.
    /// </summary>
    public List<float> cargoalsSFXTimers = new List<float>{1, 1, 1, 1, 1, 1, 1, 1, 1};
    public GameObject raceTrophyPrefab, raceTrophyHallPos;
    public Transform raceTrophySpawn;
    public GameObject raceTrophy;
    public List<GameObject> raceTriggers = new List<GameObject>();
    /// <summary>
    /// Set on the server when a car passes the last race gate; Update then spawns the race trophy
    /// if none exists.
    /// </summary>
    public bool wonRace;
    /// <summary>
    /// Seconds left to reach the next race gate. Each gate passed adds 15, and when the time runs
    /// out Update puts the gates back to the first one.
    /// </summary>
    public float raceTimer;
    public Transform houseVoicePos;
    /// <summary>
    /// Server-side cooldown for house voice lines. It starts at 30, counts down while the game
    /// runs, and is set to 20 after each voice event.
    /// </summary>
    public float houseVoiceTimer = 30;
    public OverlappingTrigger ghostTrigger;
    public GameObject ghostPrefab, bossGhost;
    /// <summary>
    /// Ghost wave state: -1 means no ghosts yet, 0 to 5 is the last regular wave started, and 6 is
    /// the boss wave. Update advances it whenever the ghosts list is empty.
    /// </summary>
    public int ghostsSpawned = -1;
    public List<GhostBehaviour> ghosts = new List<GhostBehaviour>();
    public List<Transform> ghostSpawns = new List<Transform>();
    public List<Transform> ghostWanderTargets = new List<Transform>();
    /// <summary>
    /// Starts at -1 so that the first comparison in Update differs from any real player count,
    /// which makes that frame write the blocks' enabled state.
    /// </summary>
    public int withinDisappearingBlocksRange = -1;
    public float disappearingBlocksRange = 10;
    /// <summary>
    /// Held at 4 while anyone is in the ghost area and counted down after they leave. At zero the
    /// server destroys the remaining ghosts.
    /// </summary>
    public float ghostDespawnTime;
    public Transform gooberFaceTrophySpawn;
    public GameObject gooberFaceTrophyPrefab;
    public GameObject gooberFaceTrophy;
    public List<TrophyPodium> trophyPodiums = new List<TrophyPodium>();
    public Transform disappearingBlocksCenter;
    /// <summary>
    /// Server frame at which the race countdown ends, as received through SetRaceExpireFrame.
    /// Update shows the remaining time until that frame has passed.
    /// </summary>
    public int raceExpireFrame;
    public TextMeshProUGUI raceTimerUI;
    /// <summary>
    /// When true, Update returns before doing anything, including base.Update.
    /// </summary>
    public bool shuttingDown;

    /// <summary>
    /// Calls SetColor on every podium whose trophyName matches exactly. A name with no match does
    /// nothing, and several matches all get coloured.
    /// </summary>
    public void SetPodiumColor(string trophyName)
    {
        for(int i = 0; i < trophyPodiums.Count; i++)
        {
            if(trophyPodiums[i].trophyName == trophyName)
            {
                trophyPodiums[i].SetColor();
            }
        }
    }

    /// <summary>
    /// The chat is toggled in both single-player and online sessions; single-player additionally
    /// deactivates it after the toggle.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        if(NetworkManager.instance.isSinglePlayer)
        {
            ChatManager.instance.ToggleOffOn();
            ChatManager.instance.Deactivate();
        }
        else
        {
            ChatManager.instance.ToggleOffOn();
        }
    }

    /// <summary>
    /// Runs base.Start before reading the clock and UI fields, then configures views and audio
    /// according to how many enabled players are local to this machine.
    /// </summary>
    public override void Start()
    {
        // The quit menu is told whether this is an online session, as the negation of
        // isSinglePlayer.
        QuitGameMenu.instance.Setup(!NetworkManager.instance.isSinglePlayer);

        base.Start();
        // Update takes dt from this Chronos clock rather than from Time.deltaTime, so every timer
        // in this class follows the global clock's time scale.
        clock = Chronos.Timekeeper.instance.Clock("Global Time");
        scoresText.gameObject.SetActive(false);
        scoresTop.gameObject.SetActive(false);
        // Counts enabled local players. For example, with players 0 and 2 local and enabled,
        // totalLocal becomes 2.
        for(int i = 0; i < 4; i++)
        {
            if(PlayerManager.instance.players[i].isEnabled && PlayerManager.instance.players[i].isLocal)
            {
                totalLocal++;
            }
        }
        // With one local player, the audio listener rides on cameras[0] and the normal scores
        // panel is used. With two or more, the audio manager uses virtual listeners, the clock
        // moves to the middle anchor, and the top scores panel is used. Zero local players also
        // takes the second branch.
        if(totalLocal == 1)
        {
            listener.transform.parent = cameras[0].transform;
            listener.transform.localPosition = Vector3.zero;
            activeScores = scoresText;
        }
        else
        {
            AudioManagerContainer.instance.useVirtualListeners = true;
            gameTimerClock.rectTransform.CopyFrom(clockMidPos);
            activeScores = scoresTop;
        }
        gameTimerClock.gameObject.SetActive(false);

        int num = PlayerManager.instance.totalPlayers;
        // Every camera starts disabled, with its death, overlay and tint effects cleared.
        // SetupPlayerCamera later re-enables only the cameras assigned to local players.
        for(int i = 0; i < cameras.Count; i++)
        {
            cameras[i].gameObject.SetActive(false);
            cameras[i].GetComponent<DeathScreenEffect>().effect.SetFloat("_Percent", 0);
            cameras[i].GetComponent<DeathScreenEffect>().effect.SetFloat("_ColorOverlayPercent", 0);
            cameras[i].GetComponent<ScreenTint>().effect.SetFloat("_Tint", 0);
            cameras[i].Respawn();
        }
        AudioManager.instance.useMixer = true;
        Debug.Log("We have " + PlayerManager.instance.totalPlayers + " players, we need to split the screen into that many splits");
        BoltConsole.Write("We have "+ PlayerManager.instance.totalPlayers + " players, we need to split the screen into that many splits");

        // Gives each block its list position, so ActivateTile(index, count) can find the same
        // block again by number.
        for(int i = 0; i < disappearingBlocks.Count; i++)
        {
            disappearingBlocks[i].index = i;
        }

        // SpawnTrophies does nothing on clients; they receive the trophies as Bolt entities
        // created by the server.
        SpawnTrophies();

        // Only the house track starts audible, at gameMusicVolume; the other nine start at 0.
        // Because currentMusic and _currentMusic both start at 0, no crossfade runs until
        // ChangeMusic picks another track.
        houseMusic = AudioManager.instance.CreateMusic(AudioManager.instance.houseMusic, AudioManager.instance.gameMusicVolume);
        hallMusic = AudioManager.instance.CreateMusic(AudioManager.instance.hallMusic, 0);
        caveMusic = AudioManager.instance.CreateMusic(AudioManager.instance.caveMusic, 0);
        mountainMusic = AudioManager.instance.CreateMusic(AudioManager.instance.mountainMusic, 0);
        forestMusic = AudioManager.instance.CreateMusic(AudioManager.instance.forestMusic, 0);
        arenaMusic = AudioManager.instance.CreateMusic(AudioManager.instance.arenaMusic, 0);
        mountainTopMusic = AudioManager.instance.CreateMusic(AudioManager.instance.mountainTopMusic, 0);
        cityMusic = AudioManager.instance.CreateMusic(AudioManager.instance.cityMusic, 0);
        ghostMusic = AudioManager.instance.CreateMusic(AudioManager.instance.ghostMusic, 0);
        whaleMusic = AudioManager.instance.CreateMusic(AudioManager.instance.whaleMusic, 0);
    }
    
    /// <summary>
    /// Stores the frame at which the race countdown ends; Update turns the difference from the
    /// current server frame into the on-screen seconds.
    /// </summary>
    public void SetRaceExpireFrame(int frame)
    {
        //Server says we've already finished the race, ignore
        if(frame < BoltNetwork.serverFrame)
        {
            return;
        }
        raceExpireFrame = frame;
    }

    public void OnDestroy()
    {
    }

    /// <summary>
    /// Places spawn point spawnNum on a row through pos, with points one unit apart and centred.
    /// The x offsets are -1.5, -0.5, 0.5 and 1.5 for spawnNum 0 to 3, and spawnNum must be a valid
    /// index into spawns.
    /// </summary>
    public void SetSpawn(int spawnNum, Transform pos)
    {
        float width = 1;
        Vector3 spawnoffset = pos.position;
        // Example for spawnNum 2: -(1 * 3 / 2) + 1 * 2 = 0.5.
        spawnoffset.x += -(width * 3 / 2f) + width * spawnNum;
        spawns[spawnNum].transform.position = spawnoffset;
    }




    //Spawn trophies in hall and in gauntlet
    public void ResetTrophies()
    {
        // StatsManager resets before SpawnTrophies reads the unlock flags, so the respawn is based
        // on the reset state.
        StatsManager.instance.ResetTrophies();
        if(BoltNetwork.isServer)
        {
            // Finds every Trophy object, whether in the hall or in the level, and destroys it
            // through Bolt so the removal reaches the other peers.
            Trophy[] trophies = GameObject.FindObjectsOfType<Trophy>();
            foreach(Trophy t in trophies)
            {
                BoltNetwork.Destroy(t.gameObject);
            }
        }
        SpawnTrophies();
    }

    /// <summary>
    /// Server only. Each trophy gets a HoldableObjectToken with a fresh array index, and unlocked
    /// trophies appear at their hall position. When locked, the maze, arena, goober, jungle, cave
    /// and mountain trophies start at their level spawn, while the chicken, bomb, gem, car, race
    /// and pizza trophies are not created here and come from Update once their challenge is met.
    /// </summary>
    public void SpawnTrophies()
    {
        if(BoltNetwork.isServer)
        {
            HoldableObjectToken mazeToken = new HoldableObjectToken();
            // GetNextAvailableIndex is called for every token, whether or not that trophy is then
            // spawned.
            mazeToken.arrayIndex = HoldableObject.GetNextAvailableIndex();
            if(StatsManager.instance.TrophyUnlock_Maze)
            {
                BoltNetwork.Instantiate(mazeTrophyPrefab, mazeToken, mazeTrophyHallPos.transform.position, mazeTrophyHallPos.transform.rotation);
            }
            else
            {
                BoltNetwork.Instantiate(mazeTrophyPrefab, mazeToken, mazeTrophySpawn.position, mazeTrophySpawn.rotation);
            }


            HoldableObjectToken arenaToken = new HoldableObjectToken();
            arenaToken.arrayIndex = HoldableObject.GetNextAvailableIndex();
            if(StatsManager.instance.TrophyUnlock_Arena)
            {
                BoltNetwork.Instantiate(arenaTrophyPrefab, arenaToken, arenaTrophyHallPos.transform.position, arenaTrophyHallPos.transform.rotation);
            }
            else
            {
                BoltNetwork.Instantiate(arenaTrophyPrefab, arenaToken, arenaTrophySpawn.position, arenaTrophySpawn.rotation);
            }

            HoldableObjectToken chickenToken = new HoldableObjectToken();
            chickenToken.arrayIndex = HoldableObject.GetNextAvailableIndex();
            if(StatsManager.instance.TrophyUnlock_Chicken)
            {
                // The reference is kept so that Update's null check on chickenTrophy does not
                // create a second one. bombTrophy, gemTrophy, carTrophy, raceTrophy, pizzaTrophy
                // and gooberFaceTrophy below are kept for the same check.
                chickenTrophy = BoltNetwork.Instantiate(chickenTrophyPrefab, chickenToken, chickenTrophyHallPos.transform.position, chickenTrophyHallPos.transform.rotation);
            }
            
            HoldableObjectToken gooberToken = new HoldableObjectToken();
            gooberToken.arrayIndex = HoldableObject.GetNextAvailableIndex();
            if(StatsManager.instance.TrophyUnlock_Goober)
            {
                BoltNetwork.Instantiate(gooberTrophyPrefab, gooberToken, gooberTrophyHallPos.transform.position, gooberTrophyHallPos.transform.rotation);
                DLog.Log("Hall");
            }
            else
            {
                DLog.Log("spawn");
                BoltNetwork.Instantiate(gooberTrophyPrefab, gooberToken, gooberTrophySpawn.position, gooberTrophySpawn.rotation);
            }
            
            HoldableObjectToken jungleToken = new HoldableObjectToken();
            jungleToken.arrayIndex = HoldableObject.GetNextAvailableIndex();
            if(StatsManager.instance.TrophyUnlock_Jungle)
            {
                BoltNetwork.Instantiate(jungleTrophyPrefab, jungleToken, jungleTrophyHallPos.transform.position, jungleTrophyHallPos.transform.rotation);
            }
            else
            {
                BoltNetwork.Instantiate(jungleTrophyPrefab, jungleToken, jungleTrophySpawn.position, jungleTrophySpawn.rotation);
            }

            
            HoldableObjectToken caveToken = new HoldableObjectToken();
            caveToken.arrayIndex = HoldableObject.GetNextAvailableIndex();
            if(StatsManager.instance.TrophyUnlock_Cave)
            {
                BoltNetwork.Instantiate(caveTrophyPrefab, caveToken, caveTrophyHallPos.transform.position, caveTrophyHallPos.transform.rotation);
            }
            else
            {
                BoltNetwork.Instantiate(caveTrophyPrefab, caveToken, caveTrophySpawn.position, caveTrophySpawn.rotation);
            }
            
            HoldableObjectToken mountainToken = new HoldableObjectToken();
            mountainToken.arrayIndex = HoldableObject.GetNextAvailableIndex();
            if(StatsManager.instance.TrophyUnlock_Mountain)
            {
                BoltNetwork.Instantiate(mountainTrophyPrefab, mountainToken, mountainTrophyHallPos.transform.position, mountainTrophyHallPos.transform.rotation);
            }
            else
            {
                BoltNetwork.Instantiate(mountainTrophyPrefab, mountainToken, mountainTrophySpawn.position, mountainTrophySpawn.rotation);
            }

            HoldableObjectToken bombToken = new HoldableObjectToken();
            bombToken.arrayIndex = HoldableObject.GetNextAvailableIndex();
            if(StatsManager.instance.TrophyUnlock_Bomb)
            {
                bombTrophy = BoltNetwork.Instantiate(bombTrophyPrefab, bombToken, bombTrophyHallPos.transform.position, bombTrophyHallPos.transform.rotation);
            }

            // Gems are spawned at every gem spawn point without a token and tracked in gems;
            // Update spawns the gem trophy once this list has emptied. When called again by
            // ResetTrophies, the new gems are appended to the existing list.
            for(int i = 0; i < gemSpawns.Count; i++)
            {
                gems.Add(BoltNetwork.Instantiate(gemPrefab, gemSpawns[i].transform.position, gemSpawns[i].transform.rotation).gameObject);
            }

            HoldableObjectToken gemToken = new HoldableObjectToken();
            gemToken.arrayIndex = HoldableObject.GetNextAvailableIndex();
            if(StatsManager.instance.TrophyUnlock_Gem)
            {
                gemTrophy = BoltNetwork.Instantiate(gemTrophyPrefab, gemToken, gemTrophyHallPos.transform.position, gemTrophyHallPos.transform.rotation);
            }

            HoldableObjectToken carToken = new HoldableObjectToken();
            carToken.arrayIndex = HoldableObject.GetNextAvailableIndex();
            if(StatsManager.instance.TrophyUnlock_Car)
            {
                carTrophy = BoltNetwork.Instantiate(carTrophyPrefab, carToken, carTrophyHallPos.transform.position, carTrophyHallPos.transform.rotation);
            }

            HoldableObjectToken raceToken = new HoldableObjectToken();
            raceToken.arrayIndex = HoldableObject.GetNextAvailableIndex();
            if(StatsManager.instance.TrophyUnlock_Race)
            {
                raceTrophy = BoltNetwork.Instantiate(raceTrophyPrefab, raceToken, raceTrophyHallPos.transform.position, raceTrophyHallPos.transform.rotation);
            }

            HoldableObjectToken pizzaToken = new HoldableObjectToken();
            pizzaToken.arrayIndex = HoldableObject.GetNextAvailableIndex();
            if(StatsManager.instance.TrophyUnlock_Pizza)
            {
                pizzaTrophy = BoltNetwork.Instantiate(pizzaTrophyPrefab, pizzaToken, pizzaTrophyHallPos.transform.position, pizzaTrophyHallPos.transform.rotation);
            }

            HoldableObjectToken gooberFaceToken = new HoldableObjectToken();
            gooberFaceToken.arrayIndex = HoldableObject.GetNextAvailableIndex();
            // The goober face trophy is created only when StatsManager reports every trophy
            // unlocked; Update also spawns it later if that happens during the session.
            if(StatsManager.instance.UnlockedAllTrophies())
            {
                gooberFaceTrophy = BoltNetwork.Instantiate(gooberFaceTrophyPrefab, gooberFaceToken, gooberFaceTrophySpawn.transform.position, gooberFaceTrophySpawn.transform.rotation);
            }
        }
    }
    
    /// <summary>
    /// Moves the player at onlineIndex to pos and resets their follower camera. It is ignored once
    /// the game has ended, and a player with no controller or no local camera skips that step, so a
    /// remote player only gets the controller step.
    /// </summary>
    public void ReceiveRespawnEvent(int onlineIndex, Vector3 pos)
    {
        DLog.Log("ReceivedRespawnEvent: " + onlineIndex);
        //Cancel if we're finished already
        if(gameDone)
        {
            return;
        }
        if(controllers[onlineIndex] != null)
        {
            controllers[onlineIndex].DoRespawn(pos);
        }
        if(playerCameras[onlineIndex] != null)
        {
            playerCameras[onlineIndex].Respawn();
        }
    }

    /// <summary>
    /// Restores every block to its starting state: active, count 0, not yet processed this frame,
    /// and not activated.
    /// </summary>
    public void ResetDisappearingBlocks()
    {
        for(int i = 0; i < disappearingBlocks.Count; i++)
        {
            disappearingBlocks[i].gameObject.SetActive(true);
            disappearingBlocks[i].count = 0;
            disappearingBlocks[i].doneOnceThisFrame = false;
            disappearingBlocks[i].activated = false;
        }
    }

    /// <summary>
    /// Called on the server when a player enters a HouseVoice trigger. It sends at most one voice
    /// line per 20 seconds (30 before the first) to every peer, choosing the clip index here so
    /// that all peers play the same clip.
    /// </summary>
    public void SendHouseVoiceEvent()
    {
        if(houseVoiceTimer <= 0)
        {
            houseVoiceTimer = 20;
            // The upper bound of Random.Range is exclusive for ints, so num is a valid index into
            // houseVoice; an empty list gives 0.
            int num = UnityEngine.Random.Range(0, AudioManager.instance.houseVoice.Count);
            Adventure_HouseVoice e = Adventure_HouseVoice.Create(GlobalTargets.Everyone);
            e.sfx = num;
            e.Send();
        }
    }

    /// <summary>
    /// Runs on every peer, the sender included because the event targets Everyone, and plays the
    /// chosen clip at houseVoicePos.
    /// </summary>
    public void ReceiveHouseVoiceEvent(Adventure_HouseVoice e)
    {
        AudioManager.instance.PlayHouseVoiceFake3D(houseVoicePos, e.sfx);
    }

    /// <summary>
    /// Receives the value sent when the pizza trophy is spawned and applies it to the whale
    /// platform before enabling the platform, so every peer starts it from the same offset.
    /// </summary>
    public void ReceiveWhaleServerFrameEvent(Adventure_SendWhaleServerFrame e)
    {
        whalePlatform.serverTimeOffset = e.serverFrame;
        DLog.Log("Received Whale server frame: " + e.serverFrame);
        //Only turn the whale after we receive this event
        whalePlatform.gameObject.SetActive(true);
    }

    /// <summary>
    /// Returns an online index picked uniformly among the four slots that have a spawned player
    /// object. For example, players in slots 0 and 3 give valid = {0, 3}, each with equal odds.
    /// With no players the list is empty and indexing it throws.
    /// </summary>
    public int GetRandomOnlineIndex()
    {
        List<int> valid = new List<int>();
        for(int i = 0; i < 4; i++)
        {
            if(PlayerManager.instance.players[i].player != null)
            {
                valid.Add(i);
            }
        }
        return valid[UnityEngine.Random.Range(0, valid.Count)];
    }

    /// <summary>
    /// Exits while shutting down or while Bolt is not running, runs base.Update, then stops until
    /// the game has started. After that come the timers and server spawning, the race display, the
    /// game-over sequence (which returns early), and finally the checks that run only while the
    /// game is still going.
    /// </summary>
    public override void Update()
    {
        //Skip update
        if(shuttingDown)
        {
            return;
        }

        if(!BoltNetwork.isRunning)
        {
            return;
        }

        if(NetworkCallbacks.isShuttingDown)
        {
            return;
        }
        base.Update();

        //Clamp trap sfx
        AudioManager.instance.trapSFXMod = AudioManager.instance.gauntletTrapMod * 0.7f;
        // Nothing below runs before the round starts, including the timers and game-over handling.
        if(!gameStarted)
        {
            return;
        }
        // Three seconds into the intro text, the overview camera is switched off, leaving the
        // players' own cameras.
        if(introText.time >= 3)
        {
            if(gameCamera.activeSelf)
            {
                gameCamera.SetActive(false);
            }
        }
        float dt = clock.deltaTime;
        // Respawn is called on every camera each frame for the first two seconds of play.
        // timeSinceStart only advances further down, after the game-over check.
        if(timeSinceStart < 2)
        {
            for(int i = 0; i < cameras.Count; i++)
            {
                cameras[i].Respawn();
            }
        }
        
        //UpdateSplashTimers
        for(int i = 0; i < splashTimers.Count; i++)
        {
            // Timers keep falling below zero; ProcessTriggerEnter treats any value at or below
            // zero as ready.
            splashTimers[i] -= dt;
        }

        //Update sword swing timers
        for(int i = 0; i < swordSwingTimers.Count; i++)
        {
            swordSwingTimers[i] -= dt;
        }
        // The whale's Open parameter mirrors whether anything is inside whaleTrigger, and it is
        // set every frame on every peer.
        if(whaleTrigger.overlappingObjects.Count == 0)
        {
            whale.SetBool("Open", false);
        }
        else
        {
            whale.SetBool("Open", true);
        }

        //Spawn rocks
        if(BoltNetwork.isServer)
        {
            // Rocks fall only while something overlaps mountainRocks. Otherwise the timer pauses
            // and later resumes where it left off.
            if(mountainRocks.overlappingObjects.Count > 0)
            {
                rockSpawnTimer -= dt;
                if(rockSpawnTimer <= 0)
                {
                    // The next delay is uniform between rockSpawnTimerRange.x and .y, which is 2
                    // to 3 seconds by default.
                    rockSpawnTimer = UnityEngine.Random.Range(rockSpawnTimerRange.x, rockSpawnTimerRange.y);
                    HeadRockToken rockToken = new HeadRockToken();
                    // One random factor is used on all three axes so rocks scale uniformly; with
                    // the default range the factor is between 1 and 3.
                    float randScale = UnityEngine.Random.Range(rockSpawnScaleRange.x, rockSpawnScaleRange.y);
                    rockToken.scale = new Vector3(randScale, randScale, randScale);
                    // The token carries a random player index from GetRandomOnlineIndex, which
                    // throws if no player object exists.
                    rockToken.onlineIndex = GetRandomOnlineIndex();
                    // The spawn point is a random point on the segment between the two markers.
                    // For example, Random.value 0.25 puts it a quarter of the way from
                    // rockSpawnPos to rockSpawnPos2.
                    BoltNetwork.Instantiate(rockPrefab, rockToken, Vector3.Lerp(rockSpawnPos.position, rockSpawnPos2.position, UnityEngine.Random.value), UnityEngine.Random.rotation);
                    DLog.Log("Spawned new rock");
                }
            }
        }



        //Spawn gooberface trophy if eligible
        if(gooberFaceTrophy == null && StatsManager.instance.UnlockedAllTrophies())
        {
            // Only the server creates the trophy and holds the reference. The two stats lines
            // after this block run on every peer that passed the outer check, storing stats each
            // time they run.
            if(BoltNetwork.isServer)
            {
                HoldableObjectToken gooberFaceToken = new HoldableObjectToken();
                gooberFaceToken.arrayIndex = HoldableObject.GetNextAvailableIndex();
                gooberFaceTrophy = BoltNetwork.Instantiate(gooberFaceTrophyPrefab, gooberFaceToken, gooberFaceTrophySpawn.transform.position, gooberFaceTrophySpawn.transform.rotation);
            }
            StatsManager.instance.TrophyUnlock_All = true;
            StatsManager.instance.StoreStats();
        }

        // Covers a trophy that already exists, for example one spawned by SpawnTrophies, while the
        // all-trophies flag is still false. Once the flag is set, this block stops running.
        if(gooberFaceTrophy != null && StatsManager.instance.UnlockedAllTrophies() && !StatsManager.instance.TrophyUnlock_All)
        {
            StatsManager.instance.TrophyUnlock_All = true;
            StatsManager.instance.StoreStats();
        }

        //House voice handle
        if(BoltNetwork.isServer)
        {
            // Only the server counts the house voice cooldown down, and it stops at the first
            // value below zero, which SendHouseVoiceEvent treats as ready.
            if(houseVoiceTimer >= 0)
            {
                houseVoiceTimer -= dt;
            }
        }

        //Level 1 Race timer
        int serverframe = 0;
        if(BoltNetwork.isRunning)
        {
            serverframe = BoltNetwork.serverFrame;
        }
        // Remaining race time in server frames, shown as seconds at 60 frames each; for example,
        // 150 frames left displays 2.50. A raceExpireFrame of 0 or any frame already passed hides
        // the timer.
        int framesLeft = raceExpireFrame - serverframe;
        if(framesLeft <= 0)
        {
            raceTimerUI.gameObject.SetActive(false);
        }
        else
        {
            raceTimerUI.gameObject.SetActive(true);
            raceTimerUI.text = (((float)framesLeft)/60.0f).ToString("0.00");
        }


        //Handle game over
        if(gameDone)
        {
            // Game over runs in two phases. Until transDone is set, the colour overlay fades in on
            // every camera; after that, the winner scene is set up once and then kept in place
            // every frame.
            if(transDone)
            {
                // First winner frame: hides the score and clock UI, keeps only cameras[0] with its
                // effects cleared, and shows the winner's name in their player colour.
                if(!doneGameOverSetup)
                {
                    doneGameOverSetup = true;
                    scoresText.gameObject.SetActive(false);
                    gameTimerClock.gameObject.SetActive(false);
                    activeScores.gameObject.SetActive(false);
                    for(int i = 0; i < cameras.Count; i++)
                    {
                        cameras[i].gameObject.SetActive(false);
                    }
                    cameras[0].gameObject.SetActive(true);
                    cameras[0].gameObject.GetComponent<DeathScreenEffect>().effect.SetFloat("_ColorOverlayPercent", 0);
                    cameras[0].gameObject.GetComponent<DeathScreenEffect>().effect.SetFloat("_Percent", 0);
                    cameras[0].gameObject.GetComponent<ScreenTint>().effect.SetFloat("_Tint", 0);
                    winnerCanvas.SetActive(true);
                    // GetWinner returns the highest-numbered player with playerDone set, or 0 if
                    // none is set.
                    int onlineIndex = GetWinner();
                    winnerText.text = PlayerManager.instance.players[onlineIndex].playerName;
                    winnerText.color = PlayerManager.instance.players[onlineIndex].playerColor;
                    //Put the player far from the camera
                    
                    if(!movedWinner)
                    {
                        // movedWinner guards the one-time part: the fanfare, the start of the
                        // fade, the dance flag and the first camera placement.
                        movedWinner = true;
                        AudioManager.instance.PlayVictoryFanfareSound(transform);
                        fadingOut = true;
                        doDance = true;
                        Vector3 p = controllers[onlineIndex].transform.position;

                        //Calculate a position where the player will go
                        Vector3 pointToLookAt = p + winnerCameraOffset;
                        // The camera is placed distanceFromFace units from the winner against
                        // transform.forward, raised by winnerCameraOffset, and looks at the
                        // winner's position plus the same offset. Disabling the follower component
                        // keeps it from moving the camera away again.
                        Vector3 newPos = p;
                        newPos -= controllers[onlineIndex].transform.forward * distanceFromFace;
                        newPos += winnerCameraOffset;
                        cameras[0].enabled = false;
                        cameras[0].transform.position = newPos;
                        cameras[0].transform.LookAt(pointToLookAt);
                        // The winner keeps input on this first frame; the later frames below turn
                        // input off for every present controller.
                        controllers[onlineIndex].controller.enableInput = true;
                    }
                }
                //Do a slow fade
                else
                {
                    // Each later frame lowers the fader's alpha by dt, clamped to 0 to 1, so a
                    // fully opaque fader clears after one second of clock time.
                    float a = fader.color.a;
                    a -= dt;
                    a = Mathf.Clamp01(a);
                    Color c = fader.color;
                    c.a = a;
                    fader.color = c;


                    // The camera is re-placed every frame, so it tracks the winner if the winner
                    // moves.
                    int onlineIndex = GetWinner();
                    Vector3 p = controllers[onlineIndex].transform.position;

                    //Calculate a position where the player will go
                    Vector3 pointToLookAt = p + winnerCameraOffset;
                    Vector3 newPos = p;
                    newPos -= controllers[onlineIndex].transform.forward * distanceFromFace;
                    newPos += winnerCameraOffset;
                    cameras[0].enabled = false;
                    cameras[0].transform.position = newPos;
                    cameras[0].transform.LookAt(pointToLookAt);
                    // Pressing A on any of the four controller slots leaves the scene: to the main
                    // menu in single-player, otherwise to the online character setup.
                    for(int i = 0; i < 4; i++)
                    {
                        if(ControllerInput.instance.GetButtonDown("A", i))
                        {
                            if(NetworkManager.instance.isSinglePlayer)
                            {
                                GamesManager.instance.LoadMenuScreen();
                            }
                            else
                            {
                                GamesManager.instance.LoadOnlineCharacterSetup();
                            }
                        }
                    }
                    //Disable control and dance
                    for(int i = 0; i < 4; i++)
                    {
                        if(controllers[i] != null)
                        {
                            controllers[i].controller.enableInput = false;
                        }
                    }

                    if(controllers[onlineIndex] != null)
                    {
                        doDance = true;
                    }
                }
            }
            else
            {
                // Before the winner scene, the overlay rises by dt per frame on all cameras; at 60
                // frames per second it takes 60 frames to reach 1 and set transDone.
                colorOverlayPercent += dt;
                colorOverlayPercent = Mathf.Clamp01(colorOverlayPercent);
                for(int i = 0; i < cameras.Count; i++)
                {
                    cameras[i].GetComponent<DeathScreenEffect>().effect.SetFloat("_ColorOverlayPercent", colorOverlayPercent);
                }
                if(colorOverlayPercent >= 1)
                {
                    transDone = true;
                }
            }
            
            
            // Returning here stops all gameplay checks below once gameDone is set, including
            // timeSinceStart, respawns and trophy spawning.
            return;
        }
		
        // Counted only during live play. The splash trigger uses it to ignore the first second,
        // and the camera reset above uses the first two seconds.
        timeSinceStart += dt;

        {
            // Players within disappearingBlocksRange of the block centre are counted afresh each
            // frame and compared with the previous frame's count.
            int prevUpdate = withinDisappearingBlocksRange;
            //Check for overlap with players
            withinDisappearingBlocksRange = 0;
            for(int i = 0; i < 4; i++)
            {
                if(controllers[i] != null)
                {
                    //Respawn can proceed only when 4 seconds after dissolving
                    if(controllers[i].dead && controllers[i].dissolveTime > 4)
                    {
                        // Respawns the player one unit above their current spawn point, which
                        // Checkpoint triggers can move. This runs on every peer for every present
                        // controller.
                        controllers[i].Respawn(spawns[i].transform.position + Vector3.up);
                    }

                    // The distance is measured in 3D from disappearingBlocksCenter, so height
                    // differences count too.
                    if(Vector3.Distance(disappearingBlocksCenter.position, controllers[i].transform.position) < disappearingBlocksRange)
                    {
                        withinDisappearingBlocksRange++;
                    }
                }

                
            }
            // Block components are switched only when the count changes: all disabled when nobody
            // is near, and all enabled when at least one player is. Going from 1 to 2 players
            // changes nothing.
            if(withinDisappearingBlocksRange != prevUpdate)
            {
                if(withinDisappearingBlocksRange == 0)
                {
                    for(int i = 0; i < disappearingBlocks.Count; i++)
                    {
                        disappearingBlocks[i].enabled = false;
                    }
                }
                else
                {
                    for(int i = 0; i < disappearingBlocks.Count; i++)
                    {
                        disappearingBlocks[i].enabled = true;
                    }
                }
            }
            //Spawn chickentrophy after all 5 chickens are in the chicken coop
            int obs = 0;
            // Counts overlapping objects that carry a Chicken component, skipping entries that are
            // null.
            for(int i = 0; i < chickenCoop.overlappingObjects.Count; i++)
            {
                if(chickenCoop.overlappingObjects[i] != null && chickenCoop.overlappingObjects[i].GetComponent<Chicken>() != null)
                {
                    obs++;
                }
            }
            // Exactly five chickens are required, so four or six in the coop do not spawn the
            // trophy. The null check on chickenTrophy stops a second trophy from spawning while
            // the first exists.
            if(obs == 5)
            {
                if(BoltNetwork.isServer)
                {
                    if(chickenTrophy == null)
                    {
                        HoldableObjectToken chickenToken = new HoldableObjectToken();
                        chickenToken.arrayIndex = HoldableObject.GetNextAvailableIndex();
                        chickenTrophy = BoltNetwork.Instantiate(chickenTrophyPrefab, chickenToken, chickenTrophySpawn.position, chickenTrophySpawn.rotation);
                    }
                }
            }
            
            if(BoltNetwork.isServer)
            {
                //Cleanup gems
                for(int i = gems.Count - 1; i >= 0; i--)
                {
                    // Destroyed Unity objects compare equal to null, so collected gems are pruned
                    // here. The loop walks backwards so that RemoveAt does not skip any entries.
                    if(gems[i] == null)
                    {
                        gems.RemoveAt(i);
                    }
                }
                //If no gems left, spawn gem trophy
                if(gems.Count == 0)
                {
                    // Runs on the first server frame with no gems left. If there were no gem
                    // spawns at all, that is the first gameplay frame.
                    if(gemTrophy == null)
                    {
                        AudioManager.instance.PlayPlacedTrophy(gameObject.transform);
                        HoldableObjectToken gemToken = new HoldableObjectToken();
                        gemToken.arrayIndex = HoldableObject.GetNextAvailableIndex();
                        gemTrophy = BoltNetwork.Instantiate(gemTrophyPrefab, gemToken, gemTrophySpawn.position, gemTrophySpawn.rotation);
                    }
                }
            }
            if(BoltNetwork.isServer)
            {
                // done stays true only if all nine car goals have been reached; the first
                // unreached goal ends the scan.
                bool done = true;
                for(int i = 0; i < cargoals.Count; i++)
                {
                    if(!cargoals[i])
                    {
                        done = false;
                        break;
                    }
                }
                if(done)
                {
                    if(carTrophy == null)
                    {
                        HoldableObjectToken carToken = new HoldableObjectToken();
                        carToken.arrayIndex = HoldableObject.GetNextAvailableIndex();
                        carTrophy = BoltNetwork.Instantiate(carTrophyPrefab, carToken, carTrophySpawn.position, carTrophySpawn.rotation);
                        AudioManager.instance.PlayPlacedTrophy(gameObject.transform);
                    }
                }
            }
            if(BoltNetwork.isServer)
            {
                //Check for pizzas and bombs in the whale
                for(int i = 0; i < whalePizza.overlappingObjects.Count; i++)
                {
                    // Each object in the whale is inspected every server frame while it overlaps.
                    if(whalePizza.overlappingObjects[i] != null)
                    {
                        // Looks at the root of each overlapping object. A root ProcessTrigger with
                        // id Pizza counts as a pizza, and any root without a ProcessTrigger is
                        // checked for a HoldableBomb.
                        ProcessTrigger pt = whalePizza.overlappingObjects[i].transform.root.GetComponent<ProcessTrigger>();
                        if(pt != null)
                        {
                            if(pt.id == "Pizza")
                            {
                                DLog.Log(pt.transform.root.name);
                                BoltEntity e = pt.GetComponent<BoltEntity>();
                                // Only an attached entity is destroyed, and first a sound event
                                // with id 0 is sent to the peers at its position.
                                if(e.isAttached)
                                {
                                    Game_PlaySFX sfxEvent = Game_PlaySFX.Create();
                                    sfxEvent.sfxID = 0;
                                    sfxEvent.position = e.transform.position;
                                    sfxEvent.Send();
                                    BoltNetwork.Destroy(pt.gameObject);
                                }

                                // Feeding a holdable pizza to the whale spawns the pizza trophy
                                // once and tells every peer the whale platform's time offset.
                                if(pt.GetComponent<HoldableObject>().holdable && pizzaTrophy == null)
                                {
                                    HoldableObjectToken pizzaToken = new HoldableObjectToken();
                                    pizzaToken.arrayIndex = HoldableObject.GetNextAvailableIndex();
                                    pizzaTrophy = BoltNetwork.Instantiate(pizzaTrophyPrefab, pizzaToken, pizzaTrophySpawn.position, pizzaTrophySpawn.rotation);
                                    //Send a frame that notifies the client
                                    //send the current frame + 10 seconds
                                    Adventure_SendWhaleServerFrame serverFrameEvent = Adventure_SendWhaleServerFrame.Create();
                                    // The field is named serverFrame but is filled from
                                    // BoltNetwork.serverTime. ReceiveWhaleServerFrameEvent copies
                                    // it into whalePlatform.serverTimeOffset.
                                    serverFrameEvent.serverFrame = BoltNetwork.serverTime + 10;
                                    serverFrameEvent.Send();
                                }
                            }
                        }
                        else
                        {
                            HoldableBomb bomb = whalePizza.overlappingObjects[i].transform.root.GetComponent<HoldableBomb>();
                            // Holdable bombs that reach the whale are removed, and only if their
                            // entity is still attached.
                            if(bomb != null && bomb.holdable)
                            {
                                BoltEntity e = bomb.GetComponent<BoltEntity>();
                                if(e != null && e.isAttached)
                                {
                                    BoltNetwork.Destroy(e.gameObject);
                                }
                            }
                        }
                    }
                }
            }

            //Update carsfx timers
            for(int i = 0; i < cargoalsSFXTimers.Count; i++)
            {
                // Each goal's cooldown stops at its first value below zero instead of falling
                // further.
                if(cargoalsSFXTimers[i] >= 0) cargoalsSFXTimers[i] -= dt;
            }

            //Update race timers
            if(raceTimer >= 0)
            {
                raceTimer -= dt;
            }
            // Once the timer is at or below zero it is pinned to 0, and every frame the gates are
            // reset so only the first is active. A gate hit then adds 15 seconds and ends the
            // reset.
            if(raceTimer <= 0)
            {
                raceTimer = 0;
                for(int i = 0; i < raceTriggers.Count; i++)
                {
                    raceTriggers[i].gameObject.SetActive(false);
                }
                // raceTriggers must hold at least one gate; index 0 is the start of the course.
                raceTriggers[0].gameObject.SetActive(true);
            }
            if(BoltNetwork.isServer)
            {
                // wonRace is only ever set on the server, by the last race gate.
                if(wonRace)
                {
                    if(raceTrophy == null)
                    {
                        HoldableObjectToken raceToken = new HoldableObjectToken();
                        raceToken.arrayIndex = HoldableObject.GetNextAvailableIndex();
                        raceTrophy = BoltNetwork.Instantiate(raceTrophyPrefab, raceToken, raceTrophySpawn.position, raceTrophySpawn.rotation);
                        
                    }
                }
            }

            //Update music
            if(currentMusic != _currentMusic)
            {
                // One crossfade step: every other track drops by dt * musicFadeSpeed toward 0
                // while the target rises by the same amount. For example, with musicFadeSpeed 1,
                // dt 0.1 and a cap of 0.8, a track at 0.8 fades out in 8 frames while the new one
                // reaches 0.8.
                AudioManagerClip to = GetMusicTrack(_currentMusic);
                bool othersSilent = true;
                // Track numbers 0 to 9 are walked directly, so _currentMusic must be one of them;
                // GetMusicTrack falls back to the house track for anything else.
                for(int t = 0; t < 10; t++)
                {
                    if(t != _currentMusic)
                    {
                        AudioManagerClip other = GetMusicTrack(t);
                        other.source.volume = Mathf.Max(0, other.source.volume - dt * musicFadeSpeed);
                        if(other.source.volume > 0) othersSilent = false;
                    }
                }
                to.source.volume += dt * musicFadeSpeed;

                //Fade complete
                if(to.source.volume >= AudioManager.instance.gameMusicVolumeScale * AudioManager.instance.gameMusicVolume)
                {
                    // After the target reaches its cap it is clamped there on every frame while
                    // the other tracks finish fading to 0.
                    to.source.volume = AudioManager.instance.gameMusicVolumeScale * AudioManager.instance.gameMusicVolume;
                    // Once currentMusic matches the target, the fade stops. A new ChangeMusic call
                    // during a fade fades every other track out and the new target in.
                    if(othersSilent) currentMusic = _currentMusic;
                }

            }

            // Ghost waves, the boss and the bomb trophy are driven entirely by the server.
            if(BoltNetwork.isServer)
            {
                //Cleanup ghosts
                for(int i = 0; i < ghosts.Count; i++)
                {
                    // Removes ghosts destroyed elsewhere, such as by a hammer or sword hit. The
                    // wave checks below depend on this list emptying.
                    if(ghosts[i] == null)
                    {
                        ghosts.RemoveAt(i);
                    }
                }


                // While anything occupies the ghost area, the waves run one after another; once it
                // is empty, the sequence resets.
                if(ghostTrigger.overlappingObjects.Count > 0)
                {
                    //Reset the despawn of ghosts
                    ghostDespawnTime = 4;
                    //Spawn the first ghost when a player enters the ghost area
                    if(ghostsSpawned == -1)
                    {
                        // The first single ghost appears on entry, and ghostsSpawned 0 then waits
                        // for it to be gone.
                        SpawnGhosts(1);
                        ghostsSpawned = 0;
                    }


                    //Each time all ghosts are dead, spawn the next, larger wave
                    if(ghostsSpawned == 0 && ghosts.Count == 0)
                    {
                        // Wave sizes run 1, 3, 5, 8, 10 and 13. SpawnGhosts fills the list within
                        // the same call, so at most one new wave starts per frame, and each wave
                        // needs at least that many entries in ghostSpawns.
                        SpawnGhosts(3);
                        ghostsSpawned = 1;
                    }


                    if(ghostsSpawned == 1 && ghosts.Count == 0)
                    {
                        SpawnGhosts(5);
                        ghostsSpawned = 2;
                    }


                    if(ghostsSpawned == 2 && ghosts.Count == 0)
                    {
                        SpawnGhosts(8);
                        ghostsSpawned = 3;
                    }


                    if(ghostsSpawned == 3 && ghosts.Count == 0)
                    {
                        SpawnGhosts(10);
                        ghostsSpawned = 4;
                    }


                    if(ghostsSpawned == 4 && ghosts.Count == 0)
                    {
                        SpawnGhosts(13);
                        ghostsSpawned = 5;
                    }
                    //Last wave comes with a boss ghost
                    if(ghostsSpawned == 5 && ghosts.Count == 0)
                    {
                        // The boss wave uses every spawn point: a regular ghost on each shuffled
                        // point but the last, and the boss on the last.
                        SpawnBossGhost();
                        ghostsSpawned = 6;
                    }


                    //Spawn the bomb trophy
                    if(ghostsSpawned == 6 && ghosts.Count == 0)
                    {
                        // Once the boss wave is cleared, the bomb trophy spawns at its level
                        // position if none exists. Someone must still be in the ghost area for
                        // this check to run.
                        if(bombTrophy == null)
                        {
                            HoldableObjectToken bombToken = new HoldableObjectToken();
                            bombToken.arrayIndex = HoldableObject.GetNextAvailableIndex();
                            bombTrophy = BoltNetwork.Instantiate(bombTrophyPrefab, bombToken, bombTrophySpawn.position, bombTrophySpawn.rotation);
                        }
                    }
                    
                }
                else
                {
                    // Leaving the area sets the wave state back to -1, so re-entering starts again
                    // with the single ghost.
                    ghostsSpawned = -1;
                    //Despawn the ghosts after 4 seconds
                    if(ghostDespawnTime >= 0)
                    {
                        ghostDespawnTime -= dt;
                    }
                    if(ghostDespawnTime <= 0)
                    {
                        // Only ghosts still attached are destroyed; entries whose objects are gone
                        // are dropped by the null checks.
                        for(int i = ghosts.Count - 1; i >= 0; i--)
                        {
                            if(ghosts[i] != null)
                            {
                                if(ghosts[i].entity.isAttached)
                                {
                                    BoltNetwork.Destroy(ghosts[i].gameObject);
                                }
                            }
                        }
                        for(int i = 0; i < ghosts.Count; i++)
                        {
                            if(ghosts[i] == null)
                            {
                                ghosts.RemoveAt(i);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shuffles a copy of ghostSpawns using the current millisecond as the seed, spawns count
    /// regular ghosts at the first count points, and adds each GhostBehaviour to ghosts. count must
    /// not exceed ghostSpawns.Count, or indexing the copy throws.
    /// </summary>
    public void SpawnGhosts(int count)
    {
        //Spawn ghosts at the ghostSpawns if we're the server
        List<Transform> spawns = new List<Transform>(ghostSpawns);
        // Shuffling a copy leaves ghostSpawns itself in its configured order.
        spawns.Shuffle(new System.Random(DateTime.Now.Millisecond));
        for(int i = 0; i < count; i++)
        {
            ghosts.Add(BoltNetwork.Instantiate(ghostPrefab, spawns[i].transform.position, spawns[i].transform.rotation).GetComponent<GhostBehaviour>());
        }
    }
    /// <summary>
    /// Spawns a regular ghost at every shuffled spawn point except the last and the boss at the
    /// last. For example, 6 spawn points give 5 ghosts plus the boss; at least one spawn point is
    /// needed.
    /// </summary>
    public void SpawnBossGhost()
    {
        List<Transform> spawns = new List<Transform>(ghostSpawns);
        spawns.Shuffle(new System.Random(DateTime.Now.Millisecond));
        for(int i = 0; i < spawns.Count - 1; i++)
        {
            ghosts.Add(BoltNetwork.Instantiate(ghostPrefab, spawns[i].transform.position, spawns[i].transform.rotation).GetComponent<GhostBehaviour>());
        }
        ghosts.Add(BoltNetwork.Instantiate(bossGhost, spawns[spawns.Count - 1].transform.position, spawns[spawns.Count - 1].transform.rotation).GetComponent<GhostBehaviour>());
    }
    
    /// <summary>
    /// Plays confetti at trans at most once per second per goal: the timer is reset to 1 here and
    /// counted down in Update. goal must be 0 to 8.
    /// </summary>
    public void PlayCarGoalSFX(int goal, Transform trans)
    {
        if(cargoalsSFXTimers[goal] <= 0)
        {
            AudioManager.instance.PlayConfettiFake3D(trans);
            cargoalsSFXTimers[goal] = 1;
        }
    }

    /// <summary>
    /// Maps track numbers 0 to 9 to the clips created in Start, in field order; any other number,
    /// negative ones included, returns the house track.
    /// </summary>
    public AudioManagerClip GetMusicTrack(int track = 0)
    {
        if(track == 0)
        {
            return houseMusic;
        }
        else if(track == 1)
        {
            return hallMusic;
        }
        else if(track == 2)
        {
            return caveMusic;
        }
        else if(track == 3)
        {
            return mountainMusic;
        }
        else if(track == 4)
        {
            return forestMusic;
        }
        else if(track == 5)
        {
            return arenaMusic;
        }
        else if(track == 6)
        {
            return mountainTopMusic;
        }
        else if(track == 7)
        {
            return cityMusic;
        }
        else if(track == 8)
        {
            return ghostMusic;
        }
        else if(track == 9)
        {
            return whaleMusic;
        }
        return houseMusic;
    }


    /// <summary>
    /// Pass 0 to 9. Calling again with the track that is already the target changes nothing.
    /// </summary>
    public void ChangeMusic(int track = 0)
    {
        // Only records the target track. Update does the crossfade over the following frames;
        // a new target leaves currentMusic at -1 until that crossfade has finished.
        if(track != _currentMusic) currentMusic = -1;
        _currentMusic = track;
    }

    /// <summary>
    /// index is the list position stored on each block in Start; count is passed through to
    /// DisappearingBlock.Activate.
    /// </summary>
    public void ActivateTile(int index, int count)
    {
        disappearingBlocks[index].GetComponent<DisappearingBlock>().Activate(count);
    }

    /// <summary>
    /// Returns the highest online index whose playerDone flag is set. For example, flags {true,
    /// false, true, false} return 2, and all false returns 0.
    /// </summary>
    public int GetWinner()
    {
        int winner = 0;
        for(int i = 0; i < 4; i++)
        {
            if(playerDone[i])
            {
                winner = i;
            }
        }
        return winner;
    }

    public void BombExplosion()
    {
    }

    /// <summary>
    /// Negative times are shown as zero, and the clock image is kept full because Clamp01(1) is 1.
    /// </summary>
    public override void UpdateGameTimeText(float time)
    {
        base.UpdateGameTimeText(Mathf.Max(0, time));
        gameTimerClock.fillAmount = Mathf.Clamp01(1);
    }

    /// <summary>
    /// Returns the inherited scores list itself rather than a copy, so changes made by the caller
    /// affect it.
    /// </summary>
    public List<int> CalculateScores()
    {
        return scores;
    }

    /// <summary>
    /// Only sets gameOver and does not use the scores argument; the winner sequence in Update is
    /// driven by gameDone instead.
    /// </summary>
    public override void GameOver(List<int> scores)
    {
        gameOver = true;

    }

    /// <summary>
    /// Caches the player's controller in controllers[i] and gives a local player a camera slot. It
    /// then puts the ragdoll in kinematic mode and sets the default movement values for every
    /// player.
    /// </summary>
    public override void SetupPlayer(int i)
    {
        base.SetupPlayer(i);
        Debug.Log("Setup player: "+ i);
        controllers[i] = PlayerManager.instance.players[i].player.GetComponent<NetworkedGooberAdventureController>();
        controllers[i].ragdollingGetUpDelay = 2;
        //If this isn't set to kinematic before going dynamic, it causes havok
        if(PlayerManager.instance.players[i].isLocal)
        {
            // A local player registers their transform with the audio manager at their online
            // index.
            AudioManager.instance.players[i] = controllers[i].transform;
            //Check to see what index this local player is in
            int localCount = 0;
            // localCount counts enabled local players, and localOrderedIndex is player i's
            // position among them, counted up to and including i. For example, with players 0 and
            // 2 local and i = 2, localCount is 2 and localOrderedIndex is 1.
            for(int j = 0; j < 4; j++)
            {
                if(PlayerManager.instance.players[j].isLocal && PlayerManager.instance.players[j].isEnabled)
                {
                    localCount++;
                }
            }
            // If player i is not itself counted, the index stays at the position of the last
            // enabled local player before it, or -1 if there is none.
            int localOrderedIndex = -1;
            //Count up to match
            for(int j = 0; j < 4; j++)
            {
                if(PlayerManager.instance.players[j].isLocal && PlayerManager.instance.players[j].isEnabled)
                {
                    localOrderedIndex++;
                }
                if(j == i)
                {
                    break;
                }
            }

            CalculatePlayerCamera(i, localOrderedIndex, localCount);
        }

        // Kinematic mode is set after the camera work, for every player, local or remote.
        controllers[i].ragdoll.mode = PuppetMaster.Mode.Kinematic;
        // These defaults (decel 10, accel 80, maxSpeed 10) are the values ProcessTriggerExit
        // restores when a player leaves an IceVolume, so the two places must change together.
        controllers[i].footstepsVolume = 0.7f;
        controllers[i].decel = 10;
        controllers[i].accel = 80;
        controllers[i].maxSpeed = 10;
        
    }

    
    //Splitscreen setup
    public void CalculatePlayerCamera(int onlineIndex, int localOrderedIndex, int totalLocal)
    {
        Debug.Log("Setting up player camera "+ onlineIndex + " local player " + localOrderedIndex + "/" + totalLocal);
        // Camera index by local count: one player uses 0; two use 1 and 2; three use 1, 5 and 6;
        // four use 3, 4, 5 and 6, chosen by localOrderedIndex.
        if(totalLocal == 1)
        {
            SetupPlayerCamera(onlineIndex, 0);
        }
        //if only 2 local
        else if(totalLocal == 2)
        {
            if(localOrderedIndex == 0)
            {
                SetupPlayerCamera(onlineIndex, 1);
            }
            else
            {
                SetupPlayerCamera(onlineIndex, 2);
            }
            
        }
        else if(totalLocal == 3)
        {
            if(localOrderedIndex == 0)
            {
                SetupPlayerCamera(onlineIndex, 1);
            }
            else if(localOrderedIndex == 1)
            {
                SetupPlayerCamera(onlineIndex, 5);
            }
            else
            {
                SetupPlayerCamera(onlineIndex, 6);
            }
        }
        else
        {
            // Any count above three lands in this switch, and an ordered index outside 0 to 3
            // assigns no camera.
            switch(localOrderedIndex)
            {
                case 0:
                    SetupPlayerCamera(onlineIndex, 3);
                    break;
                case 1:
                    SetupPlayerCamera(onlineIndex, 4);
                    break;
                case 2:
                    SetupPlayerCamera(onlineIndex, 5);
                    break;
                case 3:
                    SetupPlayerCamera(onlineIndex, 6);
                    break;
            }
        }
        
    }

    /// <summary>
    /// Binds camera cameraIndex to the player. It resets the camera, sets its player number, body
    /// target and ragdoll target (the first muscle's joint), turns on the camera and its canvas,
    /// gives the ControllerPlayer its Camera, and records it in playerCameras for later respawns.
    /// </summary>
    public void SetupPlayerCamera(int onlineIndex, int cameraIndex)
    {
        Debug.Log("Player " + onlineIndex + " gets camera "+ cameraIndex);
        CameraFollower_Adventure c = cameras[cameraIndex].GetComponent<CameraFollower_Adventure>();
        c.Respawn();
        c.playerNum = onlineIndex;
        c.target = controllers[onlineIndex].transform;
        c.ragdollTarget = controllers[onlineIndex].ragdoll.muscles[0].joint.transform;
        c.gameObject.SetActive(true);
        c.canvas.gameObject.SetActive(true);
        c.doOverheadRagdollView = false;
        controllers[onlineIndex].GetComponent<ControllerPlayer>().camera = c.GetComponent<Camera>();
        playerCameras[onlineIndex] = c;
    }

    /// <summary>
    /// Branches on id after the base handling. The ids are distinct strings, so at most one branch
    /// runs per call.
    /// </summary>
    public override void ProcessCollisionEnter(GameObject caller, Collision other, string id)
    {
        base.ProcessCollisionEnter(caller, other, id);
        //Activate disappear tile
        if(id == "Switch")
        {
            //Color it to the interactor's color, it locks once you have done it
            if(other.gameObject.transform.root.gameObject.GetComponent<NetworkedGooberAdventureController>() != null)
            {
                int onlineIndex = other.gameObject.transform.root.gameObject.GetComponent<NetworkedGooberAdventureController>().onlineIndex;
                caller.gameObject.GetComponent<Renderer>().material.color = PlayerManager.instance.players[onlineIndex].playerColor;
                caller.gameObject.GetComponent<TargetVFX>().Glow();
                // Switch.Activate receives the touching player's online index.
                caller.gameObject.GetComponent<Switch>().Activate(onlineIndex);
            }
        }
        
        // A rock knocks over the player whose body or ragdoll it hits. The controller is found at
        // the collider's root or, for ragdoll parts, through PuppetMaster.targetRoot, and only the
        // peer where that player is local applies it.
        if(id == "Rock")
        {
            NetworkedGooberAdventureController nc = other.gameObject.transform.root.gameObject.GetComponent<NetworkedGooberAdventureController>();
            if(nc != null)
            {
                int onlinenum = other.gameObject.transform.root.gameObject.GetComponent<NetworkedGooberAdventureController>().onlineIndex;
                if(PlayerManager.instance.players[onlinenum].isLocal)
                {
                    // The launch velocity is ten times the rock's velocity; for example, (0, -3,
                    // 2) becomes (0, -30, 20).
                    nc.EnterRagdoll(caller.GetComponent<Rigidbody>().velocity * 10, true);
                }
            }
            else if(other.gameObject.transform.root.gameObject.GetComponent<PuppetMaster>() != null)
            {
                nc = other.gameObject.transform.root.gameObject.GetComponent<PuppetMaster>().targetRoot.GetComponent<NetworkedGooberAdventureController>();
                if(nc != null)
                {
                    int onlinenum = nc.GetComponent<NetworkedGooberAdventureController>().onlineIndex;
                    if(PlayerManager.instance.players[onlinenum].isLocal)
                    {
                        nc.EnterRagdoll(caller.GetComponent<Rigidbody>().velocity * 10, true);
                    }
                }
            }
            
        }

        if(id == "DisappearingBlock")
        {
            // Only a controller on the colliding object itself counts, not one higher up the
            // hierarchy.
            if(other.gameObject.GetComponent<NetworkedGooberAdventureController>() != null)
            {

                caller.GetComponent<DisappearingBlock>().Activate();
            }
        }
        //Process cars for collision
        if(id == "Car")
        {
            // A car launches a player who is not already ragdolling, based on the car's measured
            // velocity.
            NetworkedGooberAdventureController a = other.transform.root.GetComponent<NetworkedGooberAdventureController>();
            if(a != null)
            {
                //Use the relative velocity of the car to launch the other person
                VelocityCalculator calc = caller.GetComponent<VelocityCalculator>();
                // With the default hammerForceScale of 5 and a velocityMultiplier of 1, scale is
                // 5.
                float scale = hammerForceScale * calc.velocityMultiplier;
                if(!a.ragdolling)
                {
                    DLog.Log("Squaremag: "+calc.velocity.sqrMagnitude);
                    // A squared speed above 10 (speed above about 3.16) is needed. For example,
                    // car velocity (4, 0, 0) has 16 and launches with (20, 50, 0) at scale 5, the
                    // vertical part being 50 plus the scaled car y.
                    if(calc.velocity.sqrMagnitude > 10)
                    {
                        AudioManager.instance.PlaySillyImpactSound(a.transform);
                        Vector3 pvel = new Vector3(calc.velocity.x * scale, 50 + calc.velocity.y * scale, calc.velocity.z * scale);
                        a.EnterRagdoll(pvel, true);
                    }
                }
            }
            else
            {
                // Anything without a player controller at its root just plays the car's impact
                // sound.
                caller.GetComponent<GooberCarController>().PlayImpactSFX();
                
            }
        }
    }
    /// <summary>
    /// OnStay is called on the block on each stay callback while a player keeps touching it.
    /// </summary>
    public override void ProcessCollisionStay(GameObject caller, Collision other, string id)
    {
        base.ProcessCollisionStay(caller, other, id);
        if(id == "DisappearingBlock")
        {
            if(other.gameObject.GetComponent<NetworkedGooberAdventureController>() != null)
            {
                caller.GetComponent<DisappearingBlock>().OnStay();
            }
        }
    }

    
    /// <summary>
    /// Incremented on every ProcessTriggerStay call.
    /// </summary>
    public int pts;

    /// <summary>
    /// For each TrophyHall_* id, a matching trophy whose HoldableObjectGravity reports holdable is
    /// snapped to its hall position on the server. The first time it is unlocked on this peer, it
    /// grants 1000 experience and plays the placed sound. The unlock flag is set and stats are
    /// stored on every stay callback while it remains in the zone.
    /// </summary>
    public override void ProcessTriggerStay(GameObject caller, Collider other, string id)
    {
        base.ProcessTriggerStay(caller, other, id);
        pts++;
        if(id == "TrophyHall_Maze")
        {
            Trophy trophy = other.gameObject.transform.GetComponent<Trophy>();
            if(trophy != null)
            {
                // The trophy's name must match the zone, so a different trophy in this hall spot
                // is left alone.
                if(trophy.trophyName == "Maze")
                {
                    if(trophy.GetComponent<HoldableObjectGravity>().holdable)
                    {
                        // The position is moved only on the server; the other peers receive it
                        // through the network.
                        if(BoltNetwork.isServer)
                        {
                            trophy.transform.position = mazeTrophyHallPos.transform.position;
                            trophy.transform.rotation = mazeTrophyHallPos.transform.rotation;
                        }
                        // Experience and sound happen only while the flag is still false; the flag
                        // is written afterwards, so they fire once per peer's saved stats.
                        if(!StatsManager.instance.TrophyUnlock_Maze)
                        {
                            ProgressionManager.instance.AddExp(1000);
                            AudioManager.instance.PlayPlacedTrophy(gameObject.transform);
                        }
                        StatsManager.instance.TrophyUnlock_Maze = true;
                        StatsManager.instance.StoreStats();
                    }
                }
            }

        }

        // Same pattern as the maze hall, for the Arena trophy at arenaTrophyHallPos.
        if(id == "TrophyHall_Arena")
        {
            Trophy trophy = other.gameObject.transform.GetComponent<Trophy>();
            if(trophy != null)
            {
                if(trophy.trophyName == "Arena")
                {
                    if(trophy.GetComponent<HoldableObjectGravity>().holdable)
                    {
                        if(BoltNetwork.isServer)
                        {
                            trophy.transform.position = arenaTrophyHallPos.transform.position;
                            trophy.transform.rotation = arenaTrophyHallPos.transform.rotation;
                        }
                        if(!StatsManager.instance.TrophyUnlock_Arena)
                        {
                            ProgressionManager.instance.AddExp(1000);
                            AudioManager.instance.PlayPlacedTrophy(gameObject.transform);
                        }
                        StatsManager.instance.TrophyUnlock_Arena = true;
                        StatsManager.instance.StoreStats();
                    }
                }
            }

        }

        if(id == "TrophyHall_Chicken")
        {
            Trophy trophy = other.gameObject.transform.GetComponent<Trophy>();
            if(trophy != null)
            {
                if(trophy.trophyName == "Chicken")
                {
                    if(trophy.GetComponent<HoldableObjectGravity>().holdable)
                    {
                        if(BoltNetwork.isServer)
                        {
                            trophy.transform.position = chickenTrophyHallPos.transform.position;
                            trophy.transform.rotation = chickenTrophyHallPos.transform.rotation;
                        }
                        if(!StatsManager.instance.TrophyUnlock_Chicken)
                        {
                            ProgressionManager.instance.AddExp(1000);
                            AudioManager.instance.PlayPlacedTrophy(gameObject.transform);
                        }
                        StatsManager.instance.TrophyUnlock_Chicken = true;
                        StatsManager.instance.StoreStats();
                    }
                }
            }

        }

        if(id == "TrophyHall_Goober")
        {
            Trophy trophy = other.gameObject.transform.GetComponent<Trophy>();
            if(trophy != null)
            {
                if(trophy.trophyName == "Goober")
                {
                    if(trophy.GetComponent<HoldableObjectGravity>().holdable)
                    {
                        if(BoltNetwork.isServer)
                        {
                            trophy.transform.position = gooberTrophyHallPos.transform.position;
                            trophy.transform.rotation = gooberTrophyHallPos.transform.rotation;
                        }
                        // Here the sound plays before the experience is added; the result is the
                        // same as in the other halls.
                        if(!StatsManager.instance.TrophyUnlock_Goober)
                        {
                            AudioManager.instance.PlayPlacedTrophy(gameObject.transform);
                            ProgressionManager.instance.AddExp(1000);
                        }
                        StatsManager.instance.TrophyUnlock_Goober = true;
                        StatsManager.instance.StoreStats();
                    }
                }
            }

        }
        if(id == "TrophyHall_Jungle")
        {
            Trophy trophy = other.gameObject.transform.GetComponent<Trophy>();
            if(trophy != null)
            {
                if(trophy.trophyName == "Jungle")
                {
                    if(trophy.GetComponent<HoldableObjectGravity>().holdable)
                    {
                        if(BoltNetwork.isServer)
                        {
                            trophy.transform.position = jungleTrophyHallPos.transform.position;
                            trophy.transform.rotation = jungleTrophyHallPos.transform.rotation;
                        }
                        if(!StatsManager.instance.TrophyUnlock_Jungle)
                        {
                            ProgressionManager.instance.AddExp(1000);
                            AudioManager.instance.PlayPlacedTrophy(gameObject.transform);
                        }
                        StatsManager.instance.TrophyUnlock_Jungle = true;
                        StatsManager.instance.StoreStats();
                    }
                }
            }

        }

        if(id == "TrophyHall_Cave")
        {
            Trophy trophy = other.gameObject.transform.GetComponent<Trophy>();
            if(trophy != null)
            {
                if(trophy.trophyName == "Cave")
                {
                    if(trophy.GetComponent<HoldableObjectGravity>().holdable)
                    {
                        if(BoltNetwork.isServer)
                        {
                            trophy.transform.position = caveTrophyHallPos.transform.position;
                            trophy.transform.rotation = caveTrophyHallPos.transform.rotation;
                        }
                        if(!StatsManager.instance.TrophyUnlock_Cave)
                        {
                            ProgressionManager.instance.AddExp(1000);
                            AudioManager.instance.PlayPlacedTrophy(gameObject.transform);
                        }
                        StatsManager.instance.TrophyUnlock_Cave = true;
                        StatsManager.instance.StoreStats();
                    }
                }
            }

        }

        if(id == "TrophyHall_Mountain")
        {
            Trophy trophy = other.gameObject.transform.GetComponent<Trophy>();
            if(trophy != null)
            {
                if(trophy.trophyName == "Mountain")
                {
                    if(trophy.GetComponent<HoldableObjectGravity>().holdable)
                    {
                        if(BoltNetwork.isServer)
                        {
                            trophy.transform.position = mountainTrophyHallPos.transform.position;
                            trophy.transform.rotation = mountainTrophyHallPos.transform.rotation;
                        }
                        if(!StatsManager.instance.TrophyUnlock_Mountain)
                        {
                            ProgressionManager.instance.AddExp(1000);
                            AudioManager.instance.PlayPlacedTrophy(gameObject.transform);
                        }
                        StatsManager.instance.TrophyUnlock_Mountain = true;
                        StatsManager.instance.StoreStats();
                    }
                }
            }

        }

        if(id == "TrophyHall_Pizza")
        {
            Trophy trophy = other.gameObject.transform.GetComponent<Trophy>();
            if(trophy != null)
            {
                if(trophy.trophyName == "Pizza")
                {
                    if(trophy.GetComponent<HoldableObjectGravity>().holdable)
                    {
                        if(BoltNetwork.isServer)
                        {
                            trophy.transform.position = pizzaTrophyHallPos.transform.position;
                            trophy.transform.rotation = pizzaTrophyHallPos.transform.rotation;
                        }
                        if(!StatsManager.instance.TrophyUnlock_Pizza)
                        {
                            ProgressionManager.instance.AddExp(1000);
                            AudioManager.instance.PlayPlacedTrophy(gameObject.transform);
                        }
                        StatsManager.instance.TrophyUnlock_Pizza = true;
                        StatsManager.instance.StoreStats();
                    }
                }
            }
        }

        if(id == "TrophyHall_Bomb")
        {
            Trophy trophy = other.gameObject.transform.GetComponent<Trophy>();
            if(trophy != null)
            {
                if(trophy.trophyName == "Bomb")
                {
                    if(trophy.GetComponent<HoldableObjectGravity>().holdable)
                    {
                        if(BoltNetwork.isServer)
                        {
                            trophy.transform.position = bombTrophyHallPos.transform.position;
                            trophy.transform.rotation = bombTrophyHallPos.transform.rotation;
                        }
                        if(!StatsManager.instance.TrophyUnlock_Bomb)
                        {
                            ProgressionManager.instance.AddExp(1000);
                            AudioManager.instance.PlayPlacedTrophy(gameObject.transform);
                        }
                        StatsManager.instance.TrophyUnlock_Bomb = true;
                        StatsManager.instance.StoreStats();
                    }
                }
            }
        }

        if(id == "TrophyHall_Gem")
        {
            Trophy trophy = other.gameObject.transform.GetComponent<Trophy>();
            if(trophy != null)
            {
                if(trophy.trophyName == "Gem")
                {
                    if(trophy.GetComponent<HoldableObjectGravity>().holdable)
                    {
                        if(BoltNetwork.isServer)
                        {
                            trophy.transform.position = gemTrophyHallPos.transform.position;
                            trophy.transform.rotation = gemTrophyHallPos.transform.rotation;
                        }
                        if(!StatsManager.instance.TrophyUnlock_Gem)
                        {
                            ProgressionManager.instance.AddExp(1000);
                            AudioManager.instance.PlayPlacedTrophy(gameObject.transform);
                        }
                        StatsManager.instance.TrophyUnlock_Gem = true;
                        StatsManager.instance.StoreStats();
                    }
                }
            }
        }

        if(id == "TrophyHall_Car")
        {
            Trophy trophy = other.gameObject.transform.GetComponent<Trophy>();
            if(trophy != null)
            {
                if(trophy.trophyName == "Car")
                {
                    if(trophy.GetComponent<HoldableObjectGravity>().holdable)
                    {
                        if(BoltNetwork.isServer)
                        {
                            trophy.transform.position = carTrophyHallPos.transform.position;
                            trophy.transform.rotation = carTrophyHallPos.transform.rotation;
                        }
                        if(!StatsManager.instance.TrophyUnlock_Car)
                        {
                            ProgressionManager.instance.AddExp(1000);
                            AudioManager.instance.PlayPlacedTrophy(gameObject.transform);
                        }
                        StatsManager.instance.TrophyUnlock_Car = true;
                        StatsManager.instance.StoreStats();
                    }
                }
            }

        }

        if(id == "TrophyHall_Race")
        {
            Trophy trophy = other.gameObject.transform.GetComponent<Trophy>();
            if(trophy != null)
            {
                if(trophy.trophyName == "Race")
                {
                    if(trophy.GetComponent<HoldableObjectGravity>().holdable)
                    {
                        if(BoltNetwork.isServer)
                        {
                            trophy.transform.position = raceTrophyHallPos.transform.position;
                            trophy.transform.rotation = raceTrophyHallPos.transform.rotation;
                        }
                        if(!StatsManager.instance.TrophyUnlock_Race)
                        {
                            ProgressionManager.instance.AddExp(1000);
                            AudioManager.instance.PlayPlacedTrophy(gameObject.transform);
                        }
                        StatsManager.instance.TrophyUnlock_Race = true;
                        StatsManager.instance.StoreStats();
                    }
                }
            }
        }
        // On the server, returns a holdable trophy to its hall position if unlocked or to its
        // level spawn if not. Objects that are not trophies are handled in the else branch.
        if(id == "RespawnTrophy")
        {
            Trophy trophy = other.gameObject.transform.GetComponent<Trophy>();
            
            if(trophy != null)
            {
                if(trophy.GetComponent<HoldableObjectGravity>().holdable && BoltNetwork.isServer)
                {
                    if(trophy.trophyName == "Maze")
                    {
                        if(StatsManager.instance.TrophyUnlock_Maze)
                        {
                            trophy.transform.position = mazeTrophyHallPos.transform.position;
                            trophy.transform.rotation = mazeTrophyHallPos.transform.rotation;
                        }
                        else
                        {
                            trophy.transform.position = mazeTrophySpawn.transform.position;
                            trophy.transform.rotation = mazeTrophySpawn.transform.rotation;
                        }
                    }
                    else if(trophy.trophyName == "Arena")
                    {
                        if(StatsManager.instance.TrophyUnlock_Arena)
                        {
                            trophy.transform.position = arenaTrophyHallPos.transform.position;
                            trophy.transform.rotation = arenaTrophyHallPos.transform.rotation;
                        }
                        else
                        {
                            trophy.transform.position = arenaTrophySpawn.transform.position;
                            trophy.transform.rotation = arenaTrophySpawn.transform.rotation;
                        }
                    }
                    else if(trophy.trophyName == "Chicken")
                    {
                        if(StatsManager.instance.TrophyUnlock_Chicken)
                        {
                            trophy.transform.position = chickenTrophyHallPos.transform.position;
                            trophy.transform.rotation = chickenTrophyHallPos.transform.rotation;
                        }
                        else
                        {
                            trophy.transform.position = chickenTrophySpawn.transform.position;
                            trophy.transform.rotation = chickenTrophySpawn.transform.rotation;
                        }
                    }
                    else if(trophy.trophyName == "Goober")
                    {
                        if(StatsManager.instance.TrophyUnlock_Goober)
                        {
                            trophy.transform.position = gooberTrophyHallPos.transform.position;
                            trophy.transform.rotation = gooberTrophyHallPos.transform.rotation;
                        }
                        else
                        {
                            trophy.transform.position = gooberTrophySpawn.transform.position;
                            trophy.transform.rotation = gooberTrophySpawn.transform.rotation;
                        }
                    }
                    else if(trophy.trophyName == "Jungle")
                    {
                        if(StatsManager.instance.TrophyUnlock_Jungle)
                        {
                            trophy.transform.position = jungleTrophyHallPos.transform.position;
                            trophy.transform.rotation = jungleTrophyHallPos.transform.rotation;
                        }
                        else
                        {
                            trophy.transform.position = jungleTrophySpawn.transform.position;
                            trophy.transform.rotation = jungleTrophySpawn.transform.rotation;
                        }
                    }
                    else if(trophy.trophyName == "Cave")
                    {
                        if(StatsManager.instance.TrophyUnlock_Cave)
                        {
                            trophy.transform.position = caveTrophyHallPos.transform.position;
                            trophy.transform.rotation = caveTrophyHallPos.transform.rotation;
                        }
                        else
                        {
                            trophy.transform.position = caveTrophySpawn.transform.position;
                            trophy.transform.rotation = caveTrophySpawn.transform.rotation;
                        }
                    }
                    else if(trophy.trophyName == "Pizza")
                    {
                        if(StatsManager.instance.TrophyUnlock_Pizza)
                        {
                            trophy.transform.position = pizzaTrophyHallPos.transform.position;
                            trophy.transform.rotation = pizzaTrophyHallPos.transform.rotation;
                        }
                        else
                        {
                            trophy.transform.position = pizzaTrophySpawn.transform.position;
                            trophy.transform.rotation = pizzaTrophySpawn.transform.rotation;
                        }
                    }
                    else if(trophy.trophyName == "Bomb")
                    {
                        if(StatsManager.instance.TrophyUnlock_Bomb)
                        {
                            trophy.transform.position = bombTrophyHallPos.transform.position;
                            trophy.transform.rotation = bombTrophyHallPos.transform.rotation;
                        }
                        else
                        {
                            trophy.transform.position = bombTrophySpawn.transform.position;
                            trophy.transform.rotation = bombTrophySpawn.transform.rotation;
                        }
                    }
                    else if(trophy.trophyName == "Gem")
                    {
                        if(StatsManager.instance.TrophyUnlock_Gem)
                        {
                            trophy.transform.position = gemTrophyHallPos.transform.position;
                            trophy.transform.rotation = gemTrophyHallPos.transform.rotation;
                        }
                        else
                        {
                            trophy.transform.position = gemTrophySpawn.transform.position;
                            trophy.transform.rotation = gemTrophySpawn.transform.rotation;
                        }
                    }
                    else if(trophy.trophyName == "Car")
                    {
                        if(StatsManager.instance.TrophyUnlock_Car)
                        {
                            trophy.transform.position = carTrophyHallPos.transform.position;
                            trophy.transform.rotation = carTrophyHallPos.transform.rotation;
                        }
                        else
                        {
                            trophy.transform.position = carTrophySpawn.transform.position;
                            trophy.transform.rotation = carTrophySpawn.transform.rotation;
                        }
                    }
                    else if(trophy.trophyName == "Race")
                    {
                        if(StatsManager.instance.TrophyUnlock_Race)
                        {
                            trophy.transform.position = raceTrophyHallPos.transform.position;
                            trophy.transform.rotation = raceTrophyHallPos.transform.rotation;
                        }
                        else
                        {
                            trophy.transform.position = raceTrophySpawn.transform.position;
                            trophy.transform.rotation = raceTrophySpawn.transform.rotation;
                        }
                    }
                    else if(trophy.trophyName == "Mountain")
                    {
                        if(StatsManager.instance.TrophyUnlock_Mountain)
                        {
                            trophy.transform.position = mountainTrophyHallPos.transform.position;
                            trophy.transform.rotation = mountainTrophyHallPos.transform.rotation;
                        }
                        else
                        {
                            trophy.transform.position = mountainTrophySpawn.transform.position;
                            trophy.transform.rotation = mountainTrophySpawn.transform.rotation;
                        }
                    }
                    else if(trophy.trophyName == "Completed")
                    {
                        // The Completed trophy goes to gooberFaceTrophySpawn in both branches.
                        if(StatsManager.instance.TrophyUnlock_Mountain)
                        {
                            trophy.transform.position = gooberFaceTrophySpawn.transform.position;
                            trophy.transform.rotation = gooberFaceTrophySpawn.transform.rotation;
                        }
                        else
                        {
                            trophy.transform.position = gooberFaceTrophySpawn.transform.position;
                            trophy.transform.rotation = gooberFaceTrophySpawn.transform.rotation;
                        }
                    }
                }
            }
            else
            {
                // For non-trophies, holdable chickens and holdable pizzas reaching a respawn zone
                // are destroyed on the server. The two checks are separate, so the same object is
                // tested for both.
                Chicken c = other.transform.root.GetComponent<Chicken>();
                if(c != null && BoltNetwork.isServer && c.GetComponent<HoldableObject>().holdable)
                {
                    BoltNetwork.Destroy(c.gameObject);
                }
                ProcessTrigger p = other.transform.root.GetComponent<ProcessTrigger>();
                if(p != null && p.id == "Pizza" && BoltNetwork.isServer && p.GetComponent<HoldableObject>().holdable)
                {
                    BoltNetwork.Destroy(p.gameObject);
                }
            }
            
        }
    }

    /// <summary>
    /// Leaving an IceVolume restores the movement defaults that SetupPlayer sets.
    /// </summary>
    public override void ProcessTriggerExit(GameObject caller, Collider other, string id)
    {
        base.ProcessTriggerExit(caller, other, id);
        if(id == "IceVolume")
        {
            NetworkedGooberAdventureController ac = other.transform.root.GetComponent<NetworkedGooberAdventureController>();
            if(ac != null)
            {
                ac.decel = 10;
                ac.accel = 80;
                ac.maxSpeed = 10;
            }
        }
    }

    /// <summary>
    /// Branches on id after the base handling. At most one branch matches, and the server-only
    /// branches are gated inside.
    /// </summary>
    public override void ProcessTriggerEnter(GameObject caller, Collider other, string id)
    {
        base.ProcessTriggerEnter(caller, other, id);
        if(id == "Splash")
        {
            //Disable splash noises for infinite river
            if(timeSinceStart < 1) return;
            // Finds the player either at the collider's root or, for ragdoll colliders, through
            // PuppetMaster.targetRoot.
            NetworkedGooberAdventureController ac = other.transform.root.GetComponent<NetworkedGooberAdventureController>();
            if(ac == null)
            {
                PuppetMaster pm = other.transform.root.GetComponent<PuppetMaster>();
                if(pm != null)
                {
                    ac = pm.targetRoot.GetComponent<NetworkedGooberAdventureController>();
                }
            }
            
            if(ac != null)
            {
                Debug.Log("Player splash");
                int num = ac.onlineIndex;
                // Each player splashes at most once every 4 seconds; the cars and chickens below
                // have no cooldown.
                if(splashTimers[num] <= 0)
                {
                    GameObject fx = Instantiate(splashVFX, other.transform.position, Quaternion.identity);
                    splashTimers[num] = 4;
                }
            }

            GooberCarController gg = other.transform.root.GetComponent<GooberCarController>();
            if(gg != null)
            {
                GameObject fx = Instantiate(splashVFX, other.transform.position, Quaternion.identity);
            }

            Chicken chicken = other.transform.root.GetComponent<Chicken>();
            if(chicken != null)
            {
                GameObject fx = Instantiate(splashVFX, other.transform.position, Quaternion.identity);
            }
            
        }



        // CarGoal_n marks goal n reached when any car enters. It also spawns the switch VFX for
        // the car's driver, turns the root renderer's first material green, and plays confetti
        // with a one-second cooldown. This runs on every peer that sees the car enter.
        if(id == "CarGoal_0")
        {
            GooberCarController gg = other.transform.root.GetComponent<GooberCarController>();
            if(gg != null)
            {
                caller.transform.GetComponent<Switch_VFXSpawner>().Activate(gg.driver);
                caller.transform.root.GetComponent<Renderer>().materials[0].color = Color.green;
                cargoals[0] = true;
                PlayCarGoalSFX(0, caller.transform);
            }
        }
            
        // CarGoal_1 to CarGoal_8 repeat the same steps with their own index.
        if(id == "CarGoal_1")
        {
            GooberCarController gg = other.transform.root.GetComponent<GooberCarController>();
            if(gg != null)
            {
                caller.transform.GetComponent<Switch_VFXSpawner>().Activate(gg.driver);
                caller.transform.root.GetComponent<Renderer>().materials[0].color = Color.green;
                cargoals[1] = true;
                PlayCarGoalSFX(1, caller.transform);
            }
            
        }
            
        if(id == "CarGoal_2")
        {
            GooberCarController gg = other.transform.root.GetComponent<GooberCarController>();
            if(gg != null)
            {
                caller.transform.GetComponent<Switch_VFXSpawner>().Activate(gg.driver);
                caller.transform.root.GetComponent<Renderer>().materials[0].color = Color.green;
                cargoals[2] = true;
                PlayCarGoalSFX(2, caller.transform);
            }
        }
            
        if(id == "CarGoal_3")
        {
            GooberCarController gg = other.transform.root.GetComponent<GooberCarController>();
            if(gg != null)
            {
                caller.transform.GetComponent<Switch_VFXSpawner>().Activate(gg.driver);
                caller.transform.root.GetComponent<Renderer>().materials[0].color = Color.green;
                cargoals[3] = true;
                PlayCarGoalSFX(3, caller.transform);
            }
        }
            
        if(id == "CarGoal_4")
        {
            GooberCarController gg = other.transform.root.GetComponent<GooberCarController>();
            if(gg != null)
            {
                caller.transform.GetComponent<Switch_VFXSpawner>().Activate(gg.driver);
                caller.transform.root.GetComponent<Renderer>().materials[0].color = Color.green;
                cargoals[4] = true;
                PlayCarGoalSFX(4, caller.transform);
            }
        }
            
        if(id == "CarGoal_5")
        {
            GooberCarController gg = other.transform.root.GetComponent<GooberCarController>();
            if(gg != null)
            {
                caller.transform.GetComponent<Switch_VFXSpawner>().Activate(gg.driver);
                caller.transform.root.GetComponent<Renderer>().materials[0].color = Color.green;
                cargoals[5] = true;
                PlayCarGoalSFX(5, caller.transform);
            }
        }
            
        if(id == "CarGoal_6")
        {
            GooberCarController gg = other.transform.root.GetComponent<GooberCarController>();
            if(gg != null)
            {
                caller.transform.GetComponent<Switch_VFXSpawner>().Activate(gg.driver);
                caller.transform.root.GetComponent<Renderer>().materials[0].color = Color.green;
                cargoals[6] = true;
                PlayCarGoalSFX(6, caller.transform);
            }
        }
            
        if(id == "CarGoal_7")
        {
            GooberCarController gg = other.transform.root.GetComponent<GooberCarController>();
            if(gg != null)
            {
                caller.transform.GetComponent<Switch_VFXSpawner>().Activate(gg.driver);
                caller.transform.root.GetComponent<Renderer>().materials[0].color = Color.green;
                cargoals[7] = true;
                PlayCarGoalSFX(7, caller.transform);
            }
        }
            
        if(id == "CarGoal_8")
        {
            GooberCarController gg = other.transform.root.GetComponent<GooberCarController>();
            if(gg != null)
            {
                caller.transform.GetComponent<Switch_VFXSpawner>().Activate(gg.driver);
                caller.transform.root.GetComponent<Renderer>().materials[0].color = Color.green;
                cargoals[8] = true;
                PlayCarGoalSFX(8, caller.transform);
            }
        }
        // Gates are indexed by the trigger's IntID. Passing gate val hides it; if gate val + 1
        // exists it is shown and 15 seconds are added, otherwise the race is won.
        if(id == "RaceGoal")
        {
            GooberCarController gg = other.transform.root.GetComponent<GooberCarController>();
            if(gg != null)
            {
                int val = caller.GetComponent<IntID>().id;
                raceTriggers[val].gameObject.SetActive(false);
                if(raceTriggers.WithinRange(val + 1))
                {
                    raceTriggers[val + 1].gameObject.SetActive(true);
                    raceTimer += 15.0f;
                    AudioManager.instance.PlayPickupSpecialFake3D(raceTriggers[val].gameObject.transform);
                    //Send a frame number for how long the race should take in heads
                    if(BoltNetwork.isServer)
                    {
                        //Tell us the frame itll be done at, so there is not a too large disconnect on times
                        Game_RaceTimerFrame raceFrameEvent = Game_RaceTimerFrame.Create();
                        // For example, a raceTimer of 0 when gate 0 is passed becomes 15, so
                        // frameExpire is serverFrame + 900, matching the 60-frame conversion used
                        // by the on-screen timer.
                        raceFrameEvent.frameExpire = BoltNetwork.serverFrame + (int)(60.0f * raceTimer);
                        raceFrameEvent.Send();
                    }
                }
                else
                {
                    // The final gate plays the placed-trophy sound on every peer that sees it, but
                    // only the server sets wonRace.
                    AudioManager.instance.PlayPlacedTrophy(transform);
                    if(BoltNetwork.isServer)
                    {
                        wonRace = true;
                    }
                }
            }
        }

        // Acts as a kill volume. The owning peer kills its player with their last velocity,
        // whether the body or a ragdoll part entered, and a car is handed to its own Destroy.
        if(id == "Respawn")
        {
            NetworkedGooberAdventureController nc = other.transform.root.GetComponent<NetworkedGooberAdventureController>();
            if(nc != null)
            {
                if(nc.entity.isOwner) nc.Die(nc.lastVelocity);
            }
            else
            {
                PuppetMaster pm = other.transform.root.GetComponent<PuppetMaster>();
                if(pm != null)
                {
                    NetworkedGooberAdventureController ad = pm.targetRoot.transform.root.GetComponent<NetworkedGooberAdventureController>();
                    if(ad != null)
                    {
                        if(ad.entity.isOwner) ad.Die(ad.lastVelocity);
                    }
                }
            }

            GooberCarController gg = other.transform.root.GetComponent<GooberCarController>();
            if(gg != null)
            {
                //Request owner to despawn the car
                DLog.Log("Car should be destroyed");
                gg.Destroy();
            }
            
        }

        // Moves the local player's spawn point, indexed by online index, to the checkpoint's pose;
        // a car moves its driver's spawn point if the driver is local. Update respawns dead
        // players at these points.
        if(id == "Checkpoint")
        {
            NetworkedGooberAdventureController nc = other.transform.root.GetComponent<NetworkedGooberAdventureController>();
            if(nc != null)
            {
                if(PlayerManager.instance.players[nc.onlineIndex].isLocal)
                {
                    spawns[nc.onlineIndex].position = caller.transform.position;
                    spawns[nc.onlineIndex].rotation = caller.transform.rotation;
                }
            }
            GooberCarController gg = other.transform.root.GetComponent<GooberCarController>();
            if(gg != null)
            {
                // A driver of -1 means no driver, and it is checked before indexing players.
                if(gg.driver != -1 && PlayerManager.instance.players[gg.driver].isLocal)
                {
                    spawns[gg.driver].position = caller.transform.position;
                    spawns[gg.driver].rotation = caller.transform.rotation;
                }
            }
        }
        if(BoltNetwork.isServer)
        {
            // On the server, a touch by a player, or by a car with a driver, destroys the
            // collectable's attached entity.
            if(id == "Collectable")
            {
                NetworkedGooberAdventureController nc = other.transform.root.GetComponent<NetworkedGooberAdventureController>();
                if(nc != null)
                {
                    BoltEntity e = caller.GetComponent<BoltEntity>();
                    if(e != null && e.isAttached) BoltNetwork.Destroy(e.gameObject);
                    
                }
                else
                {
                    GooberCarController gg = other.transform.root.GetComponent<GooberCarController>();
                    if(gg != null && gg.driver != -1)
                    {
                        BoltEntity e = caller.GetComponent<BoltEntity>();
                        if(e != null && e.isAttached)
                        {
                            BoltNetwork.Destroy(e.gameObject);
                        }
                    }
                }
            }
        }
        // The owning peer ragdolls its player using their last velocity.
        if(id == "Ragdoll")
        {
            NetworkedGooberAdventureController nc = other.transform.root.GetComponent<NetworkedGooberAdventureController>();
            
            if(nc != null && nc.entity.isOwner)
            {
                nc.EnterRagdoll(nc.lastVelocity, false);
            }
            
        }

        

        if(id == "Ghost")
        {
            // Uses the collider's own transform rather than its root, so only colliders on the
            // controller's object count.
            NetworkedGooberAdventureController nc = other.transform.GetComponent<NetworkedGooberAdventureController>();
            if(nc != null)
            {
                //Everyone in the server decided that they got shot  by the ghost. only the local machine kills its own player
                if(PlayerManager.instance.players[nc.onlineIndex].isLocal)
                {
                    nc.Die(nc.lastVelocity);
                }
            }
        }

        // Activates the switch on the caller with the player's online index, or with -1 for a car.
        if(id == "Explosion")
        {
            NetworkedGooberAdventureController nc = other.transform.root.GetComponent<NetworkedGooberAdventureController>();
            if(nc != null)
            {
                caller.GetComponent<Switch>().Activate(nc.onlineIndex);
            }
            GooberCarController gg = other.transform.root.GetComponent<GooberCarController>();
            if(gg != null)
            {
                caller.GetComponent<Switch>().Activate(-1);
            }
        }
        //Player hit by hammer
        if(id == "Hammer" || id == "Sword")
        {
            // Hits count only while the weapon's holder is in the swing state; a weapon with no
            // holder does nothing.
            NetworkedGooberAdventureController ncc = other.transform.root.GetComponent<NetworkedGooberAdventureController>();
            if(ncc != null)
            {
                //Calculate a force for the other player depending on how fast our hammer is going
                VelocityCalculator calc = caller.GetComponent<VelocityCalculator>();
                float scale = hammerForceScale * calc.velocityMultiplier;
                if(caller.transform.root.GetComponent<HoldableObject>().holder != null && caller.transform.root.GetComponent<HoldableObject>().holder.GetComponent<NetworkedGooberAdventureController>().swingStateMonitor.isInState)
                {

                    //Check if in danger area
                    bool dangerArea = false;
                    // The target is in the danger area if its own object appears in the overlaps
                    // of any arena killzone; a hit there kills the player instead of ragdolling
                    // them.
                    for(int i = 0; i < arenaKillzones.Count; i++)
                    {
                        if(dangerArea)
                        {
                            break;
                        }
                        for(int j = 0; j < arenaKillzones[i].overlappingObjects.Count; j++)
                        {
                            if(arenaKillzones[i].overlappingObjects[j] == null) continue;
                            if(arenaKillzones[i].overlappingObjects[j].gameObject == ncc.gameObject)
                            {
                                dangerArea = true;
                                break;
                            }
                        }
                    }

                    // A player who is already ragdolling ignores further hits.
                    if(!ncc.ragdolling)
                    {
                        DLog.Log("Hammer or Sword ProcessTrigger should have triggered a ragdoll");
                        AudioManager.instance.PlaySillyImpactSound(ncc.transform);
                        
                        // The launch is the weapon's measured velocity times scale, plus 10
                        // upward. For example, with scale 5 and velocity (2, 0, 1) it is (10, 10,
                        // 5).
                        Vector3 pvel = new Vector3(calc.velocity.x * scale, 10 + calc.velocity.y * scale, calc.velocity.z * scale);
                        if(dangerArea)
                        {
                            ncc.Die(pvel);
                        }
                        else
                        {
                            ncc.EnterRagdoll(pvel, true);
                        }
                        
                    }
                }
                
            }
            else
            {
                //Affect ghosts if not holder
                if(caller.transform.root.GetComponent<HoldableObject>().holder != null && caller.transform.root.GetComponent<HoldableObject>().holder.GetComponent<NetworkedGooberAdventureController>().swingStateMonitor.isInState)
                {
                    // A swinging weapon that hits a ghost destroys it on the server, unless that
                    // ghost is angry locally.
                    GhostBehaviour ghost = other.transform.root.GetComponent<GhostBehaviour>();
                    if(ghost != null)
                    {
                        if(!ghost.localIsAngry)
                        {
                            if(BoltNetwork.isServer)
                            {
                                BoltEntity e = other.transform.root.GetComponent<BoltEntity>();
                                if(e != null && e.isAttached)
                                {
                                    BoltNetwork.Destroy(e.gameObject);
                                }
                            }
                        }
                    }
                }
                
            }
        }

        
        // Ice gives lower deceleration and acceleration but a higher top speed (2, 35 and 12,
        // against the normal 10, 80 and 10); the exit handler restores the normal values.
        if(id == "IceVolume")
        {
            NetworkedGooberAdventureController ac = other.transform.root.GetComponent<NetworkedGooberAdventureController>();
            if(ac != null)
            {
                ac.decel = 2;
                ac.accel = 35;
                ac.maxSpeed = 12;
            }
        }

        //Hazards knock the owning player over
        if(id == "Hazard_Hammer")
        {
            // Only the owning peer applies the hit. As with weapons, the force uses the hazard's
            // measured velocity plus 10 upward.
            NetworkedGooberAdventureController nc = other.transform.root.GetComponent<NetworkedGooberAdventureController>();
            if(nc != null && nc.entity.isOwner)
            {
                VelocityCalculator calc = caller.GetComponent<VelocityCalculator>();
                float scale = hammerForceScale * calc.velocityMultiplier;
                if(!nc.ragdolling)
                {
                    AudioManager.instance.PlaySillyImpactSound(nc.transform);
                    Vector3 pvel = new Vector3(calc.velocity.x * scale, 10 + calc.velocity.y * scale, calc.velocity.z * scale);
                    nc.EnterRagdoll(pvel, true);
                }
            }
        }

        if(id == "Hazard_Spinner")
        {
            // The spinner behaves the same as the hammer hazard.
            NetworkedGooberAdventureController nc = other.transform.root.GetComponent<NetworkedGooberAdventureController>();
            if(nc != null && nc.entity.isOwner)
            {
                VelocityCalculator calc = caller.GetComponent<VelocityCalculator>();
                float scale = hammerForceScale * calc.velocityMultiplier;
                if(!nc.ragdolling)
                {
                    AudioManager.instance.PlaySillyImpactSound(nc.transform);
                    Vector3 pvel = new Vector3(calc.velocity.x * scale, 10 + calc.velocity.y * scale, calc.velocity.z * scale);
                    nc.EnterRagdoll(pvel, true);
                }
            }
        }

        if(id == "Hazard_Spikes")
        {
            NetworkedGooberAdventureController nc = other.transform.root.GetComponent<NetworkedGooberAdventureController>();
            // Spikes knock the player over with no added velocity.
            if(nc != null && nc.entity.isOwner && !nc.ragdolling)
            {
                AudioManager.instance.PlaySillyImpactSound(nc.transform);
                nc.EnterRagdoll(Vector3.zero, true);
            }
        }

        if(id == "HouseVoice")
        {
            // Only players set off the voice, and the server applies the cooldown in
            // SendHouseVoiceEvent.
            NetworkedGooberAdventureController ac = other.transform.root.GetComponent<NetworkedGooberAdventureController>();
            if(ac != null)
            {
                //Trigger this on the server
                if(BoltNetwork.isServer)
                {
                    SendHouseVoiceEvent();
                }
            }
        }

        // A Music_n zone calls ChangeMusic(n) when the player, or the car's driver, maps to local
        // index 0 through GetLocalFromOnline, so the music follows that one player.
        if(id == "Music_0")
        {
            NetworkedGooberAdventureController ac = other.transform.root.GetComponent<NetworkedGooberAdventureController>();
            if(ac != null)
            {
                if(PlayerManager.instance.GetLocalFromOnline(ac.onlineIndex) == 0)
                {
                    ChangeMusic(0);
                }
            }
            else
            {
                GooberCarController gg = other.transform.root.GetComponent<GooberCarController>();
                if(gg != null)
                {
                    if(PlayerManager.instance.GetLocalFromOnline(gg.driver) == 0)
                    {
                        ChangeMusic(0);
                    }
                    
                }
                
            }
        }

        // Same as Music_0, for track 1; the zones up to Music_9 follow the same pattern.
        if(id == "Music_1")
        {
            NetworkedGooberAdventureController ac = other.transform.root.GetComponent<NetworkedGooberAdventureController>();
            if(ac != null)
            {
                if(PlayerManager.instance.GetLocalFromOnline(ac.onlineIndex) == 0)
                {
                    ChangeMusic(1);
                }
            }
            else
            {
                GooberCarController gg = other.transform.root.GetComponent<GooberCarController>();
                if(gg != null)
                {
                    if(PlayerManager.instance.GetLocalFromOnline(gg.driver) == 0)
                    {
                        ChangeMusic(1);
                    }
                }
            }
        }

        if(id == "Music_2")
        {
            NetworkedGooberAdventureController ac = other.transform.root.GetComponent<NetworkedGooberAdventureController>();
            if(ac != null)
            {
                if(PlayerManager.instance.GetLocalFromOnline(ac.onlineIndex) == 0)
                {
                    ChangeMusic(2);
                }
            }
            else
            {
                GooberCarController gg = other.transform.root.GetComponent<GooberCarController>();
                if(gg != null)
                {
                    if(PlayerManager.instance.GetLocalFromOnline(gg.driver) == 0)
                    {
                        ChangeMusic(2);
                    }
                }
            }
        }
        if(id == "Music_3")
        {
            NetworkedGooberAdventureController ac = other.transform.root.GetComponent<NetworkedGooberAdventureController>();
            if(ac != null)
            {
                if(PlayerManager.instance.GetLocalFromOnline(ac.onlineIndex) == 0)
                {
                    ChangeMusic(3);
                }
            }
            else
            {
                GooberCarController gg = other.transform.root.GetComponent<GooberCarController>();
                if(gg != null)
                {
                    if(PlayerManager.instance.GetLocalFromOnline(gg.driver) == 0)
                    {
                        ChangeMusic(3);
                    }
                }
            }
        }

        if(id == "Music_4")
        {
            NetworkedGooberAdventureController ac = other.transform.root.GetComponent<NetworkedGooberAdventureController>();
            if(ac != null)
            {
                if(PlayerManager.instance.GetLocalFromOnline(ac.onlineIndex) == 0)
                {
                    ChangeMusic(4);
                }
            }
            else
            {
                GooberCarController gg = other.transform.root.GetComponent<GooberCarController>();
                if(gg != null)
                {
                    if(PlayerManager.instance.GetLocalFromOnline(gg.driver) == 0)
                    {
                        ChangeMusic(4);
                    }
                }
            }
        }
        if(id == "Music_5")
        {
            NetworkedGooberAdventureController ac = other.transform.root.GetComponent<NetworkedGooberAdventureController>();
            if(ac != null)
            {
                if(PlayerManager.instance.GetLocalFromOnline(ac.onlineIndex) == 0)
                {
                    ChangeMusic(5);
                }
            }
            else
            {
                GooberCarController gg = other.transform.root.GetComponent<GooberCarController>();
                if(gg != null)
                {
                    if(PlayerManager.instance.GetLocalFromOnline(gg.driver) == 0)
                    {
                        ChangeMusic(5);
                    }
                }
            }
        }
        if(id == "Music_6")
        {
            NetworkedGooberAdventureController ac = other.transform.root.GetComponent<NetworkedGooberAdventureController>();
            if(ac != null)
            {
                if(PlayerManager.instance.GetLocalFromOnline(ac.onlineIndex) == 0)
                {
                    ChangeMusic(6);
                }
            }
            else
            {
                GooberCarController gg = other.transform.root.GetComponent<GooberCarController>();
                if(gg != null)
                {
                    if(PlayerManager.instance.GetLocalFromOnline(gg.driver) == 0)
                    {
                        ChangeMusic(6);
                    }
                }
            }
        }
        if(id == "Music_7")
        {
            NetworkedGooberAdventureController ac = other.transform.root.GetComponent<NetworkedGooberAdventureController>();
            if(ac != null)
            {
                if(PlayerManager.instance.GetLocalFromOnline(ac.onlineIndex) == 0)
                {
                    ChangeMusic(7);
                }
            }
            else
            {
                GooberCarController gg = other.transform.root.GetComponent<GooberCarController>();
                if(gg != null)
                {
                    if(PlayerManager.instance.GetLocalFromOnline(gg.driver) == 0)
                    {
                        ChangeMusic(7);
                    }
                }
            }
        }
        if(id == "Music_8")
        {
            NetworkedGooberAdventureController ac = other.transform.root.GetComponent<NetworkedGooberAdventureController>();
            if(ac != null)
            {
                if(PlayerManager.instance.GetLocalFromOnline(ac.onlineIndex) == 0)
                {
                    ChangeMusic(8);
                }
            }
            else
            {
                GooberCarController gg = other.transform.root.GetComponent<GooberCarController>();
                if(gg != null)
                {
                    if(PlayerManager.instance.GetLocalFromOnline(gg.driver) == 0)
                    {
                        ChangeMusic(8);
                    }
                }
            }
        }
        if(id == "Music_9")
        {
            NetworkedGooberAdventureController ac = other.transform.root.GetComponent<NetworkedGooberAdventureController>();
            if(ac != null)
            {
                if(PlayerManager.instance.GetLocalFromOnline(ac.onlineIndex) == 0)
                {
                    ChangeMusic(9);
                }
            }
            else
            {
                GooberCarController gg = other.transform.root.GetComponent<GooberCarController>();
                if(gg != null)
                {
                    if(PlayerManager.instance.GetLocalFromOnline(gg.driver) == 0)
                    {
                        ChangeMusic(9);
                    }
                }
            }
        }
    }
}
