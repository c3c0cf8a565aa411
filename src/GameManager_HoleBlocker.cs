/*
 * Runs a four-player minigame in which holes open one at a time and players score by reaching an
 * open hole. Update counts down a global timer and per-hole cooldowns, and every 3 seconds
 * ChooseRandomHole opens one hole whose cooldown has run out. FixedUpdate pushes each player's
 * rigidbody from the left stick, with a dash on a cooldown, or steers AI players toward a randomly
 * picked active hole. A character entering a "Goal" trigger earns 200 points, capped at 1000, is
 * launched upward, and the hole closes with a one-second cooldown. holes, holesTimers and
 * holesActive are parallel lists indexed by hole, sized in Start.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using RootMotion.Dynamics;
using System;

public class GameManager_HoleBlocker : GameManagerBase {

	public GameObject explosionPrefab;
	/// <summary>
	/// Indexed by player slot 0-3; a slot stays null until SetupPlayer fills it, and FixedUpdate
	/// skips null slots.
	/// </summary>
	public List<Rigidbody> controllers = new List<Rigidbody> () {null, null, null, null};
	public float forceScale = 1;
	/// <summary>
	/// Per-player dash cooldown in seconds; a dash is allowed once it reaches zero or below.
	/// </summary>
	public List<float> dashTimer = new List<float> () { 0, 0, 0, 0 };
	public List<MovementSequencer> holes = new List<MovementSequencer>();
	/// <summary>
	/// Seconds until each hole may be chosen again; set to 1000 while a hole is open so it is not
	/// re-chosen, and reset to 1 when a goal closes it.
	/// </summary>
	public List<float> holesTimers = new List<float>();
	/// <summary>
	/// Countdown to the next hole opening; the first opening comes after 1 second, later ones every
	/// 3.
	/// </summary>
	public float timer = 1;
	public List<bool> holesActive = new List<bool>();
	/// <summary>
	/// Hole index each AI is heading for, or -1 when it has none.
	/// </summary>
	public List<int> aiTargets = new List<int>() {-1, -1, -1, -1};
	public override void Start () {
		base.Start();
		// All holes begin closed, with a cooldown of 0, so every hole is a candidate for the first
		// pick.
		for (int i = 0; i < holes.Count; i++) {
			holesTimers.Add(0);
			holesActive.Add(false);
		}
	}
	
	public override void Update () {
		base.Update ();

		if (!gameStarted) return;

		float dt = Chronos.Timekeeper.instance.Clock ("Global Time").deltaTime;

		timer -= dt;
		// Cooldowns keep falling below zero; any value at or below zero counts as available.
		for (int i = 0; i < holesTimers.Count; i++) {
			holesTimers[i] -= dt;
		}

		if (timer <= 0) {
			timer = 3f;
			ChooseRandomHole();
		}

		if (gameTime > timeLimit && !TransitionManager.instance.isLoadingLevel) {
			GameOver (CalculateScores ());
		}
	}

	public void ChooseRandomHole () {
		List<int> holesToChooseFrom = new List<int>();

		// With no expired cooldowns the pick is skipped, but Update has already reset the timer to
		// 3, so the next try comes 3 seconds later.
		for (int i = 0; i < holesTimers.Count; i++) {
			if (holesTimers[i] <= 0) {
				holesToChooseFrom.Add(i);
			}
		}

		if (holesToChooseFrom.Count == 0) {
			return;
		}

		// Shuffling and taking the first element gives a uniform random pick among the candidates.
		holesToChooseFrom.Shuffle(new System.Random (System.DateTime.Now.Millisecond));

		int selected = holesToChooseFrom[0];
		holes[selected].GotoAndPlay(0f);
		holesTimers[selected] = 1000f;
		holesActive[selected] = true;

		Renderer r = holes[selected].GetComponent<Renderer>();
		// Keeps the glow colour and only raises its alpha to 1; a goal later sets the alpha back
		// to 0.
		Color c = r.material.GetColor("_Glow");
		Color finalColor = new Color(c.r, c.g, c.b, 1f);
		r.material.SetColor("_Glow", finalColor);

		// The root object's renderer gets the same glow colour as the hole.
		Renderer r2 = holes[selected].transform.root.GetComponent<Renderer>();
		r2.material.SetColor("_Glow", finalColor);
	}

	public override void FixedUpdate () {
		float delta = Chronos.Timekeeper.instance.Clock("Global Time").fixedDeltaTime;

		for (int n = 0; n < 4; n++) {
			if (controllers[n] != null) {
				if (!PlayerManager.instance.players[n].isAI) {
					Rewired.Player p = ControllerInput.instance.GetPlayer(n);

					// Stick X maps to world X and stick Y to world Z, scaled by forceScale as a
					// continuous push.
					Vector3 force = new Vector3(
						ControllerInput.instance.GetAxis("Left Stick X", n),
                        0f,
						ControllerInput.instance.GetAxis("Left Stick Y", n));
					controllers[n].AddForce(force * forceScale);
					dashTimer[n] -= delta;
					if (dashTimer[n] <= 0 && ControllerInput.instance.GetButtonDown("A", n)) {
						// The dash adds 0.4 times the scaled stick vector as an instant velocity
						// change; with a centred stick it adds nothing but still starts the 2.5 s
						// cooldown.
						controllers[n].AddForce(force * forceScale * 0.4f, ForceMode.VelocityChange);
						dashTimer[n] = 2.5f;
					}
				} else {

					// AI
					if (aiTargets[n] == -1) {
						// An AI without a target picks a random open hole; if none is open it does
						// nothing this step.
						List<int> holesToChooseFrom = new List<int>();
						
						for (int i = 0; i < holesActive.Count; i++) {
							if (holesActive[i]) {
								holesToChooseFrom.Add(i);
							}
						}
						
						if (holesToChooseFrom.Count > 0) {
							
							holesToChooseFrom.Shuffle(new System.Random ());

							aiTargets[n] = holesToChooseFrom[0];
						}
					} else {
						// The AI is pushed toward its hole at 0.75 times forceScale; once that
						// hole closes, the target is cleared so the next step picks again.
						if (holesActive[aiTargets[n]]) {
							Vector3 dir = holes[aiTargets[n]].transform.position - controllers[n].transform.position;
							dir = dir.normalized;
							controllers[n].AddForce(dir * forceScale * 0.75f);
						} else {
							aiTargets[n] = -1;
						}
					}
				}
			} 
		}

		base.FixedUpdate ();
	}

    public override void UpdateGameTimeText(float time) {
		// Shows the remaining time, never below 0.
		base.UpdateGameTimeText (Mathf.Max (0.0f, timeLimit - time));
		// The clock image drains from full to empty over timeLimit; for example, 30 s into a 60 s
		// game gives 0.5.
		gameTimerClock.fillAmount = Mathf.Clamp01 (1.0f - (time / timeLimit));
	}

	public List<int> CalculateScores () {
		return scores;

	}

	public override void ProcessCollisionEnter (GameObject gameObject, Collision other, string id) {
		base.ProcessCollisionEnter (gameObject, other, id);

		if (id == "Bumper") {
			ProcessCollision pc = other.gameObject.GetComponent<ProcessCollision>();
			
			// An explosion and metal sound occur only when both colliding objects are bumpers,
			// placed at the first contact point.
			if (pc != null && pc.id == "Bumper") {
				CreateExplosion(other.contacts[0].point);
				AudioManager.instance.PlayMetalImpact (other.contacts[0].point);
			}
		}
	}

	public void CreateExplosion (Vector3 pos) {
		if (explosionPrefab == null) return;

		GameObject explosion = Instantiate(explosionPrefab, pos, Quaternion.identity);
		// The prefab is expected to carry a ScreenShaker.
		explosion.GetComponent<ScreenShaker>().intensity = 1f;
	}

	public override void ProcessTriggerEnter (GameObject gameObject, Collider other, string id) {
		base.ProcessTriggerEnter (gameObject, other, id);
		Debug.Log("Trigger enter: " + id);
		if (id == "Goal") {
			// The scoring player is found through the root Character of whatever entered the goal.
			Character c = other.gameObject.transform.root.GetComponent<Character>();
			if (c != null) {
				int player = c.character.GetComponent<ControllerLogicBase>().playerNum;
				scoresText.CreatePopup("+200", scoresText.text[player].transform.position, canvas.transform, PlayerManager.instance.players[player].playerColor, true);
				scores[player] += 200;
				// For example, 900 + 200 = 1100 is clamped to 1000.
				if (scores[player] > 1000) {
					scores[player] = 1000;
				}
				c.character.GetComponent<Rigidbody>().AddForce(25f * Vector3.up, ForceMode.VelocityChange);

				gameObject.transform.root.GetComponentInChildren<MovementSequencer>().GotoAndPlay(0.501f);
				MovementSequencer ms = gameObject.transform.root.GetComponentInChildren<MovementSequencer>();
				Renderer r = ms.GetComponent<Renderer>();
				Color c2 = r.material.GetColor("_Glow");
				// Setting the glow alpha to 0 undoes the glow that ChooseRandomHole turned on.
				Color finalColor = new Color(c2.r, c2.g, c2.b, 0f);
				r.material.SetColor("_Glow", finalColor);

				Renderer r2 = ms.transform.root.GetComponent<Renderer>();
				r2.material.SetColor("_Glow", finalColor);
				// Matches the sequencer to its hole index, marking it inactive with a 1 second
				// cooldown before it can be picked again.
				for (int i = 0; i < holes.Count; i++) {
					if (ms == holes[i]) {
						holesTimers[i] = 1;
						holesActive[i] = false;
					}
				}
			}
		}
	}

	public override void SetupPlayer (int i) {
		base.SetupPlayer (i);

		// Stores the character's Rigidbody for this slot and gives every SetColorFromCharacter
		// beneath it the player number.
		Rigidbody gc = PlayerManager.instance.players[i].player.GetComponent<Character>().character.GetComponent<Rigidbody>();
		controllers[i] = gc;
		
		SetColorFromCharacter[] cfcs = gc.GetComponentsInChildren<SetColorFromCharacter>();
		for (int c = 0; c < cfcs.Length; c++) {
			cfcs[c].playerNum = i;
		}
	}
}
