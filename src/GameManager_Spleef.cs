/*
 * Runs a disappearing-floor survival mode: players stand on blocks that vanish when touched,
 * falling or being hit kills them, and every surviving player's score grows with elapsed time.
 * Players who are dead or ragdolling get a crosshair from which they drop heavy heads on the
 * remaining players, with a per-player cooldown counted down in Update. Collision callbacks drive
 * both the floor (blocks touched by a player or a ragdoll) and the hits (a head striking a
 * player). The game ends at the time limit or once every present player is dead. AI players wander
 * between random surviving blocks.
 */
using Bolt;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Rewired;
using System.Linq;
using Chronos;

public class GameManager_Spleef : GameManagerBase
{
    public GameObject head;
    public Vector2 headScale;
    public Image crosshairsPrefab;
    public List<UnityEngine.GameObject> crosshairs = new List<UnityEngine.GameObject>() { null, null, null, null };
    public List<bool> createdCrosshairs = new List<bool>() { false, false, false, false };
    public float timeSinceLastAiDrop = 0;

    /// <summary>
    /// Per-slot cooldown in seconds for DropHead, counted down in Update; a head can drop only once
    /// it is negative.
    /// </summary>
    public List<float> headSpawnTimers = new List<float>() { 0, 0, 0, 0 };
    public float crosshairsSpeed = 1;
    public float headHeight = -20;

    public List<GameObject> faces = new List<GameObject>() { null, null, null, null };
    public List<GameObject> crosshairsTargets = new List<GameObject>() { null, null, null, null };

    public List<NetworkedGooberController> controllers = new List<NetworkedGooberController>() {null, null, null, null};
    public List<DisappearingBlock> blocks = new List<DisappearingBlock>();
    /// <summary>
    /// Per-slot flag set while an AI is grounded and spent on its next airborne step, so the AI
    /// jumps once as it leaves the ground.
    /// </summary>
    public List<bool> jumpTimers = new List<bool>() { false, false, false, false};
    public List<float> playerDeathTimes = new List<float>() { 0, 0, 0, 0};

    public GameObject explosionPrefab;

    Clock clock;

    public override void Start()
    {
        base.Start();

        // Blocks learn their list position so ActivateTile(index) can find the same block by
        // index.
        for(int i = 0; i < blocks.Count; i++)
        {
            blocks[i].index = i;
        }

        clock = Timekeeper.instance.Clock("Global Time");
    }

    public override void Update()
    {
        base.Update();

        if (!gameStarted)
            return;

        float delta = clock.deltaTime;

        timeSinceLastAiDrop += delta;

        for (int i = 0; i < 4; i++)
        {
            headSpawnTimers[i] -= delta;
        }

        // Scores follow elapsed time rather than accumulating: with timeLimit 60.5 and gameTime 30
        // a survivor has 30 / 60 * 1000 = 500. Dead or ragdolling players are not refreshed, and
        // one who gets up jumps straight to the current value.
        if (BoltNetwork.isServer && gameTime < timeLimit)
        {
            for(int i = 0; i < 4; i++)
            {
                if(controllers[i] != null && !controllers[i].ragdolling && !controllers[i].dead)
                {
                    scores[i] = (int)((gameTime / (timeLimit - 0.5f))*1000);
                }
            }
        }

        UpdateScores();

        for(int i = 0; i < 4; i++)
        {
            if(controllers[i] != null)
            {
                // Below y = -7 a player counts as fallen and is killed with a small random
                // sideways and large upward velocity (200–340).
                if(controllers[i].transform.position.y < -7)
                {
                    Vector3 velocity = new Vector3();

                    velocity.x = UnityEngine.Random.Range(-10f, 10f);
                    velocity.z = UnityEngine.Random.Range(-10f, 10f);
                    velocity.y = UnityEngine.Random.Range(200f, 340f);

                    controllers[i].Die(velocity);
                }

                // Only the machine owning a dead or ragdolling player requests that player's
                // crosshair, once; the token carries the slot and a zero scale, and the 90°
                // rotation about X lays it flat.
                if(((controllers[i].dead || controllers[i].ragdolling) && PlayerManager.instance.players[i].isLocal) && !createdCrosshairs[i])
                {
                    createdCrosshairs[i] = true;

                    HeadRockToken headRockToken = new HeadRockToken();
                    headRockToken.onlineIndex = i;
                    headRockToken.scale = Vector3.zero;
                    BoltNetwork.Instantiate(BoltPrefabs.Crosshairs, headRockToken, Vector3.zero, Quaternion.AngleAxis(90, Vector3.right));
                }
            }
        }

        if (gameTime > timeLimit)
            GameOver(CalculateScores());

        // Checked separately from the time limit so the round ends early once everyone is out.
        if (AllPlayersAreDead())
            GameOver(CalculateScores());
    }

    /// <summary>
    /// Chooses uniformly among blocks whose components are still active and enabled, returning null
    /// once the floor is gone.
    /// </summary>
    public Transform GetRandomBlock()
    {
        List<Transform> aliveBlocks = new List<Transform>();

        for(int i = 0; i < blocks.Count; i++)
        {
            if (blocks[i].isActiveAndEnabled)
            {
                aliveBlocks.Add(blocks[i].transform);
            }
        }

        if (aliveBlocks.Count == 0)
            return null;

        return aliveBlocks[Random.Range(0, aliveBlocks.Count)];
    }

    public override void RunAI(GameObject ai)
    {
        base.RunAI(ai);

        if (gameTime > timeLimit)
            return;

        ControllerPlayer player = ai.GetComponent<ControllerPlayer>();

        int onlineIndex = ai.GetComponent<NetworkedGooberController>().onlineIndex;

        if (controllers[onlineIndex].Immobilized())
            return;

        // An empty target is refilled with a random block; then, with probability GetAICurve, it
        // is cleared for this step, so a higher curve value makes the AI idle more.
        if (AI.instance.targets[onlineIndex] == null)
        {
            AI.instance.targets[onlineIndex] = GetRandomBlock();
        }

        if (UnityEngine.Random.value < GetAICurve(onlineIndex))
            AI.instance.targets[onlineIndex] = null;

        if (AI.instance.targets[onlineIndex] != null)
        {

            Vector3 posA = controllers[onlineIndex].transform.position;
            Vector3 posB = AI.instance.targets[onlineIndex].transform.position;

            // Distance is measured on the ground plane only; within 1.5 units of the block a new
            // random target is chosen.
            posA.y = posB.y = 0;

            if (Vector3.Distance(posA, posB) < 1.5f)
            {
                AI.instance.targets[onlineIndex] = GetRandomBlock();
            }

            player._movement = AI.instance.MoveTowardsTarget(ai.transform, AI.instance.targets[onlineIndex]);

            if(controllers[onlineIndex].IsGrounded())
            {
                jumpTimers[onlineIndex] = true;
            }

            // Jumps on the first airborne step after being grounded, e.g. when walking off a block
            // edge, and not again until the AI lands.
            if(!controllers[onlineIndex].IsGrounded() && jumpTimers[onlineIndex])
            {
                player._jump = true;
                jumpTimers[onlineIndex] = false;
            }
        }
    }

    /// <summary>
    /// Spawns a head hazard under the crosshair for that slot. Requires crosshairs[onlineIndex] to
    /// hold that player's crosshair object. The scale is uniform, picked between headScale.x and
    /// headScale.y, and the start height is headHeight.
    /// </summary>
    public void DropHead(int onlineIndex)
    {
        if (headSpawnTimers[onlineIndex] >= 0)
            return;
        
        if (!BoltNetwork.isServer)
            return;

        HeadRockToken headRockToken = new HeadRockToken();
        headRockToken.onlineIndex = onlineIndex;
        float scale = Random.Range(headScale.x, headScale.y);
        headRockToken.scale = new Vector3(scale, scale, scale);

        Vector3 pos = new Vector3(crosshairs[onlineIndex].transform.position.x, headHeight, crosshairs[onlineIndex].transform.position.z);

        BoltNetwork.Instantiate(BoltPrefabs.Networked_Falling_Head_Hazard, headRockToken, pos, Quaternion.identity);

        headSpawnTimers[onlineIndex] = 2.5f;
    }

    /// <summary>
    /// Empty slots are ignored and ragdolling counts as alive, so this is true only when every
    /// present controller is dead, and also true when no controllers are set.
    /// </summary>
    public bool AllPlayersAreDead()
    {
        for(int i = 0; i < 4; i++)
        {
            if (controllers[i] != null && !controllers[i].dead)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Unlike AllPlayersAreDead, ragdolling players are excluded here; returns -1 when no candidate
    /// remains.
    /// </summary>
    public int GetRandomAlivePlayer()
    {
        List<int> alivePlayers = new List<int>();

        for(int i = 0; i < 4; i++)
        {
            if (controllers[i] != null && !controllers[i].dead && !controllers[i].ragdolling)
                alivePlayers.Add(i);
        }

        if (alivePlayers.Count == 0)
            return -1;

        return alivePlayers[UnityEngine.Random.Range(0, alivePlayers.Count)];
    }

    public override void UpdateGameTimeText(float time)
    {
        base.UpdateGameTimeText(Mathf.Max(0, timeLimit - time));

        gameTimerClock.fillAmount = Mathf.Clamp01(1 - (time / timeLimit));
    }

    public List<int> CalculateScores()
    {
        return scores;
    }

    /// <summary>
    /// Spawns the effect and plays the impact sound at the spawned object's transform.
    /// </summary>
    public void CreateExplosion(Vector3 pos)
    {
        if (explosionPrefab == null)
            return;

        GameObject collision = Instantiate(explosionPrefab, pos, Quaternion.identity);

        AudioManager.instance.PlaySillyImpactSound(collision.transform);
    }

    public override void ProcessCollisionEnter(GameObject gameObject, Collision other, string id)
    {
        base.ProcessCollisionEnter(gameObject, other, id);

        if (!gameStarted)
            return;

        // A block is triggered either by a player body or by any object whose root is tagged
        // Ragdoll.
        if ((id == "Block"))
        {
            if(other.gameObject.GetComponent<NetworkedGooberController>() != null)
            {
                gameObject.GetComponent<DisappearingBlock>().Activate();
            }

            ProcessCollision p = other.gameObject.transform.root.gameObject.GetComponent<ProcessCollision>();

            if(p != null)
            {
                if(p.id == "Ragdoll")
                {
                    gameObject.GetComponent<DisappearingBlock>().Activate();
                }
            }
        }

        // Here the colliding object is tagged Ragdoll and hits a player root; the pickup event
        // goes out only on the server before the time limit, using the slot from the object's
        // SetHeadColor.
        if(id == "Ragdoll")
        {
            NetworkedGooberController ngc = other.transform.root.GetComponent<NetworkedGooberController>();
                
            if (ngc != null)
            {
                if (!ngc.ragdolling)
                {
                    int gooberID = gameObject.GetComponentInChildren<SetHeadColor>().player;

                    if(gameTime < timeLimit && BoltNetwork.isServer)
                    {
                        BubbleBumper_Pickup evnt = BubbleBumper_Pickup.Create();
                        evnt.onlineIndex = gooberID;
                        evnt.Send();
                    }

                    CreateExplosion(other.contacts[0].point);
                }

                // The victim dies with the velocity of the hitting object, whether or not it was
                // already ragdolling.
                Vector3 hitVel = gameObject.GetComponent<Rigidbody>().velocity;

                ngc.Die(new Vector3(hitVel.x, hitVel.y, hitVel.z));
            }
        }
    }

    /// <summary>
    /// Adds a fixed 200-point bonus and shows it as a popup for that player.
    /// </summary>
    public void PickupCollectableCallback(int playerNum)
    {
        AddScore(playerNum, 200);
        scoresText.CreatePopupEvent(200, playerNum);
    }

    public override void ProcessCollisionStay(GameObject gameObject, Collision other, string id)
    {
        base.ProcessCollisionStay(gameObject, other, id);

        if (!gameStarted)
            return;

        // Mirrors the enter handler but calls OnStay for continued contact, with the same two
        // trigger sources.
        if ((id == "Block"))
        {
            if(other.gameObject.GetComponent<NetworkedGooberController>() != null)
            {
                gameObject.GetComponent<DisappearingBlock>().OnStay();
            }

            ProcessCollision p = other.gameObject.transform.root.gameObject.GetComponent<ProcessCollision>();

            if(p != null)
            {
                if(p.id == "Ragdoll")
                {
                    gameObject.GetComponent<DisappearingBlock>().OnStay();
                }
            }
        }

    }

    public override void ProcessTriggerEnter(GameObject gameObject, Collider other, string id)
    {
        base.ProcessTriggerEnter(gameObject, other, id);
    }

    /// <summary>
    /// Sets a one-second get-up delay after ragdolling and turns off bouncing on other players for
    /// this mode.
    /// </summary>
    public override void SetupPlayer(int i)
    {
        base.SetupPlayer(i);

        NetworkedGooberController controller = PlayerManager.instance.players[i].player.GetComponent<NetworkedGooberController>();
        controller.ragdollingGetUpDelay = 1;

        controllers[i] = controller as NetworkedGooberController;

        controller.canBounceOnPlayer = false;
    }

    /// <summary>
    /// index is a block's list position as assigned in Start; count is passed through to the block.
    /// </summary>
    public void ActivateTile(int index, int count)
    {
        blocks[index].Activate(count);
    }
}
