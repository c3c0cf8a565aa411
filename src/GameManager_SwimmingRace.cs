/*
 * Runs a timed swim race in which the camera rig advances along x, and each player's score comes
 * from how far along and ahead of the camera they are. Update moves the camera and recomputes
 * scores from positions. It ends the game when time runs out or every player is dead, and a
 * Ragdoll trigger kills a player. The server also picks a random octopus face on a random interval
 * and broadcasts it as a Game_IntEvent, and ChangeFace sets the animator parameters for a face
 * number. RunAI makes bots swim forward, drift sideways, and jump depending on their distance from
 * the camera.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameManager_SwimmingRace : GameManagerBase
{
    public GameObject collectablePrefab;
    public Transform spawnRangeA;
    public Transform spawnRangeB;

    public float startupDelay = 4;

    public List<NetworkedGooberSwimmingController> controllers = new List<NetworkedGooberSwimmingController>{null, null, null, null};

    public float spawnTimer = 2;
    public AnimationCurve spawnTime = new AnimationCurve();

    public List<Transform> wanderTargetTransforms = new List<Transform>();

    public Animator octopusFaceAnim;
    public GameObject explosionPrefab;

    public float cameraSpeed = -10f;
    public float changeFaceTimer = 5f;
    public Vector2 changeFaceRange = new Vector2(3, 8);
    

    public override void Awake()
    {
        base.Awake();
        AudioManager.instance.sillyImpactsLimitTimer = 0.1f;
    }
    public override void Start()
    {
        base.Start();
    }

    public void ChangeFace(int toFace)
    {
        octopusFaceAnim.SetTrigger("ChangeAnim");
        octopusFaceAnim.SetInteger("Anim", toFace);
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

        if (BoltNetwork.isServer)
        {
            changeFaceTimer -= dt;
            if (changeFaceTimer <= 0)
            {
                // With the default range, the next change comes 3 to 8 seconds later.
                changeFaceTimer = UnityEngine.Random.Range(changeFaceRange.x, changeFaceRange.y);
                // Face index 0 to 8, since the int upper bound is exclusive.
                int r  = UnityEngine.Random.Range(0, 9);
                Game_IntEvent evnt = Game_IntEvent.Create();
                evnt.intValue = r;
                evnt.Send();
            }

        }
        if (gameTime < timeLimit)
        {
            //move camera
            Vector3 camTarget = Camera.main.transform.root.position;
            // With the default cameraSpeed of -10, the camera root moves +10 units per second
            // along x.
            camTarget.x -= cameraSpeed * dt;
            Camera.main.transform.root.position = camTarget;


        }

        if (gameTime < timeLimit)
        {
            for (int i = 0; i < 4; i++)
            {
                if (controllers[i] != null && !controllers[i].dead)
                {
                    float camDiff = controllers[i].transform.position.x - Camera.main.transform.position.x;

                    if (i == 0)
                        DLog.Log("camDiff: " + camDiff);
                    // Score mixes distance along the course and lead over the camera: x = 112.5
                    // and camDiff = 5.5 give 425 + 150 = 575, then the result is clamped to 0 to
                    // 1000. Dead players keep their last score.
                    scores[i] = (int)((controllers[i].transform.position.x / 225 * 850) + (camDiff / 11 * 300));

                    if (scores[i] > 1000)
                        scores[i] = 1000;
                    if (scores[i] < 0)
                        scores[i] = 0;


                }
            }
        }

        UpdateScores();

        if (gameTime > timeLimit)
            GameOver(CalculateScores());
        if (AllDead())
            GameOver(CalculateScores());
    }

    /// <summary>
    /// Returns true when no non-null controller is alive, which includes the case where no
    /// controllers are set.
    /// </summary>
    public bool AllDead()
    {
        for(int i = 0; i < controllers.Count; i ++)
        {
            if(controllers[i] != null)
                if (controllers[i].dead == false)
                    return false;
        }
        return true;
    }

    /// <summary>
    /// Empty override without a base call, so the base behaviour is skipped in this mode.
    /// </summary>
    public override void GameDoneUpdate(float dt)
    {

    }

    public override void RunAI(GameObject ai)
    {
        base.RunAI(ai);


        float dt = Chronos.Singleton<Chronos.Timekeeper>.instance.Clock("Global Time").deltaTime;
        if (gameTime > timeLimit)
            return;
        int playerNumber = ai.GetComponent<NetworkedGooberSwimmingController>().onlineIndex;
        ControllerLogicBase cp = characters[playerNumber] != null ? characters[playerNumber].GetComponent<ControllerLogicBase>() : null;
        float difficulty = PlayerManager.instance.players[playerNumber].aiDifficulty;

        AI.instance.timers[playerNumber] -= dt;
        if (characters[playerNumber] == null)
            return;
        // Inputs are reset on each call, so a jump only happens on calls that set it below.
        cp.Reset();

        // Every 2 to 4 seconds the bot picks a side, -1 or 1, stored in the y of its AI position.
        if (AI.instance.timers[playerNumber] <= 0)
        {
            AI.instance.timers[playerNumber] = UnityEngine.Random.Range(2f, 4f);
            AI.instance.positions[playerNumber] = new Vector3(0, UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1, 0);
        }

        // The bot always swims forward along x at 0.9 while drifting sideways at 0.2 in the chosen
        // direction.
        cp._movement = new Vector3(0.9f, 0, AI.instance.positions[playerNumber].y * 0.2f);

        float dist = ai.transform.position.x - Camera.main.transform.position.x;
        float SCREEN_SIZE = 10f; 

        // The threshold is difficulty * 10 - 5: at 0.5 the bot considers jumping once it is at or
        // behind the camera's x, and at 1 already when under 5 units ahead.
        if (dist < (difficulty * SCREEN_SIZE) - (SCREEN_SIZE/2))
        {
             float r = UnityEngine.Random.value;
             // Jump chance per call is 30 percent below 0.4 difficulty and 70 percent up to 0.8;
             // at 0.8 or above the bot always jumps.
             if(difficulty < 0.8)
             {
                if(difficulty < 0.4f)
                {
                    if(r < 0.3f){
                        cp._jump = true;
                    }
                }
                else if(r < 0.7f){
                        cp._jump = true;
                    }
             }
             else
             {
                cp._jump = true;
             }
        }

    }

    public List<int> CalculateScores()
    {
        return scores;
    }

    public override void UpdateGameTimeText(float time)
    {
        base.UpdateGameTimeText(Mathf.Max(0f, timeLimit - time));
        gameTimerClock.fillAmount = Mathf.Clamp01(1f - time / timeLimit);
    }

    public override void SetMusicTimescale()
    {
        AudioManager.instance.SetMusicSpeed(1.0f + ((float)gameTime / (float)timeLimit) * 0.5f);
    }
    public void Punched(int puncher, int punchee)
    {
    }
    public override void SetupPlayer(int i)
    {
        BoltConsole.Write("----------------------- Setting up player: " + i);
        base.SetupPlayer(i);
        NetworkedGooberSwimmingController n = PlayerManager.instance.players[i].player.GetComponent<NetworkedGooberSwimmingController>();
        // Only the owning peer writes the networked state, and targetPosition is set to match so
        // both start at the spawn.
        if(n.entity.isOwner)
        {
            n.state.position = spawns[i].transform.position;
            n.targetPosition = n.state.position;
        }
        controllers[i] = n;
    }

    public void CreateExplosion(Vector3 position)
    {
        GameObject o = GameObject.Instantiate(explosionPrefab, position, Quaternion.identity);
    }

    public void PickupCollectableCallback(int playerNum)
    {
        AddScore(playerNum, 35);
        scoresText.CreatePopupEvent(35, playerNum);
    }

    public override void ProcessTriggerEnter(GameObject gameObject, Collider other, string id)
    {
        base.ProcessTriggerEnter(gameObject, other, id);

        // Runs on every peer with no server check; any player root that enters a Ragdoll trigger
        // dies.
        if (id == "Ragdoll")
        {
            NetworkedGooberSwimmingController n = other.gameObject.transform.root.GetComponent<NetworkedGooberSwimmingController>();
            if (n != null)
            {
                n.Die();
            }
        }
    }
}
