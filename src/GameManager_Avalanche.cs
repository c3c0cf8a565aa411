/*
 * Runs a descending-camera survival round in which, once the game starts, the main camera's root
 * sinks along y at cameraSpeed per second of the Chronos "Global Time" clock. Each frame, every
 * registered player who is neither ragdolling nor dead has a score that grows with elapsed time.
 * SetupPlayer fills the four-slot controllers list, which Update, AllDead, GetRandomAlivePlayer
 * and RunAI read by player index. The round ends at the time limit or when every registered player
 * is dead. Triggers with id "Ragdoll" kill the character that enters them.
 */
using System;
using System.Collections.Generic;
using Bolt;
using UnityEngine;
using Chronos;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using deVoid.UIFramework;

public class GameManager_Avalanche : GameManagerBase {
	/// <summary>
	/// Set after the first started frame so the screen shake is requested only once per round
	/// instead of every frame.
	/// </summary>
	private bool shaking;
	private Clock clock;

	/// <summary>
	/// One slot per player index 0–3; a slot stays null until SetupPlayer fills it, and every loop
	/// here skips null slots.
	/// </summary>
	public List<NetworkedGooberController> controllers = new List<NetworkedGooberController>() {
		null, null, null, null
	};
	/// <summary>
	/// Negative values move the camera down; at the default of -10 the camera root drops 10 units
	/// per clock second.
	/// </summary>
	public float cameraSpeed = -10;
	
	public List<Transform> targets = new List<Transform>();

	public override void Start() {
		base.Start();
		clock = Timekeeper.instance.Clock("Global Time");
	}

	public override void Update() {
		AudioManager.instance.gameJumpLandMod = 0.6f;
		base.Update();
		if(!gameStarted)
			return;

		if(!shaking) {
			ScreenShake.instance.Shake(0.3f, 50, false);
			shaking = true;
		}
		
		// Uses the Chronos clock rather than Time.deltaTime, so the camera's descent follows that
		// clock's time scale.
		float delta = clock.deltaTime;

		Vector3 pos = Camera.main.transform.root.position;
		pos.y += cameraSpeed * delta;
		Camera.main.transform.root.position = pos;
		
		for(int i = 0; i < 4; i++) {
			if(controllers[i] != null && !controllers[i].ragdolling && !controllers[i].dead) {
				// Score is elapsed time as a fraction of timeLimit minus half a second, scaled to
				// 1000. For example, with timeLimit 60 and gameTime 29.75 the score is 29.75 /
				// 59.5 * 1000 = 500. A player who ragdolls or dies stops being updated, so their
				// last value stays.
				scores[i] = (int)(gameTime / (timeLimit - 0.5f) * 1000);
				if(scores[i] > 1000) scores[i] = 1000;
				if(scores[i] < 0) scores[i] = 0;
			}
		}
		
		UpdateScores();
		if(gameTime > timeLimit)
			GameOver(CalculateScores());
		
		if(AllDead())
			GameOver(CalculateScores());
	}


	public override void RunAI(GameObject ai) {
		base.RunAI(ai);
		
		if(gameTime > timeLimit)
			return;

		float delta = clock.deltaTime;
		int onlineIndex = ai.GetComponent<NetworkedGooberController>().onlineIndex;
		ControllerLogicBase c = characters[onlineIndex] != null ? characters[onlineIndex].GetComponent<ControllerLogicBase>() : null;
		float diff = PlayerManager.instance.players[onlineIndex].aiDifficulty;
		
		// The AI timer counts down even when the character is missing.
		AI.instance.timers[onlineIndex] -= delta;
		
		if(characters[onlineIndex] == null) {
			return;
		}

		if(AI.instance.targets[onlineIndex] == null) {
			// Starts from index 0, then takes any target with a smaller vertical gap that also
			// lies below the controller.
			int closest = 0;
			for(int i = 0; i < targets.Count; i++) {
				if(Mathf.Abs(targets[i].position.y - controllers[onlineIndex].transform.position.y) <  Mathf.Abs(targets[closest].position.y - controllers[onlineIndex].transform.position.y)) {
					if(targets[i].transform.position.y < controllers[onlineIndex].transform.position.y) {
						closest = i;
					}
				}
			}
			
			AI.instance.targets[onlineIndex] = targets[closest];
		
			// With probability GetAICurve(onlineIndex), the choice is dropped, so the AI picks
			// again on a later call.
			if(UnityEngine.Random.value < GetAICurve(onlineIndex)) {
				AI.instance.targets[onlineIndex] = null;
			}
		}
		else {
			c._movement = AI.instance.MoveTowardsTarget(c.transform, AI.instance.targets[onlineIndex]);
			
			float dis = Vector3.Distance(AI.instance.targets[onlineIndex].position, controllers[onlineIndex].transform.position);
			if(dis < 0) {
				AI.instance.targets[onlineIndex] = null;
			}

			// Once the controller has fallen below its target, the target counts as passed and is
			// cleared so a lower one is chosen next.
			if(controllers[onlineIndex].transform.position.y < AI.instance.targets[onlineIndex].position.y) {
				AI.instance.targets[onlineIndex] = null;
			}
		}
		// For example, with the camera root at y 20 and the AI at y 4 the gap is 16, so movement
		// is switched off until the AI is back within 15 units.
		float camHeight = Camera.main.transform.root.position.y - controllers[onlineIndex].transform.position.y;
		if(camHeight > 15){
			c.enableMovement = false;
		} else{
			c.enableMovement = true;
		}
	}

	/// <summary>
	/// Ignores empty slots, so with no registered controllers this returns true.
	/// </summary>
	public bool AllDead() {
		for(int i = 0; i < controllers.Count; i++) {
			if(controllers[i] != null) {
				if(!controllers[i].dead) {
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Returns a random index of a player who is standing and alive, or -1 when there is none.
	/// </summary>
	public int GetRandomAlivePlayer() {
		List<int> p = new List<int>();
		
		for(int i = 0; i < 4; i++) {
			// Empty slots are skipped.
			if(controllers[i] != null && !controllers[i].dead && !controllers[i].ragdolling) {
				p.Add(i);
			}
		}

		if(p.Count == 0) {
			return -1;
		}
		
		return p[UnityEngine.Random.Range(0, p.Count)];
	}
	
	public override void UpdateGameTimeText(float time) {
		// Shows the remaining time, clamped at zero; with timeLimit 60 and time 15 the text gets
		// 45 and the clock fill is 0.75.
		base.UpdateGameTimeText(Mathf.Max(0, timeLimit - time));
		
		gameTimerClock.fillAmount = Mathf.Clamp01(1f - time / timeLimit);
	}

	public List<int> CalculateScores() {
		return scores;
	}

	public override void ProcessCollisionEnter(GameObject gameObject, Collision other, String id) {
		base.ProcessCollisionEnter(gameObject, other, id);
	}

	public override void ProcessTriggerEnter(GameObject gameObject, Collider other, String id) {
		base.ProcessTriggerEnter(gameObject, other, id);
		
		if(id == "Ragdoll") {
			NetworkedGooberController chararacter = other.gameObject.transform.root.GetComponent<NetworkedGooberController>();
			if(chararacter != null) {
				// The death velocity has a random horizontal spread of ±40 on x and z and a fixed
				// upward component of 40.
				Vector3 vel = new Vector3(UnityEngine.Random.Range(-40f, 40f), 40, UnityEngine.Random.Range(-40f, 40f));
				chararacter.GetComponent<NetworkedGooberController>().Die(vel);
			}
		}
	}

	public override void SetupPlayer(int i) {
		base.SetupPlayer(i);

		NetworkedGooberController c = PlayerManager.instance.players[i].player.GetComponent<NetworkedGooberController>();
		c.ragdollingGetUpDelay = 1f;
		c.dissolveStartTime = 1000;

		// Registering the controller here is what lets Update score this player and lets AllDead
		// and RunAI see them.
		controllers[i] = c;

		c.ragdoll.mode = RootMotion.Dynamics.PuppetMaster.Mode.Kinematic;
	}
}
