/*
 * Runs a four-slot tile-painting minigame in which physics bubbles claim target tiles by rolling
 * within range of them. Start numbers the tiles, raises gravity and hooks PostPhysicsStepCallback
 * into PhysicsManager. Both that callback and FixedUpdate send a tile event for each tile an owned
 * bubble is near, and both reset bubbles that fall out of the arena. ReceiveTileEvent repaints a
 * tile and records its new owner. Update rebuilds every score from tile ownership each frame and
 * ends the game after timeLimit, while FixedUpdate also marks which players count as valid
 * targets. SetupPlayer fills the controllers and networkedBubbles slot lists that all of this
 * indexes.
 */
using Bolt;
using Rewired;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager_PaintBalls : GameManagerBase
{
    public List<float> playerDeathTimes = new List<float>() { 0, 0, 0, 0 };
    public List<NetworkedBubbleControllerBehaviour> controllers = new List<NetworkedBubbleControllerBehaviour>() { null, null, null, null };
    public float forceScale = 1;
    public GameObject lava;
    public float spawnCount = 0;
    public List<Transform> itemSpawns;
    int lastSpawnPos = -1;
    public GameObject collectablePrefab;
    public GameObject collectable;
    /// <summary>
    /// Seconds since each player's last fall reset: Update adds dt, a reset sets it to 0, and
    /// FixedUpdate only marks a player as a valid target from 2 upward.
    /// </summary>
    public List<float> respawnDelay = new List<float> { 0, 0, 0, 0 };
    public List<float> dashTimer = new List<float> { 0, 0, 0, 0 };
    public List<float> splashTimers = new List<float> { 0, 0, 0, 0 };
    public GameObject explosionPrefab;
    public GameObject pickupVFX;
    /// <summary>
    /// Each entry reverts to -1 once the matching lastTouchedTimer reaches zero in Update.
    /// </summary>
    public List<int> lastTouched = new List<int> { -1, -1, -1, -1 };
    public List<float> lastTouchedTimer = new List<float> { 0, 0, 0, 0 };
    public GameObject splashVFX;
    public int numPlayers;
    public Transform center;
    public float rangeFromCenter = 10;
    /// <summary>
    /// Recomputed in every FixedUpdate during play and read by GetTargetable.
    /// </summary>
    public List<bool> validTargets = new List<bool> { false, false, false, false };
    public float screenshakeTimer = 2;
    Chronos.Clock clock;
    /// <summary>
    /// Tiles whose list position becomes their index in Start; tile events carry that index back to
    /// ReceiveTileEvent.
    /// </summary>
    public List <TargetVFX> targets = new List<TargetVFX>();
    public float targetCount;
    /// <summary>
    /// Distance below which an owned bubble claims a tile.
    /// </summary>
    public float targetRange = 3;

    public override void Start()
    {
        base.Start();

        for (int i = 0; i < targets.Count; i++)
        {
            // The index must match the list position so that targets[tileNum] in ReceiveTileEvent
            // finds the tile that was sent.
            targets[i].GetComponent<TargetVFX>().index = i;
        }

        targetCount = targets.Count;

        // Cached once; Update and FixedUpdate take their deltas from this clock.
        clock = Chronos.Singleton<Chronos.Timekeeper>.instance.Clock("Global Time");

        Physics.gravity = new Vector3(0, -50, 0);


        // PhysicsManager passes the frame number to this callback; input stays ignored until
        // Update sees the game has started.
        PhysicsManager.instance.postStepCallback = PostPhysicsStepCallback;
        PhysicsManager.instance.ignoreInput = true;
        PhysicsManager.instance.waitForPlayerInputs = PlayerManager.instance.allPlayers;
    }

    public void CreateExplosion(Vector3 pos)
    {
        if (explosionPrefab == null) return;

        GameObject boom = Instantiate(explosionPrefab, pos, Quaternion.identity);

        // Only one explosion per cooldown shakes the screen: after a shake the timer is set to 1
        // and counted down in Update, and explosions in between get intensity 0.
        if (screenshakeTimer <= 0)
        {
            boom.GetComponent<ScreenShaker>().intensity = 0.7f;
            screenshakeTimer = 1;
        }
        else
        {
            boom.GetComponent<ScreenShaker>().intensity = 0;
        }
    }

    public override void Update()
    {
        base.Update();

        if(!gameStarted)
        {
            // Before the start, bubbles are held kinematic so physics cannot move them; once play
            // begins they are released again each frame.
            for(int i = 0; i < 4; i++)
            {
                if(controllers[i] != null)
                {
                    controllers[i].r.isKinematic = true;
                }
            }

            return;
        }

        PhysicsManager.instance.ignoreInput = false;

        for (int i = 0; i < 4; i++)
        {
            if (controllers[i] != null)
            {
                controllers[i].r.isKinematic = false;
            }
        }

        float dt = clock.deltaTime;

        screenshakeTimer -= dt;

        for(int i = 0; i < splashTimers.Count; i++)
        {
            splashTimers[i] -= dt;
        }

        for (int i = 0; i < lastTouchedTimer.Count; i++)
        {
            lastTouchedTimer[i] -= dt;
            if (lastTouchedTimer[i] <= 0)
            {
                lastTouched[i] = -1;
            }
        }

        //process score
        for (int i = 0; i < 4; i++)
        {
            // Scores are rebuilt from zero every frame, so a repainted tile moves its 150 points
            // at once; seven tiles would give 1050, clamped to 1000.
            scores[i] = 0;
        }
        for (int i = 0; i < targets.Count; i++)
        {
            int owner = -1;

            owner = targets[i].owner;

            if(owner != -1)
            {
                scores[owner] += 150;

                if (scores[owner] > 1000)
                {
                    scores[owner] = 1000;
                }
            }
        }
        UpdateScores();

        for (int i = 0; i < 4; i++)
        {
            respawnDelay[i] += dt;
        }

        if (gameTime > timeLimit)
        {
            GameOver(CalculateScores());
        }
    }

    /// <summary>
    /// Removing ignore from {0,1,2,3} leaves three choices; -1 or any value outside 0–3 removes
    /// nothing and leaves four.
    /// </summary>
    public int GetRandomPlayer(int ignore = -1)
    {
        List<int> targets = new List<int>() { 0, 1, 2, 3 };

        targets.Remove(ignore);

        return targets[UnityEngine.Random.Range(0, targets.Count)];
    }
    /// <summary>
    /// The list always holds all four indices, so the count check never returns -1 and any slot can
    /// be returned.
    /// </summary>
    public int GetRandomAlivePlayer()
    {
        List<int> targets = new List<int>();

        for (int i = 0; i < 4; i++)
        {
            targets.Add(i);
        }

        if (targets.Count == 0) return -1;

        return targets[UnityEngine.Random.Range(0, targets.Count)];
    }

    public override void UpdateGameTimeText(float time)
    {
        base.UpdateGameTimeText(Mathf.Max(0, timeLimit - time));

        gameTimerClock.fillAmount = Mathf.Clamp01(1 - time / timeLimit);
    }

    public void PostPhysicsStepCallback(int frame)
    {
        for (int i = 0; i < 4; i++)
        {
            if (controllers[i] != null)
            {
                //check collision
                for (int j = 0; j < 4; j++)
                {
                    // The inner loop stops when j reaches i, so each pair is tested once with j <
                    // i and slot 0 tests no pair.
                    if (i == j) break;

                    //check bubble collisions
                    if (controllers[j] != null)
                    {
                        // Bubbles whose centres are closer than 3.55 units trigger an explosion
                        // and a metal impact sound at their midpoint.
                        if (Vector3.Distance(controllers[i].transform.position, controllers[j].transform.position) < 3.55f)
                        {
                            Vector3 explosionPos = Vector3.Lerp(controllers[i].transform.position, controllers[j].transform.position, 0.5f);

                            CreateExplosion(explosionPos);

                            AudioManager.instance.PlayMetalImpact(explosionPos);
                        }
                    }
                }

                // Only the peer that owns the bubble sends claims; every tile in range is claimed,
                // on every step while the bubble stays near it.
                if (controllers[i].entity.isOwner)
                {
                    for (int j = 0; j < targets.Count; j++)
                    {
                        float dist = Vector3.Distance(controllers[i].transform.position, targets[j].transform.position);

                        if (dist < targetRange)
                        {
                            SendTileEvent(i, targets[j].index);
                        }
                    }
                }

                //check reset
                if (controllers[i].transform.position.y < -15 )
                {
                    controllers[i].GetComponent<Rigidbody>().transform.position = spawns[i].transform.position;
                    controllers[i].GetComponent<Rigidbody>().velocity = Vector3.zero;
                    respawnDelay[i] = 0;
                    networkedBubbles[i].GetComponent<PhysicsRewindData>().proxy.SnapPosition();
                    networkedBubbles[i].GetComponent<PhysicsRewindData>().StoreFrameOverrides(frame);
                }
            }
        }
    }

    /// <summary>
    /// Broadcasts which player claimed which tile; ReceiveTileEvent applies it.
    /// </summary>
    public void SendTileEvent(int onlineIndex, int tileNum)
    {
        TileBrawl_TargetEvent brawlEvent = TileBrawl_TargetEvent.Create();
        brawlEvent.onlineIndex = onlineIndex;
        brawlEvent.tileNum = tileNum;
        brawlEvent.Send();
    }

    public void ReceiveTileEvent(int onlineIndex, int tileNum)
    {
        Renderer r = targets[tileNum].r;

        // Repainting only happens when the colour differs, so a player resting on their own tile
        // does not re-run Glow or the owner update.
        if (PlayerManager.instance.players[onlineIndex].playerColor != r.material.color)
        {
            r.material.color = PlayerManager.instance.players[onlineIndex].playerColor;

            targets[tileNum].owner = onlineIndex;

            targets[tileNum].Glow();
        }
    }

    public override void FixedUpdate()
    {
        float dt = clock.fixedDeltaTime;

        if (!gameStarted) return;

        if (gameTime > timeLimit) return;

        for (int i = 0; i < 4; i++)
        {
            // Only the owning peer turns on input sending for its bubble.
            if (networkedBubbles[i] != null && networkedBubbles[i].entity.isOwner)
            {
                networkedBubbles[i].sendInputs = true;
            }

            if (controllers[i] != null)
            {
                if (PlayerManager.instance.players[i].isEnabled)
                {
                    float dist = Vector3.Distance(center.transform.position, controllers[i].transform.position);
                    dist = Mathf.Abs(dist);

                    // A player counts as targetable when enabled, within rangeFromCenter of
                    // center, and at least 2 s past their last reset.
                    if (dist < rangeFromCenter && respawnDelay[i] >= 2)
                    {
                        validTargets[i] = true;
                    }
                    else
                    {
                        validTargets[i] = false;
                    }
                }
                else
                {
                    validTargets[i] = false;
                }
            }
        }

        for (int i = 0; i < 4; i++)
        {
            if (controllers[i] != null)
            {
                //check collision
                for (int j = 0; j < 4; j++)
                {
                    if (i == j) break;

                    //check bubble collisions
                    if (controllers[j] != null)
                    {
                        if (Vector3.Distance(controllers[i].transform.position, controllers[j].transform.position) < 3.55f)
                        {
                            Vector3 explosionPos = Vector3.Lerp(controllers[i].transform.position, controllers[j].transform.position, 0.5f);
                        }
                    }
                }

                // The same tile claims as the post-step callback, also sent only by the owning
                // peer.
                if (controllers[i].entity.isOwner)
                {
                    for(int j = 0; j < targets.Count; j++)
                    {
                        float dist = Vector3.Distance(controllers[i].transform.position, targets[j].transform.position);

                        if(dist < targetRange)
                        {
                            SendTileEvent(i, targets[j].index);
                        }
                    }
                }

                //check reset
                if (controllers[i].transform.position.y < -15)
                {
                    controllers[i].GetComponent<Rigidbody>().transform.position = spawns[i].transform.position;
                    controllers[i].GetComponent<Rigidbody>().velocity = Vector3.zero;
                    respawnDelay[i] = 0;
                }
            }
        }

        base.FixedUpdate();
    }

    /// <summary>
    /// Returns a random valid slot other than exclude, or -1 if there is none; with validTargets
    /// {T,F,T,T} and exclude 2 it returns 0 or 3.
    /// </summary>
    public int GetTargetable(int exclude)
    {
        List<int> targetable = new List<int>();

        for (int i = 0; i < validTargets.Count; i++)
        {
            if (validTargets[i] && i != exclude)
            {
                targetable.Add(i);
            }
        }

        if (targetable.Count == 0) return -1;

        return targetable[Random.Range(0, targetable.Count)];
    }

    public void ReceiveDashEvent(int i, Vector2 dir)
    {
    }

    public void SendDashEvent(int i, Vector2 dir)
    {
    }

    public override void RunFixedUpdateAI(GameObject ai)
    {
        base.RunFixedUpdateAI(ai);
        //run AI
        if (gameTime > timeLimit) return;

        ControllerPlayer cont = ai.GetComponent<ControllerPlayer>();

        NetworkedBubbleControllerBehaviour cc = ai.GetComponent<NetworkedBubbleControllerBehaviour>();

        int index = cc.onlineIndex;

        float difficulty = PlayerManager.instance.players[index].aiDifficulty;

        Vector2 dashVector = new Vector2();

        Vector3 moveVector = new Vector3();

        // Uses Unity's Time.fixedDeltaTime rather than the Chronos clock, and counts down before
        // the character null check.
        AI.instance.timers[index] -= Time.fixedDeltaTime;

        if (characters[index] == null) return;

        // Reaching within 1 unit of the current tile forces an immediate new choice below.
        if (AI.instance.targets[index] != null && AI.instance.state[index] == (int)BubbleAI.search_target)
        {
            //check state
            if (Vector3.Distance(cont.transform.position, AI.instance.targets[index].transform.position) < 1)
            {
                AI.instance.timers[index] = -0.1f;
            }
        }

        if (AI.instance.timers[index] < 0)
        {
            // The interval scales with difficulty, e.g. 1–3 s times 0.5 gives 0.5–1.5 s.
            AI.instance.timers[index] = UnityEngine.Random.Range(1.0f, 3.0f) * difficulty;

            // Because the state is set just before the switch, each decision takes the
            // search_target case and picks a random tile.
            AI.instance.state[index] = (int)BubbleAI.search_target;

            switch (AI.instance.state[index])
            {
                case (int)BubbleAI.search_target:
                    // targets must be non-empty for Random.Range to yield a valid index.
                    AI.instance.targets[index] = targets[Random.Range(0, targets.Count)].transform;
                    break;

                case (int)BubbleAI.chase_target:
                    AI.instance.targets[index] = AI.instance.GetGooberTarget(index);
                    break;
            }
        }

        if (AI.instance.targets[index] == null)
        {
            AI.instance.state[index] = (int)BubbleAI.search_target;
            AI.instance.targets[index] = targets[Random.Range(0, targets.Count)].transform;
        }

            if (AI.instance.state[index] == (int)BubbleAI.search_target)
        {
            moveVector = AI.instance.MoveTowardsTarget(cont.transform, AI.instance.targets[index]);
        }
        else if (AI.instance.state[index] == (int)BubbleAI.chase_target)
        {

        }

        // The planar move maps world x to input x and world z to input y for the 2D input of
        // ApplyLocalInputOffline.
        dashVector.x = moveVector.x;
        dashVector.y = moveVector.z;

        networkedBubbles[index].ApplyLocalInputOffline(dashVector, false);
    }

    /// <summary>
    /// Returns the live scores list that Update rebuilds each frame.
    /// </summary>
    public List<int> CalculateScores()
    {
        return scores;
    }

    public override void ProcessTriggerExit(GameObject caller, Collider other, string id)
    {
        base.ProcessTriggerExit(caller, other, id);
    }

    public override void ProcessCollisionEnter(GameObject gameObject, Collision other, string id)
    {
        base.ProcessCollisionEnter(gameObject, other, id);

        // An explosion fires only when both colliding objects report the id Bumper, placed at the
        // first contact point.
        if (id == "Bumper")
        {
            ProcessCollision colComp = other.gameObject.GetComponent<ProcessCollision>();

            if (colComp != null)
            {
                if (colComp.id == "Bumper")
                {
                    CreateExplosion(other.contacts[0].point);

                    AudioManager.instance.PlayMetalImpact(other.contacts[0].point);
                }
            }
        }
    }

    /// <summary>
    /// The same component goes into both slot lists, so the physics, input and AI code all reach
    /// player i through index i.
    /// </summary>
    public override void SetupPlayer(int i)
    {
        base.SetupPlayer(i);

        NetworkedBubbleControllerBehaviour cc = PlayerManager.instance.players[i].player.GetComponent<NetworkedBubbleControllerBehaviour>();
        controllers[i] = cc;
        networkedBubbles[i] = cc;
    }
}
