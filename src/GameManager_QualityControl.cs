/*
 * Runs a networked minigame where heads marked with a player index, plus occasional bombs, spawn
 * on alternating sides of a conveyor, ride along it and get dropped into per-player goals for
 * points. Update counts down shared timers on the "Global Time" clock. On the server it spawns a
 * head or bomb every half second, and it plays two forklift sounds once each. It ends the game
 * once the time limit passes. Goal trigger callbacks change and broadcast scores, and RunAI steers
 * computer players between their own heads and their goal. The per-player lists are indexed 0 to 3
 * by online index.
 */
using System.Collections.Generic;
using UnityEngine;
using Chronos;
using DTT.TargetLocking;
using UnityEngine.VFX;
using Controller;

public class GameManager_QualityControl : GameManagerBase
{
    public float conveyorSpeed = 1;
    public Vector2 scaleRange = new Vector2(1, 1);

    public List<Transform> spawnLocations;
    
    public GameObject headPrefab;
    public GameObject bombPrefab;

    /// <summary>
    /// Toggled on every spawn tick, so spawns alternate between spawnLocations[0] (false) and
    /// spawnLocations[1] (true).
    /// </summary>
    private bool side = false;

    public GameObject explosionPrefab;

    /// <summary>
    /// Counts down in Update; when it reaches zero the driveby sound plays once, guarded by
    /// playedOne, and it is never re-armed.
    /// </summary>
    public float forkliftTimer1;
    public bool playedOne;
    public bool playedTwo;
    public GameObject forklift;

    public List<GameObject> heads = new List<GameObject>();
    public List<Transform> goals = new List<Transform>();
    public List<GameObject> targetHead = new List<GameObject>() { null, null, null, null };
    public List<float> waitTimers = new List<float>() { 0, 0, 0, 0 };
    /// <summary>
    /// Each entry must be assigned for every enabled player, because a correct delivery calls
    /// GetComponent on it without a null check.
    /// </summary>
    public List<GameObject> funnels = new List<GameObject>() { null, null, null, null };
    /// <summary>
    /// Every bomb the server spawns; goal triggers recognise a bomb by comparing the entering
    /// collider's root object against these entries.
    /// </summary>
    public List<GameObject> bombs = new List<GameObject>();

    /// <summary>
    /// Seconds until the next spawn tick; each tick resets it to 0.5 and spawns exactly one object.
    /// </summary>
    public float spawnTimer = 0.5f;
    /// <summary>
    /// When this is at or below zero on a spawn tick, that tick spawns a bomb instead of a head and
    /// rerolls the timer in bombTimerRange, e.g. (3,6) gives a bomb every 3 to 6 seconds.
    /// </summary>
    public float bombTimer = 3;
    public Vector2 bombTimerRange = new Vector2(3, 6);

    /// <summary>
    /// Heads spawned so far per player, used to give the next head to whoever has fewest.
    /// </summary>
    public List<int> spawnCounts = new List<int>() { 0, 0, 0, 0 };
    public List<float> pickupTimers = new List<float>() { 0, 0, 0, 0 };
    public float forkliftTimer2 = 10;

    /// <summary>
    /// Carry limit for AI players, set to 4 seconds on pickup; at or below zero while holding, the
    /// AI drops its object.
    /// </summary>
    public List<float> holdTimers = new List<float>() { 0, 0, 0, 0 };
    /// <summary>
    /// Post-delivery cooldown for AI players, set to 1 second, during which they won't press
    /// pickup.
    /// </summary>
    public List<float> dropTimers = new List<float>() { 0, 0, 0, 0 };
    public float dropTime = 5;

    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        base.Update();

        // Before the game starts no timers run, so spawning and forklift cues wait for the start.
        if (!gameStarted) return;

        UpdateScores();

        // Chronos clock delta, so all countdowns slow or stop with the global clock.
        float timescale = Timekeeper.instance.Clock("Global Time").deltaTime;

        spawnTimer -= timescale;
        bombTimer -= timescale;

        forkliftTimer1 -= timescale;
        forkliftTimer2 -= timescale;

        if (forkliftTimer1 <= 0 && !playedOne)
        {
            AudioManager.instance.PlayForkliftDriveby(forklift.transform);
            playedOne = true;
        }

        if (forkliftTimer2 <= 0 && !playedTwo)
        {
            AudioManager.instance.PlayForkliftDrivebyScreech(forklift.transform);
            playedTwo = true;
        }

        // Only the server spawns; BoltNetwork.Instantiate replicates the object to clients.
        if (BoltNetwork.isServer && spawnTimer <= 0)
        {
            spawnTimer = 0.5f;

            side = !side;

            if (bombTimer <= 0)
            {
                bombTimer = UnityEngine.Random.Range(bombTimerRange.x, bombTimerRange.y);

                int i = 0;
                if (side) i = 1;

                HoldableObjectToken data = new HoldableObjectToken();
                data.arrayIndex = HoldableObject.total;

                GameObject headObject = BoltNetwork.Instantiate(BoltPrefabs.Quality_Control_Bomb, data, spawnLocations[i].position, Quaternion.identity);

                bombs.Add(headObject);
            }

            else
            {
                int i = 0;
                if (side) i = 1;

                // Starts from the first enabled player, then the loop lowers it to the smallest
                // spawn count among enabled players.
                int lowest = PlayerManager.instance.players.FindIndex(p => p.isEnabled);

                for (int j = 0; j < 4; j++)
                {
                    if (spawnCounts[j] < spawnCounts[lowest] && PlayerManager.instance.players[j].isEnabled) lowest = j;
                }

                // Collects every enabled player tied at the lowest count, e.g. counts {2,1,1,3}
                // give choices {1,2}, and one is picked at random.
                List<int> lowestChoices = new List<int>();

                for (int j = 0; j < 4; j++)
                {
                    if (spawnCounts[j] == spawnCounts[lowest] && PlayerManager.instance.players[j].isEnabled) lowestChoices.Add(j);
                }

                int chosen = lowestChoices[UnityEngine.Random.Range(0, lowestChoices.Count)];

                spawnCounts[chosen]++;

                HoldableHeadToken data = new HoldableHeadToken();
                data.onlineIndex = chosen;
                data.arrayIndex = HoldableObject.total;

                GameObject headObject = BoltNetwork.Instantiate(BoltPrefabs.Networked_Holdable_Goober_Head, data, spawnLocations[i].position, Quaternion.identity);

                heads.Add(headObject);
            }
        }

        // Past the limit, GameOver is called every frame this stays true, with the current score
        // list.
        if (gameTime > timeLimit)
        {
            GameOver(CalculateScores());
        }
    }

    /// <summary>
    /// Scans newest-first and returns the most recently spawned head whose SetHeadColor.player
    /// equals i, skipping destroyed entries; returns null when none matches.
    /// </summary>
    public Transform GetTarget(int i)
    {
        for (int j = heads.Count - 1; j >= 0; j--)
        {
            if (heads[j] != null)
            {
                SetHeadColor head = heads[j].GetComponentInChildren<SetHeadColor>();

                if (head != null && head.player == i)
                {
                    return heads[j].transform;
                }
            }
        }

        return null;    
    }

    /// <summary>
    /// Called per AI goober each frame; state lives in AI.instance.targets and the per-player timer
    /// lists, indexed by the goober's online index.
    /// </summary>
    public override void RunAI(GameObject ai)
    {
        base.RunAI(ai);

        if (gameTime > timeLimit) return;

        NetworkedGooberController goober = ai.GetComponent<NetworkedGooberController>();
        int i = goober.onlineIndex;

        ControllerLogicBase controls = ai.GetComponent<ControllerLogicBase>();

        float timeScale = Timekeeper.instance.Clock("Global Time").deltaTime;

        pickupTimers[i] -= timeScale;
        
        float aiCurve = GetAICurve(i);

        // A per-frame random chance, scaled by GetAICurve, of forgetting the current target; an
        // empty-handed AI reacquires one just below.
        if (UnityEngine.Random.value < aiCurve)
        {
            AI.instance.targets[i] = null;
        }

        holdTimers[i] -= timeScale;
        dropTimers[i] -= timeScale;

        // -1 means the goober holds nothing, so it looks for a head to pick up.
        if (goober.holdingObjectIndex == -1)
        {
            if (AI.instance.targets[i] == null)
            {
                AI.instance.targets[i] = GetTarget(i);
            }

            if (AI.instance.targets[i] != null)
            {
                float curve = GetAICurve(i);

                // A second roll can drop the target and skip this frame's movement, which makes
                // the AI hesitate.
                if (UnityEngine.Random.value < curve)
                {
                    AI.instance.targets[i] = null;
                    return;
                }

                float distance = Vector3.Distance(AI.instance.targets[i].transform.position, goober.transform.position);

               // Within 2 units and out of the drop cooldown, it presses pickup and starts the
               // 4-second carry limit.
               if (distance < 2 && dropTimers[i] <= 0)
               {
                    controls._pickupObject = true;

                    holdTimers[i] = 4f;
               }
            }
        }

        else
        {
            // While holding anything, the AI heads for its own goal.
            AI.instance.targets[i] = goals[i].transform;
            
            float distance = Vector3.Distance(goals[i].transform.position, goober.transform.position);

            // Within 1.5 units of the goal it drops, picks its next head and starts a 1-second
            // pickup cooldown.
            if (distance < 1.5f)
            {
                goober.SendDropEvent(i);

                AI.instance.targets[i] = GetTarget(i);
                dropTimers[i] = 1;
            }

            if (holdTimers[i] <= 0)
            {
                goober.SendDropEvent(i);
            }
        }            

        // Movement is only written when a target exists; otherwise controls keep their last value.
        if (AI.instance.targets[i] != null)
        {
            controls._movement = AI.instance.MoveTowardsTarget(controls.transform, AI.instance.targets[i]);
        }
    }

    public int GetRandomAlivePlayer()
    {
        return -1;
    }

    /// <summary>
    /// Shows remaining time clamped at zero; the clock fill runs from 1 to 0, e.g. timeLimit 60 and
    /// time 15 give 45 and 0.75.
    /// </summary>
    public override void UpdateGameTimeText(float time)
    {
        base.UpdateGameTimeText(Mathf.Max(0, timeLimit - time));

        gameTimerClock.fillAmount = Mathf.Clamp01(1 - (time / timeLimit));
    }

    /// <summary>
    /// Returns the base class's score list itself, so callers see later score changes.
    /// </summary>
    public List<int> CalculateScores()
    {
        return scores;
    }

    public override void ProcessCollisionEnter(GameObject gameObject, Collision other, string id)
    {
        base.ProcessCollisionEnter(gameObject, other, id);
    }

    /// <summary>
    /// Spawns the effect locally with Instantiate, not through Bolt, and does nothing if no prefab
    /// is set.
    /// </summary>
    public void CreateExplosion(Vector3 pos)
    {
        if (explosionPrefab == null) return;

        GameObject gameObject = Instantiate(explosionPrefab, pos, Quaternion.identity);
    }

    /// <summary>
    /// Goal triggers only score for enabled players: their own head gives +100, another player's
    /// head −50, and a bomb −100, applied locally and broadcast.
    /// </summary>
    public override void ProcessTriggerEnter(GameObject caller, Collider other, string id)
    {
        base.ProcessTriggerEnter(caller, other, id);

        int playerScore = -100;
        int opponentScore = 100;
        int bombScore = -50;

        if (id == "Goal_Player1")
        {
            if (PlayerManager.instance.players[0].isEnabled)
            {
                SetHeadColor head = other.GetComponentInChildren<SetHeadColor>();

                if (head != null)
                {
                    int i = 0;

                    if (head.player == i)
                    {
                        funnels[0].GetComponent<TargetVFX>().Glow();

                        AddScore(i, opponentScore);
                        SendScoreEvent(i, opponentScore);
                    }

                    else
                    {
                        AddScore(i, bombScore);
                        SendScoreEvent(i, bombScore);
                    }

                    // Delivered heads are moved far below the arena rather than destroyed, so
                    // their entries in heads stay non-null.
                    other.gameObject.transform.position = new Vector3(0, -40, 0);
                }

                else
                {
                    // A collider without SetHeadColor is checked against the bombs list; the bomb
                    // itself is not moved or removed here.
                    for (int i = 0; i < bombs.Count; i++)
                    {
                        if (bombs[i] != null && bombs[i] == other.transform.root.gameObject)
                        {
                            AddScore(0, playerScore);
                            SendScoreEvent(0, playerScore);

                            // The offsets expand to position + (0, 1.3, 2), so the explosion
                            // appears above and in front of the bomb.
                            CreateExplosion(bombs[i].transform.position - Vector3.forward * -2f - Vector3.up * -1.3f);
                        }
                    }
                }
            }
        }

        else if (id == "Goal_Player2")
        {
            // Same scoring as the first goal, for player index 1.
            if (PlayerManager.instance.players[1].isEnabled)
            {
                SetHeadColor head = other.GetComponentInChildren<SetHeadColor>();

                if (head != null)
                {
                    int i = 1;

                    if (head.player == i)
                    {
                        funnels[1].GetComponent<TargetVFX>().Glow();

                        AddScore(i, opponentScore);
                        SendScoreEvent(i, opponentScore);
                    }

                    else
                    {
                        AddScore(i, bombScore);
                        SendScoreEvent(i, bombScore);
                    }

                    other.gameObject.transform.position = new Vector3(0, -40, 0);
                }

                else
                {
                    for (int i = 0; i < bombs.Count; i++)
                    {
                        if (bombs[i] != null && bombs[i] == other.transform.root.gameObject)
                        {
                            int j = 1;

                            AddScore(j, playerScore);
                            SendScoreEvent(j, playerScore);

                            CreateExplosion(bombs[i].transform.position - Vector3.forward * -2f - Vector3.up * -1.3f);
                        }
                    }
                }
            }
        }

        else if (id == "Goal_Player3")
        {
            // Same scoring as the first goal, for player index 2.
            if (PlayerManager.instance.players[2].isEnabled)
            {
                SetHeadColor head = other.GetComponentInChildren<SetHeadColor>();

                if (head != null)
                {
                    int i = 2;

                    if (head.player == i)
                    {
                        funnels[2].GetComponent<TargetVFX>().Glow();

                        AddScore(i, opponentScore);
                        SendScoreEvent(i, opponentScore);
                    }

                    else
                    {
                        AddScore(i, bombScore);
                        SendScoreEvent(i, bombScore);
                    }

                    other.gameObject.transform.position = new Vector3(0, -40, 0);
                }

                else
                {
                    for (int i = 0; i < bombs.Count; i++)
                    {
                        if (bombs[i] != null && bombs[i] == other.transform.root.gameObject)
                        {
                            int j = 2;

                            AddScore(j, playerScore);
                            SendScoreEvent(j, playerScore);

                            CreateExplosion(bombs[i].transform.position - Vector3.forward * -2f - Vector3.up * -1.3f);
                        }
                    }
                }
            }
        }

        else if (id == "Goal_Player4")
        {
            // Same scoring as the first goal, for player index 3.
            if (PlayerManager.instance.players[3].isEnabled)
            {
                SetHeadColor head = other.GetComponentInChildren<SetHeadColor>();

                if (head != null)
                {
                    int i = 3;

                    if (head.player == i)
                    {
                        funnels[3].GetComponent<TargetVFX>().Glow();

                        AddScore(i, opponentScore);
                        SendScoreEvent(i, opponentScore);
                    }

                    else
                    {
                        AddScore(i, bombScore);
                        SendScoreEvent(i, bombScore);
                    }

                    other.gameObject.transform.position = new Vector3(0, -40, 0);
                }

                else
                {
                    for (int i = 0; i < bombs.Count; i++)
                    {
                        if (bombs[i] != null && bombs[i] == other.transform.root.gameObject)
                        {
                            int j = 3;

                            AddScore(j, playerScore);
                            SendScoreEvent(j, playerScore);

                            CreateExplosion(bombs[i].transform.position - Vector3.forward * -2f - Vector3.up * -1.3f);
                        }
                    }
                }
            }
        }

        // Removing the Holdable tag stops the conveyor from moving the object, because
        // ProcessCollisionStay only pushes objects tagged Holdable.
        if (id == "DisableHoldable")
        {
            if (other.gameObject.CompareTag("Holdable"))
            {
                other.gameObject.tag = "Untagged";
            }
        }
    }

    public override void ProcessCollisionStay(GameObject caller, Collision other, string id)
    {
        base.ProcessCollisionStay(caller, other, id);

        if (id == "Conveyor")
        {
            Rigidbody r = other.gameObject.GetComponent<Rigidbody>();

            if (r != null && r.gameObject.tag == "Holdable")
            {
                // Pushes the object toward the conveyor's local left in world space, e.g. speed 1
                // with a 0.02 fixed step moves it 0.2 units per physics step.
                r.MovePosition(other.transform.position + caller.transform.TransformDirection(Vector3.left) * conveyorSpeed * Timekeeper.instance.Clock("Global Time").fixedDeltaTime * 10f);
            }
        }
    }

    /// <summary>
    /// Only the server broadcasts scores; the caller has already applied the change locally with
    /// AddScore.
    /// </summary>
    public void SendScoreEvent(int onlineIndex, int score)
    {
        if (!BoltNetwork.isServer) return;

        PlayerScoreEvent e = PlayerScoreEvent.Create();
        e.onlineIndex = onlineIndex;
        e.score = score;
        e.Send();

    }

    public override void SetupPlayer(int i)
    {
        base.SetupPlayer(i);

        NetworkedGooberController goober = PlayerManager.instance.players[i].player.GetComponent<NetworkedGooberController>();
    }
}
