/*
 * Runs a round in which networked rolling players collide and can fall off an arena. Start hands
 * collision and fall handling to PhysicsManager through PostPhysicsStepCallback, which runs per
 * physics frame. That callback records who last touched whom, respawns anyone who drops below a
 * height, and awards or deducts points. Update keeps the rigidbodies kinematic until the game
 * starts and ages the per-player timers, while FixedUpdate marks which players bots may target.
 * RunFixedUpdateAI turns that target into an input command that is sent to all peers and applied
 * locally for the same frame.
 */
using Chronos;
using System.Collections.Generic;
using UnityEngine;
public class GameManager_RollingRacers : GameManagerBase
{
    public GameObject lava; 

    public float spawnCount = 0f;
    public List<Transform> itemSpawns;
    public GameObject collectablePrefab;
    public GameObject collectable;

    public GameObject explosionPrefab;
    public GameObject pickupVFX;
    public GameObject splashVFX;

    public List<float> playerDeathTimes = new List<float>{0.0f, 0.0f, 0.0f, 0.0f};

    public int numPlayers = 0;

    public List<NetworkedBubbleControllerBehaviour> controllers = new List<NetworkedBubbleControllerBehaviour>{null, null, null, null};
    
    public float forceScale = 1.0f;

    int lastSpawnPos = -1;

    /// <summary>
    /// Seconds since each player last respawned; it grows in Update and is reset to zero on a fall.
    /// </summary>
    public List<float> respawnDelay = new List<float>{0, 0, 0, 0};
    public List<float> dashTimer = new List<float>{0,0,0,0};
    public List<float> splashTimers = new List<float>{0,0,0,0};

    /// <summary>
    /// Player that last collided with each player, or -1; the entry lasts only while the matching
    /// lastTouchedTimer stays above zero, so a fall is credited to whoever caused it within 3
    /// seconds.
    /// </summary>
    public List<int> lastTouched = new List<int>{-1,-1,-1,-1};
    public List<float> lastTouchedTimer = new List<float>{0,0,0,0};

    public List<int> targets = new List<int>{-1,-1,-1,-1};
    public List<bool> targetable = new List<bool>{false, false, false, false};

    public float rangeFromCenter = 10f;
    public Transform center;
    Clock clock;

    /// <summary>
    /// Rebuilt each fixed step by FixedUpdate and read by GetTargetable.
    /// </summary>
    public List<bool> validTargets = new List<bool>{false, false, false, false};
    /// <summary>
    /// Cooldown that limits camera shake from explosions to at most one shaking explosion per
    /// second once the game runs.
    /// </summary>
    public float screenshakeTimer = 2;

    public override void Start()
    {
        base.Start();
        clock = Timekeeper.instance.Clock("Global Time");
        // Gravity is set well above Unity's default of -9.81.
        Physics.gravity = new Vector3(0f, -50f, 0f);
        // Collisions and falls are checked after each physics step through this callback rather
        // than in Update.
        PhysicsManager.instance.postStepCallback = PostPhysicsStepCallback;
        // Input stays ignored until Update sees the game start and clears this flag.
        PhysicsManager.instance.ignoreInput = true;
        PhysicsManager.instance.waitForPlayerInputs = PlayerManager.instance.allPlayers;
    }

    public void CreateExplosion(Vector3 pos)
    {
        if(explosionPrefab == null)
            return;
        GameObject o = GameObject.Instantiate(explosionPrefab, pos, Quaternion.identity);
        // Only the first explosion after the cooldown shakes the screen at 0.7; any others within
        // the next second get zero intensity.
        if(screenshakeTimer <= 0f)
        {
            
            o.GetComponent<ScreenShaker>().intensity = 0.7f;
            screenshakeTimer = 1f;
        }
        else
            o.GetComponent<ScreenShaker>().intensity = 0f;


    }
    public override void Update()
    {
        base.Update();

        // Until the round starts, players are kinematic, so they neither move nor get pushed.
        if (gameStarted == false)
        {
            for (int i = 0; i < 4; i++)
                if (controllers[i] != null)
                    controllers[i].r.isKinematic = true;
            return;
        }
        
        PhysicsManager.instance.ignoreInput = false;
        for (int i = 0; i < 4; i++)
            if (controllers[i] != null)
                controllers[i].r.isKinematic = false;

        float dt = clock.deltaTime;
        screenshakeTimer -= dt;

        for (int i = 0; i < splashTimers.Count; i++)
            splashTimers[i] -= dt;
        
        for (int i = 0; i < lastTouchedTimer.Count; i++)
        {
            lastTouchedTimer[i] -= dt;
            // When a touch credit expires the toucher is cleared, so a later fall gives that
            // player nothing.
            if (lastTouchedTimer[i] <= 0)
                lastTouched[i] = -1;
        }
        UpdateScores();
        for (int i = 0; i < 4; i++)
            respawnDelay[i] += dt;
        
        // GameOver is skipped while a level load is already in progress.
        if (gameTime > timeLimit && TransitionManager.instance.isLoadingLevel == false)
        {
            GameOver(CalculateScores());
        }
    }

    public int GetRandomPlayer(int ignore = -1)
    {
        List<int> ids = new List<int>{0, 1, 2, 3};
        // List.Remove with -1 removes nothing, so by default any of the four indices can be
        // returned.
        ids.Remove(ignore);
        return ids[UnityEngine.Random.Range(0, ids.Count)];
    }

    public int GetRandomAlivePlayer()
    {
        List<int> ids = new List<int>();
        for(int i = 0; i < 4; i++)
            ids.Add(i);
        if (ids.Count == 0)
            return -1;
        return ids[UnityEngine.Random.Range(0, ids.Count)];
    }

    public override void UpdateGameTimeText(float time)
    {
        base.UpdateGameTimeText(Mathf.Max(0f, timeLimit - time));
        gameTimerClock.fillAmount = Mathf.Clamp01(1f - time / timeLimit);
    }

    public void PostPhysicsStepCallback(int frame)
    {
        //collision
        for (int i = 0; i < 4; i++)
        {
            if (controllers[i] != null)
            {
                for (int j = 0; j < 4; j++)
                {
                    // Stopping at j == i tests only pairs with j < i, so each pair is checked once
                    // per step.
                    if(i == j)
                        break;
                    if (controllers[j] != null)
                        if (Vector3.Distance(controllers[i].transform.position, controllers[j].transform.position) < 3.55f)
                        {
                            Vector3 hitPos = Vector3.Lerp(controllers[i].transform.position, controllers[j].transform.position, 0.5f);
                            CreateExplosion(hitPos);
                            AudioManager.instance.PlayMetalImpact(hitPos);

                            int online1 = networkedBubbles[i].onlineIndex;
                            int online2 = networkedBubbles[j].onlineIndex;
                            // Each side of a contact is credited to the other for 3 seconds, keyed
                            // by online index.
                            lastTouched[online1] = online2;
                            lastTouched[online2] = online1;
                            lastTouchedTimer[online1] = 3f;
                            lastTouchedTimer[online2] = 3f;
                            
                        }
                }
                //check for death
                if (controllers[i].transform.position.y < -15f)
                {
                    
                    // A fall below y = -15 puts the player back at its own spawn with zero
                    // velocity and restarts its respawn delay.
                    controllers[i].GetComponent<Rigidbody>().transform.position = spawns[i].transform.position;
                    controllers[i].GetComponent<Rigidbody>().velocity = Vector3.zero;
                    respawnDelay[i] = 0;
                    // The new position is snapped and stored as an override for this frame in the
                    // rewind data.
                    networkedBubbles[i].GetComponent<PhysicsRewindData>().proxy.SnapPosition();
                    networkedBubbles[i].GetComponent<PhysicsRewindData>().StoreFrameOverrides(frame);
                    // When allPlayers is not 4, a fall only gives 100 to the last toucher; with 4,
                    // the faller loses 25 and the last toucher, if any, gains 150.
                    if(PlayerManager.instance.allPlayers != 4)
                    {
                        if (lastTouched[i] != -1)
                        {
                            // Score changes are applied locally on every peer, and the server also
                            // broadcasts a PlayerScoreEvent with the same amount.
                            AddScore(lastTouched[i], 100);
                            if (BoltNetwork.isServer)
                            {
                                PlayerScoreEvent evt4 = PlayerScoreEvent.Create();
                                evt4.onlineIndex = lastTouched[i];
                                evt4.score = 100;
                                evt4.Send();
                            }
                        }
                    }
                    else
                    {
                        AddScore(i, -25);
                        if (BoltNetwork.isServer)
                        {
                            PlayerScoreEvent evt4 = PlayerScoreEvent.Create();
                            evt4.onlineIndex = i;
                            evt4.score = -25;
                            evt4.Send();
                        }

                        if (lastTouched[i] != -1)
                        {
                            AddScore(lastTouched[i], 150);
                            if (BoltNetwork.isServer)
                            {
                                PlayerScoreEvent evt4 = PlayerScoreEvent.Create();
                                evt4.onlineIndex = lastTouched[i];
                                evt4.score = 150;
                                evt4.Send();
                            }
                        }
                    }
                }
            
            }

        }
    }

    public override void FixedUpdate()
    {
        float dt = clock.fixedDeltaTime;

        // Returning early also skips base.FixedUpdate while the game is not running or is past its
        // limit.
        if (gameStarted == false)
        {
            return;
        }
        if (gameTime > timeLimit)
            return;


            for(int i = 0; i < 4; i++)
            {
                if (networkedBubbles[i] != null)
                    if (networkedBubbles[i].entity.isOwner)
                    {
                        // Only the peer that owns a bubble entity turns on input sending for it.
                        networkedBubbles[i].sendInputs = true;
                    }

                //the पापी conditional for valid targets
                if (controllers[i] != null)
                {
                    if (PlayerManager.instance.players[i].isEnabled)
                    {
                        float distanceFromCenter = Vector3.Distance(center.transform.position, controllers[i].transform.position);
                        distanceFromCenter = Mathf.Abs(distanceFromCenter);
                        // A player is a valid target only when enabled, inside rangeFromCenter of
                        // center, and at least 2 seconds past its last respawn.
                        if (distanceFromCenter < rangeFromCenter && respawnDelay[i] >= 2f)
                            validTargets[i] = true;
                        else
                        {

                            validTargets[i] = false;
                        }
                    }
                    else validTargets[i] = false;
                }
            }

        base.FixedUpdate();
    }

    /// <summary>
    /// Picks a random valid target other than exclude, or -1 when none qualifies.
    /// </summary>
    public int GetTargetable(int exclude)
    {
        List<int> potential = new List<int>();
        for(int i = 0; i < validTargets.Count; i++)
        {
            if(validTargets[i] == true && i != exclude)
                potential.Add(i);
        }
        if(potential.Count == 0)
            return -1;
        return potential[UnityEngine.Random.Range(0, potential.Count)];
    }

    public void ReceiveDashEvent(int i, Vector2 dir)
    {
    }

    public void SendDashEvent(int i, Vector2 dir)
    {
    }

    public override void RunFixedUpdateAI(GameObject ai, int frame)
    {
        base.RunFixedUpdateAI(ai, frame);

        ControllerPlayer cp = ai.GetComponent<ControllerPlayer>();
        int playerNumber = ai.GetComponent<NetworkedBubbleControllerBehaviour>().onlineIndex;

        Vector2 moveDir = new Vector2();
        // A new target is chosen only when none is set, so a bot keeps its target transform across
        // steps.
        if (AI.instance.targets[playerNumber] == null)
        {
            int target = GetTargetable(playerNumber);
            if (target != -1)
                AI.instance.targets[playerNumber] = controllers[target].transform;
        }
        if (AI.instance.targets[playerNumber] != null)
        {
            float curveVal = GetAICurve(playerNumber);
            
            // Two independent rolls must pass, so for curveVal between 0 and 1 the bot steers with
            // probability (1 - curveVal) / 2, e.g. 0.4 at curveVal 0.2; otherwise it sends zero
            // movement.
            if(UnityEngine.Random.value >  curveVal && UnityEngine.Random.value > 0.5f)
            {
                Vector3 dir = (AI.instance.targets[playerNumber].position - ai.transform.position);
                dir = dir.normalized;
                moveDir.x = dir.x;
                // World x and z map to the input's x and y.
                moveDir.y = dir.z;
            }

            if(dashTimer[playerNumber] <= 0 && UnityEngine.Random.value > curveVal)
            {
            }

        }

        // The command goes to every peer, and is also stored as this peer's input and applied
        // locally for the same frame.
        PhysicsInputCommand evnt = PhysicsInputCommand.Create(Bolt.GlobalTargets.Everyone);
        evnt.onlineIndex = playerNumber;
        evnt.frame = frame;
        evnt.inputDir = moveDir;
        // Bots never dash.
        evnt.dash = false;
        evnt.Send();
        networkedBubbles[playerNumber].StoreLocalInput(evnt);

        networkedBubbles[playerNumber].ApplyLocalInput(evnt);


    }

    public List<int> CalculateScores()
    {
        return scores;
    }

    public override void ProcessTriggerExit(GameObject caller, Collider other, string id)
    {
        base.ProcessTriggerExit(caller, other, id);
    }
    
    public override void SetupPlayer(int i)
    {
        base.SetupPlayer(i);
        NetworkedBubbleControllerBehaviour n = PlayerManager.instance.players[i].player.GetComponent<NetworkedBubbleControllerBehaviour>();
        controllers[i] = n;
        // The same component is stored as both the controller and the networked bubble for slot i.
        networkedBubbles[i] = n;
    }
}
