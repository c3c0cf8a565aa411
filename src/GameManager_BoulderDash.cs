/*
 * Runs a rock-dodging minigame in which the server spawns networked rocks from spawnPoint on a
 * timer and removes rocks that fall off the map. Surviving players earn a score that rises with
 * elapsed game time. When a player dies, the server spawns a colored head rock for them. That
 * player, or an AI, steers the head rock sideways: FixedUpdate sends input events and
 * ReceiveInputEvent applies them. RunAI sends each living AI to the waypoint farthest from the
 * nearest rock ahead of it. Per-player lists indexed 0 to 3 (controllers, headRocks, closestRock,
 * aiTargets) are shared across these paths, and the game ends when no set-up player is alive or
 * the time limit passes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

public class GameManager_BoulderDash : GameManagerBase
{
    public GameObject headPrefab;
    public Transform spawnPoint;

    public List<GameObject> spawnablePrefabs = new List<GameObject> { };

    public float spawnCount;
    /// <summary>
    /// Half-width of the random spawn offset on each axis: a value of 3 on x gives an x offset
    /// anywhere from -3 to 3 around spawnPoint, for both rocks and head rocks.
    /// </summary>
    public Vector3 spawnRange;
    /// <summary>
    /// Uniform scale bounds for spawned rocks: x is the minimum and y the maximum.
    /// </summary>
    public Vector2 rockSizeRange;
    public AudioClip hitByRockSound;

    /// <summary>
    /// Countdown to the next rock spawn; it is reloaded from spawnTimer after each spawn.
    /// </summary>
    public float _spawnTimer;
    public GameObject explosionPrefab;

    /// <summary>
    /// Game time stored per player, rewritten on every frame the player is dead and not in ragdoll.
    /// </summary>
    public List<float> playerDeathTimes = new List<float> { 0, 0, 0, 0 };

    /// <summary>
    /// Waypoints the AI runs to when dodging; RunAI reads positions[0] directly, so this list must
    /// not be empty.
    /// </summary>
    public List<Transform> positions = new List<Transform>();
    private Chronos.Clock clock;  //Chronos clock reference. This clock will be paused during hitlag, etc.
    public List<float> changePositionTimers = new List<float> { 0, 0, 0, 0 };
    public List<GameObject> rocks = new List<GameObject>();
    /// <summary>
    /// Head rock per player slot, null until that player dies. Once the object is destroyed, the
    /// slot compares equal to null and Update spawns a replacement.
    /// </summary>
    public List<GameObject> headRocks = new List<GameObject>() { null, null, null, null };
    public float allDeadTimer = 2f;
    public float spawnTimer = 1f;
    /// <summary>
    /// Rock each AI is currently dodging, per player index; changeWaypoint marks that a new
    /// waypoint must be chosen for it.
    /// </summary>
    public List<GameObject> closestRock = new List<GameObject> { null, null, null, null };
    public List<bool> changeWaypoint = new List<bool> { false, false, false, false };

    public List<NetworkedGooberController> controllers = new List<NetworkedGooberController> { null, null, null, null };
    /// <summary>
    /// Index of the living player that a dead AI's head rock chases, or -1 when none is chosen.
    /// </summary>
    public List<int> aiTargets = new List<int> { -1, -1, -1, -1 };
    /// <summary>
    /// Multiplier on the horizontal input when it is turned into an impulse on a head rock.
    /// </summary>
    public float headControlVelocityScale = 10f;

    public override void Awake()
    {
        base.Awake();         
    }

    public override void Start()
    {
        base.Start();

        clock = Chronos.Singleton<Chronos.Timekeeper>.instance.Clock("Global Time");   //Grabbing the "global time" clock, which pauses during hitlag by default
    }

    public override void SetupPlayer(int i)
    {
        base.SetupPlayer(i);

        NetworkedGooberController controller = PlayerManager.instance.players[i].player.GetComponent<NetworkedGooberController>();
        controller.ragdollingGetUpDelay = 1.0f;
        controller.dissolveStartTime = 1000.0f;

        controller.accel = 90f;
        controller.airAccel = 22f;

        // Stored at index i so controllers lines up with the onlineIndex used by input events, AI
        // and head rocks.
        controllers[i] = controller;
    }

    /// <summary>
    /// Music speed ramps linearly from 1.0 at the start to 1.5 at the time limit; halfway through,
    /// it is 1.25.
    /// </summary>
    public override void SetMusicTimescale()
    {
        //Pitch shift the music up as we progress through the game:
        AudioManager.instance.SetMusicSpeed(1f + (gameTime / timeLimit) * 0.5f);
    }

    public override void Update()
    {
        base.Update();

        if (!gameStarted)
            return;

        float dt = clock.deltaTime; //Delta time as per the game clock

        //Kill the players that fall off the map
        for (int i = 0; i < 4; i++)
        {
            if(PlayerManager.instance.players[i].player != null)
            {
                NetworkedGooberController controller = PlayerManager.instance.players[i].player.GetComponent<NetworkedGooberController>();
                // Only the peer that owns the attached entity kills it, and the dead check stops
                // Die being called on every frame the body stays below -15.
                if(controller.entity.isAttached && controller.entity.isOwner)
                {
                    if(controller.transform.position.y < -15f)
                    {
                        if(!controller.dead) controller.Die();
                    }
                }
            }
        }

        //Remove the rocks that fall off the map
        if (BoltNetwork.isServer)
        {
            // Iterates backwards so RemoveAt does not skip the next element. Destroyed rocks are
            // removed on a later frame, once they read as null.
            for (int i = rocks.Count - 1; i >= 0; i--)
            {
                if (rocks[i] == null)
                    rocks.RemoveAt(i);
                else if (rocks[i].transform.position.y < -20f)
                {
                    BoltEntity entity = rocks[i].GetComponent<BoltEntity>();
                    if (entity.isAttached) BoltNetwork.Destroy(rocks[i]);
                } 
            }
        }

        // Head rocks and scores are managed only on the server and only while time remains, so
        // scores freeze at the limit.
        if (BoltNetwork.isServer && gameTime < timeLimit)
        {
            //Spawn head rocks for dead players
            for (int i = 0; i < 4; i++)
            {
                if (controllers[i] != null)
                {
                    if (controllers[i].dead)
                    {
                        if(headRocks[i] == null)
                        {
                            headRocks[i] = SpawnHead(i);
                        }else if(headRocks[i].transform.position.y < -20f)
                        {
                            BoltNetwork.Destroy(headRocks[i]);
                        }
                    }else
                    {
                        // A living player's score tracks elapsed time. With timeLimit 60.5,
                        // gameTime 30 gives 30/60*1000 = 500. It reaches 1000 at 60.0 and about
                        // 1008 at the limit. Dead players keep the last value written.
                        scores[i] = (int)(((gameTime) / (timeLimit - 0.5f)) * 1000f);
                    }
                }
            }
        }


        // This countdown runs on every peer, but SpawnRock returns at once on clients, so only the
        // server actually spawns rocks.
        _spawnTimer -= dt;

        // No rocks spawn until the start transition has finished.
        if (_spawnTimer <= 0 && gameStartTransitionTime <= 0f)
        {
            SpawnRock();
            _spawnTimer = spawnTimer;
        }

        if(!gameOver)
        {
            bool allplayersdead = true;
            // allplayersdead stays true unless some set-up controller is alive, so slots with no
            // controller do not block the game from ending.
            for (int i = 0; i < PlayerManager.instance.players.Count; i++)
            {
                if (controllers[i] != null)
                {
                    if (!controllers[i].dead)
                    {
                        allplayersdead = false;
                    }
                    else
                    {
                        NetworkedGooberController controller = PlayerManager.instance.players[i].player.GetComponent<NetworkedGooberController>();

                        if (!controller.lastRagdolling)
                        {
                            playerDeathTimes[i] = gameTime;
                        }
                    }
                }
            }
            if(allplayersdead)
            {
                allDeadTimer -= dt;
                GameOver(CalculateScores());
            }
        }
        
        UpdateScores();

        if (gameTime > timeLimit) //End the game when the time limit is up
        {
            GameOver(CalculateScores());
        }
    }


    /// <summary>
    /// Turns a player's horizontal stick value into an impulse on their head rock. For example, x =
    /// 0.3 with a scale of 10 adds an impulse of 3 to the right. Events with an index outside 0 to
    /// 3, or for a player with no head rock, are ignored.
    /// </summary>
    public override void ReceiveInputEvent(NInputState e)
    {
        int index = e.onlineIndex;
        if (index < 0 || index >= headRocks.Count)
            return;
        if(headRocks[index] != null)
        {
            float xAxis = e.movement.x;
            headRocks[index].GetComponent<Rigidbody>().AddForce(Vector3.right * xAxis * headControlVelocityScale, ForceMode.Impulse);
        }
    }

    /// <summary>
    /// Steers one AI. It finds the nearest rock whose z is greater than the AI's, chooses the
    /// waypoint farthest from that rock, sometimes drops the target at random, and then moves
    /// toward whatever target is set.
    /// </summary>
    public override void RunAI(GameObject g)
    {
        base.RunAI(g);

        int index = g.GetComponent<NetworkedGooberController>().onlineIndex;
        ControllerPlayer controller = g.GetComponent<ControllerPlayer>();

        if (gameTime > timeLimit) //Stop the AI when the game is over to stop movement in lobby
            return;

        float dt = clock.deltaTime; //Delta time as per the game clock
        changePositionTimers[index] -= dt;

        if (controllers[index] != null && PlayerManager.instance.players[index].isAI)
        {
            NetworkedGooberController controllerGoober = controller.GetComponent<NetworkedGooberController>();
            if (!controllerGoober.dead)
            {
                // First pass when no rock is tracked: it only records the nearest rock ahead and
                // flags a waypoint change, which is handled on a later call.
                if (closestRock[index] == null)
                {
                    float closestDistance = float.MaxValue;
                    int closestRockIndex = -1;
                    for (int i = 0; i < rocks.Count; i++)
                    {
                        if (rocks[i] == null) continue;
                        float distance = Vector3.Distance(rocks[i].transform.position, controller.gameObject.transform.position);
                        if (distance < closestDistance)
                        {
                            if (rocks[i].transform.position.z > controller.gameObject.transform.position.z)
                            {
                                closestDistance = distance;
                                closestRockIndex = i;
                            }
                        }
                    }
                    if (closestRockIndex != -1)
                    {
                        closestRock[index] = rocks[closestRockIndex];
                        changeWaypoint[index] = true;
                    }
                }
                else
                {
                    // Rescans every frame so the AI follows a closer rock as soon as one appears.
                    float closestDistance = float.MaxValue;
                    int closestRockIndex = -1;
                    for (int i = 0; i < rocks.Count; i++)
                    {
                        if (rocks[i] != null)
                        {
                            float distance = Vector3.Distance(rocks[i].transform.position, controller.gameObject.transform.position);
                            if (distance < closestDistance)
                            {
                                if (rocks[i].transform.position.z > controller.gameObject.transform.position.z)
                                {
                                    closestDistance = distance;
                                    closestRockIndex = i;
                                    // A jump is requested only when the rock that becomes the
                                    // nearest candidate is within 5 units, so rocks that are close
                                    // but not nearest do not trigger it.
                                    if (distance < 5f)
                                    {
                                        controller._jump = true;
                                    }
                                }
                            }
                        }
                    }
                    // Retargets only when the nearest rock has changed, so the waypoint is not
                    // recomputed on every frame.
                    if (closestRockIndex != -1 && closestRock[index] != rocks[closestRockIndex])
                    {
                        closestRock[index] = rocks[closestRockIndex];
                        changeWaypoint[index] = true;
                    }
                    if (closestRock[index] != null && changeWaypoint[index])
                    {
                        changeWaypoint[index] = false;
                        Vector3 normalizedVelocity = closestRock[index].GetComponent<Rigidbody>().velocity.normalized;
                        normalizedVelocity.y = 0f;
                        // The search starts from positions[0]'s distance and keeps the waypoint
                        // farthest from the rock, so the AI runs away from it.
                        float furthestDistance = Vector3.Distance(closestRock[index].transform.position, positions[0].transform.position);
                        int targetIndex = 0;
                        for (int i = 0; i < positions.Count; i++)
                        {
                            float distance = Vector3.Distance(closestRock[index].transform.position, positions[i].transform.position);
                            int direction;
                            int direction2 = 0;
                            if (closestRock[index].transform.position.x - controllerGoober.transform.position.x >= 0)
                            {
                                direction = -1;
                            }
                            else
                            {
                                direction = 1;
                            }
                            if (closestRock[index].transform.position.x - positions[i].transform.position.x >= 0)
                            {
                                direction2 = -1;
                            }
                            else
                            {
                                direction2 = 1;
                            }
                            bool goodDirection = direction2 == direction;
                            goodDirection = true;
                            if (distance > furthestDistance && goodDirection)
                            {
                                furthestDistance = distance;
                                targetIndex = i;
                            }
                        }
                        if (targetIndex != -1)
                        {
                            AI.instance.targets[index] = positions[targetIndex];
                        }
                        else
                        {
                            AI.instance.targets[index] = null;
                        }

                        //Add random possibility for AI to miss
                        float aiCurve = GetAICurve(index);
                        // Drops the target with a probability equal to the AI curve value. A curve
                        // of 0.2 means a 20% chance that the AI stands still for this rock.
                        if (Random.value <= aiCurve)
                        {                           
                            AI.instance.targets[index] = null;
                        }
                    }
                }
            }
        }

        // The target persists between calls, so the AI keeps moving toward the last chosen
        // waypoint until it changes or is cleared.
        if (AI.instance.targets[index] != null)
        {
            controller._movement = AI.instance.MoveTowardsTarget(g.transform, AI.instance.targets[index]);
        }
    }

    /// <summary>
    /// For each local player who is dead, builds an input event addressed only to the server. Human
    /// players send their left stick, and AI players send a synthetic horizontal push toward a
    /// living player. ReceiveInputEvent applies the event to that player's head rock.
    /// </summary>
    public override void FixedUpdate()
    {
        base.FixedUpdate();

        for (int i = 0; i < PlayerManager.instance.players.Count; i++)
        {
            if (PlayerManager.instance.players[i].isLocal && controllers[i] != null && controllers[i].GetComponent<NetworkedGooberController>().dead)
            {
                NInputState state = NInputState.Create(Bolt.GlobalTargets.OnlyServer);
                state.movement = new Vector2(ControllerInput.instance.GetAxis("Left Stick X", PlayerManager.instance.players[i].localPlayer), ControllerInput.instance.GetAxis("Left Stick Y", PlayerManager.instance.players[i].localPlayer));

                float xMove = 0f;

                if (PlayerManager.instance.players[i].isAI)
                {
                    // Picks a new living player to chase when none is chosen yet or the current
                    // one has died.
                    if(aiTargets[i] == -1)
                    {
                        aiTargets[i] = ChooseRandomAlivePlayer();
                    }
                    else if(controllers[aiTargets[i]].dead)
                    {
                        aiTargets[i] = ChooseRandomAlivePlayer();
                    }
                    
                    if (aiTargets[i] != -1)
                    {                        
                        if(headRocks[i] != null)
                        {
                            // Pushes toward the chased player's x position. With an AI curve of
                            // 0.2 the push becomes ±0.3 × 0.8 = ±0.24, so a higher curve gives
                            // weaker steering.
                            if(headRocks[i].transform.position.x - controllers[aiTargets[i]].transform.position.x > 0)
                            {
                                xMove = -0.3f;
                            }else
                            {
                                xMove = 0.3f;
                            }
                            xMove *= (1f - GetAICurve(i));
                        }                        
                    }
                    // For AI players this replaces the stick input read above.
                    state.movement = new Vector3(xMove, 0f, 0f);
                }

                state.onlineIndex = i;

                if (state.movement.x == 0 && state.movement.y == 0)
                    continue; //Only sent the event if the player did something, to save bandwidth

                state.Send();
            }
        }
    }

    /// <summary>
    /// Returns a uniformly random index of a living, set-up player, or -1 when none is alive. The
    /// int overload of Random.Range excludes its upper bound, so the result is always a valid list
    /// index.
    /// </summary>
    private int ChooseRandomAlivePlayer()
    {
        List<int> alivePlayers = new List<int>();
        for (int i = 0; i < controllers.Count; i++)
        {
            if (controllers[i] != null && !controllers[i].dead)
            {
                alivePlayers.Add(i);
            }                
        }
        if (alivePlayers.Count == 0)
            return -1;
        return alivePlayers[Random.Range(0, alivePlayers.Count)];
    }

    /// <summary>
    /// Server only: spawns a head rock at a random offset from spawnPoint. Its token carries the
    /// scale and the owning player's index, and the rock is tinted with that player's color.
    /// </summary>
    public GameObject SpawnHead(int player)
    {
        if (!BoltNetwork.isServer)
            return null;

        Vector3 offset = new Vector3();
        // Random.Range accepts its bounds in either order, so (x, -x) still gives a value between
        // -x and x.
        offset.x = Random.Range(spawnRange.x, -spawnRange.x);
        offset.y = Random.Range(spawnRange.y, -spawnRange.y);
        offset.z = Random.Range(spawnRange.z, -spawnRange.z);

        float size = Random.Range(rockSizeRange.x, rockSizeRange.y);

        HeadRockToken token = new HeadRockToken();
        token.scale = new Vector3(size, size, size);
        token.onlineIndex = player;

        GameObject rock = (GameObject)BoltNetwork.Instantiate(BoltPrefabs.Networked_Rock_Head, token, spawnPoint.position + offset, Quaternion.identity); ;

        rock.GetComponentInChildren<SetHeadColor>().SetColor(player);

        return rock;
    }

    /// <summary>
    /// Server only: spawns a networked rock and adds it to rocks so it can be culled and tracked by
    /// the AI.
    /// </summary>
    public void SpawnRock()
    {
        if (!BoltNetwork.isServer)
            return;

        Vector3 offset = new Vector3();
        offset.x = Random.Range(spawnRange.x, -spawnRange.x);
        offset.y = Random.Range(spawnRange.y, -spawnRange.y);
        offset.z = Random.Range(spawnRange.z, -spawnRange.z);

        //Changes the rock's size over time
        float size = Random.Range(rockSizeRange.x, rockSizeRange.y);
        float factor = gameTime / timeLimit;
        
        ObjectScaleToken token = new ObjectScaleToken();

        // Size grows from half to full as the game runs. A rolled size of 3 gives 1.5 at the
        // start, 2.25 halfway through and 3 at the time limit.
        size = (size/2f) + ((size / 2f) * factor);
        token.scale = new Vector3(size, size, size);

        GameObject rock = (GameObject)BoltNetwork.Instantiate(BoltPrefabs.Networked_Rock, token, spawnPoint.position + offset, Quaternion.identity);
        rocks.Add(rock);
    }

    /// <summary>
    /// Shows the time remaining and drains the clock fill. With timeLimit 60 and time 15, it shows
    /// 45 and a fill of 0.75.
    /// </summary>
    public override void UpdateGameTimeText(float time)
    {
        base.UpdateGameTimeText(Mathf.Max(0, timeLimit - time));
        gameTimerClock.fillAmount = Mathf.Clamp01(1f - (time / timeLimit));
    }

    /// <summary>
    /// Scores are already kept up to date in Update, so the list is returned as is.
    /// </summary>
    public List<int> CalculateScores()
    {
        return scores;
    }

    public void PickupCollectableCallback(int playerNum)
    {
        AddScore(playerNum, 200);
        scoresText.CreatePopupEvent(200, playerNum);
    }    

    /// <summary>
    /// When a rock hits a living player and the rock is a head rock, the server sends a pickup
    /// event carrying the head owner's index. Any hit on a player spawns an explosion at the first
    /// contact point and kills the player with a launch vector. A hit on anything else only shakes
    /// the screen.
    /// </summary>
    public override void ProcessCollisionEnter(GameObject gameObject, Collision other, string id)
    {       
        base.ProcessCollisionEnter(gameObject, other, id);

        NetworkedGooberController gooberController = other.gameObject.GetComponent<NetworkedGooberController>();

        if (gooberController != null)
        {
            if (gameObject.GetComponentInChildren<SetHeadColor>() != null && !other.gameObject.GetComponent<NetworkedGooberController>().dead)
            {
                int index = gameObject.GetComponentInChildren<SetHeadColor>().player;

                if (BoltNetwork.isServer)
                {
                    var e = BubbleBumper_Pickup.Create();
                    e.onlineIndex = index;
                    e.Send();
                }
            }
            CreateExplosion(other.contacts[0].point);

            // Downward launch between -150 and -100. For example, Random.value 0.4 gives -120.
            float yold = Random.value * -50f - 100f;

            other.gameObject.GetComponent<NetworkedGooberController>().Die(new Vector3(0, yold, -250));
        }
        else
        {
            ScreenShake.instance.Shake(0.2f, 1f, true);
        }
    }

    /// <summary>
    /// Creates a local, non-networked explosion and impact sound; it does nothing when no prefab is
    /// assigned.
    /// </summary>
    public void CreateExplosion(Vector3 pos)
    {
        if (explosionPrefab == null)
            return;

        GameObject g = (GameObject)Instantiate(explosionPrefab, pos, Quaternion.identity);
        AudioManager.instance.PlaySillyImpactSound(g.transform);
    }
}
