/*
 * Runs a lap race over three checkpoints. Entering a checkpoint trigger advances a player's saved
 * checkpoint only in the order 0, 1, 2, 0. Each advance sends a BubbleBumper_Pickup event for that
 * player. Update respawns anyone who has ragdolled for over 1 s at their saved checkpoint, and the
 * Respawn trigger forces that ragdoll. Bots follow a ring of waypoints whose timer also sets their
 * top speed, and out-of-order checkpoint touches put a bot back on the matching waypoint.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Bolt;

public class GameManager_SlipperySprint : GameManagerBase
{
    public GameObject dinoPrefab;

    public List<NetworkedGooberController> controllers = new List<NetworkedGooberController>() { null, null, null, null };

    public List<int> checkpoints = new List<int>() { -1, -1, -1, -1 };
    public List<GameObject> checkpointTransforms = new List<GameObject>();

    // Use this for initialization
    public override void Awake () {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    public override void Update() {
        base.Update();

        if (gameStarted == false)
        {
            return;
        }

        if (gameTime>timeLimit)
        {
            GameOver(CalculateScores());
            return;
        }

        //calculate scores
        UpdateScores();

        for(int i=0;i<4;i++)
        {
            if(controllers[i]!=null)
            {
                // Falling over here is answered by respawning at the checkpoint. Because
                // SetupPlayer sets the get-up delay to 99, the respawn normally comes before the
                // player recovers.
                if(controllers[i].ragdollingTime>1)
                {
                    controllers[i].DoRespawn(GetRespawnPos(i));
                }
            }
        }
    }

    public Vector3 GetRespawnPos(int onlineIndex)
    {
        int checkpoint = checkpoints[onlineIndex];

        // A player who has reached no checkpoint yet starts from checkpoint 0.
        // checkpointTransforms needs entries 0–2.
        if(checkpoint==-1)
        {
            checkpoint = 0;
        }

        return checkpointTransforms[checkpoint].transform.position;
    }

    public List<Transform> aiWaypoints = new List<Transform>();

    public override void RunAI(GameObject ai)
    {
        base.RunAI(ai);

        if(gameTime>timeLimit)
        {
            return;
        }

        int index = ai.GetComponent<NetworkedGooberController>().onlineIndex;
        float difficulty = GetAICurve(index);

        ControllerPlayer clp = ai.GetComponent<ControllerPlayer>();
        // Input is cleared every call, so the bot only moves while it has a waypoint; index -1
        // leaves it idle.
        clp.Reset();

        //if this AI is stuck, or falling, move him to the closest point
        float arriveDistance = 2;
        float setWaypointDistance = 0.5f;

        if(AI.instance.currentWaypoint[index]!=-1)
        {
            //show the waypoint
            Debug.DrawRay(aiWaypoints[AI.instance.currentWaypoint[index]].position, Vector3.up, Color.red);

            //move towards that waypoint
            clp._movement = AI.instance.MoveTowardsTarget(clp.transform, aiWaypoints[AI.instance.currentWaypoint[index]].transform);

            //if we visit the waypoint, increment
            if(Vector3.Distance(aiWaypoints[AI.instance.currentWaypoint[index]].position,clp.transform.position)<arriveDistance)
            {
                AI.instance.timers[index] = 5 + (2.0f * difficulty) + ((UnityEngine.Random.value * 2) - 1); ;
                AI.instance.currentWaypoint[index]++;                
                DLog.Log("Player " + index + " incrased his waypoint to " + AI.instance.currentWaypoint[index]);

                // Waypoints wrap after index 15, so aiWaypoints needs at least 16 entries.
                if(AI.instance.currentWaypoint[index]>15)
                {
                    AI.instance.currentWaypoint[index] = 0;
                }
            }
        }

        // This overrides the bot's maxSpeed of 6 from SetupPlayer on every AI tick.
        ai.GetComponent<NetworkedGooberController>().maxSpeed = AI.instance.timers[index];
    }

    public override void SetupPlayer(int i)
    {
        base.SetupPlayer(i);

        NetworkedGooberController ngc = PlayerManager.instance.players[i].player.GetComponent<NetworkedGooberController>();

        ngc.ragdollingGetUpDelay = 1;
        controllers[i] = ngc;

        ngc.decel = 2;
        ngc.accel = 35;
        ngc.maxSpeed = 12;
        
        if(PlayerManager.instance.players[i].isAI==true)
        {
            ngc.maxSpeed = 6;
        }

        // This replaces the 1 set above, so ragdolled players stay down until Update respawns
        // them.
        ngc.ragdollingGetUpDelay = 99;
    }

    public override void SetMusicTimescale()
    {
        AudioManager.instance.SetMusicSpeed(1.0f + ((gameTime / timeLimit) * 0.5f));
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



    public override void ProcessTriggerStay(GameObject gameObject, Collider other, string id)
    {
        base.ProcessTriggerEnter(gameObject, other, id);
    }

    public override void ProcessTriggerEnter(GameObject caller, Collider other, string id)
    {
        base.ProcessTriggerEnter(caller, other, id);

        {
            // The component is looked up on the collider's own object, not the root, and only the
            // owning peer acts.
            NetworkedGooberController colliderLogic = other.gameObject.GetComponent<NetworkedGooberController>();

            if (colliderLogic == null)
            {
                return;
            }

            if(colliderLogic.entity.isOwner==false)
            {
                return;
            }

            int index = colliderLogic.onlineIndex;

            int readCheckpoint = -1;

            if (id == "Checkpoint_0")
            {
                readCheckpoint = 0;
                ReachedCheckpoint(readCheckpoint, index);
            }

            if (id == "Checkpoint_1")
            {
                readCheckpoint = 1;
                ReachedCheckpoint(readCheckpoint, index);
            }

            if (id == "Checkpoint_2")
            {
                readCheckpoint = 2;
                ReachedCheckpoint(readCheckpoint, index);
            }

            if (id == "Respawn")
            {
                NetworkedGooberController ngc = colliderLogic.gameObject.GetComponent<NetworkedGooberController>();
                // Forcing a ragdoll here leads Update to respawn the player once ragdollingTime
                // passes 1.
                ngc.EnterRagdoll(ngc.lastVelocity, false);
            }
        }
    }

    public void ReachedCheckpoint(int checkpoint, int onlineIndex)
    {
        DLog.Log("Checkpoint: "+checkpoint);
        //assign a checkpoint if we have none
        if(checkpoints[onlineIndex]==-1)
        {
            // The first checkpoint touched is accepted whatever its number, even 1 or 2.
            checkpoints[onlineIndex] = checkpoint;
        }
        else
        {
            // Touching checkpoint 0 counts only after 2, which completes a lap. For example, the
            // sequence -1→0→1→2→0 sends events on the last three touches.
            if(checkpoint==0)
            {
                if(checkpoints[onlineIndex]==2)
                {
                    checkpoints[onlineIndex] = checkpoint;
                    BubbleBumper_Pickup bp = BubbleBumper_Pickup.Create();
                    bp.onlineIndex = onlineIndex;
                    bp.Send();
                }
                else
                {
                    // A touch out of order, including the same checkpoint again, moves an AI back
                    // to waypoint 0 here. Checkpoints 1 and 2 use waypoints 5 and 9 below.
                    if(PlayerManager.instance.players[onlineIndex].isAI==true)
                    {
                        AI.instance.currentWaypoint[onlineIndex] = 0;
                        DLog.Log("setting waypoint to 0");
                    }
                }
            }

            if (checkpoint == 1)
            {
                if (checkpoints[onlineIndex] == 0)
                {
                    checkpoints[onlineIndex] = checkpoint;
                    BubbleBumper_Pickup bp = BubbleBumper_Pickup.Create();
                    bp.onlineIndex = onlineIndex;
                    bp.Send();
                }
                else
                {
                    if (PlayerManager.instance.players[onlineIndex].isAI == true)
                    {
                        AI.instance.currentWaypoint[onlineIndex] = 5;
                    }
                }
            }

            if (checkpoint == 2)
            {
                if (checkpoints[onlineIndex] == 1)
                {
                    checkpoints[onlineIndex] = checkpoint;
                    BubbleBumper_Pickup bp = BubbleBumper_Pickup.Create();
                    bp.onlineIndex = onlineIndex;
                    bp.Send();
                }
                else
                {
                    if (PlayerManager.instance.players[onlineIndex].isAI == true)
                    {
                        AI.instance.currentWaypoint[onlineIndex] = 9;
                    }
                }
            }
        }
    }

    public void PickupCollectableCallback(int playerNum)
    {
        // Each collectable is worth 150 points, which are shown as a popup for that player.
        AddScore(playerNum, 150);       
        scoresText.CreatePopupEvent(150, playerNum);
    }
}
