/*
 * Runs a sumo round in which players knock each other's balls off the arena for points. Any two
 * balls whose centres come within 3.55 units record each other in lastTouched for 3 seconds. A
 * ball that falls below y = -15 is moved back to its spawn point, and the last toucher scores.
 * That touch and respawn check runs both in PostPhysicsStepCallback, which PhysicsManager calls
 * per step with a frame number, and in FixedUpdate. FixedUpdate also marks which players the AI
 * may chase, while Update keeps all balls kinematic until gameStarted is set and ticks down the
 * touch, splash and screenshake timers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Rewired;
using UnityEngine.SceneManagement;
using Bolt;
using System.IO;
using Chronos;

public class GameManager_Sumoballs : GameManagerBase {
    public GameObject lava;

    public List<float> playerDeathTimes = new List<float> { 0, 0, 0, 0 };

    public float spawnCount;
    public List<Transform> itemSpawns;
    public GameObject collectablePrefab;
    public GameObject collectable;

    public GameObject explosionPrefab;
    public GameObject pickupVFX;
    public GameObject splashVFX;

    public int numPlayers;

    public List<NetworkedBubbleControllerBehaviour> controllers = new List<NetworkedBubbleControllerBehaviour> { null, null, null, null };
    public float forceScale = 1f;
    private int lastSpawnPos = -1;
    /// <summary>
    /// Starts at 0, and Update only adds to it once the game has started, so no player is an AI
    /// target for the first 2 seconds of play.
    /// </summary>
    public List<float> respawnDelay = new List<float> { 0, 0, 0, 0 };
    public List<float> dashTimer = new List<float> { 0, 0, 0, 0 };

    public List<float> splashTimers = new List<float> { 0, 0, 0, 0 };
    /// <summary>
    /// Indexed by online index; -1 means nobody touched this ball in the last 3 seconds, and
    /// lastTouchedTimer holds the seconds left before Update resets the entry to -1.
    /// </summary>
    public List<int> lastTouched = new List<int> { -1, -1, -1, -1 };
    public List<float> lastTouchedTimer = new List<float> { 0, 0, 0, 0 };
    public List<int> targets = new List<int> { -1, -1, -1, -1 };
    public List<bool> targetable = new List<bool> { false, false, false, false };
    public float rangeFromCenter = 10f;

    /// <summary>
    /// Rewritten every FixedUpdate and read by GetTargetable.
    /// </summary>
    public List<bool> validTargets = new List<bool> { false, false, false, false };

    public Transform center;

    private Clock clock;
    /// <summary>
    /// Starting at 2 means explosions in the first 2 seconds of play do not shake the screen, since
    /// the timer only falls while the game runs.
    /// </summary>
    public float screenshakeTimer = 2f;

    public override void Start() {
        base.Start();
        clock = Chronos.Singleton<Chronos.Timekeeper>.instance.Clock("Global Time");
        // Physics.gravity is a global setting, so this stronger pull applies to every rigidbody in
        // the scene.
        Physics.gravity = new Vector3(0f, -75f, 0f);
        PhysicsManager.instance.postStepCallback = PostPhysicsStepCallback;
        PhysicsManager.instance.ignoreInput = true;

        PhysicsManager.instance.waitForPlayerInputs = PlayerManager.instance.allPlayers;
    }

    /// <summary>
    /// Lets at most one explosion per second shake the screen: for two bumps 0.4 seconds apart, the
    /// first gets an intensity of 0.7 and the second gets 0.
    /// </summary>
    public void CreateExplosion(Vector3 pos) {
        if (explosionPrefab == null)
            return;
        GameObject obj = Instantiate(explosionPrefab, pos, Quaternion.identity) as GameObject;
        if (screenshakeTimer <= 0) {
            obj.GetComponent<ScreenShaker>().intensity = 0.7f;
            screenshakeTimer = 1;
        } else {
            obj.GetComponent<ScreenShaker>().intensity = 0f;
        }
    }

    public override void Update() {
        base.Update();
        if (!gameStarted) {
            // Kinematic bodies ignore forces and gravity, so the balls stay put before the round
            // starts.
            for (int i = 0; i < 4; i++) {
                if (controllers[i] != null)
                    controllers[i].r.isKinematic = true;
            }
            return;
        }
        PhysicsManager.instance.ignoreInput = false;
        for (int i = 0; i < 4; i++) {
            if (controllers[i] != null)
                controllers[i].r.isKinematic = false;
        }
        float delta = clock.deltaTime;

        screenshakeTimer -= delta;
        // Update balloon splashes
        for (int i = 0; i < splashTimers.Count; i++) {
            splashTimers[i] -= delta;
        }
        for (int i = 0; i < lastTouchedTimer.Count; i++) {
            lastTouchedTimer[i] -= delta;
            // A fall more than 3 seconds after the last contact therefore credits no knocker.
            if (lastTouchedTimer[i] <= 0) {
                lastTouched[i] = -1;
            }
        }
        UpdateScores();
        for (int i = 0; i < 4; i++) {
            // This counts time since each player's last respawn, which sets it back to 0.
            // FixedUpdate only lets a player become a valid AI target once the value reaches 2.
            respawnDelay[i] += delta;
        }
        // GameOver is only called while no level load is under way.
        if (gameTime > timeLimit && !TransitionManager.instance.isLoadingLevel) {
            GameOver(CalculateScores());
        }
    }

    /// <summary>
    /// Removes ignore if it is present, so the default of -1 leaves all four slots; with ignore set
    /// to 2, the result is 0, 1 or 3.
    /// </summary>
    public int GetRandomPlayer(int ignore = -1) {
        List<int> list = new List<int>() { 0, 1, 2, 3 };

        list.Remove(ignore);

        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    /// <summary>
    /// Picks uniformly among slots 0-3.
    /// </summary>
    public int GetRandomAlivePlayer() {
        List<int> list = new List<int>();

        for (int i = 0; i < 4; i++) {
            list.Add(i);
        }

        if (list.Count == 0)
            return -1;

        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    public override void UpdateGameTimeText(float time) {
        base.UpdateGameTimeText(Mathf.Max(0, timeLimit - time));
        gameTimerClock.fillAmount = Mathf.Clamp01((1f - time / timeLimit));
    }

    /// <summary>
    /// The inner loop breaks when j reaches i, so it only visits j &lt; i and checks each pair of
    /// balls once per step.
    /// </summary>
    public void PostPhysicsStepCallback(int frame) {
        for (int i = 0; i < 4; i++) {
            if (controllers[i] != null) {
                for (int j = 0; j < 4; j++) {
                    if (i == j)
                        break;
                    if (controllers[j] != null) {
                        // Distance is measured between centres, so two balls 3 units apart count
                        // as touching.
                        if (Vector3.Distance(controllers[i].transform.position, controllers[j].transform.position) < 3.55f) {
                            Vector3 middle = Vector3.Lerp(controllers[i].transform.position, controllers[j].transform.position, 0.5f);

                            // lastTouched is keyed by online index, so the slot indices are mapped
                            // through networkedBubbles first.
                            int oIndexOne = networkedBubbles[i].onlineIndex;
                            int oIndexTwo = networkedBubbles[j].onlineIndex;
                            lastTouched[oIndexOne] = oIndexTwo;
                            lastTouched[oIndexTwo] = oIndexOne;
                            lastTouchedTimer[oIndexOne] = 3f;
                            lastTouchedTimer[oIndexTwo] = 3f;
                        }
                    }
                }


                // Respawn logic, like place balloons at sufficient distances etc
                if (controllers[i].transform.position.y < -15) {
                    // The ball is teleported with its velocity cleared, and respawnDelay restarts,
                    // so it cannot be targeted for 2 seconds.
                    controllers[i].GetComponent<Rigidbody>().transform.position = spawns[i].transform.position;
                    controllers[i].GetComponent<Rigidbody>().velocity = Vector3.zero;
                    respawnDelay[i] = 0;
                    // This copy of the respawn also snaps the rewind proxy and stores overrides
                    // for the given frame, which the FixedUpdate copy does not do.
                    networkedBubbles[i].GetComponent<PhysicsRewindData>().proxy.SnapPosition();
                    networkedBubbles[i].GetComponent<PhysicsRewindData>().StoreFrameOverrides(frame);

                    // With fewer than 4 players, the knocker earns 100 points and the faller loses
                    // nothing. With exactly 4 players, the faller loses 25 and the knocker earns
                    // 150. Only the server adds the score and sends score events; on a client
                    // AddScore does nothing and the server's event shows the change as a popup.
                    if (PlayerManager.instance.allPlayers != 4) {
                        if (lastTouched[i] != -1) {
                            AddScore(lastTouched[i], 100);
                            if (BoltNetwork.isServer) {
                                PlayerScoreEvent up = PlayerScoreEvent.Create();
                                up.onlineIndex = lastTouched[i];
                                up.score = 100;
                                up.Send();
                            }
                        }   
                    } else {
                        AddScore(i, -25);
                        if (BoltNetwork.isServer) {
                            PlayerScoreEvent up = PlayerScoreEvent.Create();
                            up.onlineIndex = i;
                            up.score = -25;
                            up.Send();
                        }

                        if (lastTouched[i] != -1) {
                            AddScore(lastTouched[i], 150);
                            if (BoltNetwork.isServer) {
                                PlayerScoreEvent up = PlayerScoreEvent.Create();
                                up.onlineIndex = lastTouched[i];
                                up.score = 150;
                                up.Send();
                            }
                        }  
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs each fixed step after the round starts and before time runs out: it re-enables physics,
    /// lets owned bubbles send inputs, rebuilds validTargets, repeats the touch and respawn check,
    /// and only then calls the base step.
    /// </summary>
    public override void FixedUpdate() { 

        float delta = clock.fixedDeltaTime;
        if (!gameStarted)
            return;
        if (gameTime > timeLimit)
            return;

        for (int i = 0; i < 4; i++) {
            if (controllers[i] != null)
                controllers[i].r.isKinematic = false;
        }

        for (int i = 0; i < 4; i++) {
            if (networkedBubbles[i] != null) {
                // Only the owner of the Bolt entity sets sendInputs.
                if (networkedBubbles[i].entity.isOwner)
                    networkedBubbles[i].sendInputs = true;
            }

            if (controllers[i] != null) {
                if (PlayerManager.instance.players[i].isEnabled) {
                    float distance = Vector3.Distance(center.transform.position, controllers[i].transform.position);

                    distance = Mathf.Abs(distance);

                    // With rangeFromCenter at 10, a ball 8 units from center that respawned 2.5
                    // seconds ago is valid; one 12 units away, or one that respawned 1 second ago,
                    // is not.
                    if (distance < rangeFromCenter && respawnDelay[i] >= 2) {
                        validTargets[i] = true;
                    } else {
                        validTargets[i] = false;
                    }
                } else {
                    // Disabled players are never targets, and empty slots keep whatever value they
                    // already had.
                    validTargets[i] = false;
                }
            }
        }

        for (int i = 0; i < 4; i++) {
            if (controllers[i] != null) {
                for (int j = 0; j < 4; j++) {
                    if (i == j)
                        break;
                    if (controllers[j] != null) {
                        if (Vector3.Distance(controllers[i].transform.position, controllers[j].transform.position) < 3.55f) {
                            Vector3 middle = Vector3.Lerp(controllers[i].transform.position, controllers[j].transform.position, 0.5f);

                            int oIndexOne = networkedBubbles[i].onlineIndex;
                            int oIndexTwo = networkedBubbles[j].onlineIndex;
                            lastTouched[oIndexOne] = oIndexTwo;
                            lastTouched[oIndexTwo] = oIndexOne;
                            lastTouchedTimer[oIndexOne] = 3f;
                            lastTouchedTimer[oIndexTwo] = 3f;
                        }
                    }
                }


                // Respawn logic, like place balloons at sufficient distances etc
                if (controllers[i].transform.position.y < -15) {
                    controllers[i].GetComponent<Rigidbody>().transform.position = spawns[i].transform.position;
                    controllers[i].GetComponent<Rigidbody>().velocity = Vector3.zero;
                    respawnDelay[i] = 0;

                    // Scores a fall the same way as PostPhysicsStepCallback: 100 to the knocker
                    // with fewer than 4 players, otherwise -25 to the faller and 150 to the
                    // knocker.
                    if (PlayerManager.instance.allPlayers != 4) {
                        if (lastTouched[i] != -1) {
                            AddScore(lastTouched[i], 100);
                            if (BoltNetwork.isServer) {
                                PlayerScoreEvent up = PlayerScoreEvent.Create();
                                up.onlineIndex = lastTouched[i];
                                up.score = 100;
                                up.Send();
                            }
                        }   
                    } else {
                        AddScore(i, -25);
                        if (BoltNetwork.isServer) {
                            PlayerScoreEvent up = PlayerScoreEvent.Create();
                            up.onlineIndex = i;
                            up.score = -25;
                            up.Send();
                        }

                        if (lastTouched[i] != -1) {
                            AddScore(lastTouched[i], 150);
                            if (BoltNetwork.isServer) {
                                PlayerScoreEvent up = PlayerScoreEvent.Create();
                                up.onlineIndex = lastTouched[i];
                                up.score = 150;
                                up.Send();
                            }
                        }  
                    }
                }
            }
        }
        base.FixedUpdate();
    }

    /// <summary>
    /// Returns a random valid player other than exclude, or -1 if there is none; with validTargets
    /// set to {true, false, true, true} and exclude 2, it picks 0 or 3.
    /// </summary>
    public int GetTargetable(int exclude) {
        List<int> list = new List<int>();

        for (int i = 0; i < validTargets.Count; i++) {
            if (validTargets[i]) {
                if (i != exclude)
                    list.Add(i);
            }
        }

        if (list.Count == 0)
            return -1;

        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    public void ReceiveDashEvent(int i, Vector2 dir) {
    }

    public void SendDashEvent(int i, Vector2 dir) {
    }


    public override void RunFixedUpdateAI(GameObject ai) {
        base.RunFixedUpdateAI(ai);

        if (gameTime > timeLimit)
            return;

        ControllerPlayer bubble = ai.GetComponent<ControllerPlayer>();
        int i = ai.GetComponent<NetworkedBubbleControllerBehaviour>().onlineIndex;

        // Apply AI inputs
        Vector2 aiInputs = new Vector2();

        // A target is kept once chosen; a new one is only looked up when the entry is empty, and
        // the slot index from GetTargetable selects the controller.
        if (AI.instance.targets[i] == null) {
            // Check if valid targ, other wise set new targ
            int targ = GetTargetable(i);
            if (targ != -1)
                AI.instance.targets[i] = controllers[targ].transform;
        }

        if (AI.instance.targets[i] != null) {
            // Scale AI movement depending on curve
            float curve = GetAICurve(i);

            // Move towards targ
            if (UnityEngine.Random.value > curve && UnityEngine.Random.value > 0.5f) {
                // This runs only when two separate draws both pass, so with a curve of 0.2 the AI
                // moves on about 0.8 * 0.5 = 40% of steps.
                Vector3 hDirection = AI.instance.targets[i].position - ai.transform.position;
                // The vector is normalised in 3D before y is dropped, so a height difference
                // shortens the horizontal input below 1.
                hDirection = hDirection.normalized;
                aiInputs.x = hDirection.x;
                aiInputs.y = hDirection.z;
            }

            if (dashTimer[i] <= 0 && UnityEngine.Random.value > curve) {
            }
        }

        // Sends a zero vector when no move was chosen.
        networkedBubbles[i].ApplyLocalInputOffline(aiInputs, false);
    }

    public List<int> CalculateScores() {
        return scores;
    }

    public override void ProcessCollisionEnter(GameObject gameObject, Collision other, string id) {
        base.ProcessCollisionEnter(gameObject, other, id);

        // The explosion and metal sound only play when both colliders are tagged "Bumper", at the
        // first contact point.
        if (id == "Bumper") {
            ProcessCollision pc = other.gameObject.GetComponent<ProcessCollision>();
            if (pc != null) {
                if (pc.id == "Bumper") {
                    CreateExplosion(other.contacts[0].point);
                    AudioManager.instance.PlayMetalImpact(other.contacts[0].point);
                }
            }
        }
    }

    public override void ProcessTriggerExit(GameObject caller, Collider other, string id) {
        base.ProcessTriggerExit(caller, other, id);
    }

    public override void SetupPlayer(int i) {
        base.SetupPlayer(i);

        // Stores the player's controller in both lists under slot i; Update, FixedUpdate and the
        // respawn check skip slots that are still null.
        NetworkedBubbleControllerBehaviour cont = PlayerManager.instance.players[i].player.GetComponent<NetworkedBubbleControllerBehaviour>();
        controllers[i] = cont;
        networkedBubbles[i] = cont;
    }
}
