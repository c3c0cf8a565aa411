/*
 * Runs a washing round in which two spray zones wander around a center point and players standing
 * inside either zone accumulate score time. On the server, Update periodically picks a random
 * target for the first zone and the mirror point through the center for the second, then slides
 * both zones toward them at a speed read from a curve over game time. Every peer reads both zones'
 * overlapping triggers to add score time, toggles each zone's spray particles, and converts time
 * into capped scores. Those scores drive per-player dirt particles created in SetupPlayer. RunAI
 * retargets bots on a timer among wander points, other players and random points.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameManager_WhaleWashers : GameManagerBase  {
	public GameObject sphereMarker;

	public GameObject dirtPrefab;

	public Transform waterTransform;
	public Transform waterTransform2;

	public Transform center;

	/// <summary>
	/// Seconds until the server draws new zone targets. It starts at 0, so the first server frame
	/// draws targets immediately.
	/// </summary>
	private float waterTimer;

	public OverlappingTrigger waterTrigger;
	public OverlappingTrigger waterTrigger2;

	private Chronos.Clock clock;

	public float allDeadTimer = 2;

	public List<float> playerDeathTimes = new List<float> () { 0, 0, 0, 0 };

	public float startupDelay = 4;

	public List<NetworkedGooberController> controllers = new List<NetworkedGooberController>() { null, null, null, null };

	public List<float> wanderTimers = new List<float> { 0, 0, 0, 0 };
	public List<int> wanderTargets = new List<int> { -1, -1, -1, -1 };
	public List<Transform> wanderTargetTransforms = new List<Transform>();
	public List<bool> canAttack = new List<bool> { true, true, true, true };


	/// <summary>
	/// Per-player dirt effect instances, created in SetupPlayer and indexed by online index.
	/// </summary>
	public List<GameObject> dirtParticles = new List<GameObject>() { null, null, null, null };

	/// <summary>
	/// Minimum and maximum seconds between target redraws.
	/// </summary>
	public Vector2 waterTimerRange = new Vector2(2, 3);
	public AnimationCurve waterSpeed = new AnimationCurve();
	public float waterspeedScale = 0.1f;

	public Vector3 currentTarget = new Vector3();
	public Vector3 currentTarget2 = new Vector3();

	public float maxRadius = 1;
	/// <summary>
	/// Distance from the first zone's target at which the zone counts as arrived and a redraw is
	/// forced.
	/// </summary>
	public float targetTreshold = 1;

	/// <summary>
	/// Seconds each player has spent in a spray zone, multiplied by pointsScale.
	/// </summary>
	public List<float> scoreTimes = new List<float> { 0, 0, 0, 0 };

	[SerializeField]
	public List<ParticleSystem> sprayParticles = new List<ParticleSystem>();

	[SerializeField]
	public List<ParticleSystem> sprayParticles2 = new List<ParticleSystem>();

	public AnimationCurve particlesScoreCurve = new AnimationCurve();


	public List<Transform> randomTransforms = new List<Transform>();
	public float pointsScale = 1;


	public override void Awake () {

		base.Awake();
		AudioManager.instance.sillyImpactsLimitTimer = 0.1f;
		// Only the first trigger is looked up from waterTransform; waterTrigger2 keeps whatever
		// value it was given in the scene.
		waterTrigger = waterTransform.gameObject.GetComponent<OverlappingTrigger>();
		clock = Chronos.Singleton<Chronos.Timekeeper>.instance.Clock("Global Time");
	}
 
	public override void Start () {
		base.Start();
	}

	/// <summary>
	/// Sets the emission rate of every particle system under a player's dirt object to the curve
	/// value at percent. Players without a dirt object are skipped.
	/// </summary>
	public void SetDirtParticles(int onlineIndex, float percent) {
		if (dirtParticles[onlineIndex] == null) {
			return;
		}
		ParticleSystem[] particles = dirtParticles[onlineIndex].GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < particles.Length; i++) {
			ParticleSystem.EmissionModule emission =  particles[i].emission;
			emission.rateOverTime = particlesScoreCurve.Evaluate(percent);
		}
	}

	public void OnDrawGizmos() {
		Gizmos.DrawSphere(currentTarget, 0.1f);
	}

	public override void Update () {
		base.Update();

		float delta = Chronos.Singleton<Chronos.Timekeeper>.instance.Clock("Global Time").deltaTime;
		startupDelay -= Chronos.Singleton<Chronos.Timekeeper>.instance.Clock("Global Time").deltaTime;
		if (startupDelay <= 0) {
		}

		if (!gameOver) {

			if (BoltNetwork.isServer) {
				waterTimer -= delta;
				if (waterTimer <= 0) {
					waterTimer = Random.Range(waterTimerRange.x, waterTimerRange.y);
					// The angle is uniform over the full circle and the radius falls between 10%
					// and 100% of maxRadius, both measured in the horizontal plane around center.
					float angle = (Random.Range(-180f, 180f)) * Mathf.Deg2Rad;
					float radius = Random.Range(0.1f, 1f) * maxRadius;
					Vector2 direction = new Vector2(Mathf.Sin(angle) * radius, Mathf.Cos(angle) * radius);

					currentTarget = center.position + new Vector3(direction.x, 0, direction.y);

					// Adding pi places the second target diametrically opposite the first. For
					// example, angle 0 with radius 2 puts the first target at center + (0, 0, 2)
					// and the second at center + (0, 0, -2).
					float angle2 = (angle + 3.1415926535899999f);
					float radius2 = radius;
					Vector2 direction2 = new Vector2(Mathf.Sin(angle2) * radius2, Mathf.Cos(angle2) * radius2);

					currentTarget2 = center.position + new Vector3(direction2.x, 0, direction2.y);


				}

				// Both zones share this speed, taken from the curve at the current game time and
				// then scaled.
				float speedToTarget = waterSpeed.Evaluate(gameTime) * waterspeedScale;

				Vector3 target1 = currentTarget;
				target1.y = 0;
				Vector3 self1 = waterTransform.position;
				self1.y = 0;

				// The interpolation fraction is speed times delta over the remaining flat
				// distance, so each frame covers roughly speedToTarget * delta units; speed 0.2,
				// delta 0.02 and distance 2 give t = 0.002. Slerp swings the flat vectors around
				// the world origin, so the path bends rather than running straight. The zone's own
				// height is restored afterwards.
				Vector3 final1 = Vector3.Slerp(self1, target1, speedToTarget * delta / Vector3.Distance(self1, target1));
				final1.y = waterTransform.position.y;
				waterTransform.position = final1;

				Vector3 target2 = currentTarget2;
				target2.y = 0;
				Vector3 self2 = waterTransform2.position;
				self2.y = 0;

				Vector3 final2 = Vector3.Slerp(self2, target2, speedToTarget * delta / Vector3.Distance(self2, target2));
				final2.y = waterTransform2.position.y;
				waterTransform2.position = final2;


				// Arrival is measured on the first zone only, using its position before this
				// frame's move. When it is close enough, the timer is zeroed so both zones get new
				// targets next frame.
				float distance = Vector3.Distance(self1, target1);

				if (distance < targetTreshold) {
					waterTimer = 0;
				}
			}

			// Each player inside the first zone earns delta * pointsScale per frame, and
			// overlapping objects without a NetworkedGooberController are ignored. This scoring
			// runs on every peer, not only the server.
			for (int i = 0; i < waterTrigger.overlappingObjects.Count; i++) {
				if (waterTrigger.overlappingObjects[i] != null) {
					NetworkedGooberController controller = waterTrigger.overlappingObjects[i].GetComponent<NetworkedGooberController>();
					if (controller != null) {
						scoreTimes[controller.onlineIndex]  += delta * pointsScale;
					}
				}
			}

			// if no waterTrigger.overlappingObjects, turn off particles
			if (waterTrigger.overlappingObjects.Count == 0) {
				for (int i = 0; i < sprayParticles.Count; i++) {
					ParticleSystem.EmissionModule emission =  sprayParticles[i].emission;
					emission.enabled = false;
				}
			} else {
				for (int i = 0; i < sprayParticles.Count; i++) {
					ParticleSystem.EmissionModule emission =  sprayParticles[i].emission;
					emission.enabled = true;
				}
			}

			for (int i = 0; i < waterTrigger2.overlappingObjects.Count; i++) {
				if (waterTrigger2.overlappingObjects[i] != null) {
					NetworkedGooberController controller = waterTrigger2.overlappingObjects[i].GetComponent<NetworkedGooberController>();
					if (controller != null) {
						scoreTimes[controller.onlineIndex]  += delta * pointsScale;
					}
				}
			}

			// Applies the same on/off rule to the second zone's spray, based on its own trigger.
			if (waterTrigger2.overlappingObjects.Count == 0) {
				for (int i = 0; i < sprayParticles2.Count; i++) {
					ParticleSystem.EmissionModule emission =  sprayParticles2[i].emission;
					emission.enabled = false;
				}
			} else {
				for (int i = 0; i < sprayParticles2.Count; i++) {
					ParticleSystem.EmissionModule emission =  sprayParticles2[i].emission;
					emission.enabled = true;
				}
			}


			for (int i = 0; i < 4; i++) {
				// Twenty scaled seconds reach the 1000 cap. For example, 5 s gives 5 / 20 * 1000 =
				// 250, with the cast truncating any fraction.
				scores[i] = (int)(scoreTimes[i] / 20 * 1000);
				if (scores[i] > 1000) {
					scores[i] = 1000;
				}

				// The dirt effect receives the capped score itself, 0 to 1000, as the curve input.
				SetDirtParticles(i, scores[i]);
			}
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
		// Bots are looked up in the characters registry rather than in controllers. When no
		// character exists yet, the timer still counts down before the early return.
		ControllerLogicBase controller = characters[index] != null ? characters[index].GetComponent<ControllerLogicBase>() : null;

		float difficulty = PlayerManager.instance.players[index].aiDifficulty;

		AI.instance.timers[index] -= delta;

		if (characters[index] == null) {
			return;
		}

		if (AI.instance.targets[index] != null) {
			// A wandering bot within 1 unit of its target forces the timer negative, so a new
			// target is drawn in this same call.
			if (AI.instance.state[index] == 0 && Vector3.Distance(controller.transform.position, AI.instance.targets[index].transform.position) < 1.0f) {
				AI.instance.timers[index] = -0.1f;
			}
		}

		if (AI.instance.timers[index] < 0) {
			// The next retarget waits 3 to 10 seconds scaled by difficulty, so difficulty 0.5
			// gives 1.5 to 5 seconds.
			AI.instance.timers[index] = Random.Range(3f, 10f) * difficulty;
			AI.instance.state[index] = 0;

			// State 1 (chase a player) needs difficulty above 0.6 and a 10% roll. The following
			// 70% roll for state 2 overrides it, so chasing is picked on at most about 3% of
			// retargets.
			if (difficulty > 0.6f && Random.value > 0.9f) {
				AI.instance.state[index] = 1;
			}
			if (Random.value > 0.3f) {
				AI.instance.state[index] = 2;
			}
			

			// 0 wander
			// 1 punch
			// 2 random

			switch (AI.instance.state[index]) {
				case 0:
				AI.instance.targets[index] = wanderTargetTransforms[Random.Range(0, wanderTargetTransforms.Count)].transform;
				break;

				case 1:
				AI.instance.targets[index] = AI.instance.GetGooberTarget(index);
				break;

				case 2:
				AI.instance.targets[index] = randomTransforms[Random.Range(0, randomTransforms.Count)].transform;
				break;
			
			}
		}
		// If the chosen target is null, the bot falls back to a random point in the wander state.
		if (AI.instance.targets[index] == null) {
			AI.instance.state[index] = 0;
			AI.instance.targets[index] = randomTransforms[Random.Range(0, randomTransforms.Count)].transform;
		}
		
		if (AI.instance.state[index] == 0 || AI.instance.state[index] == 2) {
			controller._movement = AI.instance.MoveTowardsTarget(controller.transform, AI.instance.targets[index]);
		} else if (AI.instance.state[index] == 1) {
			controller._movement = AI.instance.MoveTowardsTarget(controller.transform, AI.instance.targets[index]);
			// Chasing bots punch only within 1.5 units of the target.
			if (Vector3.Distance(controller.transform.position, AI.instance.targets[index].transform.position) < 1.5f) {
				controller._punch = true;
			}
		}
		
	}

	/// <summary>
	/// Picks a random occupied, non-ragdolling slot other than ignore, or returns -1 when none
	/// qualify.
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
		base.UpdateGameTimeText(Mathf.Max(0, timeLimit - time));
		gameTimerClock.fillAmount = Mathf.Clamp01(1 - time / timeLimit);
	}

	public override void SetMusicTimescale() {
		AudioManager.instance.SetMusicSpeed(1 + gameTime / timeLimit * 0.5f);
	}

	public void Punched(int puncher, int punchee) {
		BoltConsole.Write("PUNCHED: puncher: " + puncher + " : " + punchee);
		// Gives the attacker a wander timer between 0.5 and 1.5 seconds.
		wanderTimers[puncher] = Random.value * 1 + 0.5f;
	}

	public override void SetupPlayer (int i) {
		BoltConsole.Write("----------------------- Setting up player: " + i);
		base.SetupPlayer(i);
		NetworkedGooberController controller = PlayerManager.instance.players[i].player.GetComponent<NetworkedGooberController>();
		controller.ragdollingGetUpDelay = 1.2f;
		controller.onPunched = Punched;
		controller.onKicked = Punched;

		// The dirt effect is parented to the first ragdoll muscle at zero local offset so it
		// follows the body. It is stored by index for SetDirtParticles.
		GameObject particles = Instantiate(dirtPrefab);
		dirtParticles[i] = particles;
		particles.transform.SetParent(controller.ragdoll.muscles[0].transform);
		particles.transform.localPosition = Vector3.zero;
		controllers[i] = controller;
	}

	public override void ProcessCollisionEnter (GameObject gameObject, Collision other, string id) {
		base.ProcessCollisionEnter(gameObject, other, id);

		if (!gameStarted) {
			return;
		}
		if (id == "Color") {
			// Recolors the target only when the color differs, so the glow plays once per change.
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

		if (id == "Respawn") {
			if (other.gameObject.transform.root.gameObject.GetComponent<Character>() != null) {
				other.gameObject.transform.root.gameObject.GetComponent<Character>().character.GetComponent<PhysicalCharacterController>().Die(DeathType.NONE, 0, 0, 0);
			}
		}

		if (id == "AIJump") {
			if (other.gameObject.transform.root.gameObject.GetComponent<Character>() != null) {
				if (other.gameObject.transform.root.gameObject.GetComponent<Character>().character.GetComponent<ControllerAI>() != null) {
					other.gameObject.transform.root.gameObject.GetComponent<Character>().character.GetComponent<ControllerAI>().useJump = true;
				}
			}
		}
	}
}
