/*
 * Runs a four-player ball-possession mode: the server spawns the ball, and whichever player last
 * came within range of it holds it and earns score for every second they keep it. Possession and
 * player-to-player or player-to-ball contact are tested by distance, not physics events, both in
 * the callback run after each physics step and in FixedUpdate; the two share the per-player
 * collisionEnter flags so a takeover happens only on the first step a player enters the range.
 * Update turns held time into scores and ends the game at the time limit, while AI players steer
 * toward the ball through the same offline input path as humans.
 */
using Bolt;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Rewired;
using System.Linq;
using Chronos;

public class GameManager_Faceball : GameManagerBase
{ 
    /// <summary>
    /// Slot lists here are indexed by player slot 0–3 and are filled by SetupPlayer; a null entry
    /// means the slot has no player and is skipped everywhere.
    /// </summary>
    public GameObject ball;
    public List <NetworkedBubbleControllerBehaviour> controllers = new List<NetworkedBubbleControllerBehaviour>() {null, null, null, null};
    public float jumpForce = 10;
    public List <bool> grounded = new List <bool>() {false, false, false, false};
    public List <float> dashTimer = new List<float>() {0, 0, 0, 0};
    public float forceScale = 1.0f;
    /// <summary>
    /// Slot index of the current ball holder, or -1 before anyone has touched the ball.
    /// </summary>
    public int playerHasBall = -1;
    public float pointsPerSecond = 100;
    /// <summary>
    /// Seconds each slot has held the ball; scores are derived from these, not accumulated
    /// directly.
    /// </summary>
    public List <float> scoreTimes = new List <float>() {0, 0, 0, 0};
    /// <summary>
    /// Counts down every frame; CreateExplosion only shakes the screen when it has reached zero,
    /// limiting shakes to about one per second.
    /// </summary>
    public float screenshakeTimer = 1.0f;
    public float faceballCollisionRange = 4.0f;
    /// <summary>
    /// True while a player is still inside faceballCollisionRange, so possession changes only on
    /// entry rather than every step.
    /// </summary>
    public List<bool> collisionEnter = new List<bool>() { false, false, false, false };

    public GameObject explosionPrefab;

    Clock clock;

    public override void Start()
    {
        base.Start();

        // Only the server spawns the networked ball; Bolt replicates it to clients.
        if (BoltNetwork.isServer)
        {
            Vector3 pos = new Vector3(0, 1.24f, -13.75f);
            ball = BoltNetwork.Instantiate(BoltPrefabs.Faceball_Ball, pos, Quaternion.identity) as GameObject;
            faceball = ball.gameObject.GetComponent<FaceballBehaviour>();
        }

        Physics.gravity = new Vector3(0, -50, 0);
        // PostPhysicsStepCallback runs after every physics step from here on, so the distance
        // checks below also cover resimulated frames.
        PhysicsManager.instance.postStepCallback = PostPhysicsStepCallback;

        clock = Timekeeper.instance.Clock("Global Time");
    }

    public override void Update()
    {
        base.Update();

        if (!gameStarted)
            return;

        PhysicsManager.instance.ignoreInput = false;

        float delta = clock.deltaTime;

        screenshakeTimer -= delta;

        // Scoring is server-side and stops at the time limit. Example: a player who has held the
        // ball for 3.2 s scores RoundToInt(3.2 * 50) = 160.
        if(BoltNetwork.isServer && gameTime < timeLimit)
        {
            if (playerHasBall != -1)
            {
                scoreTimes[playerHasBall] += delta;
            }
            for(int i = 0; i < 4; i++)
            {
                scores[i] = Mathf.RoundToInt(scoreTimes[i] * 50);
            }
        }

        UpdateScores();

        if (gameTime > timeLimit)
            GameOver(CalculateScores());
    }
    public void ReceiveDashEvent(int i, Vector2 dir)
    {
    }

    public void SendDashEvent(int i, Vector2 dir)
    {
    }

    /// <summary>
    /// Does the distance-based contact tests with visual and audio feedback, possession changes and
    /// out-of-bounds respawns for every occupied slot.
    /// </summary>
    public void PostPhysicsStepCallback(int frame)
    {
        for(int i = 0; i < 4; i++)
        {
            if (controllers[i] == null)
                continue;

            for(int j = 0; j < 4; j++)
            {
                // Breaking at i == j checks each pair once, only against lower slots: for i = 2 it
                // tests j = 0 and 1.
                if (i == j)
                    break;

                if (controllers[j] == null)
                    continue;

                // 3.55 is the centre-to-centre distance treated as two players touching; the
                // effect spawns at their midpoint.
                if (Vector3.Distance(controllers[i].transform.position, controllers[j].transform.position) < 3.55f)
                {
                    Vector3 collisionPoint = Vector3.Lerp(controllers[i].transform.position, controllers[j].transform.position, 0.5f);
                    CreateExplosion(collisionPoint);
                    AudioManager.instance.PlayMetalImpact(collisionPoint);

                    int pushID = networkedBubbles[i].onlineIndex;
                    int hitID = networkedBubbles[j].onlineIndex;

                }
            }

            if (GameManagerBase.instance.faceball != null)
            {
                float dist = Vector3.Distance(controllers[i].transform.position, faceball.transform.position);
                if (dist < faceballCollisionRange)
                {
                    Vector3 collisionPoint = Vector3.Lerp(controllers[i].transform.position, faceball.transform.position, 0.5f);
                    CreateExplosion(collisionPoint);
                    AudioManager.instance.PlayMetalImpact(collisionPoint);
                    // Effects play on every machine, but only the server changes the holder and
                    // recolours the ball to the new holder's player colour.
                    if (BoltNetwork.isServer && !collisionEnter[i])
                    {
                        collisionEnter[i] = true;
                        playerHasBall = i;
                        faceball.state.color = PlayerManager.instance.players[i].PlayerColorIndex;
                    }
                }
                else
                {
                    // Leaving the range re-arms the flag so the same player can take the ball back
                    // on their next entry.
                    collisionEnter[i] = false;
                }
            }

            // A player below y = -15 has fallen off; teleporting the body and snapping the rewind
            // proxy keeps the proxy from interpolating back from the fall position.
            if (controllers[i].transform.position.y < -15)
            {
                controllers[i].GetComponent<Rigidbody>().transform.position = spawns[i].transform.position;
                networkedBubbles[i].GetComponent<PhysicsRewindData>().proxy.SnapPosition();
            }
        }
    }

    public override void FixedUpdate()
    {
        float delta = clock.fixedDeltaTime;

        // Players are held kinematic until the game starts so physics cannot move them during the
        // countdown, then released.
        if (!gameStarted)
        {
            for (int i = 0; i < 4; i++)
            {
                if (controllers[i] != null)
                {
                    controllers[i].r.isKinematic = true;
                }
            }
            return;
        }
        else
        {
            for(int i = 0; i < 4; i++)
            {
                if (controllers[i] != null)
                {
                    controllers[i].r.isKinematic = false;
                }
            }
        }

        // After the time limit neither the possession test nor base.FixedUpdate runs.
        if (gameTime > timeLimit)
            return;

        for (int i = 0; i < 4; i++)
        {
            if (controllers[i] == null)
                continue;

            for (int j = 0; j < 4; j++)
            {
                if (i == j)
                    break;

                if (controllers[j] == null)
                    continue;

                if (Vector3.Distance(controllers[i].transform.position, controllers[j].transform.position) < 3.55f)
                {
                    Vector3 collisionPoint = Vector3.Lerp(controllers[i].transform.position, controllers[j].transform.position, 0.5f);

                    int pushID = networkedBubbles[i].onlineIndex;
                    int hitID = networkedBubbles[j].onlineIndex;

                }
            }

            if (GameManagerBase.instance.faceball != null)
            {
                float dist = Vector3.Distance(controllers[i].transform.position, faceball.transform.position);
                if (dist < faceballCollisionRange)
                {
                    Vector3 collisionPoint = Vector3.Lerp(controllers[i].transform.position, faceball.transform.position, 0.5f);
                    // Same server-only possession rule as the post-step callback; whichever runs
                    // first on entry sets collisionEnter and the other then skips.
                    if (BoltNetwork.isServer && !collisionEnter[i])
                    {
                        collisionEnter[i] = true;
                        playerHasBall = i;
                        faceball.state.color = PlayerManager.instance.players[i].PlayerColorIndex;
                    }
                }
                else
                {
                    collisionEnter[i] = false;
                }
            }
        }

        base.FixedUpdate();
    }

    public void PlayMetalImpact(Vector3 collisionPoint)
    {
        
    }

    /// <summary>
    /// Steers an AI toward the ball on the ground plane. Because a move happens only when
    /// Random.value exceeds GetAICurve, a higher curve value means more steps where the AI stands
    /// still. Example: ball offset (3, 0, 4) normalises to (0.6, 0, 0.8), giving dir (0.6, 0.8).
    /// </summary>
    public override void RunFixedUpdateAI(GameObject ai)
    {
        base.RunFixedUpdateAI(ai);

        if (gameTime > timeLimit)
            return;

        int onlineIndex = ai.GetComponent<NetworkedBubbleControllerBehaviour>().onlineIndex;

        ControllerPlayer player = ai.GetComponent<ControllerPlayer>();

        Vector2 dir = new Vector2();

        if (ball != null)
        {
            if (UnityEngine.Random.value > GetAICurve(onlineIndex))
            {
                Vector3 aiDir = ball.transform.position - ai.transform.position;
                aiDir = aiDir.normalized;
                dir.x = aiDir.x;
                dir.y = aiDir.z;   
            }
            else
            {
                
            }

            if (dashTimer[onlineIndex] <= 0 && UnityEngine.Random.value > GetAICurve(onlineIndex))
            {

            }
        }

        // dir stays zero when no move was chosen, so the AI is given an explicit stop input.
        networkedBubbles[onlineIndex].ApplyLocalInputOffline(dir, false);
    }

    /// <summary>
    /// Shows remaining rather than elapsed time. Example: limit 60, time 15 gives text 45 and a
    /// clock fill of 0.75; past the limit both clamp to 0.
    /// </summary>
    public override void UpdateGameTimeText(float time)
    {
        base.UpdateGameTimeText(Mathf.Max(0, timeLimit - time));

        gameTimerClock.fillAmount = Mathf.Clamp01(1 - (time / timeLimit));
    }

    /// <summary>
    /// Returns the live scores list itself, so later changes to scores are visible through it.
    /// </summary>
    public List<int> CalculateScores()
    {
        return scores;
    }

    /// <summary>
    /// The prefab must carry a ScreenShaker; intensity 0.7 is used only when the shake cooldown has
    /// run out, which restarts it at 1 second, otherwise the shake is muted.
    /// </summary>
    public void CreateExplosion(Vector3 pos)
    {
        if (explosionPrefab == null)
            return;

        GameObject collision = Instantiate(explosionPrefab, pos, Quaternion.identity);

        if(screenshakeTimer <= 0)
        {
            collision.GetComponent<ScreenShaker>().intensity = 0.7f;
            screenshakeTimer = 1;
        }
        else
        {
            collision.GetComponent<ScreenShaker>().intensity = 0;
        }
    }

    public override void ProcessCollisionEnter(GameObject gameObject, Collision other, string id)
    {
        base.ProcessCollisionEnter(gameObject, other, id);

        // Only objects tagged Bumper react, and only when they hit another ProcessCollision tagged
        // Bumper or Ball; the effect is placed at the first contact point.
        if ((id == "Bumper"))
        {
            ProcessCollision collider = other.gameObject.GetComponent<ProcessCollision>();
            if (collider != null)
            {
                if (collider.id == "Bumper")
                {
                    CreateExplosion(other.contacts[0].point);
                    AudioManager.instance.PlayMetalImpact(other.contacts[0].point);
                }
                if(collider.id == "Ball")
                {
                    CreateExplosion(other.contacts[0].point);
                    AudioManager.instance.PlayMetalImpact(other.contacts[0].point);
                }
            }
        }
    }

    public override void ProcessTriggerEnter(GameObject gameObject, Collider other, string id)
    {
        base.ProcessTriggerEnter(gameObject, other, id);

        
    }

    /// <summary>
    /// The same controller is stored both here and in the base networkedBubbles list, which the AI
    /// and collision code index by slot; child colour setters are told which slot they belong to.
    /// </summary>
    public override void SetupPlayer(int i)
    {
        base.SetupPlayer(i);

        NetworkedBubbleControllerBehaviour controller = PlayerManager.instance.players[i].player.GetComponent<NetworkedBubbleControllerBehaviour>();
        controllers[i] = controller as NetworkedBubbleControllerBehaviour;
        networkedBubbles[i] = controller as NetworkedBubbleControllerBehaviour;

        SetColorFromCharacter[] colors = controller.GetComponentsInChildren<SetColorFromCharacter>();

        for(int j = 0; j < colors.Length; j++)
        {
            colors[j].playerNum = i;
        }
    }
}
