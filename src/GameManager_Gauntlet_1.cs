/*
 * Runs a turn-based mode where one human seat plays at a time. Seat 0 is created at start, and a
 * fast enough hammer hit ragdolls the struck character and slows game time. After the active
 * player has spent ragdollTime seconds ragdolling, that player is destroyed and the next non-AI
 * seat is created. FixedUpdate keeps the camera container placed relative to the active ragdoll.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameManager_Gauntlet_1 : GameManagerBase {

	public float cameraDistance2;
	public float cameraLerpSpeed;
	public float distanceFromFace;
	public int activePlayer;
	public float distanceUp = 1f;
	public float ragdollVelocityScale = 10f;

	public float ragdollTime = 1f;
	/// <summary>
	/// Counts down only while the active player ragdolls and resets only when it runs out, so time
	/// from separate ragdolls adds up.
	/// </summary>
	private float ragdollTimer = 1f;

	public override void Awake() {
		base.Awake();
		ragdollTimer = ragdollTime;
	}

	public override void Start () {
		base.Start();

		CreatePlayer(0);
	}

	public override void Update () {
		base.Update();

		if (PlayerManager.instance.players[activePlayer].player == null) {
			return;
		}

		PhysicalCharacterController physics = PlayerManager.instance.players[activePlayer].player.GetComponent<Character>().character.GetComponent<PhysicalCharacterController>();

		if (physics.ragdolling) {
			ragdollTimer -= Chronos.Timekeeper.instance.Clock("Global Time").deltaTime;
			if (ragdollTimer <= 0f) {
				ragdollTimer = ragdollTime;
				NextPlayer();
			}
		}
	}

	void NextPlayer() {
		Debug.Log("giving control to the next player");
		DestroyImmediate(PlayerManager.instance.players[activePlayer].player);

		// Seats wrap from 3 back to 0, and the loop below keeps stepping until it reaches a seat
		// that isn't AI.
		activePlayer++;
		if (activePlayer == 4) {
			activePlayer = 0;
		}

		// make sure player isnt AI
		while (PlayerManager.instance.players[activePlayer].isAI) {
			activePlayer++;
			if (activePlayer == 4) {
				activePlayer = 0;
			}
		}

		CreatePlayer(activePlayer);
	}

	public void FixedUpdate() {
		if (PlayerManager.instance.players[activePlayer].player == null) {
			return;
		}
		Vector3 pos = PlayerManager.instance.players[activePlayer].player.GetComponent<Character>().character.GetComponent<PhysicalCharacterController>().ragdoll.muscles[0].joint.transform.position;
		pos -= Vector3.forward * distanceFromFace;

		// Offsets use world axes: with distanceUp 1 the container sits 1 unit below the first
		// muscle's joint, and distanceFromFace moves it toward negative z.
		pos -= Vector3.up * distanceUp;
		Camera.main.GetComponent<CameraContainer>().container.transform.position = pos;
	}

	/// <summary>
	/// Tunes the seat's physics controller for this mode and turns on the Chronos timelines under
	/// its ragdoll. It also puts the target time scale back to 1, undoing the 0.2 that a hammer hit
	/// sets.
	/// </summary>
	public override void SetupPlayer(int i) {
		base.SetupPlayer(i);

		PhysicalCharacterController physics = PlayerManager.instance.players[i].player.GetComponent<Character>().character.GetComponent<PhysicalCharacterController>();
		physics.airAccel = 15f;
		physics.maxSpeed = 7f;
		physics.jumpStrength = new Vector3(0, 10, 0);
		physics.enableRagdollWhenPastThreshold = true;
		physics.ragdollingGetUpDelay = 1000;
		physics.slowTimeOnRagdoll = true;

		Chronos.Timeline[] timelines = physics.ragdoll.GetComponentsInChildren<Chronos.Timeline>();
		// enable networked time bending
		for (int j = 0; j < timelines.Length; j++) {
			timelines[j].enabled = true;
		}

		// reset time bending
		GameTimeManager.instance.targetTimeScale = 1f;
	}

	public override void UpdateGameTimeText(float time) {
		gameTimer.text = time.ToString("0.00");
	}

	public List<int> CalculateScores() {
		List<int> temp = new List<int> {0,0,0,0};

		return temp;
	}

	public override void ProcessCollisionEnter(GameObject gameObject, Collision other, string id) {
		base.ProcessCollisionEnter(gameObject, other, id);

		if (id == "Hammer") {
			Debug.Log(gameObject.GetComponent<VelocityCalculator>().velocity.sqrMagnitude);
			// The squared-speed test avoids a square root: 1000 means a speed above about 31.6.
			// The hit velocity times ragdollVelocityScale (10 by default) is passed to
			// EnterRagdoll.
			if (gameObject.GetComponent<VelocityCalculator>().velocity.sqrMagnitude > 1000f) {
				other.gameObject.transform.root.GetComponent<Character>().character.GetComponent<PhysicalCharacterController>().EnterRagdoll(gameObject.GetComponent<VelocityCalculator>().velocity * ragdollVelocityScale);

				GameTimeManager.instance.targetTimeScale = 0.2f;
			}
		}
	}
}
