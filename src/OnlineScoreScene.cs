/*
 * Runs the between-rounds score screen of a networked match. Once the latest round's points per
 * slot are known, it counts each podium and score text up from the old total to the new one. It
 * can then run a drinking interlude, and finally either celebrates an overall winner or gathers
 * ready votes before loading the next game. Awake hands InitializedGame to the base class as its
 * condition, and Update returns early until the base's gameStarted flag is set. The server picks
 * the next game, chooses drinkers, broadcasts them with InitializePlayerDrink and, on leaving,
 * folds gameScores into the networked totals once.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Chronos;
using DG.Tweening;
public class OnlineScoreScene : GameManagerBase
{
    /// <summary>
    /// Player objects indexed by online slot, filled by SetupPlayer; slots that were never set up
    /// stay null, and the input re-enable loop in Update skips them.
    /// </summary>
    public List<GameObject> controllers = new List<GameObject>() { null, null, null, null};
    /// <summary>
    /// Seconds the A button has been held for each slot; releasing resets the timer to zero, and
    /// going past readyThreshold toggles that slot's ready state.
    /// </summary>
    public List<float> holdTimers = new List<float>() { 0.0f, 0.0f, 0.0f, 0.0f};
    /// <summary>
    /// Set only on the frame A goes down, so a ready toggle needs a fresh press and fires once per
    /// hold; after it fires the flag is cleared until the next press.
    /// </summary>
    public List<bool> canToggle = new List<bool>() { false, false, false, false};
    /// <summary>
    /// Hold time needed before a toggle; with dt of about 0.0167 the timer passes 0.5 after roughly
    /// 31 frames of holding.
    /// </summary>
    public float readyThreshold = 0.5f;
    public List<TextMeshProUGUI> readyTexts = new List<TextMeshProUGUI>() { null, null, null, null };
    public List<TextMeshProUGUI> winsText = new List<TextMeshProUGUI>() { null, null, null, null };
    public float waitTimer = 3;
    /// <summary>
    /// Slot index from GetWinner once a single overall winner exists; stays -1 until then.
    /// </summary>
    public int winner = -1;
    public TextMeshProUGUI ping;
    public TextMeshProUGUI gameInfo;
    /// <summary>
    /// How far the camera backs off along -Z from a winner's head; the drinking close-up uses half
    /// of it.
    /// </summary>
    public float distanceFromFace = 1.0f;

    public MovementSequencer pressReady;
    /// <summary>
    /// Makes the press-ready sequence play only once, whether it is reached from the tie branch or
    /// the no-winner branch.
    /// </summary>
    public bool pressReadyDone = false;

    public List<GameObject> podiums;
    /// <summary>
    /// Shared count-up progress from 0 to 1 for whichever slot is animating; it is reset to 0 when
    /// that slot finishes, so the next slot starts from its old total.
    /// </summary>
    public float scoreLerp = 0;
    public float scoreLerpSpeed = 1;

    public bool doneScores = false;
    /// <summary>
    /// Slots that must drink this round. The server fills it in Start,
    /// InitializePlayerDrinkCallback overwrites it on every peer, and each entry is cleared when
    /// that slot finishes drinking.
    /// </summary>
    public List<bool> doDrink = new List<bool>() { false, false, false, false };
    /// <summary>
    /// True while the StartDrinking trigger has not yet been fired for that slot; cleared right
    /// after firing so the trigger is sent only once.
    /// </summary>
    public List<bool> drinkingAnim = new List<bool>() { true, true, true, true };

    public GameObject lights;
    public GameObject partyLights;

    [HideInInspector]
    public bool startedWinnerText = false;
    public TextMeshProUGUI winnerNameText;
    public MovementSequencer winnerText;
    public bool playedWinMusic = false;
    public float lerpSpeed = 1.0f;

    /// <summary>
    /// In hydration mode this holds back InitializedGame and the drinking block until the drink
    /// list event arrives; Start forces it false outside hydration mode.
    /// </summary>
    public bool waitingForDrinkList = true;
    /// <summary>
    /// True while a drinker has not yet been confirmed; PlayerDrinkCallback clears the entry, and
    /// Update then ends that slot's drinking.
    /// </summary>
    public List<bool> waitingForDrinker = new List<bool>() { false, false, false, false };

    public GameObject tiebreaker;

    [HideInInspector]
    public List<int> gameScores = new List<int>() { 0, 0, 0, 0 };
    /// <summary>
    /// Root camera position captured in Start; the camera eases back here after the drinking
    /// close-ups.
    /// </summary>
    private Vector3 cameraPos;

    /// <summary>
    /// Once this is at or below zero, ReceivedScoreConfirmations stops waiting and uses the local
    /// per-round scores.
    /// </summary>
    public float scoresConfirmationTimer = 5.0f;

    public AudioSource menuMusic;

    /// <summary>
    /// Set when every counted player drinks, which switches the interlude to a single group popup
    /// instead of one close-up per drinker.
    /// </summary>
    public bool allDrink = false;
    public GameObject drinkPrefab;
    /// <summary>
    /// Live instance of the single-drinker popup, created for the current drinker and destroyed
    /// when that drinker finishes.
    /// </summary>
    GameObject _drinkPrefab = null;
    public GameObject drinkAllPrefab;
    /// <summary>
    /// Live instance of the group popup, created once and destroyed after the last drinker
    /// finishes.
    /// </summary>
    GameObject _drinkAllPrefab = null;

    /// <summary>
    /// Ensures the game rules panel is enabled and toggled only once while no overall winner
    /// exists.
    /// </summary>
    public bool forcedGameRules = false;
    public GameRulesController gameRules;

    /// <summary>
    /// Server-side guard so the drink list event is sent only once.
    /// </summary>
    public bool initializedDrink = false;
    /// <summary>
    /// The transition condition can stay true for several frames, so this flag stops the server
    /// from adding gameScores into the totals more than once.
    /// </summary>
    public bool hasAddedScores = false;
    public GameObject confetti;
    /// <summary>
    /// Limits the AI winner's chat line to one attempt per scene.
    /// </summary>
    public bool aiTalked = false;

    public override void Awake()
    {
        // The base Awake runs first, and the games-played count is then raised. With that count
        // already including this round, ReceivedScoreConfirmations looks up key numGamesPlayed -
        // 1: the count goes from 2 to 3 and the lookup uses key 2.
        base.Awake();

        GamesManager.instance.numGamesPlayed++;

        condition = InitializedGame;

        Debug.Log("Awake online score scene");

        // Both branches toggle the chat; single player also deactivates it.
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

    public bool InitializedGame()
    {
        // In hydration mode the drink list must have arrived before confirmations are even
        // checked, because && short-circuits; otherwise confirmations alone decide.
        if (OptionsManager.instance.hydrationMode)
        {
            bool cond = !waitingForDrinkList && ReceivedScoreConfirmations();
            DLog.Log("OnlineScoreScrene::InitializedGame Condtion: " + cond);
            return cond;
        }

        return ReceivedScoreConfirmations();
    }

    public bool receivedScoreConfirmations = false;
    /// <summary>
    /// Returns whether this round's points are known and fills gameScores. A cached true returns at
    /// once. An expired timer falls back to each player's local gameScore without setting the cache
    /// flag, so the fallback repeats on later calls. A confirmation entry for the round sets up the
    /// count-up start values and caches true.
    /// </summary>
    public bool ReceivedScoreConfirmations()
    {
        if (receivedScoreConfirmations)
        {
            return true;
        }

        DLog.Log("OnlineScoreScene::ReceivedScoreConfirmations");

        if (scoresConfirmationTimer <= 0.0f)
        {
            //We don't have up to date score data so let's set it to our current scores and set the flag to true so we don't deal with asking them for more data.
            gameScores[0] = PlayerManager.instance.players[0].gameScore;
            gameScores[1] = PlayerManager.instance.players[1].gameScore;
            gameScores[2] = PlayerManager.instance.players[2].gameScore;
            gameScores[3] = PlayerManager.instance.players[3].gameScore;
            DLog.Log("OnlineScoreScene::r 1");
            return true;
        }

        // Confirmations are keyed by round number; see Awake for why the key is numGamesPlayed -
        // 1.
        if (PlayerManager.scoreConfirmations.ContainsKey(GamesManager.instance.numGamesPlayed - 1))
        {
            gameScores[0] = PlayerManager.scoreConfirmations[GamesManager.instance.numGamesPlayed - 1][0];
            gameScores[1] = PlayerManager.scoreConfirmations[GamesManager.instance.numGamesPlayed - 1][1];
            gameScores[2] = PlayerManager.scoreConfirmations[GamesManager.instance.numGamesPlayed - 1][2];
            gameScores[3] = PlayerManager.scoreConfirmations[GamesManager.instance.numGamesPlayed - 1][3];
            DLog.Log("OnlineScoreScene::r 2");

            // Each slot's display starts at its total minus this round's points, so Update can
            // count up. If GetPlayerScores returns 3000 and gameScores is 1000, the text starts at
            // "2000"; the "0000" format pads 250 to "0250".
            for (int i = 0; i < 4; i++)
            {
                PlayerManager.instance.players[i].displayedScore = (GetPlayerScores(i) - gameScores[i]);
                winsText[i].text = $"{PlayerManager.instance.players[i].displayedScore.ToString("0000")}";
            }

            // All four texts are reset, but only the first allPlayers podiums are resized.
            for (int i = 0; i < PlayerManager.instance.allPlayers; i++)
            {
                SetPodiumHeight(i, GetPlayerScores(i) - gameScores[i]);
            }

            receivedScoreConfirmations = true;
            return true;
        }

        DLog.Log("OnlineScoreScene::r 3");

        return false;
    }

    public float readyTimer = 10.0f;

    public override void Start()
    {
        // The quit menu is set up in its online form unless the match is single player.
        QuitGameMenu.instance.Setup(!NetworkManager.instance.isSinglePlayer);
        ProgressionManager.instance.openingLootBox = false;

        cameraPos = Camera.main.transform.root.transform.position;

        // Spawns are rearranged by player count before base.Start, so the podiums placed at the
        // spawns later in this method use the new positions.
        int n = PlayerManager.instance.allPlayers;
        if (n == 1)
        {
        }
        else if (n == 2)
        {
            //0,1 -> 0,2
            spawns[0].transform.position = spawns[1].transform.position;
            // Order matters: spawn 0 copies spawn 1 before spawn 1 is overwritten by spawn 2.
            spawns[0].transform.rotation = spawns[1].transform.rotation;

            spawns[1].transform.position = spawns[2].transform.position;
            spawns[1].transform.rotation = spawns[2].transform.rotation;
        }
        else if (n == 3)
        {
            // Three players are centred by shifting every spawn by half the gap between spawns 0
            // and 1. With spawns at x 0, 2, 4 and 6 the gap is 2, so they move to 1, 3, 5 and 7;
            // the first three sit at 1, 3 and 5, around the old centre of 3.
            Vector3 spawnOffset = spawns[1].transform.position - spawns[0].transform.position;
            for (int i = 0; i < 4; i++)
            {
                spawns[i].transform.position += spawnOffset / 2;
            }
        }
        else
        {
            //noop
        }

        base.Start();

        //make the ready texts inactive at start always
        for (int i = 0; i < 4; i++)
        {
            readyTexts[i].gameObject.SetActive(false);
        }

        //choose next game
        if (BoltNetwork.isServer)
        {
            // Only the server picks the next game and clears the networked ready and doneDrink
            // flags, and it revives all four players for the new round.
            GamesManager.instance.ChooseNextGame();
            //and make sure readiness is off
            for (int i = 0; i < 4; i++)
            {
                PlayerManager.instance.networkData.state.playerData[i].ready = false;
                PlayerManager.instance.networkData.state.playerData[i].doneDrink = false;
                PlayerManager.instance.players[i].isDead = false;
            }
        }

        // Picks drinkers: an enabled human slot qualifies when no other enabled human has a
        // strictly lower networked game score, so ties for the lowest all qualify. Human scores of
        // 200, 100 and 100 make both 100 slots drink, and a lone human always qualifies. AI slots
        // never qualify.
        List<int> players = new List<int>();
        for (int i = 0; i < 4; i++)
        {
            if (!PlayerManager.instance.players[i].isAI && PlayerManager.instance.players[i].isEnabled)
            {
                bool ok = true;
                for (int j = 0; j < 4; j++)
                {
                    if (i == j) continue;
                    if (!PlayerManager.instance.players[j].isAI && PlayerManager.instance.players[j].isEnabled)
                    {
                        if (PlayerManager.instance.networkData.state.gameScores[i] > PlayerManager.instance.networkData.state.gameScores[j])
                        {
                            ok = false;
                        }
                    }
                }

                if (ok)
                {
                    players.Add(i);
                }
                else
                {
                    //not losing, do nothing
                }
            }
        }

        DLog.Log("OnlineScoreScene::Drinking game players: " + players.Count);

        if (BoltNetwork.isServer)
        {
            // Only the server marks doDrink here; the other peers learn the list from the
            // InitializePlayerDrink event.
            for (int i = 0; i < players.Count; i++)
            {
                doDrink[players[i]] = true;
            }
        }

        for (int i = 0; i < 4; i++)
        {
            podiums[i].gameObject.SetActive(false);
            readyTexts[i].gameObject.SetActive(false);
            winsText[i].gameObject.SetActive(false);

            // Until confirmations arrive, each text shows the player's score field.
            PlayerManager.instance.players[i].displayedScore = PlayerManager.instance.players[i].score;
            winsText[i].text = $"{PlayerManager.instance.players[i].displayedScore.ToString("0000")}";
        }

        // Only the first allPlayers podiums are shown, coloured, moved to their spawn's x and z at
        // their own height, and scaled to the current score.
        for (int i = 0; i < PlayerManager.instance.allPlayers; i++)
        {
            podiums[i].gameObject.SetActive(true);
            podiums[i].GetComponent<Renderer>().material.color = PlayerManager.instance.players[i].playerColor;

            Vector3 podiumPos = spawns[i].transform.position;
            podiumPos.y = podiums[i].transform.position.y;
            podiums[i].transform.position = podiumPos;
            winsText[i].color = PlayerManager.instance.players[i].playerColor;
            SetPodiumHeight(i, PlayerManager.instance.players[i].score);
        }

        Vector3 p1Pos = winsText[0].transform.position;
        Vector3 p4Pos = winsText[3].transform.position;
        // spacing is the gap between neighbouring slots and offset is half of it. With texts at x
        // 0, 3, 6 and 9, one player moves 4.5 to the middle, two move by 3 to 3 and 6, and three
        // move by 1.5 to 1.5, 4.5 and 7.5; each layout is centred on 4.5.
        Vector3 spacing = (p4Pos - p1Pos) / 3.0f;
        Vector3 offset = spacing / 2.0f;

        if (n == 1)
        {
            winsText[0].gameObject.SetActive(true);
            readyTexts[0].gameObject.SetActive(false);

            winsText[0].transform.position += spacing + offset;
            readyTexts[0].transform.position += spacing + offset;
        }
        else if (n == 2)
        {
            winsText[0].gameObject.SetActive(true);
            readyTexts[0].gameObject.SetActive(false);

            winsText[0].transform.position += spacing;
            readyTexts[0].transform.position += spacing;

            winsText[1].gameObject.SetActive(true);
            readyTexts[1].gameObject.SetActive(false);
            
            winsText[1].transform.position += spacing;
            readyTexts[1].transform.position += spacing;
        }
        else if (n == 3)
        {
            winsText[0].gameObject.SetActive(true);
            readyTexts[0].gameObject.SetActive(false);

            winsText[0].transform.position += offset;
            readyTexts[0].transform.position += offset;

            winsText[1].gameObject.SetActive(true);
            readyTexts[1].gameObject.SetActive(false);

            winsText[1].transform.position += offset;
            readyTexts[1].transform.position += offset;

            winsText[2].gameObject.SetActive(true);
            readyTexts[2].gameObject.SetActive(false);

            winsText[2].transform.position += offset;
            readyTexts[2].transform.position += offset;
        }
        else
        {
            winsText[0].gameObject.SetActive(true);
            readyTexts[0].gameObject.SetActive(false);

            winsText[1].gameObject.SetActive(true);
            readyTexts[1].gameObject.SetActive(false);

            winsText[2].gameObject.SetActive(true);
            readyTexts[2].gameObject.SetActive(false);

            winsText[3].gameObject.SetActive(true);
            readyTexts[3].gameObject.SetActive(false);
        }
        
        //need to start music
        menuMusic = AudioManager.instance.CreateMusic(AudioManager.instance.menuMusic, AudioManager.instance.menuMusicVolume * AudioManager.instance.gameMusicVolume, true).source;
        // The music source is parented to this object, so Unity destroys it along with the scene
        // object.
        menuMusic.gameObject.transform.parent = this.transform;
        
        //fail-safe so we never get stuck waiting for drink list
        if (!OptionsManager.instance.hydrationMode)
        {
            waitingForDrinkList = false;
        }

        ProgressionManager.instance.ShowText();

        // Writes each confirmation key to the log.
        foreach (var item in PlayerManager.scoreConfirmations)
        {
            DLog.Log("Confirmation: " + item.Key);
        }
    }

    //event into local player
    public void PlayerDrinkCallback(PlayerDrinkEvent e)
    {
        // Marks the given slot's drink as confirmed; Update then stops that slot's animation and
        // clears its doDrink entry.
        BoltConsole.Write("PlayerDrinkCallback: " + e.onlineIndex);
        Debug.Log("Player drink callback: " + e.onlineIndex);
        waitingForDrinker[e.onlineIndex] = false;
    }

    //event into network
    public void SendPlayerDrinkEvent(int onlineIndex)
    {
        // Only sends the event. waitingForDrinker is cleared only when PlayerDrinkCallback handles
        // the event, so a drinker's press counts only once the event comes back.
        var personalEvent = PlayerDrinkEvent.Create();
        BoltConsole.Write("SendPlayerDrinkEvent: " + onlineIndex);
        Debug.Log("Send player drink event: " + onlineIndex);
        personalEvent.onlineIndex = onlineIndex;
        personalEvent.Send();
    }

    public void InitializePlayerDrinkCallback(InitializePlayerDrink e)
    {
        // Replaces local drink state with the server's list. Both arrays get the same flags, so
        // every drinker starts out waiting for confirmation.
        waitingForDrinkList = false;

        BoltConsole.Write("-----------------------Recieved InitPlayerDrinkCallback");
        BoltConsole.Write(e.playerOne + " : " + e.playerTwo + " : " + e.playerThree + " : " + e.playerFour);

        doDrink[0] = e.playerOne;
        doDrink[1] = e.playerTwo;
        doDrink[2] = e.playerThree;
        doDrink[3] = e.playerFour;

        waitingForDrinker[0] = e.playerOne;
        waitingForDrinker[1] = e.playerTwo;
        waitingForDrinker[2] = e.playerThree;
        waitingForDrinker[3] = e.playerFour;

        int numPlayers = PlayerManager.instance.totalPlayers;

        // allDrink is set when the count of drinkers equals totalPlayers; with totalPlayers 2 and
        // both first flags true, the count is 2 and the group popup is used.
        int numDrinkers = 0;
        for (int i = 0; i < doDrink.Count; i++)
        {
            if (doDrink[i])
                numDrinkers++;
        }

        if (numDrinkers == numPlayers)
        {
            allDrink = true;
        }

        Debug.Log("-----------------------Recieved InitPlayerDrinkCallback");
        Debug.Log(e.playerOne + " : " + e.playerTwo + " : " + e.playerThree + " : " + e.playerFour);
        // Any slot named not to drink loses its DrankAll stat flag; the winner branch later reads
        // these flags for unlocks.
        if (!e.playerOne)
            StatsManager.instance.PlayerOneDrankAll = false;
        if (!e.playerTwo)
            StatsManager.instance.PlayerTwoDrankAll = false;
        if (!e.playerThree)
            StatsManager.instance.PlayerThreeDrankAll = false;
        if (!e.playerFour)
            StatsManager.instance.PlayerFourDrankAll = false;

    }

    public void SetScoreText()
    {
        // Loops over players.Count, which must not exceed the four entries in winsText, readyTexts
        // and podiums.
        for(int i = 0; i < PlayerManager.instance.players.Count; i++)
        {
            winsText[i].color = PlayerManager.instance.players[i].playerColor;
            winsText[i].text = $"{PlayerManager.instance.players[i].displayedScore.ToString("0000")}";
            readyTexts[i].gameObject.SetActive(false);
            podiums[i].GetComponent<Renderer>().material.color = PlayerManager.instance.players[i].playerColor;
            SetPodiumHeight(i, PlayerManager.instance.players[i].displayedScore);
        }
    }

    public void SetPodiumHeight(int player, float value)
    {
        // Podium height is twice the score's share of scoreNeeded. With scoreNeeded 5000, a score
        // of 2500 gives y scale 1.0, reaching the target gives 2.0, and zero flattens the podium.
        podiums[player].transform.localScale = new Vector3(1.0f, (2.0f * value) / GamesManager.instance.scoreNeeded, 1.0f);
    }

    public override void SetupPlayer(int onlineIndex)
    {
        base.SetupPlayer(onlineIndex);
        GameObject player = PlayerManager.instance.players[onlineIndex].player;
        NetworkedGooberController gc = player.GetComponent<NetworkedGooberController>();
        // The object is stored under the controller's own onlineIndex, and input stays off until
        // Update re-enables it after the scores have counted up.
        controllers[gc.onlineIndex] = player;

        gc.doSpinRagdoll = true;
        gc.ragdollingGetUpDelay = 2f;
        gc.controller.enableInput = false;
    }

    public override void Update()
    {
        // Runs before base.Update, so the drink list can go out before gameStarted. Once every
        // player is attached in hydration mode, the server marks enabled humans as awaited
        // drinkers and sends doDrink once. The event's callback then overwrites waitingForDrinker
        // from doDrink.
        if (numAttached == PlayerManager.instance.allPlayers && OptionsManager.instance.hydrationMode)
        {
            if (BoltNetwork.isServer)
            {
                if (!initializedDrink)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (PlayerManager.instance.players[i].isEnabled)
                        {
                            if (PlayerManager.instance.players[i].isAI)
                            {
                                waitingForDrinker[i] = false;
                            }
                            else
                            {
                                waitingForDrinker[i] = true;
                            }
                        }
                        else
                        {
                            waitingForDrinker[i] = false;
                        }
                    }

                    initializedDrink = true;
                    BoltConsole.Write("Sent InitializePlayerDrink Event");
                    var e = InitializePlayerDrink.Create();

                    e.playerOne = doDrink[0];
                    e.playerTwo = doDrink[1];
                    e.playerThree = doDrink[2];
                    e.playerFour = doDrink[3];
                    e.Send();

                    Debug.Log("Sent drink list: " + doDrink[0] + " : " + doDrink[1] + " : " + doDrink[2] + " : " + doDrink[3]);
                    Debug.Log("isServer: " + BoltNetwork.isServer);
                }
            }
        }

        base.Update();
        if (!gameStarted)
        {
            return;
        }

        // Frame time comes from the Chronos "Global Time" clock, and inputDelay counts down with
        // it.
        float dt = Timekeeper.instance.Clock("Global Time").deltaTime;
        inputDelay -= dt;

        // Only clients read the server connection's ping, scaled by 1000 for the ms label; the
        // host shows 0 followed by "(host)".
        float ping = 0;
        if (BoltNetwork.isClient)
        {
            if (BoltNetwork.server != null)
            {
                ping = BoltNetwork.server.PingNetwork * 1000;
            }
        }

        this.ping.text = "Ping: " + Mathf.RoundToInt(ping) + "ms";

        if (BoltNetwork.isServer)
        {
            this.ping.text += " (host)";
        }

        gameInfo.text = GamesManager.instance.GetGameSetupInfo();

        //don't update while we're transitioning the level
        if (TransitionManager.instance.isLoadingLevel)
        {
            return;
        }

        // Counts up one slot at a time in index order. The method returns on every frame a slot is
        // unfinished, so later slots and the rest of Update wait. With scoreLerpSpeed 1 and dt
        // 0.0167, each slot takes about 60 frames.
        if (!doneScores)
        {
            for (int i = 0; i < PlayerManager.instance.players.Count; i++)
            {
                //At this point in the code the data is and should be consistent so we don't need to care about the score confirmations list.
                if (PlayerManager.instance.players[i].isEnabled == false)
                {
                    continue;
                }

                int score = GetPlayerScores(i);
                // A slot whose display already equals its total, for example one with zero round
                // points, skips the count-up and is settled in the else branch.
                if (PlayerManager.instance.players[i].displayedScore != score)
                {
                    // The popup and podium sound start when the sound is not already playing.
                    if (podiums[i].GetComponent<AudioSource>().isPlaying == false)
                    {
                        scoresText.CreatePopupEvent(gameScores[i], i);
                        podiums[i].GetComponent<AudioSource>().Play();
                    }

                    //we have to still adjust the score
                    scoreLerp += dt * scoreLerpSpeed;
                    // The cast to int truncates; counting from 2000 to 3000 at scoreLerp 0.25
                    // shows 2250.
                    PlayerManager.instance.players[i].displayedScore = (int)Mathf.Lerp(score - gameScores[i], score, Mathf.Clamp01(scoreLerp));
                    //if we have reached the score, we can continue
                    if (scoreLerp >= 1.0f)
                    {
                        // At the end the exact total is shown, the shared progress is reset, and a
                        // local human gains experience equal to this round's points.
                        PlayerManager.instance.players[i].displayedScore = score;
                        scoreLerp = 0.0f;
                        if (PlayerManager.instance.GetLocalFromOnline(i) != -1 && PlayerManager.instance.players[i].isAI == false)
                        {
                            ProgressionManager.instance.AddExp(gameScores[i]);
                        }
                    }

                    SetPodiumHeight(i, PlayerManager.instance.players[i].displayedScore);
                    winsText[i].text = $"{PlayerManager.instance.players[i].displayedScore.ToString("0000")}";
                    return;
                }

                //go by display object instead
                else
                {
                    SetPodiumHeight(i, PlayerManager.instance.players[i].displayedScore);
                    winsText[i].text = $"{PlayerManager.instance.players[i].displayedScore.ToString("0000")}";
                    podiums[i].GetComponent<AudioSource>().Stop();
                }
            }
            for (int i = 0; i < 4; i++)
            {
                DLog.Log($"[{i}] - {gameScores[i]}");
            }
            // Reached only after every enabled slot has settled, which ends the count-up for good.
            doneScores = true;
        }
        else
        {
            for (int i = 0; i < 4; i++)
            {
                winsText[i].text = $"{PlayerManager.instance.players[i].displayedScore.ToString("0000")}";
            }
            if (BoltNetwork.isServer)
            {
                // On the server, the slot with the most round points may, if it is AI, post one
                // random chat line with probability randomChanceAiSpeak.
                int minigameWinner = GetMinigameWinner();
                if (minigameWinner != -1)
                {
                    if (PlayerManager.instance.players[minigameWinner].isAI)
                    {
                        if (!aiTalked)
                        {
                            var rand = UnityEngine.Random.value;
                            if (UnityEngine.Random.value < ChatManager.instance.randomChanceAiSpeak)
                            {
                                ChatManager.instance.SendChatMessage(minigameWinner, ChatManager.instance.aiWords[UnityEngine.Random.Range(0, ChatManager.instance.aiWords.Count)]);
                            }
                            aiTalked = true;
                        }
                    }
                }
            }
        }

        if (OptionsManager.instance.hydrationMode)
        {
            // The drinking interlude runs only while there is no overall winner, and only after
            // the drink list has arrived.
            if (!SomeoneWon())
            {
                if (waitingForDrinkList)
                {
                    return;
                }

                for(int i = 0; i < 4; i++)
                {
                    // Score texts are hidden during drinking; the visibility loop below turns them
                    // back on once the interlude is over.
                    winsText[i].gameObject.SetActive(false);
                }

                if (allDrink)
                {
                    // The group popup is created once, with one marker per slot in that slot's
                    // colour; non-drinkers' markers are hidden at once.
                    if (_drinkAllPrefab == null)
                    {
                        _drinkAllPrefab = Instantiate(drinkAllPrefab);
                        var script = _drinkAllPrefab.GetComponent<HydrationModePopup>();
                        script.p1.color = PlayerManager.instance.players[0].playerColor;
                        script.p2.color = PlayerManager.instance.players[1].playerColor;
                        script.p3.color = PlayerManager.instance.players[2].playerColor;
                        script.p4.color = PlayerManager.instance.players[3].playerColor;

                        if (!doDrink[0]) script.p1.gameObject.SetActive(false);
                        if (!doDrink[1]) script.p2.gameObject.SetActive(false);
                        if (!doDrink[2]) script.p3.gameObject.SetActive(false);
                        if (!doDrink[3]) script.p4.gameObject.SetActive(false);
                    }

                    for (int i = 0; i < 4; i++)
                    {
                        // Each drinker's StartDrinking trigger fires once, and its look-at IK
                        // weight drops to 0; it returns to 1 when the drinker finishes.
                        if (drinkingAnim[i] && doDrink[i])
                        {
                            controllers[i].GetComponent<NetworkedGooberController>().anim.SetTrigger("StartDrinking");
                            var ik = controllers[i].GetComponent<RootMotion.FinalIK.LookAtIK>();
                            if (ik != null)
                            {
                                ik.solver.IKPositionWeight = 0.0f;
                            }
                            drinkingAnim[i] = false;
                        }

                        if (doDrink[i])
                        {
                            // A local drinker confirms with A; the event's round trip then clears
                            // waitingForDrinker.
                            if (waitingForDrinker[i] && PlayerManager.instance.players[i].isLocal)
                            {
                                if (ControllerInput.instance.GetButtonDown("A", PlayerManager.instance.players[i].localPlayer))
                                {
                                    SendPlayerDrinkEvent(i);
                                }
                            }

                            // A confirmed drinker's marker is hidden, its animation stopped and
                            // its doDrink entry cleared.
                            if (!waitingForDrinker[i])
                            {
                                if (_drinkAllPrefab != null)
                                {
                                    var script = _drinkAllPrefab.GetComponent<HydrationModePopup>();

                                    switch (i)
                                    {
                                        case 0: script.p1.gameObject.SetActive(false); break;
                                        case 1: script.p2.gameObject.SetActive(false); break;
                                        case 2: script.p3.gameObject.SetActive(false); break;
                                        case 3: script.p4.gameObject.SetActive(false); break;
                                    }
                                }
                                var ik = controllers[i].GetComponent<RootMotion.FinalIK.LookAtIK>();
                                if (ik != null)
                                {
                                    ik.solver.IKPositionWeight = 1.0f;
                                }
                                controllers[i].GetComponent<NetworkedGooberController>().anim.SetTrigger("StopDrinking");
                                doDrink[i] = false;
                            }
                        }
                    }

                    // The method returns until every doDrink entry is false; then the group popup
                    // is destroyed and control falls through to return the camera.
                    bool drink = true;
                    for (int i = 0; i < 4; i++)
                    {
                        if (doDrink[i])
                            drink = false;
                    }

                    if (drink == false)
                        return;

                    if (_drinkAllPrefab != null)
                        Destroy(_drinkAllPrefab);
                }
                else
                {
                    // Handles one drinker at a time in slot order: the first slot with doDrink set
                    // gets the popup and the camera close-up, and the method returns so later
                    // drinkers wait.
                    for (int i = 0; i < 4; i++)
                    {
                        if (doDrink[i])
                        {
                            if (_drinkPrefab == null)
                            {
                                _drinkPrefab = Instantiate(drinkPrefab);
                                _drinkPrefab.GetComponent<HydrationModePopup>().text.text = PlayerManager.instance.players[i].playerName;
                                _drinkPrefab.GetComponent<HydrationModePopup>().text.color = PlayerManager.instance.players[i].playerColor;
                            }

                            //do the anim
                            if (drinkingAnim[i] && !PlayerManager.instance.players[i].isAI)
                            {
                                controllers[i].GetComponent<NetworkedGooberController>().anim.SetTrigger("StartDrinking");
                                var ik = controllers[i].GetComponent<RootMotion.FinalIK.LookAtIK>();
                                if (ik != null)
                                {
                                    ik.solver.IKPositionWeight = 0.0f;
                                }
                                drinkingAnim[i] = false;
                            }

                            Vector3 targetPos = PlayerManager.instance.players[i].player.GetComponent<CharacterModel>().headBone.transform.position;
                            // The target sits half of distanceFromFace back along -Z and one unit
                            // up, because subtracting up times -1 adds up. With the head at (0, 2,
                            // 0) and distanceFromFace 1, the target is (0, 3, -0.5).
                            targetPos -= Vector3.forward * distanceFromFace * 0.5f;
                            targetPos -= Vector3.up * -1.0f;
                            Camera.main.GetComponent<CameraContainer>().container.transform.position = Vector3.Lerp(Camera.main.GetComponent<CameraContainer>().container.transform.position, targetPos, Timekeeper.instance.Clock("Global Time").deltaTime * lerpSpeed);

                            // After a drinker finishes, inputDelay is set to 0.4, so the next
                            // drinker's confirmation and press are ignored for that long.
                            if (inputDelay <= 0)
                            {
                                if (!waitingForDrinker[i])
                                {
                                    doDrink[i] = false;
                                    controllers[i].GetComponent<NetworkedGooberController>().anim.SetTrigger("StopDrinking");
                                    var ik = controllers[i].GetComponent<RootMotion.FinalIK.LookAtIK>();
                                    if (ik != null)
                                    {
                                        ik.solver.IKPositionWeight = 1.0f;
                                    }
                                    if (_drinkPrefab != null)
                                    {
                                        DestroyImmediate(_drinkPrefab);
                                    }
                                    inputDelay = 0.4f;
                                    return;
                                }
                                else
                                {
                                    if (PlayerManager.instance.players[i].isLocal)
                                    {
                                        if (ControllerInput.instance.GetButtonDown("A", PlayerManager.instance.players[i].localPlayer))
                                        {
                                            SendPlayerDrinkEvent(i);
                                        }
                                    }
                                }
                            }

                            // Returning while someone is drinking keeps the ready and transition
                            // logic below from running.
                            return;
                        }
                    }
                }

                // The camera eases back toward cameraPos. Lerping by dt * lerpSpeed moves about
                // 1.7 percent of the remaining gap per frame at 60 fps with lerpSpeed 1.
                Camera.main.GetComponent<CameraContainer>().container.transform.position = Vector3.Lerp(Camera.main.GetComponent<CameraContainer>().container.transform.position, cameraPos, Timekeeper.instance.Clock("Global Time").deltaTime * lerpSpeed);
            }
        }

        // Enabled humans always show their score; AI scores are hidden when aiSettings is 0.
        for (int i = 0; i < 4; i++)
        {
            if (PlayerManager.instance.players[i].isEnabled)
            {
                if (PlayerManager.instance.players[i].isAI)
                {
                    if (OptionsManager.instance.aiSettings == 0)
                    {
                        winsText[i].gameObject.SetActive(false);
                    }
                    else
                    {
                        winsText[i].gameObject.SetActive(true);
                    }
                }
                else
                {
                    winsText[i].gameObject.SetActive(true);
                }
            }
        }

        for (int i = 0; i < 4; i++)
        {
            if (controllers[i] != null)
            {
                // Input is enabled only after scoring and any drinking are done.
                controllers[i].GetComponent<ControllerLogicBase>().enableInput = true;
            }
        }

        if (SomeoneWon())
        {
            // With a single winner the camera eases toward that player's head and looks at it. For
            // slot 3 the back-off is one unit shorter.
            if (!Tie())
            {
                winner = GetWinner();
                Vector3 targetPos = PlayerManager.instance.players[winner].player.GetComponent<CharacterModel>().headBone.transform.position;
                Vector3 lookAtTarget = targetPos;
                float addition = 0.0f;
                if (winner == 3)
                    addition = -1.0f;
                targetPos -= Vector3.forward * (distanceFromFace + addition);
                targetPos -= Vector3.up * -1.0f;

                //HACK FOR P1 CAMERA POS
                if (winner == 0)
                {
                    targetPos += new Vector3(2.0f, 0.0f, 0.0f);
                }

                //lights
                lights.gameObject.SetActive(false);
                partyLights.gameObject.SetActive(true);

                Camera.main.GetComponent<CameraContainer>().container.transform.position = Vector3.Lerp(Camera.main.GetComponent<CameraContainer>().container.transform.position, targetPos, Timekeeper.instance.Clock("Global Time").deltaTime * lerpSpeed);
                Camera.main.GetComponent<CameraContainer>().container.transform.LookAt(lookAtTarget);

                // Fanfare, dancing, confetti and stats run once, guarded by startedWinnerText,
                // while the camera keeps easing every frame.
                if (!startedWinnerText)
                {
                    startedWinnerText = true;
                    winnerNameText.text = PlayerManager.instance.players[winner].playerName;
                    winnerNameText.color = PlayerManager.instance.players[winner].playerColor;
                    winnerText.GotoAndPlay(0.0f);
                    menuMusic.Stop();
                    AudioManager.instance.PlayVictoryFanfareSound(PlayerManager.instance.players[winner].player.GetComponent<CharacterModel>().headBone.transform);
                    characters[winner].GetComponent<NetworkedGooberController>().StartDancing();
                    characters[winner].GetComponent<RootMotion.FinalIK.LookAtIK>().solver.IKPositionWeight = 0.0f;

                    StatsManager.instance.GamesPlayed++;
                    confetti.gameObject.SetActive(true);

                    if (GamesManager.instance.online)
                        StatsManager.instance.PlayGame_Online = true;

                    if (PlayerManager.instance.players[winner].isEnabled && PlayerManager.instance.players[winner].isLocal && !PlayerManager.instance.players[winner].isAI)
                    {
                        StatsManager.instance.GamesWon++;

                        // Integer division: a display of 5000 after 5 games gives 5 and counts,
                        // while 4999 gives 4 and does not.
                        if ((PlayerManager.instance.players[winner].displayedScore / 1000) == GamesManager.instance.numGamesPlayed)
                        {
                            DLog.Log("We Just Played A Perfect Game");
                            StatsManager.instance.PerfectGame = true;
                        }
                    }

                    //CHECK EACH PLAYER AND ADD SCORE
                    for (int i = 0; i < 4; i++)
                    {
                        if (PlayerManager.instance.players[i].isEnabled && PlayerManager.instance.players[i].isLocal && !PlayerManager.instance.players[i].isAI)
                        {
                            DLog.Log("Adding score to stats for player: " + i + " : score: " + PlayerManager.instance.players[i].displayedScore + " old: " + StatsManager.instance.TotalScore);
                            StatsManager.instance.TotalScore += PlayerManager.instance.players[i].displayedScore;
                        }
                    }

                    // Each local human whose DrankAll flag is still set unlocks the matching
                    // award; InitializePlayerDrinkCallback clears the flag for any slot named not
                    // to drink.
                    if (OptionsManager.instance.hydrationMode)
                    {
                        //do stats check for hydration mode, first to all drink wins

                        for (int i = 0; i < 4; i++)
                        {
                            if (PlayerManager.instance.players[i].isEnabled && PlayerManager.instance.players[i].isLocal && !PlayerManager.instance.players[i].isAI)
                            {
                                if (i == 0)
                                {
                                    if (StatsManager.instance.PlayerOneDrankAll)
                                    {
                                        StatsManager.instance.UnlockDrankAllOne = true;
                                    }
                                }
                                else if (i == 1)
                                {
                                    if (StatsManager.instance.PlayerTwoDrankAll)
                                    {
                                        StatsManager.instance.UnlockDrankAllTwo = true;
                                    }
                                }
                                else if (i == 2)
                                {
                                    if (StatsManager.instance.PlayerThreeDrankAll)
                                    {
                                        StatsManager.instance.UnlockDrankAllThree = true;
                                    }
                                }
                                else if (i == 3)
                                {
                                    if (StatsManager.instance.PlayerFourDrankAll)
                                    {
                                        StatsManager.instance.UnlockDrankAllFour = true;
                                    }
                                }
                            }
                        }
                    }

                    if (PlayerManager.instance.totalPlayers == 4)
                    {
                        StatsManager.instance.FourPlayerGame = true;
                    }

                    StatsManager.instance.StoreStats();
                }

                // Once the winner text has finished, A on any of the four local controllers
                // leaves, going to the menu in single player and to online character setup
                // otherwise. The return keeps the ready flow from running on the winner screen.
                if (winnerText.done)
                {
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
                }
                return;
            }
            else
            {
                // On a tie the tiebreaker is shown and the press-ready sequence plays once, then
                // the ready flow below continues so another round is loaded.
                tiebreaker.gameObject.SetActive(true);
                if (!pressReadyDone)
                {
                    pressReadyDone = true;
                    pressReady.GotoAndPlay(0.0f);
                }
            }
        }
        else
        {
            //if we havent done pressing ready thingy
            if (!pressReadyDone)
            {
                pressReadyDone = true;
                //turn on pressready
                pressReady.GotoAndPlay(0.0f);
            }
        }

        if (!SomeoneWon())
        {
            // While no one has won overall, the rules panel is enabled and toggled once.
            if (!forcedGameRules)
            {
                forcedGameRules = true;
                gameRules.Enable();
                gameRules.ToggleRules();
            }
        }

        for(int i = 0; i < 4; i++)
        {
            // An enabled AI that is not yet ready sends a ready event every frame until its
            // isReady flag reads true.
            if (PlayerManager.instance.players[i].isAI && PlayerManager.instance.players[i].isEnabled && !PlayerManager.instance.players[i].isReady)
            {
                SendAIReadyEvent(i);
            }

            if (PlayerManager.instance.players[i].isLocal)
            {
                // A local player toggles ready by pressing A and then holding it past
                // readyThreshold; releasing early resets the hold.
                bool doHold = ControllerInput.instance.GetButtonDown("A", PlayerManager.instance.players[i].localPlayer);
                if (doHold)
                {
                    canToggle[i] = true;
                }

                bool hold = ControllerInput.instance.GetButton("A", PlayerManager.instance.players[i].localPlayer);
                if (hold)
                {
                    holdTimers[i] += dt;
                }
                else
                {
                    holdTimers[i] = 0.0f;
                    canToggle[i] = false;
                }

                if(holdTimers[i] > readyThreshold && canToggle[i])
                {
                    holdTimers[i] = 0.0f;
                    canToggle[i] = false;
                    SendReadyEvent(PlayerManager.instance.players[i].localPlayer);
                }
            }
        }

        for (int i = 0; i < 4; i++)
        {
            // Ready slots show the localized ready text. While slot 0 is ready, unready slots show
            // the countdown; "F0" rounds, so 9.6 shows as "10".
            if (PlayerManager.instance.players[i].isReady)
            {
                if (PlayerManager.instance.players[i].isEnabled)
                {
                    readyTexts[i].gameObject.SetActive(true);
                }
                readyTexts[i].gameObject.GetComponent<SetLocalizedText>().SetText();
            }
            else
            {
                if (PlayerManager.instance.players[0].isReady)
                {
                    if (PlayerManager.instance.players[i].isEnabled)
                    {
                        readyTexts[i].gameObject.SetActive(true);
                    }
                    readyTexts[i].gameObject.GetComponent<TextMeshProUGUI>().text = readyTimer.ToString("F0");
                }
                else
                {
                    readyTexts[i].gameObject.SetActive(false);
                }
            }
        }

        bool allReady = false;
        int num = 0;
        // Counts ready players among the first allPlayers slots; all of them being ready starts
        // the transition at once.
        for (int i = 0; i < PlayerManager.instance.allPlayers; i++)
        {
            if (PlayerManager.instance.players[i].isReady)
            {
                num++;
            }
        }

        if (num == PlayerManager.instance.allPlayers)
        {
            allReady = true;
        }

        // The countdown runs only while slot 0 is ready and is reset to 10 seconds otherwise, so
        // slot 0 being ready for 10 seconds starts the next game without the rest.
        if (PlayerManager.instance.players[0].isReady)
        {
            readyTimer -= dt;
        }
        else
        {
            readyTimer = 10.0f;
        }

        if (allReady || readyTimer <= 0.0f)
        {
            if (!TransitionManager.instance.isLoadingLevel)
            {
                // The server adds this round's points to the networked totals once before loading.
                if (BoltNetwork.isServer && !hasAddedScores)
                {
                    hasAddedScores = true;
                    for (int i = 0; i < 4; i++)
                    {
                        PlayerManager.instance.networkData.state.scores[i] += gameScores[i];
                    }
                }

                GamesManager.instance.LoadNextGame();
            }
        }

        // Pressing S writes each slot's round and total scores to the Bolt console.
        if (Input.GetKeyDown(KeyCode.S))
        {
            for (int i = 0; i < 4; i++)
            {
                BoltConsole.Write("Player " + i + " score: " + gameScores[i] + " : " + PlayerManager.instance.players[i].score + " : " + gameScores[i]);
            }
        }
    }

    private bool SomeoneWon()
    {
        // True when any slot's displayed score reaches scoreNeeded, and only in the
        // OFFLINECOINSCORE and SINGLEGAME modes; other modes always give false. Because it reads
        // displayedScore, a win is seen only after the count-up reaches the target.
        bool ret = false;
        int winner = -1;
        if (GamesManager.instance.gameMode == GameMode.OFFLINECOINSCORE || GamesManager.instance.gameMode == GameMode.SINGLEGAME)
        {
            for (int i = 0; i < 4; i++)
            {
                if (PlayerManager.instance.players[i].displayedScore >= GamesManager.instance.scoreNeeded)
                {
                    ret = true;
                    winner = i;
                    break;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Once a slot is at or above the target, compares the leader against every other slot. Any
    /// equal score counts as a tie.
    /// </summary>
    private bool Tie()
    {
        bool ret = false;

        bool someonePasses = false;
        int winner = -1;
        if (GamesManager.instance.gameMode == GameMode.OFFLINECOINSCORE || GamesManager.instance.gameMode == GameMode.SINGLEGAME)
        {
            for (int i = 0; i < 4; i++)
            {
                if (PlayerManager.instance.players[i].displayedScore >= GamesManager.instance.scoreNeeded)
                {
                    someonePasses = true;
                    // The leader comes from GetWinner, the first slot with the highest displayed
                    // score; with 5000 and 5000, slot 0 leads and slot 1 makes it a tie.
                    winner = GetWinner();
                    break;
                }
            }

            if (!someonePasses)
                return ret;

            for (int i = 0; i < 4; i++)
            {
                if (i == winner)
                    continue;

                if (PlayerManager.instance.players[i].displayedScore == PlayerManager.instance.players[winner].displayedScore)
                {
                    ret = true;
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Strict greater-than gives ties to the lower index; if all scores are zero, or outside the
    /// two scored modes, the result is 0.
    /// </summary>
    private int GetWinner()
    {
        int winner = 0;
        int highScore = 0;

        if (GamesManager.instance.gameMode == GameMode.OFFLINECOINSCORE || GamesManager.instance.gameMode == GameMode.SINGLEGAME)
        {
            for (int i = 0; i < 4; i++)
            {
                if (PlayerManager.instance.players[i].displayedScore > highScore)
                {
                    winner = i;
                    highScore = PlayerManager.instance.players[i].displayedScore;
                }
            }
        }

        return winner;
    }

    /// <summary>
    /// Same rule as GetWinner but over this round's gameScores, so it returns 0 when no slot scored
    /// above zero.
    /// </summary>
    private int GetMinigameWinner()
    {
        int winner = 0;
        int highScore = 0;

        if (GamesManager.instance.gameMode == GameMode.OFFLINECOINSCORE || GamesManager.instance.gameMode == GameMode.SINGLEGAME)
        {
            for (int i = 0; i < 4; i++)
            {
                if (gameScores[i] > highScore)
                {
                    winner = i;
                    highScore = gameScores[i];
                }
            }
        }

        return winner;
    }

    private void SendAIReadyEvent(int localIndex)
    {
        // The given index goes straight into the event's onlineIndex, with no local-to-online
        // mapping.
        var readyEvent = InitializePlayerDataReady.Create();
        readyEvent.onlineIndex = localIndex;
        readyEvent.Send();
    }

    private void SendReadyEvent(int localIndex)
    {
        DLog.Log("Trying to send ready event...", Color.green);
        // Maps the local controller to its online slot, and sends Unready if that slot is already
        // ready or Ready if it is not, so each completed hold flips the state.
        int onlineIndex = PlayerManager.instance.localToOnline[localIndex];
        if (onlineIndex == -1)
        {
            //not ours
            return;
        }
        BoltConsole.Write("Sending ready event: local: " + localIndex + " : online: " + onlineIndex);

        if (PlayerManager.instance.players[onlineIndex].isReady)
        {
            var readyEvent = InitializePlayerDataUnready.Create();
            readyEvent.onlineIndex = onlineIndex;
            readyEvent.Send();
        }
        else
        {
            var readyEvent = InitializePlayerDataReady.Create();
            readyEvent.onlineIndex = onlineIndex;
            readyEvent.Send();
        }
    }

    public override void ProcessTriggerEnter(GameObject caller, Collider other, string id)
    {
        // Entering the "CouchAchievement" trigger with an object whose StringID is "Couch" sets
        // the SpringCleaning stat and stores stats right away.
        base.ProcessTriggerEnter(caller, other, id);

        if (id == "CouchAchievement")
        {
            StringID stringID = other.gameObject.transform.GetComponent<StringID>();
            if (stringID != null && stringID.id == "Couch")
            {
                DLog.Log("Spring cleaning!");
                StatsManager.instance.SpringCleaning = true;
                StatsManager.instance.StoreStats();
            }
        }
    }
}
