/*
 * Runs a minigame in which each goober keeps moving in one of four axis directions. Update fills
 * in controllers as needed, turns a human's stick into a direction, and gives AI players a random
 * direction for a random 0.1-1.5 s. Both are moved through ControllerAI. Triggers named Ragdoll_0
 * to Ragdoll_3 kill any character whose player number differs from the trigger's. SetupPlayer sets
 * the owner of each player's TrailRendererCollider and gives its trail the player colour.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using RootMotion.Dynamics;
using System;

public class GameManager_Speedforce : GameManagerBase {

	public List<PhysicalCharacterController> controllers = new List<PhysicalCharacterController> () {null, null, null, null};
	/// <summary>
	/// Direction codes for GetDir: 0 is +X, 1 is +Z, 2 is -X, 3 is -Z; any other value gives no
	/// movement.
	/// </summary>
	public List<int> directions = new List<int> () { 0, 0, 0, 0 };
	/// <summary>
	/// Seconds until each AI next picks a direction.
	/// </summary>
	public List<float> moveTimers = new List<float> () { 0, 0, 0, 0 };

	public override void Start () {
		base.Start();
		
		for (int i = 0; i < 4; i++) {
			directions[i] = UnityEngine.Random.Range (0, 3);
		}
	}

	public Vector3 GetDir (int dir) {
		switch (dir) {
			case 0: return Vector3.right;
			case 1: return Vector3.forward;
			case 2: return Vector3.left;
			case 3: return Vector3.back;
			default: return Vector3.zero;
		}
	}

	public override void Update () {
		base.Update ();

		if (!gameStarted) return;

		float dt = Chronos.Timekeeper.instance.Clock ("Global Time").deltaTime;
		
		for (int i = 0; i < moveTimers.Count; i++) {
			moveTimers[i] -= dt;
		}
		
		for (int n = 0; n < 4; n++) {
			// Finds the controller here if the slot is still empty once the player object exists.
			if (controllers[n] == null && PlayerManager.instance.players[n].player != null) {
				controllers[n] = PlayerManager.instance.players[n].player.GetComponent<Character>().character.GetComponent<PhysicalCharacterController>();
			}
			if (controllers[n] != null) {
				if (!PlayerManager.instance.players[n].isAI) {
					Rewired.Player p = ControllerInput.instance.GetPlayer(n);
					
					float x = ControllerInput.instance.GetAxis("Left Stick X", n);
					float y = ControllerInput.instance.GetAxis("Left Stick Y", n);
					
					Debug.Log(x + " : " + y);
					
					// The larger axis wins, with a 0.25 dead zone; for example, x = 0.6 and y =
					// -0.3 gives 0, while x = 0.1 and y = 0.2 gives -1, as do equal magnitudes.
					int newDir = -1;
					if (Mathf.Abs(x) > Mathf.Abs(y)) {
						if (x > 0.25f) {
							newDir = 0;
						} else if (x < -0.25f) {
							newDir = 2;
						}
					} else if (Mathf.Abs(x) < Mathf.Abs(y)) {
						if (y > 0.25f) {
							newDir = 1;
						} else if (y < -0.25f) {
							newDir = 3;
						}
					}
					
					Debug.Log(newDir);
					// The stick changes the direction; with no new one the goober keeps going the
					// way it has, from its starting direction on.
					if (newDir != directions[n] && newDir != -1) {
						directions[n] = newDir;
					}
					// Human players are steered through ControllerAI in the same way as AI
					// players, by setting useMove and moveDir.
					ControllerAI ai = controllers[n].GetComponent<ControllerAI>();
					ai.useMove = true;
					ai.moveDir = GetDir(directions[n]);
				} else {
					// AI
					if (moveTimers[n] <= 0) {
						// A new random direction is held for a random time from 0.1 to 1.5
						// seconds.
						directions[n] = UnityEngine.Random.Range (0, 3);
						moveTimers[n] = UnityEngine.Random.Range (0.1f, 1.5f);
					}
					
					ControllerAI ai = controllers[n].GetComponent<ControllerAI>();
					ai.useMove = true;
					ai.moveDir = GetDir(directions[n]);
				}
			}
		}
		
		// Game over is not triggered while a level is loading.
		if (gameTime > timeLimit && !TransitionManager.instance.isLoadingLevel) {
			GameOver (CalculateScores ());
		}
	}
	
	/// <summary>
	/// Returns a random slot whose controller is neither dead nor ragdolling, or -1 when there is
	/// none.
	/// </summary>
	public int GetRandomAlivePlayer () {
		List<int> alive = new List<int> ();
		for (int i = 0; i < 4; i++) {
			// Empty slots are skipped.
			if (controllers[i] != null && !controllers[i].dead && !controllers[i].ragdolling) {
				alive.Add(i);
			}
		}
		
		if (alive.Count == 0) return -1;
		return alive [UnityEngine.Random.Range (0, alive.Count)];
	}

	public override void UpdateGameTimeText (float time) {
		base.UpdateGameTimeText (Mathf.Max (0.0f, timeLimit - time));
		gameTimerClock.fillAmount = Mathf.Clamp01 (1.0f - (time / timeLimit));
	}

	public List<int> CalculateScores () {
		return scores;

	}

	public override void ProcessCollisionEnter (GameObject gameObject, Collision other, string id) {
		base.ProcessCollisionEnter (gameObject, other, id);

	}

	public override void ProcessTriggerEnter (GameObject gameObject, Collider other, string id) {
		base.ProcessTriggerEnter (gameObject, other, id);
		// Each Ragdoll_n trigger kills other players' characters that enter it, keeping their
		// velocity; player n itself is unaffected.
		if (id == "Ragdoll_0") {
			Character c = other.gameObject.transform.root.GetComponent<Character>();
			if (c != null) {
				int player = c.character.GetComponent<ControllerLogicBase>().playerNum;
				if (player != 0) {
					c.character.GetComponent<PhysicalCharacterController>().Die(DeathType.MAINTAIN_VELOCITY, 0, 0, 0);
				}
			}
		} else if (id == "Ragdoll_1") {
			Character c = other.gameObject.transform.root.GetComponent<Character>();
			if (c != null) {
				int player = c.character.GetComponent<ControllerLogicBase>().playerNum;
				if (player != 1) {
					c.character.GetComponent<PhysicalCharacterController>().Die(DeathType.MAINTAIN_VELOCITY, 0, 0, 0);
				}
			}
		} else if (id == "Ragdoll_2") {
			Character c = other.gameObject.transform.root.GetComponent<Character>();
			if (c != null) {
				int player = c.character.GetComponent<ControllerLogicBase>().playerNum;
				if (player != 2) {
					c.character.GetComponent<PhysicalCharacterController>().Die(DeathType.MAINTAIN_VELOCITY, 0, 0, 0);
				}
			}
		} else if (id == "Ragdoll_3") {
			Character c = other.gameObject.transform.root.GetComponent<Character>();
			if (c != null) {
				int player = c.character.GetComponent<ControllerLogicBase>().playerNum;
				if (player != 3) {
					c.character.GetComponent<PhysicalCharacterController>().Die(DeathType.MAINTAIN_VELOCITY, 0, 0, 0);
				}
			}
		}
	}

	public override void SetupPlayer (int i) {
		base.SetupPlayer (i);

		PhysicalCharacterController pcc = PlayerManager.instance.players[i].player.GetComponent<Character>().character.GetComponent<PhysicalCharacterController>();
		controllers[i] = pcc;
		
		// Expects a TrailRendererCollider under the character; it is given this slot as owner, and
		// its trail is given the player colour.
		TrailRendererCollider trc = pcc.GetComponentInChildren<TrailRendererCollider>();
		trc.playerOwner = i;
		TrailRenderer tr = trc.GetComponent<TrailRenderer>();
		tr.material.color = PlayerManager.instance.players[i].playerColor;
	}
}
