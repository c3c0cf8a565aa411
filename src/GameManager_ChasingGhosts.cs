/*
 * Runs a last-one-standing mode where players who are knocked down come back as ghosts. On the
 * server, Update awards time-based scores to upright players, raises and lowers four moving walls
 * at random, and steers an AI ghost toward the nearest upright player. On each machine, a local
 * player who ends up ragdolled gets a networked ghost. A human steers that ghost with the left
 * stick, and for an AI player it chases the nearest upright player. ProcessTriggerEnter knocks a
 * player into ragdoll when a ghost trigger touches them. RunAI makes bots wander between set
 * points or sometimes chase another player. The round ends when nobody is upright or time runs
 * out.
 */
using Chronos;
using UnityEngine;
using System.Collections.Generic;

public class GameManager_ChasingGhosts : GameManagerBase
{
    public GameObject sphereMarker;
    public Transform candySpawn;
    /// <summary>
    /// candySpawnTimer, spawnables and candy are not read by any code shown here.
    /// </summary>
    public float candySpawnTimer = 0f;

    public GameObject aiGhost;
    public AnimationCurve aiGhostSpeed;

    public Transform upPos;
    public Transform downPos;

    public override void Awake()
    {
        base.Awake();

        AudioManager.instance.sillyImpactsLimitTimer = 0.1f;
    }

    public override void Start()
    {
        base.Start();
    }

    public float allDeadTimer = 2;

    public List<float> playerDeathTimes = new List<float>() { 0, 0, 0, 0 };
    public float startupDelay = 4;

    /// <summary>
    /// Per-slot lists sized for four online indices. controllers[i] is filled by SetupPlayer and
    /// stays null for unset slots.
    /// </summary>
    public List<int> targets = new List<int>() { -1, -1, -1, -1 };
    public List<NetworkedGooberController> controllers = new List<NetworkedGooberController>() { null, null, null, null };

    public List<float> wanderTimers = new List<float>() { 0, 0, 0, 0 };
    public List<int> wanderTargets = new List<int>() { -1, -1, -1, -1 };

    public List<Transform> wanderTargetTransforms = new List<Transform>();
    public List<bool> canAttack = new List<bool>() { true, true, true, true };

    public Vector2 spawnRange = new Vector2(-5, 5);
    public Vector2 spawnTimeRange = new Vector2(0.5f, 1.5f);

    public List<GameObject> spawnables = new List<GameObject>();
    public List<GameObject> candy = new List<GameObject>();

    /// <summary>
    /// Returns a random index into wanderTargetTransforms.
    /// </summary>
    public int GetTarget()
    {
        return UnityEngine.Random.Range(0, wanderTargetTransforms.Count);
    }

    public int aiTarget = -1;
    public float ghostSpeed = 10;
    public float playerGhostSpeed = 20;
    public float ghostTimer = 2;
    public float ghostRotationSpeed = 5;
    /// <summary>
    /// createdGhost ensures each slot spawns at most one ghost; ghosts holds that ghost object.
    /// </summary>
    public List<bool> createdGhost = new List<bool>() { false, false, false, false};
    public List<GameObject> ghosts = new List<GameObject>() { null, null, null, null };
    public float ghostHeight = 2;
    public List<NetworkedTransformBehaviour> movingWalls = new List<NetworkedTransformBehaviour>();
    /// <summary>
    /// wallsUp[i] is the goal state of movingWalls[i]. Update lerps each wall toward upPos or
    /// downPos height to match it.
    /// </summary>
    public List<bool> wallsUp = new List<bool>() { false, false, false, false };
    public float wallsTimer = 5;
    public Vector2 wallsTimerRange = new Vector2(3, 6);
    public float lerpSpeed = 10f;

    public override void Update()
    {
        base.Update();

        float deltaTime = Timekeeper.instance.Clock("Global Time").deltaTime;

        startupDelay -= Timekeeper.instance.Clock("Global Time").deltaTime;

        if (!gameStarted)
        {
            return;
        }

        if (BoltNetwork.isServer)
        {
            for (int i = 0; i < 4; i++)
            {
                if (controllers[i] != null)
                {
                    if (controllers[i].ragdolling || controllers[i].dead)
                    {
                        continue;
                    }

                    // Time-based score for each upright player. The >= 999 check rounds near-final
                    // values up. For example, with timeLimit 60.5 and gameTime 59.95, 59.95 / 60 *
                    // 1000 is 999.2, which truncates to 999 and then becomes 1000.
                    scores[i] = (int)(gameTime / (timeLimit - 0.5f) * 1000);
                    if (scores[i] >= 999)
                    {
                        scores[i] = 1000;
                    }
                }
            }

            wallsTimer -= deltaTime;
            if (wallsTimer <= 0)
            {
                // Every few seconds, one randomly chosen wall flips between up and down. The next
                // flip comes after a random delay between wallsTimerRange.x and wallsTimerRange.y
                // seconds.
                int selected = UnityEngine.Random.Range(0, wallsUp.Count);
                wallsUp[selected] = !wallsUp[selected];
                wallsTimer = UnityEngine.Random.Range(wallsTimerRange.x, wallsTimerRange.y);
            }

            for (int i = 0; i < 4; i++)
            {
                // Keeps the wall's x and z and changes only its target height.
                Vector3 newWallVector = new Vector3();

                if (wallsUp[i])
                {
                    if (movingWalls[i] != null)
                    {
                        newWallVector = movingWalls[i].transform.position;
                        newWallVector.y = upPos.position.y;
                    }
                }
                else
                {
                    if (movingWalls[i] != null)
                    {
                        newWallVector = movingWalls[i].transform.position;
                        newWallVector.y = downPos.position.y;
                    }
                }

                if (movingWalls[i] != null)
                {
                    // Eases the wall toward the target height. With lerpSpeed 10 at 60 fps, each
                    // frame covers about a sixth of the remaining distance. This move is made only
                    // on the server.
                    movingWalls[i].transform.position = Vector3.Lerp(movingWalls[i].transform.position, newWallVector, lerpSpeed * deltaTime);
                }
            }
        }

        if (BoltNetwork.isServer && aiGhost != null)
        {
            float distance = Mathf.Infinity;
            int index = -1;

            // Finds the closest non-ragdolling player. If none exist, index stays -1 and the AI
            // ghost does not move.
            for (int i = 0; i < 4; i++)
            {
                if (controllers[i] != null && !controllers[i].ragdolling)
                {
                    float currentDistance = Vector3.Distance(controllers[i].transform.position, aiGhost.transform.position);
                    if (currentDistance < distance)
                    {
                        distance = currentDistance;
                        index = i;
                    }
                }
            }

            var move = Vector3.zero;

            if (index != -1)
            {
                move = AI.instance.MoveTowardsTarget(aiGhost.transform, controllers[index].transform);

                if (move.sqrMagnitude != 0)
                {
                    // Turns the ghost gradually toward its direction of travel. The zero check
                    // avoids calling LookRotation with a zero vector.
                    aiGhost.transform.rotation = Quaternion.Slerp(aiGhost.transform.rotation, Quaternion.LookRotation(move, Vector3.up), deltaTime * ghostRotationSpeed);
                }

                // The AI ghost's speed follows aiGhostSpeed over game time.
                aiGhost.transform.position += move * deltaTime * aiGhostSpeed.Evaluate(gameTime);
            }
        }

        for (int i = 0; i < 4; i++)
        {
            // The ghost is spawned only on the machine where the player is local, and only once,
            // the first time that player is ragdolled.
            if (PlayerManager.instance.players[i].isLocal && PlayerManager.instance.players[i].isEnabled && controllers[i].ragdolling && !createdGhost[i])
            {
                createdGhost[i] = true;

                Vector3 proper = controllers[i].ragdoll.muscles[0].joint.transform.position;
                // Spawns the ghost under the ragdoll's first muscle at a fixed low height; the
                // code below then lifts it toward ghostHeight.
                proper.y = -3.73f;

                CharacterCustomization t = new CharacterCustomization();
                // The token records the ghost owner's online index. ProcessTriggerEnter reads it
                // back from the BoltEntity attach token.
                t.onlineIndex = i;
                ghosts[i] = (GameObject)BoltNetwork.Instantiate(BoltPrefabs.Ghost, t, proper, Quaternion.identity);
            }

            if (ghosts[i] != null)
            {
                if (ghosts[i].transform.position.y != ghostHeight)
                {
                    Vector3 newH = ghosts[i].transform.position;
                    newH.y = ghostHeight;

                    // Lerps only the height, by deltaTime each frame, so the ghost rises quickly
                    // at first and then slows near ghostHeight.
                    ghosts[i].transform.position = Vector3.Lerp(ghosts[i].transform.position, newH, deltaTime);
                }

                // An AI player's ghost uses the same nearest-upright-player chase as the AI ghost,
                // but at the fixed playerGhostSpeed.
                if (PlayerManager.instance.players[i].isAI)
                {
                    float distance = Mathf.Infinity;
                    int index = -1;

                    for (int j = 0; j < 4; j++)
                    {
                        if (controllers[j] != null && !controllers[j].ragdolling)
                        {
                            float currentDistance = Vector3.Distance(controllers[j].transform.position, ghosts[i].transform.position);
                            if (currentDistance < distance)
                            {
                                distance = currentDistance;
                                index = j;
                            }
                        }
                    }

                    var move = Vector3.zero;

                    if (index != -1)
                    {
                        move = AI.instance.MoveTowardsTarget(ghosts[i].transform, controllers[index].transform);

                        if (move.sqrMagnitude != 0)
                        {
                            ghosts[i].transform.rotation = Quaternion.Slerp(ghosts[i].transform.rotation, Quaternion.LookRotation(move, Vector3.up), deltaTime * ghostRotationSpeed);
                        }

                        ghosts[i].transform.position += move * deltaTime * playerGhostSpeed;
                    }

                }
                else
                {
                    // A human's ghost uses the left stick, with X moving along world x and Y along
                    // world z. GetLocalFromOnline converts the online slot into the local
                    // controller index.
                    var move = new Vector3(
                        ControllerInput.instance.GetAxis("Left Stick X", PlayerManager.instance.GetLocalFromOnline(i)),
                        0, 
                        ControllerInput.instance.GetAxis("Left Stick Y", PlayerManager.instance.GetLocalFromOnline(i))
                    );
                    if (move.sqrMagnitude != 0)
                    {
                        ghosts[i].transform.rotation = Quaternion.Slerp(ghosts[i].transform.rotation, Quaternion.LookRotation(move, Vector3.up), deltaTime * ghostRotationSpeed);
                    }
                    ghosts[i].transform.position += move * deltaTime * playerGhostSpeed;
                }
            }
        }
        

        UpdateScores();

        if (!TransitionManager.instance.isLoadingLevel)
        {
            bool allDead = true;

            for (int i = 0; i < PlayerManager.instance.players.Count; i++)
            {
                // Here a player counts as down when ragdolling, without checking dead. An unset
                // slot also counts as down.
                if (controllers[i] != null && !controllers[i].ragdolling)
                {
                    allDead = false;
                }
            }

            if (allDead)
            {
                GameOver(CalculateScores());
            }
        }

        if (gameTime > timeLimit)
        {
            GameOver(CalculateScores());
        }
    }

    public override void RunAI(GameObject ai)
    {
        base.RunAI(ai);

        float deltaTime = Chronos.Timekeeper.instance.Clock("Global Time").deltaTime;

        if (gameTime > timeLimit)
        {
            return;
        }

        int onlineIndex = ai.GetComponent<NetworkedGooberController>().onlineIndex;
        // Guards against a slot whose character object is null; the method returns right after the
        // timer tick in that case.
        ControllerLogicBase controller = characters[onlineIndex] != null ? characters[onlineIndex].GetComponent<ControllerLogicBase>() : null;
        float difficulty = PlayerManager.instance.players[onlineIndex].aiDifficulty;

        AI.instance.timers[onlineIndex] -= deltaTime;

        if (characters[onlineIndex] == null)
        {
            return;
        }

        //Reached target, reset
        if (AI.instance.targets[onlineIndex] != null && AI.instance.state[onlineIndex] == 0 && Vector3.Distance(controller.transform.position, AI.instance.targets[onlineIndex].transform.position) < 1f)
        {
            AI.instance.timers[onlineIndex] = -0.1f;
        }

        //Time for new target
        if (AI.instance.timers[onlineIndex] < 0)
        {
            Debug.Log(difficulty);
            // Time until the next target is [1, 3] scaled by difficulty. For example, difficulty
            // 0.5 gives 0.5 to 1.5 seconds.
            AI.instance.timers[onlineIndex] = UnityEngine.Random.Range(1f, 3f) * difficulty;
            AI.instance.state[onlineIndex] = 0;
            // State 1 means chasing a player. It is only possible above difficulty 0.6, and then
            // only on about one retarget in ten.
            if (difficulty > 0.6f && UnityEngine.Random.value > 0.9f)
            {
                AI.instance.state[onlineIndex] = 1;
            }

            switch (AI.instance.state[onlineIndex])
            {
                case 0:
                    AI.instance.targets[onlineIndex] = wanderTargetTransforms[UnityEngine.Random.Range(0, wanderTargetTransforms.Count)];
                    break;
                case 1:
                    AI.instance.targets[onlineIndex] = AI.instance.GetGooberTarget(onlineIndex);
                    break;
            }
        }

        // Falls back to wandering when GetGooberTarget returns no player.
        if (AI.instance.targets[onlineIndex] == null)
        {
            AI.instance.state[onlineIndex] = 0;
            AI.instance.targets[onlineIndex] = wanderTargetTransforms[UnityEngine.Random.Range(0, wanderTargetTransforms.Count)];
        }

        if (AI.instance.state[onlineIndex] == 0)
        {
            controller._movement = AI.instance.MoveTowardsTarget(controller.transform, AI.instance.targets[onlineIndex]);
        }
        else if (AI.instance.state[onlineIndex] == 1)
        {
            controller._movement = AI.instance.MoveTowardsTarget(controller.transform, AI.instance.targets[onlineIndex]);

            if (Vector3.Distance(controller.transform.position, AI.instance.targets[onlineIndex].transform.position) < 1.5f)
            {
                // While chasing, the bot punches once it is within 1.5 units of its target.
                controller._punch = true;
            }
        }
    }

    /// <summary>
    /// Returns a random online index of a player who has a controller and is not ragdolling,
    /// excluding ignore. It returns -1 if there is none. For example, with ignore = 2 and player 0
    /// ragdolling, it picks from {1, 3}.
    /// </summary>
    public int GetRandomPlayer(int ignore = -1) //This should return online indices
    {
        List<int> playerIndices = new List<int>() { 0, 1, 2, 3 };
        // List.Remove removes the value, not the position, so -1 removes nothing.
        playerIndices.Remove(ignore);

        for (int i = 0; i < 4; i++)
        {
            if (controllers[i] != null)
            {
                if (controllers[i].ragdolling)
                {
                    playerIndices.Remove(i);
                }
            }
            else
            {
                playerIndices.Remove(i);
            }
        }

        if (playerIndices.Count == 0)
        {
            return -1;
        }

        return playerIndices[UnityEngine.Random.Range(0, playerIndices.Count)];
    }

    public List<int> CalculateScores()
    {
        //shouldn't really need this but just in case.
        return scores;
    }

    public override void UpdateGameTimeText(float time)
    {
        base.UpdateGameTimeText(Mathf.Max(0, timeLimit - time));
        gameTimerClock.fillAmount = Mathf.Clamp01(1f - (time / timeLimit));
    }

    public override void SetMusicTimescale()
    {
        AudioManager.instance.SetMusicSpeed(1 + (gameTime / timeLimit) * 0.5f);
    }

    public override void SetupPlayer(int i)
    {
        BoltConsole.Write("----------------------- Setting up player: " + i);
        base.SetupPlayer(i);

        NetworkedGooberController g = PlayerManager.instance.players[i].player.GetComponent<NetworkedGooberController>();
        // Sets an extremely long get-up delay, so a knocked-down player stays ragdolled and is
        // counted as down for the rest of the round.
        g.ragdollingGetUpDelay = 10000;
        controllers[i] = g;
    }

    public override void ProcessCollisionEnter(GameObject gameObject, Collision other, string id)
    {
        base.ProcessCollisionEnter(gameObject, other, id);

        if (!gameStarted)
        {
            return;
        }
    }

    public void PickupCollectableCallback(int playerNum)
    {
        // Awards a flat 200 points and shows a matching popup.
        AddScore(playerNum, 200);
        scoresText.CreatePopupEvent(200, playerNum);
    }

    public override void ProcessTriggerEnter(GameObject caller, Collider other, string id)
    {
        base.ProcessTriggerEnter(caller, other, id);

        // Only the server reacts, and only when a "Ghost" trigger touches an object whose root has
        // a NetworkedGooberController.
        if (BoltNetwork.isServer && id == "Ghost" && other.gameObject.transform.root.gameObject.GetComponent<NetworkedGooberController>() != null)
        {
            int playerNum = other.gameObject.transform.root.gameObject.GetComponent<NetworkedGooberController>().onlineIndex;

            var b = caller.GetComponent<BoltEntity>();
            // When the ghost is an attached entity carrying a token, the ghost owner's online
            // index is broadcast in a BubbleBumper_Pickup event.
            if (b != null && b.isAttached && b.attachToken != null)
            {
                DLog.Log((caller.GetComponent<BoltEntity>().attachToken as CharacterCustomization).onlineIndex.ToString());

                BubbleBumper_Pickup bbp = BubbleBumper_Pickup.Create();
                bbp.onlineIndex = (caller.GetComponent<BoltEntity>().attachToken as CharacterCustomization).onlineIndex;
                bbp.Send();
            }

            AudioManager.instance.PlayScream(other.transform);
            // Knocks the touched player into a ragdoll with an upward impulse of 5. Because of the
            // long get-up delay set in SetupPlayer, this takes them out.
            other.gameObject.transform.root.gameObject.GetComponent<NetworkedGooberController>().EnterRagdoll(Vector3.up * 5f, false);
        }
    }
}
