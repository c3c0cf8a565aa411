/*
 * Runs a four-player underwater round, networked with Photon Bolt, in which players grab treasures
 * and bring them to their own goals. The server decides ownership: touching a treasure sends
 * Game_UnderwaterPickup, and UnderwaterPickupCallback assigns the owner. Update then destroys any
 * attached treasure within distanceThreshold of a goal and sends BubbleBumper_Pickup with that
 * goal's index. A zappy fish hit sends Game_UnderwaterStun, which destroys the victim's treasure
 * and stuns that player. RunAI switches each AI between wandering and heading home, depending on
 * whether it owns a treasure.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameManager_FishyTreasure : GameManagerBase
{
    public GameObject collectablePrefab;
    public GameObject explosionPrefab;

    public float startupDelay = 4;

    /// <summary>
    /// Four slots filled by SetupPlayer. AllDead skips null slots, and UnderwaterStunCallback
    /// indexes them by player.
    /// </summary>
    public List<NetworkedGooberSwimmingController> controllers = new List<NetworkedGooberSwimmingController>() { null,null,null,null};
    public List<UnderwaterTreasureBehaviour> treasures = new List<UnderwaterTreasureBehaviour>();
    public List<TargetVFX> goals = new List<TargetVFX>();

    /// <summary>
    /// Distance to a goal below which a treasure counts as delivered. With 1, a treasure 0.8 units
    /// from goal 2 is delivered to index 2.
    /// </summary>
    public float distanceThreshold = 1;

    public List<Transform> wanderTargets = new List<Transform>();
    /// <summary>
    /// Base interval between AI swim strokes (jump inputs), shortened by difficulty in RunAI.
    /// </summary>
    public float swimTimer = 0.4f;

    public override void Awake()
    {
        base.Awake();
        AudioManager.instance.sillyImpactsLimitTimer = 0.1f;
    }

    public override void Start()
    {
        base.Start();
        for (int i = 0; i < 4; ++i)
        {
            // -1 marks that no wander waypoint is chosen yet, so RunAI picks one on its first
            // wandering call.
            AI.instance.currentWaypoint[i] = -1;
        }
    }
    
    public void CreateExplosion(Vector3 position)
    {
        GameObject go = Instantiate(explosionPrefab, position, Quaternion.identity) as GameObject;        
    }

    public override void Update()
    {
        base.Update();

        float dt0 = Chronos.Timekeeper.instance.Clock("Global Time").deltaTime;
        startupDelay -= Chronos.Timekeeper.instance.Clock("Global Time").deltaTime;

        if (startupDelay <= 0)
        {
        }

        // Before the round starts, no treasure is delivered and no end condition is checked.
        if (!gameStarted)
        {
            return;
        }

        // Every treasure is tested against every goal. Only the server reports a delivery and
        // destroys the treasure, and only before the time limit; other peers just see the network
        // destroy. Destroyed treasures compare equal to null and are skipped.
        for (int i = 0; i < treasures.Count; ++i)
        {
            for (int j = 0; j < goals.Count; ++j)
            {
                if (treasures[i] != null)
                {
                    if (treasures[i].entity != null)
                    {
                        if (treasures[i].entity.isAttached)
                        {
                            float d = Vector3.Distance(treasures[i].transform.position, goals[j].transform.position);
                            if (d < distanceThreshold)
                            {
                                if (BoltNetwork.isServer)
                                {
                                    if (gameTime < timeLimit)
                                    {
                                        BubbleBumper_Pickup evnt2 = BubbleBumper_Pickup.Create();
                                        evnt2.onlineIndex = j;
                                        evnt2.Send();
                                        BoltNetwork.Destroy(treasures[i].entity.gameObject);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        
        UpdateScores();

        // Any of three conditions ends the round: time over, every registered swimmer dead, or no
        // treasure left.
        if (gameTime > timeLimit)
        {
            GameOver(CalculateScores());
        }

        if (AllDead())
        {
            GameOver(CalculateScores());
        }
        
        if (!TreasureLeft())
        {
            GameOver(CalculateScores());
        }
    }

    /// <summary>
    /// True as soon as any entry is non-null. An empty or fully destroyed list yields false, which
    /// ends the round in Update.
    /// </summary>
    public bool TreasureLeft()
    {
        bool val = false;
        for (int i = 0; i < treasures.Count; ++i)
        {
            if (treasures[i] != null)
            {
                val = true;
                return val;
            }
        }

        return val;
    }

    /// <summary>
    /// True when every non-null controller is dead. With no controllers registered it also returns
    /// true.
    /// </summary>
    public bool AllDead()
    {
        for (int i = 0; i < controllers.Count; ++i)
        {
            if (controllers[i] != null)
            {
                if (!controllers[i].dead)
                    return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Empty override that does not call the base version, so nothing runs here once the game is
    /// done.
    /// </summary>
    public override void GameDoneUpdate(float dt)
    {

    }

    public override void RunAI(GameObject ai)
    {
        base.RunAI(ai);

        float dt = Chronos.Timekeeper.instance.Clock("Global Time").deltaTime;

        if (gameTime > timeLimit)
        {
            return;
        }
    
        // This onlineIndex selects the AI's character, difficulty, timer, state, waypoint and
        // goal.
        int index = ai.GetComponent<NetworkedGooberSwimmingController>().onlineIndex;
        if (characters[index] == null)
        {
            return;
        }
        ControllerLogicBase cl = characters[index].GetComponent<ControllerLogicBase>();
        
        float diff = PlayerManager.instance.players[index].aiDifficulty;
        
        List<GameObject> treasuresVisible = new List<GameObject>();
        for (int i = 0; i < treasures.Count; ++i)
        {
            if (treasures[i] != null)
            {
                treasuresVisible.Add(treasures[i].gameObject);
            }
        }

        cl.Reset();

        // Stroke interval is swimTimer × 1.2 × (1 − difficulty). For example, 0.4 at difficulty
        // 0.5 gives 0.24 s, and difficulty 1 gives 0, so the AI strokes on every call.
        AI.instance.timers[index] -= dt;
        if (AI.instance.timers[index] <= 0)
        {
            AI.instance.timers[index] = swimTimer * 1.2f * (1 - diff);
            cl._jump = true;
        }


        // State 0 wanders between random wanderTargets until this AI owns a treasure; state 1
        // heads for its own goal until it no longer owns one.
        switch (AI.instance.state[index])
        {
            case 0:
                if (AI.instance.currentWaypoint[index] == -1)
                {
                    // Integer Random.Range excludes the upper bound, so the index stays valid as
                    // long as wanderTargets is non-empty.
                    AI.instance.currentWaypoint[index] = Random.Range(0, wanderTargets.Count);
                }
                else
                {
                    float d = Vector3.Distance(ai.transform.position, wanderTargets[AI.instance.currentWaypoint[index]].transform.position);

                    // Within 1 unit of the waypoint a new one is drawn, which may be the same one.
                    if (d < 1)
                    {
                        AI.instance.currentWaypoint[index] = Random.Range(0, wanderTargets.Count);
                    }
                }

                Vector3 dir = (wanderTargets[AI.instance.currentWaypoint[index]].position - ai.transform.position).normalized;
                cl._movement = new Vector3(dir.x, 0, dir.y);
                Debug.DrawRay(ai.transform.position, dir, Color.red);

                bool hasTreasure = false;
                for (int i = 0; i < treasures.Count; ++i)
                {
                    if (treasures[i] != null)
                    {
                        if (treasures[i].entity.isAttached)
                        {
                            if (treasures[i].state.hasOwner && treasures[i].state.owner == index)
                            {
                                hasTreasure = true;
                            }
                        }
                    }    
                }

                // Leaving wander resets the waypoint, so wandering later starts from a fresh
                // random pick.
                if (hasTreasure)
                {
                    AI.instance.state[index] = 1;
                    AI.instance.currentWaypoint[index] = -1;
                }
                break;
            case 1:
                Vector3 dir1 = (goals[index].transform.position - ai.transform.position).normalized;
                cl._movement = new Vector3(dir1.x, 0, dir1.y);

                DLog.Log("player: " + index + " m: " + cl._movement);

                float r1 = Random.value;
                
                Debug.DrawRay(ai.transform.position, dir1*10, Color.blue);

                bool hasTreasure1 = false;
                for (int i = 0; i < treasures.Count; ++i)
                {
                    if (treasures[i] != null)
                    {
                        if (treasures[i].entity.isAttached)
                        {
                            if (treasures[i].state.hasOwner && treasures[i].state.owner == index)
                            {
                                hasTreasure1 = true;                                
                            }
                        }
                    }
                }

                // Losing ownership sends the AI back to wandering. This happens when the treasure
                // is delivered and destroyed or when a stun destroys it.
                if (!hasTreasure1)
                {
                    AI.instance.state[index] = 0;
                }
                break;
        }
    }

    /// <summary>
    /// Scores are kept up to date through AddScore, so this returns that list as is.
    /// </summary>
    public List<int> CalculateScores()
    {

        return scores;
    }

    public override void UpdateGameTimeText(float time)
    {
        // Shows remaining time clamped at zero, and a fill from 1 down to 0. For example, 45 of 90
        // seconds elapsed shows 45 with a fill of 0.5.
        base.UpdateGameTimeText(Mathf.Max(0.0f, timeLimit - time));
        gameTimerClock.fillAmount = Mathf.Clamp01(1 - (time / timeLimit));
    }

    public override void SetMusicTimescale()
    {
        // Music tempo rises linearly from 1x to 1.5x as the timer approaches the limit.
        AudioManager.instance.SetMusicSpeed(1f + gameTime / timeLimit * 0.5f);
    }

    public void Punched(int puncher, int punchee)
    {
    }

    /// <summary>
    /// Only the owning peer writes the spawn point into the networked position and aligns
    /// targetPosition with it. Every peer records the controller for AllDead and for stun handling.
    /// </summary>
    public override void SetupPlayer(int i)
    {
        BoltConsole.Write("----------------------- Setting up player: " + i);

        base.SetupPlayer(i);

        NetworkedGooberSwimmingController p = PlayerManager.instance.players[i].player.GetComponent<NetworkedGooberSwimmingController>();

        if (p.entity.isOwner)
        {
            p.state.position = spawns[i].transform.position;
            p.targetPosition = p.state.position;
        }

        controllers[i] = p;
    }

    public void PickupCollectableCallback(int playerNum)
    {
        // A delivery is worth 200 points, shown as a popup, and that player's goal glows.
        AddScore(playerNum, 200);
        scoresText.CreatePopupEvent(200, playerNum);
        goals[playerNum].Glow();
    }

    /// <summary>
    /// Refuses while any treasure entity is not yet attached, or while this player already owns a
    /// treasure, so a player carries at most one. With no treasures at all it returns true.
    /// </summary>
    public bool PlayerCanPickup(int onlineIndex)
    {
        bool okToPickup = true;

        for (int i = 0; i < treasures.Count; ++i)
        {
            if (treasures[i] != null)
            {
                if (treasures[i].entity != null)
                {
                    if (treasures[i].entity.isAttached == false)
                    {
                        okToPickup = false;
                    }
                    else
                    {
                        if (treasures[i].state.hasOwner)
                        {
                            if (treasures[i].state.owner == onlineIndex)
                            {
                                okToPickup = false;
                            }
                        }
                    }
                }
            }
        }
        
        return okToPickup;
    }

    /// <summary>
    /// Runs wherever the event arrives, but only the server acts. It assigns the treasure if it has
    /// no owner and the requester owns none, so the server settles two players touching one
    /// treasure at once.
    /// </summary>
    public void UnderwaterPickupCallback(Game_UnderwaterPickup evnt)
    {
        if (BoltNetwork.isServer)
        {
            if (evnt.entityID != null)
            {
                UnderwaterTreasureBehaviour utb = evnt.entityID.GetComponent<UnderwaterTreasureBehaviour>();
                if (!utb.state.hasOwner && PlayerCanPickup(evnt.onlineIndex))
                {
                    utb.state.owner = evnt.onlineIndex;
                    utb.state.hasOwner = true;
                }
            }
        }
    }

    /// <summary>
    /// The server destroys the stunned player's treasure, if any. Every peer shows an explosion at
    /// that player, and only the machine where the player is local applies Stun(1).
    /// </summary>
    public void UnderwaterStunCallback(Game_UnderwaterStun evnt)
    {
        if (BoltNetwork.isServer)
        {
            BoltEntity entity = FindTreasureByOwner(evnt.onlineIndex);
            if(entity != null)
                BoltNetwork.Destroy(entity.gameObject);
        }
            
        CreateExplosion(controllers[evnt.onlineIndex].transform.position);

        if (PlayerManager.instance.players[evnt.onlineIndex].isLocal)
        {
            controllers[evnt.onlineIndex].Stun(1);
        }
    }
    
    /// <summary>
    /// Touching a treasure trigger asks the server to take that treasure. The local PlayerCanPickup
    /// check only avoids sending requests the server would refuse anyway, since it checks again.
    /// </summary>
    public override void ProcessTriggerEnter(GameObject gameObject, Collider other, string id)
    {
        base.ProcessTriggerEnter(gameObject, other, id);

        if (id == "CrownPickup")
        {
            NetworkedGooberSwimmingController p1 = other.gameObject.GetComponent<NetworkedGooberSwimmingController>();
            if (p1 != null)
            {
                BoltEntity be = gameObject.GetComponent<BoltEntity>();

                if (be != null)
                {
                    if (PlayerCanPickup(p1.onlineIndex))
                    {
                        Game_UnderwaterPickup evnt = Game_UnderwaterPickup.Create(Bolt.GlobalTargets.OnlyServer);
                        evnt.onlineIndex = p1.onlineIndex;
                        evnt.entityID = be;
                        evnt.Send();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the first treasure entity owned by the given player, or null.
    /// </summary>
    public BoltEntity FindTreasureByOwner(int onlineIndex)
    {
        for (int i = 0; i < treasures.Count; ++i)
        {
            if (treasures[i] != null)
            {
                if (treasures[i].state.hasOwner && treasures[i].state.owner == onlineIndex)
                {
                    return treasures[i].entity;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Only the peer owning the swimmer reports a "ZappyFish" hit, and only while its stunTime is
    /// below zero.
    /// </summary>
    public override void ProcessCollisionEnter(GameObject caller, Collision other, string id)
    {
        base.ProcessCollisionEnter(caller, other, id);

        if (id == "ZappyFish")
        {
            NetworkedGooberSwimmingController p2 = other.gameObject.GetComponent<NetworkedGooberSwimmingController>();

            if (p2 != null && p2.entity.isOwner)
            {
                if (p2.stunTime < 0)
                {
                    Game_UnderwaterStun evnt = Game_UnderwaterStun.Create();
                    evnt.onlineIndex = p2.onlineIndex;
                    evnt.entityID = null;
                    evnt.Send();
                }
            }
        }
    }
}
