/*
 * Runs the paperboy minigame. Once numAttached reaches allPlayers, the server sends a random seed.
 * ReceivedRandomSeed builds two rows of houses from that seed and sends a confirmation for each
 * local player, and AllReady holds the start until every slot below totalPlayers has confirmed.
 * During play, a doorstep trigger awards 50 points and a car hit costs 50, with scores sent as
 * network events. Local AI players throw while an AI target sits in a doorstep trigger, and each
 * character is pulled toward its spawn in LateUpdate.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameManager_Paperboy : GameManagerBase
{
    public GameObject cameraMover;

    /// <summary>
    /// Set before the seed event goes out, so the server sends it only once even though Update
    /// keeps running.
    /// </summary>
    public bool sentSeed = false;
    public Transform spawnStart;
    public GameObject housePrefab;

    public GameObject lastHouse;

    /// <summary>
    /// Filled per slot by SetupPlayer. Slots that were never set up stay null.
    /// </summary>
    public List<NetworkedGooberPaperboyController> controller = new List<NetworkedGooberPaperboyController>() { null, null, null, null };

    public float throwSpeed = 25;
    public float backSpeed = 10;

    /// <summary>
    /// Starts true for all four slots. ReceivedConfirmationEvent clears a slot, and AllReady reads
    /// these flags.
    /// </summary>
    public List<bool> waitingForResponse = new List<bool>() { true, true, true, true };

    public int seed = -1;
    public int spawnCount = 30;
    public Vector2 minMaxDist = new Vector2(25, 35);

    /// <summary>
    /// The throw flags are set and cleared by doorstep triggers for AI targets. RunAI consumes them
    /// once that slot's throwTimer has run out.
    /// </summary>
    public List<bool> throwLeft = new List<bool>() { false, false, false, false };
    public List<bool> throwRight = new List<bool>() { false, false, false, false };
    public List<float> throwTimer = new List<float>() { 0, 0, 0, 0 };

    public override void Awake()
    {
        base.Awake();

        // Installs AllReady as the base class's condition delegate.
        condition = AllReady;
    }

    public override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Slots at or above totalPlayers are ignored. For example, with totalPlayers 2 and flags
    /// {false, true, true, true}, slot 1 is still waiting, so the result is false. With {false,
    /// false, true, true}, the result is true.
    /// </summary>
    public bool AllReady()
    {
        for(int i = 0; i < waitingForResponse.Count; i++)
        {
            if(waitingForResponse[i] && i < PlayerManager.instance.totalPlayers)
                return false;
        }

        return true;
    }

    /// <summary>
    /// System.Random with the same seed gives the same sequence, so any call with this seed builds
    /// the same street. Each house draws its values in a fixed order, so adding, removing or
    /// reordering a draw shifts every later house.
    /// </summary>
    public void ReceivedRandomSeed(int seed)
    {
        this.seed = seed;
        System.Random rng = new System.Random(seed);

        for (int i = 0; i < spawnCount; i++)
        {
            GameObject house = Instantiate(housePrefab);

            // The first house of a row is placed at spawnStart and draws no spacing value.
            if (lastHouse == null)
            {
                house.transform.position = spawnStart.position;
            }
            else
            {
                float rand = (float)rng.NextDouble();
                // The house goes one gap further along z than the previous one. With minMaxDist
                // (25, 35) and rand 0.3, the gap is 25 + 0.3 × 10 = 28.
                house.transform.position = lastHouse.transform.position + new Vector3(0, 0, Mathf.Lerp(minMaxDist.x, minMaxDist.y, rand));
            }

            lastHouse = house;

            lastHouse.GetComponent<Paperboy_House>().RandomizeColours(rng.Next(0, 10));
            lastHouse.GetComponent<Paperboy_House>().RandomizeProps(rng.Next(0, 2), rng.Next(0, 2), rng.Next(0, 2), rng.Next(0, 2));
            lastHouse.GetComponent<Paperboy_House>().RandomizeCars((float)rng.NextDouble(), rng.Next(0, 6));
        }

        // Clearing lastHouse makes the second row start again at spawnStart instead of continuing
        // after the first row.
        lastHouse = null;

        for (int i = 0; i < spawnCount; i++)
        {
            GameObject house = Instantiate(housePrefab);

            if (lastHouse == null)
            {
                // The second row uses the same spacing rule as the first but is turned 180° about
                // the up axis, so its houses face the other way.
                house.transform.rotation = Quaternion.AngleAxis(180, Vector3.up);
                house.transform.position = spawnStart.position;
            }
            else
            {
                float rand = (float)rng.NextDouble();
                house.transform.rotation = Quaternion.AngleAxis(180, Vector3.up);
                house.transform.position = lastHouse.transform.position + new Vector3(0, 0, Mathf.Lerp(minMaxDist.x, minMaxDist.y, rand));
            }

            lastHouse = house;

            lastHouse.GetComponent<Paperboy_House>().RandomizeColours(rng.Next(0, 10));
            lastHouse.GetComponent<Paperboy_House>().RandomizeProps(rng.Next(0, 2), rng.Next(0, 2), rng.Next(0, 2), rng.Next(0, 2));
            lastHouse.GetComponent<Paperboy_House>().RandomizeCars((float)rng.NextDouble(), rng.Next(0, 6));
        }

        // One confirmation is sent per local slot, so a peer with two local players confirms
        // twice.
        for(int i = 0; i < 4; i++)
        {
            if(PlayerManager.instance.players[i].isLocal)
            {
                Game_ConfirmationEvent evnt = Game_ConfirmationEvent.Create();
                evnt.onlineIndex = i;
                evnt.Send();
            }
        }
    }

    public void ReceivedConfirmationEvent(int onlineIndex)
    {
        // Indexes outside the four waiting slots are dropped.
        if (onlineIndex < 0 || onlineIndex >= waitingForResponse.Count)
            return;

        waitingForResponse[onlineIndex] = false;

        Debug.Log("Feeding Frenzy received confirmation event for: " + onlineIndex);
    }

    public override void Update()
    {
        // Only the server sends the seed, and only after all players have attached. The value
        // comes from 0–254.
        if(numAttached == PlayerManager.instance.allPlayers && !sentSeed && BoltNetwork.isServer)
        {
            sentSeed = true;

            Game_SendRandomSeed evnt = Game_SendRandomSeed.Create();
            evnt.seed = new System.Random().Next(255);
            evnt.Send();
        }

        // While gameStartTransitionTime is at least 1, the camera sequencer's time is forced to 0
        // on every frame, before base.Update runs.
        if(gameStartTransitionTime >= 1)
        {
            cameraMover.GetComponent<MovementSequencer>().time = 0;
        }

        base.Update();

        if (!gameStarted)
            return;

        // Once the time limit has passed, GameOver is called and the throw timers and scores stop
        // updating.
        if (gameTime > timeLimit)
        {
            GameOver(CalculateScores());
            return;
        }

        float deltaTime = Chronos.Timekeeper.instance.Clock("Global Time").deltaTime;

        // Timers keep decreasing below zero. RunAI only checks whether a timer is at most 0.
        for (int i = 0; i < throwTimer.Count; i++)
        {
            throwTimer[i] -= deltaTime;
        }

        UpdateScores();
    }

    public override void GameDoneUpdate(float dt)
    {
      
    }

    public override void RunAI(GameObject ai)
    {
        if (gameTime > timeLimit || TransitionManager.instance.isLoadingLevel)
            return;

        base.RunAI(ai);

        ControllerLogicBase logic = ai.GetComponent<ControllerLogicBase>();

        logic.Reset();

        NetworkedGooberPaperboyController controller = ai.GetComponent<NetworkedGooberPaperboyController>();
        int index = controller.onlineIndex;

        // The cooldown comes from aiCurve, evaluated at that player's AI difficulty.
        float cooldown = aiCurve.Evaluate(PlayerManager.instance.players[index].aiDifficulty);

        // A left throw resets the timer, so in the same call a right throw only goes ahead if the
        // cooldown is at most 0. Otherwise the right flag stays set for a later call.
        if (throwLeft[index] && throwTimer[index] <= 0)
        {
            throwTimer[index] = cooldown;
            logic._punch = true;
            throwLeft[index] = false;
        }

        if (throwRight[index] && throwTimer[index] <= 0)
        {
            throwTimer[index] = cooldown;
            throwRight[index] = false;
            logic._kick = true;
        }
    }

    public void ReceiveThrowEvent(Game_PaperboyThrow evnt)
    {
        int onlineIndex = evnt.onlineIndex;
        bool direction = evnt.direction;

        if (onlineIndex < 0 || onlineIndex >= controller.Count)
            return;

        if (!gameStarted)
            return;

        // Random.value above 0.8 happens about one time in five, so roughly one in five throws
        // plays a grunt.
        if (Random.value > 0.8f)
        {
            AudioManager.instance.PlayGrunt(controller[onlineIndex].transform);
        }

        // The direction flag goes into the Animator's "Left" bool before the Swing trigger fires.
        controller[onlineIndex].GetComponent<Animator>().SetBool("Left", direction);
        controller[onlineIndex].GetComponent<Animator>().SetTrigger("Swing");
    }

    public override void SetupPlayer(int i)
    {
        base.SetupPlayer(i);

        NetworkedGooberPaperboyController gooberController = PlayerManager.instance.players[i].player.GetComponent<NetworkedGooberPaperboyController>();
        controller[i] = gooberController;
    }

    public override void SetMusicTimescale()
    {
        // The music speeds up linearly from 1 to 1.5 at the time limit. For example, 30 s into a
        // 60 s limit gives 1.25.
        AudioManager.instance.SetMusicSpeed(1 + ((gameTime / timeLimit) * 0.5f));
    }

    public override void UpdateGameTimeText(float time)
    {
        // The display shows time remaining, floored at 0, and the clock fill drops from 1 to 0.
        // For example, at 45 s of 60 s it shows 15 and the fill is 0.25.
        base.UpdateGameTimeText(Mathf.Max(0, timeLimit - time));
        gameTimerClock.fillAmount = Mathf.Clamp01(1 - (time / timeLimit));
    }

    public List<int> CalculateScores()
    {
        // Returns the base scores list itself, not a copy.
        return scores;
    }

    public override void ReceiveScoreEvent(int onlineIndex, int score)
    {
        if (gameTime > timeLimit)
            return;

        if (onlineIndex < 0 || onlineIndex >= controller.Count)
            return;

        AddScore(onlineIndex, score);

        scoresText.CreatePopupEvent(score, onlineIndex);

        // A score of zero or less, such as the -50 from a car hit, also plays a car alarm at that
        // player.
        if (score <= 0)
        {
            AudioManager.instance.PlayCarAlarm(controller[onlineIndex].transform);
        }
    }

    public void LateUpdate()
    {
        for (int i = 0; i < 4; i++)
        {
            if (PlayerManager.instance.players[i].isEnabled && controller[i] != null && spawns[i] != null)
            {
                // Each frame the character moves 90% of the remaining distance to its spawn. A gap
                // of 10 shrinks to 1, then to 0.1, so the character stays pinned near the spawn.
                controller[i].transform.position = Vector3.Lerp(controller[i].transform.position, spawns[i].transform.position, 0.9f);
            }
        }
    }

    public void SendScoreEvent(int onlineIndex, int score)
    {
        Game_ScoreEvent evnt = Game_ScoreEvent.Create();
        evnt.onlineIndex = onlineIndex;
        evnt.score = score;
        evnt.Send();
    }

    public override void ProcessTriggerEnter(GameObject caller, Collider other, string id)
    {
        base.ProcessTriggerEnter(caller, other, id);

        // The Owner is looked up on the collider's root. A local, enabled owner scores 50 and the
        // method returns, so the AI-target check below runs only when this lookup does not match.
        if (id == "Doorstep")
        {
            Owner owner = other.gameObject.transform.root.GetComponent<Owner>();
            if (owner != null && owner.index != -1)
            {
                if(PlayerManager.instance.players[owner.index].isLocal && PlayerManager.instance.players[owner.index].isEnabled)
                {
                    SendScoreEvent(owner.index, 50);
                    return;
                }
            }
        }

        if(id == "Doorstep")
        {
            // This lookup reads the Owner on the collider's own object. The game object's name
            // decides which throw flag a local AI player gets.
            Owner owner = other.gameObject.GetComponent<Owner>();
            if (owner != null && owner.index != -1)
            {
                if(PlayerManager.instance.players[owner.index].isLocal && PlayerManager.instance.players[owner.index].isEnabled && PlayerManager.instance.players[owner.index].isAI)
                {
                    if (owner.name == "AI Target Left")
                        throwLeft[owner.index] = true;

                    if (owner.name == "AI Target Right")
                        throwRight[owner.index] = true;

                    return;
                }
            }
        }
    }

    public override void ProcessTriggerExit(GameObject caller, Collider other, string id)
    {
        base.ProcessTriggerExit(caller, other, id);

        // Leaving the doorstep clears the matching AI throw flag, so RunAI throws only while a
        // target is inside.
        if (id == "Doorstep")
        {
            Owner owner = other.gameObject.GetComponent<Owner>();
            if (owner != null && owner.index != -1)
            {
                if (PlayerManager.instance.players[owner.index].isLocal && PlayerManager.instance.players[owner.index].isEnabled && PlayerManager.instance.players[owner.index].isAI)
                {
                    if (owner.name == "AI Target Left")
                        throwLeft[owner.index] = false;

                    if (owner.name == "AI Target Right")
                        throwRight[owner.index] = false;

                    return;
                }
            }
        }
    }

    public override void ProcessTriggerStay(GameObject caller, Collider other, string id)
    {
        base.ProcessTriggerStay(caller, other, id);
    }

    public override void ProcessCollisionEnter(GameObject caller, Collision other, string id)
    {
        base.ProcessCollisionEnter(caller, other, id);

        // Scores -50 for the local, enabled player that owns the root of the colliding object.
        if (id == "Car")
        {
            Owner owner = other.gameObject.transform.root.GetComponent<Owner>();
            if (owner != null && owner.index != -1)
            {
                if (PlayerManager.instance.players[owner.index].isLocal && PlayerManager.instance.players[owner.index].isEnabled)
                {
                    SendScoreEvent(owner.index, -50);
                }
            }
        }
    }
}
