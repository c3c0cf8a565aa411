/*
 * Runs a survival round around a spinning hammer. On the server, Update keeps each standing,
 * living player's score in step with elapsed time and turns the spinner along a speed curve. Every
 * peer kills players that fall below a height limit. The round ends when time runs out or every
 * registered controller is dead. Players register in SetupPlayer, which is what fills controllers.
 * The spinner's trigger converts hammer velocity into a death force, and RunAI alternates bots
 * between wandering to preset points and chasing another player.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Bolt;
using Chronos;

public class GameManager_HotHurdles : GameManagerBase
{
    public GameObject lava;
    public float spawnCount;

	public int numPlayers;

    public List<float> playerDeathTimes = new List<float>() { 0, 0, 0, 0 };
    public List<NetworkedGooberController> controllers = new List<NetworkedGooberController>() { null, null, null, null };

    public Transform center;
    public float rangeFromCenter = 10;

    public GameObject spinner;
    public AnimationCurve rotationSpeed;
    public float hammerForceScale=5;
    public float rotationSpeedMul = 2.5f;

	// Use this for initialization
	public override void Start () {
        base.Start();
    }

    // Update is called once per frame
    public override void Update() {
        base.Update();

        float deltaTime = Timekeeper.instance.Clock("Global Time").deltaTime;

        if (gameStarted == false)
        {
            return;
        }

        // Only the server updates scores and the spinner's rotation; UpdateScores below still runs
        // on every peer.
        if (BoltNetwork.isServer)
        {
            for (int i = 0; i < 4; i++)
            {
                if (controllers[i] != null)
                {
                    if (controllers[i].ragdolling==false&&
                        controllers[i].dead == false)
                    {
                        // Scores grow with survival time, e.g. 30 s of a 60 s limit gives 500.
                        // Once a player is ragdolling or dead, their score stops changing and
                        // keeps its last value.
                        scores[i] = (int)((gameTime / timeLimit) * 1000);

                        if (scores[i] > 1000)
                        {
                            scores[i] = 1000;
                        }
                    }
                }
            }

            //rotate the hammer
            float t = Mathf.Clamp(gameTime, 0, 30);

            if (spinner != null)
            {
                // The curve is sampled at gameTime clamped to 0–30, so the speed stops changing
                // after 30 s. The product is degrees per second around local up, scaled by the
                // clock's deltaTime.
                spinner.transform.localRotation *= Quaternion.AngleAxis((rotationSpeed.Evaluate(t) * rotationSpeedMul) * deltaTime, Vector3.up);
            }
        }

        UpdateScores();

        for (int i = 0; i < 4; i++)
        {
            if (controllers[i] != null)
            {
                // A player below y = -7 has fallen off and is killed with a mostly upward random
                // force: 200–340 up and ±10 sideways.
                if (controllers[i].transform.position.y < -7)
                {
                    Vector3 random_force = new Vector3();
                    random_force.x = UnityEngine.Random.Range(-1.0f * 10, 1.0f * 10);
                    random_force.z = UnityEngine.Random.Range(-1.0f * 10, 1.0f * 10);
                    random_force.y = Random.Range(200f, 340f);
                    controllers[i].Die(random_force);
                }
            }
        }

        if(gameTime>timeLimit)
        {
            GameOver(CalculateScores());
        }

        if (AllPlayersAreDead())
        {
            GameOver(CalculateScores());
        }
    }

    //returns true if all enabled players are dead
    public bool AllPlayersAreDead()
    {
        // Unset slots are skipped, so with no controllers registered this returns true.
        for (int i = 0; i < 4; i++)
        {
            if (controllers[i] != null)
            {
                if (controllers[i].dead == false)
                {
                    return false;
                }
            }
        }

        return true;
    }

    public int GetRandomPlayer(int ignore = -1)
    {
        List<int> valid_candidates = new List<int>() { 0, 1, 2, 3 };

        // Removing an index outside 0–3, such as the default -1, changes nothing, so the pick is
        // then from all four.
        valid_candidates.Remove(ignore);

        return valid_candidates[UnityEngine.Random.Range(0, valid_candidates.Count)];
    }

    public int GetRandomAlivePlayer()
    {
        //grab all living players
        List<int> alive_list = new List<int>();

        for (int i = 0; i < 4; i++)
        {
            if (controllers[i] != null && controllers[i].dead == false)
            {
                alive_list.Add(i);
            }
        }

        // -1 signals that no registered player is alive.
        if (alive_list.Count == 0)
        {
            return -1;
        }

        return alive_list[UnityEngine.Random.Range(0, alive_list.Count)];
    }

    public override void UpdateGameTimeText(float time)
    {
        base.UpdateGameTimeText(Mathf.Max(0, timeLimit - time));

        gameTimerClock.fillAmount = Mathf.Clamp01(1 - (time / timeLimit));
    }

    public override void FixedUpdate() {

        float fixedDeltaTime = Timekeeper.instance.Clock("Global Time").fixedDeltaTime;

        if (gameStarted == false)
        {
            return;
        }

        // base.FixedUpdate runs only while the round is started and within its time limit.
        if (gameTime > timeLimit)
        {
            return;
        }

        base.FixedUpdate();
    }

    public override void RunAI(GameObject ai) {

        base.RunAI(ai);

        float deltaTime = Timekeeper.instance.Clock("Global Time").deltaTime;

        if (gameTime > timeLimit)
        {
            return;
        }

        int index = ai.GetComponent<NetworkedGooberController>().onlineIndex;
        ControllerLogicBase ctr = characters[index] != null ? characters[index].GetComponent<ControllerLogicBase>() : null;

        float difficulty = PlayerManager.instance.players[index].aiDifficulty;

        // The timer counts down even when the character is missing, before the early return below.
        AI.instance.timers[index] -= deltaTime;

        if (characters[index] == null)
        {
            return;
        }

        if (AI.instance.targets[index] != null)
        {
            if (AI.instance.state[index] == 0)
            {
                // In wander state, getting within 1 unit of the target forces the timer negative,
                // so a new target is picked in this same call.
                if (Vector3.Distance(ctr.transform.position, AI.instance.targets[index].transform.position) < 1)
                {
                    AI.instance.timers[index] = -0.1f;
                }
            }
        }

        if (AI.instance.timers[index] < 0)
        {
            // The next retarget delay scales with difficulty; difficulty 0.5 gives 0.5–1.5 s.
            AI.instance.timers[index] = Random.Range(1f, 3f) * difficulty;
            AI.instance.state[index] = 0;

            // Only bots above 0.6 difficulty may chase, and then on about 10% of retargets.
            if (difficulty > 0.6f)
            {
                if(UnityEngine.Random.value > 0.9f)
                {
                    AI.instance.state[index] = 1;
                }
            }

            switch (AI.instance.state[index])
            {
                case 0:
                    AI.instance.targets[index]=wanderTargetTransforms[Random.Range(0,wanderTargetTransforms.Count)];
                    break;
                case 1:
                    AI.instance.targets[index] = AI.instance.GetGooberTarget(index);
                    break;
            }
        }

        // If chasing found no target, fall back to wandering; wanderTargetTransforms needs at
        // least one entry or the indexing fails.
        if(AI.instance.targets[index]==null)
        {
            AI.instance.state[index] = 0;
            AI.instance.targets[index] = wanderTargetTransforms[Random.Range(0, wanderTargetTransforms.Count)];
        }

        if (AI.instance.state[index] == 0)
        {
            ctr._movement = AI.instance.MoveTowardsTarget(ctr.transform, AI.instance.targets[index]);
        }
        else if (AI.instance.state[index] == 1)
        {
            ctr._movement = AI.instance.MoveTowardsTarget(ctr.transform, AI.instance.targets[index]);
        }

        // Jumps are random each call, with probability from GetAICurve.
        if(Random.value<GetAICurve(index))
        {
            ctr._jump = true;
        }
    }

    public List<float> wanderTimers = new List<float>() { 0, 0, 0, 0 };
    public List<int> wanderTargets = new List<int>() { -1, -1, -1, -1 };
    public List<Transform> wanderTargetTransforms = new List<Transform>();


    public List<int> CalculateScores()
    {
        return scores;
    }

    public override void ProcessTriggerEnter(GameObject caller, Collider other, string id)
    {
        base.ProcessTriggerEnter(caller, other, id);

        if(id=="Hazard_Spinner")
        {
            NetworkedGooberController ngc = other.transform.root.GetComponent<NetworkedGooberController>();

            if(ngc!=null)
            {
                // Only the peer owning the hit player applies the kill, so it happens once.
                if (ngc.entity.isOwner)
                {
                    VelocityCalculator vc = caller.GetComponent<VelocityCalculator>();
                    float velocity=hammerForceScale*vc.velocityMultiplier;

                    if (ngc.ragdolling == false)
                    {
                        //silly impact sound goes off when owner of the player touches the spinner
                        AudioManager.instance.PlaySillyImpactSound(ngc.transform);

                        // The hammer's velocity is scaled by hammerForceScale ×
                        // velocityMultiplier, plus 10 upward. For example, with scale 5,
                        // multiplier 1 and velocity (2,0,1), the force is (10,10,5).
                        Vector3 force = new Vector3(vc.velocity.x * velocity, 10 + (vc.velocity.y * velocity), vc.velocity.z * velocity);

                        //kill
                        ngc.Die(force);
                    }
                }

            }
         }
    }

    public override void SetupPlayer(int i)
    {
        base.SetupPlayer(i);

        NetworkedGooberController ngc = PlayerManager.instance.players[i].player.GetComponent<NetworkedGooberController>();

        // The 9999 delays, against 1 in other modes, keep a downed player ragdolling. While
        // ragdolling, Update no longer raises their score. Registering here is what lets Update,
        // the AI and the death checks see this player.
        ngc.dissolveStartTime = 9999;
        ngc.ragdollingGetUpDelay = 9999;
        controllers[i] = ngc;
    }
}
