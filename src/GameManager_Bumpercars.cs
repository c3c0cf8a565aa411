/*
 * Runs a balloon round in which each player starts at 1000 points and loses 250 whenever one of
 * their balloons touches spikes and is destroyed. SetupPlayer registers each player's balloon
 * children in targets. Update prunes destroyed balloons and ends the round when time runs out or
 * no balloons remain. The AI steers toward a random balloon owned by another player. Start hooks
 * the step callback and player count into PhysicsManager with input ignored, and Update lifts that
 * once gameStarted is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Rewired;
using UnityEngine.SceneManagement;
using Bolt;

public class GameManager_Bumpercars : GameManagerBase {
    public GameObject popVFX;
    /// <summary>
    /// Indexed by player slot 0-3; SetupPlayer fills slot i here and puts the same object in
    /// networkedBubbles.
    /// </summary>
    public List<NetworkedBubbleControllerBehaviour> controllers = new List<NetworkedBubbleControllerBehaviour> { null, null, null, null };

    public float jumpForce = 10f;
    public List<bool> grounded = new List<bool> { false, false, false, false };
    public List<float> dashTimer = new List<float> { 0, 0, 0, 0 };
    public float forceScale = 1f;

    /// <summary>
    /// Holds the balloon objects registered by SetupPlayer; destroyed ones compare equal to null in
    /// Unity, so Update removes them, and an empty list ends the round.
    /// </summary>
    public List<GameObject> targets = new List<GameObject>();
    public List<GameObject> currentTarget = new List<GameObject> { null, null, null, null };
    public List<float> reverse = new List<float> { 0, 0, 0, 0 };
    public float rotSpeed = 1;
    public float aiForceScale = 0.5f;
    /// <summary>
    /// Cooldown between bump sounds: it counts down in Update, stops at 0, and each played bump
    /// sets it back to 0.5 seconds.
    /// </summary>
    public float bumpercarBumpTimer = 0.5f;

    public override void Start() {
        base.Start();
        // Scores count down from 1000, so four popped balloons at -250 each bring a player to 0.
        scores = new List<int>() {1000, 1000, 1000, 1000};
        clock = Chronos.Singleton<Chronos.Timekeeper>.instance.Clock("Global Time");
        PhysicsManager.instance.ignoreInput = true;
        PhysicsManager.instance.postStepCallback = PostPhysicsStepCallback;
        PhysicsManager.instance.waitForPlayerInputs = PlayerManager.instance.allPlayers;
    }

    public override void Update() {
        base.Update();
        if (!gameStarted)
            return;
        PhysicsManager.instance.ignoreInput = false;

        // Update clock
        float delta = clock.deltaTime;

        // Update bump timer
        bumpercarBumpTimer -= delta;
        if (bumpercarBumpTimer <= 0)
            bumpercarBumpTimer = 0;

        // Walks backwards so RemoveAt does not shift an unvisited element into the current index.
        for (int i = targets.Count - 1; i >= 0; i--) {
            if (targets[i] == null)
                targets.RemoveAt(i);
        }

        UpdateScores();

        if (gameTime > timeLimit) {
            GameOver(CalculateScores());
        }

        if (NoBalloons()) {
            GameOver(CalculateScores());
        }
    }

    /// <summary>
    /// Collects balloons whose owner number differs from forPlayer and picks one uniformly, or
    /// returns null when there are none; with 3 eligible balloons, Range(0, 3) yields 0, 1 or 2.
    /// </summary>
    public Transform GetTarget(int forPlayer) {
        List<GameObject> eligTargets = new List<GameObject>();

        for (int i = 0; i < targets.Count; i++) {
            if (targets[i] != null) {
                int playerNum = targets[i].GetComponent<SetColorFromCharacter>().playerNum;

                if (playerNum != forPlayer)
                    eligTargets.Add(targets[i]);
            }
        }

        if (eligTargets.Count > 0)
            return eligTargets[UnityEngine.Random.Range(0, eligTargets.Count)].transform;
        else
            return null;
    }

    public void PostPhysicsStepCallback(int frame) {

    }

    public override void RunFixedUpdateAI(GameObject ai) {
        base.RunFixedUpdateAI(ai);
        if (!gameStarted)
            return;
        if (gameTime > timeLimit)
            return;


        // Apply AI inputs to player (same as user inputs)
        int i = ai.GetComponent<NetworkedBubbleControllerBehaviour>().onlineIndex;
        ControllerPlayer bubble = ai.GetComponent<ControllerPlayer>();

        // Update  x and y axes
        Vector2 aiInputs = new Vector2();

        // Check has target

        if (AI.instance.targets[i] == null)
            AI.instance.targets[i] = GetTarget(i);


        if (AI.instance.targets[i] != null) {
            // A higher AI curve makes moves rarer and larger: with a curve of 0.5 the AI moves on
            // about half the steps, and the direction is scaled by (0.5 + 0.5) * 0.5 = 0.5.
            if (UnityEngine.Random.value > GetAICurve(i)) {
                Vector3 hDirection = AI.instance.MoveTowardsTarget(ai.transform, AI.instance.targets[i].transform) * (0.5f + GetAICurve(i)) * 0.5f;

                aiInputs.x = hDirection.x;
                aiInputs.y = hDirection.z;
            }

            if (dashTimer[i] <= 0 && UnityEngine.Random.value > GetAICurve(i)) {
                Debug.Log("Sending event from AI");
            }
        }

        // Apply AI inputs
        networkedBubbles[i].ApplyLocalInputOffline(aiInputs, false);
    }

    public bool NoBalloons() {
        return targets.Count == 0;
    }

    public void ReceiveDashEvent(int i, Vector2 dir) {
    }

    public void SendDashEvent(int i, Vector2 dir) {
    }

    public override void FixedUpdate() {
        float delta = clock.fixedDeltaTime;
        if (!gameStarted)
            return;
        if (gameTime > timeLimit)
            return;

        base.FixedUpdate();
    }

    public override void UpdateGameTimeText(float time) {
        // Shows the time remaining, never below 0, while the fill drains from 1 to 0; with a 60
        // second limit and 15 seconds played, it shows 45 and a fill of 0.75.
        base.UpdateGameTimeText(Mathf.Max(0, timeLimit - time));
        gameTimerClock.fillAmount = Mathf.Clamp01((1f - time / timeLimit));
    }

    public List<int> CalculateScores() {
        return scores;
    }

    public override void ProcessCollisionEnter(GameObject gameObject, Collision other, string id) {
        base.ProcessCollisionEnter(gameObject, other, id);

        if (id == "Bumper") {
            // Car bumper
            if (bumpercarBumpTimer <= 0) {
                AudioManager.instance.PlayBumperCarBump(other.transform);
                bumpercarBumpTimer = 0.5f;
            }
        }
    }

    public override void ProcessTriggerEnter(GameObject gameObject, Collider other, string id) {
        base.ProcessTriggerEnter(gameObject, other, id);

        if (id == "Spikes") {
            ProcessCollision col = other.GetComponent<ProcessCollision>();
            Debug.Log("Spikes: " + (col == null) + " " + other.gameObject.name);
            if (col != null) {


                Debug.Log("Col != null");

                Debug.Log(col.id);
                if (col.id == "Balloon") {
                    SetColorFromCharacter scfc = col.GetComponent<SetColorFromCharacter>();

                    Debug.Log(scfc != null);
                    if (scfc != null) {
                        int playerNum = scfc.playerNum;


                        // The effect is spawned at the balloon's position before the balloon is
                        // destroyed.
                        GameObject popVFXObject = Instantiate(popVFX, other.gameObject.transform.position, Quaternion.identity) as GameObject;
                        Destroy(other.gameObject);


                        // The owner number stamped by SetupPlayer loses 250, and the popup shows
                        // the same amount for that player.
                        AddScore(playerNum, -250);
                        scoresText.CreatePopupEvent(-250, playerNum);
                    }
                    
                }              
            }

        }
    }


    /// <summary>
    /// Stamps slot i on every SetColorFromCharacter under the player, which is how GetTarget and
    /// the spike handler tell owners apart. Children whose ProcessCollision id is "Balloon" become
    /// targets and get IgnoreCollisionsOnSelf initialised with the slot.
    /// </summary>
    public override void SetupPlayer(int i) {
        base.SetupPlayer(i);

        SetColorFromCharacter[] sfcs = PlayerManager.instance.players[i].player.GetComponentsInChildren<SetColorFromCharacter>();


        for (int j = 0; j < sfcs.Length; j++) {
            sfcs[j].playerNum = i;

            ProcessCollision pc = sfcs[j].GetComponent<ProcessCollision>();
            if (pc != null) {
                if (pc.id == "Balloon") {
                    targets.Add(pc.gameObject);
                    pc.GetComponent<IgnoreCollisionsOnSelf>().Init(i);
                }
            }
        }

        NetworkedBubbleControllerBehaviour cont = PlayerManager.instance.players[i].player.GetComponent<NetworkedBubbleControllerBehaviour>();
        controllers[i] = cont;
        networkedBubbles[i] = cont;
    }
}
