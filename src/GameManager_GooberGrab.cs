/*
 * Runs a collect-the-pickup minigame for four player slots on top of GameManagerBase. While the
 * game is running and under its time limit, the server counts down a spawn timer. Each time that
 * timer expires, the server network-instantiates a collectable at a random point between two
 * transforms, and the next interval is read from an animation curve at the current game time. When
 * a collectable's trigger reports a player, the server plays a sound, sends a pickup event with
 * that player's online index and network-destroys the collectable. RunAI steers each AI through
 * shared per-index arrays on the AI singleton, wandering between fixed points or sometimes chasing
 * a player to punch.
 */
using Bolt;
using Rewired;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager_GooberGrab : GameManagerBase
{
    /// <summary>
    /// One entry per player slot 0–3, filled by SetupPlayer; slots with no player stay null.
    /// </summary>
    public List<NetworkedGooberController> controllers = new List<NetworkedGooberController>() { null, null, null, null };

    public GameObject collectablePrefab;
    public Transform spawnRangeA;
    public Transform spawnRangeB;
    /// <summary>
    /// Counted down every Update by the global clock, even before gameStarted is true.
    /// </summary>
    public float startupDelay = 4;
    /// <summary>
    /// Seconds until the next server spawn; after each spawn it is reloaded from spawnTime at the
    /// current gameTime, so a curve value of 1.5 at gameTime 30 gives a 1.5 s gap.
    /// </summary>
    public float spawnTimer = 2;
    public AnimationCurve spawnTime = new AnimationCurve();
    /// <summary>
    /// RunAI picks from this list with Random.Range(0, Count), so it must hold at least one
    /// transform.
    /// </summary>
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

        // Spawning, score display and the end-of-game check all wait for gameStarted.
        if (!gameStarted) return;

        // Only the server spawns, because BoltNetwork.Instantiate replicates the entity to the
        // other peers; spawning stops once gameTime reaches timeLimit.
        if (BoltNetwork.isServer && gameTime < timeLimit)
        {
            spawnTimer -= dt;

            if (spawnTimer <= 0)
            {
                spawnTimer = spawnTime.Evaluate(gameTime);

                // Random.value lies in [0,1] and picks a point along the line from spawnRangeA to
                // spawnRangeB, e.g. 0.25 lands a quarter of the way from A.
                float rand = UnityEngine.Random.value;

                HeadRockToken token = new HeadRockToken();

                token.scale = new Vector3(1, 1, 1);

                // Integer Random.Range excludes its maximum, so onlineIndex is 0, 1, 2 or 3.
                token.onlineIndex = UnityEngine.Random.Range(0,4);

                BoltNetwork.Instantiate(collectablePrefab, token, Vector3.Lerp(spawnRangeA.position, spawnRangeB.position, rand), Quaternion.identity);
            }
        }

        UpdateScores();

        if (gameTime > timeLimit)
        {
            GameOver(CalculateScores());
        }
    }

    public override void RunAI(GameObject ai)
    {
        base.RunAI(ai);

        float dt = Chronos.Singleton<Chronos.Timekeeper>.instance.Clock("Global Time").deltaTime;

        if (gameTime > timeLimit) return;

        // The AI's online index selects its entry in characters, PlayerManager's players and the
        // AI singleton's parallel timers, state and targets arrays.
        int index = ai.GetComponent<NetworkedGooberController>().onlineIndex;

        if (characters[index] == null) return;

        ControllerLogicBase cont = characters[index].GetComponent<ControllerLogicBase>();

        float difficulty = PlayerManager.instance.players[index].aiDifficulty;

        AI.instance.timers[index] -= dt;

        // While wandering, coming within 1 unit of the target forces the timer below zero so a new
        // target is picked in this same call.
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
            // The decision interval scales with difficulty: at difficulty 0.5 the next choice
            // comes after 0.5–1.5 s.
            AI.instance.timers[index] = UnityEngine.Random.Range(1.0f, 3.0f) * difficulty;

            AI.instance.state[index] = (int)BubbleAI.search_target;

            // Only AIs above difficulty 0.6 can switch to hunting, with a 10% chance at each
            // decision.
            if (difficulty > 0.6f && UnityEngine.Random.value > 0.9f)
            {
                AI.instance.state[index] = (int)GooberAI.hunt_player;
            }

            switch (AI.instance.state[index])
            {
                case (int)BubbleAI.search_target:
                    AI.instance.targets[index] = wanderTargetTransforms[Random.Range(0, wanderTargetTransforms.Count)];
                    break;

                case (int)GooberAI.hunt_player:
                    AI.instance.targets[index] = AI.instance.GetGooberTarget(index);
                    break;
            }
        }

        // If hunting found no target, or none was ever set, the AI falls back to wandering so the
        // movement and distance code below always has a transform.
        if(AI.instance.targets[index] == null)
        {
            AI.instance.state[index] = (int)BubbleAI.search_target;
            AI.instance.targets[index] = wanderTargetTransforms[Random.Range(0, wanderTargetTransforms.Count)];
        }

        if (AI.instance.state[index] == (int)BubbleAI.search_target)
        {
            cont._movement = AI.instance.MoveTowardsTarget(cont.transform, AI.instance.targets[index]);
        }
        else if (AI.instance.state[index] == (int)GooberAI.hunt_player)
        {
            cont._movement = AI.instance.MoveTowardsTarget(cont.transform, AI.instance.targets[index]);

            // The AI punches while its target is within 1.5 units.
            if(Vector3.Distance(cont.transform.position, AI.instance.targets[index].transform.position) < 1.5f)
            {
                cont._punch = true;
            }
        }
    }

    /// <summary>
    /// Returns the inherited scores list itself, so later score changes show through the returned
    /// reference.
    /// </summary>
    public List<int> CalculateScores()
    {
        return scores;
    }

    public override void UpdateGameTimeText(float time)
    {
        // Shows time remaining, clamped at zero: with timeLimit 60 and time 75 it shows 0.
        base.UpdateGameTimeText(Mathf.Max(0, timeLimit - time));

        // The clock fill drains from 1 to 0 over the time limit, e.g. 15 s into 60 gives 0.75.
        gameTimerClock.fillAmount = Mathf.Clamp01(1 - time / timeLimit);
    }

    public override void SetMusicTimescale()
    {
        // Music speed rises linearly from 1x at the start to 1.5x when gameTime reaches timeLimit.
        AudioManager.instance.SetMusicSpeed(1 + ((gameTime / timeLimit) * 0.5f));
    }

    public void Punched(int puncher, int punchee)
    {
    }

    public override void SetupPlayer(int i)
    {
        BoltConsole.Write("----------------------- Setting up player: " + i);

        base.SetupPlayer(i);

        NetworkedGooberController cc = PlayerManager.instance.players[i].player.GetComponent<NetworkedGooberController>();

        cc.ragdollingGetUpDelay = 1.2f;

        controllers[i] = cc;
    }

    /// <summary>
    /// Each pickup is worth 35 points, and the popup shows the same amount for that player.
    /// </summary>
    public void PickupCollectableCallback(int playerNum)
    {
        AddScore(playerNum, 35);
        scoresText.CreatePopupEvent(35, playerNum);
    }

    public override void ProcessTriggerEnter(GameObject caller, Collider other, string id)
    {
        base.ProcessTriggerEnter(caller, other, id);

        if (BoltNetwork.isServer && id == "Collectable")
        {
            // The touching collider may be on a child object, so the controller is looked up on
            // its root.
            GameObject gObj = other.gameObject.transform.root.gameObject;

            NetworkedGooberController cont = gObj.gameObject.GetComponent<NetworkedGooberController>();

            if (cont != null)
            {
                int playerNum = cont.onlineIndex;

                BoltEntity ent = caller.transform.root.gameObject.GetComponent<BoltEntity>();

                // A collectable with a BoltEntity that is not attached is ignored, so no sound or
                // event fires for it.
                if (ent != null && !ent.isAttached) return;

                AudioManager.instance.PlayPickupSpecial(other.gameObject.transform);

                BubbleBumper_Pickup newEvent = BubbleBumper_Pickup.Create();

                newEvent.onlineIndex = playerNum;

                newEvent.Send();

                if (ent != null)
                {
                    if (ent.isAttached)
                    {
                        // Destroying through BoltNetwork removes the collectable on every peer, so
                        // it cannot be collected twice.
                        BoltNetwork.Destroy(caller.transform.root.gameObject);
                    }
                }
            }
        }

    }
}
