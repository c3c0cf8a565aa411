/*
 * Runs a networked race in which up to four players cross a seeded, randomly built line of rooms.
 * It tracks each player's progress, respawn point and ragdoll count, then stages a winner view
 * once someone finishes. The server picks a seed in Update and sends it. Each peer builds its
 * System.Random from that seed in ReceivedRandomSeed, and Update calls Generate once the seed is
 * set, so peers with the same prefab list lay out the same chunks after the start room. Entering a
 * chunk moves that player's spawn forward, and CullChunks keeps only chunks near local players
 * active. Touching the finish tile sends a done event to the server, which rebroadcasts it.
 * ReceiveGauntletDone then sets gameDone, which switches Update into its fade, winner-camera and
 * exit sequence.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using RootMotion.Dynamics;
using Bolt;

public class GameManager_Gauntlet : GameManagerBase
{
    /// <summary>
    /// Grows only while the game runs and is not done. Under 2 seconds, Update respawns every
    /// camera each frame; under 1 second, Splash triggers are ignored.
    /// </summary>
    public float timeSinceStart;

    /// <summary>
    /// Indexed by online index and filled in SetupPlayer. Slots never set up stay null, which is
    /// why most loops test for null.
    /// </summary>
    public List<NetworkedGooberController> controllers = new List<NetworkedGooberController>() {
        null, null, null, null
    };

    /// <summary>
    /// Camera slots chosen by CalculatePlayerCamera: 0 is full screen, 1 and 2 are halves, 3 to 6
    /// are quarters. Slot 0 is reused for the winner view, and the four-player layout needs at
    /// least seven entries.
    /// </summary>
    public List<CameraFollower> cameras = new List<CameraFollower>();
    /// <summary>
    /// The CameraFollower bound to each online index by SetupPlayerCamera. It stays null for
    /// players without a local camera, so ReceiveRespawnEvent checks it.
    /// </summary>
    public List<CameraFollower> playerCameras = new List<CameraFollower>() {
        null, null, null, null
    };

    public GameObject gameCamera;

    public float gameOverFadeSpeed = 1.0f;

    public List<GauntletChunk> chunkPrefabs = new List<GauntletChunk>();
    /// <summary>
    /// In track order, the numRooms generated rooms followed by the finish room. Each room's
    /// chunkNum equals its index here; the start room is kept out of the list.
    /// </summary>
    public List<GauntletChunk> spawnedChunks = new List<GauntletChunk>();
    /// <summary>
    /// -1 means the player is still in the start room. CullChunks then shows only index 0, because
    /// -2 and -1 fall out of range.
    /// </summary>
    public List<int> currentChunk = new List<int>() {
        -1, -1, -1, -1
    };
    /// <summary>
    /// Only ever raised, by OnEnterChunk, and it decides which chunk's spawnPos the player respawns
    /// at.
    /// </summary>
    public List<int> highestChunk = new List<int>() {
        -1, -1, -1, -1
    };

    /// <summary>
    /// Set only for the first finisher, so GetWinner finds at most one true entry.
    /// </summary>
    public List<bool> playerDone = new List<bool>() {
        false, false, false, false
    };

    public List<Slider> progressMarkers = new List<Slider>() {
        null, null, null, null
    };


    public Image clockTop;
    public GameScores scoresTop;

    public List<CharacterModel> playerHeads = new List<CharacterModel>();

    public Transform audioListener;

    public Vector3 winnerCameraOffset = new Vector3();

    /// <summary>
    /// Per-player splash cooldown in seconds. It is lowered each frame once the game starts, and a
    /// splash resets it to 4.
    /// </summary>
    public List<float> splashTimers = new List<float>() {
        0, 0, 0, 0
    };

    /// <summary>
    /// Becomes true when the colour overlay reaches full strength. It gates the one-time winner
    /// setup.
    /// </summary>
    public bool transDone;
    /// <summary>
    /// Set by the one-time winner setup. From then on, Update culls with CullChunksExceptLast
    /// instead of CullChunks.
    /// </summary>
    public bool doneGameOverSetup;

    /// <summary>
    /// True until a confirmation for that online index arrives. AllReady looks only at indices
    /// below totalPlayers.
    /// </summary>
    public List<bool> waitingForResponse = new List<bool>() {
        true, true, true, true
    };

    /// <summary>
    /// -1 means no seed has arrived yet. The server only sends values 0 to 254, so a received seed
    /// always starts generation.
    /// </summary>
    public int seed = -1;

    /// <summary>
    /// Shared by the Hammer and Spinner hazards, multiplied by each hazard's own
    /// velocityMultiplier.
    /// </summary>
    public float hammerForceScale = 5.0f;

    public Transform spawnStartPosition;
    public GauntletChunk startRoomPrefab;
    public GauntletChunk finishRoomPrefab;

    /// <summary>
    /// Built from the shared seed. Every room choice in Generate draws from it, so the draw order
    /// must match on all peers.
    /// </summary>
    public System.Random rnd;

    public int numRooms;
    /// <summary>
    /// Ragdoll count per player, raised by AddDeath and shown as that player's score. A count of
    /// zero at the finish sets a stat.
    /// </summary>
    public List<int> deaths = new List<int>() { 0, 0, 0, 0 };
    /// <summary>
    /// The start and end targets' z positions are the 0 and 1 ends of each progress marker.
    /// </summary>
    public GameObject start;
    public GameObject end;

    public RectTransform topPos;
    public RectTransform clockMidPos;

    public GameObject winnerCanvas;
    public TextMeshProUGUI winnerText;
    public Image fader;
    public float distanceFromFace;
    public bool doDance;
    public Transform winnerPos;
    public bool movedWinner;

    /// <summary>
    /// Rises from 0 to 1 over about one second of global time after the game is done. It drives the
    /// death-screen overlay on every camera.
    /// </summary>
    float colorOverlayPercent = 0.0f;

    /// <summary>
    /// One entry per online index, created in Awake. Update sorts them by progress to assign
    /// speeds.
    /// </summary>
    public List<GauntletPosition> positions = new List<GauntletPosition>();

    /// <summary>
    /// Indexed by race rank in ascending progress, so orderSpeeds[0] goes to the player furthest
    /// behind. Four entries are needed.
    /// </summary>
    public List<float> orderSpeeds = new List<float>();
    public AudioListener listener;

    public GameObject splashVFX;

    public bool generationDone;
    public bool serverSentSeed;

    /// <summary>
    /// Parallel to spawnedChunks, and it records which chunks CullChunks last activated.
    /// </summary>
    public List<bool> chunksVisible = new List<bool>();

    /// <summary>
    /// Kept out of spawnedChunks, so neither culling method ever hides it.
    /// </summary>
    GauntletChunk startRoom;

    public bool gameDone;

    /// <summary>
    /// Ensures this peer sends at most one done event, even if several of its local players finish.
    /// </summary>
    public bool sentWinner;

    /// <summary>
    /// scoresText when exactly one local player is present, scoresTop otherwise.
    /// </summary>
    public GameScores activeScores;

    public int totalLocal;

    List<GauntletPosition> ordered;

    /// <summary>
    /// The prefab index of the previous room. Generate rerolls while the draw equals it, so
    /// adjacent rooms never share a prefab.
    /// </summary>
    public int lastChunk = -1;

    /// <summary>
    /// Creates the four GauntletPosition entries in index order, so positions[i] always belongs to
    /// online index i. The sorted copy in Update is a separate list. Chat is toggled in both modes,
    /// and in single player it is then deactivated.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        // Hands the inherited condition this readiness check.
        condition = AllReady;

        for (int i = 0; i < 4; i++)
        {
            positions.Add(new GauntletPosition()
            {
                onlineIndex = i
            });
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
    }

    /// <summary>
    /// Returns false while any slot below totalPlayers is still waiting. For example, with
    /// totalPlayers 2 and flags [false, true, true, true], index 1 returns false; slots 2 and 3 are
    /// never considered.
    /// </summary>
    public bool AllReady()
    {
        for (int i = 0; i < waitingForResponse.Count; i++)
        {
            if (waitingForResponse[i])
            {
                if (i < PlayerManager.instance.totalPlayers)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Storing the seed ends Update's wait and leads to Generate on the next frame. One
    /// confirmation event is sent per local slot, carrying the online index that
    /// ReceivedConfirmationEvent clears.
    /// </summary>
    public void ReceivedRandomSeed (int seed)
    {
        this.seed = seed;
        rnd = new System.Random(seed);

        for (int i = 0; i < 4; i++)
        {
            if (PlayerManager.instance.players[i].isLocal)
            {
                var evToken = Game_ConfirmationEvent.Create();
                evToken.onlineIndex = i;
                evToken.Send();
            }
        }

        Debug.Log("Received Random Seed: " + seed);
    }

    /// <summary>
    /// Only clears the flag, so a repeated confirmation changes nothing.
    /// </summary>
    public void ReceivedConfirmationEvent(int onlineIndex)
    {
        waitingForResponse[onlineIndex] = false;
        Debug.Log("Received Confirmation event");
        BoltConsole.Write("Received Confirmation event");
    }

     /// <summary>
     /// Places the start room and all four spawns before base.Start. It then configures progress
     /// markers, the score layout and every camera slot for the current local player count.
     /// </summary>
     public override void Start()
    { 
        QuitGameMenu.instance.Setup(!NetworkManager.instance.isSinglePlayer);

        startRoom = Instantiate(startRoomPrefab).GetComponent<GauntletChunk>();
        startRoom.chunkNum = -1;

        Vector3 startPos = spawnStartPosition.position;
        // Shifts the room by the gap between its start marker and the wanted point, so the marker
        // lands exactly on spawnStartPosition whatever the prefab's origin is. Generate uses the
        // same alignment for every room.
        startRoom.transform.position += startPos - startRoom.start.position;
        start = startRoom.target;

        for (int i = 0; i < 4; i++)
        {
            SetSpawn(i, startRoom.spawnPos);
        }

        base.Start();

        for (int i = 0; i < 4; i++)
        {
            // Every marker is hidden and tinted first. The next loop reveals only enabled human
            // players.
            progressMarkers[i].gameObject.SetActive(false);

            var markerImage = progressMarkers[i].gameObject.GetComponentInChildren<Image>();

            if (markerImage != null) 
            {
                markerImage.material.SetColor("_RedColor", PlayerManager.instance.players[i].playerColor);
            }

            playerHeads[i].SetColor(PlayerManager.instance.players[i].playerColor);
        }

        for (int i = 0; i < 4; i++)
        {
            if (PlayerManager.instance.players[i].isEnabled && PlayerManager.instance.players[i].isAI == false)
            {
                progressMarkers[i].gameObject.SetActive(true);

                var tempColors = progressMarkers[i].colors;
                tempColors.normalColor = PlayerManager.instance.players[i].playerColor;
                progressMarkers[i].colors = tempColors;
            }
        }

        scoresText.gameObject.SetActive(false);
        scoresTop.gameObject.SetActive(false);

        for (int i = 0; i < 4; i++)
        {
            if (PlayerManager.instance.players[i].isEnabled && PlayerManager.instance.players[i].isLocal)
            {
                totalLocal++;
            }
        }

        // With one local player, the audio listener rides on camera slot 0, the full-screen slot.
        // With several, virtual listeners are used and the clock moves to the middle anchor.
        if (totalLocal == 1)
        {
            this.listener.transform.parent = this.cameras[0].transform;
            this.listener.transform.localPosition = Vector3.zero;

            activeScores = scoresText;
        }
        else
        {
            AudioManagerContainer.instance.useVirtualListeners = true;

            this.gameTimerClock.rectTransform.CopyFrom(clockMidPos);

            activeScores = scoresTop;
        }

        activeScores.gameObject.SetActive(true);

        // All four score texts reset to "0" and hide. The following loop shows only enabled
        // humans.
        for (int i = 0; i < 4; i++)
        {
            activeScores.text[i].gameObject.SetActive(false);
            activeScores.text[i].text = "0";
        }

        for (int i = 0; i < 4; i++)
        {
            if (PlayerManager.instance.players[i].isEnabled && PlayerManager.instance.players[i].isAI == false)
            {
                activeScores.text[i].gameObject.SetActive(true);
            }
        }

        int numPlayers = PlayerManager.instance.totalPlayers;

        // Two total players put texts 0 and 1 at anchors 0 and 3. Three local players use anchors
        // 0, 2 and 3. Any other case puts text i at anchor i. Each copy checks range and null
        // first, so a short anchor list leaves that text where it was.
        if (numPlayers == 2)
        {
            if (activeScores.positions.WithinRange(0) && activeScores.positions[0] != null)
            {
                activeScores.text[0].rectTransform.CopyFrom(activeScores.positions[0]);
            }

            if (activeScores.positions.WithinRange(3) && activeScores.positions[3] != null)
            {
                activeScores.text[1].rectTransform.CopyFrom(activeScores.positions[3]);
            }
        }
        else if (totalLocal == 3)
        {
            if (activeScores.positions.WithinRange(0) && activeScores.positions[0] != null)
            {
                activeScores.text[0].rectTransform.CopyFrom(activeScores.positions[0]);
            }

            if (activeScores.positions.WithinRange(2) && activeScores.positions[2] != null)
            {
                activeScores.text[1].rectTransform.CopyFrom(activeScores.positions[2]);
            }

            if (activeScores.positions.WithinRange(3) && activeScores.positions[3] != null)
            {
                activeScores.text[2].rectTransform.CopyFrom(activeScores.positions[3]);
            }
        }
        else
        {
            if (activeScores.positions.WithinRange(0) && activeScores.positions[0] != null)
            {
                activeScores.text[0].rectTransform.CopyFrom(activeScores.positions[0]);
            }

            if (activeScores.positions.WithinRange(1) && activeScores.positions[1] != null)
            {
                activeScores.text[1].rectTransform.CopyFrom(activeScores.positions[1]);
            }

            if (activeScores.positions.WithinRange(2) && activeScores.positions[2] != null)
            {
                activeScores.text[2].rectTransform.CopyFrom(activeScores.positions[2]);
            }

            if (activeScores.positions.WithinRange(3) && activeScores.positions[3] != null)
            {
                activeScores.text[3].rectTransform.CopyFrom(activeScores.positions[3]);
            }
        }

        // Every slot is switched off with its effects zeroed. SetupPlayerCamera later switches on
        // only the slots it assigns.
        for (int i = 0; i < cameras.Count; i++)
        {
            cameras[i].gameObject.SetActive(false);
          
            cameras[i].GetComponent<DeathScreenEffect>().effect.SetFloat("_Percent", 0);
            cameras[i].GetComponent<DeathScreenEffect>().effect.SetFloat("_ColorOverlayPercent", 0);
            cameras[i].GetComponent<ScreenTint>().effect.SetFloat("_Tint", 0);
            cameras[i].Respawn();
        }

        AudioManager.instance.useMixer = true;

        Debug.Log("We have " + PlayerManager.instance.totalPlayers + " players, we need to split the screen into that many splits");
        BoltConsole.Write("We have " + PlayerManager.instance.totalPlayers + " players, we need to split the screen into that many splits");
    }

    /// <summary>
    /// Spreads the four spawns one unit apart along x, centred on pos. For spawnNum 0, the offset
    /// is -(1*3/2)+0 = -1.5; slots 1 to 3 get -0.5, 0.5 and 1.5.
    /// </summary>
    public void SetSpawn(int spawnNum, Transform pos)
    {
        float width = 1.0f;
        Vector3 cachedPos = pos.position;
        cachedPos.x += -(width * 3 / 2) + width * spawnNum;
        spawns[spawnNum].transform.position = cachedPos;
    }

    /// <summary>
    /// The room count comes from the networked state's numRounds. Each room is aligned to the
    /// previous room's end, the first one to the start room's end, and a finish room is appended
    /// last with chunkNum numRooms.
    /// </summary>
    public void Generate()
    {
        numRooms = PlayerManager.instance.networkData.state.numRounds;
        BoltConsole.Write("generating rooms: " + numRooms);

        for (int i = 0; i < numRooms; i++)
        {
            // Next(0, Count) yields 0 to Count-1, covering every prefab.
            int chunkNum = rnd.Next(0, chunkPrefabs.Count);

            while (chunkNum == lastChunk)
            {
                chunkNum = rnd.Next(0, chunkPrefabs.Count);
            }

            GauntletChunk nextRoom = Instantiate(chunkPrefabs[chunkNum]).GetComponent<GauntletChunk>();
            // Matches this room's index in spawnedChunks and chunksVisible, so a chunk number can
            // index both directly.
            nextRoom.chunkNum = i;
            Vector3 targetPos = new Vector3();

            if (spawnedChunks.Count > 0)
            {
                targetPos = spawnedChunks.Last().end.position;
                nextRoom.transform.position += targetPos - nextRoom.start.position;
            }
            else
            {
                targetPos = startRoom.end.position;
                nextRoom.transform.position += targetPos - nextRoom.start.position;
            }

            spawnedChunks.Add(nextRoom);
            chunksVisible.Add(true);

            lastChunk = chunkNum;
        }

        // The finish room's target becomes end, so a progress of 1 means reaching it.
        GauntletChunk finishRoom = Instantiate(finishRoomPrefab).GetComponent<GauntletChunk>();
        finishRoom.chunkNum = numRooms;
        Vector3 finishTargetPos = spawnedChunks.Last().end.position;
        finishRoom.transform.position += finishTargetPos - finishRoom.start.position;
        end = finishRoom.target;

        spawnedChunks.Add(finishRoom);
        chunksVisible.Add(true);
    }

    /// <summary>
    /// Records where the player is now. Only a new highest chunk moves the spawn. For example, with
    /// highest 2, entering 1 sets current to 1 and leaves the spawn at chunk 2; entering 3 raises
    /// highest and moves the spawn there.
    /// </summary>
    public void OnEnterChunk(int chunkNum, int playerNum)
    {
        currentChunk[playerNum] = chunkNum;

        if (currentChunk[playerNum] > highestChunk[playerNum])
        {
            highestChunk[playerNum] = currentChunk[playerNum];
            SetSpawn(playerNum, spawnedChunks[highestChunk[playerNum]].spawnPos);
        }
    }

    /// <summary>
    /// Ignored once the game is done. After the respawn, re-entering the highest chunk resets
    /// currentChunk to the chunk the player respawned in, and culling follows it. The spawn does
    /// not move, because the value is not greater.
    /// </summary>
    public void ReceiveRespawnEvent(int onlineIndex, Vector3 pos)
    {
        if (gameDone) return;

        if (controllers[onlineIndex] != null)
        {
            controllers[onlineIndex].DoRespawn(pos);
        }

        if (playerCameras[onlineIndex] != null)
        {
            playerCameras[onlineIndex].Respawn();
        }

        if (PlayerManager.instance.players[onlineIndex].isEnabled && PlayerManager.instance.players[onlineIndex].isLocal)
        {
            StatsManager.instance.TotalDeaths += 1;
            StatsManager.instance.StoreStats();
        }

        OnEnterChunk(highestChunk[onlineIndex], onlineIndex);
    }

    /// <summary>
    /// Hooked as each controller's onRagdoll in SetupPlayer, so every ragdoll counts. The score
    /// text shows the new total.
    /// </summary>
    public void AddDeath(int onlineIndex)
    {
        deaths[onlineIndex] += 1;

        activeScores.text[onlineIndex].text = deaths[onlineIndex].ToString();
        activeScores.CreatePopupCallback(1, onlineIndex);
    }

    /// <summary>
    /// Only the peer that owns the finishing player reports it, and sentWinner limits this to one
    /// report.
    /// </summary>
    public void SendGauntletDoneServer(int onlineIndex)
    {
        if (!PlayerManager.instance.players[onlineIndex].isLocal) return;

        if (!sentWinner)
        {
            sentWinner = true;
            var evToken = Player_GauntletDoneServerEvent.Create(GlobalTargets.OnlyServer);

            evToken.onlineIndex = onlineIndex;
            evToken.Send();
        }
    }

    /// <summary>
    /// Runs on the server and rebroadcasts the finish to everyone, unless the game is already done
    /// there.
    /// </summary>
    public void ReceiveGauntletDoneServer(int onlineIndex)
    {
        if (!gameDone)
        {
            var evToken = Player_GauntletDoneEvent.Create();

            evToken.onlineIndex = onlineIndex;
            evToken.Send();
        }
    }

    /// <summary>
    /// The first arrival wins: it sets gameDone and flags only that player. Later arrivals leave
    /// playerDone alone but can still record the no-death stat for their local player.
    /// </summary>
    public void ReceiveGauntletDone(int onlineIndex)
    {
        if (!gameDone)
        {
            gameDone = true;
            playerDone[onlineIndex] = true;
        }

        if (PlayerManager.instance.players[onlineIndex].isLocal && PlayerManager.instance.players[onlineIndex].isEnabled && deaths[onlineIndex] == 0)
        {
            StatsManager.instance.GauntletWithoutDying = true;
            StatsManager.instance.StoreStats();
        }
    }
   

    /// <summary>
    /// Runs in this order each frame: the server's one-time seed send, one-time generation,
    /// culling, then base.Update. Past gameStarted, the done branch returns early, so progress,
    /// speed ranking and stuck-ragdoll respawns stop after the finish.
    /// </summary>
    public override void Update()
    {
        if (attachedReady && BoltNetwork.isServer && serverSentSeed == false)
        {
            var evToken = Game_SendRandomSeed.Create();

            // Next(255) yields 0 to 254, never the -1 that means no seed.
            evToken.seed = new System.Random().Next(255);
            evToken.Send();

            BoltConsole.Write("Seed: " + evToken.seed);
            serverSentSeed = true;
        }

        if (seed != -1 && generationDone == false)
        {
            generationDone = true;
            Generate();
        }

        if (doneGameOverSetup == false)
        {
            CullChunks();
        }
        else
        {
            CullChunksExceptLast();
        }

        base.Update();

        AudioManager.instance.trapSFXMod = AudioManager.instance.gauntletTrapMod;

        if (gameStarted == false)
        {
            return;
        }

        // After three seconds of intro text, the overview camera is turned off and the
        // split-screen cameras take over.
        if (introText.time >= 3)
        {
            gameCamera.SetActive(false);
        }

        // Timing comes from the Chronos "Global Time" clock rather than Unity's own delta.
        float deltaTime = Chronos.Singleton<Chronos.Timekeeper>.instance.Clock("Global Time").deltaTime;

        if (timeSinceStart < 2)
        {
            for (int i = 0; i < cameras.Count; i++)
            {
                cameras[i].Respawn();
            }
        }

        for (int i = 0; i < splashTimers.Count; i++)
        {
            splashTimers[i] -= deltaTime;
        }

        // The game-over sequence has three phases. First the overlay ramps up until transDone.
        // Next comes one-time winner setup. After that, each frame fades the fader, holds the
        // winner camera and waits for A.
        if (gameDone)
        {
            if (transDone)
            {
                if (!doneGameOverSetup)
                {
                    doneGameOverSetup = true;

                    if (scoresText.gameObject.activeSelf)
                    {
                        scoresText.gameObject.SetActive(false);
                    }

                    if (gameTimerClock.gameObject.activeSelf)
                    {
                        gameTimerClock.gameObject.SetActive(false);
                    }

                    if (activeScores.gameObject.activeSelf)
                    {
                        activeScores.gameObject.SetActive(false);
                    }

                    for (int i = 0; i < cameras.Count; i++)
                    {
                        if (cameras[i].gameObject.activeSelf)
                        {
                            cameras[i].gameObject.SetActive(false);
                        }
                    }

                    if (!cameras[0].gameObject.activeSelf)
                    {
                        cameras[0].gameObject.SetActive(true);
                    }

                    cameras[0].gameObject.GetComponent<DeathScreenEffect>().effect.SetFloat("_ColorOverlayPercent", 0);
                    cameras[0].gameObject.GetComponent<DeathScreenEffect>().effect.SetFloat("_Percent", 0);
                    cameras[0].gameObject.GetComponent<ScreenTint>().effect.SetFloat("_Tint", 0);

                    if (!winnerCanvas.activeSelf)
                    {
                        winnerCanvas.SetActive(true);
                    }

                    int winner = GetWinner();

                    winnerText.text = PlayerManager.instance.players[winner].playerName;
                    winnerText.color = PlayerManager.instance.players[winner].playerColor;

                    if (!movedWinner)
                    {
                        movedWinner = true;
                        AudioManager.instance.PlayVictoryFanfareSound(transform);
                        fadingOut = true;
                        doDance = true;

                        // Places the camera at the winner's position minus forward times
                        // distanceFromFace, plus the offset, looking at the winner plus the
                        // offset. For example, a winner at the origin facing +z, with distance 3
                        // and offset (0,1,0), gives a camera at (0,1,-3) looking at (0,1,0).
                        var position = controllers[winner].transform.position;

                        Vector3 bestPosition = position + winnerCameraOffset;
                        position -= controllers[winner].transform.forward * distanceFromFace;
                        position += winnerCameraOffset;

                        // Disabling the CameraFollower behaviour stops Unity calling its updates
                        // before the camera is placed by hand.
                        cameras[0].enabled = false;

                        cameras[0].transform.position = position;
                        cameras[0].transform.LookAt(bestPosition);

                        controllers[winner].controller.enableInput = true;

                        // Guarded by movedWinner, so experience is granted once. For example, 5
                        // rooms give 500.
                        ProgressionManager.instance.AddExp(numRooms * 100);
                    }
                }
                else
                {
                    // Alpha drops by deltaTime each frame and is clamped, so a fully opaque fader
                    // clears in about one second.
                    float newAlpha = fader.color.a;

                    newAlpha -= deltaTime;
                    newAlpha = Mathf.Clamp01(newAlpha);

                    Color c = fader.color;
                    c.a = newAlpha;
                    fader.color = c;

                    int winner = GetWinner();

                    var position = controllers[winner].transform.position;

                    Vector3 bestPosition = position + winnerCameraOffset;
                    position -= controllers[winner].transform.forward * distanceFromFace;
                    position += winnerCameraOffset;

                    cameras[0].enabled = false;

                    cameras[0].transform.position = position;
                    cameras[0].transform.LookAt(bestPosition);

                    // An A press on any of the four controller indices leaves the scene: to the
                    // menu offline, or to online character setup.
                    for (int i = 0; i < 4; i++)
                    {
                        if (ControllerInput.instance.GetButtonDown("A", i))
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

                    // Every frame during the winner view, input is switched off on all
                    // controllers, including the winner enabled during setup.
                    for (int i = 0; i < 4; i++)
                    {
                        if (controllers[i] != null)
                        {
                            controllers[i].controller.enableInput = false;
                        }
                    }

                    if (controllers[winner] != null)
                    {
                        doDance = true;
                    }
                }
            }
            else
            {
                // The overlay climbs by deltaTime, reaching 1 after about one second. That sets
                // transDone and moves on to winner setup on the next frame.
                colorOverlayPercent += deltaTime;
                colorOverlayPercent = Mathf.Clamp01(colorOverlayPercent);

                for (int i = 0; i < cameras.Count; i++)
                {
                    cameras[i].GetComponent<DeathScreenEffect>().effect.SetFloat("_ColorOverlayPercent", colorOverlayPercent);
                }

                if (colorOverlayPercent >= 1)
                {
                    transDone = true;
                }
            }

            return;
        }

        // Only reached while the race is still on.
        timeSinceStart += deltaTime;

        for (int i = 0; i < 4; i++)
        {
            if (PlayerManager.instance.players[i].isEnabled && PlayerManager.instance.players[i].player != null)
            {
                float posZ = controllers[i].transform.position.z;
                // InverseLerp clamps to 0 to 1. For example, with start z 0, end z 200 and a
                // player at z 50, the marker reads 0.25.
                progressMarkers[i].value = Mathf.InverseLerp(start.transform.position.z, end.transform.position.z, posZ);

                SetGauntletPosition(i, progressMarkers[i].value);
            }
        }

        // OrderBy is ascending and stable. Players without progress stay at 0 and sort first in
        // index order. For example, progress [0.5, 0.2, 0, 0] gives the order 2, 3, 1, 0, so
        // player 0 gets orderSpeeds[3].
        ordered = positions.OrderBy(o => o.progress).ToList();

        for (int i = 0; i < 4; i++)
        {
            if (controllers[ordered[i].onlineIndex] != null)
            {
                controllers[ordered[i].onlineIndex].maxSpeed = orderSpeeds[i];
            }
        }

        // A player ragdolling for over 4 seconds is put back one unit above their current spawn.
        for (int i = 0; i < 4; i++)
        {
            if (controllers[i] != null)
            {
                if (controllers[i].ragdollingTime > 4)
                {
                    controllers[i].Respawn(spawns[i].transform.position + Vector3.up);
                }
            }
        }
    }

    /// <summary>
    /// Shows each enabled local player's chunk and its two neighbours, and hides every other chunk.
    /// Changes apply only to chunks with canCull, and chunksVisible is updated only where a change
    /// applied. For example, a player in chunk 3 keeps chunks 2, 3 and 4 active. useHighest swaps
    /// currentChunk for highestChunk.
    /// </summary>
    public void CullChunks(bool useHighest = false)
    {
        List<bool> newVisibility = new List<bool>(chunksVisible);

        for (int i = 0; i < newVisibility.Count; i++)
        {
            newVisibility[i] = false;
        }

        // A local list that shadows the positions field.
        List<int> positions = new List<int>();

        for (int i = 0; i < 4; i++)
        {
            if (PlayerManager.instance.players[i].isLocal && PlayerManager.instance.players[i].isEnabled)
            {
                if (!useHighest)
                {
                    positions.Add(currentChunk[i]);
                }
                else
                {
                    positions.Add(highestChunk[i]);
                }
            }
        }

        for (int i = 0; i < positions.Count; i++)
        {
            int newIndex = positions[i] - 1;

            if (newVisibility.WithinRange(newIndex))
            {
                newVisibility[newIndex] = true;
            }

            newIndex = positions[i];

            if (newVisibility.WithinRange(newIndex))
            {
                newVisibility[newIndex] = true;
            }

            newIndex = positions[i] + 1;

            if (newVisibility.WithinRange(newIndex))
            {
                newVisibility[newIndex] = true;
            }
        }

        for (int i = 0; i < newVisibility.Count; i++)
        {
            if (newVisibility[i] != chunksVisible[i] )
            {
                if (spawnedChunks[i].canCull)
                {
                    spawnedChunks[i].gameObject.SetActive(newVisibility[i]);
                    chunksVisible[i] = newVisibility[i];
                }
            }
        }
    }

    public bool doneGameOverCull;

    /// <summary>
    /// Runs its work once. It hides every cullable chunk, then forces the finish room and the room
    /// before it active for the winner view. chunksVisible is left as it was, since CullChunks no
    /// longer runs after this.
    /// </summary>
    public void CullChunksExceptLast()
    {
        if (doneGameOverCull)
        {
            return;
        }

        for (int i = 0; i < spawnedChunks.Count; i++)
        {
            if (spawnedChunks[i].canCull)
            {
                spawnedChunks[i].gameObject.SetActive(false);
            }
        }

        spawnedChunks.Last().gameObject.SetActive(true);
        spawnedChunks[spawnedChunks.Count-2].gameObject.SetActive(true);
        doneGameOverCull = true;
    }

    /// <summary>
    /// Writes progress into the entry whose onlineIndex matches. Update's sort reads it there.
    /// </summary>
    public void SetGauntletPosition(int onlineIndex, float pos)
    {
        for (int i = 0; i < 4; i++)
        {
            if (positions[i].onlineIndex == onlineIndex)
            {
                positions[i].progress = pos;
            }
        }
    }

    /// <summary>
    /// Returns the highest flagged index, or 0 when nobody is flagged. With only the first finisher
    /// flagged, that is the winner.
    /// </summary>
    public int GetWinner()
    {
        int winner = 0;

        for (int i = 0; i < 4; i++)
        {
            if (playerDone[i])
            {
                winner = i;
            }
        }

        return winner;
    }

    /// <summary>
    /// Negative times show as 0, and the clock's fill stays full because Clamp01(1) is 1.
    /// </summary>
    public override void UpdateGameTimeText(float time)
    {
        base.UpdateGameTimeText(Mathf.Max(0, time));
        gameTimerClock.fillAmount = Mathf.Clamp01(1);
    }

    /// <summary>
    /// Returns the inherited scores list as is.
    /// </summary>
    public List<int> CalculateScores()
    {
        return scores;
    }

    /// <summary>
    /// Only sets gameOver. The ending here is driven by gameDone in Update.
    /// </summary>
    public override void GameOver(List<int> scores)
    {
        this.gameOver = true;
    }

    /// <summary>
    /// Caches the player's controller, sets a get-up delay of 1000, routes ragdolls to AddDeath,
    /// and makes the ragdoll kinematic. Local players also register their transform with the audio
    /// manager and get a camera slot from their rank among enabled local players.
    /// </summary>
    public override void SetupPlayer(int i)
    {
        base.SetupPlayer(i);
        Debug.Log("Setup player: " + i);

        controllers[i] = PlayerManager.instance.players[i].player.GetComponent<NetworkedGooberController>();
        controllers[i].ragdollingGetUpDelay = 1000;
        controllers[i].onRagdoll = AddDeath;

        if (PlayerManager.instance.players[i].isLocal)
        {
            AudioManager.instance.players[i] = controllers[i].transform;

            int localPlayers = 0;

            for (int j = 0; j < 4; j++)
            {
                if (PlayerManager.instance.players[j].isLocal && PlayerManager.instance.players[j].isEnabled)
                {
                    localPlayers += 1;
                }
            }

            // Starts at -1 and counts enabled local slots up to and including i, giving a
            // zero-based rank. For example, with slots 0 and 2 local and i = 2, the count goes -1,
            // then 0 at j=0, then 1 at j=2, so the rank is 1.
            int localPlayerOrderedIndex = -1;
            for (int j = 0; j < 4; j++)
            {
                if (PlayerManager.instance.players[j].isLocal && PlayerManager.instance.players[j].isEnabled)
                {
                    localPlayerOrderedIndex += 1;
                }

                if (j == i)
                {
                    break;
                }
            }

            CalculatePlayerCamera(i, localPlayerOrderedIndex, localPlayers);
        }

        controllers[i].ragdoll.mode = PuppetMaster.Mode.Kinematic;
    }

    /// <summary>
    /// Maps the local player count and rank to a slot. Four or more local players use the quarter
    /// slots, and a rank above 3 gets no camera.
    /// </summary>
    public void CalculatePlayerCamera(int onlineIndex, int localOrderedIndex, int totalLocal)
    {
        Debug.Log("Setting up player camera " + onlineIndex + " local player " + localOrderedIndex + "/" + totalLocal);

        if (totalLocal == 1)
        {
            //Whole screen, camera slot 0
            SetupPlayerCamera(onlineIndex, 0);
        }
        else if (totalLocal == 2)
        {
            //Split screen left, camera slot 1
            //Split screen right, camera slot 2
            if (localOrderedIndex == 0)
            {
                SetupPlayerCamera(onlineIndex, 1);
            }
            else
            {
                SetupPlayerCamera(onlineIndex, 2);
            }
        }
        else if (totalLocal == 3)
        {
            //Top half of screen, camera slot 1
            //Bottom left, camera slot 5
            //Bottom right, camera slot 6
            if (localOrderedIndex == 0)
            {
                SetupPlayerCamera(onlineIndex, 1);
            }
            else if (localOrderedIndex == 1)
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

            //Top left, camera slot 3
            //Top right, camera slot 4
            //Bottom left, camera slot 5
            //Bottom right, camera slot 6
            if (localOrderedIndex == 0)
            {
                SetupPlayerCamera(onlineIndex, 3);
            }
            else if (localOrderedIndex == 1)
            {
                SetupPlayerCamera(onlineIndex, 4);
            }
            else if (localOrderedIndex == 2)
            {
                SetupPlayerCamera(onlineIndex, 5);
            }
            else if (localOrderedIndex == 3)
            {
                SetupPlayerCamera(onlineIndex, 6);
            }
        }
    }

    /// <summary>
    /// Binds the slot to the player: the follower's target and playerNum, the player's
    /// ControllerPlayer camera, and playerCameras, which ReceiveRespawnEvent uses.
    /// </summary>
    public void SetupPlayerCamera(int onlineIndex, int cameraIndex)
    {
        Debug.Log("Player " + onlineIndex + " gets camera " + cameraIndex);

        var camera = cameras[cameraIndex].GetComponent<CameraFollower>();
        camera.Respawn();
        camera.playerNum = onlineIndex;
        camera.target = controllers[onlineIndex].transform;
        camera.gameObject.SetActive(true);
        camera.canvas.gameObject.SetActive(true);
        camera.doOverheadRagdollView = false;

        controllers[onlineIndex].GetComponent<ControllerPlayer>().camera = camera.GetComponent<Camera>();
        playerCameras[onlineIndex] = camera;
    }

    /// <summary>
    /// A finish tile touched by a not-yet-done player takes that player's colour, glows and reports
    /// the finish, which SendGauntletDoneServer passes on only for local players. A "Ragdoll"
    /// collision knocks a player down with the caller's rigidbody velocity, applied only by the
    /// peer that owns the player's entity.
    /// </summary>
    public override void ProcessCollisionEnter(GameObject caller, Collision other, string id)
    {
        base.ProcessCollisionEnter(caller, other, id);

        if (id == "Color_Tile_Finish" && other.gameObject.transform.root.gameObject.GetComponent<NetworkedGooberController>() != null)
        {
            int playerNum = other.gameObject.transform.root.gameObject.GetComponent<NetworkedGooberController>().onlineIndex;

            if (playerDone[playerNum] == false)
            {
                caller.gameObject.GetComponent<Renderer>().material.color = PlayerManager.instance.players[playerNum].playerColor;
                caller.gameObject.GetComponent<TargetVFX>().Glow();

                SendGauntletDoneServer(playerNum);
            }
        }

        if (id == "Ragdoll")
        {
            NetworkedGooberController controller = other.transform.root.GetComponent<NetworkedGooberController>();

            if (controller != null)
            {
                if (controller.entity.isOwner)
                {
                    var hackVelocity = caller.GetComponent<Rigidbody>().velocity;
                    controller.EnterRagdoll(new Vector3(hackVelocity.x, hackVelocity.y, hackVelocity.z), true);
                }
            }
        }
    }

    /// <summary>
    /// Every hazard below acts only on the owning peer and only on a player not already ragdolling.
    /// Splash instead spawns effects locally for anyone.
    /// </summary>
    public override void ProcessTriggerEnter(GameObject caller, Collider other, string id)
    {
        base.ProcessTriggerEnter(caller, other, id);

        if (id == "Splash")
        {
            if (timeSinceStart < 1)
            {
                return;
            }

            // A ragdoll body's root may be the PuppetMaster rather than the controller, so its
            // targetRoot is checked next.
            NetworkedGooberController controller = other.transform.root.GetComponent<NetworkedGooberController>();

            if (controller == null)
            {
                var pm = other.transform.root.GetComponent<PuppetMaster>();

                if (pm != null)
                {
                    controller = pm.targetRoot.GetComponent<NetworkedGooberController>();
                }
            }

            if (controller != null)
            {
                int index = controller.onlineIndex;

                // Each player splashes at most once per 4 seconds. Objects that are not players
                // splash every time.
                if (splashTimers[index] <= 0)
                {
                    GameObject splashCache = Instantiate(splashVFX, other.transform.position, Quaternion.identity);
                    splashTimers[index] = 4;
                }
            }
            else
            {
                GameObject splashCache = Instantiate(splashVFX, other.transform.position, Quaternion.identity);
            }
        }

        if (id == "Respawn")
        {
            NetworkedGooberController controller = other.transform.root.GetComponent<NetworkedGooberController>();

            if (controller != null)
            {
                if (controller.entity.isOwner)
                {
                    controller.EnterRagdoll(controller.lastVelocity, false);
                }
            }
        }

        if (id == "Hazard_Hammer")
        {
            NetworkedGooberController controller = other.transform.root.GetComponent<NetworkedGooberController>();

            if (controller != null)
            {
                if (controller.entity.isOwner)
                {
                    // Force is the hazard's velocity times hammerForceScale times its multiplier,
                    // plus 10 upward. For example, with scale 5, multiplier 2 and velocity
                    // (1,0,3), the force is (10,10,30).
                    var velocityCalc = caller.GetComponent<VelocityCalculator>();
                    float forceScale = hammerForceScale * velocityCalc.velocityMultiplier;
                    if (!controller.ragdolling)
                    {
                        AudioManager.instance.PlaySillyImpactSound(controller.transform);
                        var force = new Vector3(velocityCalc.velocity.x * forceScale, 10 + velocityCalc.velocity.y * forceScale, velocityCalc.velocity.z * forceScale);
                        controller.EnterRagdoll(force, true);
                    }
                }
            }
        }

        if (id == "Hazard_Spinner")
        {
            NetworkedGooberController controller = other.transform.root.GetComponent<NetworkedGooberController>();

            if (controller != null)
            {
                if (controller.entity.isOwner)
                {
                    var velocityCalc = caller.GetComponent<VelocityCalculator>();
                    float forceScale = hammerForceScale * velocityCalc.velocityMultiplier;
                    if (!controller.ragdolling)
                    {
                        AudioManager.instance.PlaySillyImpactSound(controller.transform);
                        var force = new Vector3(velocityCalc.velocity.x * forceScale, 10 + velocityCalc.velocity.y * forceScale, velocityCalc.velocity.z * forceScale);
                        controller.EnterRagdoll(force, true);
                    }
                }
            }
        }

        if (id == "Hazard_Spikes")
        {
            NetworkedGooberController controller = other.transform.root.GetComponent<NetworkedGooberController>();

            if (controller != null)
            {
                if (controller.entity.isOwner)
                {
                    if (!controller.ragdolling)
                    {
                        AudioManager.instance.PlaySillyImpactSound(controller.transform);
                        // Spikes knock the player down with zero force.
                        controller.EnterRagdoll(Vector3.zero, true);
                    }
                }
            }
        }
    }
}
