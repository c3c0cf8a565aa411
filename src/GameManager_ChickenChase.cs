/*
 * Runs a four-player round in which chickens are carried into per-player goal areas. Each frame
 * Update ticks the shared timers and sets every player's score to 200 per chicken sitting in that
 * player's goal. It ends the game when time runs out or nine chickens have been delivered in
 * total. RunAI drives one AI character per call: it picks a chicken through GetChicken or
 * GetLastChicken, sets pickup or drop flags on its ControllerLogicBase and steers toward the
 * target. Trigger callbacks set per-player doJump flags, which RunAI consumes on its next call.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameManager_ChickenChase : GameManagerBase
{
    public GameObject explosionPrefab;
    
    public Transform center;

    /// <summary>
    /// Fetched in Awake from the Chronos "Global Time" clock. Update takes all its timer deltas
    /// from it, so Update relies on Awake having run.
    /// </summary>
    private Chronos.Clock clock;
    public List<PlayerGoalArea> goals = new List<PlayerGoalArea>();
    public List<Transform> chickens = new List<Transform>();
    public List<PhysicalCharacterController> controller = new List<PhysicalCharacterController>() { null, null, null, null };

    /// <summary>
    /// Grace period counted down by Update. Until it reaches zero RunAI never requests a chicken
    /// pickup, so with 10 no AI grabs anything during the first ten seconds of global time.
    /// </summary>
    public float dontPickUpTimer = 10;
    /// <summary>
    /// Per-player cooldown indexed by onlineIndex. RunAI sets it to pickupDelay on every pickup or
    /// drop request and Update lowers it, so an AI toggles what it holds at most once per
    /// pickupDelay seconds.
    /// </summary>
    public List<float> pickupTimers = new List<float>() { 0,0,0,0 };
    public float pickupDelay = 2;

    /// <summary>
    /// One-shot jump requests per player, set by the trigger callbacks and cleared by RunAI when it
    /// turns them into a jump input.
    /// </summary>
    public List<bool> doJump = new List<bool>() { false, false, false, false };

    public override void Awake()
    {
        base.Awake();

        for (int i = 0; i < goals.Count; ++i)
        {
            // Each goal area reports newly added objects to ChickenAdded through this event.
            goals[i].objectAdded += ChickenAdded;
        }

        clock = Chronos.Singleton<Chronos.Timekeeper>.instance.Clock("Global Time");
    }

    public override void Start()
    {
        base.Start();
    }

    public void ChickenAdded(int player)
    {
        if (!PlayerManager.instance.players[player].isEnabled)
            return;
    }   

    public void CreateExplosion(Vector3 pos)
    {
        if (explosionPrefab == null)
        {
            return;
        }

        GameObject particleGO = Instantiate(explosionPrefab, pos, Quaternion.identity);
        particleGO.GetComponent<ScreenShaker>().intensity = 1f;
    }

    public override void Update()
    {
        base.Update();

        // Once the round timer passes the limit the game ends before any timer or score is updated
        // this frame.
        if (gameTime > timeLimit)
        {
            GameOver(CalculateScores());
            return;
        }

        float dt = clock.deltaTime;

        // Timers may go negative; RunAI only checks whether they are at or below zero.
        dontPickUpTimer -= dt;

        for (int i = 0; i < pickupTimers.Count; ++i)
        {
            pickupTimers[i] -= dt;
        }

        if (!gameOver)
        {
            // Scores are recomputed from goal contents rather than accumulated, so removing a
            // chicken from a goal lowers that score. For example, 3 chickens in goal 1 gives
            // scores[1] = 600. The loop reads goals[0..3], so goals must hold at least four areas.
            for (int i = 0; i < 4; ++i)
            {
                scores[i] = goals[i].objectCount * 200;
            }
        }
        
        UpdateScores();

        int combined = 0;

        for (int i = 0; i < goals.Count; ++i)
        {
            combined += goals[i].objectCount;
        }

        // With nine or more chickens in all goals combined, the round ends early.
        if (combined >= 9)
        {
            GameOver(CalculateScores());
            return;
        }
    }

    public override void RunAI(GameObject ai)
    {
        base.RunAI(ai);

        ControllerLogicBase cl = ai.GetComponent<ControllerLogicBase>();

        // Inputs are cleared before the time check, so once time is up the AI sends no input at
        // all.
        cl.Reset();

        if (gameTime > timeLimit)
        {
            return;
        }

        NetworkedGooberController p = ai.GetComponent<NetworkedGooberController>();

        // onlineIndex selects this AI's slot in doJump, pickupTimers, goals and
        // AI.instance.targets.
        int index = p.onlineIndex;

        if (doJump[index])
        {
            doJump[index] = false;
            cl._jump = true;
        }

        // A holdingObjectIndex of -1 means nothing is carried.
        if (p.holdingObjectIndex == -1)
        {
            //we're not holding an object: find one that we can get to quickly and supply it to our goal
            if (AI.instance.targets[index] == null)
            {
                AI.instance.targets[index] = GetChicken();

                if (AI.instance.targets[index]== null)
                {
                    // Fallback when every chicken is either in a goal or still has an active
                    // AvoidController timer: target one that someone is carrying.
                    AI.instance.targets[index] = GetLastChicken();
                }
            }

            
            if(AI.instance.targets[index] != null)
            {
                float ac = GetAICurve(index);

                // The value from GetAICurve acts as a per-call chance to drop the target and do
                // nothing this frame. For example, 0.3 abandons the target on roughly 30% of
                // calls.
                if (Random.value < ac)
                {
                    AI.instance.targets[index] = null;
                    return;
                }

                // A target without a HoldableObject, or one not holdable right now, is replaced
                // with a fresh pick.
                if (AI.instance.targets[index].gameObject.GetComponent<HoldableObject>() == null || !AI.instance.targets[index].gameObject.GetComponent<HoldableObject>().holdable)
                {
                    AI.instance.targets[index] = GetChicken();
                }

                float d0 = Vector3.Distance(center.transform.position, p.transform.position);
                float d1 = Vector3.Distance(goals[index].transform.position, p.transform.position);

                // A pickup is requested only if every condition holds: the AI is within 10 units
                // of the centre, within 2 of the chicken and more than 2 from its own goal; it
                // passes a 25% random roll; the grace timer has expired; and its cooldown is over.
                if (d0 < 10 && AI.instance.targets[index] != null)
                {
                    float d = Vector3.Distance(AI.instance.targets[index].transform.position, p.transform.position);

                    if (d < 2)
                    {
                        if (Random.value > 0.75f)
                        {
                            if (dontPickUpTimer <= 0)
                            {
                                if (d1 > 2)
                                {
                                    if (pickupTimers[index] <= 0)
                                    {
                                        pickupTimers[index] = pickupDelay;
                                        cl._pickupObject = true;
                                    }
                                }
                            }
                        }
                    }
                }                
            }            
        }
        else
        {
            //we are holding an object, supply this to the right goal

            float d = Vector3.Distance(goals[index].transform.position, p.transform.position);

            // Near its goal and grounded, the AI reuses the pickup input to let go of the chicken.
            // It then clears its target so the next call searches anew.
            if (d < 2)
            {
                if (p.grounded)
                {
                    //try deposit object

                    if (pickupTimers[index] <= 0)
                    {
                        pickupTimers[index] = pickupDelay;
                        cl._pickupObject = true;

                        AI.instance.targets[index] = null;
                    }
                }
            }
            else
            {
                // Further away, the goal itself becomes the steering target.
                AI.instance.targets[index] = goals[index].transform;
            }
        }

        if (AI.instance.targets[index] != null)
        {
            cl._movement = AI.instance.MoveTowardsTarget(cl.transform, AI.instance.targets[index] );
        }
    }
    
    public override void SetupPlayer(int i)
    {
        base.SetupPlayer(i);

        // Mode tuning: a one-second ragdoll recovery and a jump force scale of 770.
        NetworkedGooberController p = PlayerManager.instance.players[i].player.GetComponent<NetworkedGooberController>();

        p.ragdollingGetUpDelay = 1f;
        p.jumpForceScale = 770f;
    }

    public override void SetMusicTimescale()
    {
        // Music speeds up linearly with elapsed time, from 1x at the start to 1.5x at the limit;
        // halfway through gives 1.25x.
        AudioManager.instance.SetMusicSpeed(1f + gameTime / timeLimit * 0.5f);
    }

    /// <summary>
    /// Returns a chicken that is in no goal and whose AvoidController timer is at or below zero, or
    /// null if none qualifies. It takes the first candidate after reordering, so the pick among
    /// candidates comes from that reordering.
    /// </summary>
    public Transform GetChicken()
    {
        // The seed is the current millisecond, 0 to 999.
        chickens.Shuffle(new System.Random(System.DateTime.Now.Millisecond));

        int index = 0;

        List<GameObject> availableChickens = new List<GameObject>();

        List<GameObject> existingChickens = new List<GameObject>();
        for (int i = 0; i < goals.Count; ++i)
        {
            for (int j = 0; j < goals[i].objects.Count; ++j)
            {
                existingChickens.Add(goals[i].objects[j]);
            }
        }

        for (int i = 0; i < chickens.Count; ++i)
        {
            if (chickens[i].GetComponent<AvoidController>().timer <= 0)
            {
                availableChickens.Add(chickens[i].gameObject);
            }
        }

        // Removing goal contents keeps an AI from targeting a chicken that is already scored.
        for (int i = 0; i < existingChickens.Count; ++i)
        {
            if (availableChickens.Contains(existingChickens[i]))
            {
                availableChickens.Remove(existingChickens[i]);
            }
        }

        if (availableChickens.Count == 0)
        {
            return null;
        }

        return availableChickens[index].transform;
    }

    /// <summary>
    /// Returns the first chicken in list order whose HoldableObject has a holder, or null when
    /// nobody carries one.
    /// </summary>
    public Transform GetLastChicken()
    {
        for (int i = 0; i < chickens.Count; ++i)
        {
            if (chickens[i].GetComponent<HoldableObject>().holder != null)
            {
                return chickens[i];
            }
        }

        return null;
    }

    public override void UpdateGameTimeText(float time)
    {
        // The text counts down the remaining time and never goes below zero, while the radial fill
        // shrinks from 1 to 0. For example, 30 of 120 seconds elapsed shows 90 with a fill of
        // 0.75.
        base.UpdateGameTimeText(Mathf.Max(0.0f, timeLimit - time));
        gameTimerClock.fillAmount = Mathf.Clamp01(1 - (time / timeLimit));
    }

    /// <summary>
    /// Update already wrote the final values into scores, so this hands back that same list.
    /// </summary>
    public List<int> CalculateScores()
    {
        return scores;
    }

    /// <summary>
    /// Sets jump requests for attached characters owned by this peer inside tagged zones, and RunAI
    /// turns them into jumps. "AIJump" applies only to characters with a ControllerLogicBase that
    /// are carrying something, "AIJumpForce" to any, and "Fence" only to empty-handed ones.
    /// </summary>
    public override void ProcessTriggerStay(GameObject gameObject, Collider other, string id)
    {
        base.ProcessTriggerEnter(gameObject, other, id);

        if(id == "AIJump")
        {
            NetworkedGooberController p = other.gameObject.GetComponent<NetworkedGooberController>();
            if(p != null)
            {
                // Ownership is read only for attached entities, so only the owning peer raises the
                // flag.
                if (p.entity.isAttached)
                {
                    if(other.gameObject.GetComponent<ControllerLogicBase>() != null)
                    {
                        if (other.gameObject.GetComponent<NetworkedGooberController>().entity.isOwner)
                        {
                            if (other.gameObject.GetComponent<NetworkedGooberController>().holdingObjectIndex != -1)
                            {
                                doJump[other.gameObject.GetComponent<NetworkedGooberController>().onlineIndex] = true;

                                if(other.gameObject.GetComponent<NetworkedGooberController>().onlineIndex == 3)
                                {
                                }
                            }
                        }
                    }
                }
            }
        }

        if (id == "AIJumpForce")
        {
            NetworkedGooberController p = other.gameObject.GetComponent<NetworkedGooberController>();

            if (p != null)
            {
                if (p.entity.isAttached)
                {
                    if (p.entity.isOwner)
                    {
                        doJump[p.onlineIndex] = true;     
                    }
                }
            }
        }

        if (id == "Fence")
        {
            NetworkedGooberController p = other.gameObject.GetComponent<NetworkedGooberController>();
            if (p != null)
            {
                if (p.entity.isAttached)
                {
                    if (p.entity.isOwner)
                    {
                        if(p.holdingObjectIndex == -1)
                        {
                            doJump[p.onlineIndex] = true;
                        }
                    }
                }
            }
        }
    }
}
