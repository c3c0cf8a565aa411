/*
 * Runs a sword minigame where players swing at shrubs and at each other. Start numbers the shrubs
 * by their order in shrubList, then shuffles shrubs and gives 45 of them a value of 50. In Update,
 * a local player's punch arms a 0.5 s timer; when it expires, every goober in the swinger's action
 * volume is ragdolled and the nearest uncut shrub gets SetCut. CutShrubCallback then awards 50
 * points and spawns a rupee when the cut reports a gem, and finishes the cut on the shrub found by
 * index. RunAI makes AI players punch constantly while walking toward random shrubs.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using RootMotion.Dynamics;
using System;
using Chronos;

public class GameManager_RupeeRuckus : GameManagerBase {

	public GameObject weaponPrefab;
	public GameObject rupeePrefab;
	/// <summary>
	/// Global Time clock, cached in Start and used for the timers in Update.
	/// </summary>
	private Clock clock;
	public List<NetworkedGooberController> controllers = new List<NetworkedGooberController> () {null, null, null, null};
	public List<float> timers = new List<float> () { 0, 0, 0, 0 };
	/// <summary>
	/// True between a punch and its resolution, so repeated punches do not restart the 0.5 s timer.
	/// </summary>
	public List<bool> triggers = new List<bool> () {false, false, false, false};
	public List<Shrub> shrubs = new List<Shrub> ();
	/// <summary>
	/// Keeps the original order so a shrub's index still finds it after shrubs is shuffled;
	/// CutShrubCallback looks shrubs up here.
	/// </summary>
	public List<Shrub> shrubList = new List<Shrub>();
	public List<int> targets = new List<int>() {-1, -1, -1, -1};
	public float shrubCutDistance = 1f;

	public override void Start () {
		base.Start();
		
		for (int i = 0; i < shrubs.Count; i++) {
			shrubList.Add(shrubs[i]);
			shrubList[i].index = i;
		}
		// After the shuffle, the first 45 entries are a random set of shrubs; the list must hold
		// at least 45.
		shrubs.Shuffle(new System.Random());
		for (int i = 0; i < 45; i++) {
			shrubs[i].value = 50;
		}

		clock = Chronos.Timekeeper.instance.Clock ("Global Time");
	}

	public override void Update () {
		base.Update ();

		if (!gameStarted) return;

		float dt = clock.deltaTime;

		for (int i = 0; i < timers.Count; i++) {
			timers[i] -= dt;
		}
		
		for (int n = 0; n < 4; n++) {
			if (controllers[n] != null) {
				// Only local players' input is handled here.
				if (!PlayerManager.instance.players[n].isLocal) continue;
				if (controllers[n].controller.GetPunch (false) && !triggers[n]) {
					triggers[n] = true;
					timers[n] = 0.5f;
				}
				
				if (timers[n] <= 0 && triggers[n]) {
					triggers[n] = false;
					// This local list hides the shrubs field for the rest of this block.
					List<Shrub> shrubs = new List<Shrub>();
					for (int s = 0; s < controllers[n].actionVolume.overlappingObjects.Count; s++) {

						// A ragdolling swinger hits nothing; the check runs for each overlapping
						// object.
						if (controllers[n].ragdolling) continue;

						Shrub shrub = controllers[n].actionVolume.overlappingObjects[s].GetComponent<Shrub>();
						if (shrub != null && !shrub.cut) {
							shrubs.Add(shrub);
						}
						
						NetworkedGooberController ngc = controllers[n].actionVolume.overlappingObjects[s].gameObject.transform.root.GetComponent<NetworkedGooberController>();
						if (ngc != null && !controllers[n].ragdolling) {
							if (!ngc.ragdolling) {
								AudioManager.instance.PlaySillyImpactSound(ngc.transform);
							}
							// The target is ragdolled with the velocity of the swinger's weapon;
							// the impact sound plays only if it was not already ragdolling.
							ngc.EnterRagdoll(controllers[n].weapon.GetComponent<Weapon>().velocity, true);
						}
					}
					// Linear search for the closest shrub; for example, distances 3, 1, 2 end with
					// index 1.
					int shrubToCut = -1;
					if (shrubs.Count != 0) {
						shrubToCut = 0;
						for (int i = 0; i < shrubs.Count; i++) {
							if (i == shrubToCut) continue;
							if (Vector3.Distance(controllers[n].transform.position, shrubs[i].transform.position) < Vector3.Distance(controllers[n].transform.position, shrubs[shrubToCut].transform.position)) {
								shrubToCut = i;
							}
						}
					}
					
					if (shrubToCut != -1) {
						shrubs[shrubToCut].SetCut(n);
					}
				}
			}
		}
		
		UpdateScores();
		
		if (gameTime > timeLimit) {
			GameOver (CalculateScores ());
		}
	}

	public override void RunAI (GameObject ai) {
		base.RunAI (ai);
		
		if (gameTime > timeLimit) return;
		
		ControllerPlayer cp = ai.GetComponent<ControllerPlayer>();
		int onlineIndex = ai.GetComponent<NetworkedGooberController>().onlineIndex;
		
		cp._punch = true;
		
		if (AI.instance.targets[onlineIndex] == null) {
			AI.instance.targets[onlineIndex] = shrubs[UnityEngine.Random.Range(0, shrubs.Count)].transform;
		}
		
		if (AI.instance.targets[onlineIndex] != null) {
			// Maps the curve value c to (2 - c) / 2, so c = 0 gives full speed 1 and c = 1 gives
			// 0.5.
			float magnitudeFactor = 1 - GetAICurve (onlineIndex);
			magnitudeFactor = (1+magnitudeFactor)/2;
			cp._movement = AI.instance.MoveTowardsTarget(ai.transform, AI.instance.targets[onlineIndex]) * magnitudeFactor;
			// Within 2 units the target is cleared, so the next call picks a new random shrub.
			if (Vector3.Distance(controllers[onlineIndex].transform.position, AI.instance.targets[onlineIndex].position) < 2f) {
				AI.instance.targets[onlineIndex] = null;
			}
		}
		
		// Arms the same 0.5 s swing state that Update uses for a human punch.
		if (!triggers[onlineIndex]) {
			triggers[onlineIndex] = true;
           timers[onlineIndex] = 0.5f;
		}
	}

	public void CutShrubCallback (int cutter, bool hasGem, int index) {
		if (hasGem) {
			AddScore (cutter, 50);
			scoresText.CreatePopupEvent (50, cutter);
			
			GameObject rupee = (GameObject)Instantiate(rupeePrefab);
			rupee.transform.position = shrubList[index].transform.position + new Vector3 (0, 1, 0);
		}

		shrubList[index].DoSetCut();
	}
	
	/// <summary>
	/// Returns a random slot whose goober exists and is neither dead nor ragdolling, or -1 when
	/// there is none.
	/// </summary>
	public int GetRandomAlivePlayer () {
		List<int> alive = new List<int> ();
		for (int i = 0; i < 4; i++) {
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
	}

	public override void SetupPlayer (int i) {
		base.SetupPlayer (i);

		NetworkedGooberController gc = PlayerManager.instance.players[i].player.GetComponent<NetworkedGooberController>();
		// Attaches the sword at a fixed offset, hooks OnPunch for the swing sound, and makes the
		// ragdoll kinematic, turning on ragdolling past its threshold.
		gc.ragdollingGetUpDelay = 1.5f;
		controllers[i] = gc;
		gc.AttachWeapon (weaponPrefab, new Vector3 (0.2f, 0.05f, -0.9f));
		gc.onPunch += OnPunch;
		gc.enableRagdollWhenPastThreshold = true;
		gc.ragdoll.mode = PuppetMaster.Mode.Kinematic;
		gc.footstepsVolume = 0;
	}

	public void OnPunch () {
		AudioManager.instance.PlaySwingSword(transform);
	}
}
