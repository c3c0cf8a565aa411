/*
 * Runs a survival mode around a rotating spinner whose walls are made of blocks that can have
 * gaps. On the server, UpdateWall builds a random on/off pattern for one wall and sends it as a
 * Booksquirm_ChangeBlocks event. ReceiveBlockChange applies that pattern to the wall and clears
 * every AI target. Update drives the spinner speed from speedCurve, works out from the spinner's
 * pitch which wall comes next, and rebuilds the wall just passed. It also scores players by how
 * long they stay upright and moves downed bodies to a non-colliding layer. RunAI steers bots
 * toward a gap in the upcoming wall.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameManager_Booksquirm : GameManagerBase
{
    public GameObject sphereMarker;
    public int numPlayers;

    public BooksquirmSpinner spinner;
    /// <summary>
    /// Index of the wall the spinner will present next; Update compares it with the wall derived
    /// from the current pitch to detect a switch.
    /// </summary>
    public int nextWall;

    public bool updateAITargets;

    public override void Awake()
    {
        base.Awake();

        AudioManager.instance.sillyImpactsLimitTimer = 0.1f;
    }

    public override void Start()
    {
        base.Start();

        // Copies PlayerManager.instance.allPlayers as the player count.
        numPlayers = PlayerManager.instance.allPlayers;

        // Seeds the walls 1, 0 and 4 with patterns. Only the server sends them, because UpdateWall
        // does nothing on clients.
        UpdateWall(1);
        UpdateWall(0);
        UpdateWall(4);
    }

    /// <summary>
    /// Handler for the block-change event. It runs wherever the event arrives, so every peer shows
    /// the same pattern that the server chose.
    /// </summary>
    public void ReceiveBlockChange(Booksquirm_ChangeBlocks e)
    {
        int wallId = e.wallId;
        BooksquirmWall wall = spinner.walls[wallId];
        // The block pattern travels as a Booksquirm_BlocksToken in the event's blockEnabled field.
        // bt.blocks[i] decides whether block i is shown.
        Booksquirm_BlocksToken bt = (Booksquirm_BlocksToken)e.blockEnabled;

        // Walks the token's length, so wall.blocks needs at least that many entries.
        for (int i = 0; i < bt.blocks.Length; i++)
        {
            wall.blocks[i].gameObject.SetActive(bt.blocks[i]);
        }

        // Clears all four AI targets because the gaps may have moved. RunAI then picks a fresh gap
        // the next time it runs for each bot.
        for (int i = 0; i < 4; i++)
        {
            AI.instance.targets[i] = null;
        }
    }

    public float allDeadTimer = 2;

    /// <summary>
    /// One entry per player slot; these per-slot lists assume four slots.
    /// </summary>
    public List<float> playerDeathTimes = new List<float>() { 0, 0, 0, 0 };
    public float startupDelay = 4;

    /// <summary>
    /// Filled by SetupPlayer with each slot's NetworkedGooberController. A null entry means the
    /// slot has not been set up and is skipped by the score and death checks.
    /// </summary>
    public List<NetworkedGooberController> controllers = new List<NetworkedGooberController>() { null, null, null, null };

    /// <summary>
    /// Only the server builds and sends a pattern; on clients the call has no effect.
    /// </summary>
    public void UpdateWall(int wallId)
    {
        if (BoltNetwork.isServer)
        {
            bool[] activeBlocks = new bool[20];

            for (int i = 0; i < activeBlocks.Length; i++)
            {
                // blocksCurve maps elapsed game time to the number of blocks to knock out. For
                // example, a curve value of 3.7 truncates to 3 removals.
                int blocksToRemove = (int)blocksCurve.Evaluate(gameTime);

                for (int j = 0; j < activeBlocks.Length; j++)
                {
                    // Resets all 20 blocks to present before carving gaps.
                    activeBlocks[j] = true;
                }

                for (int j = 0; j < blocksToRemove; j++)
                {
                    // Only indices 0 to 13 can become gaps. Picks may repeat, so fewer than
                    // blocksToRemove gaps can result: with 3 removals hitting 5, 5 and 9, only
                    // blocks 5 and 9 are missing.
                    activeBlocks[UnityEngine.Random.Range(0, 14)] = false;
                }
            }



            Booksquirm_BlocksToken token = new Booksquirm_BlocksToken();
            // The token carries the bool array to every peer, where ReceiveBlockChange applies it.
            token.blocks = activeBlocks;

            Booksquirm_ChangeBlocks e = Booksquirm_ChangeBlocks.Create();
            e.wallId = wallId;
            e.blockEnabled = token;
            e.Send();
        }
    }

    /// <summary>
    /// blocksCurve sets gaps per wall over time and speedCurve sets the spinner speed scale over
    /// time. aiTargets holds one transform per block index, which RunAI looks up by gap index.
    /// </summary>
    public AnimationCurve blocksCurve = new AnimationCurve();
    public AnimationCurve speedCurve = new AnimationCurve();
    public List<Transform> aiTargets = new List<Transform>();

    public override void Update()
    {
        base.Update();

        if (!gameStarted)
        {
            if (spinner != null)
            {
                // Holds the spinner still until the round starts.
                spinner.GetComponent<ConstantRotate>().speedScale = 0;
            }
            return;
        }

        if (spinner != null)
        {
            spinner.GetComponent<ConstantRotate>().speedScale = speedCurve.Evaluate(gameTime);
        }

        if (spinner == null)
        {
            return;
        }

        // Maps the spinner's pitch to a sector index from 0 to 4. For a pitch of 0: (0 + 180 + 36)
        // % 360 = 216, 216 / 72 = 3.0, truncated to 3. For a pitch of 90: 306 / 72 = 4.25,
        // truncated to 4. The +36 offset shifts the 72-degree sector edges by half a sector.
        float curvePoint = (int)(((spinner.transform.rotation.GetPitchYawRollDeg().x + 180 + 36) % 360) / 72) ;
        // Reverses the sector order, so sector 3 gives wall 1 and sector 4 gives wall 0.
        float switchWall = (curvePoint * -1f) + 4;

        if (nextWall != switchWall)
        {
            // Rebuilds the wall that is being left behind before nextWall moves on. The freshly
            // randomised wall is therefore the one that has just been passed.
            UpdateWall(nextWall);
            nextWall = (int)switchWall;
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

                    // Score grows linearly with elapsed time while a player stays up. For example,
                    // with timeLimit 60.5 and gameTime 30, 30 / 60 * 1000 = 500. Players who are
                    // down are skipped, so they keep the score they had when they fell.
                    scores[i] = (int)(gameTime / (timeLimit - 0.5f) * 1000);
                    if (scores[i] > 1000)
                    {
                        scores[i] = 1000;
                    }
                }
            }
        }

        UpdateScores();

        if (!TransitionManager.instance.isLoadingLevel)
        {
            bool allDead = true;

            // If no controller is registered, allDead stays true and the round ends as if everyone
            // were down.
            for (int i = 0; i < PlayerManager.instance.players.Count; i++)
            {
                if (controllers[i] != null)
                {
                    if (controllers[i].ragdolling || controllers[i].dead)
                    {
                        // disabledCollisions makes the layer change happen once per player rather
                        // than every frame.
                        if (!disabledCollisions[i])
                        {
                            controllers[i].transform.SetLayersRecursively("IgnoreEverything");
                            controllers[i].ragdoll.transform.SetLayersRecursively("IgnoreEverything");

                            disabledCollisions[i] = true;
                        }

                    }
                    else
                    {
                        allDead = false;
                    }
                }
            }

            if (allDead)
            {
                GameOver(CalculateScores());

                // Counts down only while everyone is down. It first expires after its initial
                // value of 2 seconds and is then pushed out to 40.
                disableCollisionsTimer -= UnityEngine.Time.deltaTime;
                if (disableCollisionsTimer <= 0)
                {
                    disableCollisionsTimer = 40;
                    for (int i = 0; i < PlayerManager.instance.players.Count; i++)
                    {
                        if (controllers[i] != null)
                        {
                            if (controllers[i].ragdolling || controllers[i].dead)
                            {
                                controllers[i].transform.SetLayersRecursively("IgnoreEverything");
                                // Puts the ragdolls back on the Default layer, so the bodies
                                // collide with the scene again once the round has ended.
                                controllers[i].ragdoll.transform.SetLayersRecursively("Default");
                            }
                        }
                    }
                }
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
        ControllerLogicBase controller = characters[onlineIndex].GetComponent<ControllerLogicBase>();
        float difficulty = PlayerManager.instance.players[onlineIndex].aiDifficulty;

        // A target is chosen only when the bot has none. That happens at the start, after
        // ReceiveBlockChange clears targets, or after the timer below expires.
        if (AI.instance.targets[onlineIndex] == null)
        {
            List<int> targets = new List<int>();

            // Collects the indices of blocks that are switched off in the upcoming wall; these are
            // the gaps a bot can pass through.
            for (int i = 0; i < spinner.walls[nextWall].blocks.Count; i++)
            {
                if (!spinner.walls[nextWall].blocks[i].activeSelf)
                {
                    targets.Add(i);
                }
            }

            targets.Shuffle(new System.Random(System.DateTime.Now.Millisecond));
            // If there are no gaps, targets is empty and no target is chosen this frame.
            if (targets.Count > 0)
            {
                // Uses the gap's block index to look up aiTargets, so that list must be ordered to
                // match the wall's blocks.
                AI.instance.targets[onlineIndex] = aiTargets[targets[UnityEngine.Random.Range(0, targets.Count)]];
            }
        }

        AI.instance.timers[onlineIndex] -= deltaTime;
        if (AI.instance.timers[onlineIndex] <= 0)
        {
            // Sets how long the bot keeps its target before choosing again. It is 2 + [0, 3] +
            // difficulty * 5 seconds, so difficulty 0.5 gives 4.5 to 7.5 seconds.
            AI.instance.timers[onlineIndex] = 2 + UnityEngine.Random.Range(0f, 3f) + difficulty * 5f;
            AI.instance.targets[onlineIndex] = null;
        }

        if (AI.instance.targets[onlineIndex] != null)
        {
            controller._movement = AI.instance.MoveTowardsTarget(ai.transform, AI.instance.targets[onlineIndex]);
        }
    }

    public List<bool> disabledCollisions = new List<bool> { false, false, false, false };
    public float disableCollisionsTimer = 2;

    public List<int> CalculateScores()
    {
        //shouldn't really need this but just in case.
        return scores;
    }

    public override void UpdateGameTimeText(float time)
    {
        // The base class is given the remaining time. With timeLimit 60 and time 45 it shows 15,
        // and the clock fill is 0.25.
        base.UpdateGameTimeText(Mathf.Max(0, timeLimit - time));
        gameTimerClock.fillAmount = Mathf.Clamp01(1f - (time / timeLimit));
    }

    public override void SetMusicTimescale()
    {
        // Music speeds up linearly, from 1x at the start to 1.5x when gameTime reaches timeLimit.
        AudioManager.instance.SetMusicSpeed(1 + (gameTime / timeLimit) * 0.5f);
    }

    public override void SetupPlayer(int i)
    {
        base.SetupPlayer(i);

        NetworkedGooberController g = PlayerManager.instance.players[i].player.GetComponent<NetworkedGooberController>();
        // Sets a short 0.8-second get-up delay and registers the controller in its slot, so Update
        // can track that player.
        g.ragdollingGetUpDelay = 0.8f;
        controllers[i] = g;
    }

    public override void ProcessCollisionEnter(GameObject gameObject, Collision other, string id)
    {
        base.ProcessCollisionEnter(gameObject, other, id);

        if (!gameStarted)
        {
            return;
        }

        // Handles collisions tagged "Die". Only a hit by the ragdoll's "Head" object kills.
        if (id == "Die")
        {
            DLog.Log("Colliding with named object : " + other.gameObject.name);

            //We are quite safe to use targetroot because sending this message would mean we are not
            //a dummy and we are actually the owner

            if (other.gameObject.name == "Head")
            {
                // Goes from the hit body part, through the PuppetMaster at its root, to the
                // animated target root that holds the player's controller.
                NetworkedGooberController controller = other.gameObject.transform.root.GetComponent<RootMotion.Dynamics.PuppetMaster>().targetRoot.GetComponent<NetworkedGooberController>();
                // Only the entity's owner applies the death and the layer change.
                if (controller != null && controller.entity.isOwner)
                {
                    controller.Die();
                    controller.transform.SetLayersRecursively("IgnoreEverything");
                    controller.ragdoll.transform.SetLayersRecursively("IgnoreEverything");
                }
            }
        }
    }

    public override void ProcessTriggerEnter(GameObject gameObject, Collider other, string id)
    {
        base.ProcessTriggerEnter(gameObject, other, id);

        if (id == "Respawn" && other.gameObject.transform.root.gameObject.GetComponent<Character>() != null)
        {
            // A character touching the "Respawn" trigger is killed with DeathType.NONE.
            other.gameObject.transform.root.gameObject.GetComponent<Character>().character.GetComponent<PhysicalCharacterController>().Die(DeathType.NONE, 0, 0, 0);
        }

        if (id == "AIJump" && other.gameObject.transform.root.gameObject.GetComponent<Character>() != null && other.gameObject.transform.root.gameObject.GetComponent<Character>().character.GetComponent<ControllerAI>() != null)
        {
            // An AI character touching an "AIJump" trigger has its useJump flag set.
            other.gameObject.transform.root.gameObject.GetComponent<Character>().character.GetComponent<ControllerAI>().useJump = true;

        }
    }
}
