/*
 * Runs the online lobby where up to four players pick a look, ready up and start a match. Start
 * resets shared game and player state, maps local players to online slots and spawns a networked
 * character for each one; SetupPlayer then builds a setup panel for each slot whose character
 * arrives. Each frame, Update fades the scene in, keeps every character's input, colour and
 * costume in line with its player record, and counts ready players. When the host's network flag
 * and the local count agree, it counts down and the server loads the chosen mode. Ready, Unready
 * and CharacterChanged send Bolt events, and most shared state lives in
 * PlayerManager.instance.networkData.state.
 */
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using Bolt;

public class OnlineCharacterSetup : GameManagerBase
{
    /// <summary>
    /// Indexed by online slot, 0 to 3. SetupPlayer stores each slot's character object here, and a
    /// null entry makes Update treat the slot as empty and destroy its panel.
    /// </summary>
    public List<GameObject> controllers = new List<GameObject> { null, null, null, null };
    /// <summary>
    /// Setup panels indexed the same way as controllers. SetupPlayer fills them and Update destroys
    /// them for empty slots.
    /// </summary>
    public List<PlayerSetupUI> uis = new List<PlayerSetupUI> { null, null, null, null };
    /// <summary>
    /// Indexed by online slot in SetupPlayer, so it needs an entry for every slot that can be set
    /// up.
    /// </summary>
    public List<Transform> uiPositions = new List<Transform>();
    public TMPro.TextMeshProUGUI ping;
    public TMPro.TextMeshProUGUI gameInfo;
    public GameObject uiPrefab;
    public GameSetupPopup gameSetup;
    public GameRulesController gameRules;
    public GameObject lights;
    public GameObject partyLights;
    public AudioSource waitingMusic;
    public AudioSource readyMusic;

    /// <summary>
    /// Seconds left in the start countdown. Update subtracts dt while everyone is ready, writes 5
    /// back on any frame they are not, and lets the server load the game once it reaches 0 or
    /// below.
    /// </summary>
    public float readyTimer = 5.0f;
    /// <summary>
    /// ApplyGameMode uses this as scoreNeeded for NORMAL and SINGLEGAME and as playingBoardNum for
    /// BOARD.
    /// </summary>
    public int numGames = 8;
    public float hostStartsTimer = 0.5f;
    /// <summary>
    /// Seconds each slot has held A during the host-start gate. A slot's timer goes back to 0 once
    /// it passes 0.5 s.
    /// </summary>
    public List<float> holdTimers = new List<float> { 0, 0, 0, 0 };

    /// <summary>
    /// True on every frame the countdown is running and false otherwise.
    /// </summary>
    public bool gameStarting = false;
    /// <summary>
    /// Only read in ADVENTURE mode, where ApplyGameMode copies it into GamesManager.numGames.
    /// </summary>
    public int minigameToPlay;
    public UnityEngine.UI.Image gauntletFader;
    public bool completedFullTransition = false;
    /// <summary>
    /// Holds gameSetup.visible from the previous frame, so Update can tell the frame on which the
    /// setup panel closes.
    /// </summary>
    public bool setupVisibleLastFrame = false;
    public ServerInfoToken serverInfoToken;
    /// <summary>
    /// Counts the slots set up in SetupPlayer that map back to a local player.
    /// </summary>
    public int localAttached = 0;
    /// <summary>
    /// Counts the characters Start spawns for local players.
    /// </summary>
    public int totalLocal = 0;
    public GameObject poofVfx;

    /// <summary>
    /// Start sets its _Transition to 1, and Update lowers it by dt each frame, skipping the rest of
    /// the frame until it reaches 0.
    /// </summary>
    public UnityEngine.UI.Image waitForPlayersFader;

    /// <summary>
    /// Set only on the server in Start. It turns on the gate where a local player must hold A
    /// before the match starts.
    /// </summary>
    public bool hostStarts = false;
    public GameObject hostStartsUI;
    /// <summary>
    /// Set when a local player holds A long enough. Unready clears it, and so does Update whenever
    /// not everyone is ready.
    /// </summary>
    public bool hostReady = false;
    /// <summary>
    /// Lets the server update host info only on frames where everyoneReadyServer changes.
    /// </summary>
    public bool everyoneReadyLastFrame = false;

    public Transform lootBoxSpawnPos;
    public Transform lootBoxCameraPos;
    public GameObject lootBoxPrefab;
    /// <summary>
    /// Set by OpenLootBox and destroyed in Update once CloseLootBox returns true.
    /// </summary>
    public GameObject lootBoxSpawned;
    public GameObject spawnVFX;
    public GameObject unlockVFX;
    public Transform hatPosL;
    public Transform hatPosR;

    public GameObject cameraContainer;
    public Transform cameraPos;
    /// <summary>
    /// Multiplied by dt and used as the Lerp and Slerp fraction, so the camera closes a fixed share
    /// of the remaining gap each frame. With speed 1 at 60 fps, that share is about 1.7%.
    /// </summary>
    public float cameraLerpSpeed = 1.0f;
    public float hatLerpSpeed = 1.0f;

    public GameObject gameSelectPopup;

    public bool clientDCOnLoad = false;

    public override void Start()
    {
        if (BoltNetwork.isServer)
        {
            // Reset servers ready status, when going into multiplayer game scene.
            PlayerManager.instance.networkData.state.everyoneReadyServer = false;
        }

        // Clearing this flag makes Update use the normal camera, lights and music path instead of
        // the loot-box one.
        ProgressionManager.instance.openingLootBox = false;

        GamesManager.instance.ResetBoardGameSettings();

        // Only the server does the first-time work. Because only the server clears the flag, later
        // entries on the server take the else branch.
        if (NetworkManager.instance.needsFirstTimeOnlineSetup)
        {
            if (BoltNetwork.isServer)
            {
                // Clears assignment on all four player records before the local players are mapped
                // again.
                for (int i = 0; i < 4; ++i)
                {
                    PlayerManager.instance.players[i].isAssigned = false;
                }

                // Maps local player i to online slot i, so two local players take slots 0 and 1.
                for (int i = 0; i < PlayerManager.instance.localPlayers; ++i)
                {
                    PlayerManager.instance.localToOnline[i] = i;
                }
                PlayerManager.instance.UpdateLocalOnlineSettings();


                GamesManager.instance.ResetServerInfo();

                var serverInfoToken = GamesManager.instance.GetServerInfoToken();
                // The server info starts out counting only the host's local players.
                serverInfoToken.numPlayers = PlayerManager.instance.localPlayers;
                NetworkManager.instance.needsFirstTimeOnlineSetup = false;

                
                // Turns on the host's hold-A gate. Its prompt stays hidden until Update finds
                // everyone ready.
                hostStarts = true;
                hostStartsUI.gameObject.SetActive(false);

                PlayerManager.instance.networkData.state.everyoneReadyServer = false;
            }
        }
        else
        {
            // On a later return to the lobby, the server turns the host gate back on and marks the
            // game as not started, and every peer refreshes host info.
            if (BoltNetwork.isServer)
            {
                hostStarts = true;
                GamesManager.instance.gameStarted = false;
            }

            NetworkManager.instance.UpdateHostInfo();
        }

        // Clients always treat the lobby as four slots. On the server, only unassigned slots are
        // marked as remote online players with readiness cleared, and totalPlayers is forced to 4
        // only if at least one slot is unassigned.
        if (BoltNetwork.isClient)
        {
            PlayerManager.instance.totalPlayers = 4;
        }
        else
        {
            for (int i = 0; i < 4; ++i)
            {
                if (PlayerManager.instance.networkData.state.playerData[i].isAssigned == false)
                {
                    PlayerManager.instance.players[i].isLocal = false;
                    PlayerManager.instance.players[i].isOnline = true;
                    PlayerManager.instance.players[i].isAI = false;
                    // This clears the ready flag of the unassigned slot being checked, for each
                    // unassigned slot.
                    PlayerManager.instance.networkData.state.playerData[i].ready = false;
                    PlayerManager.instance.networkData.state.everyoneReadyServer = false;
                    PlayerManager.instance.networkData.state.totalPlayers = 4;
                    PlayerManager.instance.totalPlayers = 4;
                }
            }
        }

        DLog.Log("OnlineCharacterSetup");

        // Gives score confirmations a new, empty dictionary for this lobby session.
        PlayerManager.scoreConfirmations = new Dictionary<int, List<int>>();
        GamesManager.instance.numGamesPlayed = 0;
        GamesManager.instance.online = true;

        StatsManager.instance.ResetGameStats();
        PlayerManager.instance.ResetPlayers();

        // Every slot is disabled first, then only the first totalPlayers slots are enabled. With
        // totalPlayers at 4, all four end up enabled.
        for (int i = 0; i < 4; ++i)
        {
            PlayerManager.instance.players[i].isEnabled = false;
        }


        for (int i = 0; i < PlayerManager.instance.totalPlayers; ++i)
        {
            PlayerManager.instance.players[i].isEnabled = true;
        }

        base.Start();

        DLog.Log("Name: " + NetworkManager.instance.steamUsername);

        // Every slot starts out replicating customizations, and the slots spawned locally below
        // switch that off.
        for (int i = 0; i < 4; ++i)
        {
            PlayerManager.instance.players[i].replicateCustomizations = true;
        }

        DLog.Log("LocalToOnline", Color.red);
        for (int i = 0; i < 4; ++i)
        {
            DLog.Log("localToOnline[" + i + "] = " + PlayerManager.instance.localToOnline[i]);
        }

        // Spawns one Bolt character for each local player that has a slot, at the spawn point of
        // that slot. The slot number travels in the CharacterCustomization token, so
        // localToOnline[1] = 2 spawns at spawns[2] with onlineIndex 2.
        for (int i = 0; i < PlayerManager.instance.localToOnline.Count; ++i)
        {
            if (PlayerManager.instance.localToOnline[i] != -1) // is assigned
            {
                DLog.Log("Creating Goober: Local: " + i + " - online: " + PlayerManager.instance.localToOnline[i]);
                Vector3 pos = spawns[PlayerManager.instance.localToOnline[i]].transform.position;
                CharacterCustomization token = new CharacterCustomization();
                token.onlineIndex = PlayerManager.instance.localToOnline[i];
                NetworkedGooberController controller = BoltNetwork.Instantiate(BoltPrefabs.Goober, token, pos, spawns[PlayerManager.instance.localToOnline[i]].rotation).GetComponent<NetworkedGooberController>();

                DLog.Log("Done instantiating, setting onlineIndex now");
                // A locally spawned slot stops replicating customizations. Update later switches
                // this back on or off to match the slot's ready state.
                PlayerManager.instance.players[PlayerManager.instance.localToOnline[i]].replicateCustomizations = false;

                if (BoltNetwork.isServer)
                {
                    // Only the server writes assignment into the shared network state.
                    PlayerManager.instance.networkData.state.playerData[token.onlineIndex].isAssigned = true;
                }

                totalLocal++;
            }
        }

        // Waiting music is created only when none is already assigned. MusicVolume's Start is
        // called directly so its setup runs at once instead of waiting for Unity's own Start call.
        if (waitingMusic == null)
        {
            waitingMusic = AudioManager.instance.CreateMusic(AudioManager.instance.menuMusic, AudioManager.instance.menuMusicVolume, true).source;

            MusicVolume v = waitingMusic.gameObject.AddComponent<MusicVolume>();
            v.update = true;
            v.Start();
        }

        // Only the server resets players and games, picks the first game and shows the setup
        // panel. Clients never see that panel.
        if (BoltNetwork.isServer)
        {
            PlayerManager.instance.ResetPlayers();
            GamesManager.instance.ResetGames();
            GamesManager.instance.ChooseNextGame();
            this.gameSetup.gameObject.SetActive(true);
        }
        else
        {
            this.gameSetup.gameObject.SetActive(false);
        }

        ChatManager.instance.Activate();

        // Starting the fader at 1 makes Update's fade run from fully covered.
        waitForPlayersFader.material.SetFloat("_Transition", 1);
        waitForPlayersFader.transform.root.gameObject.SetActive(true);

        ProgressionManager.instance.ShowText();
    }

    /// <summary>
    /// Turns the current GameMode into GamesManager settings. The branches are separate ifs, but
    /// none of them changes gameMode, so at most one runs, and any other mode changes nothing.
    /// </summary>
    void ApplyGameMode()
    {
        if (GamesManager.instance.gameMode == GameMode.NORMAL)
        {
            // NORMAL needs numGames points, 8 by default, and switches every minigame on.
            GamesManager.instance.scoreNeeded = numGames;
            GamesManager.instance.ToggleAllOn();
        }
        if (GamesManager.instance.gameMode == GameMode.SINGLEGAME)
        {
            GamesManager.instance.scoreNeeded = numGames;
        }
        if (GamesManager.instance.gameMode == GameMode.GAUNTLET)
        {
            // GAUNTLET only gets a fresh random seed.
            GamesManager.instance.GetNewRandomSeed();
        }
        if (GamesManager.instance.gameMode == GameMode.ADVENTURE)
        {
            GamesManager.instance.numGames = minigameToPlay;
        }
        if (GamesManager.instance.gameMode == GameMode.BOARD)
        {
            // BOARD sets the board-game flags and starts empty score and trophy change maps.
            GamesManager.instance.playingBoardGame = true;
            GamesManager.instance.boardGameFirstLoad = true;
            GamesManager.instance.playingBoardNum = numGames;
            PlayerManager.bg_scoreChanges = new Dictionary<int, List<int>>();
            PlayerManager.bg_trophyChanges = new Dictionary<int, List<int>>();
        }
    }

    /// <summary>
    /// Reads the mode the host put in the network state, as an int cast to GameMode, runs
    /// ApplyGameMode, and then resets the games and picks the next one.
    /// </summary>
    public void UpdateGameRules()
    {
        GamesManager.instance.gameMode = (GameMode)PlayerManager.instance.networkData.state.gameMode;

        ApplyGameMode();
        GamesManager.instance.ResetGames();
        GamesManager.instance.ChooseNextGame();
    }

    /// <summary>
    /// Extends the base setup for one player. The slot is read back from the character's own
    /// NetworkedGooberController.onlineIndex, and it is used to store the character, place a new
    /// setup panel and fill the panel's name, colour and costume fields from that slot's player
    /// record.
    /// </summary>
    public override void SetupPlayer(int onlineIndex)
    {
        DLog.Log("SetupPlayer::" + onlineIndex);
        PlayerManager.instance.LogPlayer(onlineIndex);
        base.SetupPlayer(onlineIndex);

        GameObject goober = PlayerManager.instance.players[onlineIndex].player;
        NetworkedGooberController controller = goober.GetComponent<NetworkedGooberController>();

        controllers[controller.onlineIndex] = goober;

        int p = controller.onlineIndex;

        DLog.Log("Setting up player: online index:" + p);
        PlayerSetupUI ui = GameObject.Instantiate(uiPrefab).GetComponent<PlayerSetupUI>();
        uis[p] = ui;
        // The panel sits 0.28 units above the slot's marker and 1 unit back along z.
        ui.gameObject.transform.position = uiPositions[p].position + new Vector3(0, 0.28f, -1.0f);


        // Ownership of the Bolt entity decides whether the panel is set up as the local player's.
        bool isOwner = goober.GetComponent<NetworkedGooberController>().entity.isOwner;

        ui.Setup(p, controller.localIndex, isOwner);

        uis[p].playerName.text = uis[p].playerName.ConvertString(PlayerManager.instance.players[p].playerName);
        uis[p].playerColor = PlayerManager.instance.players[p].PlayerColorIndex;
        uis[p].color.text = PlayerManager.instance.colors[uis[p].playerColor].name;
        uis[p].playerHat[0] = PlayerManager.instance.players[p].playerCostume[0];
        uis[p].playerHat[1] = PlayerManager.instance.players[p].playerCostume[1];
        uis[p].playerHat[2] = PlayerManager.instance.players[p].playerCostume[2];
        // Only the first costume slot's name is put in the label.
        uis[p].head0.text = PlayerManager.instance.costumes[uis[p].playerHat[0]].name;

        controller.GetComponentInChildren<LookAtTargetController>().strength = 0.0f;

        // Spawn cutscene
        controller.doSpinRagdoll = true;
        // The character spins into a ragdoll and gets back up after 2 seconds, which plays as its
        // entrance.
        controller.ragdollingGetUpDelay = 2.0f;

        // A result of -1 means no local player owns this slot. That slot shows "Loading...", while
        // a local slot shows its joined state and is counted in localAttached.
        int p2 = PlayerManager.instance.GetLocalFromOnline(p);

        if (p2 == -1)
        {
            uis[p].join.text = "Loading...";
        }
        else
        {
            uis[p].Joined(false);
        }

        if (p2 != -1)
        {
            localAttached++;
        }

        PlayerManager.instance.LogPlayer(p);
    }

    public override void Update()
    {
        base.Update();

        // Timing uses the Chronos "Global Time" clock rather than Unity's Time.
        float dt = Chronos.Timekeeper.instance.Clock("Global Time").deltaTime;

        // Lowers the fade by dt each frame and returns early until it reaches 0. Starting at 1
        // with dt 0.02, the lobby logic starts after 50 frames.
        float transition = waitForPlayersFader.material.GetFloat("_Transition");
        transition -= dt;
        transition = Mathf.Clamp01(transition);
        waitForPlayersFader.material.SetFloat("_Transition", transition);

        if (transition != 0)
            return;

        float ping = 0.0f;

        if (BoltNetwork.isClient)
        {
            if (BoltNetwork.server != null)
            {
                // PingNetwork is multiplied by 1000 for the millisecond label. When no server
                // connection exists, the label shows 0.
                ping = BoltNetwork.server.PingNetwork * 1000;
            }

            // Clients refresh which players are enabled on every frame.
            PlayerManager.instance.SetEnabledPlayers();
        }
        else
        {
            // Disable UIs
            for (int i = 0; i < 4; ++i)
            {
                // On the host, every player panel stops taking input while the game setup panel or
                // the game select popup is open.
                if (gameSetup.visible || gameSelectPopup.gameObject.activeSelf)
                {
                    if (this.uis[i] != null)
                    {
                        this.uis[i].disabled = true;
                    }
                }
                else
                {
                    if (this.uis[i] != null)
                    {
                        this.uis[i].disabled = false;
                    }
                }
            }
        }

        // On the frame the setup panel closes, each panel gets a 0.2 s input delay.
        if (setupVisibleLastFrame == true && gameSetup.visible == false)
        {
            for (int i = 0; i < 4; ++i)
            {
                if (this.uis[i] != null)
                {
                    this.uis[i].inputDelay = 0.2f;
                }
            }
        }

        setupVisibleLastFrame = gameSetup.visible;

        this.ping.text = "Ping: " + Mathf.RoundToInt(ping) + "ms";

        if (BoltNetwork.isServer)
        {
            this.ping.text += " (host)";
        }

        gameInfo.text = GamesManager.instance.GetGameSetupInfo();

        // P pushes host info at once, and O logs all four slots' replicate flags.
        if (Input.GetKeyDown(KeyCode.P))
        {
            NetworkManager.instance.SetHostInfo();
        }

        if (Input.GetKeyDown(KeyCode.O))
        {
            DLog.Log(PlayerManager.instance.players[0].replicateCustomizations + " : " + PlayerManager.instance.players[1].replicateCustomizations + " : " + PlayerManager.instance.players[2].replicateCustomizations + " : " + PlayerManager.instance.players[3].replicateCustomizations + " : ");
        }

        // For each slot with a character, a ready player gets back input and free movement. An
        // unready player has input turned off, is steered to its own spawn point and is turned to
        // face -z.
        for (int i = 0; i < 4; ++i)
        {
            if (controllers[i] != null)
            {
                if (PlayerManager.instance.players[i].isReady)
                {
                    controllers[i].GetComponent<ControllerLogicBase>().enableInput = true;
                    (controllers[i].GetComponent<ControllerPlayer>() as ControllerPlayer).overrideMovement = false;
                    controllers[i].GetComponent<NetworkedGooberController>().overrideFacingDirection = false;
                }
                else
                {
                    controllers[i].GetComponent<ControllerLogicBase>().enableInput = false;
                    (controllers[i].GetComponent<NetworkedGooberController>().controller as ControllerPlayer).overrideMovement = true;
                    (controllers[i].GetComponent<NetworkedGooberController>().controller as ControllerPlayer).target = spawns[i];
                    controllers[i].GetComponent<NetworkedGooberController>().overrideFacingDirection = true;
                    controllers[i].GetComponent<NetworkedGooberController>().facingDirectionOverride = -Vector3.forward;
                }


                controllers[i].GetComponent<NetworkedGooberController>().model.SetColor(PlayerManager.instance.colors[PlayerManager.instance.players[i].PlayerColorIndex].color);

                NetworkedGooberController controller = controllers[i].GetComponent<NetworkedGooberController>();

                // Calls ChangeCostume only for costume slots whose shown index differs from the
                // player record. The colour is set both before and after these changes.
                for (int c = 0; c < controller.model.currentCostume.Count; ++c)
                {
                    if (controller.model.currentCostumeIndex[c] != PlayerManager.instance.players[i].playerCostume[c])
                    {
                        controllers[i].GetComponent<NetworkedGooberController>().model.ChangeCostume(i, PlayerManager.instance.players[i].playerCostume[c], false, c);
                    }
                }

                controllers[i].GetComponent<NetworkedGooberController>().model.SetColor(PlayerManager.instance.colors[PlayerManager.instance.players[i].PlayerColorIndex].color);

                // Remote slots show either the ready marker or "Loading...". Local slots replicate
                // their customizations only while ready.
                if (PlayerManager.instance.players[i].isOnline)
                {
                    if (PlayerManager.instance.players[i].isReady)
                    {
                        uis[i].join.text = "";
                        uis[i].ready.isReady = true;
                        uis[i].ready.gameObject.SetActive(true);
                        uis[i].ready.isActive = true;
                    }
                    else
                    {
                        uis[i].join.text = "Loading...";
                        uis[i].ready.gameObject.SetActive(false);
                    }
                }
                else
                {
                    if (PlayerManager.instance.players[i].isReady)
                    {
                        PlayerManager.instance.players[i].replicateCustomizations = true;
                    }
                    else
                    {
                        PlayerManager.instance.players[i].replicateCustomizations = false;
                    }
                }
            }
            else
            {
                // Unity's overloaded null check sees a destroyed panel as null on later frames, so
                // each empty slot's panel is destroyed only once.
                if (uis[i] != null)
                {
                    Destroy(uis[i].gameObject);
                }

                PlayerManager.instance.players[i].replicateCustomizations = true;
            }
        }

        bool everyoneReadyLocal = false;
        int totalReady = 0;

        // Only slots below GetTotalAssigned() are counted. With three assigned, slots 0 to 2 are
        // checked, and with none assigned the counts match at 0, so everyoneReadyLocal is true.
        for (int i = 0; i < PlayerManager.instance.GetTotalAssigned(); ++i)
        {
            if (PlayerManager.instance.players[i].isReady)
            {
                ++totalReady;
            }
        }

        if (totalReady == PlayerManager.instance.GetTotalAssigned())
        {
            everyoneReadyLocal = true;
        }

        // Host start
        if (hostStarts == true)
        {
            // While everyone is ready but the host has not confirmed, local readiness and the
            // server flag are held false. Any local player holding A for more than 0.5 s confirms,
            // writes the assigned count as totalPlayers and raises the server flag.
            if (everyoneReadyLocal == true)
            {
                hostStartsUI.gameObject.SetActive(true);

                if (hostReady == false)
                {
                    everyoneReadyLocal = false;
                    PlayerManager.instance.networkData.state.everyoneReadyServer = false;

                    for (int i = 0; i < 4; ++i)
                    {
                        if (PlayerManager.instance.players[i].isLocal == true)
                        {
                            // Input is read through the player record's localPlayer index, not the
                            // slot number.
                            bool pressedA = ControllerInput.instance.GetButton("A", PlayerManager.instance.players[i].localPlayer);

                            if (pressedA == true)
                            {
                                holdTimers[i] += dt;

                                if (holdTimers[i] > 0.5f)
                                {
                                    holdTimers[i] = 0;
                                    hostReady = true;
                                    PlayerManager.instance.networkData.state.totalPlayers = PlayerManager.instance.GetTotalAssigned();
                                    hostStartsUI.gameObject.SetActive(false);
                                    PlayerManager.instance.networkData.state.everyoneReadyServer = true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    hostStartsUI.gameObject.SetActive(false);
                }
            }
            else
            {
                // If anyone drops out of ready, the host must confirm again.
                hostStartsUI.gameObject.SetActive(false);
                hostReady = false;
                PlayerManager.instance.networkData.state.everyoneReadyServer = false;
            }
        }
        else
        {
            hostStartsUI.gameObject.SetActive(false);
        }

        // The countdown needs both the server flag and this peer's own ready count. Party lights
        // being off marks the first such frame, which swaps the waiting music for the ready sound
        // and, on the server, checks each local AI's name and colour.
        if (PlayerManager.instance.networkData.state.everyoneReadyServer == true && everyoneReadyLocal == true)
        {
            if (partyLights.gameObject.activeSelf == false)
            {
                readyMusic = AudioManager.instance.PlayReadySound(Camera.main.transform.root).GetComponent<AudioSource>();
                waitingMusic.Stop();

                if (BoltNetwork.isServer)
                {
                    // AI Colour reset
                    for (int i = 0; i < 4; ++i)
                    {
                        if (PlayerManager.instance.players[i].isAI == true && PlayerManager.instance.players[i].isLocal == true)
                        {
                            PlayerManager.instance.networkData.state.playerData[i].playerName = PlayerManager.instance.players[i].playerName;

                            // A local AI whose colour cannot be used gets a random one in both the
                            // network state and its player record.
                            if (PlayerManager.instance.CanUseColor(i, PlayerManager.instance.networkData.state.playerData[i].playerColor) == false)
                            {
                                PlayerManager.instance.networkData.state.playerData[i].playerColor = PlayerManager.instance.GetRandomColor(i);
                                PlayerManager.instance.players[i].playerColor = PlayerManager.instance.colors[PlayerManager.instance.networkData.state.playerData[i].playerColor].color;

                                BoltConsole.Write("Changed AI colour index: " + i);
                            }
                            else
                            {
                                BoltConsole.Write("Ai colour index is ok: " + i);
                            }
                        }
                    }
                }
            }

            partyLights.gameObject.SetActive(true);
            lights.gameObject.SetActive(false);
            // The countdown drops by dt each frame, so the default 5 s takes about 300 frames at
            // 60 fps. The setup panel stays hidden meanwhile.
            readyTimer -= dt;
            gameStarting = true;

            gameSetup.gameObject.SetActive(false);
        }
        else
        {
            // Cancelling the countdown resets the timer, shows the setup panel again on the server
            // and, if party lights were on and no loot box is open, removes the ready sound and
            // resumes the waiting music.
            hostStartsTimer = 0.5f;

            if (BoltNetwork.isServer)
            {
                this.gameSetup.gameObject.SetActive(true);
            }
            readyTimer = 5.0f;
            gameStarting = false;

            if (ProgressionManager.instance.openingLootBox == false)
            {
                if (partyLights.gameObject.activeSelf == true)
                {
                    DestroyImmediate(readyMusic.gameObject);
                    waitingMusic.Play();
                }
            }

            // While a loot box is open, the lobby uses party lights and hides the rules. The
            // camera moves toward the loot-box view and the box's model is placed between the two
            // hat anchors.
            if (ProgressionManager.instance.openingLootBox == true)
            {
                partyLights.gameObject.SetActive(true);
                lights.gameObject.SetActive(false);

                if (gameRules.rulesVisible == true)
                {
                    gameRules.HideRules();
                }

                cameraContainer.transform.position = Vector3.Lerp(cameraContainer.transform.position, lootBoxCameraPos.position, dt * cameraLerpSpeed);
                cameraContainer.transform.rotation = Quaternion.Slerp(cameraContainer.transform.rotation, lootBoxCameraPos.rotation, dt * cameraLerpSpeed);

                if (lootBoxSpawned != null)
                {
                    LootBox box = lootBoxSpawned.GetComponent<LootBox>();

                    if (box != null)
                    {
                        box.UpdateModelPos(hatPosL, hatPosR, hatLerpSpeed);
                    }
                }

                for (int i = 0; i < 4; ++i)
                {
                    // Here A is read for controller indices 0 to 3 directly. When CloseLootBox
                    // accepts, the box is destroyed and the normal lights return.
                    bool pressedA = ControllerInput.instance.GetButton("A", i);

                    if (pressedA == true)
                    {
                        if (ProgressionManager.instance.CloseLootBox(lootBoxSpawned.GetComponent<LootBox>()) == true)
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

            PlayerManager.instance.SetAIDifficulty();
        }

        // Once the countdown expires, only the server acts: it fixes totalPlayers, sets up AI and
        // loads by mode, with BOARD and any other mode going to LoadBoardGame. The isLoadingLevel
        // check skips this while a level load is in progress.
        if (readyTimer <= 0 && TransitionManager.instance.isLoadingLevel == false)
        {
            if (BoltNetwork.isServer)
            {
                PlayerManager.instance.networkData.state.totalPlayers = PlayerManager.instance.GetTotalAssigned();
                PlayerManager.instance.SetupAI();

                if (GamesManager.instance.gameMode == GameMode.NORMAL || GamesManager.instance.gameMode == GameMode.SINGLEGAME)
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

        // Outside level loads, the server mirrors each change of everyoneReadyServer into
        // gameStarted and pushes the new host info.
        if (BoltNetwork.isServer)
        {
            if (TransitionManager.instance.isLoadingLevel == false)
            {
                bool curReady = PlayerManager.instance.networkData.state.everyoneReadyServer;

                if (everyoneReadyLastFrame != curReady)
                {
                    GamesManager.instance.gameStarted = curReady;
                    NetworkManager.instance.UpdateHostInfo();
                }

                everyoneReadyLastFrame = curReady;
            }
        }

        // The camera eases each frame toward the lobby view, or toward the loot-box view while
        // ProgressionManager.instance.openingLootBox is set.
        if (ProgressionManager.instance.openingLootBox == false)
        {
            cameraContainer.transform.position = Vector3.Lerp(cameraContainer.transform.position, cameraPos.position, dt * cameraLerpSpeed);
            cameraContainer.transform.rotation = Quaternion.Slerp(cameraContainer.transform.rotation, cameraPos.rotation, dt * cameraLerpSpeed);
        }
        else
        {
            cameraContainer.transform.position = Vector3.Lerp(cameraContainer.transform.position, lootBoxCameraPos.position, dt * cameraLerpSpeed);
            cameraContainer.transform.rotation = Quaternion.Slerp(cameraContainer.transform.rotation, lootBoxCameraPos.rotation, dt * cameraLerpSpeed);
        }
    }

    /// <summary>
    /// Spawns the loot box and its effect at the spawn anchor. Update's loot-box handling depends
    /// on ProgressionManager.instance.openingLootBox, not on this call.
    /// </summary>
    public void OpenLootBox()
    {
        lootBoxSpawned = Instantiate(lootBoxPrefab, lootBoxSpawnPos.position, lootBoxSpawnPos.rotation);
        Instantiate(spawnVFX, lootBoxSpawnPos.position, Quaternion.identity);
    }

    /// <summary>
    /// Sends the slot's colour index, three costume indices and name in one Bolt customization
    /// event.
    /// </summary>
    public void CharacterChanged(int onlineIndex)
    {
        InitializePlayerDataCustomization changeCostumeEvent = InitializePlayerDataCustomization.Create();
        changeCostumeEvent.onlineIndex = onlineIndex;
        changeCostumeEvent.playerColor = PlayerManager.instance.players[onlineIndex].PlayerColorIndex;
        changeCostumeEvent.playerCostume0 = PlayerManager.instance.players[onlineIndex].playerCostume[0]; ;
        changeCostumeEvent.playerCostume1 = PlayerManager.instance.players[onlineIndex].playerCostume[1]; ;
        changeCostumeEvent.playerCostume2 = PlayerManager.instance.players[onlineIndex].playerCostume[2];
        changeCostumeEvent.playerName = PlayerManager.instance.players[onlineIndex].playerName;
        changeCostumeEvent.Send();
    }

    /// <summary>
    /// Sends a ready event for the slot. A local slot also sends its customization, taking the name
    /// as the raw string from its panel.
    /// </summary>
    public void Ready(int onlineIndex)
    {
        InitializePlayerDataReady changeReady = InitializePlayerDataReady.Create();
        changeReady.onlineIndex = onlineIndex;
        changeReady.Send();

        if (PlayerManager.instance.players[onlineIndex].isLocal == true)
        {
            InitializePlayerDataCustomization changeCostumeEvent = InitializePlayerDataCustomization.Create();
            changeCostumeEvent.onlineIndex = onlineIndex;
            changeCostumeEvent.playerColor = PlayerManager.instance.players[onlineIndex].PlayerColorIndex;
            changeCostumeEvent.playerCostume0 = PlayerManager.instance.players[onlineIndex].playerCostume[0];
            changeCostumeEvent.playerCostume1 = PlayerManager.instance.players[onlineIndex].playerCostume[1];
            changeCostumeEvent.playerCostume2 = PlayerManager.instance.players[onlineIndex].playerCostume[2];
            changeCostumeEvent.playerName = uis[onlineIndex].playerName.GetRawString();
            changeCostumeEvent.Send();
        }
    }

    /// <summary>
    /// Sends an unready event and clears hostReady, so the host has to hold A again before the
    /// match can start.
    /// </summary>
    public void Unready(int onlineIndex)
    {
        InitializePlayerDataUnready changeReady = InitializePlayerDataUnready.Create();
        changeReady.onlineIndex = onlineIndex;
        changeReady.Send();

        hostReady = false;
        hostStartsTimer = 0.5f;
    }

    /// <summary>
    /// After the base handling, a "CouchAchievement" trigger hit by an object whose StringID is
    /// "Couch" sets the SpringCleaning stat and stores the stats.
    /// </summary>
    public override void ProcessTriggerEnter(GameObject caller, Collider other, string id)
    {
        base.ProcessTriggerEnter(caller, other, id);

        if (id == "CouchAchievement")
        {
            StringID cleanThePoofs = other.gameObject.transform.GetComponent<StringID>();

            if (cleanThePoofs != null)
            {
                if (cleanThePoofs.id == "Couch")
                {
                    DLog.Log("Spring cleaning!");
                    StatsManager.instance.SpringCleaning = true;
                    StatsManager.instance.StoreStats();
                }
            }
        }
    }
}
