/*
 * Runs a timed round where players collect items. On the server, Update spawns collectable network
 * entities at a random point between two transforms, on a timer shaped by an animation curve. It
 * ends the game once gameTime passes timeLimit. When a player's body enters a collectable trigger,
 * the server broadcasts a BubbleBumper_Pickup event and destroys the entity, and
 * PickupCollectableCallback adds 35 points. RunAI drives bot players between wandering to preset
 * transforms and chasing another player to punch. It does this with per-player timers, states and
 * targets held in AI.instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameManager_Jumpman : GameManagerBase
{
    public GameObject collectablePrefab;
    public Transform spawnRangeA;
    public Transform spawnRangeB;

    public float startupDelay = 4;

    /// <summary>
    /// Indexed by player slot 0 to 3 and filled by SetupPlayer; slots stay null for players never
    /// set up.
    /// </summary>
    public List<NetworkedGooberController> controllers = new List<NetworkedGooberController>{null, null, null, null};

    /// <summary>
    /// Seconds until the next spawn; it counts down at half speed and is reloaded from spawnTime
    /// each time it runs out.
    /// </summary>
    public float spawnTimer = 2;
    public AnimationCurve spawnTime = new AnimationCurve();

    public List<Transform> wanderTargetTransforms = new List<Transform>();

    public override void Awake()
    {
        base.Awake();
        AudioManager.instance.sillyImpactsLimitTimer = 0.1f;
    }
    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        base.Update();
        
        float dt = Chronos.Singleton<Chronos.Timekeeper>.instance.Clock("Global Time").deltaTime;
        startupDelay -= Chronos.Singleton<Chronos.Timekeeper>.instance.Clock("Global Time").deltaTime;
        if (startupDelay <= 0)
        {

        }
        if (!gameStarted)
            return;

        // Only the server spawns, so each collectable exists once on the network; spawning stops
        // once gameTime reaches timeLimit.
        if (BoltNetwork.isServer && gameTime < timeLimit)
        {
            // The 0.5 factor halves the countdown rate: a curve value of 2 gives about 4 seconds
            // between spawns.
            spawnTimer -= dt * 0.5f;
            if (spawnTimer <= 0)
            {
                // The curve is sampled at the elapsed game time, so spawn intervals can change
                // over the course of the round.
                spawnTimer = spawnTime.Evaluate(gameTime);
                float r = UnityEngine.Random.value;
                HeadRockToken t = new HeadRockToken();
                t.scale = new Vector3(3,3,3);
                // Random.Range with ints excludes the upper bound, so the token gets a slot from 0
                // to 3.
                t.onlineIndex = UnityEngine.Random.Range(0, 4);
                // r picks a point on the straight line between the two range transforms; r = 0.25
                // lands a quarter of the way from A to B.
                BoltNetwork.Instantiate(collectablePrefab, (Bolt.IProtocolToken)t, Vector3.Lerp(spawnRangeA.position, spawnRangeB.position, r), Quaternion.identity);
            }
        }

        UpdateScores();

        if (gameTime > timeLimit)
            GameOver(CalculateScores());
    }

    public override void RunAI(GameObject ai)
    {
        base.RunAI(ai);

        
        float dt = Chronos.Singleton<Chronos.Timekeeper>.instance.Clock("Global Time").deltaTime;
        if (gameTime > timeLimit)
            return;
        int playerNumber = ai.GetComponent<NetworkedGooberController>().onlineIndex;
        ControllerLogicBase cp = characters[playerNumber] != null ? characters[playerNumber].GetComponent<ControllerLogicBase>() : null;
        float difficulty = PlayerManager.instance.players[playerNumber].aiDifficulty;

        
        // The timer is decremented before the null check on characters.
        AI.instance.timers[playerNumber] -= dt;
        if (characters[playerNumber] == null)
            return;
        // In wander state, coming within 1 unit of the target forces the timer negative, so the
        // check below picks a new target in this same call.
        if (AI.instance.targets[playerNumber] != null && AI.instance.state[playerNumber] == 0)
        {
            if (Vector3.Distance(cp.transform.position, AI.instance.targets[playerNumber].transform.position) < 1f)
            {
                AI.instance.timers[playerNumber] = -1*0.1f;
            }
        }

        if (AI.instance.timers[playerNumber] < 0f)
        {
            // The hold time scales with difficulty: at 0.5 it is 0.5 to 1.5 seconds, so lower
            // difficulty means more frequent retargeting.
            AI.instance.timers[playerNumber] = UnityEngine.Random.Range(1f, 3f) * difficulty;
            AI.instance.state[playerNumber] = 0;
            // Only bots above 0.6 difficulty can chase, with roughly a 10 percent chance at each
            // retarget.
            if(difficulty > 0.6f && UnityEngine.Random.value > 0.9f)
            {
                AI.instance.state[playerNumber] = 1;
            }
            switch(AI.instance.state[playerNumber])
            {
                //wander
                case 0:
                    AI.instance.targets[playerNumber] = wanderTargetTransforms[ UnityEngine.Random.Range(0, wanderTargetTransforms.Count)];
                    break;

                case 1:
                    AI.instance.targets[playerNumber] = AI.instance.GetGooberTarget(playerNumber);
                    break;

            }
            
        }
        // If no target was set, falling back to a wander point keeps the movement code below from
        // reading a null target.
        if (AI.instance.targets[playerNumber] == null)
        {
            AI.instance.state[playerNumber] = 0;
            AI.instance.targets[playerNumber] = wanderTargetTransforms[ UnityEngine.Random.Range(0, wanderTargetTransforms.Count)];
        }
                
        if (AI.instance.state[playerNumber] == 0)
        {
            cp._movement = AI.instance.MoveTowardsTarget(cp.transform, AI.instance.targets[playerNumber]);
        }
        else if (AI.instance.state[playerNumber] == 1)
        {
            cp._movement = AI.instance.MoveTowardsTarget(cp.transform, AI.instance.targets[playerNumber]);
            // A chasing bot presses punch whenever it is within 1.5 units of its target.
            if (Vector3.Distance(cp.transform.position, AI.instance.targets[playerNumber].transform.position) < 1.5f)
            {
                cp._punch = true;
            }
        }
    }

    /// <summary>
    /// Returns the shared scores list itself, not a copy.
    /// </summary>
    public List<int> CalculateScores()
    {
        return scores;
    }

    public override void UpdateGameTimeText(float time)
    {
        // Shows time remaining, clamped at zero; the clock fill runs from 1 down to 0, e.g. 0.5 at
        // 30 of 60 seconds.
        base.UpdateGameTimeText(Mathf.Max(0f, timeLimit - time));
        gameTimerClock.fillAmount = Mathf.Clamp01(1f - time / timeLimit);
    }

    public override void SetMusicTimescale()
    {
        // Music speeds up linearly from 1 at the start to 1.5 at the time limit, e.g. 1.25
        // halfway.
        AudioManager.instance.SetMusicSpeed(1f + ((float)gameTime / (float)timeLimit) * 0.5f);
    }
    public void Punched(int puncher, int punchee)
    {
    }
    public override void SetupPlayer(int i)
    {
        BoltConsole.Write("----------------------- Setting up player: " + i);
        base.SetupPlayer(i);
        NetworkedGooberController n = PlayerManager.instance.players[i].player.GetComponent<NetworkedGooberController>();
        n.ragdollingGetUpDelay = 1.2f;
        controllers[i] = n;
    }
    public void PickupCollectableCallback(int playerNum)
    {
        AddScore(playerNum, 35);
        scoresText.CreatePopupEvent(35, playerNum);
    }

    public override void ProcessTriggerEnter(GameObject caller, Collider other, string id)
    {
        base.ProcessTriggerEnter(caller, other, id);
        // Only the server handles pickups; other peers learn of them through the sent event.
        if (BoltNetwork.isServer && id == "Collectable")
        {
            // The collider's root must carry a player controller, so other objects touching the
            // collectable are ignored.
            if (other.gameObject.transform.root.gameObject.GetComponent<NetworkedGooberController>() != null)
            {
                int onlineIndex = other.gameObject.transform.root.gameObject.GetComponent<NetworkedGooberController>().onlineIndex;
                BoltEntity be = caller.transform.root.gameObject.GetComponent<BoltEntity>();
                // Score and destroy only attached entities so that two overlapping triggers in the same
                // frame do not count or destroy the entity twice.
                if (be != null && !be.isAttached)
                    return;
                AudioManager.instance.PlayPickupSpecial(other.gameObject.transform);
                
                BubbleBumper_Pickup evnt = BubbleBumper_Pickup.Create();
                evnt.onlineIndex = onlineIndex;
                evnt.Send();

                if(be != null && be.isAttached)
                    BoltNetwork.Destroy(caller.transform.root.gameObject);
            }
        }
    }
}
