/*
 * Runs a brain-feeding round in which zombies are activated over time and players score by
 * delivering brains to them. On the server, Update enables a random not-yet-enabled zombie every 5
 * clock seconds and broadcasts Game_EnableZombie. EnableZombie lights the zombie's spotlight, lets
 * it eat and, on the server, spawns a networked brain. A holdable entering a zombie's trigger is
 * handled on the server by ProcessZombie, which attaches the brain and sends Game_DisableZombie.
 * On receipt of that event, DisableZombie awards points to the last holder. The round ends when
 * every zombie is eating or the time limit passes.
 */
using System;
using System.Collections.Generic;
using Bolt;
using UnityEngine;
using Chronos;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using deVoid.UIFramework;

public class GameManager_ZombieBrawl : GameManagerBase {
	public Transform brainSpawn;
	public GameObject brainPrefab;
	public int numLoops = 0;
	public List<NetworkedGooberController> controllers = new List<NetworkedGooberController>() {
		null, null, null, null
	};

	public List<GameObject> zombies = new List<GameObject>();
	public List<GameObject> tablecloths = new List<GameObject>();
	public List<Light> spotlights = new List<Light>();

	/// <summary>
	/// One flag per zombie slot, set when that zombie is enabled, so each zombie is chosen at most
	/// once.
	/// </summary>
	public List<bool> zombiesDone = new List<bool>() {
		false, false, false, false, false, false, false
	};

	public List<GameObject> activeBrains = new List<GameObject>();
	public List<Transform> aiTargets = new List<Transform>() {null, null, null, null};

	public int numNonAI;
	/// <summary>
	/// Starting at 5 makes the first server tick fire on the first started frame.
	/// </summary>
	public float timer = 5;
	public List<bool> log = new List<bool>(){false, false, false, false};
	private Clock clock;
	public List<float> pickupTimer = new List<float>() {0.5f, 0.5f, 0.5f, 0.5f};

	public override void Start() {
		base.Start();
		numNonAI = PlayerManager.instance.totalPlayers;
		clock = Timekeeper.instance.Clock("Global Time");
	}

	public override void Update() {
		base.Update();
		if(!gameStarted)
			return;

		float delta = clock.deltaTime;
		timer += delta;
		
		// True only when every zombie in the list currently holds something in eating.
		bool gameDone = true;
		for(int i = 0; i < zombies.Count; i++) {
			if(zombies[i].GetComponent<ZombieEating>().eating == null) {
				gameDone = false;
			}
		}

		if(gameDone && !TransitionManager.instance.isLoadingLevel) {
			GameOver(CalculateScores());
		}

		if(BoltNetwork.isServer && timer > 5) {
			timer = 0;
			numLoops++;
			
			
			int limit = 1;
			// The first two ticks enable two zombies each and later ticks enable one; with seven
			// zombies the sequence is 2, 2, 1, 1, 1, so all are enabled by the fifth tick.
			if(numLoops < 3) {
				limit = 2;
			}
			for(int a = 0; a < limit; a++) {

				List<int> activeEntirely = new List<int>();

				for(int i = 0; i < zombiesDone.Count; i++) {
					if(!zombiesDone[i]) {
						activeEntirely.Add(i);
					}
				}

				if(activeEntirely.Count > 0) {
					// A shuffle followed by taking the first element picks a random zombie that
					// has not been enabled yet.
					activeEntirely.Shuffle(new System.Random());
					int num = activeEntirely[0];
					zombiesDone[num] = true;
					SendEnableZombieEvent(num);
				}
			}
		}
		
		UpdateScores();
		if(gameTime > timeLimit && !TransitionManager.instance.isLoadingLevel)
			GameOver(CalculateScores());
	}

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
		base.UpdateGameTimeText(Mathf.Max(0, timeLimit - time));
		
		gameTimerClock.fillAmount = Mathf.Clamp01(1f - time / timeLimit);
	}

	public List<int> CalculateScores() {
		return scores;
	}

	public override void ProcessTriggerEnter(GameObject caller, Collider other, String id) {
		base.ProcessTriggerEnter(caller, other, id);

		// Only objects whose root is tagged "Holdable" can feed a zombie; the trigger id
		// "Zombie_N" selects zombie N.
		if(other.gameObject.transform.root.CompareTag("Holdable")) {
			if(id == "Zombie_0") {
				ProcessZombie(0, other.gameObject);
			} else if(id == "Zombie_1") {
				ProcessZombie(1, other.gameObject);
			} else if(id == "Zombie_2") {
				ProcessZombie(2, other.gameObject);
			} else if(id == "Zombie_3") {
				ProcessZombie(3, other.gameObject);
			} else if(id == "Zombie_4") {
				ProcessZombie(4, other.gameObject);
			} else if(id == "Zombie_5") {
				ProcessZombie(5, other.gameObject);
			} else if(id == "Zombie_6") {
				ProcessZombie(6, other.gameObject);
			}
		}
	}

	public override void ProcessTriggerStay(GameObject caller, Collider other, String id) {
		base.ProcessTriggerStay(caller, other, id);

		if(id == "AIJump" && other.gameObject.transform.root.gameObject.GetComponent<NetworkedGooberController>() != null) {
			// Runs every physics step while inside the trigger, so the character keeps requesting
			// a jump until it leaves.
			other.gameObject.transform.root.gameObject.GetComponent<NetworkedGooberController>().controller._jump = true;
		}
	}

	private void ProcessZombie(int num, GameObject brain) {
		if(!BoltNetwork.isServer) {
			return;
		}
		// A zombie is fed only if it has been enabled and is not already eating.
		if(zombiesDone[num] && zombies[num].GetComponent<ZombieEating>().eating == null) {
			zombies[num].GetComponent<ZombieEating>().GrabBrain(brain);
			activeBrains.Remove(brain);
			spotlights[num].gameObject.SetActive(false);

			int index = brain.GetComponent<HoldableObjectGravity>().lastPlayerHolding;
			// A lastPlayerHolding of -1 means nobody carried the brain, so no event is sent and
			// nobody scores.
			if(index != -1) {
				SendDisableZombieEvent(num, index, brain.GetComponent<HoldableObject>().index);
			}
		}
	}

	public void SendEnableZombieEvent(int zombie) {
		Game_EnableZombie ev = Game_EnableZombie.Create();
		ev.index = zombie;
		ev.Send();
	}
	public void SendDisableZombieEvent(int zombie, int index, int brainIndex) {
		BoltConsole.Write("Send Disable Zombie Event: " + zombie + " : " + index);
		Game_DisableZombie ev = Game_DisableZombie.Create();
		ev.index = zombie;
		ev.onlineIndex = index;
		ev.brainIndex = brainIndex;
		ev.Send();
	}

	public void EnableZombie(int zombie) {
		AudioManager.instance.PlayZombieReady(zombies[zombie].transform);
		spotlights[zombie].gameObject.SetActive(true);
		zombies[zombie].GetComponent<ZombieEating>().canEat = true;
		
		if(BoltNetwork.isServer) {
			HoldableObjectToken token = new HoldableObjectToken();
			// The spawn token carries the current HoldableObject.total as the new brain's array
			// index.
			token.arrayIndex = HoldableObject.total;
			
			GameObject g = (GameObject)BoltNetwork.Instantiate(BoltPrefabs.Networked_Holdable_Brain, token, brainSpawn.position, Quaternion.identity);
			activeBrains.Add(g);
		}
	}

	public void DisableZombie(int zombie, int player, int brainIndex) {
		BoltConsole.Write("Disable Zombie Event Rec: " + zombie + " : " + player);
		spotlights[zombie].gameObject.SetActive(false);
		// Receivers look the brain up by brainIndex in HoldableObject.holdableObjects so their
		// zombie holds the same object.
		zombies[zombie].GetComponent<ZombieEating>().GrabBrain(HoldableObject.holdableObjects[brainIndex].gameObject);
		// With aiSettings 0, the points depend on the human count: 2 gives 200, 3 gives 350, and
		// any other count gives 500.
		if(OptionsManager.instance.aiSettings == 0) {
			// Give scores
			if(numNonAI == 2) {
				AudioManager.instance.PlayBrainEat(zombies[zombie].transform);
				AddScore(player, 200);
				scoresText.CreatePopupEvent(200, player);
			} else if(numNonAI == 3) {
				AudioManager.instance.PlayBrainEat(zombies[zombie].transform);
				AddScore(player, 350);
				scoresText.CreatePopupEvent(350, player);
			} else {
				AudioManager.instance.PlayBrainEat(zombies[zombie].transform);
				AddScore(player, 500);
				scoresText.CreatePopupEvent(500, player);
			}
		} else {
			
			// 500
			AudioManager.instance.PlayBrainEat(zombies[zombie].transform);
			AddScore(player, 500);
			scoresText.CreatePopupEvent(500, player);
		}
	}

	public override void SetupPlayer(int i) {
		base.SetupPlayer(i);

		NetworkedGooberController c = PlayerManager.instance.players[i].player.GetComponent<NetworkedGooberController>();
		c.ragdollingGetUpDelay = 1f;
		c.punchForce = new Vector2(5, 10);
		c.holdingSlowAmount = 0.8f;
		
		if(PlayerManager.instance.players[i].isAI) {
			float g = GetAICurve(i);
			// AI speed becomes maxSpeed * (0.5 + 0.2 * curve); for example, maxSpeed 10 with a
			// curve of 0.5 gives 6.
			c.maxSpeed = c.maxSpeed * 0.5f + g * c.maxSpeed * 0.2f;
		}

		controllers[i] = c;
	}
}
