/*
 * Runs a keep-the-crown round. On the server, the first character to enter the crown pickup
 * trigger becomes crowned, and a punch or kick on the crowned player passes the crown to the
 * attacker. Each change is broadcast as a Game_TriggerAction event carrying the new holder's
 * online index. RecieveCrownedEvent applies a crown change by hiding the collectable and disabling
 * attacks for a local holder, while Punched gives attacks back to a local victim. Update credits
 * held time to the holder and keeps the crown on their body, and RunAI picks each bot's behavior
 * from who holds the crown. SetupPlayer must register a controller before Update, RunAI or
 * GetRandomPlayer read that slot.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameManager_BrawlKing : GameManagerBase {
	public GameObject sphereMarker;

	public GameObject collectable;
	public GameObject crown;
	public GameObject spotlight;

	/// <summary>
	/// Chronos global-time clock, fetched once in Awake. Every delta here comes from it, so scoring
	/// and AI timers follow that clock's time scale.
	/// </summary>
	private Chronos.Clock clock;

	public float allDeadTimer = 2;

	public List<float> playerDeathTimes = new List<float> () { 0, 0, 0, 0 };

	public float startupDelay = 4;

	public List<int> targets = new List<int> { -1, -1, -1, -1 };

	public List<NetworkedGooberController> controllers = new List<NetworkedGooberController>() { null, null, null, null };

	public List<float> wanderTimers = new List<float> { 0, 0, 0, 0 };
	public List<int> wanderTargets = new List<int> { -1, -1, -1, -1 };
	public List<Transform> wanderTargetTransforms = new List<Transform>();
	public List<bool> canAttack = new List<bool> { true, true, true, true };
	
	/// <summary>
	/// Online index (0 to 3) of the crown holder, or -1 while the crown is unclaimed. It also
	/// indexes scoreTimes and controllers.
	/// </summary>
	public int crowned = -1;

	/// <summary>
	/// Seconds each player has held the crown; scores are derived from these.
	/// </summary>
	public List<float> scoreTimes = new List<float> { 0, 0, 0, 0 };


	public Vector3 crownOffset = new Vector3();
	public Vector3 spotlightOffset = new Vector3();

	public float rotationSpeed = 1f;


	public override void Awake () {

		base.Awake();
		AudioManager.instance.sillyImpactsLimitTimer = 0.1f;
		clock = Chronos.Singleton<Chronos.Timekeeper>.instance.Clock("Global Time");
	}
 
	public override void Start () {
		base.Start();
		// Resets all four bot states to -1 so RunAI's first pass moves each bot into the
		// collectable-seeking state with a short delay.
		AI.instance.state[0] = -1;
		AI.instance.state[1] = -1;
		AI.instance.state[2] = -1;
		AI.instance.state[3] = -1;
	}

	public override void Update () {
		base.Update();

		if (!gameStarted) {
			return;
		}

		float delta = clock.deltaTime;
		startupDelay -= delta;
		if (startupDelay <= 0) {
		}

		// Only the server accumulates crown time and rewrites scores, and only before the time
		// limit.
		if (BoltNetwork.isServer && !gameOver && gameTime < timeLimit) {
			if (crowned != -1) {
				scoreTimes[crowned] += delta;
			}
			for (int i = 0; i < 4; i++) {
				// Scores are 50 points per second held, rounded: 3.2 s gives 160.
				scores[i] = Mathf.RoundToInt(scoreTimes[i] * 50);
			}
		}

		if (crowned != -1) {
			// When the holder has no registered controller, the method returns here, so
			// UpdateScores and the time-limit check are skipped for this frame.
			if (controllers[crowned] == null) {
				return;
			}
			NetworkedGooberController target = controllers[crowned];
			if (target == null) {
				return;
			}
			// The first ragdoll muscle's joint is the body anchor; crownOffset places the crown
			// relative to it.
			Vector3 position = target.ragdoll.muscles[0].joint.transform.position;


			crown.transform.position = position + crownOffset;
		}

		UpdateScores();
		

		
		if (gameTime > timeLimit) {
			GameOver(CalculateScores());
		}
	}

	

 	public override void RunAI(GameObject ai) {
		base.RunAI(ai);
		float delta = clock.deltaTime;
		if (gameTime > timeLimit) {
			return;
		}


		int index = ai.GetComponent<NetworkedGooberController>().onlineIndex;
		ControllerLogicBase controller = controllers[index].GetComponent<ControllerLogicBase>();

		wanderTimers[index] -= delta;

		// state determine

		if (crowned == -1) {
			// While nobody is crowned, a bot leaves the initial -1 state once. It enters state 0
			// with a one-second wander timer before heading for the collectable, and keeps state 0
			// until someone is crowned.
			if (AI.instance.state[index] == -1) {
				AI.instance.state[index] = 0;
				wanderTimers[index] = 1.0f;
			}
		} else if (crowned == index) {
			// The holder stalls in state 2 and every other bot chases the holder in state 1. This
			// is recomputed on every call, so states follow the crown immediately.
			AI.instance.state[index] = 2;
		} else {
			AI.instance.state[index] = 1;
		}

		switch (AI.instance.state[index]) {
			case 0:
				// move towards the collectable
				if (wanderTimers[index] <= 0) {
					controller._movement = AI.instance.MoveTowardsTarget(controller.transform, collectable.transform);
				}
				break;

			case 1:
				controller._movement = AI.instance.MoveTowardsTarget(controller.transform, controllers[crowned].transform);
				// An attack fires only when a random roll beats the bot's AI curve value, then
				// splits evenly between kick and punch. A curve value of 0.9 attacks on about 10%
				// of calls.
				if (Random.value > GetAICurve(index)) {
					if (Random.value < 0.5f) {
						controller._kick = true;
					} else {
						controller._punch = true;
					}
				}
				break;

			case 2:
				// move to random target, stalling
				if (wanderTargets[index] == -1) {
					// A waypoint is drawn on the first pass, and a new one whenever the holder
					// gets within 1 unit of the current one, so it keeps hopping between random
					// wander targets.
					wanderTargets[index] = Random.Range(0, wanderTargetTransforms.Count);
				} else {
					controller._movement = AI.instance.MoveTowardsTarget(controller.transform, wanderTargetTransforms[wanderTargets[index]]);
				}
				float distance = Vector3.Distance(controller.transform.position, wanderTargetTransforms[wanderTargets[index]].position);
				if (distance < 1) {
					wanderTargets[index] = Random.Range(0, wanderTargetTransforms.Count);
				}
				break;
		}
		
	}

	/// <summary>
	/// Returns a random index among occupied, non-ragdolling slots other than ignore, or -1 if none
	/// remain. Example: with ignore 2, slot 0 ragdolling and slot 3 empty, only 1 is left.
	/// </summary>
	public int GetRandomPlayer(int ignore = -1) {
		List<int> possibilities = new List<int>() { 0, 1, 2, 3 };
		possibilities.Remove(ignore);
		for (int i = 0; i < 4; i++) {
			if (controllers[i] != null) {
				if (controllers[i].ragdolling) {
					possibilities.Remove(i);
				}
			} else {
				possibilities.Remove(i);
			}
				
		}
		if (possibilities.Count == 0) {
			return -1;
		}
		return possibilities[Random.Range(0, possibilities.Count)];
	}

	public List<int> CalculateScores() {
		return scores;
	}

	public override void UpdateGameTimeText(float time) {
		// Shows time remaining instead of elapsed, floored at 0, and drains the clock fill from 1
		// to 0. With a 60 s limit at 45 s, it shows 15 and the fill is 0.25.
		base.UpdateGameTimeText(Mathf.Max(0, timeLimit - time));
		gameTimerClock.fillAmount = Mathf.Clamp01(1 - time / timeLimit);
	}

	public override void SetMusicTimescale() {
		// Music speeds up linearly from 1x at the start to 1.5x at the time limit, so it plays at
		// 1.25x halfway through.
		AudioManager.instance.SetMusicSpeed(1 + gameTime / timeLimit * 0.5f);
	}

	public void Punched(int puncher, int punchee) {
		BoltConsole.Write("PUNCHED: puncher: " + puncher + " : " + punchee);
		// A local victim gets kick and punch re-enabled when hit, undoing the lock applied while
		// they held the crown.
		if (PlayerManager.instance.players[punchee].isEnabled && PlayerManager.instance.players[punchee].isLocal) {
			ControllerPlayer controller = PlayerManager.instance.players[punchee].player.GetComponent<ControllerPlayer>();
			if (controller != null) {
				controller.enableKick = true;
				controller.enablePunch = true;
			}
		}
		if (BoltNetwork.isServer) {
			if (crowned != -1) {
				// Only a hit on the current holder moves the crown, and only the server decides
				// and broadcasts the change. Hits while nobody is crowned change nothing.
				if (crowned == punchee) {
					crowned = puncher;
					Game_TriggerAction evnt = Game_TriggerAction.Create();
					evnt.onlineIndex = crowned;
					evnt.Send();
				}
			}
		}
	}

	public void RecieveCrownedEvent(int onlineIndex) {
		collectable.gameObject.SetActive(false);

		// Kick and punch are disabled only when the new holder is a local player, so the holder
		// cannot attack while crowned.
		if (PlayerManager.instance.players[onlineIndex].isEnabled && PlayerManager.instance.players[onlineIndex].isLocal) {
			ControllerPlayer controller = PlayerManager.instance.players[onlineIndex].player.GetComponent<ControllerPlayer>();
			if (controller != null) {
				controller.enableKick = false;
				controller.enablePunch = false;
			}
		}

		crowned = onlineIndex;
		DLog.Log(string.Format("Player {0} is now crowned!", onlineIndex));
	}

	public override void SetupPlayer (int i) {
		BoltConsole.Write("----------------------- Setting up player: " + i);
		base.SetupPlayer(i);
		NetworkedGooberController controller = PlayerManager.instance.players[i].player.GetComponent<NetworkedGooberController>();
		controller.ragdollingGetUpDelay = 1f;
		// Both punches and kicks route to Punched with the attacker's and victim's indices.
		controller.onPunched = Punched;
		controller.onKicked = Punched;
		controllers[i] = controller;
	}

	public override void ProcessCollisionEnter (GameObject gameObject, Collision other, string id) {
		base.ProcessCollisionEnter(gameObject, other, id);

		if (!gameStarted) {
			return;
		}
		if (id == "Color") {
			// Recolors a "Color" target to the touching character's color. It glows only when the
			// color actually changes, so repeated touches by the same character do nothing.
			if (other.gameObject.transform.root.gameObject.GetComponent<Character>() != null) {
				Color characterColor = other.gameObject.transform.root.gameObject.GetComponent<Character>().character.GetComponent<CharacterModel>().characterColor;
				Renderer r = gameObject.GetComponent<Renderer>();
				if (characterColor != r.material.color) {
					r.material.color = characterColor;
					gameObject.GetComponent<TargetVFX>().Glow();
				}
			}
		}
	}

	public override void ProcessTriggerEnter (GameObject gameObject, Collider other, string id) {
		base.ProcessTriggerEnter(gameObject, other, id);
		if (id == "Ragdoll") {
			if (other.gameObject.GetComponent<PhysicalCharacterController>() != null) {
				other.gameObject.GetComponent<PhysicalCharacterController>().EnterRagdoll();
			}
		}

		// Respawn volumes kill the entering character through Die with no death type.
		if (id == "Respawn") {
			if (other.gameObject.transform.root.gameObject.GetComponent<Character>() != null) {
				other.gameObject.transform.root.gameObject.GetComponent<Character>().character.GetComponent<PhysicalCharacterController>().Die(DeathType.NONE, 0, 0, 0);
			}
		}

		if (id == "AIJump") {
			if (other.gameObject.transform.root.gameObject.GetComponent<Character>() != null) {
				// Sets useJump only on characters that carry an AI controller.
				if (other.gameObject.transform.root.gameObject.GetComponent<Character>().character.GetComponent<ControllerAI>() != null) {
					other.gameObject.transform.root.gameObject.GetComponent<Character>().character.GetComponent<ControllerAI>().useJump = true;
				}
			}
		}

		if (id == "CrownPickup" && BoltNetwork.isServer) {
			if (other.gameObject.GetComponent<NetworkedGooberController>() != null) {
				// The pickup crowns someone only while the crown is unclaimed; later transfers go
				// through Punched.
				if (crowned == -1) {
					crowned = other.gameObject.GetComponent<NetworkedGooberController>().onlineIndex;
					Game_TriggerAction evnt = Game_TriggerAction.Create();
					evnt.onlineIndex = crowned;
					evnt.Send();
				}
			}
		}
	}
}
