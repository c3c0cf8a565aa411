/*
 * Runs a territory round in which players claim targets by touching them, and scores reflect how
 * many targets each player currently owns. A collision with id "Color" on a target makes the
 * entity's owner send a TileBrawl_TargetEvent. ReceiveTileEvent then recolours the target and
 * records its new owner. Update discards all scores each frame and rebuilds them from target
 * ownership. AI players alternate between walking to random targets and, at higher difficulty,
 * chasing another goober to punch it. The music speeds up as the round runs, and triggers handle
 * ragdolling, respawn deaths and AI jumps.
 */
using System;
using System.Collections.Generic;
using Bolt;
using UnityEngine;
using Chronos;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using deVoid.UIFramework;

public class GameManager_TargetBrawl : GameManagerBase {
    public GameObject sphereMarker;
    public int numPlayers;
    private Clock clock;
    private int targetCount;

    public List<float> playerDeathTimes = new List<float>() {0, 0, 0, 0};
    public float allDeadTimer = 2;
    public float startupDelay = 4;

    public List<TargetVFX> targets = new List<TargetVFX>();
    public List<PhysicalCharacterController> controllers = new List<PhysicalCharacterController>() {
        null, null, null, null
    };
    
    public override void Awake() {
        base.Awake();
        AudioManager.instance.sillyImpactsLimitTimer = 0.1f;
        clock = Timekeeper.instance.Clock("Global Time");
    }

    public override void Start() {
        base.Start();
        numPlayers = PlayerManager.instance.allPlayers;

        for(int i = 0; i < targets.Count; i++) {
            // Gives each target its list position as its index; SendTileEvent carries this number
            // and ReceiveTileEvent uses it to look up targets.
            targets[i].GetComponent<TargetVFX>().index = i;
        }
        
        targetCount = targets.Count;
    }

    public override void Update() {
        base.Update();
        startupDelay -= clock.deltaTime;

        // Scores are cleared and rebuilt every frame, so a player who loses a target loses its
        // points straight away.
        for(int i = 0; i < 4; i++) {
            scores[i] = 0;
        }
        for(int i = 0; i < targets.Count; i++) {
            int owner = -1;
            owner = targets[i].owner;
            if(owner != -1) {
                // With aiSettings 0, the points per target depend on player count; for example,
                // with 20 targets, two players earn 1000/20*1.5 = 75 per target and four players
                // earn 150. With 4 players, owning 7 of 20 targets would give 1050, which is
                // capped at 1000. When aiSettings is 0 and numPlayers is not 2, 3 or 4, owners
                // gain nothing.
                if(OptionsManager.instance.aiSettings == 0) {
                    if(numPlayers == 2) {
                        scores[owner] += (int)Mathf.Min(1000f / targetCount * 1.5f, 1000);
                        if(scores[owner] > 1000)
                            scores[owner] = 1000;
                    } else if(numPlayers == 3) {
                        scores[owner] += (int)Mathf.Min(1000f / targetCount * 2.25f, 1000);
                        if(scores[owner] > 1000)
                            scores[owner] = 1000;
                    } else if(numPlayers == 4) {
                        scores[owner] += (int)Mathf.Min(1000f / targetCount * 3f, 1000);
                        if(scores[owner] > 1000)
                            scores[owner] = 1000;
                    }
                } else {
                    // Any other aiSettings value uses the four-player rate of 3 times the even
                    // share.
                    scores[owner] += (int)Mathf.Min(1000f / targetCount * 3f, 1000);
                    if(scores[owner] > 1000)
                        scores[owner] = 1000;
                }
            }
        }
        
        UpdateScores();
        if(gameTime > timeLimit)
            GameOver(CalculateScores());
    }

    public override void RunAI(GameObject ai) {
        base.RunAI(ai);
        float delta = clock.deltaTime;
        
        if(gameTime > timeLimit)
            return;
        
        int onlineIndex = ai.GetComponent<NetworkedGooberController>().onlineIndex;
		ControllerLogicBase c = characters[onlineIndex] != null ? characters[onlineIndex].GetComponent<ControllerLogicBase>() : null;
        float diff = PlayerManager.instance.players[onlineIndex].aiDifficulty;
        
        AI.instance.timers[onlineIndex] -= delta;
        
        if(characters[onlineIndex] == null) {
            return;
        }

        // A random-target AI that gets within 1 unit of its target has its timer forced below
        // zero, so it chooses a new goal in this same call.
        if(AI.instance.targets[onlineIndex] != null) {
            if(AI.instance.state[onlineIndex] == 0) {
                if(Vector3.Distance(c.transform.position, AI.instance.targets[onlineIndex].transform.position) < 1) {
                    AI.instance.timers[onlineIndex] = -0.1f;
                }
            }
        }
        
        if(AI.instance.timers[onlineIndex] < 0) {
            // The wait before the next re-pick is scaled by difficulty; for example, diff 0.5
            // gives 1.5–5 seconds.
            AI.instance.timers[onlineIndex] = UnityEngine.Random.Range(3f, 10f) * diff;
            
            AI.instance.state[onlineIndex] = 0;
            
            // Only AIs with difficulty above 0.6 can switch to chasing a goober, and then only on
            // about one re-pick in ten.
            if(diff > 0.6f && UnityEngine.Random.value > 0.9f)
                AI.instance.state[onlineIndex] = 1;
            
            switch(AI.instance.state[onlineIndex]) {
                case 0:
                    AI.instance.targets[onlineIndex] = targets[UnityEngine.Random.Range(0, targets.Count)].transform;
                    break;
                case 1:
                    AI.instance.targets[onlineIndex] = AI.instance.GetGooberTarget(onlineIndex);
                    break;
            }
        }
        
        // Falls back to a random target when GetGooberTarget returned null or no target has been
        // set yet.
        if(AI.instance.targets[onlineIndex] == null) {
            AI.instance.state[onlineIndex] = 0;
            AI.instance.targets[onlineIndex] = targets[UnityEngine.Random.Range(0, targets.Count)].transform;
        }

        if(AI.instance.state[onlineIndex] == 0) {
            c._movement = AI.instance.MoveTowardsTarget(c.transform, AI.instance.targets[onlineIndex]);
        } else if(AI.instance.state[onlineIndex] == 1) {
            c._movement = AI.instance.MoveTowardsTarget(c.transform, AI.instance.targets[onlineIndex]);

            // Punches once within 1.5 units.
            if(Vector3.Distance(c.transform.position, AI.instance.targets[onlineIndex].transform.position) < 1.5f) {
                c._punch = true;
            }
        }
    }
    
    public List<int> CalculateScores() {
        return scores;
    }
    
    public override void UpdateGameTimeText(float time) {
        base.UpdateGameTimeText(Mathf.Max(0, timeLimit - time));
        gameTimerClock.fillAmount = Mathf.Clamp01(1f - (time / timeLimit));
    }

    public override void SetMusicTimescale() {
        // Music speed rises linearly from 1 at the start to 1.5 at the time limit; halfway through
        // it is 1.25.
        AudioManager.instance.SetMusicSpeed(1f + (gameTime / timeLimit) * 0.5f);
    }

    public override void SetupPlayer(int i) {
        base.SetupPlayer(i);

        NetworkedGooberController c = PlayerManager.instance.players[i].player.GetComponent<NetworkedGooberController>();
        c.ragdollingGetUpDelay = 0.6f;
        c.maxSpeed -= 1;
    }

    public override void ProcessCollisionEnter(GameObject gameObject, Collision other, String id) {
        base.ProcessCollisionEnter(gameObject, other, id); 
        // Target touches before the round starts are ignored.
        if(!gameStarted)
            return;
        
        if(id == "Color") {
            NetworkedGooberController c = other.gameObject.transform.root.gameObject.GetComponent<NetworkedGooberController>();
            
            // Only the peer that owns the touching entity sends the event, so one touch produces
            // one network message.
            if(c != null && c.entity.isOwner) {
                SendTileEvent(c.onlineIndex, gameObject.GetComponent<TargetVFX>().index);
            }
        }
    }

    public void SendTileEvent(int onlineIndex, int tileNum) {
        TileBrawl_TargetEvent ev = TileBrawl_TargetEvent.Create();
        ev.onlineIndex = onlineIndex;
        ev.tileNum = tileNum;
        ev.Send();
    }

    public void ReceiveTileEvent(int onlineIndex, int tileNum) {
        Renderer r = targets[tileNum].r;
        // Ownership changes only when the toucher's colour differs from the target's current
        // colour, so the current owner touching it again does not re-trigger Glow.
        if(PlayerManager.instance.players[onlineIndex].playerColor != r.material.color) {
            r.material.color = PlayerManager.instance.players[onlineIndex].playerColor;
            targets[tileNum].owner = onlineIndex;
            targets[tileNum].Glow();
        }
    }

    public override void ProcessTriggerEnter(GameObject gameObject, Collider other, String id) {
        base.ProcessTriggerEnter(gameObject, other, id);
        if(id == "Ragdoll" && other.gameObject.GetComponent<PhysicalCharacterController>() != null) {
            other.gameObject.GetComponent<PhysicalCharacterController>().EnterRagdoll();
        }
        
        if(id == "Respawn" && other.gameObject.transform.root.gameObject.GetComponent<Character>() != null) {
            // A character entering a "Respawn" trigger is killed with DeathType.NONE.
            other.gameObject.transform.root.gameObject.GetComponent<Character>().character.GetComponent<PhysicalCharacterController>().Die(DeathType.NONE, 0, 0, 0);
        }
        
        if(id == "AIJump" && other.gameObject.transform.root.gameObject.GetComponent<Character>() != null && other.gameObject.transform.root.gameObject.GetComponent<Character>().character.GetComponent<ControllerAI>() != null) {
            // Sets useJump on AI-controlled characters that enter an "AIJump" trigger.
            other.gameObject.transform.root.gameObject.GetComponent<Character>().character.GetComponent<ControllerAI>().useJump = true;
        }
    }
}
